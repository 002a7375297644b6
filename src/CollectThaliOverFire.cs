/*
 * Runs a tutorial mission that counts down two tallies from the mission's _Count: thalis picked
 * up, reported by the Thali_Collected event, and jumps made while airborne, reported through the
 * tutorial manager's callback. A jump only counts when a thali was taken since the last counted
 * jump. On death the game-over override shows a popup, and the next touch restarts the run and
 * drops any pickup whose jump was not counted. When the jump tally reaches zero with every thali
 * taken, the mission ends.
 */
using UnityEngine;

using GameAnalyticsSDK;

public class CollectThaliOverFire : ITutorialMissionHandler {
    TutorialMissionInfo _tutMissionInfo;
    TutorialModeManager _tutManagerRef;

    bool _missionActive;
    int _thalisLeft;
    int _jumpsLeft;

    ItemCheckPanel _checkPanelRef;

    public CollectThaliOverFire(TutorialModeManager tutManagerRef) {
        _tutManagerRef = tutManagerRef;
        _checkPanelRef = _tutManagerRef._TutUI._LaddooCheckPanel;
    }

    public void StartMission(TutorialMissionInfo tutMissionInfo) {
        // The loop mode is set before the active check, so a repeated call while the mission runs
        // still applies it.
        _tutManagerRef.SetLevelLoopMode(1);

        if (_missionActive) return;

        _tutMissionInfo = tutMissionInfo;
        // Counters count down, e.g. with _Count 3 and one pickup, _thalisLeft is 2 and the
        // panel ticks item 1.
        _thalisLeft = _tutMissionInfo._Count;
        _jumpsLeft = _tutMissionInfo._Count;

        // These three hooks are removed again only when the mission completes in OnPlayerJumped.
        GameManager.SetGameOverOverrideForTutorial(OnPlayerDie);
        _tutManagerRef._OnPlayerJumpedOverObstacles = OnPlayerJumped;
        SimpleEventManager.RegisterForEvent(GameEvents.Thali_Collected, OnThaliCollected);

        UpdateMissionText(_tutMissionInfo._MissionText);
        _checkPanelRef.Reset();
        _checkPanelRef.gameObject.SetActive(true);

        _missionActive = true;

        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, _tutManagerRef._GATutWorld, "dj_thali");
    }

    void OnPlayerDie() {
        _tutManagerRef.ShowPlayerDiePopup(true);
        _tutManagerRef._OnScreenTouched = OnScreenTouched;
    }

    void OnScreenTouched() {
        _tutManagerRef._OnScreenTouched = null;
        _tutManagerRef.ShowPlayerDiePopup(false);
        _tutManagerRef.StartTutorialAfterPlayerDie();

        // not collected count will be reset on player die
        if (_thalisLeft != _jumpsLeft) {
            _thalisLeft = _jumpsLeft;
            // Example with _Count 3: a thali is taken but the player dies before the jump counts,
            // leaving _thalisLeft 1 and _jumpsLeft 2; _thalisLeft goes back to 2 and the panel is
            // given 1.
            _checkPanelRef.CheckItem(_tutMissionInfo._Count - _thalisLeft);
        }
    }

    void UpdateMissionText(string t) {
        if (t != null && t != string.Empty) {
            t = t.Replace("$C", string.Empty + _thalisLeft);
        }

        _tutManagerRef.SetTutorialMissionText(t);
    }

    public void CheckMission() {
        if (!_missionActive) return;
    }

    void OnThaliCollected() {
        if (!_missionActive) return;

        _thalisLeft--;
        _checkPanelRef.CheckItem(_tutMissionInfo._Count - _thalisLeft);
    }

    void OnPlayerJumped() {
        if (!_missionActive) return;

        if (!PlayerUtil.ThePlayerController().IsInAir()) return;

        _jumpsLeft--;

        // A thali was taken during this jump when both tallies match again, e.g. 2 and 2; if not,
        // the jump is undone by copying the thali tally back.
        if (_jumpsLeft > 0) {
            if (_jumpsLeft == _thalisLeft) {
                _tutManagerRef.SetLevelLoopMode(TutorialModeManager.TutLoopMode.DS_FOREVER);
            }
            else {
                _jumpsLeft = _thalisLeft;
            }
        }
        else {
            // A last jump with no thali leaves 1 thali and 0 jumps, so the jump tally is restored
            // and the mission keeps waiting.
            if (_thalisLeft > _jumpsLeft) {
                _jumpsLeft = _thalisLeft;
                return;
            }

            GameManager.SetGameOverOverrideForTutorial(null);
            SimpleEventManager.DeRegisterForEvent(GameEvents.Thali_Collected, OnThaliCollected);
            _tutManagerRef._OnPlayerJumpedOverObstacles = null;
            _missionActive = false;

            _tutManagerRef.SetLevelLoopMode(TutorialModeManager.TutLoopMode.DS_FOREVER);

            UpdateMissionText(_tutMissionInfo._MissionCompleteText);
            _tutManagerRef._CurrentActiveCheckPanel = _checkPanelRef;
            _tutManagerRef.EndMission();

            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, _tutManagerRef._GATutWorld, "dj_thali");
        }
    }
}
