/*
 * Serializable pairing of an integer rank limit with an animation curve.
 */
using UnityEngine;
using System;

[Serializable]
public class DifficultyProfile
{
  public int _ValidTillRank;
  public AnimationCurve _DifficultyCurve;
}
