// Stand-in for Google Mobile Ads (AdMob) Unity SDK: an interstitial that is always loaded after LoadAd; Show reports it opened and closed at once.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class InterstitialAd
    {
        readonly string _AdUnitId;
        bool _Loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            _AdUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            _Loaded = true;
        }

        public bool IsLoaded()
        {
            return _Loaded;
        }

        public void Show()
        {
            if (!_Loaded)
            {
                return;
            }
            _Loaded = false;
            UnityEngine.Debug.Log("AdMob: ad " + _AdUnitId + " shown");
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }

        public void Destroy()
        {
            _Loaded = false;
        }
    }
}
