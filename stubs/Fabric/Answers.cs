// Stand-in for Fabric Answers (an outside analytics service): records nothing, logs a line per event.
using System.Collections.Generic;

namespace Fabric.Answers
{
    public static class Answers
    {
        static void Log(string text)
        {
            UnityEngine.Debug.Log("[Answers] " + text);
        }

        /// <summary>
        /// Every method here ignores customAttributes, and LogPurchase also ignores itemName and
        /// itemType, whereas Fabric Answers sends them along with the event.
        /// </summary>
        public static void LogStartCheckout(decimal? totalPrice = null, string currency = null, int? itemCount = null, Dictionary<string, object> customAttributes = null)
        {
            Log("StartCheckout " + totalPrice + " " + currency + " x" + itemCount);
        }

        public static void LogPurchase(decimal? itemPrice = null, string currency = null, bool? success = null, string itemName = null, string itemType = null, string itemId = null, Dictionary<string, object> customAttributes = null)
        {
            Log("Purchase " + itemPrice + " " + currency + " " + itemId + " success=" + success);
        }

        public static void LogLevelEnd(string levelName = null, double? score = null, bool? success = null, Dictionary<string, object> customAttributes = null)
        {
            Log("LevelEnd " + levelName + " " + score + " success=" + success);
        }

        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
        {
            Log("Custom " + eventName);
        }
    }
}
