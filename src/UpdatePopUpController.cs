/*
 * Shows an "update available" pop-up and links to the app store. Through IPopUpHandler, callers
 * ask CanShowPopUp whether to show it, then call ShowPopUp with a callback. Closing the pop-up, by
 * button or back key, passes true to that callback and clears BackButtonHandler's flag. The static
 * _Instance is set in Awake.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using UnityEngine.UI;

public class UpdatePopUpController : MonoBehaviour, IPopUpHandler
{
    public GameObject _UpdatePopUpCanvas;
    public Image _PopUpImage;
    public Sprite _DefaultImage;

    Sprite _ImageToUse;

    public static UpdatePopUpController _Instance;

    Action<bool> onFinish;

	void Awake () 
    {

        // Closing here also sends the close-button analytics event. onFinish is still null at this
        // point, so no callback runs.
        if (_UpdatePopUpCanvas.activeSelf == true)
        {
            CloseUpdatePopUp();
        }
        _Instance = this;

	}

    void Start()
    {
        // Plain assignment, so this replaces any handler already stored in that static field.
        BackButtonHandler.forUpdatePopUp = () =>
        {
            CloseUpdatePopUp();
        };
    }


	void Update () {
	
	}

    void ShowUpdateAvailablePopUp()
    {
        _UpdatePopUpCanvas.SetActive(true);
        AddImageToPopUp();
        BackButtonHandler.IsUpdateAvailablePopUpActive = true;

        //GA Business Events Analytics start
        CBHAAnalyticsHandler.ReportScreen("UpdatePopUp");
        //GA Business Events Analytics end
    }

    public void UpdateApp()
    {
        string appstoreUrl = VersionUpdateManager.GetAppStoreUrl();
        Application.OpenURL(appstoreUrl);

        //GA Business Events Analytics start
        CBHAAnalyticsHandler.ReportUIButtonPress("UpdatePopUp", "UpdateButton");
        //GA Business Events Analytics end
    }

    public void CloseUpdatePopUp()
    {
        // Always passes true, and the callback runs before the canvas is hidden.
        if (onFinish != null)
            onFinish(true);
       
        _UpdatePopUpCanvas.SetActive(false);
        BackButtonHandler.IsUpdateAvailablePopUpActive = false;

        //GA Business Events Analytics start
        CBHAAnalyticsHandler.ReportUIButtonPress("UpdatePopUp", "CloseButton");
        //GA Business Events Analytics end
    }

    void AddImageToPopUp()
    {
        // Uses the image saved by the version manager, or the inspector default when there is
        // none.
        _ImageToUse =  VersionUpdateManager._instance.GetSavedImage();
        if (_ImageToUse != null)
            _PopUpImage.sprite = _ImageToUse;
        else
            _PopUpImage.sprite = _DefaultImage;
    }


    /// <summary>
    /// Example: with prob 0.3, a ready, available update passes about 30% of calls. prob 0 never
    /// passes, and any prob above 1 always passes once the update is ready.
    /// </summary>
    public bool CanShowPopUp(float prob)
    {
        if (VersionUpdateManager.IsUpdateAvailable && VersionUpdateManager.IsStatusReady &&
              UnityEngine.Random.Range(0f,1f) < prob)
            return true;
        return false;
    }
    /// <summary>
    /// The callback is stored after the pop-up is shown and runs at the next CloseUpdatePopUp.
    /// </summary>
    public void ShowPopUp(Action<bool> onComplete)
    {
        ShowUpdateAvailablePopUp();
        onFinish = onComplete;

    }
}
