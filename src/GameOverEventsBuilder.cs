using UnityEngine;
using System.Collections.Generic;
using System;
using Game.SimpleEventSystem;

// This Class builds Analytics event for the game end [Game Over] event [We send this event when the singleplayer game ends]
// Use SimpleEventHandler and register for game_over_show event
public class GameOverEventsBuilder : MonoBehaviour {

	#region DICTIONARY_AND_PARAM_FIELDS

	// Holds the parameters for the End Game event
	Dictionary<ANALYTICS_EVENT_PARAMETERS, object> _GameOverEvents;

	// Time stamps
	DateTime _PauseTimer;

	// Total time spent paused during the run
	TimeSpan _TotalPauseTime;

	// Local variables to hold sum of revives
	private int _Revives_Through_Ad;
	private int _Revives_Through_Booster;

    #endregion

    #region SINGLETON_SETUP

    /// <summary>
    /// The static store for the instance of this class
    /// </summary>
    static GameOverEventsBuilder _Instance;

    #endregion

    #region UNITY_MONO_METHODS

    /// <summary>
    /// Only the first instance stays enabled, but every later instance still overwrites _Instance
    /// below, so the static always points at the newest one.
    /// </summary>
    void Awake ()
	{
        if (_Instance != null)
        {
            this.enabled = false;
        }

        _Instance = this;
    }

	void Start () {

		// Register for Singleplayer Game Start Event [This is when we create the object]
		BraleLiaAnalyticsHandler.RegisterForEvent (GameEvents.Amplitude_Singleplayer_Game_Start, (obj) => 
			{
				// Each single-player start replaces the dictionary and counters from the previous
				// run, then re-registers the run handlers. If the payload is not this dictionary
				// type, the cast gives null and the key lookups throw.
				CreateDictionaryAndStartTimer(obj as Dictionary<ANALYTICS_EVENT_PARAMETERS, object>);
			});
	}

	#endregion

	#region LOCAL_METHODS

