/*
 * Randomly offers a popup that nudges the player to set up a bobble head. It is never offered
 * during the tutorial or once a bobble is configured. ShowPopUp stores the caller's callback.
 * ClosePopUp, reached from the close button, the back key or TakeSelfie, hides the popup and
 * reports true.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using GameAnalyticsSDK;

public class BobbleNudgeHandler : MonoBehaviour, IPopUpHandler {
    public static BobbleNudgeHandler _Instance;
    public GameObject _PopUp;
    // Use this for initialization
    void Start() {
        _Instance=this;
        BackButtonHandler.forBobbleNudge = new Action(ClosePopUp);
    }

    // Update is called once per frame
    void Update() {

    }

    public bool CanShowPopUp(float prob) {

        if(TutorialModeManager.IsTutorialEnabled()) {
            return false;
        }

        // prob is the chance of showing; with 0.3 the popup appears on about 30% of checks, 0
        // never shows it and any value above 1 always does.
        if (!BobbleHeadManager.IsBobbleConfigured() && UnityEngine.Random.Range(0f, 1f) < prob) {
            return true;
        }
        return false;
    }

    Action<bool> onFinish;
    public void ShowPopUp(Action<bool> onComplete) {
        _PopUp.SetActive(true);
        BackButtonHandler.IsBobbleNudgeActive = true;
        onFinish = onComplete;
    }

    public void ClosePopUp() {
        _PopUp.SetActive(false);
        BackButtonHandler.IsBobbleNudgeActive = false;
        onFinish(true);
    }

    /// <summary>
    /// The bobble flow starts first, then the popup closes, so onFinish still receives true.
    /// </summary>
    public void TakeSelfie() {
        StartScreenHandler._Instance.StartBobbleFromMainScreen();
        ClosePopUp();
    }
}
