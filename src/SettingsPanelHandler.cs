/*
 * Drives the settings pop-up. Opening it refreshes the version label and the Google Play Games and
 * Facebook login captions. Closing it clears the back-button flag and resets the game manager's
 * settings animation. The music and SFX toggles flip the stored SoundManager state and swap the
 * button sprites, and music also starts or stops the UI music. The credits view hides the settings
 * buttons and shows the credits panel, and hiding credits does the reverse. ShowSettingsPopUp,
 * CloseSettingsPopUp and HandleFB depend on Start having fetched the GameManager and FBHandler,
 * and the button handlers report each press to analytics.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class SettingsPanelHandler : MonoBehaviour {

	public Sprite _MusicOn;
	public Sprite _MusicOff;
	public Sprite _SFXOn;
	public Sprite _SFXOff;

	public Button	_MusicButton;
	public Button	_SFXButton;

	public GameObject 	_SettingsPopUp;
	public Text 		_Version;
    public Text         _FBText;
    public Text         _GPGText;

    public GameObject   _RateButton;
    public GameObject   _FBLogOutButton;
    public GameObject   _AchievementsButton;
    public GameObject   _GPGButton;

    public GameObject   _CreditsButton;
    public GameObject   _CreditsPanel;
    public ScrollRect   _CreditsScroll;

    private GameManager _GameManager;
    private FBHandler   _FBHandler;

    void Start()
    {
        // GetComponent only searches this same GameObject, so the GameManager that
        // CloseSettingsPopUp calls into must live beside this component.
        _GameManager = GetComponent<GameManager>();
        _FBHandler = FindObjectOfType<FBHandler>();

        // This is an assignment, not an addition, so it replaces any earlier back-button action
        // for the settings screen.
        BackButtonHandler.forSettingsScreen = CloseSettingsPopUp;
    }

    void Update()
    {

    }

	/// <summary>
	/// Only reads the SoundManager state, so it brings both sprites in line with it without
	/// toggling anything.
	/// </summary>
	public void SetMusicAndSFXButtons() {
		if(SoundManager.GetMusicState()) {
			_MusicButton.GetComponent<Image>().sprite = _MusicOn;
		} else {
			_MusicButton.GetComponent<Image>().sprite = _MusicOff;
		}

		if(SoundManager.GetSFXState()) {
			_SFXButton.GetComponent<Image>().sprite = _SFXOn;
		} else {
			_SFXButton.GetComponent<Image>().sprite = _SFXOff;
		}
    }

    /// <summary>
    /// Branches on the current state and applies the opposite. For example, with music on it stores
    /// false, shows the off sprite and stops UI_MUSIC.
    /// </summary>
    public void ToggleMusic() {
        if(SoundManager.GetMusicState()) {
            SoundManager.SetMusic(false);
            _MusicButton.GetComponent<Image>().sprite = _MusicOff;
            SoundManager.StopEffect(SoundEffects.UI_MUSIC);
            CBHAAnalyticsHandler.ReportUIButtonPress("SettingsScreen", "MuteMusic");
        } else {
            SoundManager.SetMusic(true);
            _MusicButton.GetComponent<Image>().sprite = _MusicOn;
            SoundManager.PlayEffect(SoundEffects.UI_MUSIC);
            CBHAAnalyticsHandler.ReportUIButtonPress("SettingsScreen", "UnMuteMusic");
        }
    }

    /// <summary>
    /// Unlike ToggleMusic, no sound is started or stopped here; only the stored flag and the sprite
    /// change.
    /// </summary>
    public void ToggleSFX() {
        if(SoundManager.GetSFXState()) {
            SoundManager.SetSFX(false);
            _SFXButton.GetComponent<Image>().sprite = _SFXOff;
            CBHAAnalyticsHandler.ReportUIButtonPress("SettingsScreen", "MuteSFX");
        } else {
            SoundManager.SetSFX(true);
            _SFXButton.GetComponent<Image>().sprite = _SFXOn;
            CBHAAnalyticsHandler.ReportUIButtonPress("SettingsScreen", "UnMuteSFX");
        }
    }

	public void ShowSettingsPopUp() {
        _SettingsPopUp.SetActive(true);
		_Version.text = "Version: " + Application.version.ToString();
        BackButtonHandler.IsSettingsScreenActive = true;
        
        // Restores the settings buttons because the pop-up may last have been closed from the
        // credits view. That view hides them, and closing does not bring them back.
        SettingsScreenButtonVisibility(true);

        if (GooglePlayGamesController.GetLoginStatus())
        {
            _GPGText.text = "LOGOUT";
        }
        else
        {
            _GPGText.text = "LOGIN";
        }
        if (!_FBHandler.IsFBLoggedIn())
        {
            _FBText.text = "LOG IN";
        }
        else
        {
            _FBText.text = "LOG OUT";
        }
        CBHAAnalyticsHandler.ReportUIButtonPress("SettingsScreen", "SettingsButton");

    }
	
	public void CloseSettingsPopUp() {
        _SettingsPopUp.SetActive(false);
        BackButtonHandler.IsSettingsScreenActive = false;
        _GameManager.ResetSettingsAnimation();
        CBHAAnalyticsHandler.ReportUIButtonPress("SettingsScreen", "CloseButton");
    }

    public void ToggleGPG()
    {
        if (GooglePlayGamesController.GetLoginStatus())
        {
            // The caption comes from the status read after the logout call. If logout has not
            // taken effect yet, the label stays LOGOUT.
            GooglePlayGamesController.LogoutFromUI();
            if (GooglePlayGamesController.GetLoginStatus())
            {
                _GPGText.text = "LOGOUT";
            }
            else
            {
                _GPGText.text = "LOGIN";
            }
        }
        else
        {
            // The caption is set from the live login status once the attempt finishes and ignores
            // didSucceed. The log line runs on both outcomes.
            GooglePlayGamesController.LoginFromUI((bool didSucceed) => {
                Debug.Log("GPG Login Succeeded");
                if (GooglePlayGamesController.GetLoginStatus())
                {
                    _GPGText.text = "LOGOUT";
                }
                else
                {
                    _GPGText.text = "LOGIN";
                }
            });
        }
        CBHAAnalyticsHandler.ReportUIButtonPress("SettingsScreen", "GooglePlayToggle");
    }

    public void RateTheApp()
    {
        Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
        RateAppController.SetReviewDone();
        CBHAAnalyticsHandler.ReportUIButtonPress("SettingsScreen", "RateAppButton");
    }

    public void ShowAchievements()
    {
        // The callback's flag is treated as the login status, so opening achievements also
        // refreshes the Google Play caption.
        GooglePlayGamesController.ShowAchievementsUI((bool isLoggedIn) => {
            Debug.Log("Showing Achievments");
            if (isLoggedIn)
            {
                _GPGText.text = "LOGOUT";
            }
            else
            {
                _GPGText.text = "LOGIN";
            }
        });
        CBHAAnalyticsHandler.ReportUIButtonPress("SettingsScreen", "AchievementsButton");
    }

    public void ShowCredits()
    {
        SettingsScreenButtonVisibility(false);
        CreditsScreenVisibility(true);
        this.RunLater(0.5f, ()=> { StartAutoScroll(); });
        CBHAAnalyticsHandler.ReportUIButtonPress("SettingsScreen", "ShowCredits");
    }

    public void HideCredits()
    {
        SettingsScreenButtonVisibility(true);
        CreditsScreenVisibility(false);
        StopAutoScroll();
        CBHAAnalyticsHandler.ReportUIButtonPress("SettingsScreen", "HideCredits");
    }

    /// <summary>
    /// Switches the version label and all five settings buttons as one group. The credits panel is
    /// always switched with the opposite value.
    /// </summary>
    private void SettingsScreenButtonVisibility(bool status)
    {
        _Version.gameObject.SetActive(status);
        _RateButton.SetActive(status);
        _FBLogOutButton.SetActive(status);
        _CreditsButton.SetActive(status);
        _GPGButton.SetActive(status);
        _AchievementsButton.SetActive(status);
    }

    private void CreditsScreenVisibility( bool status)
    {
        _CreditsPanel.SetActive(status);
    }

    private void StartAutoScroll()
    {
    }

    private void StopAutoScroll()
    {
    }

    public void HandleFB()
    {
        // The flag says whether the Facebook handler showed a pop-up of its own. If it did, the
        // settings pop-up is closed, which also clears the back-button flag and resets the
        // settings animation.
        _FBHandler.ToggleFBFromUI((bool popUpShown) =>
        {
            if(popUpShown)
            CloseSettingsPopUp();
        });
        CBHAAnalyticsHandler.ReportUIButtonPress("SettingsScreen", "FBLoginButton");
    }
}
