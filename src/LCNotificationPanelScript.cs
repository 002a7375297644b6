/*
 * Drives the letter-collect notification: on Start it reads the mission word and saved progress
 * and shows the next letter to collect, and a notification click opens LCNotificationController's
 * popup with that word. If the popup reports a watched video, mission progress is advanced and
 * saved, the notification refreshed and the popup reset; otherwise the popup just slides out.
 * Child buttons follow GameOverManager's button status.
 */
using UnityEngine.UI;
using UnityEngine;
using GameAnalyticsSDK;
using System;

public class LCNotificationPanelScript : MonoBehaviour
{
    string _Word;
    int _CollectedIndex;
    public Text _NextLetter;
    /// <summary>
    /// 204 / 255 gives black at 0.8 alpha.
    /// </summary>
    public Color panelColor = new Vector4(0, 0, 0, 204) / 255f;

    void OnEnable()
    {
        NotificationHandler.OnClicked += OnClick;
    }

    void OnDisable()
    {
        NotificationHandler.OnClicked -= OnClick;
    }

    void Awake()
    {
        // Removing first keeps this handler subscribed only once.
        GameOverManager._Instance._NotifyButtonStatus -= UpdateButtons;
        GameOverManager._Instance._NotifyButtonStatus += UpdateButtons;
    }

    void Start()
    {
        _Word = RankAndMissionsHandler.GetPresentMissionWord();
        _CollectedIndex = RankAndMissionsHandler.LoadActiveMissionProgress();
        _NextLetter.text = _Word[IndexToConsider()].ToString();
    }

    public void OnClick()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("Notification:" + NotificationType.LETTER_COLLECT.ToString(), "Clicked");
        CBHAAnalyticsHandler.ReportScreen("LetterCollectPopUp");

        GameAnalytics.NewDesignEvent("MissionGating:" + NotificationType.LETTER_COLLECT.ToString() + ":LetterCollectPopUp");

        LCNotificationController._Instance.ShowLCPopUp(_Word, IndexToConsider(), panelColor, 
            // bool in callback : did watch video
            (bool success) => 
            {
                if(success)
                {
                    GameAnalytics.NewDesignEvent("MissionGating:VideoWatched:MidLetter");
                    GameAnalytics.NewDesignEvent("MissionGating:VideoWatched:Letter");
                    GameManager.Instance.GetComponent<RankAndMissionsHandler>().MissionProgress();
                    RankAndMissionsHandler.SaveProgress();

                    CBHAAnalyticsHandler.ReportUIButtonPress("LetterCollectPopUp", "Ok");

                    NotificationHandler._Instance.SetNotification();
                    LCNotificationController._Instance.Reset();
                }
                else
                {
                    CBHAAnalyticsHandler.ReportUIButtonPress("LetterCollectPopUp", "Close");
                    LCNotificationController._Instance.SlideDownFinish();
                }
            });
    }

    int IndexToConsider()
    {
        // Progress pointing at a space moves to the next character: in "AB CD" progress 2 gives 3,
        // the C.
        if (_Word[_CollectedIndex].Equals(' '))
            return _CollectedIndex + 1;
        else
            return _CollectedIndex;
    }

    void UpdateButtons(bool status)
    {
        // Only direct children are checked, and only those with a Button have interactable set.
        foreach (Transform child in transform)
        {
            if (child.GetComponent<Button>() != null)
            {
                child.GetComponent<Button>().interactable = status;
            }
        }
    }

    void OnDestroy()
    {
        // Unsubscribes so the GameOverManager event does not keep calling a destroyed panel.
        GameOverManager._Instance._NotifyButtonStatus -= UpdateButtons;
    }
}
