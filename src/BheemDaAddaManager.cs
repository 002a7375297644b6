/*
 * Every request rebuilds the bot adda from PlayerPrefs, in nested dictionaries shaped like the
 * server's decoded details. BuildAddaState is the shared path: it loads every key, hands the ref
 * fields to GenerateNextChallenge and UpdateBheemAndChutkiScores, writes the changed ones back and
 * assembles the result. The static entry points reach the component only through Instance, so one
 * must have woken first. GetAddaDetails and PokeParticipant answer after a 2-second delay, while
 * GetGist reads the same state at once without letting the bots score.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

/// <summary>
/// Simulates the adda locally for the game.
/// Challenge and participant state is persisted in PlayerPrefs.
/// A new challenge is generated whenever the current one has ended,
/// and bheem and chutki's scores are randomly advanced once a challenge has run for two minutes.
/// Call GetAddaDetails to receive the adda details.
/// </summary>

[ExecuteInEditMode]
public class BheemDaAddaManager : MonoBehaviour
{

	//-----------------------------------------  PUBLIC FIELDS --------------------------------------------------------
	public static BheemDaAddaManager Instance;

	/// <summary>
	/// One entry per challenge type, indexed directly by the stored type (1 to 3 once a challenge
	/// exists) for the start terrain, loop sequence and the bots' score ceiling.
	/// </summary>
	public TerrainConfig[] _TerrainConfigForTypes;
	/// <summary>
	/// Length of one challenge in seconds; the default, 86400, is one day. Challenge starts advance
	/// in whole steps of this value, and end_ts is always start plus this.
	/// </summary>
	public int _ResetInSeconds = 86400;

	public string _AddaName = "Bheem Da Adda";
	public string _AddaCode = "BHEEM";
	/// <summary>
	/// Sent unchanged inside current_challenge, together with _TerrainConfigDownloadUrl.
	/// </summary>
	public int _TerrainConfigMinVersion = 300;
	public string _TerrainConfigDownloadUrl = "http://cdn.example/baddalevelconfig_v300.bytes";

	/// <summary>
	/// Shown as the player's given_name and picture; AddPlayer overwrites both from the active
	/// multiplayer profile.
	/// </summary>
	public string _PlayerName = "Ravi";
	public string _PlayerJpgUrl = "http://avatars.example/player.jpg";

	//-----------------------------------------  CONST FIELDS --------------------------------------------------------
	public static string BHEEM_DA_ADDA_ID = "eeaf180b241ce9cc80bce390f6ac4d10";
	/// <summary>
	/// Id of the player's participant entry, of the receiver of Bheem's poke and of the sender of
	/// the player's own poke.
	/// </summary>
	public static string PLAYER_PARTICIPANT_ID = "810a05ff041eacebf437218601e31d8d";

	void Awake ()
	{
		// The static methods all go through Instance, so this must have run before any of them is
		// called.
		Instance = this;
	}

	/// <summary>
	/// Whole seconds since the Unix epoch in UTC, truncated; every stored timestamp uses this
	/// scale.
	/// </summary>
	long Epoch ()
	{
		return (long)((DateTime.UtcNow - new DateTime (1970, 1, 1)).TotalSeconds);
	}

	/// <summary>
	/// Same scale as Epoch for a given UTC time; BuildAddaState passes the current time, so the two
	/// agree.
	/// </summary>
	long EpochForUtcDateTime (DateTime dt)
	{
		return (long)((dt - new DateTime (1970, 1, 1)).TotalSeconds);
	}

	/// <summary>
	/// Values are stored as strings. A string T comes back as-is; any other T is rebuilt through
	/// its public static Parse(string) found by reflection, e.g. long.Parse on "1700". A missing
	/// key is written with initVal before it is returned, so a default is fixed on first use, which
	/// is how kBAM_create_ts keeps the time of the first load.
	/// </summary>
	T LoadPersisted<T> (string key, T initVal)
	{
		if (PlayerPrefs.HasKey (key)) {
			string val = PlayerPrefs.GetString (key);
			if (typeof(string) == typeof(T)) {
				return (T)(object)val;
			} else {
				MethodInfo theMethod = typeof(T).GetMethod ("Parse", new Type[]{ typeof(string) });
				return (T)theMethod.Invoke (null, new object[]{ val });
			}
		} else {
			SetPersisted (key, initVal);
			return initVal;
		}
	}

	/// <summary>
	/// Saves after every write, so each call costs a full PlayerPrefs.Save; BuildAddaState makes
	/// many per request.
	/// </summary>
	void SetPersisted<T> (string key, T val)
	{
		PlayerPrefs.SetString (key, val.ToString ());
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Draws 0 to 15; up to 9 becomes its digit, while 10 to 15 become 'W' + x, which is 'a' to 'f'
	/// (12 gives 'c'), so the result is one lowercase hex digit.
	/// </summary>
	string RandomHexChar ()
	{
		int x = UnityEngine.Random.Range (0, 16);
		if (x < 10) {
			return x.ToString ();
		} else {
			return ((char)('W' + x)).ToString ();
		}
	}

	/// <summary>
	/// Appends sz random hex digits; sz of 0 or less gives an empty string. Challenge iids use 32.
	/// </summary>
	string RandomHexStr (int sz)
	{
		string result = string.Empty;
		while (sz-- > 0) {
			result += RandomHexChar ();
		}
		return result;
	}

	void Update ()
	{
		// With ExecuteInEditMode, this keeps Instance pointing at this component while the editor
		// is not playing.
		if (!Application.isPlaying) {
			Instance = this;
		}
	}

	/// <summary>
	/// Called only once the stored challenge has ended. When one already existed, it is first
	/// snapshotted into lastChallengeGist, each bot marked as having submitted only if its last
	/// played iid equals the ending iid. Then the next challenge starts: sequence bumped, fresh
	/// iid, start moved forward, type cycled, both bot scores zeroed. Played iids and scored-at
	/// times stay as they were, so a bot counts as not having played until it scores under the new
	/// iid.
	/// </summary>
	void GenerateNextChallenge (ref long challengeSequenceNumber, 
	                            ref string challengeIID, 
	                            ref long challengeStartTimestamp, 
	                            ref long challengeType, 
	                            ref string bheemChallengePlayed, 
	                            ref long bheemScore, 
	                            ref long bheemScoredAt, 
	                            ref string chutkiChallengePlayed, 
	                            ref long chutkiScore, 
	                            ref long chutkiScoredAt,
	                            ref Dictionary<string, object> lastChallengeGist)
	{

		// On the very first call the sequence is 0, so no gist is made and lastChallengeGist stays
		// as passed in.
		if (challengeSequenceNumber > 0) {

			List<object> participants = new List<object> () {
				new Dictionary<String, object> () {
					{"id", "c748e0ed6467bcbf45c4c930aa048058"},
					{"given_name", "Bheem"},
					{"jpg_url", "http://avatars.example/bheem.jpg"},
					{"did_submit_score", (bheemChallengePlayed == challengeIID ? true : false)},
					{"score", bheemScore},
					{"scored_at_ts", bheemScoredAt}
				},

				new Dictionary<String, object> () {
					{"id", "49813219f21bc62954bb3f7bcba1b0de"},
					{"given_name", "Chutki"},
					{"jpg_url", "http://avatars.example/chutki.jpg"},
					{"did_submit_score", (chutkiChallengePlayed == challengeIID ? true : false)},
					{"score", chutkiScore},
					{"scored_at_ts", chutkiScoredAt}
				}
			};

			// Replaces any earlier gist, so only the most recently ended challenge is kept.
			lastChallengeGist = new Dictionary<string, object> () {
				{"shared_name", "last_challenge_gist"},
				{
					"ext",
					new Dictionary<string, object> {
						{"type", challengeType},
						{"challenge_iid", challengeIID},
						{"start_ts", challengeStartTimestamp},
						{"end_ts", challengeStartTimestamp + _ResetInSeconds},
						{"sequence_number", challengeSequenceNumber},
						{"participants_list", participants}
					}
				}
			};

		}

		challengeSequenceNumber += 1;
		challengeIID = RandomHexStr (32);

		long now = Epoch ();
		// Advances in whole periods until the challenge ends after now, so starts stay on
		// multiples of _ResetInSeconds from the first start. E.g. start 0, period 86400, now
		// 200000: start goes to 86400, then 172800, and 172800 + 86400 = 259200 > 200000 stops it.
		while (challengeStartTimestamp + _ResetInSeconds <= now) {
			challengeStartTimestamp += _ResetInSeconds;
		}

		// Cycles through 1 to 3: from 0 it gives 2, then 1, then 3, then 2 again, as ((3 + 1) % 3)
		// + 1 = 2.
		challengeType = ((challengeType + 1) % 3) + 1;
		bheemScore = 0;
		chutkiScore = 0;

	}

	/// <summary>
	/// Rolls each bot separately; a bot that scores takes the current iid as last played, the
	/// current time and a score no lower than before. Results leave only through the refs, which
	/// BuildAddaState persists.
	/// </summary>
	void UpdateBheemAndChutkiScores (ref string challengeIID, 
	                                 ref long challengeStartTimestamp,
	                                 ref long challengeType,
	                                 ref string bheemChallengePlayed, 
	                                 ref long bheemScore, 
	                                 ref long bheemScoredAt, 
	                                 ref string chutkiChallengePlayed, 
	                                 ref long chutkiScore, 
	                                 ref long chutkiScoredAt)
	{
		// Rivals only score after a challenge has run for 120 seconds, and not before the player's
		// tutorial poke, whose target is the third in the ranking.
		if (Epoch () - challengeStartTimestamp < 120 || AddaTutorialStateManager.PokeTutorialState < PokeTutorialStates.PlayerSentPoke) {
			return;
		} 

		// Range(0, 101) draws 0 to 100, so below 20 is 20 of 101 outcomes, just under one in five
		// per bot per call.
		if (UnityEngine.Random.Range (0, 101) < 20) {
			bheemChallengePlayed = challengeIID;
			bheemScoredAt = Epoch ();
			// The new score is drawn from [current score, _MaxPossibleScore - 3), so it never
			// falls and stays below that bound.
			bheemScore = UnityEngine.Random.Range ((int)bheemScore, _TerrainConfigForTypes [challengeType]._MaxPossibleScore - 3);
		}

		if (UnityEngine.Random.Range (0, 101) < 20) {
			chutkiChallengePlayed = challengeIID;
			chutkiScoredAt = Epoch ();
			chutkiScore = UnityEngine.Random.Range ((int)chutkiScore, _TerrainConfigForTypes [challengeType]._MaxPossibleScore - 3);
		}

	}

	/// <summary>
	/// The player's own participant id in the bot adda (the server's player id is not used there).
	/// </summary>
	public static string BheemAddaPlayerId {
		get { return PLAYER_PARTICIPANT_ID; }
	}

	/// <summary>
	/// Puts the active multiplayer profile (name and picture) into the bot adda as its player; until
	/// there is a profile the player keeps the default name.
	/// </summary>
	public static void AddPlayer ()
	{
		string name = MultiplayerModeHandler.GetActivePlayerName ();
		if (Instance != null && !string.IsNullOrEmpty (name)) {
			Instance._PlayerName = name;
			// A null picture URL from the profile keeps the current one.
			Instance._PlayerJpgUrl = MultiplayerModeHandler.GetActivePlayerUrl () ?? Instance._PlayerJpgUrl;
		}
	}

	/// <summary>
	/// The bot adda's details, after the same 2-second round trip the server would take; the callback
	/// gets (error, details) as AddaAPIManager's do.
	/// </summary>
	public static void GetAddaDetails (Action<string, AddaAPIModel.Details> cb)
	{
		Instance.GetAddaDetailsAfterDelay (cb);
	}

	/// <summary>
	/// The player's poke on a bot, after the same round trip; kept as that bot's received poke.
	/// </summary>
	public static void PokeParticipant (string participantId, PokeType type, Action<string> cb)
	{
		// Only one player poke is stored; a new poke overwrites the target, type and time of the
		// previous one. The type is saved as a long so BuildAddaState can read it back with
		// LoadPersisted<long>.
		Instance.RunLater (2.0f, () => {
			Instance.SetPersisted ("kBAM_player_poked_id", participantId);
			Instance.SetPersisted ("kBAM_player_poke_type", (long)type);
			Instance.SetPersisted ("kBAM_player_poked_at", Instance.Epoch ());
			cb (null);
		});
	}

	/// <summary>
	/// The bot adda as the listing shows it, read at once from the stored state (an ended challenge
	/// is replaced by the next one, rivals do not score here).
	/// </summary>
	public static AddaAPIModel.Gist GetGist ()
	{
		// Passing false keeps the bots' scores as stored, though a challenge rollover is still
		// saved.
		Dictionary<string, object> details = Instance.BuildAddaState (false);
		Dictionary<string, object> challenge = null;
		// Stays empty until a challenge has ended and a gist exists.
		string lastChallengeIID = string.Empty;
		List<object> participants = new List<object> ();
		// Sorts shared objects by name; poke-receiver entries match none of the three names and
		// are dropped. BuildAddaState always adds current_challenge, so challenge is set before it
		// is read.
		foreach (object o in (List<object>)details ["shared_objs"]) {
			Dictionary<string, object> shared = (Dictionary<string, object>)o;
			string sharedName = (string)shared ["shared_name"];
			Dictionary<string, object> ext = (Dictionary<string, object>)shared ["ext"];
			if (sharedName == "current_challenge") {
				challenge = ext;
			} else if (sharedName == "last_challenge_gist") {
				lastChallengeIID = (string)ext ["challenge_iid"];
			} else if (sharedName.StartsWith ("participant-")) {
				participants.Add (ext);
			}
		}
		Dictionary<string, object> gist = new Dictionary<string, object> () {
			{"adda_id", details ["adda_id"]},
			{"adda_code", details ["adda_code"]},
			{"adda_name", details ["adda_name"]},
			{"current_challenge_type", challenge ["type"]},
			{"current_challenge_is_active", challenge ["is_active"]},
			{"last_challenge_iid", lastChallengeIID},
			{"current_challenge_iid", challenge ["challenge_iid"]},
			{"current_challenge_start_ts", challenge ["start_ts"]},
			{"current_challenge_end_ts", challenge ["end_ts"]},
			{"current_challenge_sequence_number", challenge ["sequence_number"]},
			{"participants_list", participants}
		};
		return new AddaAPIModel.Gist (gist, DateTime.UtcNow);
	}

	void GetAddaDetailsAfterDelay (Action<string, AddaAPIModel.Details> cb)
	{
		this.RunLater (2.0f, () => {
			// State is built and the bots' scores saved before the outcome is drawn, so a
			// simulated timeout still advances the adda.
			Dictionary<string, object> decoded = BuildAddaState (true);

			// Range(0, 2) returns 0 or 1, so half the calls report "timeout" with null details
			// instead of the encoded JSON.
			if (UnityEngine.Random.Range (0, 2) == 1) {
				cb ("timeout", null);
			} else {
				cb (null, new AddaAPIModel.Details (BestHTTP.JSON.Json.Encode (decoded), DateTime.UtcNow));
			}
		});
	}

	/// <summary>
	/// Loads the stored adda, replaces an ended challenge with the next one and, when
	/// rivalsMayScore, gives Bheem and Chutki their chance to score; saves what changed and returns
	/// the adda in the server's details shape.
	/// </summary>
	Dictionary<string, object> BuildAddaState (bool rivalsMayScore)
	{
		// Each load also writes its default when the key is absent, so the first call seeds every
		// key.
		long createTimestamp = LoadPersisted<long> ("kBAM_create_ts", Epoch ());
		long challengeSequenceNumber = LoadPersisted<long> ("kBAM_challenge_seq_num", 0);
		string challengeIID = LoadPersisted<string> ("kBAM_challenge_iid", string.Empty);
		long challengeStartTimestamp = LoadPersisted<long> ("kBAM_challenge_start_ts", 0);
		long challengeType = LoadPersisted<long> ("kBAM_challenge_type", 0);
		string bheemChallengePlayed = LoadPersisted<string> ("kBAM_bheem_challenge_iid", "00000000000000000000000000000000");
		long bheemScore = LoadPersisted<long> ("kBAM_bheem_score", 0);
		long bheemScoredAt = LoadPersisted<long> ("kBAM_bheem_scored_at", 0);
		string chutkiChallengePlayed = LoadPersisted<string> ("kBAM_chutki_challenge_iid", "00000000000000000000000000000000");
		long chutkiScore = LoadPersisted<long> ("kBAM_chutki_score", 0);
		long chutkiScoredAt = LoadPersisted<long> ("kBAM_chutki_scored_at", 0);
		string playerChallengePlayed = LoadPersisted<string> ("kBAM_player_challenge_iid", "00000000000000000000000000000000");
		long playerScore = LoadPersisted<long> ("kBAM_player_score", 0);
		long playerScoredAt = LoadPersisted<long> ("kBAM_player_scored_at", 0);

		Dictionary<string, object> lastChallengeGist = null;
		// The previous gist is kept as JSON; a stored value that does not decode to an object
		// gives null and is then left out.
		if (PlayerPrefs.HasKey ("kBAM_last_challenge_gist")) {
			lastChallengeGist = BestHTTP.JSON.Json.Decode (PlayerPrefs.GetString ("kBAM_last_challenge_gist")) as Dictionary<string, object>;
		}
			
		// Strictly greater, so a challenge still counts at the exact second its end is reached. On
		// a first run the start is 0, so a challenge is generated at once.
		if (EpochForUtcDateTime (DateTime.UtcNow) > challengeStartTimestamp + _ResetInSeconds) {
			GenerateNextChallenge (ref challengeSequenceNumber,
				ref challengeIID, ref challengeStartTimestamp, ref challengeType,
				ref bheemChallengePlayed, ref bheemScore, ref bheemScoredAt,
				ref chutkiChallengePlayed, ref chutkiScore, ref chutkiScoredAt,
				ref lastChallengeGist);

			// Only the challenge fields and gist are saved here; the bots' fields are saved below
			// on every call, which also stores their zeroed scores.
			SetPersisted ("kBAM_challenge_seq_num", challengeSequenceNumber);
			SetPersisted ("kBAM_challenge_iid", challengeIID);
			SetPersisted ("kBAM_challenge_start_ts", challengeStartTimestamp);
			SetPersisted ("kBAM_challenge_type", challengeType);
			SetPersisted ("kBAM_last_challenge_gist", BestHTTP.JSON.Json.Encode (lastChallengeGist));
		}


		// This runs on every details request, so each one is a fresh chance for the rivals to score.
		if (rivalsMayScore) {
			UpdateBheemAndChutkiScores (ref challengeIID, ref challengeStartTimestamp, ref challengeType,
				ref bheemChallengePlayed, ref bheemScore, ref bheemScoredAt,
				ref chutkiChallengePlayed, ref chutkiScore, ref chutkiScoredAt);
		}
		SetPersisted ("kBAM_bheem_challenge_iid", bheemChallengePlayed);
		SetPersisted ("kBAM_bheem_score", bheemScore);
		SetPersisted ("kBAM_bheem_scored_at", bheemScoredAt);
		SetPersisted ("kBAM_chutki_challenge_iid", chutkiChallengePlayed);
		SetPersisted ("kBAM_chutki_score", chutkiScore);
		SetPersisted ("kBAM_chutki_scored_at", chutkiScoredAt);

		long endTimestampForChallenge = challengeStartTimestamp + _ResetInSeconds;

		// Adda fields plus a shared_objs list of the current challenge and three participant
		// entries; poke receivers and the last gist are appended below.
		Dictionary<string, object> decoded = new Dictionary<string, object> () {
			{"adda_id", BHEEM_DA_ADDA_ID},
			{"adda_name", _AddaName},
			{"adda_code", _AddaCode},
			{"created_at_ts", createTimestamp},
			{"shared_objs", new List<object> {
					new Dictionary<string, object> () {
						{"shared_name", "current_challenge"},
						{
							"ext",
							new Dictionary<string, object> () {
								{"is_active", true},
								{"challenge_iid", challengeIID},
								{"type", challengeType},
								{"start_ts", challengeStartTimestamp},
								{"end_ts", endTimestampForChallenge},
								{"terrain_config_min_version", _TerrainConfigMinVersion},
								{"terrain_config_download_url", _TerrainConfigDownloadUrl},
								{"sequence_number", challengeSequenceNumber},
								{"start_terrain_id", _TerrainConfigForTypes [(int)challengeType]._StartTerrainID},
								{"loopable_terrain_seq", new List<string> (_TerrainConfigForTypes [(int)challengeType]._LoopableTerrainSequence)}
							}
						}
					},
					// The player is listed first: among equal scores the player ranks above the bots.
					new Dictionary<string, object> () {
						{"shared_name", "participant-" + PLAYER_PARTICIPANT_ID},
						{"ext_version", "1"},
						{
							"ext",
							new Dictionary<string, object> () {
								{"id", PLAYER_PARTICIPANT_ID},
								{"given_name", _PlayerName},
								{"jpg_url", _PlayerJpgUrl},
								{"last_challenge_iid_played", playerChallengePlayed},
								{"score", playerScore},
								{"scored_at_ts", playerScoredAt}
							}
						}
					},
					new Dictionary<string, object> () {
						{"shared_name", "participant-c748e0ed6467bcbf45c4c930aa048058"},
						{"ext_version", "1"},
						{
							"ext",
							new Dictionary<string, object> () {
								{"id", "c748e0ed6467bcbf45c4c930aa048058"},
								{"given_name", "Bheem"},
								{"jpg_url", "http://avatars.example/bheem.jpg"},
								{"last_challenge_iid_played", bheemChallengePlayed},
								{"score", bheemScore},
								{"scored_at_ts", bheemScoredAt}
							}
						}
					},
					new Dictionary<string, object> () {
						{"shared_name", "participant-49813219f21bc62954bb3f7bcba1b0de"},
						{"ext_version", "1"},
						{
							"ext",
							new Dictionary<string, object> () {
								{"id", "49813219f21bc62954bb3f7bcba1b0de"},
								{"given_name", "Chutki"},
								{"jpg_url", "http://avatars.example/chutki.jpg"},
								{"last_challenge_iid_played", chutkiChallengePlayed},
								{"score", chutkiScore},
								{"scored_at_ts", chutkiScoredAt}
							}
						}
					}
				}
			}
		};

		// Bheem pokes the player, anew until the poke tutorial has shown it; the player's own poke
		// on a bot is kept on that bot.
		long bheemPokedAt = LoadPersisted<long> ("kBAM_bheem_poked_at", Epoch ());
		if (AddaTutorialStateManager.PokeTutorialState < PokeTutorialStates.PlayerGivenPoke) {
			bheemPokedAt = Epoch ();
			SetPersisted ("kBAM_bheem_poked_at", bheemPokedAt);
		}
		// Empty until the player pokes, which matches no id, so neither bot then receives a poke.
		string playerPokedId = LoadPersisted<string> ("kBAM_player_poked_id", string.Empty);
		// Each of the three participants gets a poke-receiver entry, possibly with an empty pokes
		// list. The player always receives Bheem's FogOfWar poke; a bot receives one only if it is
		// the player's stored target.
		foreach (string id in new[] { "c748e0ed6467bcbf45c4c930aa048058", "49813219f21bc62954bb3f7bcba1b0de", PLAYER_PARTICIPANT_ID }) {
			List<object> pokes = new List<object> ();
			if (id == PLAYER_PARTICIPANT_ID) {
				pokes.Add (new Dictionary<string, object> () { {"from_participant_id", "c748e0ed6467bcbf45c4c930aa048058"}, {"to_participant_id", id}, {"type", (long)PokeType.FogOfWar}, {"given_at_ts", bheemPokedAt} });
			} else if (id == playerPokedId) {
				pokes.Add (new Dictionary<string, object> () { {"from_participant_id", PLAYER_PARTICIPANT_ID}, {"to_participant_id", id}, {"type", LoadPersisted<long> ("kBAM_player_poke_type", 0)}, {"given_at_ts", LoadPersisted<long> ("kBAM_player_poked_at", 0)} });
			}
			(decoded ["shared_objs"] as List<object>).Add (new Dictionary<string, object> () { {"shared_name", "poke-receiver-" + id}, {"ext_version", "1"}, {"ext", new Dictionary<string, object> () { {"id", id}, {"pokes", pokes} }} });
		}

		// Appended last, and only once the first rollover has produced a gist.
		if (lastChallengeGist != null) {
			(decoded ["shared_objs"] as List<object>).Add (lastChallengeGist);
		}
		return decoded;
	}

	/// <summary>
	/// Inspector-editable settings for one challenge type: the start terrain and a copy of the loop
	/// sequence go into current_challenge, and _MaxPossibleScore minus 3 bounds the bots' new
	/// scores.
	/// </summary>
	[System.Serializable]
	public struct TerrainConfig
	{
		public string _StartTerrainID;
		public string[] _LoopableTerrainSequence;
		public int _MaxPossibleScore;
	}

}
