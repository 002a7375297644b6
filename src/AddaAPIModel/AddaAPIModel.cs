/*
 * Wraps decoded server JSON dictionaries as read-only models whose properties convert their key on
 * every read. Details walks the "shared_objs" list once in its constructor and sorts each entry by
 * its shared name into the current challenge, a Participant, the last-challenge Gist or a
 * PokeReceiver. Participants and poke receivers keep a reference back to their Details. That
 * reference gives them the current challenge and the server and client sync times, which
 * AddaAPIUtils uses to estimate the server clock for score stamps and remaining time.
 */
using System;
using System.Collections.Generic;
using BestHTTP.JSON;

namespace AddaAPIModel
{
	public class Participant
	{
		private string _extVersion;
		private Dictionary<string, object> _participantObj;
		private Details _myDetails;

		private const string kJsonKeyId = "id";
		private const string kJsonKeyGivenName = "given_name";
		private const string kJsonKeyUrl = "jpg_url";
		private const string kJsonKeyLastChallengeIIDPlayed = "last_challenge_iid_played";
		private const string kJsonKeyScore = "score";
		private const string kJsonKeyScoredAtTS = "scored_at_ts";

		public Participant(Dictionary<string, object> participantObj, string extVersion, Details myDetails)
		{
			_participantObj = participantObj;
			_extVersion = extVersion;
			_myDetails = myDetails;
		}

		/// <summary>
		/// Builds a score-submission payload without changing the stored object. The Json
		/// encode/decode round trip yields a fresh dictionary, which then gets the new score, the
		/// estimated server epoch and the challenge it was scored in, with every other key carried
		/// over.
		/// </summary>
		public Dictionary<string, object> DictForScoreSubmission(long newScore, string forChallengeIID)
		{
			Dictionary<string, object> participantObjModified = Json.Decode(Json.Encode(_participantObj)) as Dictionary<string, object>;
			participantObjModified[kJsonKeyScore] = newScore;
			participantObjModified[kJsonKeyScoredAtTS] = AddaAPIUtils.ProbableServerEpoch(_myDetails._ServerTimeAtSync, _myDetails._ClientTimeAtSync);
			participantObjModified[kJsonKeyLastChallengeIIDPlayed] = forChallengeIID;
			return participantObjModified;
		}

		// == Returns the static stub object for a first time user
		public static Dictionary<string, object> GetStubObject(string pId, string pName, string pUrl)
		{
			// Uses the same six keys a parsed participant has, so the getters work on a stub too.
			// Score reads 0 and ScoredAtTS reads the Unix epoch start.
			Dictionary<string, object> stubObj = new Dictionary<string, object>() {
				{ kJsonKeyId, pId },
				{ kJsonKeyGivenName, pName },
				{ kJsonKeyUrl, pUrl },
				{ kJsonKeyLastChallengeIIDPlayed, "00000000000000000000000000000000" },
				{ kJsonKeyScore, 0L },
				{ kJsonKeyScoredAtTS, 0L },
			};
			return stubObj;
		}

		#region Public read access to properties
		public string ExtVersion
		{
			get { return _extVersion; }
		}

		public string ParticipantID
		{
			get { return (string)_participantObj[kJsonKeyId]; }
		}

		public string GivenName
		{
			get { return (string)_participantObj[kJsonKeyGivenName]; }
		}

		public string JpgUrl
		{
			get { return (string)_participantObj[kJsonKeyUrl]; }
		}

		public string LastChallengeIIDPlayed
		{
			get { return (string)_participantObj[kJsonKeyLastChallengeIIDPlayed]; }
		}

		public long Score
		{
			// Convert.ToInt64 accepts whatever numeric type was boxed, whether the stub's long or
			// the decoder's type. A direct (long) cast would throw unless the value were exactly a
			// boxed long.
			get { return Convert.ToInt64(_participantObj[kJsonKeyScore]); }
		}

		public DateTime ScoredAtTS
		{
			get { return AddaAPIUtils.DateTimeFromEpoch(Convert.ToInt64(_participantObj[kJsonKeyScoredAtTS])); }
		}

