/*
 * Tracks a laddoo-collection challenge the same way as the high-score evaluator, but each Evaluate
 * reads the count from LaddooController instead of a score. Initialize resets the run's count to
 * zero and takes the starting best from the context.
 */
using UnityEngine;
using System;

internal class LaddooCollectionChallengeEvaluator : ChallengeTypeEvaluator 
{
	ChallengeContextInfo _context;
	Action _highScoreCallback;
	bool callBackMade = false;
	MultiplayerModeHandler _MultiplayerModeHandler;
	int _currentHighest;
	int _currentScore;

	public LaddooCollectionChallengeEvaluator(Action highScoreCallback, MultiplayerModeHandler mmRef)
	{
		_highScoreCallback = highScoreCallback;
		_MultiplayerModeHandler = mmRef;
	}

	public void Initialize(ChallengeContextInfo context)
	{
		_context = context;
		this.callBackMade = false;
		_currentHighest = _context._highScore;
		_currentScore = 0;
	}
	
	public void Evaluate()
	{
		int currentScore = LaddooController.GetLaddoosCollected();
		_currentScore = currentScore;
		_MultiplayerModeHandler.SetScore(currentScore);

		// Only a strictly higher count beats the best, so tying it fires nothing; callBackMade
		// limits the callback to once per Initialize.
		if(_currentHighest < currentScore)
		{
			_currentHighest = currentScore;
			if(!callBackMade)
			{
				callBackMade = true;
				if(_highScoreCallback != null)
				{
					_highScoreCallback();
				}
			}
		}
		
		_MultiplayerModeHandler.SetHighestScore(_currentHighest);
	}

	public void UpdateHUD()
	{
		_MultiplayerModeHandler.SetLaddooHUD();
	}

	public int GetFinalScore()
	{
		return _currentScore;
	}

	public AddaAPIModel.Participant GetCurrentLeader()
	{
		return ChallengeLeader.Find(_context, GetFinalScore());
	}
}
