using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

#if DUPLICATE_TYPE // built once, from AddaChallengeType.cs
public enum AddaChallengeType
{
	None,
	High_Score,
	Laddoo_Collection,
	Object_Collection
}
#endif

[Serializable]
public class AddaChallengeConfig
{
	public AddaChallengeType _Type;
	public string _ChallengeName;
	public int _Duration;
	public string _StartTerrain;
	public string[] _PlayTerrains;

	public AddaChallengeConfig()
	{
		_Type = AddaChallengeType.None;
		_Duration = 0;
		_StartTerrain = string.Empty;
		_PlayTerrains = null;
	}
}

public class AddaChallengeModeHandler : MonoBehaviour 
{
	public AddaChallengeConfig[] _challenges;
	public BoostPowerUpHandler _BoostPowerUp;

	string _ActiveChallengeName;
	int _ActiveChallengeDuration;
	AddaChallengeType _ActiveChallengeType;
	Dictionary<AddaChallengeType, ChallengeTypeEvaluator> _challengeEvaluator;
	ChallengeTypeEvaluator _activeChallengeEvaluator;

	bool _evaluateChallenge;
	int _currentPlayerHighestScore;

	static AddaChallengeModeHandler _Instance;

	public static AddaChallengeModeHandler GetInstance()
	{
		return _Instance;
	}

	void Awake()
	{
		_Instance = this;
		MultiplayerModeHandler mmh = GetComponent<MultiplayerModeHandler>();

		_challengeEvaluator = new Dictionary<AddaChallengeType, ChallengeTypeEvaluator>();
		// Every evaluator reports through the same callback, so a beaten best of any challenge
		// type logs the same message.
		_challengeEvaluator.Add(AddaChallengeType.High_Score, new HighScoreChallengeEvaluator(OnChallengeHighScoreBeaten, mmh));
		_challengeEvaluator.Add(AddaChallengeType.Laddoo_Collection, new LaddooCollectionChallengeEvaluator(OnChallengeHighScoreBeaten, mmh));
		_challengeEvaluator.Add(AddaChallengeType.Object_Collection, new ObjectCollectionChallengeEvaluator(OnChallengeHighScoreBeaten, mmh));

		SimpleEventManager.RegisterForEvent(GameEvents.Challenge_Started, () => {
			_evaluateChallenge = true;
		});
		
		SimpleEventManager.RegisterForEvent(GameEvents.Multiplayer_GameMode_Activated, () => {
			enabled = true;
		});
		
		SimpleEventManager.RegisterForEvent(GameEvents.Singleplayer_GameMode_Activated, () => {
			enabled = false;
		});
	}

	public void InitChallenge(ChallengeContextInfo context)
	{
		_ActiveChallengeName = context._ChallengeName;
		_ActiveChallengeDuration = context._duration;
		_ActiveChallengeType = context._type;

		GameTerrainHandler.GetReference().LoadTerrainsFromPlayList(context._startTerrain, context._gameTerrains);

		// Throws if the context type has no evaluator, which includes None since only three types
		// are registered.
		_activeChallengeEvaluator = _challengeEvaluator[context._type];
		AddaAPIModel.Participant self = ChallengeLeader.Self(context);
		_currentPlayerHighestScore = self == null ? 0 : (int)self.CurrentChallengeScore;
		_activeChallengeEvaluator.Initialize(context);
		_activeChallengeEvaluator.UpdateHUD();

		// Runs after the evaluator setup, so boost counts and meter reset on every new challenge.
		_BoostPowerUp.Initialize(this);
	}

	public AddaChallengeConfig GetChallengeConfigForType(AddaChallengeType type)
	{
		// Returns the first config of the given type, so duplicates after it are never reached;
		// null when none matches.
		int idx = Array.FindIndex(_challenges, x => {
			if(x._Type == type)
			{
				return true;
			}

			return false;
		});

		if(idx < 0)
		{
			return null;
		}

		return _challenges[idx];
	}

	void OnChallengeHighScoreBeaten()
	{
		Debug.Log("Challenge High Score Beaten");
	}

	void Update()
	{
		// Stays false until Challenge_Started fires; once set, nothing shown here clears it, so
		// later challenges keep evaluating.
		if(_evaluateChallenge)
		{
			_activeChallengeEvaluator.Evaluate();
		}
	}

	#region Access Methods

	public string GetActiveChallengeName()
	{
		return _ActiveChallengeName;
	}

	public int GetActiveChallengeDuration()
	{
		return _ActiveChallengeDuration;
	}

	public AddaChallengeType GetActiveChallengeType()
	{
		return _ActiveChallengeType;
	}

	public ChallengeTypeEvaluator GetActiveChallengeEvaluator()
	{
		return _activeChallengeEvaluator;
	}

