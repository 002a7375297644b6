// Stand-in for the AppsFlyer SDK (an outside install and purchase tracker): records nothing, logs a line per event.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static void init(string devKey)
    {
        UnityEngine.Debug.Log("[AppsFlyer] init");
    }

    public static void setAppID(string appID)
    {
    }

    public static void setIsDebug(bool shouldEnable)
    {
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        UnityEngine.Debug.Log("[AppsFlyer] " + eventName);
    }
}
