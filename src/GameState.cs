using UnityEngine;

/// <summary>
/// IN_START is 0, so it is the default state.
/// </summary>
public enum GameState
{
    // Game is in the start menu
    IN_START,

    // Game is in play state
    IN_PLAY,

    // Game has ended
    IN_END
}
