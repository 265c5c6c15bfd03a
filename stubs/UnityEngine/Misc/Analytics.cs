// Stand-in for the Unity engine (UnityEngine.Analytics): events are kept in memory and not sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    /// <summary>Result of an analytics call.</summary>
    public enum AnalyticsResult
    {
        Ok = 0
    }

    /// <summary>Analytics: CustomEvent keeps the event in Sent, answers Ok and sends nothing.</summary>
    public static class Analytics
    {
        /// <summary>The custom events sent so far, in order (cleared by Engine.Reset).</summary>
        public static readonly List<(string name, IDictionary<string, object> data)> Sent = new List<(string name, IDictionary<string, object> data)>();

        static Analytics()
        {
            Engine.RegisterReset(Sent.Clear);
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Sent.Add((customEventName, eventData));
            return AnalyticsResult.Ok;
        }
    }
}
