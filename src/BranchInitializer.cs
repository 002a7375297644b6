/*
 * Starts a Branch session at launch and forwards the session parameters to MMaadharClient once
 * both the session callback and SetMMIDToBranch have run. _callbackBranchAddWait starts at 2, and
 * each of those two paths decrements it. Whichever runs second brings it to 0 and triggers
 * SendParamatersToMMAdhar, in either order. Only the first instance becomes Instance, and any
 * later instance disables itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class BranchInitializer: MonoBehaviour
{
    public static BranchInitializer Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// PlayerPrefs key whose value is 1 once setIdentity has been called, so the identity is set at
    /// most once while the stored pref remains.
    /// </summary>
    static string BRANCH_USER_ID = "player_branch_user_id";
    Dictionary<string, object> _branchCallback;
    private int _callbackBranchAddWait;

    void Awake ()
    {
      if (Instance != null) {
        Debug.LogWarning ("Another instance of the branch initializer exists. Disabling this one.");
        enabled = false;
        return;
      }
      Instance = this;
      _branchCallback = new Dictionary<string,object> ();
      _callbackBranchAddWait = 2;
    }

    void Start()
    {
        Branch.initSession(ZPlayerPrefsManager.IsFirstLaunch(), CallbackWithParams);
    }

    public void CallbackWithParams(Dictionary<string, object> parameters, string error)
    {
        if (error != null)
        {
            //The Branch callback resulted in error.
            Debug.LogWarning("Branch Error: " + error);
        }
        else
        {
            //The Branch callback resulted in success.
            Debug.Log("Branch initialization completed: ");
            // An error callback skips this block and does not decrement the counter, so forwarding
            // waits for a successful callback.
            _branchCallback = parameters;

            if(--_callbackBranchAddWait == 0)
            {
                SendParamatersToMMAdhar();
            }

            DeeplinkController.Instance.CheckForDefferedDeeplink();
        }
    }

    public void SetMMIDToBranch(string mmid, string secret) {
        if (PlayerPrefs.GetInt (BRANCH_USER_ID, 0) == 0 && !string.IsNullOrEmpty (mmid)) {
            Branch.setIdentity(mmid);
            Debug.Log("Identity set");
            PlayerPrefs.SetInt (BRANCH_USER_ID, 1);
        }

        if(--_callbackBranchAddWait == 0)
        {
            SendParamatersToMMAdhar();
        }
    }

    private void SendParamatersToMMAdhar()
    {
        foreach(string key in _branchCallback.Keys)
        {
            MMaadharClient.Instance.AppendToClientExt("branch_param_"+ key, _branchCallback [key].ToString ());
        }

        _branchCallback = null;
    }
}
