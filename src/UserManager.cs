/*
 * Keeps a player spending category in ZPlayerPrefs and reports it to GameAnalytics as custom
 * dimension 02, and reports a build tag as dimension 03. The first UserManager to start becomes
 * the static instance; later ones disable themselves. PostPayment and PostWatch move the category
 * from "default" to "spender" or "watcher", and either one to "paynwatch" once both have happened.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class UserManager : MonoBehaviour
{
    string _lastKnownState = null;
    string _lastKnownStateKey = "z_player_prefs_user_mgr_last_known_state";

    void Start()
    {
        if(_I != null)
        {
            Debug.LogWarning("Another instance of User Manager is running. Disabling myself.");
            this.enabled = false;
            return;
        }
        
        _I = this;

        if(ZPlayerPrefs.HasKey(_lastKnownStateKey))
        {
            _lastKnownState = ZPlayerPrefs.GetString(_lastKnownStateKey);
        }
        else
        {
            _lastKnownState = "default";
            GameAnalytics.SetCustomDimension02(_lastKnownState);
            ZPlayerPrefs.SetString(_lastKnownStateKey, _lastKnownState);
            PlayerPrefs.Save();
        }

        // The tag is "b" plus the app version with its last character replaced by 'x', e.g.
        // version 1.2.3 gives b1.2.x.
        string customDimComp = "b" + Application.version;
        char[] customDimCompSplit = customDimComp.ToCharArray();
        customDimCompSplit[customDimCompSplit.Length - 1] = 'x';
        customDimComp = new string(customDimCompSplit);

        Debug.Log("Built game analytics version: " + customDimComp);
        GameAnalytics.SetCustomDimension03(customDimComp);
    }

    static UserManager _I = null;

    /// <summary>
    /// _I is set in Start, so calling this before any UserManager has started throws a null
    /// reference.
    /// </summary>
    public static void PostPayment()
    {
        if(_I._lastKnownState == "default")
        {
            _I._lastKnownState = "spender";
            GameAnalytics.SetCustomDimension02(_I._lastKnownState);
            ZPlayerPrefs.SetString(_I._lastKnownStateKey, _I._lastKnownState);
            PlayerPrefs.Save();
        }
        // The two checks are separate ifs, but a state set by the first never matches the second.
        if(_I._lastKnownState == "watcher")
        {
            _I._lastKnownState = "paynwatch";
            GameAnalytics.SetCustomDimension02(_I._lastKnownState);
            ZPlayerPrefs.SetString(_I._lastKnownStateKey, _I._lastKnownState);
            PlayerPrefs.Save();
        }
    }

    public static void PostWatch()
    {
        if(_I._lastKnownState == "default")
        {
            _I._lastKnownState = "watcher";
            GameAnalytics.SetCustomDimension02(_I._lastKnownState);
            ZPlayerPrefs.SetString(_I._lastKnownStateKey, _I._lastKnownState);
            PlayerPrefs.Save();
        }
        if(_I._lastKnownState == "spender")
        {
            _I._lastKnownState = "paynwatch";
            GameAnalytics.SetCustomDimension02(_I._lastKnownState);
            ZPlayerPrefs.SetString(_I._lastKnownStateKey, _I._lastKnownState);
            PlayerPrefs.Save();
        }
    }
}
