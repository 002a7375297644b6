/*
 * Serializable pairing of a difficulty level with a float ratio.
 */
using UnityEngine;

[System.Serializable]
public class MovingObstacleTerrainProbability
{
  public DifficultyLevel _difficultyLevel;
  public float _Ratio;
}
