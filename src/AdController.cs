/*
 * Routes requests for rewarded ads to one of two ad handlers after an internet check, trying
 * HeyZapHandler first and InterstitialHandler second. The scene component registers itself as
 * _Instance in Awake and initializes both handlers in Start, so _Instance must be set before the
 * offline and no-ad paths run. The handler used last is kept in a static string that GetAdType
 * returns.
 */
using UnityEngine;
using System;


public class AdController : MonoBehaviour {
  /// <summary>
  /// Empty until the first ad is shown; it is overwritten on each successful pick and left
  /// unchanged when no ad is available.
  /// </summary>
  private static String AdWatchedType = String.Empty;

  public static AdController _Instance;

  void Awake () {
    _Instance = this;
  }

  // Use this for initialization
  void Start () {
    InitializeHandlers ();
  }

  public static void EnableVectorAds(bool state) {
    HeyZapHandler.EnableVectorAds (state);
    InterstitialHandler.EnableVectorAds (state);
  }

  public void InitializeHandlers() {
    HeyZapHandler.InitializeHeyzap ();
    InterstitialHandler._Instance.InitializeInterstitial ();
  }

  private static bool IsHeyzapAvailable(String adTypeTag) {
    return HeyZapHandler.IsHeyzapAvailable (adTypeTag);
  }

  private static bool IsInterstitialAvailable() {
    return InterstitialHandler.IsInterstitialAvailable ();
  }

  public static bool IsAdAvailable(String adTypeTag) {
    return InterstitialHandler.IsInterstitialAvailable() || HeyZapHandler.IsHeyzapAvailable(adTypeTag);
  }

  public static void ShowIncentivizedAd(String adTypeTag, Action<bool> cb, Action<bool> hide = null, Action<bool> onInitAdWatch = null) {
    InternetConnectionHandler.MaybeShowNoInternetPopup((hasInternet) => {
      if (hasInternet) {
        if (IsHeyzapAvailable(adTypeTag)) {
          AdWatchedType = "Heyzap";
          HeyZapHandler.ShowIncentivizedAd (adTypeTag, cb, hide, onInitAdWatch);
        }
        else if (IsInterstitialAvailable()) {
          AdWatchedType = "Interstitial";
          InterstitialHandler.ShowIncentivizedAd (cb, hide, onInitAdWatch);
        }
        else {
          // With no ad from either handler, both handlers are reinitialized so a later request may
          // succeed, onInitAdWatch(false) reports that no watch started, and hide(true) lets the
          // caller close its UI.
          AdController._Instance.InitializeHandlers();
          if (onInitAdWatch != null) {
            onInitAdWatch(false);
          }
          ShowToast ("Ad not available.");
          if (hide != null) {
            hide (true);
          }
        }
      } else {
        // Offline path: same steps as the no-ad path, but without the toast.
        AdController._Instance.InitializeHandlers();
        if (onInitAdWatch != null) {
          onInitAdWatch(false);
        }

        if (hide != null){
          hide (true);
        }
      }
    }
    );
  }

  public String GetAdType(){
    return AdWatchedType;
  }


  public static void ShowToast(String message){
    GlobalScreenHolder.ShowToast (message);
  }
}
