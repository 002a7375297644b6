using System;
using Heyzap;
using UnityEngine;

/// <summary>
/// The game's wrapper over the Heyzap network: rewarded videos per tag (gameplay rewards and
/// content trials) and the game-over interstitial, which becomes an in-house vector ad when that
/// experiment is on.
/// </summary>
public class HeyZapHandler : MonoBehaviour
{
    public const string HEYZAP_GAMEPLAY_AD = "GamePlay";
    public const string HEYZAP_CONTENT_AD = "Content";

    const string PUBLISHER_ID = "publisher-id";

    /// <summary>
    /// Raised with true when a rewarded video asked for from the revive screen has no ad to show.
    /// </summary>
    public event Action<bool> _IncentivizedAdNoAd;

    static HeyZapHandler _Instance;
    static bool _Initialized;
    static bool _VectorAdsEnabled;

    static Action<bool> _OnWatched;
    static Action<bool> _OnHide;
    static bool _Completed;

    void Awake()
    {
        _Instance = this;
    }

    public static void InitializeHeyzap()
    {
        if (!_Initialized)
        {
            HeyzapAds.Start(PUBLISHER_ID, HeyzapAds.FLAG_NO_OPTIONS);
            HZIncentivizedAd.SetDisplayListener(OnIncentivizedState);
            HZInterstitialAd.SetDisplayListener(OnInterstitialState);
            _Initialized = true;
        }
        FetchAll();
    }

    public static void EnableVectorAds(bool state)
    {
        _VectorAdsEnabled = state;
    }

    public static bool IsHeyzapAvailable(string tag)
    {
        return _Initialized && HZIncentivizedAd.IsAvailable(tag);
    }

    /// <summary>
    /// onWatched hears whether the video was watched to the end; hide hears true when a shown ad
    /// closes and false when none could be shown; onInitAdWatch hears whether an ad started.
    /// </summary>
    public static void ShowIncentivizedAd(string tag, Action<bool> onWatched, Action<bool> hide = null, Action<bool> onInitAdWatch = null)
    {
        if (!IsHeyzapAvailable(tag))
        {
            if (onInitAdWatch != null)
            {
                onInitAdWatch(false);
            }
            NoAd(onWatched, hide);
            return;
        }

        if (onInitAdWatch != null)
        {
            onInitAdWatch(true);
        }
        _OnWatched = onWatched;
        _OnHide = hide;
        _Completed = false;
        HZIncentivizedAd.ShowWithOptions(new HZIncentivizedShowOptions { Tag = tag });
    }

    public static void ShowInterstitial()
    {
        // The app config's interstitial section: shown (or the vector ad in its place) only while
        // enabled on game over, once the game overs so far have reached its minimum.
        if (!AppConfigManager.IsInterstitialEnabledOnGameOver || GameOverManager.GetGameOverCount() < AppConfigManager.MinimumGameOversRequiredBeforeShowingInterstitial)
        {
            return;
        }
        if (_VectorAdsEnabled && VectorADHandler.PlayAD(null))
        {
            return;
        }
        if (_Initialized && HZInterstitialAd.IsAvailable())
        {
            HZInterstitialAd.Show();
        }
    }

    static void FetchAll()
    {
        if (!HZIncentivizedAd.IsAvailable(HEYZAP_GAMEPLAY_AD))
        {
            HZIncentivizedAd.Fetch(HEYZAP_GAMEPLAY_AD);
        }
        if (!HZIncentivizedAd.IsAvailable(HEYZAP_CONTENT_AD))
        {
            HZIncentivizedAd.Fetch(HEYZAP_CONTENT_AD);
        }
        if (!HZInterstitialAd.IsAvailable())
        {
            HZInterstitialAd.Fetch();
        }
    }

    // A revive asked for a video that is not there: the revive screen falls back to its panel
    // without video instead of ending the run.
    static void NoAd(Action<bool> onWatched, Action<bool> hide)
    {
        bool forRevive = ReviveScreen.ForRevive;
        ReviveScreen.ForRevive = false;
        if (forRevive && _Instance != null && _Instance._IncentivizedAdNoAd != null)
        {
            _Instance._IncentivizedAdNoAd(true);
        }
        else if (onWatched != null)
        {
            onWatched(false);
        }
        if (hide != null)
        {
            hide(false);
        }
    }

    static void OnIncentivizedState(string state, string tag)
    {
        switch (state)
        {
            case "incentivized_result_complete":
                _Completed = true;
                break;
            case "incentivized_result_incomplete":
                _Completed = false;
                break;
            case "hide":
                Finish(true);
                break;
            case "failed":
                Finish(false);
                break;
        }
    }

    // Called once per shown video: the watch result first, then the hide, then the next fetch.
    static void Finish(bool shown)
    {
        Action<bool> onWatched = _OnWatched;
        Action<bool> hide = _OnHide;
        bool completed = _Completed;
        _OnWatched = null;
        _OnHide = null;
        _Completed = false;
        ReviveScreen.ForRevive = false;

        if (onWatched != null)
        {
            onWatched(shown && completed);
        }
        if (hide != null)
        {
            hide(shown);
        }
        FetchAll();
    }

    static void OnInterstitialState(string state, string tag)
    {
        if (state == "hide" || state == "failed")
        {
            FetchAll();
        }
    }
}
