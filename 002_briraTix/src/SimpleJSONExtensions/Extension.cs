/*
 * Extension methods that read one named child of a SimpleJSON node and convert it to an int,
 * float, string, bool, DateTime or array of child nodes. Each method looks the child up by name
 * again on every access, so callers pass the parent node and the element name.
 */
using UnityEngine;
using SimpleJSON;
using System;

namespace SimpleJSONExtensions
{
    public static class Extension
    {
        public static int GetElementValueAsInt(this JSONNode node, string elementName)
        {
            return node[elementName].AsInt;
        }
        public static float GetElementValueAsFloat(this JSONNode node, string elementName)
        {
            return node[elementName].AsFloat;
        }
        public static string GetElementValueAsString(this JSONNode node, string elementName)
        {
            return node[elementName];
        }
        public static bool GetElementValueAsBoolean(this JSONNode node, string elementName)
        {
            return node[elementName].AsBool;
        }
        public static bool GetElementValueAsIntToBoolean(this JSONNode node, string elementName)
        {
            // Only the integer 1 counts as true; 0, 2 or -1 all give false.
            return node[elementName].AsInt == 1;
        }
        public static DateTime GetElementValueAsDateTime(this JSONNode node, string elementName)
        {
            DateTime unregister = default;
            //0や0000-00-00だったらはじく
            if (string.IsNullOrEmpty(node[elementName]) || node[elementName] == "0" || node[elementName] == "0000-00-00") return unregister;
            // Empty text and the placeholders "0" and "0000-00-00" already returned
            // default(DateTime) above, and text that fails to parse also yields default, so
            // callers cannot tell a missing date from a malformed one.
            bool success = DateTime.TryParse(node[elementName], out DateTime date);
            return success ? date : unregister;
        }
        public static JSONNode[] GetElementAsArrayList(this JSONNode node, string elementName)
        {
            // The array is sized by the element's Count, so an element with no children gives an
            // empty array rather than null.
            JSONNode[] result = new JSONNode[node[elementName].Count];
            for (int i = 0; i < node[elementName].Count; i++)
            {
                result[i] = node[elementName][i];
            }
            return result;
        }
        public static bool NodeIsEmpty(this JSONNode node, string elementName)
        {
            return node[elementName].Count == 0;
        }
    }
}
