/*
 * Static entry points schedule and cancel the tutorial's local notification through a UnityBridge,
 * using the title, body and button text set in the inspector. Awake stores the instance in _I so
 * the static methods can reach it, which means Awake must run before either method is called.
 */
using UnityEngine;

public class TutorialNotificationScheduler : MonoBehaviour
{
    public string _TutorialNotificationTitle;
    public string _TutorialNotificationBody;
    public string _TutorialNotificationButtonCopy;
    public UnityBridge _UnityBridgeRef;

    /// <summary>
    /// Written in Awake; the last instance to wake is the one the static methods use.
    /// </summary>
    static TutorialNotificationScheduler _I;

    void Awake()
    {
        _I = this;
        
    }

    public static void ScheduleLocalNotification() {
        GoogleAnalyticsV4.getInstance().LogEvent("PN", "scheduled", "tutorial", 1);
        // The leading 5 matches the only argument CancelLocalNotification passes; 60*60*1000 works
        // out to 3,600,000 ms, one hour. The title string is passed twice.
        _I._UnityBridgeRef.ScheduleLocalNotification(
                                                5,
                                                60*60*1000, // Default Time in miliseconds, ignore
                                                _I._TutorialNotificationTitle,
                                                _I._TutorialNotificationBody,
                                                _I._TutorialNotificationTitle,
                                                "small_icon",
                                                "", 
                                                _I._TutorialNotificationButtonCopy, 
                                                false, "tutorial", GoogleAnalyticsV4.GAPropertyID());
    }

    public static void CancelLocalNotification() {
        // Uses the same 5 as scheduling, so it targets that notification.
        _I._UnityBridgeRef.CancelLocalNotification(5);
    }

    
}
