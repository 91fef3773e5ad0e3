// Stand-in for the GameAnalytics plug-in: events are recorded in memory instead of being sent.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType { Undefined = 0, Source = 1, Sink = 2 }

    public static class GameAnalytics
    {
        /// <summary>Every event so far, as "Design:name" or "Resource:flow:currency:amount:itemType:itemId".</summary>
        public static readonly List<string> RecordedEvents = new List<string>();

        public static void NewDesignEvent(string eventName) { RecordedEvents.Add("Design:" + eventName); }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            RecordedEvents.Add(string.Join(":", "Resource", flowType, currency, amount, itemType, itemId));
        }
    }
}
