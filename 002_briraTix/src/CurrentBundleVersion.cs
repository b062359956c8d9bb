/*
 * Exposes the app's version as two static read-only strings with the same value.
 */
using UnityEngine;

public static class CurrentBundleVersion
{
    public static readonly string version = "3.4.0";
    public static readonly string simpleVersion = "3.4.0";
}
