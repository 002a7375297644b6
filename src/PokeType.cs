/*
 * Poke kinds; Taunt is one and the rest follow two through six.
 */
using UnityEngine;

public enum PokeType
{
    None = 0,
    Taunt = 1,
    EarthShaker, 
    Invert, 
    FogOfWar,
    Pitchkaari,
    Tar
}
