/*
 * Keeps the current run's score and the saved high score. Update turns the distance from
 * GameTerrainHandler into units of distance/10 and adds a step every _forEvery units, while boost
 * events from the player's BoostController add a per-type bonus and show a random prompt. The high
 * score lives in static fields, is read from ZPlayerPrefs on the first GetHighScore and is saved
 * by CheckForHighScore. Static access goes through _Instance, set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{
	private LaddooController _LaddooThaliCollection;
	
	//cachedHighScore
	static int _CachedScore = 0;
	
	/// <summary>
	/// Holds the high score as it was before the latest SetScoreToPref, so a new record can be
	/// shown beside the one it beat.
	/// </summary>
	static int _OldCachedHighScore = 0;
	
	static bool _Initialized = false;


	private GameTerrainHandler _GameTerrainHandler;
	private GameObject _player;
	
	public Text _score;
	public Text _laddoo;
	
	public BoostScore[] _boostScore;

	public int _forEvery = 100;
	public int _increaseScoreBy = 0;
	public int _scoreMultiplier = 1;

	public int _scoreToDisplay = 0;
	private int _scoreInt = 0;
	private int _boostScoreToAdd;
	private int throttleFrames = 5; // for every throttleFrames * 16 milli seconds,it the text mesh gets values

	private int _initialScore = 0;
	public static string HIGHSCORE_STRING= "HighScore";

	private TextPrompts _TextPrompts;
	private TextPromptController _TextPrompt;

	private static ScoreManager _Instance;
	public static ScoreManager GetInstance()
	{
		return _Instance;
	}
	static void Initialize()
	{
		// Loads once; after that SetScoreToPref keeps _CachedScore current instead of it being
		// re-read.
		if(_Initialized)
		{
			return;
		}

		_Initialized = true;

		// Load score
		_CachedScore = GetScoreFromPref();

	}

	static int GetScoreFromPref()
	{
		// A missing key is written as 0 first, so a first launch reads a high score of 0.
		if(!ZPlayerPrefs.HasKey(HIGHSCORE_STRING))
		{
			SetScoreToPref(0);
		}

		return ZPlayerPrefs.GetInt(HIGHSCORE_STRING);
	}

	static void SetScoreToPref(int amount)
	{
		// The old value must be copied before _CachedScore is overwritten.
		_OldCachedHighScore = _CachedScore;

		_CachedScore = amount;

		ZPlayerPrefs.SetInt(HIGHSCORE_STRING, amount);

		ZPlayerPrefs.Save();
	}
	public static int GetHighScore()
	{
		Initialize();

		return _CachedScore;
	}
	public static void SetHighScore(int score)
	{
		SetScoreToPref(score);
	}
	public static int GetOldHighScore()
	{
		return _OldCachedHighScore;
	}
	void Awake(){
		_GameTerrainHandler = FindObjectOfType<GameTerrainHandler>();
		_player = GameObject.Find("bheem");
	
		_TextPrompt = FindObjectOfType<TextPromptController>();
		_TextPrompts = FindObjectOfType<TextPrompts>();
		_LaddooThaliCollection=FindObjectOfType<LaddooController>();
		// Removing before adding keeps each handler subscribed once. Both handlers fire on the
		// same boost, so every boost both scores and prompts.
		_player.GetComponent<BoostController>()._DidBoostHandlers -= AddBoostScore;
		_player.GetComponent<BoostController>()._DidBoostHandlers += AddBoostScore;
		_player.GetComponent<BoostController>()._DidBoostHandlers -= SetBoostText;
		_player.GetComponent<BoostController>()._DidBoostHandlers += SetBoostText;
		// Each run set up (play again, home, the store's play, a trial) starts its score from 0.
		PlayLoop.OnRepeatPlay(RestartGame);

		_Instance = this;
	}

	public void ResetDisplay(){

		_initialScore = 0;
		_scoreToDisplay = 0;

		
	}
	
	void Start ()
	{
		_initialScore = 0;

		_scoreToDisplay = 0;

		_HighScore = GetHighScore ();
	}

	void Update ()
	{
		_scoreInt = (int)(_GameTerrainHandler.GetDistanceCovered () / 10.0f);
		
		// With _forEvery 100, _increaseScoreBy 5 and _scoreMultiplier 2, a distance of 1000 gives
		// 100 units, so 10 is added and the base moves to 100. The base jumps to the current units
		// rather than by _forEvery, so a reading of 150 moves the next step to 250.
		if(_scoreInt - _initialScore >= _forEvery)
		{
			_scoreToDisplay += _increaseScoreBy * _scoreMultiplier;

			_initialScore = _scoreInt;
		}

		throttleFrames--;

		if(throttleFrames <= 0)
		{
			_laddoo.text = LaddooController.GetLaddoosCollected().ToString ();
			
			_score.text = _scoreToDisplay.ToString();

			throttleFrames = 5;
		}
	}
	public int GetBoostScore(BoostType type)
	{
		// The first entry with a matching type wins; a type with no entry scores 0.
		for(int i = 0; i < _boostScore.Length; i++)
		{
			if (_boostScore[i]._type == type)
			{
				return _boostScore[i]._score;
			}
		}
		return 0;
	}

	private string _TextToPrompt;

	public void AddBoostScore ( BoostType type )
	{
		// Only these four types add score; any other BoostType leaves it unchanged.
		if (type == BoostType.Laddoo)
		{
			_boostScoreToAdd = GetBoostScore(BoostType.Laddoo);
			_scoreToDisplay += _boostScoreToAdd;
			
		}
		else if (type == BoostType.BackFlip)
		{
			_boostScoreToAdd = GetBoostScore(BoostType.BackFlip);
			_scoreToDisplay += _boostScoreToAdd;
			
		}
		else if (type == BoostType.Milestone)
		{
			_boostScoreToAdd = GetBoostScore(BoostType.Milestone);
			_scoreToDisplay += _boostScoreToAdd;
			
		}
		else if (type == BoostType.Laddoo_Thali)
		{
			
			_boostScoreToAdd = GetBoostScore(BoostType.Laddoo_Thali);
			_scoreToDisplay += _boostScoreToAdd;
			
			
		}

	}

	public void SetBoostText( BoostType _boostType)
	{
		if (_boostType == BoostType.Laddoo)
		{
			_TextToPrompt = _TextPrompts.GetRandomText(TextMessageType.Laddoo);
			_TextPrompt.SetTextPrompt( _TextToPrompt, _boostType, 0);

		}
		else if (_boostType == BoostType.BackFlip)
		{
			_TextToPrompt = _TextPrompts.GetRandomText(TextMessageType.Backflip);
			_TextPrompt.SetTextPrompt(_TextToPrompt, _boostType, 0);
		}
		else if (_boostType == BoostType.Milestone)
		{
			_TextToPrompt = _TextPrompts.GetRandomText(TextMessageType.Milestone);
			_TextPrompt.SetTextPrompt(_TextToPrompt, _boostType, 0);
		}
		else if (_boostType == BoostType.Laddoo_Thali)
		{
			
			_TextToPrompt = _TextPrompts.GetRandomText(TextMessageType.Laddoo_Thali);
			// Only the thali prompt passes a third value, taken from LaddooController; the others
			// pass 0.
			_TextPrompt.SetTextPrompt( _TextToPrompt, _boostType, _LaddooThaliCollection._LaddooForThali);
			
		}
		
	}
	
	public void RestartGame(){
		
		// Reuses Start to zero the score and re-cache the high score for the new run.
		Start ();
	}
	
	private int _HighScore = 0;

	public static bool CheckForHighScore()
	{
		// Only a strictly higher score counts, so a tie returns false and saves nothing.
		if(_Instance._scoreToDisplay > _Instance._HighScore)
		{
			_Instance._HighScore = _Instance._scoreToDisplay;

			SetHighScore(_Instance._HighScore);

			return true;
		}

		return false;
	}

	public int GetScore()
	{

		return _scoreToDisplay;
		
	}
}
