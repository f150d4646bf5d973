// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): records the events the app sends; not the vendor's code.
using System.Collections.Generic;
using System.Globalization;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Source = 1,
        Sink = 2
    }

    public static class GameAnalytics
    {
        // host side, not the SDK's API: whether Initialize ran, and every event sent, as text:
        // "design:<eventName>" or "resource:<Source|Sink>:<currency>:<amount>:<itemType>:<itemId>".
        public static bool Initialized;
        public static readonly List<string> Events = new List<string>();

        // host side, not the SDK's API: forget everything (tests call it first).
        public static void ResetHost()
        {
            Initialized = false;
            Events.Clear();
        }

        public static void Initialize()
        {
            Initialized = true;
        }

        public static void NewDesignEvent(string eventName)
        {
            Events.Add("design:" + eventName);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Events.Add("resource:" + flowType + ":" + currency + ":" + amount.ToString(CultureInfo.InvariantCulture) + ":" + itemType + ":" + itemId);
        }
    }
}
