/*
 * Counts collected matka objects by event instead of by polling: each Matka_Collected event
 * increments the count and updates the score and best shown by MultiplayerModeHandler, so Evaluate
 * does nothing. Initialize zeroes the count and pushes both values at once, since nothing else
 * updates them until the next collection.
 */
using System;
using UnityEngine;

internal class ObjectCollectionChallengeEvaluator : ChallengeTypeEvaluator 
{
	ChallengeContextInfo _context;
	int collected;
	Action _highScoreCallback;
	bool callBackMade = false;
	MultiplayerModeHandler _MultiplayerModeHandler;
	int _currentHighest;

	public ObjectCollectionChallengeEvaluator(Action highScoreCallback, MultiplayerModeHandler mmRef)
	{
		_highScoreCallback = highScoreCallback;
		_MultiplayerModeHandler = mmRef;
		
		// Registered once per evaluator and not removed in this class, so the count rises on every
		// event whether or not this challenge is active.
		SimpleEventManager.RegisterForEvent(GameEvents.Matka_Collected, OnCollected);
	}
	
	public void Initialize(ChallengeContextInfo context)
	{
		_context = context;
		this.callBackMade = false;
		_currentHighest = _context._highScore;
		collected = 0;
		_MultiplayerModeHandler.SetScore(0);
		_MultiplayerModeHandler.SetHighestScore(_currentHighest);
	}
	
	public void Evaluate()
	{
	}
	
	void OnCollected()
	{
		collected++;
		_MultiplayerModeHandler.SetScore(collected);
		
		if(_currentHighest < collected)
		{
			_currentHighest = collected;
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
		_MultiplayerModeHandler.SetMatkaHUD();
	}

	public int GetFinalScore()
	{
		return collected;
	}

	public AddaAPIModel.Participant GetCurrentLeader()
	{
		return ChallengeLeader.Find(_context, GetFinalScore());
	}
}
