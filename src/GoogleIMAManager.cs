using UnityEngine;
using System;

public class GoogleIMAManager {

    public static string _defaultAdTagUrl = "https://pubads.g.doubleclick.net/gampad/ads?sz=640x480&iu=/124319096/external/single_ad_samples&ciu_szs=300x250&impl=s&gdfp_req=1&env=vp&output=vast&unviewed_position_start=1&cust_params=deployment%3Ddevsite%26sample_ct%3Dskippablelinear&correlator=";

    public enum IMACloseStatus {
        NONE = 0,
        AD_CLICKED,
        AD_COMPLETE,
        AD_SKIPPED,
    };

    private static GoogleIMAManager _instance;

    private GoogleIMAHandler _handler;

	private static GoogleIMAManager Instance { get { 
        if (_instance == null)
            _instance = new GoogleIMAManager();
        return _instance; 
        } 
    }


    private static string _adTagUrl;

    private static Action<IMACloseStatus> _adCompleteCallback;

    public static void Configure(string adTagUrl) {
        _adTagUrl = adTagUrl;
    }

    public static void ShowAD(Action<IMACloseStatus> onCompleteCallback)
    {
        if (_adTagUrl == null || _adTagUrl.Length == 0) {
            Debug.Log ("GoogleIMAHandler not Configured, please setup the AD Tag URL via the static all to GoogleIMAHandler.Configure()");
            _adTagUrl = _defaultAdTagUrl;
        }

        // Set before showing: the editor handler reports the end of the ad inside ShowAd.
        _adCompleteCallback = onCompleteCallback;
        Instance.Initialize (_adTagUrl);
        Instance.ShowAd ();
    }

    private void Initialize(string adTagUrl) {
        #if UNITY_ANDROID && !UNITY_EDITOR
        _handler = new ImaHandlerAndroid();
        _handler.Initialize((x) => { OnAdComplete(x); }, adTagUrl);
        #else
        _handler = new ImaHandlerEditor();
        _handler.Initialize((x) => { OnAdComplete(x); }, adTagUrl);
        #endif 
    }

    private void OnAdComplete(IMACloseStatus status) {
        if (_adCompleteCallback != null)
            _adCompleteCallback (status);
    }

    private void ShowAd() {
        _handler.ShowAd ();
    }

    #region android

    private class ImaHandlerAndroid : GoogleIMAHandler {
        AndroidJavaClass _class;
        UnityCallbackProxyAndroid _callbackProxy;
        AndroidJavaObject _unityActivity;

        private Action<IMACloseStatus> _callback;

        public ImaHandlerAndroid() {
        }

        #region GoogleIMAHandler implementation

        public void Initialize (Action<IMACloseStatus> callback, string adTagUrl)
        {
            _callback = callback;
            _callbackProxy = new UnityCallbackProxyAndroid (this);

            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

            _unityActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            _class = new AndroidJavaClass("com.pelvivex.googleimaunity.GoogleIMAUnityBridge");
            _class.CallStatic("Initialize", _unityActivity, _callbackProxy, adTagUrl);
        }

        public void ShowAd ()
        {
            _class.CallStatic("ShowVideoAD");
        }

        public void Restore ()
        {
            _class.CallStatic ("RemoveVideoAD");
        }

        #endregion

        public void AdStateComplete()
        {
            if (_callback != null)
                _callback.Invoke (IMACloseStatus.AD_COMPLETE);
        }

        public void AdStateClicked()
        {
            if (_callback != null)
                _callback.Invoke (IMACloseStatus.AD_CLICKED);
        }

        public void AdStateSkipped()
        {
            if (_callback != null)
                _callback.Invoke (IMACloseStatus.AD_SKIPPED);
        }
    }

    private class UnityCallbackProxyAndroid : AndroidJavaProxy {
        ImaHandlerAndroid _handlerRef;


        public UnityCallbackProxyAndroid(ImaHandlerAndroid handlerRef) : base("com.pelvivex.googleimaunity.GoogleIMAUnityBridge$UnityCallbackProxy") {
            _handlerRef = handlerRef;
        }

        public void OnAdComplete() {
            Debug.Log ("Unity::OnAdComplete");
            _handlerRef.AdStateComplete ();
        }
        public void OnAdClicked() {
            Debug.Log ("Unity::OnAdClicked");
            _handlerRef.AdStateClicked ();
        }
        public void OnAdSkipped()
        {
            Debug.Log("Unity::OnAdSkipped");
            _handlerRef.AdStateSkipped();
        }
    }


    #endregion

    #region editor

    private class ImaHandlerEditor : GoogleIMAHandler {
        private Action<IMACloseStatus> _callback;

        public ImaHandlerEditor() {
        }

        #region GoogleIMAHandler implementation

        public void Initialize (Action<IMACloseStatus> callback, string adTagUrl)
        {
            _callback = callback;
        }

        public void ShowAd ()
        {
            if (_callback != null)
                _callback.Invoke (IMACloseStatus.AD_COMPLETE);
        }
        #endregion
    }
    #endregion

    #region protocol

    private interface GoogleIMAHandler {
        void Initialize(Action<IMACloseStatus> callback, string adTagUrl);
        void ShowAd();
    }

    #endregion

}
