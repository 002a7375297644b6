/*
 * Each time it is enabled, it shows either a native ad unit or a no-ad placeholder for its screen
 * and records ad analytics.
 */
using GreedyGame.Runtime.Units;
using UnityEngine;

public class GreedyGamesNativeAdsUiHandler : MonoBehaviour {
    public GameObject _GG_AdUnit;
    public GameObject _GG_NoAdUnit;
    public GreedyAds _ScreenName;

    private string _AdUnit;
    private Sprite _DefaultSprite;

    void Awake() {
        _DefaultSprite = _GG_AdUnit.GetComponent<SpriteRenderer>().sprite;
    }

    void OnEnable() {
        _AdUnit = CBHAGreedyGamesHandler.GetNativeAdUnitFor(_ScreenName);
        bool shouldLoadAppWall;

        string value = AppConfigUpdater.GetBackendValueFor(_AdUnit);
        // A missing backend value counts as enabled, while any value other than "true" disables
        // loading.
        shouldLoadAppWall = (value == null) || (value == "true");
        _GG_AdUnit.GetComponent<AdUnit>().Namespace = _AdUnit;
        Debug.Log("Setting ad unit id = " + _AdUnit);

        bool canShowGreedyAds = CBHAGreedyGamesHandler.CanShowGreedyAds();

        // Exactly one of the two objects is active, and the ad unit needs both the backend flag
        // and CanShowGreedyAds.
        _GG_AdUnit.SetActive(shouldLoadAppWall && canShowGreedyAds);
        _GG_NoAdUnit.SetActive(!shouldLoadAppWall || !canShowGreedyAds);

        if (canShowGreedyAds) {
            // The load events are counted whenever greedy ads are allowed, even when the backend
            // flag keeps the ad unit hidden.
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:CampaignLoaded:Native:UI", 1);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:CampaignLoadSum", 1);
        }

        // A sprite that differs from the one cached in Awake means the default has been replaced,
        // and that is counted as an ad view.
        if (canShowGreedyAds && _DefaultSprite != _GG_AdUnit.GetComponent<SpriteRenderer>().sprite) {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:AdView:Native:UI", 1);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:AdViewSum", 1);
        }
    }
}
