/*
 * Shows the mystery-box popup when a gameplay ad is ready, and a no-video popup otherwise. Any
 * reward button closes the popup and rolls a reward before the ad plays. Watching the ad fully
 * credits laddoos or gangajal; then the callback stored by ShowPopUp gets the outcome, and
 * ShowMysteryBoxPopUp's callback passes a watched reward on to the reward popup.
 */
using UnityEngine;
using System.Collections;

public class MysteryBoxUIHandler : MonoBehaviour {

    public static MysteryBoxUIHandler _Instance;

    public GameObject _MysteryBoxPopUp;
    public GameObject _FreeButton;
    public GameObject _NoVideoPopUp;
    /// <summary>
    /// Set by ShowPopUp and called when the popup closes or the ad finishes. It must be set before
    /// either of those paths runs.
    /// </summary>
    private System.Action<bool, bool, RewardObject> _OnClose;
    public AdWatchedSuccessController _AdWatchedSuccessController;
    public bool _UseCountProb;
    /// <summary>
    /// ZPlayerPrefs key counting the presses that used the session-based odds.
    /// </summary>
    private static string COUNT_BASED_PROBABILITY = "CountBasedProb";


    void Start()
    {
        _Instance = this;

        BackButtonHandler.forMysteryBox = CloseMysteryBoxButtonClick;
        BackButtonHandler.forNoVideoPopUp = CloseNoVideoPopUp;
    }

    void Update() {
        
    }

