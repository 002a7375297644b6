/*
 * Serializable difficulty entry pairing a rank limit with an X speed.
 */
using UnityEngine;

[System.Serializable]
public struct ShooterDifficultyLevel
{
    public int _ValidTillRank;
    public float _XSpeed;
}
