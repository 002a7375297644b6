using System;
using UnityEngine;

/// <summary>
/// Tells whether the phone is online (Phone, the device stand-in), and when it is not shows the
/// no-internet popup, which the back key or its OK button closes, or the no-internet beacon,
/// which stays up until a run starts.
/// </summary>
public class InternetConnectionHandler : MonoBehaviour
{
    public GameObject _NoInternetPopup;
    public GameObject _NoInternetBeacon;

    static InternetConnectionHandler _instance;

    /// <summary>
    /// Called when a run starts; hides the beacon.
    /// </summary>
    public static Action _GameStartedDisableBeacon = HideBeacon;

    void Awake()
    {
        _instance = this;
        _NoInternetPopup.SetActive(false);
        _NoInternetBeacon.SetActive(false);
        BackButtonHandler.forNoInternetPopUp = CloseNoInternetPopup;
    }

    public static bool HasInternetConnection()
    {
        return Phone.IsOnline;
    }

    /// <summary>
    /// Online: the callback gets true. Offline: the popup opens and the callback gets false.
    /// </summary>
    public static void MaybeShowNoInternetPopup(Action<bool> onResult)
    {
        bool online = HasInternetConnection();
        if (!online)
        {
            Debug.Log("No internet connection");
            if (_instance != null)
            {
                _instance._NoInternetPopup.SetActive(true);
                BackButtonHandler.IsNoInternetPopUpActive = true;
            }
        }
        if (onResult != null)
        {
            onResult(online);
        }
    }

    /// <summary>
    /// Offline: the beacon is shown. The callback gets whether it was shown.
    /// </summary>
    public static void MaybeShowNoInternetBeacon(Action<bool> onFinish)
    {
        bool shown = false;
        if (!HasInternetConnection())
        {
            Debug.Log("No internet connection");
            if (_instance != null)
            {
                _instance._NoInternetBeacon.SetActive(true);
                shown = true;
            }
        }
        if (onFinish != null)
        {
            onFinish(shown);
        }
    }

    public void CloseNoInternetPopup()
    {
        _NoInternetPopup.SetActive(false);
        BackButtonHandler.IsNoInternetPopUpActive = false;
    }

    static void HideBeacon()
    {
        if (_instance != null)
        {
            _instance._NoInternetBeacon.SetActive(false);
        }
    }
}
