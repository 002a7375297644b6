/*
 * Shows two AdMob ads loaded at startup, one through the interstitial methods and one through the
 * video methods, both held as InterstitialAd objects. Start stores the component in the static
 * _Instance and then starts loading both ads, so the static Show methods work only after Start has
 * run. A Show call displays its ad only if it has finished loading, and it hooks the close event.
 * When the ad is closed, its handler destroys that ad object and requests a new one.
 */
using UnityEngine;
using GoogleMobileAds.Api;
public class AdMobHandler : MonoBehaviour {
    static string _InterstitialAdId;
    static string _VideoAdId;
    InterstitialAd _InterstitialAd;
    InterstitialAd _VideoAd;
    static AdMobHandler _Instance;

    /// <summary>
    /// _Instance must be set first because both Fetch methods reach the ad fields through it.
    /// </summary>
    void Start() {
        _Instance = this;
        _InterstitialAdId = "ca-app-pub-0000000000000000/0000000000";
        _VideoAdId = "ca-app-pub-0000000000000000/1111111111";
        FetchInterstitial();
        FetchVideoAd();
    }

    static void FetchInterstitial() {
        _Instance._InterstitialAd = new InterstitialAd(_InterstitialAdId);
        AdRequest n_Request = new AdRequest.Builder().Build();
        _Instance._InterstitialAd.LoadAd(n_Request);
    }
    static void FetchVideoAd() {
        _Instance._VideoAd = new InterstitialAd(_VideoAdId);
        AdRequest n_Request = new AdRequest.Builder().Build();
        _Instance._VideoAd.LoadAd(n_Request);
    }
    public static void ShowAdMobInterstitial() {
        if (_Instance._InterstitialAd.IsLoaded()) {
            _Instance._InterstitialAd.Show();
            CBHAAnalyticsHandler.ReportScreen("AdMobInterstitial");
            // Removing the handler before adding it leaves at most one close subscription on this
            // ad object, even if Show runs again.
            _Instance._InterstitialAd.OnAdClosed -= _Instance.HandleInterstitialClosed;
            _Instance._InterstitialAd.OnAdClosed += _Instance.HandleInterstitialClosed;
        }
    }
    public static void ShowAdMobVideoAd() {
        if (_Instance._VideoAd.IsLoaded()) {
            _Instance._VideoAd.Show();
            _Instance._VideoAd.OnAdClosed -= _Instance.HandleVideoClosed;
            _Instance._VideoAd.OnAdClosed += _Instance.HandleVideoClosed;
        }
    }

    public void HandleInsterstitialFetch(object sender, System.EventArgs args) {
        ShowAdMobInterstitial();
    }
    /// <summary>
    /// Destroys the ad that was shown and loads a new one, so a later ShowAdMobInterstitial has an
    /// ad to display once loading finishes.
    /// </summary>
    public void HandleInterstitialClosed(object sender, System.EventArgs args) {
        _InterstitialAd.Destroy();
        FetchInterstitial();
    }

    public void HandleVideoClosed(object sender, System.EventArgs args) {
        _VideoAd.Destroy();
        FetchVideoAd();
    }

    public void HandleVideoAdFetch(object sender, System.EventArgs args) {
        ShowAdMobVideoAd();
    }
}
