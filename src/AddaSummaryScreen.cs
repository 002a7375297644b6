/*
 * Shows a summary window in two modes. Show reports a newly created adda with its name and code.
 * ShowForUserProfile reports a new multiplayer profile and hides the code. Close then takes one of
 * two paths. After an adda summary, it logs analytics and opens the adda. After a profile summary,
 * it restores any back-button state it saved and runs the completion callback once.
 */
using System;
using PelviVex.Core.UI;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UIWindow))]
public class AddaSummaryScreen : MonoBehaviour
{
    [SerializeField] private Image _UserPicTarget;
    [SerializeField] private Text _TxtUserNameRef;
    [SerializeField] private Text _TxtAddaNameRef;
    [SerializeField] private Text _TxtAddaCodeRef;
    [SerializeField] private Text _TxtAddaCodeLabelRef;


    [SerializeField] private string _DefaultAddaNameText = "You just created {0} adda!";
    [SerializeField] private string _DefaultPlayerProfileText = "You just created your multiplayer profile!";

    private AddaAPIModel.Details _LastShownDetails;
    private bool _ShowingProfile = false;
    private Action _OnCompleteCallback = null;
    public Action _OnBackButton = null;

    /// <summary>
    /// The saved back-button state is static, so it holds only one copy, shared by all instances.
    /// </summary>
    private static bool oldModeSelectorEnabled = false;
    private static Action oldOnModeSelectorEnabled = null;

    public static void ResetBackButtonToOld()
    {
        BackButtonHandler.IsModeSelectorAvailable = oldModeSelectorEnabled;
        BackButtonHandler.forModeSelectorScreen = oldOnModeSelectorEnabled;
    }


    /// <summary>
    /// BackButtonHandler.forModeSelectorScreen must be non-null, because Clone is called on it.
    /// Each call must be paired with ResetBackButtonToOld before the next call; otherwise a second
    /// call saves the placeholder values this method installs.
    /// </summary>
    public static void DisableBackButtonHandler()
    {
        oldModeSelectorEnabled = BackButtonHandler.IsModeSelectorAvailable;
        oldOnModeSelectorEnabled = (Action)BackButtonHandler.forModeSelectorScreen.Clone();

        BackButtonHandler.IsModeSelectorAvailable = true;
        BackButtonHandler.forModeSelectorScreen = () => { };
    }


    private UIWindow _winRef = null;
    /// <summary>
    /// The UIWindow is fetched lazily and cached. RequireComponent ensures that one exists on this
    /// object.
    /// </summary>
    private UIWindow WindowRef
    {
        get
        {
            if (_winRef == null)
                _winRef = GetComponent<UIWindow>();

            return _winRef;
        }
    }


    public void Show(AddaAPIModel.Details details)
    {
        // Clearing the profile state makes Close take the adda branch. It also means no earlier
        // back-button or completion callback survives.
        _ShowingProfile = false;
        _OnBackButton = null;
        _OnCompleteCallback = null;

        _TxtUserNameRef.text = string.Format(MultiplayerModeHandler.GetActivePlayerName());

        if (MultiplayerModeHandler.ActivePlayerPic == null)
            _UserPicTarget.sprite = ChehraCache.DefaultChehra;
        else
            _UserPicTarget.sprite = MultiplayerModeHandler.ActivePlayerPic;

        _TxtAddaNameRef.text = string.Format(_DefaultAddaNameText, details.AddaName);

        _TxtAddaCodeRef.gameObject.SetActive(true);
        _TxtAddaCodeRef.text = details.AddaCode;
        _TxtAddaCodeLabelRef.gameObject.SetActive(true);

        // The details are kept so that Close can open this same adda.
        _LastShownDetails = details;

        WindowRef.Show();
        WindowRef.SetOnBackButtonInterceptHandler(() => { });
    }


    public void ShowForUserProfile(Action onComplete = null, Action onBackButton = null)
    {
        _ShowingProfile = true;

        // The back-button handler is swapped only when a callback is given. Otherwise
        // _OnBackButton stays null, which is its value after Show or Close, and null is passed as
        // the intercept handler.
        if (onBackButton != null)
        {
            _OnBackButton = onBackButton;
            DisableBackButtonHandler();
        }

        _TxtUserNameRef.text = string.Format(MultiplayerModeHandler.GetActivePlayerName());

        if (MultiplayerModeHandler.ActivePlayerPic == null)
            _UserPicTarget.sprite = ChehraCache.DefaultChehra;
        else
            _UserPicTarget.sprite = MultiplayerModeHandler.ActivePlayerPic;

        _TxtAddaNameRef.text = _DefaultPlayerProfileText;

        _TxtAddaCodeRef.gameObject.SetActive(false);
        _TxtAddaCodeLabelRef.gameObject.SetActive(false);

        _OnCompleteCallback = onComplete;

        WindowRef.Show();
        WindowRef.SetOnBackButtonInterceptHandler(_OnBackButton);
    }


    /// <summary>
    /// In the profile branch, each callback is cleared after use, so a repeated Close neither
    /// restores the back button twice nor runs onComplete again.
    /// </summary>
    public void Close()
    {
        if (_ShowingProfile == false)
        {
            CBHAAnalyticsHandler.ReportUIButtonPress("AddaCreateSuccess", "EnterAdda");

            WindowRef.Close();
            MultiplayerModeHandler.ShowAdda(_LastShownDetails, "Create", null);
        }
        else
        {
            WindowRef.Close();

            if (_OnBackButton != null)
            {
                ResetBackButtonToOld();
                _OnBackButton = null;
            }

            if (_OnCompleteCallback != null)
            {
                _OnCompleteCallback();
                _OnCompleteCallback = null;
            }
        }
    }
}