	void RegisterForGameEvents ()
	{
		// Clears any handlers left from an earlier run first, so they are not registered twice.
		DeRegisterForGameEvents ();

        BraleLiaAnalyticsHandler.RegisterForEvent(Game.SimpleEventSystem.GameEvents.Game_Over_Show, () =>
        {
            // Game_Over_Show can arrive after the quit path has already called GameEnded.
            // GameEnded uses Add, so a second call for the same run throws on the duplicate
            // END_GAME_REASON key.
            switch (GameManager.Instance.GetGameOverReason())
            {
                case GameOverReason.OUT_OF_BOUNDS:
                    GameEnded(ANALYTICS_STRINGS.PLAYER_DIE_FIRE);
                    break;
                case GameOverReason.VALLEY:
                    GameEnded(ANALYTICS_STRINGS.PLAYER_DIE_VALLEY);
                    break;
                case GameOverReason.FINISHED:
                    GameEnded(ANALYTICS_STRINGS.PLAYER_WIN);
                    break;
                default:
                    GameEnded(ANALYTICS_STRINGS.PLAYER_DIE);
                    break;
            }
        });


		// Register for pause events to start timer and update pause count
		BraleLiaAnalyticsHandler.RegisterForEvent (Game.SimpleEventSystem.GameEvents.Singleplayer_Pause, () => 
			{
				// Pause and interrupt share one timestamp. A second pause before a resume moves
				// the start forward, so the earlier paused stretch is not counted.
				_PauseTimer = DateTime.Now;
				IncrementEvent(ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_PAUSES);
			});

		// Register for pause interrupt and increment interrupts
		BraleLiaAnalyticsHandler.RegisterForEvent (Game.SimpleEventSystem.GameEvents.Singleplayer_Pause_interrupt, () => 
			{
				_PauseTimer = DateTime.Now;
				IncrementEvent(ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_INTERRUPTS);
			});
	
		// Register for resume event to update resume count
		BraleLiaAnalyticsHandler.RegisterForEvent (Game.SimpleEventSystem.GameEvents.Singleplayer_Resume, () => 
			{
				// Add the time stamp between this event and last event save for pause to total pause time aggregator
				_TotalPauseTime += DateTime.Now.Subtract(_PauseTimer);
				// Resets to DateTime.MinValue. A resume with no pause before it would then add the
				// whole time since MinValue to the total.
				_PauseTimer = new DateTime();
				// Update resume count
				IncrementEvent(ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_RESUMES);
			});

		// Register for Ad watched event and add the revived value in the revived through array
		BraleLiaAnalyticsHandler.RegisterForEvent (Game.SimpleEventSystem.GameEvents.Revive_Through_Ad, () => 
			{
				_Revives_Through_Ad ++;
				// The suffix is the running count for this run. Two ad revives give entries like
				// REVIVE_AD + "1" and REVIVE_AD + "2".
				AddToReviveThrough(ANALYTICS_EVENT_PARAMETERS.REVIVES_THROUGH, ANALYTICS_STRINGS.REVIVE_AD, _Revives_Through_Ad);
			});

		// Register for on booster use event and add the revived value in the revived through array
		BraleLiaAnalyticsHandler.RegisterForEvent (Game.SimpleEventSystem.GameEvents.Singleplayer_Booster_used, () =>
			{
				_Revives_Through_Booster ++;
				AddToReviveThrough(ANALYTICS_EVENT_PARAMETERS.REVIVES_THROUGH, ANALYTICS_STRINGS.REVIVE_BOOSTER, _Revives_Through_Booster);
			});

		// Register to update revive count when revived
		BraleLiaAnalyticsHandler.RegisterForEvent (Game.SimpleEventSystem.GameEvents.Player_Revived, () =>
			{
				IncrementEvent(ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_REVIVES);
			});

		// Register for players using mounting event and add the mount string to the MOUNT_USED list
		BraleLiaAnalyticsHandler.RegisterForEvent (Game.SimpleEventSystem.GameEvents.Player_on_mount, (mount) => 
			{
				// The list was seeded with the chosen mount. If that was MountType.None, the
				// placeholder is dropped once a real mount is used. Duplicates are skipped, so
				// each mount appears once.
				List<string> mounts = _GameOverEvents[ANALYTICS_EVENT_PARAMETERS.MOUNT_USED] as List<string>;
				if (mounts.Contains(MountType.None.ToString()))
				{
					mounts.Remove (MountType.None.ToString ());
				}
				if(!mounts.Contains(mount as string))
					mounts.Add (mount as string);
				_GameOverEvents[ANALYTICS_EVENT_PARAMETERS.MOUNT_USED] = mounts;
			});

		// Register for the GameEvent for when the player pauses the game and quits
		BraleLiaAnalyticsHandler.RegisterForEvent (Game.SimpleEventSystem.GameEvents.Singleplayer_Quit, () => 
			{
				// The quit path closes the open pause span before sending, because no resume will
				// follow a pause that ends in a quit.
				_TotalPauseTime += DateTime.Now.Subtract(_PauseTimer);
				_PauseTimer = new DateTime();
				GameEnded(ANALYTICS_STRINGS.PLAYER_QUIT);
			});

		// Register for increasing collected letters
		BraleLiaAnalyticsHandler.RegisterForEvent (Game.SimpleEventSystem.GameEvents.LetterCollected, () => 
			{
				IncrementEvent(ANALYTICS_EVENT_PARAMETERS.NUM_LETTERS_COLLECTED_IN_GAME_RUN);
			});

		// Register for Timer stop event
		BraleLiaAnalyticsHandler.RegisterForEvent (Game.SimpleEventSystem.GameEvents.StopTimerForGameRun, () =>
			{
				// GAME_LENGTH_WITH_PAUSE is turned into seconds only here. If this event never
				// fires before game over, the value stays whatever StartTimer stored.
				StopTimerForGameLength();
			});

		BraleLiaAnalyticsHandler.RegisterForEvent (Game.SimpleEventSystem.GameEvents.WatchedVideoForLetter, () =>
			{
				SetEvent(ANALYTICS_EVENT_PARAMETERS.WATCHED_VIDEO_FOR_LETTER);
			});
	}

