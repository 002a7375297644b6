using System;
using UnityEngine;

/// <summary>
/// The game's bridge to the phone: local notifications, camera permission, push registration and
/// device ids. What the phone does is the device stand-in (Phone).
/// </summary>
public class UnityBridge : MonoBehaviour
{
    static UnityBridge _instance;

    public static UnityBridge Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<UnityBridge>();
            }
            if (_instance == null)
            {
                _instance = new GameObject("UnityBridge").AddComponent<UnityBridge>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    /// <summary>
    /// Shows a notification on the phone delayMs from now; a later one with the same id replaces
    /// it. openStoreOnTap is set only for the version-update reminder.
    /// </summary>
    public void ScheduleLocalNotification(int id, int delayMs, string title, string body, string ticker,
        string icon, string image, string buttonCopy, bool openStoreOnTap, string gaTrackingLabel, string gaPropertyID)
    {
        Phone.ScheduleNotification(id, delayMs, title, body, image, buttonCopy, gaTrackingLabel);
    }

    public void CancelLocalNotification(int id)
    {
        Phone.CancelNotification(id);
    }

    public bool IsCameraPermissionGranted()
    {
        return Phone.CameraPermissionGranted;
    }

    /// <summary>
    /// The callback gets (isGranted, showRationale).
    /// </summary>
    public void AskForCameraPermission(Action<bool, bool> onResult)
    {
        Phone.AskCameraPermission(onResult);
    }

    /// <summary>
    /// The callback gets (didSucceed, token); an empty token means the phone has no push service.
    /// </summary>
    public void RegisterForGCM(string senderId, Action<bool, string> onResult)
    {
        string token = Phone.RegisterForPush(senderId);
        onResult(token != null, token ?? string.Empty);
    }

    /// <summary>
    /// The callback gets (errorMessage, advertisingId, limitedAdTracking); errorMessage is null on
    /// success.
    /// </summary>
    public void FetchGoogleAID(Action<string, string, bool> onResult)
    {
        onResult(null, Phone.AdvertisingId, false);
    }

    public string GetAndroidID()
    {
        return Phone.AndroidId;
    }

    public int GetDeviceYearClass()
    {
        return Phone.YearClass;
    }
}
