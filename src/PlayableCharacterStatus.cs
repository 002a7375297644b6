/// <summary>
/// Store status codes of a playable character, as NewStoreManager saves them: 0 locked, 1 buyable
/// for laddoos, 2 bought, 3 bought and selected, 4 coming soon. Ints, because
/// SetPlayableCharacterStatus takes an int.
/// </summary>
public static class PlayableCharacterStatus
{
    public const int LOCKED = 0;
    // A rank-up reward makes the character buyable for laddoos.
    public const int Unlocked = 1;
    public const int AVAILABLE_UNSELECTED = 2;
    public const int SELECTED = 3;
    public const int COMING_SOON = 4;
}
