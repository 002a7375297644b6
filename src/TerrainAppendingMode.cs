/*
 * Terrain appending modes: mostly random at zero or loopable playlist at one.
 */
using UnityEngine;

public enum TerrainAppendingMode
{
    Mostly_Random = 0,
    Loopable_Playlist
}
