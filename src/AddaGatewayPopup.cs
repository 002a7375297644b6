/*
 * Shows the gateway popup, which offers to join the main adda or to enter a code. The join button
 * stays locked until AddaTutorialStateManager allows multiplayer. When Show gets a back-button
 * callback, BackButtonHandler's mode-selector flag and handler are saved in static fields and
 * replaced with an empty handler. Each way out (the close callback, the back button, enter code,
 * join) restores them and clears _OnBackButton, so the restore happens once. Confetti plays the
 * first time the unlocked popup is shown without the full-adda message, and a PlayerPrefs key
 * records that it has played.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using PelviVex.UI;
using Duck.Tutorial;

[RequireComponent(typeof(PelviVex.Core.UI.UIWindow))]
public class AddaGatewayPopup : MonoBehaviour
{

    PelviVex.Core.UI.UIWindow _winRef;
    PelviVex.Core.UI.UIWindow WindowRef
    {
        get
        {
            if (_winRef == null) _winRef = GetComponent<PelviVex.Core.UI.UIWindow>();
            return _winRef;
        }
    }

    /// <summary>
    /// PlayerPrefs key; once it is set, confetti doesn't play again.
    /// </summary>
    const string FirstTimeShown_KEY = "ADDA_GATEWAY_POPUP_FIRST_TIME_SHOWN";

    #region References
    [SerializeField]
    Button _JoinBheemButton;
    [SerializeField]
    Button _EnterCodeButton;
    [SerializeField]
    Text _DescriptionTextRef;
    [SerializeField]
    ConfettiEffect _ConfettiLeft;
    [SerializeField]
    ConfettiEffect _ConfettiRight;
    [SerializeField]
    Text _JoinBheemButtonText;
    #endregion

    #region Members
    System.Action _OnBackButton;
    [SerializeField]
    float _ConfettiDuration = 1f;
	#endregion

	#region DATA
    [SerializeField]
    string _JoinBheemLockedString = "Rank 2";
    [SerializeField]
    string _JoinBheemUnlockedString = "Join Now!";
    [SerializeField]
    string _defaultMessage = "Join Bheem Da Adda to play with Bheem and gang!";
    [SerializeField]
    string _addaFullMessage = "Adda you tried joining is full, Why dont you join Bheem Da Adda and play with the gang!";
    #endregion

    #region BackButton override logic

    /// <summary>
    /// Saved BackButtonHandler state. It is static, so every instance of the popup shares it.
    /// </summary>
    static bool oldModeSelectorEnabled = false;

    static System.Action oldOnModeSelectorEnabled;
    public static void ResetBackButtonToOld()
    {
        BackButtonHandler.IsModeSelectorAvailable = oldModeSelectorEnabled;
        BackButtonHandler.forModeSelectorScreen = oldOnModeSelectorEnabled;
    }
    /// <summary>
    /// Saves the current flag and handler, then sets the flag to true and installs an empty
    /// handler. ResetBackButtonToOld writes the saved values back.
    /// </summary>
    public static void DisableBackButtonHandler()
    {
        oldModeSelectorEnabled = BackButtonHandler.IsModeSelectorAvailable;
        if (BackButtonHandler.forModeSelectorScreen != null)
        {
            // A handler that is present is cloned; a missing one is saved as null.
            oldOnModeSelectorEnabled = (System.Action)BackButtonHandler.forModeSelectorScreen.Clone();
        }
        else
        {
            oldOnModeSelectorEnabled = null;
        }
        BackButtonHandler.IsModeSelectorAvailable = true;
        BackButtonHandler.forModeSelectorScreen = () => { };
    }
    #endregion

    public void Show(bool addaFull, System.Action onBackButton = null)
    {
        if (onBackButton != null)
        {
            _OnBackButton = onBackButton;
            DisableBackButtonHandler();
        }

        _DescriptionTextRef.text = addaFull ? _addaFullMessage : _defaultMessage;
        if (AddaTutorialStateManager.CanPlayMultiplayer)
        {
            _JoinBheemButton.SetEnabled(true);
            _JoinBheemButton.GetComponent<Animator>().enabled = true;
            _JoinBheemButtonText.text = _JoinBheemUnlockedString;
        }
        else
        {
            _JoinBheemButton.SetEnabled(false);
            _JoinBheemButton.GetComponent<Animator>().enabled = false;
            _JoinBheemButtonText.text = _JoinBheemLockedString;
        }
        WindowRef.Show();
        // If the window closes by another path while a back callback is still set, the saved back
        // handling is restored here.
        WindowRef.SetOnCloseCallback(() =>
        {
            if (_OnBackButton != null)
            {
                ResetBackButtonToOld();
                _OnBackButton = null;
            }
        });

        // Back runs the caller's callback and restores the saved handling before the
        // analytics-reporting close.
        WindowRef.SetOnBackButtonInterceptHandler(() =>
        {
            if (_OnBackButton != null)
            {
                _OnBackButton();
                ResetBackButtonToOld();
                _OnBackButton = null;
            }
            UserInitiatedClose();

        });
        if (!addaFull)
            HandleConfetti();
    }

    private void HandleConfetti()
    {
        // The key is written before spawning, so confetti appears only on the first qualifying
        // Show.
        if (AddaTutorialStateManager.CanPlayMultiplayer)
        {
            if (PlayerPrefs.HasKey(FirstTimeShown_KEY))
                return;

            PlayerPrefs.SetInt(FirstTimeShown_KEY, 1);
            _ConfettiLeft.StartSpawning();
            _ConfettiRight.StartSpawning();

            // Both effects are stopped after _ConfettiDuration seconds.
            this.RunLater(_ConfettiDuration, () =>
            {
                _ConfettiLeft.StopSpawning();
                _ConfettiRight.StopSpawning();
            });
        }
    }
    /// <summary>
    /// Close chosen by the player. The analytics action sent depends on whether multiplayer is
    /// unlocked.
    /// </summary>
    public void UserInitiatedClose()
    {
        WindowRef.Close();
        if (AddaTutorialStateManager.CanPlayMultiplayer)
        {
            SimpleEventManager.NotifyEvent(GameEvents.CloseClickOnAddaGateway, ANALYTICS_STRINGS.ACTION_CLOSE_LEVEL_2);
        }
        else
        {
            SimpleEventManager.NotifyEvent(GameEvents.CloseClickOnAddaGateway, ANALYTICS_STRINGS.ACTION_CLOSE);
        }
    }

    /// <summary>
    /// Closes without sending analytics; both buttons use it before opening another screen.
    /// </summary>
    void NonUserInitiatedClose()
    {
        WindowRef.Close();
    }

    public void OnEnterCodeClicked()
    {
        NonUserInitiatedClose();
        if (_OnBackButton != null)
        {
            ResetBackButtonToOld();
            _OnBackButton = null;
        }
        SimpleEventManager.NotifyEvent(GameEvents.EnterAddaCodeClickOnAddaGateway, ANALYTICS_STRINGS.ACTION_ENTER_CODE);
        MultiplayerModeHandler.ShowJoinAddaFromFTUEGatewayPopup();
    }

    public void OnJoinBheemClicked()
    {
        NonUserInitiatedClose();
        if (_OnBackButton != null)
        {
            ResetBackButtonToOld();
            _OnBackButton = null;
        }
        SimpleEventManager.NotifyEvent(GameEvents.JoinClickOnAddaGateway, ANALYTICS_STRINGS.ACTION_JOIN_BHEEM);
        MultiplayerModeHandler.ShowBheemAddaFromFTUEGatewayPopup();
    }
}
