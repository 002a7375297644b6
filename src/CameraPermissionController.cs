/*
 * Runs a camera-permission request flow. It first checks whether the camera permission is already
 * granted; if not, it asks through the native bridge. On denial it shows one of two popups: an
 * explanation popup that can ask again, or a no-permission popup that can open the app's info
 * page. The caller's onComplete receives true only when permission is granted, and every popup
 * exit reports false. A PlayerPrefs flag remembers that a denial has already happened. Later
 * denials without rationale therefore go to the no-permission popup.
 */
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class CameraPermissionController : MonoBehaviour
{
    /// <summary>
    /// Stored as int 1 once the first denial has been handled; an absent key means no denial has
    /// been recorded yet.
    /// </summary>
    private static string PPKEY_DID_ASK_PERMISSION_ONCE = "did_ask_permission_once";

    [SerializeField]
    private GameObject _ExplanationPopup;
    [SerializeField]
    private GameObject _NoPermissionPopup;

    [SerializeField]
    private Button _ExplanationPopupCloseButton;
    [SerializeField]
    private Button _ExplanationPopupOkButton;

    [SerializeField]
    private Button _NoPermissionPopupCloseButton;
    [SerializeField]
    private Button _NoPermissionPopupOkButton;

    /// <summary>
    /// Assigned in Awake and never cleared, so it holds the last controller that woke.
    /// </summary>
    public static CameraPermissionController Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    bool DidAskPermissionOnce()
    {
        // A missing key counts as not asked, so a fresh install takes the first-denial branch.
        if (PlayerPrefs.HasKey(PPKEY_DID_ASK_PERMISSION_ONCE))
            return PlayerPrefs.GetInt(PPKEY_DID_ASK_PERMISSION_ONCE) == 1;
        else
            return false;
    }

    void SetDidAskPermissionOnce()
    {
        PlayerPrefs.SetInt(PPKEY_DID_ASK_PERMISSION_ONCE, 1);
        // Save writes the flag to disk now instead of leaving it until the application quits.
        PlayerPrefs.Save();
    }

    void Start()
    {
        // Both handlers hang on the same event, so one back press invokes the close-button
        // listeners of both popups.
        BackButtonHandler.forNoPermissionPopUp += CloseNoPermissionPopup;
        BackButtonHandler.forNoPermissionPopUp += CloseExplanationPopup;
    }

    void OnDestroy()
    {
        // The event is static and would otherwise keep calling into this destroyed component.
        BackButtonHandler.forNoPermissionPopUp -= CloseNoPermissionPopup;
        BackButtonHandler.forNoPermissionPopUp -= CloseExplanationPopup;
    }

    void CloseNoPermissionPopup()
    {
        // Invoking the click runs the same listener as a real tap, including the onComplete(false)
        // report.
        _NoPermissionPopupCloseButton.onClick.Invoke();
    }

    void CloseExplanationPopup()
    {
        _ExplanationPopupCloseButton.onClick.Invoke();
    }

    private void ShowExplanationPopup(System.Action<bool> onComplete)
    {
        // Listeners from an earlier showing are dropped so an old onComplete cannot fire for this
        // request.
        _ExplanationPopupCloseButton.onClick.RemoveAllListeners();
        _ExplanationPopupOkButton.onClick.RemoveAllListeners();

        _ExplanationPopupCloseButton.AttachActionOnNextClick(delegate
        {
            _ExplanationPopup.SetActive(false);
            BackButtonHandler.IsNoPermissionPopUpActive = false;
            onComplete(false);
        });

        _ExplanationPopupOkButton.AttachActionOnNextClick(delegate
        {
            _ExplanationPopup.SetActive(false);
            BackButtonHandler.IsNoPermissionPopUpActive = false;
            // With no close listeners left, a back press during the re-ask invokes nothing instead
            // of reporting false for a flow that has moved on.
            _ExplanationPopupCloseButton.onClick.RemoveAllListeners();
            // Re-enters the whole check with the same callback, so the explanation popup may
            // appear again if the user denies again.
            HandleAskingForPermission(onComplete);
        });

        _ExplanationPopup.SetActive(true);
        BackButtonHandler.IsNoPermissionPopUpActive = true;
    }

    private void ShowNoPermissionPopup(System.Action<bool> onComplete)
    {
        _NoPermissionPopupCloseButton.onClick.RemoveAllListeners();
        _NoPermissionPopupOkButton.onClick.RemoveAllListeners();

        _NoPermissionPopupCloseButton.AttachActionOnNextClick(delegate
        {
            _NoPermissionPopup.SetActive(false);
            BackButtonHandler.IsNoPermissionPopUpActive = false;
            onComplete(false);
        });

        _NoPermissionPopupOkButton.AttachActionOnNextClick(delegate
        {
            _NoPermissionPopup.SetActive(false);
            BackButtonHandler.IsNoPermissionPopUpActive = false;
            // The app info page is opened, but the result is still false because nothing has been
            // granted at this point.
            SocialSharingManager._Instance.OpenAppInfo(Application.identifier);
            onComplete(false);
        });

        _NoPermissionPopup.SetActive(true);
        BackButtonHandler.IsNoPermissionPopUpActive = true;
    }

    public void HandleAskingForPermission(System.Action<bool> onComplete)
    {
        GameAnalytics.NewDesignEvent("Adda:CameraPerm:Checking");
        if (UnityBridge.Instance.IsCameraPermissionGranted())
        {
            GameAnalytics.NewDesignEvent("Adda:CameraPerm:AutoGrant");
            onComplete(true);
        }
        else
        {
            GameAnalytics.NewDesignEvent("Adda:CameraPerm:Requesting");
            UnityBridge.Instance.AskForCameraPermission(delegate (bool isGranted, bool showRationale)
            {
                // The native result is processed through the foreground queue before any popup or
                // PlayerPrefs work is done.
                ThreadingUtils.RunOnForegroundQueue(new ThreadingUtils.ThreadedTask(delegate ()
                {
                    if (isGranted)
                    {
                        GameAnalytics.NewDesignEvent("Adda:CameraPerm:Granted");
                        onComplete(true);
                    }
                    else
                    {
                        bool isFirstDeny = false;
                        // Example: first-ever denial with showRationale false has no flag, so
                        // isFirstDeny is true and the explanation shows. The next such denial
                        // finds the flag and shows the no-permission popup. Any denial with
                        // showRationale true shows the explanation.
                        if (!DidAskPermissionOnce())
                        {
                            isFirstDeny = true;
                            SetDidAskPermissionOnce();
                        }

                        if (isFirstDeny || showRationale)
                        {
                            GameAnalytics.NewDesignEvent("Adda:CameraPerm:SoftDenyShow");
                            ShowExplanationPopup(onComplete);
                        }
                        else
                        {
                            GameAnalytics.NewDesignEvent("Adda:CameraPerm:HardDenyShow");
                            ShowNoPermissionPopup(onComplete);
                        }
                    }
                }));
            });
        }
    }
}
