/*
 * Scans the public fields of the given enum type for a DescriptionAttribute whose text equals the
 * given string, and returns that field's value as an int.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using UnityEngine;

public static class EnumUtility {
    public static int GetEnumFromDescription(string description, Type enumType) {
        FieldInfo[] fields = enumType.GetFields();
        for (int i = 0; i < fields.Length; i++) {
            DescriptionAttribute attr = Attribute.GetCustomAttribute(fields[i], typeof(DescriptionAttribute)) as DescriptionAttribute;
            if(attr != null) {
                if(attr.Description == description) {
                    return (int)fields[i].GetValue(null);

                }
            }
        }
        // Also reached when nothing matches, so a missing description looks the same as a member
        // whose value is 0.
        return 0;
    }
}
