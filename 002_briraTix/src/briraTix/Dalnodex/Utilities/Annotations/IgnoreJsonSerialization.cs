/*
 * Empty marker attribute; without AttributeUsage it may be applied to any target.
 */
using System;

namespace briraTix.Dalnodex.Utilities.Annotations
{
    public class IgnoreJsonSerialization : Attribute
    {
    }
}
