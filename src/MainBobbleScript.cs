/*
 * Drives the avatar-head creation flow as one MonoBehaviour. It shows and hides the dos-and-donts,
 * selfie, gallery, loading, try-again and end screens, and mirrors each visible screen in a
 * matching static flag on BackButtonHandler so the back-button callbacks installed in Awake can
 * undo it. Selfie and gallery captures both end in BobblificationHandler, which either stores the
 * result in BobbleHeadManager and selects the BOBBLE character or shows the try-again screen. An
 * exit action from SwitchToEndScreen or SwitchToDosAndDonts is held in _OnExitHandler, then run
 * once and cleared when the flow is left. Camera permission goes through _UnityBridge, and a
 * persisted flag picks which popup follows a denial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BobbleAI;
using UnityEngine.UI;
using BobbleManageApps;

public class MainBobbleScript : MonoBehaviour {
    public GameObject _DosAndDontsScreen;
    public GameObject _TakeSelfie;
    public GameObject _ChooseFromGallery;
    public Button _SelfieButton;
    public GameObject _LoadingScreen;
    public GameObject _TryAgainScreen;
    public GameObject _TheEnd;
    public BobblePrefabChooser _EndScreenBobble1;
    public MoveWithMouse _MoveWithMouse;
    public Text _ErrorText;

    public UnityBridge _UnityBridge;
    
    #region SINGLETON 
    /// <summary>
    /// Points at whichever instance ran Awake most recently, since each Awake overwrites it.
    /// </summary>
    public static MainBobbleScript _Instance;

    #endregion

    private static ScreenOrientation _initScreenOrientation;

    private SelfieHelper _SelfieHelper;
    private GalleryHelper _GalleryHelper;
    /// <summary>
    /// Shared by the dos-and-donts back handler, the end-screen back handler and
    /// SetCurrentCharacterToBobble; whichever runs first invokes it and sets it to null, so the
    /// action fires at most once per assignment.
    /// </summary>
    private System.Action _OnExitHandler;

    public GameObject _NoPermissionPopUp;
    public GameObject _ExplanationPopUp;

    /// <summary>
    /// PlayerPrefs key whose stored value 1 records that a camera-permission request has been
    /// denied at least once, across app runs.
    /// </summary>
    private static string PPKEY_DID_ASK_PERMISSION_ONCE = "did_ask_permission_once";


    void Start()
    {
        // Runs setup as a coroutine so it can wait frames and retry on a timer without blocking
        // Start.
        StartCoroutine(ReallySetupSDK());

        // Each warning is passed to the dev hook and logged as a design event whose name ends with
        // the warning text.
        UnityBobbleAdapter._OnWarning += (ww) => {
            BobbleDevHook.HandleWarning();
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Bobble:Warning:" + ww);
        };
    }

    IEnumerator ReallySetupSDK()
    {
        // Skip a couple of frames so the rest of Unity finishes loading
        yield return null;
        yield return null;
        yield return null;

        // Unity stops this loop when the component is destroyed or its object is deactivated.
        // Until then, it re-runs setup every 30 seconds if the adapter reports it is not set up,
        // so a failed first attempt gets retried.
        while (true)
        {
            if (!UnityBobbleAdapter.IsSetup())
            {
                UnityBobbleAdapter.SetupSDK();
            }
            yield return new WaitForSeconds(30);
        }
    }

    void Awake()
    {
        _Instance = this;

        // The helpers are fetched once here because the back handlers, the onSnap subscriptions
        // below and several public methods call them directly.
        _SelfieHelper = _TakeSelfie.GetComponent<SelfieHelper>();
        _GalleryHelper = _ChooseFromGallery.GetComponent<GalleryHelper>();

        // These handlers are assigned, not added, so a reloaded scene's Awake replaces the copies
        // of the instance it destroyed.
        BackButtonHandler.forBobbleDosAndDontsScreen = () =>
        {
            _DosAndDontsScreen.SetActive(false);
            BackButtonHandler.IsBobbleDosAndDontsScreenActive = false;

            // Runs the caller's exit action and clears it, so a later back press or Continue press
            // on the end screen cannot run it a second time.
            if (_OnExitHandler != null)
            {
                _OnExitHandler();
                _OnExitHandler = null;
            }

            CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:DosAndDonts", "BackButton");
        };

        BackButtonHandler.forBobbleFromSelfieScreen = () =>
        {
            _TakeSelfie.SetActive(false);
            // Leaving the camera screen returns orientation to AutoRotation and stops the camera,
            // so the device camera is not left running behind hidden UI.
            Screen.orientation = ScreenOrientation.AutoRotation;
            _SelfieHelper.StopAndClearCamera();
            BackButtonHandler.IsBobbleFromSelfieScreenActive = false;

            CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:TakeSelfie", "BackButton");
        };

        BackButtonHandler.forBobbleFromGalleryScreen = () =>
        {
            _ChooseFromGallery.SetActive(false);
            Screen.orientation = ScreenOrientation.AutoRotation;
            BackButtonHandler.IsBobbleFromGalleryScreenActive = false;

            CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:Gallery", "BackButton");
        };

        BackButtonHandler.forBobblifyingScreen = () =>
        {
            // A back press during processing is only reported; the loading screen stays up until
            // BobblificationHandler hides it.
            CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:Bobblifying", "BackButton");
        };

        BackButtonHandler.forBobbleTryAgainScreen = () =>
        {
            // Back on the try-again screen behaves the same as its Try Again button.
            TryAgain();

            CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:TryAgain", "BackButton");
        };

        BackButtonHandler.forBobbleTheEndScreen = () =>
        {
            _TheEnd.SetActive(false);
            BackButtonHandler.IsBobbleTheEndScreenActive = false;

            if (_OnExitHandler != null)
            {
                _OnExitHandler();
                _OnExitHandler = null;
            }

            CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:EndScreen", "BackButton");
        };

        // Removing each handler before adding it keeps this subscription to a single copy if Awake
        // runs again, and OnDestroy removes them. Both close handlers run on the same back-button
        // event, since the two popups share the IsNoPermissionPopUpActive flag.
        BackButtonHandler.forNoPermissionPopUp -= CloseNoPermissionPopUp;
        BackButtonHandler.forNoPermissionPopUp += CloseNoPermissionPopUp;
        BackButtonHandler.forNoPermissionPopUp -= CloseExplanationPopUp;
        BackButtonHandler.forNoPermissionPopUp += CloseExplanationPopUp;


        // A snap shows the loading screen first, then hands BobblificationHandler to the helper as
        // the completion callback; the gallery path below does the same with its crop step, so
        // both paths converge there.
        _SelfieHelper.onSnap += () =>
        {
            _LoadingScreen.SetActive(true);
            BackButtonHandler.IsBobblifyingScreenActive = true;
            _SelfieHelper.ReallyTakePicture(BobblificationHandler);

            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BobbleAnalytics:OnClick");
            CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:TakeSelfie", "Click");
        };

        _GalleryHelper.onSnap += () =>
        {
            _LoadingScreen.SetActive(true);
            BackButtonHandler.IsBobblifyingScreenActive = true;
            _GalleryHelper.CropPicture(BobblificationHandler);

            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BobbleAnalytics:OnClick");
            CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:Gallery", "Click");
        };
    }

    void OnDestroy()
    {
        BackButtonHandler.forNoPermissionPopUp -= CloseNoPermissionPopUp;
        BackButtonHandler.forNoPermissionPopUp -= CloseExplanationPopUp;
    }
    
    public void BackButtonPessed()
    {
        // Only raises GameEvents.BackButtonPressed through SimpleEventManager; no screen or flag
        // changes here.
        SimpleEventManager.NotifyEvent(GameEvents.BackButtonPressed);
    }

    /// <summary>
    /// On failure, bobbleID carries an error code rather than an ID, which is why the else branch
    /// compares it and passes it to ReportErrorCode.
    /// </summary>
    void BobblificationHandler(bool didSucceed, string bobbleID, string bobblePath, string gender)
    {
        _LoadingScreen.SetActive(false);
        BackButtonHandler.IsBobblifyingScreenActive = false;

        if (didSucceed)
        {
            // On success, all three source screens are hidden and their flags are cleared,
            // whichever one started the capture. The back handlers then see only the end screen as
            // active.
            _TakeSelfie.SetActive(false);
            BackButtonHandler.IsBobbleFromSelfieScreenActive = false;
            _ChooseFromGallery.SetActive(false);
            BackButtonHandler.IsBobbleFromGalleryScreenActive = false;
            _DosAndDontsScreen.SetActive(false);
            BackButtonHandler.IsBobbleDosAndDontsScreenActive = false;
            Screen.orientation = ScreenOrientation.AutoRotation;

            // Stores ID, path and gender before selecting the character and raising
            // Bobble_Head_Changed, so listeners read the new values.
            BobbleHeadManager.SetBobbleID(bobbleID);
            BobbleHeadManager.SetBobblePath(bobblePath);
            BobbleHeadManager.SetGender(gender);
            
            // Sets the status to PlayableCharacterStatus.SELECTED for the BOBBLE character before selecting it.
            NewStoreManager.SetPlayableCharacterStatus(PlayableCharacter.BOBBLE, PlayableCharacterStatus.SELECTED);
            CharacterSwitcher.Instance.SelectCharacter(PlayableCharacter.BOBBLE, true);

            SimpleEventManager.NotifyEvent(GameEvents.Bobble_Head_Changed);

            // The end screen preview uses the same gender string that was just stored.
            _TheEnd.SetActive(true);
            _EndScreenBobble1.ChooseBobblePrefab(gender);
            BackButtonHandler.IsBobbleTheEndScreenActive = true;
        }
        else
        {
            _TryAgainScreen.SetActive(true);
            // string.CompareTo compares text, not numbers. For example, "9001" and "9002" sort
            // before "9003" and get the first message, while "9003" and "9010" get the second. A
            // longer code such as "10000" also sorts before "9003".
            if (bobbleID.CompareTo("9003") < 0)
            {
                _ErrorText.text = "THERE SEEMS TO BE SOME PROBLEM";
            } else
            {
                _ErrorText.text = "SOMETHING WENT WRONG";
            }
            // The selfie or gallery flag stays set on failure; TryAgain reads it to decide what to
            // resume.
            BackButtonHandler.IsBobbleTryAgainScreenActive = true;

            CBHAAnalyticsHandler.ReportScreen("Bobble:TryAgain");

            ReportErrorCode(bobbleID);

        }
    }

    void ReportErrorCode(string code)
    {
        // Only "9001" and "9002" get named events; any other code, including an empty one, is
        // reported as UnknownError.
        switch (code)
        {
            case "9001":
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BobbleAnalytics:ErrorCode:SDKNotConfigured");

                break;
            case "9002":
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BobbleAnalytics:ErrorCode:ErrorInAPICall");

                break;
            default:
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BobbleAnalytics:ErrorCode:UnknownError");

                break;
        }
    }

    private void MaybeHideSelfieButton()
    {
        bool showCBHASelfie = true;

        bool canTakeSelfie = _SelfieHelper.CanTakeSelfie();

        showCBHASelfie = UnityBobbleAdapter.IsSetup();

        // The button is interactable only when the adapter reports setup and the selfie helper
        // reports it can take a selfie. Because this runs each time the dos-and-donts screen
        // opens, it reflects the state at that moment.
        if (!showCBHASelfie || !canTakeSelfie)
        {
            Debug.LogWarning("Disabling selfie button: IsSetup = " + (showCBHASelfie ? "YES" : "NO") + ", CanTakeSelfie = " + (canTakeSelfie ? "YES" : "NO"));

            _SelfieButton.interactable = false;
        } else
        {
            _SelfieButton.interactable = true;
        }
    }

    public void SwitchToEndScreen(System.Action onExit = null)
    {
        // Replaces any pending exit action; passing null drops the earlier one without running it.
        _OnExitHandler = onExit;

        _TakeSelfie.SetActive(false);
        BackButtonHandler.IsBobbleFromSelfieScreenActive = false;
        _ChooseFromGallery.SetActive(false);
        BackButtonHandler.IsBobbleFromGalleryScreenActive = false;
        _DosAndDontsScreen.SetActive(false);
        BackButtonHandler.IsBobbleDosAndDontsScreenActive = false;
        
        // Each stored value is read from BobbleHeadManager and written back through its setter.
        // The gender is read once and reused for the preview prefab.
        BobbleHeadManager.SetBobbleID(BobbleHeadManager.GetBobbleID());
        BobbleHeadManager.SetBobblePath(BobbleHeadManager.GetBobblePath());
        string gender = BobbleHeadManager.GetGender();
        BobbleHeadManager.SetGender(gender);

        _TheEnd.SetActive(true);
        _EndScreenBobble1.ChooseBobblePrefab(gender);
        BackButtonHandler.IsBobbleTheEndScreenActive = true;

        CBHAAnalyticsHandler.ReportScreen("Bobble:EndScreen");
    }

    public void SwitchToDosAndDonts(System.Action onExit = null)
    {
        _OnExitHandler = onExit;

        _DosAndDontsScreen.SetActive(true);
        BackButtonHandler.IsBobbleDosAndDontsScreenActive = true;

        // Re-evaluated on every entry because SDK setup may have completed since the last visit.
        MaybeHideSelfieButton();

        CBHAAnalyticsHandler.ReportScreen("Bobble:DosAndDonts");
    }

    public void SwitchToDosAndDontsWithInternetCheck(System.Action onExit = null)
    {
        // The screen opens only if the callback reports a connection; otherwise nothing changes
        // here.
        InternetConnectionHandler.MaybeShowNoInternetPopup((hasInternet) =>
        {
            if (hasInternet)
            {
                SwitchToDosAndDonts(onExit);
            }
        }
        );

        // Reported right after the check is started, whether or not the screen later opens.
        CBHAAnalyticsHandler.ReportScreen("Bobble:DosAndDontsNetCheck");

    }

    static bool DidAskPermissionOnce()
    {
        if (PlayerPrefs.HasKey(PPKEY_DID_ASK_PERMISSION_ONCE))
        {
            // A missing key counts as never asked, and any stored value other than 1 also reads as
            // false.
            return PlayerPrefs.GetInt(PPKEY_DID_ASK_PERMISSION_ONCE) == 1;
        }
        return false;
    }

    static void SetDidAskPermissionOnce()
    {
        PlayerPrefs.SetInt(PPKEY_DID_ASK_PERMISSION_ONCE, 1);
        // Saving immediately keeps the flag even if the app is killed before Unity's normal
        // preference write.
        PlayerPrefs.Save();
    }

    public void SwitchToTakeSelfie()
    {
        // Screen activation is deferred through OnThirdUpdate; the change-picture path opens the
        // camera without this deferral.
        System.Action reallySwitch = () =>
        {
            this.OnThirdUpdate(
                () =>
                {
                    _TakeSelfie.SetActive(true);
                    CBHAAnalyticsHandler.ReportScreen("SelfieScreen");
                    BackButtonHandler.IsBobbleFromSelfieScreenActive = true;

                    _SelfieHelper.SetupWithCamera();
                    _TakeSelfie.GetComponent<RotationAnimationHandler>().InitiateRotationAnim();
                }
            );
        };

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BobbleAnalytics:CameraPerm:Checking");

        if (_UnityBridge.IsCameraPermissionGranted())
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BobbleAnalytics:CameraPerm:AutoGrant");

            // We already have permission to run the camera so switch right on through
            reallySwitch();
        }
        else
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BobbleAnalytics:CameraPerm:Requesting");

            // The bridge reports two values: whether permission was granted, and whether an
            // explanation should be shown.
            _UnityBridge.AskForCameraPermission((isGranted, showRationale) =>
            {
                // Callbacks are generally not on the main thread, so we wrap this code in ThreadingUtils.RunOnForegroundQueue as a matter of principle
                ThreadingUtils.RunOnForegroundQueue(
                    () =>
                    {
                        if (isGranted)
                        {
                            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BobbleAnalytics:CameraPerm:Granted");

                            // Sweet, we got the permissions. Let's run the camera!
                            reallySwitch();
                        }
                        else
                        {
                            bool shouldShowExplanation = false;

                            // Worked case: the first denial with showRationale false still shows
                            // the explanation, because the flag was unset. A second denial with
                            // showRationale false finds the flag set and shows the settings popup
                            // instead.
                            if (!DidAskPermissionOnce())
                            {
                                shouldShowExplanation = true;

                                // We should remember that we have asked for the permission, therefore we will just run the explanation next time
                                SetDidAskPermissionOnce();
                            }

                            if (shouldShowExplanation || showRationale)
                            {
                                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BobbleAnalytics:CameraPerm:SoftDenyShow");

                                // It's not granted, so display a popup telling the user why we want the permission.
                                ShowExplanationPopUpWithCB(
                                    () =>
                                    {
                                    }
                                );
                            }
                            else
                            {
                                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BobbleAnalytics:CameraPerm:HardDenyShow");


                                // The permission was denied without a rationale to show.
                                // Let's display another popup where we will give them the easy to use SETTINGS button.
                                ShowNoPermissionPopUpWithCB(
                                    () =>
                                    {
                                    }
                                );
                            }
                        }
                    }
                );
            });
        }

        CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:DosAndDonts", "TakeSelfie");
    }

    void ShowExplanationPopUpWithCB(System.Action onFinish)
    {
        _ExplanationPopUp.SetActive(true);
        // Stored until the popup is closed, then run once and cleared by CloseExplanationPopUp.
        onExplanationPopUpClose = onFinish;
        // Both popups set the same flag, which is why Awake subscribes both close methods to the
        // one back event.
        BackButtonHandler.IsNoPermissionPopUpActive = true;
    }

    public void CloseExplanationPopUp()
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BobbleAnalytics:CameraPerm:SoftDenyClose");

        _ExplanationPopUp.SetActive(false);
        if (onExplanationPopUpClose != null)
        {
            onExplanationPopUpClose();
            onExplanationPopUpClose = null;
        }
        BackButtonHandler.IsNoPermissionPopUpActive = false;
    }

    public void TryAgainOnExplanation()
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BobbleAnalytics:CameraPerm:RetryPressed");

        // Hides the popup without running its pending close action, then restarts the whole
        // permission check from the top.
        _ExplanationPopUp.SetActive(false);
        BackButtonHandler.IsNoPermissionPopUpActive = false;
        
        SwitchToTakeSelfie();
    }

    void ShowNoPermissionPopUpWithCB(System.Action onFinish)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BobbleAnalytics:CameraPerm:HardDenyClose");

        _NoPermissionPopUp.SetActive(true);
        onPermissionPopUpClose = onFinish;
        BackButtonHandler.IsNoPermissionPopUpActive = true;
    }

    public void CloseNoPermissionPopUp()
    {
        _NoPermissionPopUp.SetActive(false);

        if (onPermissionPopUpClose != null)
        {
            onPermissionPopUpClose();
            onPermissionPopUpClose = null;
        }

        BackButtonHandler.IsNoPermissionPopUpActive = false;
    }

    public void OpenSettingsFromNoPermissionPopUp()
    {

        Debug.Log("Clicked button");
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BobbleAnalytics:CameraPerm:SettingsPressed");

        // OpenAppInfo receives this app's own bundle identifier. Closing the popup afterwards also
        // runs its pending close action.
        string bundleID = Application.bundleIdentifier;
        SocialSharingManager._Instance.OpenAppInfo(bundleID);

        CloseNoPermissionPopUp();
    }
    
    /// <summary>
    /// Does not request permission. If the camera is already allowed, it opens immediately and
    /// reports true; otherwise the settings popup appears and false is reported when that popup
    /// closes, including through the settings button.
    /// </summary>
    void SwitchToSelfieForChangePic(System.Action<bool> onFinish)
    {
        if (_UnityBridge.IsCameraPermissionGranted())
        {
            _TakeSelfie.SetActive(true);
            CBHAAnalyticsHandler.ReportScreen("SelfieScreen");
            BackButtonHandler.IsBobbleFromSelfieScreenActive = true;

            _SelfieHelper.SetupWithCamera();
            _TakeSelfie.GetComponent<RotationAnimationHandler>().InitiateRotationAnim();

            onFinish(true);
        }
        else
        {
            ShowNoPermissionPopUpWithCB(() => {
                onFinish(false);
            });
        }
    }

    public void SwitchToChooseFromGallery()
    {
        // On cancel (didSelect false) the current screen is left as it was.
        _GalleryHelper.SelectImageFromGallery((didSelect, selectedTex) =>
        {
            if (didSelect)
            {
                // Switching from the selfie screen stops the camera before the gallery screen
                // takes over.
                _TakeSelfie.SetActive(false);
                _SelfieHelper.StopAndClearCamera();
                BackButtonHandler.IsBobbleFromSelfieScreenActive = false;
                _ChooseFromGallery.SetActive(true);
                CBHAAnalyticsHandler.ReportScreen("GalleryScreen");
                BackButtonHandler.IsBobbleFromGalleryScreenActive = true;

                // Mouse movement is enabled before the texture is loaded; TryAgain re-enables the
                // same flag when resuming the gallery screen.
                _MoveWithMouse._ShouldMouseMove = true;
                _GalleryHelper.SetupWithTexture(selectedTex);
            }
        });
        CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:DosAndDonts", "Gallery");
    }

    public void ChangePicture()
    {
        SwitchToSelfieForChangePic((didOpenCamera) =>
        {
            // The end screen is hidden only if the camera opened, so a refused permission leaves
            // the user on the end screen.
            if (didOpenCamera)
            {
                _TheEnd.SetActive(false);
                BackButtonHandler.IsBobbleTheEndScreenActive = false;
            }
        });

        CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:EndScreen", "ChangePicture");
    }

    public void TryAgain()
    {
        _TryAgainScreen.SetActive(false);
        BackButtonHandler.IsBobbleTryAgainScreenActive = false;

        // Resumes whichever source screen is still flagged after a failure: the camera is set up
        // again for selfies, or dragging is re-enabled for gallery crops. If neither is flagged,
        // only the try-again screen closes.
        if (BackButtonHandler.IsBobbleFromSelfieScreenActive)
        {
            _SelfieHelper.SetupWithCamera();
        }
        else if (BackButtonHandler.IsBobbleFromGalleryScreenActive)
        {
            _MoveWithMouse._ShouldMouseMove = true;
        }
    }

    public void SetCurrentCharacterToBobble()
    {
        // Finds the store manager in the scene on each call rather than keeping a reference.
        FindObjectOfType<NewStoreManager>().PurchaseBobbleCharacter();

        _TheEnd.SetActive(false);
        BackButtonHandler.IsBobbleTheEndScreenActive = false;

        if (_OnExitHandler != null)
        {
            _OnExitHandler();
            _OnExitHandler = null;
        }

        CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:EndScreen", "Continue");
    }

    public void OpenBobbleApp()
    {
        // Opens an external store page in the platform's handler for the URL.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.touchtalent.bobbleapp&referrer=utm_source%3Dpelvivex%26utm_medium%3Dcbha%26utm_content%3Dbobbutton");

        // Reports under the first active screen flag, checked in the order selfie, gallery, end;
        // if none is set, nothing is reported.
        if (BackButtonHandler.IsBobbleFromSelfieScreenActive)
        {
            CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:TakeSelfie", "OpenBobbleApp");
        }
        else if (BackButtonHandler.IsBobbleFromGalleryScreenActive)
        {
            CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:Gallery", "OpenBobbleApp");
        }
        else if (BackButtonHandler.IsBobbleTheEndScreenActive)
        {
            CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:EndScreen", "OpenBobbleApp");
        }
    }

    public void StartBobbleFromStoreScreenOrMainScreen(System.Action onExit)
    {
        InternetConnectionHandler.MaybeShowNoInternetPopup((hasInternet) =>
        {
            if (hasInternet)
            {
                // A user with a configured head skips straight to the end screen; everyone else
                // starts at dos-and-donts. Either way, the exit action is passed on.
                if (BobbleHeadManager.IsBobbleConfigured())
                {
                    SwitchToEndScreen(onExit);
                }
                else
                {
                    SwitchToDosAndDonts(onExit);
                }
            }
        }
        );
    }

    public void ShareBobble()
    {
        // The character is applied, and the flow exits, only when the share helper reports the app
        // is available.
        WhatsappShare._Instance.ShareBobbleOnWhatsapp((hasWhatsapp) =>
        {
            if (hasWhatsapp)
            {
                SetCurrentCharacterToBobble();
            }
        });
    }

    public void TryAgainButtonClick()
    {
        TryAgain();
    }

    /// <summary>
    /// Pending close actions for the explanation popup and the no-permission popup. Each is set
    /// when its popup is shown, then run once and nulled when it closes.
    /// </summary>
    private System.Action onExplanationPopUpClose;
    private System.Action onPermissionPopUpClose;
}
