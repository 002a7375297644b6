/*
 * Grants 100 laddoos when a free-reward notification is tapped and the rewarded ad reports
 * success. It also enables or disables its child buttons whenever GameOverManager reports a button
 * status.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeLaddooNotification : MonoBehaviour {
    AdWatchedSuccessController _AdWatchedSuccessController;

    void Awake() {
        // GameOverManager._Instance must exist before this Awake runs; removing the handler first
        // avoids a double subscription.
        GameOverManager._Instance._NotifyButtonStatus -= UpdateButtons;
        GameOverManager._Instance._NotifyButtonStatus += UpdateButtons;
    }

    void Start() {
        _AdWatchedSuccessController = FindObjectOfType<AdWatchedSuccessController>();
    }

    void OnEnable() {
        // The click handler is attached only while this object is enabled.
        NotificationHandler.OnClicked += ShowVideoAd;
    }

    void OnDisable() {
        NotificationHandler.OnClicked -= ShowVideoAd;
    }

    public void ShowVideoAd() {
        string messageToPass = "You earned 100";

        _AdWatchedSuccessController.AdForFreeNotificationHandler(false, messageToPass, (success) => {
            if (success)
                LaddooController.AddLaddoosToTotalOnAd(100);
        });

        CBHAAnalyticsHandler.ReportUIButtonPress("Notification:" + NotificationType.FREE_BANK.ToString(), "Clicked");
    }

    private void UpdateButtons(bool status) {
        // Only direct children are checked, so buttons nested deeper are left unchanged.
        foreach (Transform t in transform) {
            if (t.GetComponent<Button>() != null)
                t.GetComponent<Button>().interactable = status;
        }
    }

    void OnDestroy() {
        GameOverManager._Instance._NotifyButtonStatus -= UpdateButtons;
    }
}
