// Stand-in for the SimpleJSON plug-in: JSON text read into nodes (hands on to Newtonsoft.Json), with the
// members the app calls. A missing key or index gives a node that equals null, converts to a null string and
// reads as 0; a JSON null converts to the text "null"; comparing a node with a string compares its text.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
            {
                return JSONNode.Wrap(JToken.ReadFrom(reader));
            }
        }
    }

    public class JSONNode
    {
        /// <summary>
        /// Null when the node stands for a missing key or index.
        /// </summary>
        protected readonly JToken token;

        protected JSONNode(JToken token)
        {
            this.token = token;
        }

        internal static JSONNode Wrap(JToken token)
        {
            return token is JObject ? new JSONObject(token) : new JSONNode(token);
        }

        public JSONNode this[string key]
        {
            get { return Wrap((this.token as JObject)?[key]); }
        }

        /// <summary>
        /// An array's element, or an object's value in key order.
        /// </summary>
        public JSONNode this[int index]
        {
            get
            {
                List<JToken> items = this.token is JObject o ? o.PropertyValues().ToList() : (this.token as JArray)?.ToList();
                return Wrap(items != null && index >= 0 && index < items.Count ? items[index] : null);
            }
        }

        public int Count
        {
            get { return this.token is JContainer container ? container.Count : 0; }
        }

        private string Value
        {
            get
            {
                switch (this.token?.Type)
                {
                    case null:
                        return null;
                    case JTokenType.Null:
                        return "null";
                    case JTokenType.Boolean:
                        return (bool)this.token ? "true" : "false";
                    case JTokenType.Object:
                    case JTokenType.Array:
                        return this.token.ToString(Formatting.None);
                    default:
                        return System.Convert.ToString(((JValue)this.token).Value, CultureInfo.InvariantCulture);
                }
            }
        }

        public int AsInt
        {
            get { return (int)this.AsDouble; }
        }

        public float AsFloat
        {
            get { return (float)this.AsDouble; }
        }

        /// <summary>
        /// true/false text as written; a number is true when it is not 0.
        /// </summary>
        public bool AsBool
        {
            get { return bool.TryParse(this.Value, out bool flag) ? flag : this.AsDouble != 0; }
        }

        private double AsDouble
        {
            get { return double.TryParse(this.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : 0; }
        }

        public override string ToString()
        {
            return this.Value;
        }

        public static implicit operator string(JSONNode node)
        {
            return node?.Value;
        }

        public static implicit operator int(JSONNode node)
        {
            return node.AsInt;
        }

        /// <summary>
        /// A missing node or a JSON null equals null; against a string the text is compared, against a bool the value.
        /// </summary>
        public static bool operator ==(JSONNode node, object other)
        {
            bool isNull = ReferenceEquals(node, null) || node.token == null || node.token.Type == JTokenType.Null;
            switch (other)
            {
                case null:
                    return isNull;
                case string text:
                    return !ReferenceEquals(node, null) && node.Value == text;
                case bool flag:
                    return node?.token?.Type == JTokenType.Boolean && (bool)node.token == flag;
                default:
                    return ReferenceEquals(node, other);
            }
        }

        public static bool operator !=(JSONNode node, object other)
        {
            return !(node == other);
        }
    }

    public class JSONObject : JSONNode
    {
        internal JSONObject(JToken token) : base(token)
        {
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (JProperty property in ((JObject)this.token).Properties())
            {
                yield return new KeyValuePair<string, JSONNode>(property.Name, Wrap(property.Value));
            }
        }
    }
}
