/*
 * Runs a tutorial mission that counts down thali pickups, driven by the Thali_Collected event
 * rather than by polling. Starting subscribes to the event, shows the mission text and resets the
 * check panel; each pickup ticks the next item. At zero the subscription is dropped, the loop mode
 * changes, the completion text is shown and the panel is handed to the manager before EndMission.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThaliCollectionMission : ITutorialMissionHandler
{
    private TutorialMissionInfo _tutMissionInfo;
    private int _thalisRemaining;
    private TutorialModeManager _tutManagerRef;
    private bool _missionActive;
    private ItemCheckPanel _checkPanelRef;

    public ThaliCollectionMission(TutorialModeManager tutManagerRef)
    {
        _tutManagerRef = tutManagerRef;
        _checkPanelRef = tutManagerRef._TutUI._LaddooCheckPanel;
    }

    public void StartMission(TutorialMissionInfo tutMissionInfo)
    {
        // Ignoring a second start while active avoids a duplicate event subscription and a reset
        // count.
        if (_missionActive)
        { return; }

        _tutMissionInfo = tutMissionInfo;
        // Counts down from the full count, so "$C" in the text shows what remains.
        _thalisRemaining = _tutMissionInfo._Count;
        SimpleEventManager.RegisterForEvent(GameEvents.Thali_Collected, OnThaliCollected);
        
        _missionActive = true;
        UpdateMissionText(_tutMissionInfo._MissionText);
        _checkPanelRef.Reset();
        _checkPanelRef.gameObject.SetActive(true);

        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, _tutManagerRef._GATutWorld, "thali");
    }

    private void UpdateMissionText(string t)
    {
        if (t != null && t != string.Empty)
        {
            // Null or empty text skips the substitution and is passed on as is.
            t = t.Replace("$C", "" + _thalisRemaining);
        }
        _tutManagerRef.SetTutorialMissionText(t);
    }
    
    #region ITutorialMissionHandler implementation
    
    public void CheckMission ()
    {
        if (!_missionActive)
        { return; }

        if (_thalisRemaining > 0)
        { return; }

    }
    
    void OnThaliCollected ()
    {
        // Events that arrive after completion are ignored.
        if (!_missionActive)
        { return; }

        _thalisRemaining--;
        // With a count of 5, the first pickup leaves 4 remaining and checks item 1, and the fifth
        // checks item 5.
        _checkPanelRef.CheckItem(_tutMissionInfo._Count - _thalisRemaining);

        if (_thalisRemaining > 0)
        {  UpdateMissionText(_tutMissionInfo._MissionText);}
        else
        {
            // Deregistering here is the only place the subscription made in StartMission is
            // removed.
            SimpleEventManager.DeRegisterForEvent(GameEvents.Thali_Collected ,OnThaliCollected );
            _missionActive = false;
            _tutManagerRef.SetLevelLoopMode(TutorialModeManager.TutLoopMode.DS_FOREVER);
            UpdateMissionText(_tutMissionInfo._MissionCompleteText);
            _tutManagerRef._CurrentActiveCheckPanel = _checkPanelRef ;
            _tutManagerRef.EndMission();

            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, _tutManagerRef._GATutWorld, "thali");
        }
    }
    
    #endregion
}
