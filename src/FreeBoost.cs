/*
 * Offers a free reward on the game-over screen in exchange for watching a rewarded ad.
 * CheckIfFreeAvailable shows the Free button only while the gameplay ad is available, and pressing
 * it opens a sliding popup showing the booster and laddoo amounts. ShowAd checks the connection,
 * closes the popup and passes the ad to the success controller, whose callback grants boosts or
 * laddoos only if the ad was watched. Every close path clears the shared
 * BackButtonHandler.IsMysteryBoxActive flag, slides the popup out and deactivates it once the
 * animation has run.
 */
using System.Collections;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class FreeBoost : MonoBehaviour
{
    public GameObject _FreePopUpCanvas;
    public GameObject _FreeButton;
    public GameObject _FreePopUp;
    public Text _Booster;
    public Text _Laddoo;
    public Button _BoosterButton;
    public Button _LaddooButton;
    public int _BoostReward = 2;
    public int _LaddooReward = 10;
    public AdWatchedSuccessController _AdWatchedSuccessController;
    public Text _BoosterInFreePopUp;
    public Text _LaddooInFreePopUp;

    void Start()
    {
        // Registers CloseFreePopUp under the forMysteryBox hook so BackButtonHandler can close
        // this popup.
        BackButtonHandler.forMysteryBox = CloseFreePopUp;
    }

    public void CheckIfFreeAvailable()
    {
        if (HeyZapHandler.IsHeyzapAvailable(HeyZapHandler.HEYZAP_GAMEPLAY_AD))
        {
            GameAnalytics.NewDesignEvent("GameOver:FreeButtonShown");
            _FreeButton.SetActive(true);
        }
        else
        {
            GameAnalytics.NewDesignEvent("GameOver:FreeButtonHidden");

            _FreeButton.SetActive(false);
        }
    }

    public void ShowFreePopUp()
    {
        CBHAAnalyticsHandler.ReportScreen("FreePopup");
        CBHAAnalyticsHandler.ReportUIButtonPress("GameOver", "Free");
        _FreePopUpCanvas.SetActive(true);
        _FreePopUp.SetActive(true);
        _BoosterInFreePopUp.text = _BoostReward.ToString();
        _LaddooInFreePopUp.text = _LaddooReward.ToString();
        // Set here and cleared by each of the three close methods, so every path that opens the
        // popup must end in one of them.
        BackButtonHandler.IsMysteryBoxActive = true;
        SetSlideInAnimation(_FreePopUp, true);
    }

    public void CloseFreePopUp()
    {
        SetSlideInAnimation(_FreePopUp, false);
        BackButtonHandler.IsMysteryBoxActive = false;
        // The coroutine is started by its name string, so renaming CloseOnEnd would stop the popup
        // from being deactivated without a compile error.
        StartCoroutine("CloseOnEnd");
        CBHAAnalyticsHandler.ReportUIButtonPress("FreePopUp", "Close");
    }

    public void ShowAd(Button buttonPressed)
    {
        InternetConnectionHandler.MaybeShowNoInternetPopup(
            (bool hasInternet) => {
                if (hasInternet)
                {
                    // Any button other than _BoosterButton is treated as the laddoo button, both
                    // here and when choosing the reward.
                    CBHAAnalyticsHandler.ReportUIButtonPress("FreePopup", buttonPressed == _BoosterButton ? "AdForBooster" : "AdForLaddoo");
                    // If the ad is not available, nothing happens and the popup stays open.
                    if (HeyZapHandler.IsHeyzapAvailable(HeyZapHandler.HEYZAP_GAMEPLAY_AD))
                    {
                        // The popup starts sliding out before the ad is requested.
                        CloseFreePopUpForViewingAd();
                        if (buttonPressed == _BoosterButton)
                        {
                            string reward = "You earned " + _BoostReward.ToString();
                            // The first argument selects the booster case, and the reward is
                            // granted only when the callback reports that the ad was watched.
                            _AdWatchedSuccessController.AdForRewardHandler(true, reward, (bool didWatch) =>
                            {
                                if (didWatch)
                                {
                                    GiveReward(true);
                                }
                            });
                        }
                        else
                        {
                            string reward = "You earned " + _LaddooReward.ToString();
                            _AdWatchedSuccessController.AdForRewardHandler(false, reward, (bool didWatch) =>
                            {
                                if (didWatch)
                                {
                                    GiveReward(false);
                                }
                            });
                        }
                    }
                }
                else {
                    CloseFreePopUpForNoInternet();
                }
            });
    }

    /// <summary>
    /// True adds _BoostReward to Gangajal (2 by default), and false adds _LaddooReward laddoos (10
    /// by default).
    /// </summary>
    private void GiveReward(bool isBootReward)
    {
        SoundManager.PlayEffect(SoundEffects.RANK_UP);
        if (isBootReward)
        {
            GangajalManager.AddGangajal(_BoostReward);
        }
        else
        {
            LaddooController.AddLaddoosToTotalOnAd(_LaddooReward);
        }
    }

    private void SetSlideInAnimation(GameObject popUp, bool state)
    {
        // Uses the first Animator found under the popup, so the popup must have one.
        popUp.GetComponentInChildren<Animator>().SetBool("SlideIn", state);
    }

    IEnumerator CloseOnEnd()
    {
        // Waits for the length of the layer-0 state that is current when the coroutine starts,
        // then hides the popup.
        yield return new WaitForSeconds(_FreePopUp.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).length);
        _FreePopUp.SetActive(false);
    }

    /// <summary>
    /// Does the same as CloseFreePopUp but sends no close-button analytics.
    /// </summary>
    private void CloseFreePopUpForNoInternet()
    {
        SetSlideInAnimation(_FreePopUp, false);
        BackButtonHandler.IsMysteryBoxActive = false;
        StartCoroutine("CloseOnEnd");
    }

    /// <summary>
    /// Does the same as CloseFreePopUp but sends no close-button analytics.
    /// </summary>
    private void CloseFreePopUpForViewingAd()
    {
        SetSlideInAnimation(_FreePopUp, false);
        BackButtonHandler.IsMysteryBoxActive = false;
        StartCoroutine("CloseOnEnd");
    }

}
