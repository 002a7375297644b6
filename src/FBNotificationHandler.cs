/*
 * Shows either an invite panel or a login panel, depending on whether FBHandler reports it is
 * configured, and switches to the invite panel when FBPopUpController sends a true status. A
 * notification click opens the popup and reports an analytics event. GameOverManager's button
 * status toggles the buttons of whichever panel is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBNotificationHandler : MonoBehaviour {

    public GameObject _FBLogin;
    public GameObject _FBInvite;

    FBHandler _FBHandler;
    FBPopUpController _FBPopUpController;

	void OnEnable() {
		// Subscribed only while enabled, so a disabled slot ignores notification clicks.
		NotificationHandler.OnClicked += LogInFBFromNotification;
	}

	void OnDisable()
	{
		NotificationHandler.OnClicked -= LogInFBFromNotification;
	}
	// Use this for initialization
	void Awake () {

		_FBHandler = FindObjectOfType<FBHandler> ();
		_FBPopUpController = FindObjectOfType<FBPopUpController>();

        // Removing first means this instance's handler is never added twice.
        _FBPopUpController._SendStatusToFBNotification -= UpdateNotification;
        _FBPopUpController._SendStatusToFBNotification += UpdateNotification;

		if (_FBHandler.IsFBConfigured()) {
			_FBInvite.SetActive (true);
			_FBLogin.SetActive (false);
		} else {
			_FBInvite.SetActive (false);
			_FBLogin.SetActive (true);
		}

        GameOverManager._Instance._NotifyButtonStatus -= UpdateButton;
        GameOverManager._Instance._NotifyButtonStatus += UpdateButton;
    }
		
    public void LogInFBFromNotification()
    {
        FindObjectOfType<FBPopUpController>().ShowFBPopUp();
        CBHAAnalyticsHandler.ReportUIButtonPress("Notification:" + NotificationType.FACEBOOK.ToString(), "Clicked");
    }

    void UpdateNotification(bool status)
    {
        // A false status changes nothing, so the panels never switch back to login here.
        if (status)
        {
            if (_FBInvite != null)
            {
                Debug.LogWarning("FBInvite not null");
                _FBInvite.SetActive(true);
            }
            if (_FBLogin != null)
            {
                Debug.LogWarning("FBLogin not null");
                _FBLogin.SetActive(false);
            }
        }
    }

    void UpdateButton(bool status)
    {
        if (_FBInvite.activeSelf)
        {
            // Only direct children are checked; buttons nested deeper keep their state.
            foreach (Transform child in _FBInvite.transform)
            {
                if (child.GetComponent<Button>() != null)
                {
                    child.GetComponent<Button>().interactable = status;
                }
            }
        }
        else
        {
            foreach (Transform child in _FBLogin.transform)
            {
                if (child.GetComponent<Button>() != null)
                {
                    child.GetComponent<Button>().interactable = status;
                }
            }
        }
    }

    void OnDestroy()
    {
        GameOverManager._Instance._NotifyButtonStatus -= UpdateButton;
    }
}
