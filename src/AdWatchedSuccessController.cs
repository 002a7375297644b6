/*
 * Plays a rewarded ad and, if the player watched it, shows a popup with the reward's sprite and
 * message. The caller's completion callback is held in _OnContinueClicked until the popup is
 * dismissed through ContinueClickedFromGUI, which is reached from the GUI or the back key. If the
 * ad was not watched, the callback runs at once with false. The mystery-box path skips the popup
 * and passes the result straight through. BackButtonHandler.IsAdWatchSuccessPopUpActive tracks
 * whether the popup is open.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;
using System;

public class AdWatchedSuccessController : MonoBehaviour
{
    public Text _Rewardmessage;
    public Image _Reward;
    public Sprite _Laddu;
    public Sprite _Boost;
    public GameObject _PopUp;
    Action _OnContinueClicked;


    void Start()
    {
        // The back key goes through the same continue path, so the popup closes and the stored
        // callback fires either way.
        BackButtonHandler.forAdWatchSuccessPopUp = new Action(() => { ContinueClickedFromGUI();});
    }

    public void AdForRewardHandler(bool isBoost, string rewardMsg, Action<bool> onComplete)
    {
        SetUpReward(isBoost, rewardMsg);

        HeyZapHandler.ShowIncentivizedAd(HeyZapHandler.HEYZAP_GAMEPLAY_AD, new Action<bool>((didWatch) =>
        {
            if (didWatch)
            {
                GameAnalytics.NewDesignEvent("FreePopupAd:Success");

                _PopUp.SetActive(true);

                BackButtonHandler.IsAdWatchSuccessPopUpActive = true;

                // Completion is deferred: onComplete(true) only runs once the player dismisses the
                // popup, not when the ad ends.
                _OnContinueClicked = new Action(() =>
                {
                    onComplete(true);
                });
            }
            else
            {
                GameAnalytics.NewDesignEvent("FreePopupAd:Failure");

                onComplete(false);
            }
        }), null);
    }

    /// <summary>
    /// Same flow as AdForRewardHandler, but without the GameAnalytics success and failure events.
    /// </summary>
    public void AdForFreeNotificationHandler(bool isBoost, string rewardMsg, Action<bool> onComplete)
    {
        SetUpReward(isBoost, rewardMsg);

        HeyZapHandler.ShowIncentivizedAd(HeyZapHandler.HEYZAP_GAMEPLAY_AD, new Action<bool>((didWatch) =>
        {
            if (didWatch)
            {
                _PopUp.SetActive(true);

                BackButtonHandler.IsAdWatchSuccessPopUpActive = true;

                _OnContinueClicked = new Action(() =>
                {
                    onComplete(true);
                });
            }
            else
            {
                onComplete(false);
            }
        }), null);
    }

    /// <summary>
    /// No popup and no reward setup here; the watched flag goes straight to onComplete.
    /// </summary>
    public void AdForMysteryBox(Action<bool> onComplete)
    {
        HeyZapHandler.ShowIncentivizedAd(HeyZapHandler.HEYZAP_GAMEPLAY_AD, new Action<bool>((didWatch) =>
        {
            if (didWatch)
            {
                onComplete(true);
            }
            else
            {
                onComplete(false);
            }
        }), null);
    }

    public void ContinueClickedFromGUI()
    {
        _PopUp.SetActive(false);

        BackButtonHandler.IsAdWatchSuccessPopUpActive = false;

        _OnContinueClicked();
    }


    /// <summary>
    /// isBoost only chooses between the boost and laddu sprites; the message text is set the same
    /// way in both branches.
    /// </summary>
    void SetUpReward(bool isBoost,string RewardMsg)
    {
        if (isBoost) {
            _Reward.overrideSprite = _Boost;
            _Rewardmessage.text = RewardMsg;
        }
        else {
            _Reward.overrideSprite = _Laddu;
            _Rewardmessage.text = RewardMsg;
        }      
    }

}
