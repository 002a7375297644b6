/*
 * A serializable record pairing a rank range with level description strings.
 */
using UnityEngine;

[System.Serializable]
public class RankToLevelDescriptions
{
    public int _FromRank;
    public int _ToRank;
    public string[] _LevelDesc;
}
