/*
 * Starts the bobble flow when a notification is clicked and enables or disables its child buttons
 * whenever GameOverManager reports a button status. The notification subscription follows OnEnable
 * and OnDisable. The status subscription lasts from Awake to OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class BobbleLauncher : MonoBehaviour {

    
    private void OnEnable() {
        NotificationHandler.OnClicked += ChakDe;

    }
    private void OnDisable() {
        NotificationHandler.OnClicked -= ChakDe;
    }



    void Awake() {
        // Removing before adding keeps this handler subscribed at most once.
        GameOverManager._Instance._NotifyButtonStatus -= UpdateButtons;
        GameOverManager._Instance._NotifyButtonStatus += UpdateButtons;
    }



    public void ChakDe() {
        CBHAAnalyticsHandler.ReportUIButtonPress("Notification:" + NotificationType.BOBBLE.ToString(), "Clicked");

        // The lambda passed here opens the store for BOBBLE through LaunchStoreNextFalse.
        MainBobbleScript._Instance.StartBobbleFromStoreScreenOrMainScreen(() => {
            StoreScreenController._Instance.LaunchStoreNextFalse(PlayableCharacter.BOBBLE);
        });
    }


    private void UpdateButtons(bool status) {
        // Loop over every button child and update
        foreach (Transform child in this.transform) {
            // Only direct children are checked; buttons nested deeper are left unchanged.
            if(child.GetComponent<Button>() != null) {
                child.GetComponent<Button>().interactable = status;
            }
        }
    }
    void OnDestroy() {
        GameOverManager._Instance._NotifyButtonStatus -= UpdateButtons;
    }

}
