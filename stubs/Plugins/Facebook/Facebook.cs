// Stand-in for the Facebook SDK (Facebook.Unity, Facebook.MiniJSON): the members the app calls. The app signs
// in through its own device-code flow against the server (FacebookConnector), so no login is faked here.
// Json hands on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public sealed class FB
    {
        /// <summary>
        /// The app id the SDK's settings asset holds; the start or a test sets it, empty when none is set.
        /// </summary>
        public static string AppId { get; set; } = string.Empty;
    }

    public static class Utilities
    {
        public static string ToCommaSeparateList(this IEnumerable<string> list)
        {
            return list == null ? string.Empty : string.Join(",", list);
        }
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Parses JSON into Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool or null.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }

            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return Plain(JToken.ReadFrom(reader));
            }
        }

        private static object Plain(JToken token)
        {
            switch (token)
            {
                case JObject o:
                    return o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JArray a:
                    return a.Select(Plain).ToList();
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