    /// <summary>
    /// The free button shows only while a gameplay ad is ready, and each check logs whether it was
    /// shown.
    /// </summary>
    public void CheckIfFreeAvailable()
    {
        if (HeyZapHandler.IsHeyzapAvailable(HeyZapHandler.HEYZAP_GAMEPLAY_AD))
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("GameOver:FreeButtonShown");
            _FreeButton.SetActive(true);
        }
        else 
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("GameOver:FreeButtonHidden");
            _FreeButton.SetActive(false);
        }
    }

    //Function to Activate MysteryBox. It includes all funtions to be done before showing MysteryBox PopUp.
    public void ShowMysteryBoxPopUp()
    {
        if (HeyZapHandler.IsHeyzapAvailable(HeyZapHandler.HEYZAP_GAMEPLAY_AD))
        {
            ShowPopUp((closed, didWatchVideo, reward) =>
            {
                // These reports fire when the popup finishes, closed or after the ad, not when it
                // opens.
                CBHAAnalyticsHandler.ReportScreen("MysteryBox");
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:TotalImp:Native:UI", 1.0f);
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:TotalImpSum", 1.0f);

                if (closed && !didWatchVideo)
                {
                    Debug.Log("Video not watched...");
                }
                else if (didWatchVideo)
                {
                    Debug.Log("Video watched completely");
                    // GiveReward only shows the reward; the amounts were already added in
                    // WatchVideoButtonClick.
                    GiveReward(reward);
                }
            });
        }
        else 
        {
            ShowNoVideoAvailablePopUp();
        }
    }

    void ShowPopUp(System.Action<bool, bool, RewardObject> onFinish)
    {
        _MysteryBoxPopUp.SetActive(true);
        BackButtonHandler.IsMysteryBoxActive = true;
        SetSlideInAnimation(_MysteryBoxPopUp, true);
        _OnClose = onFinish;
        BackButtonHandler.IsMysteryBoxActive = true;
    }

    void SetSlideInAnimation(GameObject popUp, bool state)
    {
        popUp.GetComponentInChildren<Animator>().SetBool("SlideIn", state);
    }

    public void CloseMysteryBoxButtonClick()
    {
        SetSlideInAnimation(_MysteryBoxPopUp, false);
        BackButtonHandler.IsMysteryBoxActive = false;
        StartCoroutine("CloseOnEnd");

        CBHAAnalyticsHandler.ReportUIButtonPress("MysteryBox", "Close");
        BackButtonHandler.IsMysteryBoxActive = false;
        // The close path reports closed, not watched, no reward.
        _OnClose(true, false, null);
    }

    System.Collections.IEnumerator CloseOnEnd()
    {
        // Waits one length of the animator's current state before deactivating the popup, so the
        // slide-out can play.
        yield return new WaitForSeconds(_MysteryBoxPopUp.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).length);
        _MysteryBoxPopUp.SetActive(false);
    }

    void WatchVideoButtonClick()
    {
        if (HeyZapHandler.IsHeyzapAvailable(HeyZapHandler.HEYZAP_GAMEPLAY_AD))
        {
            CloseFreePopUpForViewingAd();

            // The reward is rolled before the ad plays and is credited only if the ad is watched.
            RewardObject reward = new RewardObject();

            if (_UseCountProb)
            {
                // The counter goes up before it is read, so the first session-based press uses
                // session 1 and the second uses session 2.
                SetSession();
                int session = GetSessionNumber();
                reward = MysteryBoxHandler.GetReward(session);
            }
            else
            {
                reward = MysteryBoxHandler.GetReward();
            }

            _AdWatchedSuccessController.AdForMysteryBox((didWatch) =>
            {

                if (didWatch)
                {
                    // Only LADDOO and BOOSTER rewards credit anything here; other types still
                    // reach _OnClose.
                    if (reward._Type == RewardType.LADDOO)
                    {
                        LaddooController.AddLaddoosToTotalOnAd(reward._RewardAmount);
                    }
                    else if (reward._Type == RewardType.BOOSTER)
                    {
                        GangajalManager.AddGangajal(reward._RewardAmount);
                    }

                    _OnClose(true, true, reward);
                }
                else
                {
                    _OnClose(true, false, null);
                }

            });
        }
    }

    void CloseFreePopUpForViewingAd()
    {
        SetSlideInAnimation(_MysteryBoxPopUp, false);
        BackButtonHandler.IsMysteryBoxActive = false;
        StartCoroutine("CloseOnEnd");
    }

    void GiveReward(RewardObject reward)
    {
        RewardPopUpUIHandler._Instance.ShowRewardPopUp(reward, () => { });
    }

    void SetSession()
    {
        // First time!!!
        if (!ZPlayerPrefs.HasKey(COUNT_BASED_PROBABILITY))
        {
            ZPlayerPrefs.SetInt(COUNT_BASED_PROBABILITY, 1);
            ZPlayerPrefs.Save();
        }
        else
        {
            int session = ZPlayerPrefs.GetInt(COUNT_BASED_PROBABILITY);
            session++;
            ZPlayerPrefs.SetInt(COUNT_BASED_PROBABILITY, session);
            ZPlayerPrefs.Save();
        }
    }

    int GetSessionNumber()
    {
        return ZPlayerPrefs.GetInt(COUNT_BASED_PROBABILITY);
    }

    void ShowNoVideoAvailablePopUp()
    {
        _NoVideoPopUp.SetActive(true);
        BackButtonHandler.IsNoVideoPopUpActive = true;
    }

    public void CloseNoVideoPopUp()
    {
        _NoVideoPopUp.SetActive(false);
        BackButtonHandler.IsNoVideoPopUpActive = false;

    }

    /// <summary>
    /// The tier is rolled inside WatchVideoButtonClick; which of these four buttons was pressed
    /// only changes the reported button name.
    /// </summary>
    public void CommonRewardClicked()
    {
        WatchVideoButtonClick();
        CBHAAnalyticsHandler.ReportUIButtonPress("MysteryBox", "CommonReward");
    }
    public void MediumRewardClicked()
    {
        WatchVideoButtonClick();
        CBHAAnalyticsHandler.ReportUIButtonPress("MysteryBox", "MediumReward");
    }
    public void RareRewardClicked()
    {
        WatchVideoButtonClick();
        CBHAAnalyticsHandler.ReportUIButtonPress("MysteryBox", "RareReward");
    }

    public void FreeButtonClicked()
    {
        WatchVideoButtonClick();
        CBHAAnalyticsHandler.ReportUIButtonPress("MysteryBox", "FreeButton");
    }
}