	// The player's best in this challenge: the one brought into the run, or this run's score once
	// it is higher.
	public int GetChallengeCurrentPlayerHighestScore()
	{
		int run = _activeChallengeEvaluator == null ? 0 : _activeChallengeEvaluator.GetFinalScore();
		return Math.Max(_currentPlayerHighestScore, run);
	}

	#endregion

	#region Boost

	public void ActivateBoost()
	{
		_BoostPowerUp.Boost();
	}

	public void RunUpdateFor(float duration, Action<float> onUpdate, Action onFinish)
	{
		StartCoroutine(RunUpdateForCR(duration, onUpdate, onFinish));
	}

	/// <summary>
	/// Counts down using GameManager.DeltaTime and passes the remaining time to onUpdate, which can
	/// go below zero on the last frame. A duration of zero or less skips onUpdate and calls
	/// onFinish on the first step.
	/// </summary>
	IEnumerator RunUpdateForCR(float duration, Action<float> onUpdate, Action onFinish)
	{
		float time = duration;
		while(time > 0)
		{
			time -= GameManager.DeltaTime;

			if(onUpdate != null)
			{
				onUpdate(time);
			}

			yield return null;
		}

		if(onFinish != null)
		{
			onFinish();
		}
	}

	#endregion
}

[Serializable]
public class BoostPowerUpHandler
{
	public UnityEngine.UI.Button _BoostButtonRef;
	public UnityEngine.UI.Image _BoostMeterRef;
	public UnityEngine.UI.Text _NumBoostLeftRef;
	public float _BoostDuration;
	public float _RefillDuration;
	public int _BoostCount;

	int _numBoostsLeft;
	float _refillTimeLeft;
	BoostController _boostControllerRef;
	AddaChallengeModeHandler _addaChallengeHandlerRef;
	bool _boostActive;
	bool _refilling;

	public void Initialize(AddaChallengeModeHandler addaChallengeHandler)
	{
		_addaChallengeHandlerRef = addaChallengeHandler;
		_boostControllerRef = PlayerUtil.ThePlayerController().GetBoostController();
		// A negative _BoostCount is clamped to zero and leaves the button disabled.
		_numBoostsLeft = _BoostCount;
		if(_numBoostsLeft > 0)
		{
			_BoostMeterRef.fillAmount = 1;
			_BoostButtonRef.enabled = true;
		}
		else
		{
			_BoostMeterRef.fillAmount = 0;
			_BoostButtonRef.enabled = false;
			_numBoostsLeft = 0;
		}
		_NumBoostLeftRef.text = string.Empty + _numBoostsLeft;
		_refilling = false;
		_boostActive = false;
	}

	public void Boost()
	{
		if(!CanBoost())
		{
			return;
		}
		_BoostButtonRef.enabled = false;
		_boostControllerRef.TriggerBoostIndefinite();
		_boostActive = true;

		// CanBoost already requires boosts left, so this check only keeps the count from going
		// negative.
		if(_numBoostsLeft > 0)
		{
			--_numBoostsLeft;
			_NumBoostLeftRef.text = string.Empty + _numBoostsLeft;
		}

		_BoostMeterRef.fillAmount = 1;

		// The meter drains from 1 toward 0; with _BoostDuration 5 and 2 seconds left it shows 0.4.
		_addaChallengeHandlerRef.RunUpdateFor(_BoostDuration, 
			(float t) => {
				_BoostMeterRef.fillAmount = t / _BoostDuration;
			},
		 	(OnBoostDurationComplete));
	}

	void OnBoostDurationComplete()
	{
		_boostControllerRef.KillBoost();
		_boostActive = false;
		_refilling = true;
		_BoostMeterRef.fillAmount = 0;

		// With no boosts left no refill runs, so _refilling stays true and CanBoost keeps
		// returning false.
		if(_numBoostsLeft > 0)
		{
			_addaChallengeHandlerRef.RunUpdateFor(_RefillDuration, 
				(float t) => {
					// The meter fills back up; with _RefillDuration 4 and 1 second left it shows
					// 0.75.
					_BoostMeterRef.fillAmount = 1 - t / _RefillDuration;
				},
				(OnRefillDurationComplete));
		}
	}

	void OnRefillDurationComplete()
	{
		_BoostButtonRef.enabled = true;
		_refilling = false;
		_BoostButtonRef.enabled = true;
		_BoostMeterRef.fillAmount = 1;
	}

	bool CanBoost()
	{
		// Blocks a second boost while one is running or the meter is refilling.
		if(_boostActive || _refilling)
		{
			return false;
		}
		if(_numBoostsLeft <= 0)
		{
			return false;
		}

		return PlayerUtil.ThePlayerController().CanPlayerBeBoosted();
	}
}
