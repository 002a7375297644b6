/*
 * Runs the tutorial's word-collection mission by comparing two counts: letters
 * RankAndMissionsHandler accepted, through its _OnLetterCollected event, and pickups the tutorial
 * manager reports for the player. The first StartMission call starts the word mission, forces a
 * letter to spawn and installs the death and pickup hooks; later calls while active reconcile the
 * counts and spawn another letter. Death shows a popup and the next touch hands over to the
 * tutorial manager's restart.
 */
using PelviVex.Stock;
using UnityEngine;

/// <summary>
/// Tutorial mission: the player must pick up a set number of mission-word letters, and the count
/// RankAndMissionsHandler accepted must match the count the player took.
/// </summary>
public class WordCollectionMission : ITutorialMissionHandler {
    TutorialMissionInfo _tutMissionInfo;
    TutorialModeManager _tutManagerRef;

    bool _missionActive;
    int _lettersCollected;
    int _playerCollected;

    public WordCollectionMission(TutorialModeManager tutManagerRef) {
        _tutManagerRef = tutManagerRef;
    }

    public void StartMission(TutorialMissionInfo tutMissionInfo) {
        // A repeat call while active sets the accepted count to the player's; when the player is
        // behind, the word mission is first rewound by one and its progress and achieved flag
        // cleared.
        if (_missionActive) {
            if (_playerCollected != _lettersCollected) {
                if (_playerCollected < _lettersCollected) {
                    RankAndMissionsHandler.RewindMission(1);
                    RankAndMissionsHandler.ResetMissionWordProgress();
                    RankAndMissionsHandler._missionAchieved = false;
                }
                _lettersCollected = _playerCollected;
            }
            RankAndMissionsHandler.ShowMissionWord(true);
            RankAndMissionsHandler.ForceSpawnLetter();
            return;
        }

        _lettersCollected = 0;
        _playerCollected = 0;

        _tutMissionInfo = tutMissionInfo;
        RankAndMissionsHandler.StartMission();
        RankAndMissionsHandler.StopDistanceChecking();
        RankAndMissionsHandler.ForceSpawnLetter();

        RankAndMissionsHandler._OnLetterCollected += OnLetterCollected;
        GameManager.SetGameOverOverrideForTutorial(OnPlayerDie);
        _tutManagerRef._OnPlayerCollectedLetter = OnPlayerCollectedLetter;

        TutorialModeManager._MissionsPanel.SetActive(false);
        TutorialModeManager._UIElements.SetActive(true);

        _tutManagerRef.DisableAllUIElements();
        RankAndMissionsHandler.ShowMissionWord(true);
        UpdateMissionText(_tutMissionInfo._MissionText);

        _missionActive = true;
        // Two progression events start here, and OnMissionComplete closes both.
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, _tutManagerRef._GATutWorld, "words");
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "mission", "rank1");
    }

    void UpdateMissionText(string t) {
        _tutManagerRef.SetTutorialMissionText(t);
    }

    public void CheckMission() {
        if (!_missionActive) return;
    }

    /// <summary>
    /// Counts letters RankAndMissionsHandler accepted as the word's next letter.
    /// </summary>
    void OnLetterCollected() {
        _lettersCollected++;
        UpdateMissionText(_tutMissionInfo._MissionText);
    }

    void OnPlayerCollectedLetter() {
        _playerCollected++;
        // The event name carries the running count, e.g. letter_collected_2 for the second pickup.
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, _tutManagerRef._GATutWorld, "letter_collected_" + _playerCollected);

        // Uses >= so every pickup past _Count retries completion when OnMissionComplete returned
        // early.
        if (_playerCollected >= _tutMissionInfo._Count) OnMissionComplete();
    }

    /// <summary>
    /// Completes only when every accepted letter was collected and the word handler reports the
    /// mission achieved; otherwise the tutorial keeps running.
    /// </summary>
    void OnMissionComplete() {
        if (!_missionActive) return;
        if (_playerCollected != _lettersCollected) return;
        if (!RankAndMissionsHandler._missionAchieved) return;

        // Completion removes the event handler and pickup hook and clears the game-over override,
        // so no later letter or death reaches this mission.
        RankAndMissionsHandler._OnLetterCollected -= OnLetterCollected;
        RankAndMissionsHandler.SaveProgress();

        _tutManagerRef._OnPlayerCollectedLetter = null;

        GameManager.SetGameOverOverrideForTutorial(null);
        _missionActive = false;
        _tutManagerRef.SetLevelLoopMode(TutorialModeManager.TutLoopMode.DS_FOREVER);
        _tutManagerRef.EndMission();

        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, _tutManagerRef._GATutWorld, "words");
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "mission", "rank1");
    }

    /// <summary>
    /// The touch handler is armed here and clears itself on the first touch before the restart.
    /// </summary>
    void OnPlayerDie() {
        _tutManagerRef.ShowPlayerDiePopup(true);
        _tutManagerRef._OnScreenTouched = OnScreenTouched;
    }

    void OnScreenTouched() {
        _tutManagerRef._OnScreenTouched = null;
        _tutManagerRef.ShowPlayerDiePopup(false);
        _tutManagerRef.StartTutorialAfterPlayerDie();
    }
}
