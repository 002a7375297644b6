using UnityEngine;

/// <summary>
/// Data for one challenge run; _highScore is the best score to beat.
/// </summary>
public class ChallengeContextInfo 
{
	public string _ChallengeName;

	public int _duration;

	public int _highScore;

	public string _startTerrain;

	//terrains play list.
	public string[] _gameTerrains;

	public AddaChallengeType _type;
}

public interface ChallengeTypeEvaluator
{
	void Initialize(ChallengeContextInfo context);

	void Evaluate();	//evaluates for success in challenge.

	void UpdateHUD();	//when ready to play challenge, update HUD.
}
