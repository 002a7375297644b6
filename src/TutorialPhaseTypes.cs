/// <summary>
/// Values TutorialModeManager saves under its TUTORIAL_SHOWN key.
/// </summary>
public enum TutorialPhaseTypes
{
    NOT_STARTED = 0,
    RETURNING = 1,
    COMPLETE = 2
}
