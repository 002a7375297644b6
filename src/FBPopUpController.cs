/*
 * Drives the Facebook pop-up flow on the main screen. It chooses between a login prompt, a direct
 * login and an invite prompt, runs the login behind a loading overlay, and shows a success or
 * failure pop-up from the result. Each pop-up's visibility is mirrored into a BackButtonHandler
 * flag, and Start registers close actions so the device back key closes the matching pop-up. The
 * FBHandler, FBInvitesHandler and NewStoreManager references are found in Start, so the public
 * methods rely on Start having run.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBPopUpController : MonoBehaviour {
    /// <summary>
    /// Listeners on _SendStatusToFBNotification receive true after a successful login and false
    /// after a failed one.
    /// </summary>
    public delegate void FBLoginStatus(bool status);

    private FBHandler _FBHandler;
    private FBInvitesHandler _FBInvites;

    private NewStoreManager _NewStoreManager;

    public GameObject _LoginPopUp;
    public GameObject _InvitePopUp;
    public GameObject _LoadingOverlay;
    public GameObject _LoginSuccessPopUp;
    public GameObject _LoginFailedPopUp;
    public GameObject _SwamijiImage;
    public Text _ButtonText;
    public FBLoginStatus _SendStatusToFBNotification;

    /// <summary>
    /// Set in Awake, so the last instance to wake is the one held here.
    /// </summary>
    public static FBPopUpController _Instance;

    public GameObject _AnimatedPuppet;

    void Awake() {
        _Instance = this;
    }

    void Start() {
        _FBHandler = FindObjectOfType<FBHandler>();
        _FBInvites = FindObjectOfType<FBInvitesHandler>();
        _NewStoreManager = FindObjectOfType<NewStoreManager>();

        // Each lambda lets the back key close one pop-up; the IsFB...PopUpActive flags set by the
        // show and close methods tell BackButtonHandler which pop-up is open.
        BackButtonHandler.forFBLoginPopUp = () => {
            CloseLoginPopUp();
        };

        BackButtonHandler.forFBSuccessPopUp = () => {
            CloseLoginSuccessPopUp();
        };

        BackButtonHandler.forFBFailedPopUp = () => {
            CloseLoginFailedPopUp();
        };

        BackButtonHandler.forFBInvitePopUp = () => {
            CloseInvitePopUp();
        };

        // Removing before adding keeps a single subscription, so FBHandler can show or hide the
        // overlay through _ReallyLogin without ToggleLoadingOverlay running twice.
        _FBHandler._ReallyLogin -= ToggleLoadingOverlay;
        _FBHandler._ReallyLogin += ToggleLoadingOverlay;
    }

    void Update() {
        
    }

    public void ShowFBPopUpFromMainScreen() {
        ShowFBPopUp();
    }
    
    /// <summary>
    /// There are three outcomes. If Facebook is not configured and TRON_BHEEM is still pending
    /// purchase, the login prompt with the character animation is shown. If it is not configured
    /// otherwise, login starts straight away. If it is configured, the invite prompt is shown.
    /// </summary>
    public void ShowFBPopUp() {
        if (!_FBHandler.IsFBConfigured()) {
            if (NewStoreManager.IsPlayableCharacterPendingPurchase(PlayableCharacter.TRON_BHEEM)) {
                ShowLoginPopUp();
            }
            else {
                LogInToFB();
            }
        }
        else {
            ShowInvitePopUp();
        }
    }

    public void LogInToFB() {
        InternetConnectionHandler.MaybeShowNoInternetPopup((hasInternet) => {
            if (hasInternet) {
                // The login prompt is closed and the overlay shown only when the overlay is not
                // already up, so logins started from the prompt and started directly both end with
                // the overlay visible.
                if (!_LoadingOverlay.activeSelf) {
                    CloseLoginPopUp();
                    _LoadingOverlay.SetActive(true);
                }
                // The login request starts 0.3 seconds later, once the overlay is on screen; its
                // callback hides the overlay before showing either result pop-up.
                this.RunLater(0.3f, () => {
                    _FBHandler.LoginToFBFromUI((didLogin, shouldUnlockCharacter) => {
                        if (_LoadingOverlay.activeSelf) _LoadingOverlay.SetActive(false);
                        if (didLogin) {
                            ShowSuccessPopUp(shouldUnlockCharacter);

                            if (_SendStatusToFBNotification != null) {
                                _SendStatusToFBNotification(true);
                            }
                        } else if (!didLogin) {
                            ShowLoginFailedPopUp();
                            if (_SendStatusToFBNotification != null) {
                                _SendStatusToFBNotification(false);
                            }
                        }
                    });
                });

                // This is reported as soon as the login is scheduled, not when its result arrives.
                CBHAAnalyticsHandler.ReportUIButtonPress("FB:LoginPopUp", "Login");
            } else {
                // Without internet the prompt closes, which also reports a Close press to
                // analytics.
                CloseLoginPopUp();
            }
        });
    }

    /// <summary>
    /// shouldUnlockCharacter comes from FBHandler. When true, the character image and play caption
    /// are shown and NewStoreManager grants the character; otherwise the pop-up is a plain
    /// acknowledgement with an OK button.
    /// </summary>
    private void ShowSuccessPopUp(bool shouldUnlockCharacter) {
        _LoginSuccessPopUp.SetActive(true);
        BackButtonHandler.IsFBSuccessPopUpActive = true;

        if (shouldUnlockCharacter) {
            _SwamijiImage.SetActive(true);
            _ButtonText.text = "PLAY ROBO BHEEM";

            _NewStoreManager.PurchaseCharacterOnFBLoginSuccess();
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("FB:Login:GotCharacter");
        } else {
            _SwamijiImage.SetActive(false);
            _ButtonText.text = "OK";

            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("FB:Login:NoCharacter");
        }

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("FB:LoginSuccess");
        CBHAAnalyticsHandler.ReportScreen("FB:LoginSuccess");
    }

    public void InviteFriends() {
        InternetConnectionHandler.MaybeShowNoInternetPopup((hasInternet) => {
            if (hasInternet) {
                _FBInvites.InviteFBFriends();

                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("FB:Invite");

                CBHAAnalyticsHandler.ReportUIButtonPress("FB:InvitePopUp", "InviteButton");
            } else {
                CloseInvitePopUp();
            }
        });
    }

    /// <summary>
    /// Each close method clears the BackButtonHandler flag its show method set, keeping the back
    /// key's view of open pop-ups in step with the screen.
    /// </summary>
    public void CloseLoginPopUp() {
        _LoginPopUp.SetActive(false);
        BackButtonHandler.IsFBLoginPopUpActive = false;

        CBHAAnalyticsHandler.ReportUIButtonPress("FB:LoginPopUp", "Close");
    }

    public void CloseInvitePopUp() {
        _InvitePopUp.SetActive(false);
        BackButtonHandler.IsFBInvitePopUpActive = false;

        CBHAAnalyticsHandler.ReportUIButtonPress("FB:InvitePopUp", "Close");
    }

    public void CloseLoginSuccessPopUp() {
        _LoginSuccessPopUp.SetActive(false);
        BackButtonHandler.IsFBSuccessPopUpActive = false;

        CBHAAnalyticsHandler.ReportUIButtonPress("FB:LoginSuccess", "Close");
    }

    public void CloseLoginFailedPopUp() {
        _LoginFailedPopUp.SetActive(false);
        BackButtonHandler.IsFBFailedPopUpActive = false;

        CBHAAnalyticsHandler.ReportUIButtonPress("FB:LoginFailed", "Close");
    }

    private void ShowLoginPopUp() {
        AddSwamiAnimation();
        _LoginPopUp.SetActive(true);
        BackButtonHandler.IsFBLoginPopUpActive = true;

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("FB:LoginPopUp");
        CBHAAnalyticsHandler.ReportScreen("FB:LoginPopUp");
    }

    private void ShowLoginFailedPopUp() {
        _LoginFailedPopUp.SetActive(true);
        BackButtonHandler.IsFBFailedPopUpActive = true;

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("FB:LoginFailed");
        CBHAAnalyticsHandler.ReportScreen("FB:LoginFailed");
    }

    private void ShowInvitePopUp() {
        _InvitePopUp.SetActive(true);
        BackButtonHandler.IsFBInvitePopUpActive = true;

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("FB:InvitePopUp");
        CBHAAnalyticsHandler.ReportScreen("FB:InvitePopUp");
    }

    /// <summary>
    /// The character animation is instantiated only once, because any existing child under
    /// _AnimatedPuppet means it was already added. It is parented before its local position and
    /// scale are set, so those values are relative to _AnimatedPuppet.
    /// </summary>
    private void AddSwamiAnimation() {
        if (_AnimatedPuppet.transform.childCount > 0) {
            return;
        }

        GameObject prefab = NewStoreManager._Instance.GetPuppetAnimationForItem(PlayableCharacter.TRON_BHEEM);
        Transform puppet = Instantiate(prefab.transform, Vector3.zero, Quaternion.identity) as Transform;

        puppet.SetParent(_AnimatedPuppet.transform);

        Puppet2DHelper.SetSortingLayer(puppet.GetComponent<Puppet2D_GlobalControl>(), "bobbleUI");

        puppet.localPosition = new Vector3(0.0f, 30.0f, 0.0f);
        puppet.localScale = new Vector3(55.0f, 55.0f, 0.0f);
    }

    /// <summary>
    /// This is the handler for FBHandler._ReallyLogin: true shows the overlay and false hides it.
    /// </summary>
    public void ToggleLoadingOverlay(bool status) {
        _LoadingOverlay.SetActive(status);
    }

    /// <summary>
    /// On regaining focus the overlay is hidden whether or not the login callback has arrived, so
    /// it does not stay up after the app returns to the foreground.
    /// </summary>
    private void OnApplicationFocus(bool status) {
        if (status && _LoadingOverlay.activeSelf) _LoadingOverlay.SetActive(false);
    }
}
