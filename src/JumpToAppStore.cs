/*
 * Opens the app store URL when a notification is clicked, reporting the press to analytics first,
 * and turns its child buttons on or off whenever the game-over manager sends a button status.
 */
using UnityEngine;
using UnityEngine.UI;

public class JumpToAppStore : MonoBehaviour
{

    void OnEnable()
    {
        // The handler is added in OnEnable and removed in OnDisable, so the static event can't
        // reach this component while it is inactive.
        NotificationHandler.OnClicked += GoToAppStore;
    }

    void OnDisable()
    {
        NotificationHandler.OnClicked -= GoToAppStore;
    }

    void Start()
    {

    }
    void Awake()
    {
        // Removing before adding leaves exactly one subscription for this instance.
        GameOverManager._Instance._NotifyButtonStatus -= UpdateButtons;
        GameOverManager._Instance._NotifyButtonStatus += UpdateButtons;

    }
    public void GoToAppStore() 
    {
        //GA Business Events Analytics start
        CBHAAnalyticsHandler.ReportUIButtonPress("Notification:UpdateApp", "UpdateNow");
        //GA Business Events Analytics end

        string appstoreUrl = VersionUpdateManager.GetAppStoreUrl();
        Application.OpenURL(appstoreUrl);

    }

    private void UpdateButtons(bool status)
    {
        // Only direct children are visited, so buttons deeper in the hierarchy keep their state.
        foreach (Transform t in transform)
        {
            if (t.GetComponent<Button>() != null)
            {
                t.GetComponent<Button>().interactable = status;
            }
        }
    }
    void OnDestroy()
    {
        GameOverManager._Instance._NotifyButtonStatus -= UpdateButtons;
    }
}
