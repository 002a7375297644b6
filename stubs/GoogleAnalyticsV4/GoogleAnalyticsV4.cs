// Stand-in for the Google Analytics v4 Unity plugin (Google): each hit is one log line and nothing is sent.
using UnityEngine;

public class GoogleAnalyticsV4
{
    static readonly GoogleAnalyticsV4 _instance = new GoogleAnalyticsV4();

    public static GoogleAnalyticsV4 getInstance()
    {
        return _instance;
    }

    public static string GAPropertyID()
    {
        return "UA-00000000-1";
    }

    public void LogScreen(string title)
    {
        Debug.Log("GoogleAnalyticsV4 screen: " + title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("GoogleAnalyticsV4 event: " + eventCategory + "/" + eventAction + "/" + eventLabel + " " + value);
    }
}
