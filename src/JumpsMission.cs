/*
 * Runs a tutorial mission that counts down a set number of jumps over obstacles, ticking a check
 * panel item per counted jump. Start installs a jump callback and a game-over override on the
 * manager; when the count reaches zero both are cleared, the completion text is shown and the
 * panel is handed to the manager before EndMission.
 */
using UnityEngine;
using UnityEngine.UI;

public class JumpsMission : ITutorialMissionHandler
{
    private TutorialMissionInfo _tutMissionInfo;
    private int _jumpsLeft;
    private TutorialModeManager _tutManagerRef;
    private bool _missionActive;
    private ItemCheckPanel _checkPanelRef;

    public JumpsMission(TutorialModeManager tutManagerRef)
    {
        _tutManagerRef = tutManagerRef;
        _checkPanelRef = tutManagerRef._TutUI._FlamesCheckPanel;
    }

    public void StartMission(TutorialMissionInfo tutMissionInfo)
    {
        // A repeat call while active is ignored, so the remaining count is not reset mid-mission.
        if (_missionActive)
        { return; }

        _tutMissionInfo = tutMissionInfo;
        _jumpsLeft = _tutMissionInfo._Count;
        GameManager.SetGameOverOverrideForTutorial(OnPlayerDie);
        _tutManagerRef._OnPlayerJumpedOverObstacles = OnPlayerJumped;

        _missionActive = true;
        UpdateMissionText(_tutMissionInfo._MissionText);
        _checkPanelRef.Reset();
        _checkPanelRef.gameObject.SetActive(true);
        

        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start ,_tutManagerRef._GATutWorld , "jumps");
    }

    private void OnPlayerDie()
    {
        _tutManagerRef.ShowPlayerDiePopup(true);
        // The touch handler clears itself first, so a single touch hides the popup and restarts
        // the tutorial after a death.
        _tutManagerRef._OnScreenTouched = OnScreenTouched;
    }

    private void OnScreenTouched()
    {
        _tutManagerRef._OnScreenTouched = null;
        _tutManagerRef.ShowPlayerDiePopup(false);
        _tutManagerRef.StartTutorialAfterPlayerDie();
    }

    private void UpdateMissionText(string t)
    {
        if (t != null && t != string.Empty)
        {
            // Null or empty text skips the substitution and is passed on as is.
            t = t.Replace("$C", "" + _jumpsLeft);
        }
        _tutManagerRef.SetTutorialMissionText(t);
    }
    
    #region ITutorialMissionHandler implementation
    
    public void CheckMission ()
    {
        if (!_missionActive)
        { return; }
    }
    
    void OnPlayerJumped()
    {
        if (!_missionActive)
        { return; }

        // A jump is counted only if the player is airborne when the callback fires.
        if (!PlayerUtil.ThePlayerController().IsInAir())
        { return; }

        _jumpsLeft--;
        // Items are checked in order: with a count of 3, the first counted jump leaves 2 and
        // checks item 1, and the third checks item 3.
        _checkPanelRef.CheckItem(_tutMissionInfo._Count - _jumpsLeft);

        if (_jumpsLeft > 0)
        {  
            UpdateMissionText(_tutMissionInfo._MissionText);
        }
        else
        {
            // Both hooks are removed before EndMission, so later jumps or deaths no longer reach
            // this finished mission.
            GameManager.SetGameOverOverrideForTutorial(null);
            _tutManagerRef._OnPlayerJumpedOverObstacles = null;
            _missionActive = false;
            _tutManagerRef.SetLevelLoopMode(TutorialModeManager.TutLoopMode.DS_FOREVER);
            UpdateMissionText(_tutMissionInfo._MissionCompleteText);
            _tutManagerRef._CurrentActiveCheckPanel = _checkPanelRef;
            _tutManagerRef.EndMission();

            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, _tutManagerRef._GATutWorld, "jumps");
        }
    }
    
    #endregion
}
