// Stand-in for the GameAnalytics SDK (an outside analytics service): records nothing, logs a line per event.
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }

    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink
    }

    public static class GameAnalytics
    {
        static void Log(string text)
        {
            UnityEngine.Debug.Log("[GameAnalytics] " + text);
        }

        public static void NewDesignEvent(string eventName)
        {
            Log(eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Log(eventName + " = " + eventValue);
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01)
        {
            Log(status + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02)
        {
            Log(status + " " + progression01 + ":" + progression02);
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Log("business " + currency + " " + amount + " " + itemType + ":" + itemId + " " + cartType);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Log("resource " + flowType + " " + currency + " " + amount + " " + itemType + ":" + itemId);
        }

        /// <summary>
        /// Any value is accepted in these three setters, whereas the GameAnalytics SDK only sets a
        /// custom dimension to a value from the list configured in its settings.
        /// </summary>
        public static void SetCustomDimension01(string dimension)
        {
            Log("dimension01 " + dimension);
        }

        public static void SetCustomDimension02(string dimension)
        {
            Log("dimension02 " + dimension);
        }

        public static void SetCustomDimension03(string dimension)
        {
            Log("dimension03 " + dimension);
        }
    }
}
