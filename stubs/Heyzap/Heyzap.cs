// Stand-in for the Heyzap ads SDK (Heyzap namespace): an ad is ready once fetched, and only while the device is online (stubs/Device: DEVICE_ONLINE=0 is offline); a shown ad plays out on the next frame, and a rewarded video is always watched to the end.
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        static bool _Started;

        /// <summary>
        /// The publisher ID and options are ignored in this stub; the Heyzap SDK starts with them.
        /// </summary>
        public static void Start(string publisherId, int options)
        {
            _Started = true;
            HeyzapUnityManager.Ensure();
        }

        internal static bool IsStarted()
        {
            return _Started;
        }
    }

    public class HZIncentivizedShowOptions
    {
        public string Tag = "default";
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener _Listener;
        static readonly HashSet<string> _Fetched = new HashSet<string>();

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            _Listener = listener;
        }

        /// <summary>
        /// A fetch here only records the tag and raises no event, while the Heyzap SDK tells the
        /// display listener "available" or "fetch_failed" when a fetch ends.
        /// </summary>
        public static void Fetch(string tag)
        {
            if (!HeyzapAds.IsStarted())
            {
                return;
            }
            _Fetched.Add(tag);
        }

        public static bool IsAvailable(string tag)
        {
            return Phone.IsOnline && _Fetched.Contains(tag);
        }

        public static void ShowWithOptions(HZIncentivizedShowOptions options)
        {
            string tag = options.Tag;
            if (!IsAvailable(tag) || !_Fetched.Remove(tag))
            {
                HeyzapUnityManager.Post(() => Raise("failed", tag));
                return;
            }
            Debug.Log("Heyzap: rewarded video " + tag + " playing");
            HeyzapUnityManager.Post(() => Raise("show", tag));
            HeyzapUnityManager.Post(() => Raise("incentivized_result_complete", tag));
            HeyzapUnityManager.Post(() => Raise("hide", tag));
        }

        static void Raise(string state, string tag)
        {
            if (_Listener != null)
            {
                _Listener(state, tag);
            }
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener _Listener;
        static bool _Fetched;

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            _Listener = listener;
        }

        public static void Fetch()
        {
            if (HeyzapAds.IsStarted())
            {
                _Fetched = true;
            }
        }

        public static bool IsAvailable()
        {
            return Phone.IsOnline && _Fetched;
        }

        public static void Show()
        {
            if (!IsAvailable())
            {
                HeyzapUnityManager.Post(() => Raise("failed"));
                return;
            }
            _Fetched = false;
            Debug.Log("Heyzap: interstitial shown");
            HeyzapUnityManager.Post(() => Raise("show"));
            HeyzapUnityManager.Post(() => Raise("hide"));
        }

        static void Raise(string state)
        {
            if (_Listener != null)
            {
                _Listener(state, "default");
            }
        }
    }

    // The SDK's callback object: it hands the queued ad events to the game on the next frame, as the native side would.
    class HeyzapUnityManager : MonoBehaviour
    {
        static HeyzapUnityManager _Instance;
        static readonly Queue<System.Action> _Pending = new Queue<System.Action>();

        internal static void Ensure()
        {
            if (_Instance == null)
            {
                // Events queued for a manager that is gone (the scene was torn down) are dropped.
                _Pending.Clear();
                GameObject go = new GameObject("HeyzapUnityManager");
                DontDestroyOnLoad(go);
                _Instance = go.AddComponent<HeyzapUnityManager>();
            }
        }

        internal static void Post(System.Action action)
        {
            Ensure();
            _Pending.Enqueue(action);
        }

        void Update()
        {
            int count = _Pending.Count;
            for (int i = 0; i < count; i++)
            {
                _Pending.Dequeue()();
            }
        }
    }
}
