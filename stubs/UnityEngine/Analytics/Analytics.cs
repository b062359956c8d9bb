// Stand-in for Unity Analytics (UnityEngine.Analytics): there is no analytics service here, so each custom
// event is kept in Analytics.Events, where a test can read it, and written to the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        private static readonly List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        /// <summary>
        /// The events sent so far, oldest first: the name and the data.
        /// </summary>
        public static IReadOnlyList<KeyValuePair<string, IDictionary<string, object>>> Events
        {
            get { return events; }
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, new Dictionary<string, object>(eventData)));
            Debug.Log("Analytics.CustomEvent " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
