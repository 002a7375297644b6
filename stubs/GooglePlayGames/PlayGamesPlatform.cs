// Stand-in for Google Play Games plugin for Unity (GooglePlayGames): one local player signs in when asked; achievement progress is kept in memory.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum UIStatus
    {
        Valid = 1,
        InternalError = -2,
        NotAuthorized = -3,
        Timeout = -5,
        UserClosedUI = -6
    }
}

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }

        /// <summary>
        /// Sign-in is decided by DeclinesSignIn alone, and the callback runs inside this call with
        /// no sign-in screen; the real plugin goes through Google's sign-in flow.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = !PlayGamesPlatform.DeclinesSignIn;
            Debug.Log("PlayGames: sign-in " + (authenticated ? "succeeded" : "refused"));
            if (callback != null)
            {
                callback(authenticated);
            }
        }
    }

    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform s_Instance;
        private readonly PlayGamesLocalUser _localUser = new PlayGamesLocalUser();
        private readonly Dictionary<string, double> _progress = new Dictionary<string, double>();

        // The stand-in's setting: the player refuses to sign in.
        public static bool DeclinesSignIn;

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new PlayGamesPlatform();
                }
                return s_Instance;
            }
        }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        public void SignOut()
        {
            Debug.Log("PlayGames: signed out");
            _localUser.authenticated = false;
        }

        public void ShowAchievementsUI(Action<UIStatus> callback)
        {
            UIStatus status = _localUser.authenticated ? UIStatus.Valid : UIStatus.NotAuthorized;
            Debug.Log("PlayGames: achievements UI " + status);
            if (callback != null)
            {
                callback(status);
            }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = _localUser.authenticated;
            if (ok)
            {
                double old;
                _progress.TryGetValue(achievementID, out old);
                // Progress is kept only in this dictionary and is never lowered; nothing is sent
                // to Google's servers.
                _progress[achievementID] = Math.Max(old, progress);
            }
            Debug.Log("PlayGames: progress " + achievementID + " " + progress + (ok ? "" : " refused: not signed in"));
            if (callback != null)
            {
                callback(ok);
            }
        }

        // What the stand-in holds, for tests: an achievement's reported progress (0 when none).
        public double ProgressOf(string achievementID)
        {
            double p;
            return _progress.TryGetValue(achievementID, out p) ? p : 0;
        }

        public static void Reset()
        {
            s_Instance = null;
            DeclinesSignIn = false;
        }
    }
}
