/*
 * Context kinds numbered from one; RankUp and Bobble take two and three.
 */
using UnityEngine;

public enum ContextType
{
    BeatFriends = 1,
    RankUp,
    Bobble
}