		public long CurrentChallengeScore
		{
			// A score counts only for the challenge now running. If the last IID played differs,
			// this yields 0 even though Score keeps the older value. It reads the owning Details'
			// CurrentChallenge, so the shared objects must include one.
			get { return (LastChallengeIIDPlayed == _myDetails.CurrentChallenge.ChallengeIID) ? Score : 0; }
		}
		#endregion
	}

	/// <summary>
	/// Keeps the raw "current_challenge" ext dictionary, so a missing or mistyped key throws when
	/// its property is read, not at construction.
	/// </summary>
	public class CurrentChallenge
	{
		private Dictionary<string, object> _currentChallengeObj;

		private const string kJsonKeyIsActive = "is_active";
		private const string kJsonKeyChallengeIID = "challenge_iid";
		private const string kJsonKeySeqNumber = "sequence_number";
		private const string kJsonKeyType = "type";
		private const string kJsonKeyStartTS = "start_ts";
		private const string kJsonKeyEndTS = "end_ts";
		private const string kJsonKeyTerrainCfgMinVer = "terrain_config_min_version";
		private const string kJsonKeyTerrainCfgDownloadUrl = "terrain_config_download_url";
		private const string kJsonKeyStartTerrainId = "start_terrain_id";
		private const string kJsonKeyLoopableTerrainSeq = "loopable_terrain_seq";

		public CurrentChallenge(Dictionary<string, object> currentChallengeObj)
		{
			_currentChallengeObj = currentChallengeObj;
		}

		#region Public read access to properties
		public bool IsActive
		{
			get { return (bool)_currentChallengeObj[kJsonKeyIsActive]; }
		}

		public string ChallengeIID
		{
			get { return (string)_currentChallengeObj[kJsonKeyChallengeIID]; }
		}

		public AddaChallengeType Type
		{
			// The numeric code is converted to long and then cast to the enum; a code with no
			// matching member still yields that numeric enum value rather than failing.
			get { return (AddaChallengeType)Convert.ToInt64(_currentChallengeObj[kJsonKeyType]); }
		}

		public DateTime StartTS
		{
			get { return AddaAPIUtils.DateTimeFromEpoch(Convert.ToInt64(_currentChallengeObj[kJsonKeyStartTS])); }
		}

		public DateTime EndTS
		{
			get { return AddaAPIUtils.DateTimeFromEpoch(Convert.ToInt64(_currentChallengeObj[kJsonKeyEndTS])); }
		}

		public long TerrainConfigMinVersion
		{
			get { return Convert.ToInt64(_currentChallengeObj[kJsonKeyTerrainCfgMinVer]); }
		}

		public string TerrainConfigDownloadUrl
		{
			get { return (string)_currentChallengeObj[kJsonKeyTerrainCfgDownloadUrl]; }
		}

		public long SequenceNumber
		{
			get { return Convert.ToInt64(_currentChallengeObj[kJsonKeySeqNumber]); }
		}

		public string StartTerrainID
		{
			get { return (string)_currentChallengeObj[kJsonKeyStartTerrainId]; }
		}

		public List<string> LoopableTerrainSequence
		{
			get
			{
				// Builds a new list on each read, so callers can change it without touching the
				// stored data; an element that is not a string becomes null through the as cast.
				List<string> loopableTerrainSeq = new List<string>();
				List<object> loopableTerrainSeqDeserialized = _currentChallengeObj[kJsonKeyLoopableTerrainSeq] as List<object>;

				for (int i = 0; i < loopableTerrainSeqDeserialized.Count; i++)
				{
					string eachTerrainID = loopableTerrainSeqDeserialized[i] as string;
					loopableTerrainSeq.Add(eachTerrainID);
				}
				return loopableTerrainSeq;
			}
		}
		#endregion
	}

	public class Details
	{
		/// <summary>
		/// ProbableServerEpoch adds the local time elapsed since _ClientTimeAtSync to
		/// _ServerTimeAtSync to estimate the server clock.
		/// </summary>
		public DateTime _ServerTimeAtSync; // Keep it public, accessed by Participant object created in Details.
		public DateTime _ClientTimeAtSync; // Keep it public, accessed by Participant object created in Details.

