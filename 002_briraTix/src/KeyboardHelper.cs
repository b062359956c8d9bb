/*
 * Declares a boolean state field and a KeyboardChanged event carrying a bool.
 */
using System;
using UnityEngine;

public class KeyboardHelper : MonoBehaviour
{
    private bool currentState;
    public event Action<bool> KeyboardChanged;
}
