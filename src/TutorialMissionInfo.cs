using System;

/// <summary>
/// One tutorial mission as set on TutorialModeManager._Missions: its kind, how many to do, and the
/// texts shown while it runs and when it is done ("$C" stands for the count still to do).
/// </summary>
[Serializable]
public class TutorialMissionInfo
{
    public TutorialMissionEvent _Type;
    public int _Count;
    public string _MissionText;
    public string _MissionCompleteText;
}
