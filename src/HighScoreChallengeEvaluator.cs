/*
 * Each Evaluate polls ScoreManager, sends the run's score and the best so far to
 * MultiplayerModeHandler, and fires the callback once when the best brought in from the context is
 * first beaten. Initialize must run first, since it fetches the score manager.
 */
using System;

internal class HighScoreChallengeEvaluator : ChallengeTypeEvaluator 
{
	ChallengeContextInfo _context;
	Action _highScoreCallback;
	bool callBackMade = false;
	ScoreManager _scoreManagerRef;
	MultiplayerModeHandler _MultiplayerModeHandler;
	int _currentHighest;
	int _currentScore;

	public HighScoreChallengeEvaluator(Action highScoreCallback, MultiplayerModeHandler mmRef)
	{
		_highScoreCallback = highScoreCallback;
		_MultiplayerModeHandler = mmRef;
	}

	public void Initialize(ChallengeContextInfo context)
	{
		_scoreManagerRef = ScoreManager.GetInstance();
		_context = context;
		this.callBackMade = false;
		_currentHighest = _context._highScore;
		_currentScore = 0;
	}
	
	public void Evaluate()
	{
		int currentScore = _scoreManagerRef.GetScore();
		_currentScore = currentScore;
		_MultiplayerModeHandler.SetScore(currentScore);

		// With _highScore 100, a score of 101 fires the callback and sets the best to 101; a later
		// 150 raises the best without another call.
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
		_MultiplayerModeHandler.SetHighScoreHUD();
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
