/*
 * Sends player-milestone events to AppsFlyer and mirrors each one as a GameAnalytics design event,
 * remembering one-time milestones across launches in ZPlayerPrefs. The static did* fields cache
 * those flags: -1 means not yet read from prefs, 0 means not reported and 1 means reported, and
 * ReportOnceCached moves them in that order. ReportVideoWatched keeps a saved lifetime count and
 * an in-memory session count and feeds both into the once-only video milestones. The Awake
 * instance only sets up the AppsFlyer SDK; the report methods are static.
 */
using GameAnalyticsSDK;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CBHAAppsFlyerHelper : MonoBehaviour
{
    static CBHAAppsFlyerHelper _I;

    static DateTime _lastVideoWatchedAt;

    static int videosWatchedInSession;

    static int didPurchaseChar = -1;

    static int didReportScore = -1;

    static int didWatchVideo = -1;

    static int didWatch3Video = -1;

    static int didWatch2VideoIS = -1;

    static int _VideosWatched = -1;

    static string _VideosWatchedKey = "z_player_prefs_cbha_apps_flyer_videos_watched";

    void Awake()
    {
        // Only the first instance sets up AppsFlyer; later copies disable themselves and leave _I
        // pointing at the first.
        if (_I != null)
        {
            Debug.LogWarning("Another instance of CBHAAppsFlyerHelper is running. Disabling myself");
            enabled = false;
            return;
        }

        _I = this;
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.setIsDebug(false);
    }

    /// <summary>
    /// Events carry no parameters; the GameAnalytics copy gets an "AppsFlyer:" prefix and a value
    /// of 1.
    /// </summary>
    static void trackEvent(string eventName)
    {
        AppsFlyer.trackRichEvent(eventName, new Dictionary<string, string>());
        GameAnalytics.NewDesignEvent("AppsFlyer:" + eventName, 1f);
    }

    /// <summary>
    /// Only the exact ranks 2, 5 and 20 report, and there is no once-only guard, so calling again
    /// with one of them sends the event again.
    /// </summary>
    public static void ReportRankUp(int rank)
    {
        if (rank == 2)
        {
            trackEvent("mm_rank2");
        }

        if (rank == 5)
        {
            trackEvent("mm_rank5");
        }

        if (rank == 20)
        {
            trackEvent("mm_rank20");
        }
    }

    /// <summary>
    /// Loads the flag lazily on first use, writing 0 if the key is absent, then fires onReport only
    /// while the flag is 0; the flag is set to 1 and saved before the callback runs, so later calls
    /// in this or any future launch do nothing.
    /// </summary>
    static void ReportOnceCached(ref int cachedValue, string onceKey, Action onReport)
    {
        if (cachedValue == -1)
        {
            if (ZPlayerPrefs.HasKey(onceKey))
            {
                cachedValue = ZPlayerPrefs.GetInt(onceKey);
            }
            else
            {
                cachedValue = 0;
                ZPlayerPrefs.SetInt(onceKey, 0);
                PlayerPrefs.Save();
            }
        }

        if (cachedValue == 0)
        {
            cachedValue = 1;
            ZPlayerPrefs.SetInt(onceKey, 1);
            PlayerPrefs.Save();
            onReport();
        }
    }

    public static void ReportCharacterPurchase()
    {
        ReportOnceCached(ref didPurchaseChar, "z_player_prefs_cbha_apps_flyer_did_purchase_character", () => trackEvent("mm_firstCharacter"));
    }

    public static void ReportScore(int score)
    {
        // The score must be strictly above 2000, so a score of 2000 does not count.
        if (score > 2000)
        {
            ReportOnceCached(ref didReportScore, "z_player_prefs_cbha_apps_flyer_did_report_score", () => trackEvent("mm_scoreAbove2k"));
        }
    }

    public static void ReportPurchaseCompleted(float amt, string skuID)
    {
        // AppsFlyer gets the amount as text, with a fixed currency and a quantity of 1.
        Dictionary<string, string> purchaseValues = new Dictionary<string, string>();
        purchaseValues.Add("af_currency", "INR");
        purchaseValues.Add("af_revenue", amt.ToString());
        purchaseValues.Add("af_quantity", "1");
        AppsFlyer.trackRichEvent("af_purchase", purchaseValues);
        // Revenue is truncated to whole units; the tiny offset only helps values within 1e-9
        // below a whole number.
        GameAnalytics.NewBusinessEvent("INR", (int)(amt + 1e-09), "Laddoo", skuID.TrimForGA(), "Coin Bank");
    }

    public static void ReportVideoWatched()
    {
        // Same lazy load as ReportOnceCached, but the stored value is a running count rather than
        // a flag.
        if (_VideosWatched == -1)
        {
            if (ZPlayerPrefs.HasKey(_VideosWatchedKey))
            {
                _VideosWatched = ZPlayerPrefs.GetInt(_VideosWatchedKey);
            }
            else
            {
                _VideosWatched = 0;
                ZPlayerPrefs.SetInt(_VideosWatchedKey, 0);
                PlayerPrefs.Save();
            }
        }

        _VideosWatched++;
        ZPlayerPrefs.SetInt(_VideosWatchedKey, _VideosWatched);
        PlayerPrefs.Save();
        videosWatchedInSession++;

        // _lastVideoWatchedAt starts at DateTime.MinValue, so the first view after launch, or any
        // view more than two hours after the last one, starts a new session count of 1.
        if (DateTime.Now - _lastVideoWatchedAt > TimeSpan.FromHours(2d))
        {
            videosWatchedInSession = 1;
        }

        // Example: views one hour apart give session counts 1 and then 2, because the first view
        // is reset to 1 and the second is within two hours, so mm_watchTwoVideoIS fires on the
        // second.
        if (videosWatchedInSession >= 2)
        {
            ReportOnceCached(ref didWatch2VideoIS, "z_player_prefs_cbha_apps_flyer_did_watch_2video_is", () => trackEvent("mm_watchTwoVideoIS"));
        }

        // Always true after the increment above, so the first view ever sends mm_watchFirstVideo;
        // the third lifetime view sends mm_watchThirdVideo.
        if (_VideosWatched > 0)
        {
            ReportOnceCached(ref didWatchVideo, "z_player_prefs_cbha_apps_flyer_did_watch_video", () => trackEvent("mm_watchFirstVideo"));
        }

        if (_VideosWatched > 2)
        {
            ReportOnceCached(ref didWatch3Video, "z_player_prefs_cbha_apps_flyer_did_watch_3video", () => trackEvent("mm_watchThirdVideo"));
        }

        _lastVideoWatchedAt = DateTime.Now;
    }

    /// <summary>
    /// True once ReportVideoWatched has run in any launch, because that call always writes this
    /// key.
    /// </summary>
    public static bool IsAdWatcher()
    {
        return ZPlayerPrefs.HasKey("z_player_prefs_cbha_apps_flyer_did_watch_video");
    }
}