	void DeRegisterForGameEvents ()
	{
		// Each call passes a new empty lambda and not the handler that was registered. Whether
		// this removes anything depends on how BraleLiaAnalyticsHandler matches handlers.
		BraleLiaAnalyticsHandler.DeRegisterForEvent (Game.SimpleEventSystem.GameEvents.Game_Over_Show, () => {});
		BraleLiaAnalyticsHandler.DeRegisterForEvent (Game.SimpleEventSystem.GameEvents.Singleplayer_Pause, () => {});
		BraleLiaAnalyticsHandler.DeRegisterForEvent (Game.SimpleEventSystem.GameEvents.Singleplayer_Pause_interrupt, () => {});
		BraleLiaAnalyticsHandler.DeRegisterForEvent (Game.SimpleEventSystem.GameEvents.Singleplayer_Resume, () => {});
		BraleLiaAnalyticsHandler.DeRegisterForEvent (Game.SimpleEventSystem.GameEvents.Revive_Through_Ad, () => {});
		BraleLiaAnalyticsHandler.DeRegisterForEvent (Game.SimpleEventSystem.GameEvents.Singleplayer_Booster_used, () => {});
		BraleLiaAnalyticsHandler.DeRegisterForEvent (Game.SimpleEventSystem.GameEvents.Player_Revived, () => {});
		BraleLiaAnalyticsHandler.DeRegisterForEvent (Game.SimpleEventSystem.GameEvents.Player_on_mount, () => {});
		BraleLiaAnalyticsHandler.DeRegisterForEvent (Game.SimpleEventSystem.GameEvents.Singleplayer_Quit, () => {});
		BraleLiaAnalyticsHandler.DeRegisterForEvent (Game.SimpleEventSystem.GameEvents.LetterCollected);
		BraleLiaAnalyticsHandler.DeRegisterForEvent (Game.SimpleEventSystem.GameEvents.StopTimerForGameRun);
		BraleLiaAnalyticsHandler.DeRegisterForEvent (Game.SimpleEventSystem.GameEvents.WatchedVideoForLetter);
	}

	
	/// <summary>
	/// These keys must all be present in startEvents, or the indexer throws KeyNotFoundException.
	/// PLAYER_LEVEL must be a boxed int, or the unboxing cast throws.
	/// </summary>
	void CreateDictionaryAndStartTimer(Dictionary<ANALYTICS_EVENT_PARAMETERS, object> startEvents)
	{
		_Revives_Through_Ad = 0;
		_Revives_Through_Booster = 0;
		_GameOverEvents = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> ();
        // Must come before the other adds so that the game length covers the whole run, including
        // pauses.
        _GameOverEvents.StartTimer (ANALYTICS_EVENT_PARAMETERS.GAME_LENGTH_WITH_PAUSE);
		_GameOverEvents.Add (ANALYTICS_EVENT_PARAMETERS.CHARACTER_CHOSEN, startEvents[ANALYTICS_EVENT_PARAMETERS.CHARACTER_CHOSEN] as string);
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.CHARACTER_TYPE,startEvents[ANALYTICS_EVENT_PARAMETERS.CHARACTER_TYPE] as string);
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.MOUNT_CHOSEN, startEvents[ANALYTICS_EVENT_PARAMETERS.MOUNT_CHOSEN] as string);
		List<string> mounts = new List<string> ();
		mounts.Add (startEvents [ANALYTICS_EVENT_PARAMETERS.MOUNT_CHOSEN] as string);
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.MOUNT_USED, mounts);
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.PLAYER_LEVEL, (int)startEvents[ANALYTICS_EVENT_PARAMETERS.PLAYER_LEVEL]);
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.WORD_COLLECTED,startEvents[ANALYTICS_EVENT_PARAMETERS.WORD_COLLECTED] as string);
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_PAUSES, 0);
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_RESUMES, 0);
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_INTERRUPTS, 0);
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_REVIVES, 0);
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.NUM_LETTERS_COLLECTED_IN_GAME_RUN, 0);
		// A NONE placeholder marks a run with no revives. AddToReviveThrough removes it on the
		// first real revive.
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.REVIVES_THROUGH, new List<string>{ANALYTICS_STRINGS.NONE.ToCustomStr()});
		// Stored as the strings "True" and "False", not as bool. SetEvent writes only the string
		// "True".
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.WATCHED_VIDEO_FOR_LETTER, "False");
		_TotalPauseTime = new TimeSpan ();
		// Handlers are registered only after the dictionary exists, because every handler writes
		// into it.
		RegisterForGameEvents ();
	}

    void StopTimerForGameLength()
    {
        _GameOverEvents.EndTimerAndSaveTimeSpanInSeconds (ANALYTICS_EVENT_PARAMETERS.GAME_LENGTH_WITH_PAUSE);
    }

	// This method will be called when the game is over and we need to add the end game values to the dict
	// [1] Add End game event with nature's reason
	// [2] Add Final score 
	// [3] Laddoos collected
	// [4] Sponsored collectibles in game
	// [5] Run id
	// [6] Percent of word collected
	// [7] Did the player rank up
	// [8] Phrase length of the rank now
	// [9] Attempts in the current level
	// [10] Notify the event with the _GameOverEvents dict filled
	void GameEnded (ANALYTICS_STRINGS reason)
	{
		// Every key from here on uses Add, so GameEnded must run at most once per dictionary, or
		// it throws on duplicates.
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.END_GAME_REASON, reason.ToCustomStr());
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.SCORE, ScoreManager.GetInstance()._scoreToDisplay);
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.LADDOO_COLLECTED, LaddooController.GetLaddoosCollected());
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.SPONSORED_COLLECTIBLE_COLLECTED, SponsoredCollectableController.GetSponsoredCollectedInGame());
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.PERCENT_WORD_COLLECTED, RankAndMissionsHandler.GetPercentOfWordCollected());
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.RUN_ID, GameManager.GetUniqueRunId ());
		// The run id is read before it is reset, so this event carries the id of the run that just
		// ended.
		GameManager.ResetPreferenceForUniqueRunId ();
		GameTerrainHandler.GetReference ().ClearValleyPointsHolderOnGameOver ();
		CameraZoom.GetInstance ().ResetCameraForValley ();
		PlayerUtil.ThePlayerController ().ResetValleyHitAction ();
		int didRankUp = 0;
		// Exactly 100 counts as a rank-up. After a rank-up the current rank has already moved up
		// by one, so the attempts lookup below uses rank - 1 to stay on the level just played.
		if (RankAndMissionsHandler.GetPercentOfWordCollected() == 100)
		{
			didRankUp = 1;
		}
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.DID_RANK_UP, didRankUp);
		_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.PHRASE_LENGTH, RankAndMissionsHandler.GetPhraseLengthForAnalytics());
		if(didRankUp == 0) // 0 - false
		{
			_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.LEVEL_ATTEMPTS, GameManager.GetLevelAttemptsCount(RankAndMissionsHandler.GetCurrentRank()));
		}
		else
		{
			_GameOverEvents.Add(ANALYTICS_EVENT_PARAMETERS.LEVEL_ATTEMPTS, GameManager.GetLevelAttemptsCount(RankAndMissionsHandler.GetCurrentRank() - 1));
		}

        // Handlers are removed after notifying. Any run event that arrives before the next start
        // still finds the old dictionary.
        Game.SimpleEventSystem.SimpleEventManager.NotifyEvent (Game.SimpleEventSystem.GameEvents.Analytics_On_SinglePlayer_GameOver, _GameOverEvents);
		DeRegisterForGameEvents ();
	}
	
	/// <summary>
	/// Keys that are not present are ignored. The stored value must be a boxed int.
	/// </summary>
	void IncrementEvent (ANALYTICS_EVENT_PARAMETERS parameter)
	{
		if (_GameOverEvents.ContainsKey (parameter)) {
			// Get the int value, add one and save it back
			int val = (int)_GameOverEvents[parameter];
			_GameOverEvents[parameter] = val + 1;
		}
	}

	// Method to add revive through string to the array based on the event type
	void AddToReviveThrough(ANALYTICS_EVENT_PARAMETERS parameter, ANALYTICS_STRINGS reviveThrough, int suffix)
	{
		if (_GameOverEvents.ContainsKey (parameter)) {
			// Reads REVIVES_THROUGH directly and ignores the parameter, which serves only as the
			// presence check.
			List<string> revviedThrough = _GameOverEvents[ANALYTICS_EVENT_PARAMETERS.REVIVES_THROUGH] as List<string>;
			if(revviedThrough.Contains (ANALYTICS_STRINGS.NONE.ToCustomStr()))
			{
				revviedThrough.Remove (ANALYTICS_STRINGS.NONE.ToCustomStr());
			}
			revviedThrough.Add(reviveThrough.ToCustomStr() + suffix);
		}
	}

	// Method to set any boolean event string to True
	void SetEvent (ANALYTICS_EVENT_PARAMETERS parameter)
	{
		if (_GameOverEvents.ContainsKey (parameter)) {
			_GameOverEvents [parameter] = "True";
		}
	}
	
	#endregion
}
