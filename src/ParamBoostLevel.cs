/*
 * Serializable pair of a distance and a multiplier for one boost level.
 */
using UnityEngine;

[System.Serializable]
public struct ParamBoostLevel
{
    public float _Distance;
    public float _Multiplier;
}
