/*
 * Gathers analytics for one multiplayer challenge in stages driven by game events. An init event
 * supplies starting parameters, and the start event merges more into them and publishes a start
 * report. A fresh end dictionary then copies selected start fields and accumulates counters,
 * mounts and pokes. An ended or ended-abruptly event finally adds score, best score and reason and
 * publishes it. Both dictionaries are fields shared by every handler, so each stage relies on the
 * one before having filled them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class AddaChallengeEventsBuilder : MonoBehaviour 
{
	private Dictionary<ANALYTICS_EVENT_PARAMETERS, object> _GameStartParameters;
	private Dictionary<ANALYTICS_EVENT_PARAMETERS, object> _GameEndParameters;
	
	private static AddaChallengeEventsBuilder _Instance;

	void Awake () 
	{
		if(_Instance != null)
		{
			enabled = false;
		}

		_Instance = this;
	}

	void Start ()
	{
		BraleLiaAnalyticsHandler.RegisterForEvent(GameEvents.Challenge_init_for_analytics, data => {
			_GameStartParameters = (data as Dictionary<ANALYTICS_EVENT_PARAMETERS, object>);
			OnChallengeInited();
		});
	}

	private void RegisterForEventsOnChallengeInit()
	{
		BraleLiaAnalyticsHandler.RegisterForEvent(GameEvents.Challenge_Started, data => {
			// ToDictionary throws ArgumentException when a key appears in both the init data and
			// this event's data, so the two payloads must use disjoint keys.
			_GameStartParameters = _GameStartParameters.Concat(data as Dictionary<ANALYTICS_EVENT_PARAMETERS, object>).ToDictionary(e => e.Key, e => e.Value);
			OnGameStarted();
		});
	}

	private void DeRegisterForChallengeInitEvents()
	{
		BraleLiaAnalyticsHandler.DeRegisterForEvent(GameEvents.Challenge_Started, () => {});
	}

	private void RegisterForChallengeOverEvents()
	{
		BraleLiaAnalyticsHandler.RegisterForEvent(GameEvents.Challenge_Ended, () => {
			OnChallengeEnded(true);
		});

		BraleLiaAnalyticsHandler.RegisterForEvent(GameEvents.Poke_suffered, (poke) => {
			AddPoke(ANALYTICS_EVENT_PARAMETERS.POKES, (ANALYTICS_STRINGS)poke);
			IncrementEvent(_GameEndParameters, ANALYTICS_EVENT_PARAMETERS.POKES_SUFFERED);
		});

		BraleLiaAnalyticsHandler.RegisterForEvent(GameEvents.Nitro_used, () => {
			IncrementEvent(_GameEndParameters, ANALYTICS_EVENT_PARAMETERS.NITROS_USED);
		});

		BraleLiaAnalyticsHandler.RegisterForEvent(GameEvents.Multiplayer_player_die, () => {
			IncrementEvent(_GameEndParameters, ANALYTICS_EVENT_PARAMETERS.MULTIPLAYER_PLAYER_DEATH);
		});

		BraleLiaAnalyticsHandler.RegisterForEvent(GameEvents.Player_on_mount, (mount) => {
			// The first mount removes the "None" placeholder. A mount already listed is not added
			// again, so riding the same mount twice leaves one entry.
			List<string> mountList = _GameEndParameters[ANALYTICS_EVENT_PARAMETERS.MOUNT_USED] as List<string>;

			if(mountList.Contains(MountType.None.ToString()))
			{
				mountList.Remove(MountType.None.ToString());
			}
			if(!mountList.Contains(mount as string))
			{
				mountList.Add(mount as string);
			}
			_GameEndParameters[ANALYTICS_EVENT_PARAMETERS.MOUNT_USED] = mountList;
		});

		BraleLiaAnalyticsHandler.RegisterForEvent(GameEvents.Challenge_Ended_abruptly, () => {
			OnChallengeEnded(false);
		});
	}

	private void DeRegisterForChallengeOverEvents()
	{
		BraleLiaAnalyticsHandler.DeRegisterForEvent(GameEvents.Challenge_Ended, () => {});
		BraleLiaAnalyticsHandler.DeRegisterForEvent(GameEvents.Poke_suffered, () => {});
		BraleLiaAnalyticsHandler.DeRegisterForEvent(GameEvents.Nitro_used, () => {});
		BraleLiaAnalyticsHandler.DeRegisterForEvent(GameEvents.Multiplayer_player_die, () => {});
		BraleLiaAnalyticsHandler.DeRegisterForEvent(GameEvents.Challenge_Ended_abruptly, () => {});
	}

	private void OnChallengeInited()
	{
		DeRegisterForChallengeInitEvents();
		RegisterForEventsOnChallengeInit();
	}

	private void OnGameStarted()
	{
		// Minutes since app launch are computed here, at the moment the game starts, just before
		// the start report goes out.
		_GameStartParameters.SetTimeSinceDateTimeInMinutes(ANALYTICS_EVENT_PARAMETERS.MULTIPLAYER_START_TIME_SINCE_APP_LAUNCH, BraleLiaAnalyticsHandler.GetAppLaunchTime());
		SimpleEventManager.NotifyEvent(GameEvents.Multiplayer_challenge_started_for_analytics, _GameStartParameters);
		DeRegisterForChallengeInitEvents();

		CreateDictionaryForChallengeEndAndRegisterForEvents();
	}

	private void CreateDictionaryForChallengeEndAndRegisterForEvents()
	{
		DeRegisterForChallengeOverEvents();
		RegisterForChallengeOverEvents();

		// A new dictionary each game resets the counters to 0 and seeds the mount and poke lists
		// with a placeholder that the first real entry replaces. Copied values are unboxed by
		// exact type: CHALLENGE_REMAINING_TIME must be a boxed float and MULTIPLAYER_GAME_LENGTH
		// and MP_RANK boxed ints, or the cast throws.
		_GameEndParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();

		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.ADDA_CODE, _GameStartParameters[ANALYTICS_EVENT_PARAMETERS.ADDA_CODE] as string);
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.ADDA_NAME, _GameStartParameters[ANALYTICS_EVENT_PARAMETERS.ADDA_NAME] as string);
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.ADDA_USER_NAME, _GameStartParameters[ANALYTICS_EVENT_PARAMETERS.ADDA_USER_NAME] as string);
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.CHALLENGE_TYPE, _GameStartParameters[ANALYTICS_EVENT_PARAMETERS.CHALLENGE_TYPE] as string);
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.CHARACTER_CHOSEN, _GameStartParameters[ANALYTICS_EVENT_PARAMETERS.CHARACTER_CHOSEN] as string);
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.CHARACTER_TYPE, _GameStartParameters[ANALYTICS_EVENT_PARAMETERS.CHARACTER_TYPE] as string);
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.NITROS_USED, 0);
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.POKES_SUFFERED, 0);
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.MULTIPLAYER_PLAYER_DEATH, 0);
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.MOUNT_USED, new List<string>{MountType.None.ToString()});
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.CHALLENGE_REMAINING_TIME, (float) _GameStartParameters[ANALYTICS_EVENT_PARAMETERS.CHALLENGE_REMAINING_TIME]);
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.ADDA_TYPE, _GameStartParameters[ANALYTICS_EVENT_PARAMETERS.ADDA_TYPE] as string);
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.ADDA_CREATOR_OR_JOINER, _GameStartParameters[ANALYTICS_EVENT_PARAMETERS.ADDA_CREATOR_OR_JOINER] as string);
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.MULTIPLAYER_GAME_LENGTH, (int)_GameStartParameters[ANALYTICS_EVENT_PARAMETERS.MULTIPLAYER_GAME_LENGTH]);
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.POKES, new List<string>{AnalyticsConstantsExtensions.ToCustomStr(ANALYTICS_STRINGS.NONE)});
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.TERRAINS_SEQ, _GameStartParameters[ANALYTICS_EVENT_PARAMETERS.TERRAINS_SEQ] as List<string>);
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.MP_PLAY_THROUGH, _GameStartParameters[ANALYTICS_EVENT_PARAMETERS.MP_PLAY_THROUGH] as string);
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.MP_RANK, (int)_GameStartParameters[ANALYTICS_EVENT_PARAMETERS.MP_RANK]);
	}

	private void OnChallengeEnded(bool didEndProperly)
	{
		// Add throws for an existing key, so this must run at most once for each end dictionary.
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.SPONSORED_COLLECTIBLE_COLLECTED, SponsoredCollectableController.GetSponsoredCollectedInGame());
		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.SCORE, AddaChallengeModeHandler.GetInstance().GetActiveChallengeEvaluator().GetFinalScore() );

		_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.BEST_SCORE, AddaChallengeModeHandler.GetInstance().GetChallengeCurrentPlayerHighestScore() );

		if(didEndProperly)
		{
			_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.CHALLENGE_END_REASON, AnalyticsConstantsExtensions.ToCustomStr(ANALYTICS_STRINGS.CHALLENGE_END_PROPERLY));
		}
		else
		{
			_GameEndParameters.Add(ANALYTICS_EVENT_PARAMETERS.CHALLENGE_END_REASON, AnalyticsConstantsExtensions.ToCustomStr(ANALYTICS_STRINGS.CHALLENGE_END_ABRUPTLY));
		}
		
		SimpleEventManager.NotifyEvent(GameEvents.Multiplayer_challenge_end_analytics, _GameEndParameters);

		DeRegisterForChallengeOverEvents();
	}

	private void IncrementEvent(Dictionary<ANALYTICS_EVENT_PARAMETERS, object> dict, ANALYTICS_EVENT_PARAMETERS parameter)
	{
		// The count must be a boxed int, as seeded at game start; a count of 2 is stored back as
		// 3.
		int old = (int)dict[parameter];
		dict[parameter] = ++old;
	}

	private void AddPoke(ANALYTICS_EVENT_PARAMETERS parameters, ANALYTICS_STRINGS poke)
	{
		// Unlike mounts, repeated pokes are all appended, so two identical pokes give two entries,
		// and the "none" placeholder is dropped on the first one. Without a POKES entry nothing is
		// recorded.
		if(_GameEndParameters.ContainsKey(parameters))
		{
			List<string> pokeList = _GameEndParameters[parameters] as List<string>;

			if(pokeList.Contains(AnalyticsConstantsExtensions.ToCustomStr(ANALYTICS_STRINGS.NONE)))
			{
				pokeList.Remove(AnalyticsConstantsExtensions.ToCustomStr(ANALYTICS_STRINGS.NONE));
			}

			pokeList.Add(AnalyticsConstantsExtensions.ToCustomStr(poke));
		}
	}
}