		private string _rawJSON = string.Empty;
		private Dictionary<string, object> _decodedJson;
		private CurrentChallenge _currentChallenge;
		private List<Participant> _participants;
		private List<PokeReceiver> _pokeReceivers;
		private Gist _lastChallengeGist;

		private const string kJsonKeyAddaId = "adda_id";
		private const string kJsonKeyAddaName = "adda_name";
		private const string kJsonKeyAddaCode = "adda_code";
		private const string kJsonKeySharedObjects = "shared_objs";
		private const string kJsonKeySharedObjectsName = "shared_name";
		private const string kJsonKeySharedObjectsExt = "ext";
		private const string kJsonKeySharedObjectsExtVer = "ext_version";
		private const string kSharedNameCurrentChallenge = "current_challenge";
		private const string kSharedNamePrefixParticipant = "participant-";
		private const string kSharedNameLastChallengeGist = "last_challenge_gist";
		private const string kSharedNamePokeReceiverPrefix = "poke-receiver-";

		public Details(string json, DateTime serverTimeAtSync) : this(Json.Decode(json) as Dictionary<string, object>, serverTimeAtSync)
		{
			_rawJSON = json;
		}

		public Details(Dictionary<string, object> decodedJson, DateTime serverTimeAtSync)
		{
			_ServerTimeAtSync = serverTimeAtSync;
			_ClientTimeAtSync = DateTime.UtcNow;

			_decodedJson = decodedJson;
			_participants = new List<Participant>();
			_pokeReceivers = new List<PokeReceiver>();

			// "shared_objs" must exist and hold a list. Each entry carries a "shared_name" and an
			// "ext" payload, plus an "ext_version" string for participants and poke receivers.
			List<object> sharedObjects = _decodedJson[kJsonKeySharedObjects] as List<object>;

			for (int i = 0; i < sharedObjects.Count; i++)
			{
				var eachSharedObject = sharedObjects[i];
				Dictionary<string, object> eachSharedObjectDict = eachSharedObject as Dictionary<string, object>;
				string objSharedName = SharedNameForObj(eachSharedObjectDict);

				Dictionary<string, object> eachSharedObjectDictForExt = eachSharedObjectDict[kJsonKeySharedObjectsExt] as Dictionary<string, object>;

				// The name checks are independent ifs, not else-if. A repeated current-challenge
				// or gist entry replaces the earlier one, while participants and poke receivers
				// accumulate in list order.
				if (objSharedName == kSharedNameCurrentChallenge) 
				{
					_currentChallenge = new CurrentChallenge(eachSharedObjectDictForExt);
				}

				if (objSharedName.StartsWith(kSharedNamePrefixParticipant))
				{
					string extVersion = (string)eachSharedObjectDict[kJsonKeySharedObjectsExtVer];
					_participants.Add(new Participant(eachSharedObjectDictForExt, extVersion, this));
				}

				if (objSharedName == kSharedNameLastChallengeGist) 
				{
					_lastChallengeGist = new Gist(eachSharedObjectDictForExt, _ServerTimeAtSync);
				}

				if (objSharedName.StartsWith(kSharedNamePokeReceiverPrefix))
				{
					string extVersion = (string)eachSharedObjectDict[kJsonKeySharedObjectsExtVer];
					_pokeReceivers.Add(new PokeReceiver(eachSharedObjectDictForExt, extVersion, this));
				}
			}
			// Runs after the loop, once every shared object has been read into this Details.
			_pokeReceivers.ForEach(pr => pr.ClearRedundantPokes()); // Clear redundant pokes now
		}

		private string SharedNameForObj(Dictionary<string, object> sharedObj)
		{
			return sharedObj[kJsonKeySharedObjectsName] as string;
		}

		#region Public read access to properties
		public string RawJSON
		{
			get { return _rawJSON; }
		}

		public string AddaID
		{
			get { return (string)_decodedJson[kJsonKeyAddaId]; }
		}

		public string AddaName
		{
			get { return (string)_decodedJson[kJsonKeyAddaName]; }
		}

		public string AddaCode
		{
			get { return (string)_decodedJson[kJsonKeyAddaCode]; }
		}

