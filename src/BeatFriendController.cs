/*
 * When the detector reports that the player has beaten a friend, this shows a screen with both
 * players' names, pictures and scores, logs a rank-bracket analytics event and offers a Facebook
 * share. The caller's onFinish(true) waits for the BeatFriend_Finish event. ContinueToGameOver
 * raises that event, from a button or the back key, after closing the screen. If no friend was
 * beaten, onFinish(false) runs at once. Sharing fills the title and description templates with the
 * friend's name and the player's score.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class BeatFriendController : MonoBehaviour {
    public GameObject _BeatFriendScreen;
    /// <summary>
    /// Taken from the same GameObject in Start, so a BeatFriendDetector must sit beside this
    /// component.
    /// </summary>
    BeatFriendDetector _BeatFriendDetector;
    public string _ContentTitle;
    public string _ContentDescription;
    /// <summary>
    /// Filled on the first share and then reused, so later shares format from the unformatted text.
    /// </summary>
    string _TitleTemplate;
    string _DescriptionTemplate;

    public Text _MyName;
    public Text _MyFriendsName;
    public Image _MyPic;
    public Image _MyFriendsPic;
    public Text _MyScore;
    public Text _MyFriendsScore;

    public Sprite _StubSprite;
    // Use this for initialization
    void Start () {
        _BeatFriendDetector = GetComponent<BeatFriendDetector>();
        BackButtonHandler.forBeatFriendsScreen = new Action(() => { ContinueToGameOver();});
    }

    // Update is called once per frame
    void Update () {
	
	}

    public void ShowBeatFriendScreen(Action<bool> onFinish) {
        if (_BeatFriendDetector.CheckForBeatFriend()) {

            BeatFriendsAnalytics();
            SetBeatFriendsScreen((onContinueClicked) => {

                // This runs when the finish event fires, so the screen report is sent on leaving
                // the screen, not on showing it.
                CBHAAnalyticsHandler.ReportScreen("BeatFriends");

                if (onContinueClicked) {
                    onFinish(true);
                }
            });

        } else {
            onFinish(false);
        }
    }

    void SetBeatFriendsScreen(Action<bool> onContinueClicked) {
        _BeatFriendScreen.SetActive(true);
        BackButtonHandler.IsBeatFriendsScreenActive = true;
        SetNamePlates();
        // The listener turns the finish event into onContinueClicked(true), which is how
        // ShowBeatFriendScreen's onFinish eventually runs.
        SimpleEventManager.RegisterForEvent(GameEvents.BeatFriend_Finish, new Action(() => { onContinueClicked(true); }));
    }

    /// <summary>
    /// Closes without raising BeatFriend_Finish, so the registered listener does not run on this
    /// path; only CloseClick(true) is called.
    /// </summary>
    public void OnClosePopUp(Action<bool> CloseClick) {
        CloseBeatFriendsScreen();
        CloseClick(true);
    }
    public void Share() {
        SetTitleAndDescription();
        FBShareHandler._Instance.ShareOnFBWithInternetCheck(_ContentTitle, _ContentDescription, shareInitiated => {

            if (shareInitiated) {
                GameAnalytics.NewDesignEvent("Share:FB:BeatFriend:HasInternet");
            } else {
                GameAnalytics.NewDesignEvent("Share:FB:BeatFriend:NoInternet");
            }

        });
    }

    void CloseBeatFriendsScreen() {
        _BeatFriendScreen.SetActive(false);
        BackButtonHandler.IsBeatFriendsScreenActive = false;
    }
    public void ContinueToGameOver() {
        CloseBeatFriendsScreen();
        SimpleEventManager.NotifyEvent(GameEvents.BeatFriend_Finish);
        // Notifying comes before deregistering, so the registered listener runs before it is
        // removed.
        SimpleEventManager.DeRegisterForEvent(GameEvents.BeatFriend_Finish, null);
    }

    void SetTitleAndDescription() {
        // The original templates are kept so every share fills the placeholders afresh.
        if (_TitleTemplate == null) _TitleTemplate = _ContentTitle;
        if (_DescriptionTemplate == null) _DescriptionTemplate = _ContentDescription;
        _ContentTitle = string.Format(_TitleTemplate, _MyFriendsName.text);
        _ContentDescription = string.Format(_DescriptionTemplate, _MyFriendsName.text, _MyScore.text);

    }

    void SetNamePlates() {
        FBHandler.ScoreEntry entry = _BeatFriendDetector.GetMyScoreEntry();
        _MyName.text = entry.name;
        // Falls back to _StubSprite when the entry has no picture, for both the player and the
        // friend.
        if (entry.sprite != null) {
            _MyPic.sprite = entry.sprite;
        } else {
            _MyPic.sprite = _StubSprite;
        }
        _MyScore.text = entry.score.ToString();

        FBHandler.ScoreEntry friendsEntry = _BeatFriendDetector.GetFriendsScoreEntry();
        _MyFriendsName.text = friendsEntry.name;
        if (friendsEntry.sprite != null) {
            _MyFriendsPic.sprite = friendsEntry.sprite;
        } else {
            _MyFriendsPic.sprite = _StubSprite;
        }
        _MyFriendsScore.text = friendsEntry.score.ToString();

    }

    void BeatFriendsAnalytics() {
        // Adds one before bucketing, so a returned 4 becomes rank 5 and logs BeforeRank5, and a
        // returned 5 becomes 6 and logs BeforeRank10.
        int rank = RankAndMissionsHandler.GetCurrentRank() + 1;
        if (rank <= 5) {
            GameAnalytics.NewDesignEvent("BeatFriend:BeforeRank5");
        } else if (rank <= 10) {
            GameAnalytics.NewDesignEvent("BeatFriend:BeforeRank10");
        } else if (rank <= 15) {
            GameAnalytics.NewDesignEvent("BeatFriend:BeforeRank15");
        } else if (rank <= 20) {
            GameAnalytics.NewDesignEvent("BeatFriend:BeforeRank20");
        } else if (rank <= 25) {
            GameAnalytics.NewDesignEvent("BeatFriend:BeforeRank25");
        } else {
            GameAnalytics.NewDesignEvent("BeatFriend:Above25");
        }

        // Each showing also counts one native UI ad impression and adds one to the impression sum.
        GameAnalytics.NewDesignEvent("AdEvents:TotalImp:Native:UI", 1);
        GameAnalytics.NewDesignEvent("AdEvents:TotalImpSum", 1);


    }
}
