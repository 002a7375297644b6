/*
 * Decides whether to prompt the player to update by combining a locally stored nag schedule with a
 * remote check. Start stores the build's version number in ZPlayerPrefs and resets the nag period
 * on a fresh install or upgrade, then posts the version to a server. A successful reply can mark
 * an update available, replace the nag period and name a banner image that is saved to disk for
 * GetSavedImage; a failed request falls back to the stored schedule. Results live in static
 * fields, so callers should wait for IsStatusReady before reading IsUpdateAvailable or BannerUrl.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

using BestHTTP;

public class VersionUpdateManager :MonoBehaviour {

    public string _UpdateNotificationTitle;
    public string _UpdateNotificationBody;
    public string _UpdateNotificationButtonCopy;
	public UnityBridge _UnityBridge;

    /// <summary>
    /// Set in Awake; GetAppStoreUrl returns null until then.
    /// </summary>
    public static VersionUpdateManager _instance = null;

    public string _AppstoreURL = "https://play.google.com/store/apps/details?id=com.pelvivex.cbhaalpha&hl=en";
    /// <summary>
    /// Compared with the stored last version and with the server's current_version; an upgrade is
    /// detected only when this exceeds the stored value.
    /// </summary>
    public int _CurrentUpdateVersion = 100;
    /// <summary>
    /// Used for both the connect timeout and the total request timeout, in seconds.
    /// </summary>
    [Range(5,60)]
    public int _TimeOut = 5;

    public int _DefaultDaysToNag = 30;

    /// <summary>
    /// These keys hold the nag period and the date it was set; CheckForPlayerNagging compares that
    /// date with today.
    /// </summary>
    private static string _VERSION_NUM_DAYS_TO_NAG_KEY = "VERSION_NUM_DAYS_TO_NAG";
    private static string _VERSION_LAST_INFO_DATE_KEY = "VERSION_LAST_INFO_DATE";

    private static string _VERSION_LAST_VERSION = "VERSION_LAST_VERSION";

    private static string _URL_END_POINT = "https://updates.example/unglee/promptAt";

    private static string _JSON_KEY_MY_VERSION = "my_version";
    private static string _JSON_KEY_CURRENT_VERSION = "current_version";
    private static string _JSON_KEY_PROMPT_AFTER = "prompt_after";
    private static string _JSON_KEY_BANNER_URL = "banner_url";

    /// <summary>
    /// Shared across instances and reset at the start of each CheckForUpdate.
    /// </summary>
    private static bool _updateStatusReady = false;
    private static bool _updateAvailable = false;
    private static string _bannerUrl = null;

    public static string GetAppStoreUrl()
    {
        if(_instance == null)
        {
            return null;
        }

        return _instance._AppstoreURL;
    }

    public static bool IsStatusReady
    {
        get
        {
            return _updateStatusReady;
        }
    }

    public static bool IsUpdateAvailable
    {
        get
        {
            return _updateAvailable;
        }
    }

    public static string BannerUrl
    {
        get
        {
            return _bannerUrl;
        }
    }

    #region Local code for Player nagging to update to newer versions.

    void Awake()
    {
        _instance = this;
    }

    bool IsFreshInstall()
    {
        return !ZPlayerPrefs.HasKey(_VERSION_LAST_VERSION);
    }

    void SetDefaultDaysToNag()
    {
        // A negative inspector value is made positive, so -7 becomes 7 days.
        if(_DefaultDaysToNag < 0)
        {
            _DefaultDaysToNag = Mathf.Abs(_DefaultDaysToNag);
        }

        SetNumberOfDaysToNag(_DefaultDaysToNag);
    }

    // Use this for initialization
    void Start () {

        if(IsFreshInstall())
        {
            ZPlayerPrefs.SetInt(_VERSION_LAST_VERSION, _CurrentUpdateVersion);

            SetDefaultDaysToNag();
        }
        else
        {
            int lastversionNum = ZPlayerPrefs.GetInt(_VERSION_LAST_VERSION);
            
            // Only a higher build number resets the nag period; the same or a lower version keeps
            // the existing schedule.
            if(lastversionNum < _CurrentUpdateVersion)
            {
                ZPlayerPrefs.SetInt(_VERSION_LAST_VERSION, _CurrentUpdateVersion);
                
                SetDefaultDaysToNag();
            }
        }
        CheckForUpdate();
    }
    
    void CheckForUpdate(){
        // Cleared first so that callers polling IsStatusReady don't see the previous run's result
        // while the request is in flight.
        _updateStatusReady = false;
        _updateAvailable = false;

        Dictionary<string,int> playerInfo = new Dictionary<string, int>();
        playerInfo[_JSON_KEY_MY_VERSION] = _CurrentUpdateVersion;

        string requestInfoString = MiniJSONV.Json.Serialize(playerInfo);

        HTTPRequest request = null;
        
        // BestHTTP calls OnResponse asynchronously when the request completes, fails or times out.
        request = new HTTPRequest(new Uri(_URL_END_POINT), HTTPMethods.Post, OnResponse);
        
        request.SetHeader("Content-Type", "application/json");
        
        request.RawData = Encoding.UTF8.GetBytes(requestInfoString);
        request.ConnectTimeout = TimeSpan.FromSeconds(_TimeOut);
        request.Timeout = TimeSpan.FromSeconds(_TimeOut);
        request.Send();
    }

    void OnResponse(HTTPRequest req, HTTPResponse res){
        if (req.Exception != null)
        {
            Debug.LogWarning(req.Exception);
        }
        
        switch (req.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
            // Only a 200 reply is parsed; other finished statuses change no state here.
            if (res != null && res.StatusCode == 200)
            {
                CheckInfoForUpdate(res.DataAsText);
            }
            break;
            // Errors, aborts and timeouts fall back to the locally stored nag schedule and then
            // mark the status ready.
            default:
            {
                if(CheckForPlayerNagging())
                {
                    _updateAvailable = true;
                }

                _updateStatusReady = true;
                
                break;
            }
        }
    }

    void CheckInfoForUpdate(string info){
        Dictionary<string, object> remoteInfo = (Dictionary<string, object>)MiniJSONV.Json.Deserialize(info);

        if(remoteInfo == null)
        {
            Debug.LogError("CheckInfoForUpdate:: Response string not JSON or Invalid");
            return;
        }

        int currentVersion = _CurrentUpdateVersion;
        if(remoteInfo.ContainsKey(_JSON_KEY_CURRENT_VERSION))
        {
            // The boxed value is unboxed as Int64 and then narrowed, because unboxing a boxed
            // Int64 directly to int throws InvalidCastException.
            currentVersion = (int)(Int64)remoteInfo[ _JSON_KEY_CURRENT_VERSION];

            if(CheckVersionStatus(currentVersion))
            {
                _updateAvailable = true;
            }
        }

        int daysToNag = 0;
        if(remoteInfo.ContainsKey(_JSON_KEY_PROMPT_AFTER))
        {
            daysToNag = (int)(Int64)remoteInfo[ _JSON_KEY_PROMPT_AFTER];
            // A server-supplied prompt_after replaces the local nag period, restamps today's date
            // and reschedules the reminder.
            SetNumberOfDaysToNag(daysToNag);
        }

        _bannerUrl = (string)remoteInfo[ _JSON_KEY_BANNER_URL];
        _updateStatusReady = true;
        // Ready is set before the banner download starts, so the image may not be on disk yet when
        // callers read the status.
        DownloadImage(_bannerUrl);
    }

    private bool CheckForPlayerNagging()
    {
        if(ZPlayerPrefs.HasKey(_VERSION_NUM_DAYS_TO_NAG_KEY))
        {
            string dateString = ZPlayerPrefs.GetString(_VERSION_LAST_INFO_DATE_KEY);
            // Parsed in the invariant culture, as SetNumberOfDaysToNag writes it, so a culture
            // change between runs reads the same date.
            DateTime lastInfoDate = DateTime.Parse(dateString, CultureInfo.InvariantCulture);
            // Counts whole days since the stored date; for example, a date ten days ago with a
            // period of 7 gives 10 >= 7, so the player is nagged.
            int days = (DateTime.Today - lastInfoDate).Days;      
            int numDaysToNag = ZPlayerPrefs.GetInt(_VERSION_NUM_DAYS_TO_NAG_KEY);      

            if(days >= numDaysToNag)
            {
                //version update prompting
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The comparison is strictly greater, so an equal server version is not treated as an update.
    /// </summary>
    private bool CheckVersionStatus(int newVersion)
    {
        if(newVersion > _CurrentUpdateVersion)
        {
            //version upload required
            return true;
        }
        return false;
    }

    private void SetNumberOfDaysToNag(int numDays)
    {
        ZPlayerPrefs.SetInt(_VERSION_NUM_DAYS_TO_NAG_KEY, numDays);
        // Each call restarts the period from today, so the countdown runs from the latest reset
        // rather than from install.
        ZPlayerPrefs.SetString(_VERSION_LAST_INFO_DATE_KEY, DateTime.Today.ToString("d", CultureInfo.InvariantCulture));

        ScheduleNotification(numDays);
    }

    private void DownloadImage(string bannerURL)
    {
        var request = new HTTPRequest(new Uri(bannerURL), (req, resp) =>
           {
                if (req.Exception != null)
                {
                    Debug.LogError(req.Exception);
                }
                if(resp != null)
                {
                    if(resp.StatusCode == 200 || resp.StatusCode == 304)
                    {
                        // This must match the path GetSavedImage reads, and each successful
                        // download overwrites the file.
                        string filePath = System.IO.Path.Combine(Application.persistentDataPath, "UpdateImage.png");

                        System.IO.File.WriteAllBytes(filePath, resp.Data);
                    }
                }
                    
            });

        request.Send();
    }

    public Sprite GetSavedImage()
    {
        string filePath = System.IO.Path.Combine(Application.persistentDataPath, "UpdateImage.png");
        if(System.IO.File.Exists(filePath))
        {
            byte[] fileArray = System.IO.File.ReadAllBytes(filePath);
            // LoadImage replaces the 1x1 size with the decoded image's dimensions.
            Texture2D texture = new Texture2D(1,1);
           
            texture.LoadImage(fileArray);
            
            return Sprite.Create(texture,new Rect(0f, 0f, texture.width, texture.height) , new Vector2(0.5f,0.5f));
        }
        return null;
    }

	//Scheduling Notification for version update reminder
	private void ScheduleNotification(int days) {

        // Periods over 14 days schedule nothing; at 14 days the delay is 1,209,600,000 ms, which
        // still fits in an int.
        if(days > 14)
        {
            return;
        }

		int millisecondsInDay = 24*60*60*1000;
		int timeToDelay = days * millisecondsInDay;
		
		// The title is also passed as the ticker text, and the image argument is empty.
		ScheduleLocalNotification(4, timeToDelay, _UpdateNotificationTitle,_UpdateNotificationBody,_UpdateNotificationTitle, "small_icon", String.Empty, _UpdateNotificationButtonCopy, "version_update", GoogleAnalyticsV4.GAPropertyID());
	}

	private void ScheduleLocalNotification (int id, int time, string title, string body, string ticker, string icon, string image, string buttonCopy, string gaTrackingLabel, string gaPropertyID) {
		// Logs a scheduled event to analytics, then passes every argument to the bridge with the
		// extra flag set to true.
		GoogleAnalyticsV4.getInstance().LogEvent("PN", "scheduled", gaTrackingLabel, 1);
		_UnityBridge.ScheduleLocalNotification(id,time,title,body,ticker,icon,image,buttonCopy,true,gaTrackingLabel,gaPropertyID);
	}
   #endregion
}