		public CurrentChallenge CurrentChallenge
		{
			get { return _currentChallenge; }
		}

		public List<Participant> Participants
		{
			get { return _participants; }
		}

		public List<PokeReceiver> PokeReceivers
		{
			get { return _pokeReceivers; }
		}

		public Gist LastChallengeGist
		{
			get { return _lastChallengeGist; }
		}

		// == Don't call this directly for UI updates. 
		// == Call AddaChallengeModeHandler.GetInstance().GetActiveChallengeEvaluator().GetCurrentLeader();
		public Participant GetCurrentLeader()
		{
			// Linear scan for the highest CurrentChallengeScore; only a strictly greater score
			// moves the leader, so ties keep the earlier participant. For example, scores 5, 9, 9
			// pick index 1. Participants[0] is read first, so the list must not be empty.
			long currentLeaderScore = Participants[0].CurrentChallengeScore;
			int currentLeaderIndex = 0;

			for (int i = 1; i < Participants.Count; i++)
			{
				if (Participants[i].CurrentChallengeScore > currentLeaderScore)
				{
					currentLeaderScore = Participants[i].CurrentChallengeScore;
					currentLeaderIndex = i;
				}
			}
			return Participants[currentLeaderIndex];
		}
		#endregion
	}

	public class Notification
	{
		public DateTime _ServerTimeAtSync;
		public DateTime _ClientTimeAtSync;

		private Dictionary<string, object> _decodedJson;
		private string _message;

		public Notification(Dictionary<string, object> decodedJson, DateTime serverTimeAtSync)
		{
			_ServerTimeAtSync = serverTimeAtSync;
			_ClientTimeAtSync = DateTime.UtcNow;

			_decodedJson = decodedJson;
			_message = _decodedJson["message"] as string;
		}

		public DateTime CreatedAtTS
		{
			get { return AddaAPIUtils.DateTimeFromEpoch(Convert.ToInt64(_decodedJson["created_at_ts"])); }
		}
		public string Message
		{
			get { return _message; }
		}
	}
}

public static class AddaAPIUtils
{
	/// <summary>
	/// Adds the seconds to 1970-01-01 UTC, so the result has Kind Utc; 86400 gives 1970-01-02.
	/// </summary>
	public static DateTime DateTimeFromEpoch(long epoch)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Add(TimeSpan.FromSeconds(epoch));
	}

	public static long DateTimeToEpoch(DateTime dt)
	{
		// Convert.ToInt64 rounds TotalSeconds to the nearest whole second, with halves going to
		// the even neighbour: 1.5 s gives 2 and 2.5 s gives 2.
		return Convert.ToInt64(dt.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
	}

	public static AddaAPIModel.Participant ParticipantForID(this AddaAPIModel.Details addaDetail, string participantID)
	{
		// List.Find returns null when no participant has the ID; with duplicate IDs the first in
		// list order wins.
		return addaDetail.Participants.Find(p => p.ParticipantID == participantID);
	}

	public static AddaAPIModel.PokeReceiver PokeReceiverForID(this AddaAPIModel.Details addaDetail, string participantID)
	{
		return addaDetail.PokeReceivers.Find(r => r.ReceiverID == participantID);
	}

	public static long ProbableServerEpoch(DateTime lastKnownServerTime, DateTime lastKnownClientTime)
	{
		// The estimate is the last server time plus the local time since sync. Server 10:00:00
		// synced at local 09:58:00, with local now 09:59:30, gives 10:01:30 as epoch seconds.
		return DateTimeToEpoch(lastKnownServerTime.Add(DateTime.UtcNow.Subtract(lastKnownClientTime)));
	}

	public static long GetTimeRemainingFromTS(DateTime lastKnownServerTime, DateTime lastKnownClientTime, DateTime fromTime)
	{
		long probableServerTime = ProbableServerEpoch(lastKnownServerTime, lastKnownClientTime);
		// Seconds from the estimated server now until fromTime, negative once it has passed;
		// fromTime 1100 with estimated now 1030 gives 70.
		return DateTimeToEpoch(fromTime) - probableServerTime;
	}
}
