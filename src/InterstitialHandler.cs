using System;

/// <summary>
/// The second ad network, used when Heyzap has nothing: a Google IMA video ad, or the in-house
/// vector ad when that experiment is on. A video counts as watched when it plays to the end.
/// </summary>
public class InterstitialHandler
{
    public static InterstitialHandler _Instance = new InterstitialHandler();

    static bool _Initialized;
    static bool _VectorAdsEnabled;

    public void InitializeInterstitial()
    {
        GoogleIMAManager.Configure(GoogleIMAManager._defaultAdTagUrl);
        _Initialized = true;
    }

    public static void EnableVectorAds(bool state)
    {
        _VectorAdsEnabled = state;
    }

    public static bool IsInterstitialAvailable()
    {
        return _Initialized && !VectorADHandler.IsADPlaying;
    }

    public static void ShowIncentivizedAd(Action<bool> cb, Action<bool> hide, Action<bool> onInitAdWatch)
    {
        if (!IsInterstitialAvailable())
        {
            if (onInitAdWatch != null)
            {
                onInitAdWatch(false);
            }
            if (hide != null)
            {
                hide(false);
            }
            return;
        }

        if (onInitAdWatch != null)
        {
            onInitAdWatch(true);
        }
        Action<bool> done = (watched) =>
        {
            if (cb != null)
            {
                cb(watched);
            }
            if (hide != null)
            {
                hide(true);
            }
        };
        if (_VectorAdsEnabled && VectorADHandler.PlayAD(done))
        {
            return;
        }
        GoogleIMAManager.ShowAD((status) => done(status == GoogleIMAManager.IMACloseStatus.AD_COMPLETE));
    }
}
