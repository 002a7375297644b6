/// <summary>
/// The store carousel's name for the selected status code (see PlayableCharacterStatus).
/// </summary>
public static class IsStatus
{
    public const int SELECTED = PlayableCharacterStatus.SELECTED;
}
