/*
 * Modes a run can be in: single player, multiplayer or tutorial.
 */
using UnityEngine;

public enum GameMode
{
    SINGLE_PLAYER,
    MULTI_PLAYER,
    TUTORIAL
}
