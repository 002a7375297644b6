using System;

/// <summary>
/// The kind of a tutorial mission; TutorialModeManager keeps one handler per kind.
/// </summary>
[Serializable]
public enum TutorialMissionEvent
{
    Collect_Thalis,
    Collect_Word,
    Perform_Jump,
    Flaming_Thalis
}
