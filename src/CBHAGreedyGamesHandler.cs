/*
 * Looks up GreedyGame ad unit ids for screens and spawnable object types from inspector-filled
 * arrays, and requests float ad heads when allowed. Awake stores the scene instance and ad manager
 * in statics and selects the ProdOnly arrays, which the static helpers then read. CanShowGreedyAds
 * is the common gate: it needs that instance, tutorial mode off and the campaign loader
 * initialised. FetchGreedyAdUnit adds a per-unit backend switch and logs request and view events
 * around the fetch.
 */
using GameAnalyticsSDK;
using GreedyGame.Runtime.Common;
using System;
using UnityEngine;

[Serializable]
public class GreedyFloatAdsHolder
{
    public GreedyAds _ScreenName;
    public string _AdUnitId;
}

[Serializable]
public class GreedyNativeAdsHolder
{
    public SpawnableObjectType _ObjectType;
    public GreedyAds _ScreenName;
    public string _AdUnitId;
}

public class CBHAGreedyGamesHandler : MonoBehaviour
{
    static GreedyAdManager _GreedyAdManager;

    static CBHAGreedyGamesHandler _Instance;

    public GreedyFloatAdsHolder[] _FloatAdsHolderDevOnly;

    public GreedyFloatAdsHolder[] _FloatAdsHolderProdOnly;

    GreedyFloatAdsHolder[] _FloatAdsHolder;

    public GreedyNativeAdsHolder[] _NativeAdsHolderDevOnly;

    public GreedyNativeAdsHolder[] _NativeAdsHolderProdOnly;

    GreedyNativeAdsHolder[] _NativeAdsHolder;

    void Awake()
    {
        _GreedyAdManager = GreedyAdManager.Instance;
        _Instance = this;
        _FloatAdsHolder = _FloatAdsHolderProdOnly;
        _NativeAdsHolder = _NativeAdsHolderProdOnly;
    }

    private void Start()
    {
        // The gate result is appended to the event name as True or False, both at launch and each
        // time focus returns.
        GameAnalytics.NewDesignEvent("AdEvents:SDK:OnLaunch:" + CanShowGreedyAds());
    }

    void OnApplicationFocus(bool status)
    {
        if (status)
        {
            GameAnalytics.NewDesignEvent("AdEvents:SDK:OnAppFocus:" + CanShowGreedyAds());
        }
    }

    public static bool CanShowGreedyAds()
    {
        if(_Instance == null)
        {
            return false;
        }

        if (TutorialModeManager.IsTutorialEnabled())
        {
            return false;
        }

        return GreedyCampaignLoader.Inited();
    }

    public static void FetchGreedyAdUnit(GreedyAds screenName)
    {
        if (!CanShowGreedyAds())
        {
            return;
        }

        string unit = _Instance.GetAdUnitIdForScreen(screenName);
        bool fetchGreedyAd = true;
        // A missing backend value (null) allows the fetch; any value other than exactly "true",
        // such as "false", blocks it.
        string shouldPoll = AppConfigUpdater.GetBackendValueFor(unit);
        fetchGreedyAd = shouldPoll == null || shouldPoll == "true";

        if (GreedyCampaignLoader.Inited() && fetchGreedyAd)
        {
            GameAnalytics.NewDesignEvent("AdEvents:CampaignLoaded:Float:" + screenName.ToString().TrimForGA() + ":AdRequest", 1f);
            GameAnalytics.NewDesignEvent("AdEvents:CampaignLoadedSum", 1f);
            _GreedyAdManager.FetchAdHead(unit);
            GameAnalytics.NewDesignEvent("AdEvents:AdView:Float:" + screenName.ToString().TrimForGA(), 1f);
            GameAnalytics.NewDesignEvent("AdEvents:AdViewSum", 1f);
        }
        else
        {
            Debug.LogWarning("Greedy Games not initied or Ad Unit killed");
        }
    }

    /// <summary>
    /// Does nothing until Awake has cached the ad manager.
    /// </summary>
    public static void RemoveAllGreedyAdHeads()
    {
        if(_GreedyAdManager != null)
        {
            _GreedyAdManager.RemoveAllAdHead();
        }
    }

    string GetAdUnitIdForScreen(GreedyAds screenName)
    {
        // Linear search: with duplicate screens the first entry wins, and a screen that is not
        // listed gives null.
        for(int i = 0; i < _FloatAdsHolder.Length; i++)
        {
            if(screenName == _FloatAdsHolder[i]._ScreenName)
            {
                return _FloatAdsHolder[i]._AdUnitId;
            }
        }

        return null;
    }

    public static string GetNativeAdUnitFor(SpawnableObjectType type)
    {
        // Requires Awake to have set _Instance; the first matching entry wins and no match returns
        // null.
        for (int i = 0; i < _Instance._NativeAdsHolder.Length; i++)
        {
            if (type == _Instance._NativeAdsHolder[i]._ObjectType)
            {
                return _Instance._NativeAdsHolder[i]._AdUnitId;
            }
        }

        return null;
    }

    public static string GetNativeAdUnitFor(GreedyAds screen)
    {
        // Same search over the native array, keyed by screen instead of object type.
        for (int i = 0; i < _Instance._NativeAdsHolder.Length; i++)
        {
            if (screen == _Instance._NativeAdsHolder[i]._ScreenName)
            {
                return _Instance._NativeAdsHolder[i]._AdUnitId;
            }
        }

        return null;
    }
}
