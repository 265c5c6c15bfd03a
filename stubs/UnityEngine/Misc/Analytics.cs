// Stand-in for the Unity engine (UnityEngine.Analytics): events are accepted and not sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    /// <summary>Result of an analytics call.</summary>
    public enum AnalyticsResult
    {
        Ok = 0
    }

    /// <summary>Analytics: CustomEvent answers Ok and sends nothing.</summary>
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            return AnalyticsResult.Ok;
        }
    }
}
