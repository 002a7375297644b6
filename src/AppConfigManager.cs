/*
 * Loads game configuration from bundled JSON resources and a persisted copy of the server config,
 * and exposes the parsed values through static accessors on a single active instance. Awake reads
 * the bundled config first, then the persisted file, then separate rank, poke and sponsor
 * resources. Each is decoded into dictionaries and dispatched section by section to ProcessFor
 * methods that fill instance fields. After the main menu is shown, the config is fetched again and
 * written to the persisted file for the next Awake; only its tutorial and DR character sections
 * are applied at once. Campaign entries can also start downloads of files into the persistent data
 * folder.
 */
using BestHTTP;
using BestHTTP.JSON;
using PelviVex.Core.Chakravyuh;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class AppConfigManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake. Every static accessor reads through it, so they fail with a null
	/// reference if used before that Awake runs.
	/// </summary>
	static AppConfigManager _Instance;


	/// <summary>
	/// Server time reported with the last downloaded config, and the UTC client time it arrived.
	/// Both are restored from PlayerPrefs in Awake, or set to the current UTC time on first run.
	/// </summary>
	DateTime _LastSyncedServerTime;
	DateTime _LastSyncedClientTime;

	/// <summary>
	/// PlayerPrefs keys for the two sync times. Awake reads the client key whenever the server key
	/// exists, since the download callback writes both together.
	/// </summary>
	const string LAST_SYNC_SERVER_TIME_KEY = "AppConfigLastSyncServerTime";
	const string LAST_SYNC_CLIENT_TIME_KEY = "AppConfigLastSyncClientTime";

	bool isLoaded = false;

	//State for short-circuitting MP Mode and DR Characters
	bool _ShortCircuitMPMode = false;


	private string isSponsor;

	bool _ShortCircuitDRCharacters = false;
	bool _IsTapstreamReferralEnabled;
 
	/// <summary>
	/// Laddoo revive cost per rank, filled from the laddooRevive section. A later config overwrites
	/// the ranks it names and leaves the others as they were.
	/// </summary>
	Dictionary<int,int> _rankLaddooReviveCostConfig=new Dictionary<int, int>();

	public static Dictionary<int,int> LaddooReviveAmount{get{return _Instance._rankLaddooReviveCostConfig;}}


	public static bool InjectSponsorMode
	{
		get
		{
			return false;
		}
	}

	public static bool ShortCircuitMPMode
	{
		get
		{
			return true;
		}
	}
		
	/// <summary>
	/// Reads mpMode.shouldShortCircuit. A missing key throws, which TryPopulatingValues catches,
	/// and that skips every section after it.
	/// </summary>
	void ProcessForMPMode(Dictionary<string, object> appConfigObj)
	{
		var mpModeConfig = appConfigObj["mpMode"] as Dictionary<string, object>;

		_ShortCircuitMPMode = Convert.ToBoolean(mpModeConfig["shouldShortCircuit"]);

		Debug.Log("Setting _ShortCircuitMPMode to " + _ShortCircuitMPMode);

	}



	/// <summary>
	/// rankInfoList is filled once from the Rank_Info resource. pokeInfoList is replaced by
	/// reference with the decoded Poke_Info object.
	/// </summary>
	Dictionary<string, object> rankInfoList=new  Dictionary<string, object>();
	Dictionary<string, object> pokeInfoList=new Dictionary<string, object>();

	/// <summary>
	/// Decodes the rank resource and copies its Rank_Info object, returning false only when that
	/// key is missing. There is no catch here, so text that does not decode to a JSON object leaves
	/// appConfigObj null and the exception leaves Awake.
	/// </summary>
	bool ExtractRankInfo(string appConfigJson)
	{
		var appConfigObj = Json.Decode(appConfigJson) as Dictionary<string, object>;


		if(appConfigObj.ContainsKey("Rank_Info"))
		{
		
			ProcessForRank(appConfigObj);
		}
		else
			return false;

		return true;
	}

	/// <summary>
	/// Stores the ToString text of the isSponsor value. When the key is missing it stores "false"
	/// and returns false, so LoadSponsorInfoToMemory logs an error.
	/// </summary>
	bool ExtractSponsorInfo(string appConfigJson)
	{
		var appConfigObj = Json.Decode(appConfigJson) as Dictionary<string, object>;



		if(appConfigObj.ContainsKey("isSponsor"))
		{

			isSponsor=appConfigObj["isSponsor"].ToString();
		}
		else
		{
			isSponsor="false";
			return false;
		}


		return true;
	}

	/// <summary>
	/// Same pattern as ExtractRankInfo, for the Poke_Info section of the PokeJson resource.
	/// </summary>
	bool ExtractPokeInfo(string appConfigJson)
	{
		var appConfigObj = Json.Decode(appConfigJson) as Dictionary<string, object>;


		if(appConfigObj.ContainsKey("Poke_Info"))
		{

			ProcessForPoke(appConfigObj);
		}
		else
			return false;


		return true;
	}




	/// <summary>
	/// Uses Add, which throws on a key already present. It runs once, from Awake, into the empty
	/// rankInfoList, and decoded object keys are unique.
	/// </summary>
	void ProcessForRank(Dictionary<string, object> appConfigObj)
	{

		var rankInfoObj = appConfigObj["Rank_Info"] as Dictionary<string, object>;

		foreach (KeyValuePair<string, object> entry in rankInfoObj)
		{

			rankInfoList.Add(entry.Key,entry.Value);
		}
	}

	void ProcessForPoke(Dictionary<string, object> appConfigObj)
	{


		var rankPokeObj = appConfigObj["Poke_Info"] as Dictionary<string, object>;

		// Keeps the decoded dictionary itself rather than copying its entries, so the previous
		// pokeInfoList contents are dropped.
		pokeInfoList=rankPokeObj;
	}


	public static Dictionary<string,object> GetRankInfoList
	{
		get
		{
			return _Instance.rankInfoList;
		}
	}

	public static Dictionary<string,object> GetPokeInfoList
	{
		get
		{
			return _Instance.pokeInfoList;
		}
	}


	void Awake()
	{
		// A second instance disables itself and loads nothing; the static accessors keep reading
		// the first one.
		if (_Instance)
		{
			Debug.LogWarning("Disabling this instance of app config manager since another one is active");
			enabled = false;
			return;
		}
		_Instance = this;

		if (PlayerPrefs.HasKey(LAST_SYNC_SERVER_TIME_KEY))
		{
			_LastSyncedServerTime = DateTime.Parse (PlayerPrefs.GetString (LAST_SYNC_SERVER_TIME_KEY), CultureInfo.InvariantCulture);
			_LastSyncedClientTime = DateTime.Parse (PlayerPrefs.GetString (LAST_SYNC_CLIENT_TIME_KEY), CultureInfo.InvariantCulture);
		} 
		else 
		{
			// First run: no sync has happened yet, so both times start at the current UTC instant.
			_LastSyncedServerTime = DateTime.UtcNow;
			_LastSyncedClientTime = DateTime.UtcNow;
		}
		// Main config first, then the rank, poke and sponsor resources, which each fill their own
		// fields.
		LoadAppConfigToMemory ();
		LoadRankInfoToMemory ();
		LoadPokeInfoToMemory ();
		LoadSponsorInfoToMemory ();
		// Listens from Awake: the title screen announces the main menu in its own Start, which
		// may run before this component's Start.
		RegisterForDownloadedConfig ();
	}

	void RegisterForDownloadedConfig()
	{
		// Each Main_Menu_Shown event starts a new fetch. The callback saves the data for the next
		// Awake and applies only the tutorial and DR character sections now, so other sections
		// change only at the next launch.
		SimpleEventManager.RegisterForEvent (GameEvents.Main_Menu_Shown, () => 
		{

			DwarpalClient.Instance.FetchAppConfig(
				(data, sTS) => 
				{
					var tmpFilePath = Application.persistentDataPath + "/persisted-app-config.json";
					// The file write runs on a background queue, so it may finish after the
					// PlayerPrefs save and the in-memory update below.
					ThreadingUtils.RunOnBackgroundQueue(
						() => { System.IO.File.WriteAllText(tmpFilePath, Json.Encode(data)); });

					_LastSyncedServerTime = sTS;
					_LastSyncedClientTime = DateTime.UtcNow;

					// Written in the invariant culture, as Awake parses it, so a culture change
					// between runs reads the same time.
					PlayerPrefs.SetString(LAST_SYNC_SERVER_TIME_KEY, _LastSyncedServerTime.ToString(CultureInfo.InvariantCulture)); 
					PlayerPrefs.SetString(LAST_SYNC_CLIENT_TIME_KEY, _LastSyncedClientTime.ToString(CultureInfo.InvariantCulture)); 
					PlayerPrefs.Save();

					PopulateFromDownloadedAppConfig(data);
				});
		});
	}

	void Start()
	{
		// Runs after this component's Awake, so the referral share image URLs and texts are
		// already loaded.
		WhatsAppShareImageCacher.Instance.Initialize();
	}

	void LoadAppConfigToMemory()
	{

		string appConfigJson = string.Empty;
		bool result = false;
		var filePath = Application.persistentDataPath + "/persisted-app-config.json";
		// The bundled config is applied before the persisted one, so any key the downloaded config
		// holds overwrites the bundled value; list-type sections such as boot prompts are appended,
		// not replaced.
		string bundledConfigJson = Resources.Load<TextAsset> ("persisted-app-config").ToString ();
		TryPopulatingValues (bundledConfigJson);
		// The persisted file holds the last downloaded config. Its sponsored boot prompts are
		// appended before the bundled boot prompts below, so they come first in BootPrompts.
		if(File.Exists(filePath))
		{
			appConfigJson = File.ReadAllText(filePath);
			TryPopulatingValuesForSponseredBootPrompts(appConfigJson);
			result = TryPopulatingValues(appConfigJson);
		}

		// Boot prompts come only from the bundled config; TryPopulatingValues does not read a
		// bootPrompts section from the persisted file.
		result = TryPopulatingValuesForBootPrompts (bundledConfigJson);

		if (!result)
		{
			Debug.LogError ("Failed populating the App config values");
		}

		isLoaded = true;
	}

	void LoadRankInfoToMemory()
	{

		string appConfigJson = string.Empty;
		bool result = false;

		appConfigJson= Resources.Load<TextAsset> ("Rank_Info").ToString ();

		result = ExtractRankInfo (appConfigJson);
		if (!result)
		{
			Debug.LogError ("Failed populating the App config values");
		}

	}

	void LoadSponsorInfoToMemory()
	{

		string appConfigJson = string.Empty;
		bool result = false;

		appConfigJson= Resources.Load<TextAsset> ("Sponsor_info").ToString ();

		result = ExtractSponsorInfo (appConfigJson);
		if (!result)
		{
			Debug.LogError ("Failed populating the App config values");
		}

	}

	void LoadPokeInfoToMemory()
	{

		string appConfigJson = string.Empty;
		bool result = false;

		appConfigJson = Resources.Load<TextAsset> ("PokeJson").ToString ();

		result = ExtractPokeInfo (appConfigJson);
		if (!result)
		{
			Debug.LogError ("Failed populating the Poke config values");
		}

	}

	/// <summary>
	/// Any exception from decoding or processing is caught and logged with the JSON text, and the
	/// method returns false. A missing section only warns and still returns true.
	/// </summary>
	bool TryPopulatingValuesForBootPrompts(string appConfigJson)
	{
		try
		{
			var appConfigObj = Json.Decode (appConfigJson) as Dictionary<string, object>;

			if (appConfigObj.ContainsKey ("bootPrompts"))
			{
				ProcessBootPrompts (appConfigObj);
			} 
			else
			{
				Debug.LogWarning ("Boot Prompts config not found");
			}

			return true;
		} 
		catch (Exception e) 
		{
			Debug.LogWarning ("Error parsing app-config.json " + e.Message + " " + e.StackTrace + " json : " + appConfigJson);
			return false;
		}
	}

	/// <summary>
	/// Same handling as TryPopulatingValuesForBootPrompts, for the sponseredBootPrompts section.
	/// </summary>
	bool TryPopulatingValuesForSponseredBootPrompts(string appConfigJson)
	{
		try
		{
			var appConfigObj = Json.Decode (appConfigJson) as Dictionary<string, object>;

			if (appConfigObj.ContainsKey ("sponseredBootPrompts"))
			{
				ProcessSponseredBootPrompts (appConfigObj);
			} 
			else
			{
				Debug.LogWarning ("Sponsered Boot Prompts config not found");
			}

			return true;
		} 
		catch (Exception e) 
		{
			Debug.LogWarning ("Error parsing app-config.json " + e.Message + " " + e.StackTrace + " json : " + appConfigJson);
			return false;
		}
	}

	/// <summary>
	/// Applies each known section in a fixed order inside one try block. A missing section logs a
	/// warning and is skipped. An exception in any section stops the rest, keeps the sections
	/// already applied and returns false.
	/// </summary>
	bool TryPopulatingValues(string appConfigJson)
	{
		try
		{
			var appConfigObj = Json.Decode (appConfigJson) as Dictionary<string, object>;

			if (appConfigObj.ContainsKey ("greedyGames"))
			{
				ProcessForGreedyGames (appConfigObj);
			} 
			else
			{
				Debug.LogWarning ("Greedy Games config not found");
			}

			if (appConfigObj.ContainsKey ("interstitial"))
			{
				ProcessForInterstitials (appConfigObj);
			} 
			else
			{
				Debug.LogWarning ("Interstitial config not found");
			}


			if (appConfigObj.ContainsKey ("ratePopup"))
			{
				ProcessForRateApp (appConfigObj);
			} 
			else
			{
				Debug.LogWarning ("Rate Popup config not found");
			}

			if (appConfigObj.ContainsKey ("referral"))
			{
				ProcessForReferral (appConfigObj);
			} 
			else
			{
				Debug.LogWarning ("Referral config not found");
			}

			if (appConfigObj.ContainsKey ("mmCampaigns"))
			{
				ProcessForCampaignPlacement (appConfigObj);
			} 
			else
			{
				Debug.LogWarning ("PelviVex campaigns config not found");
			}

			if (appConfigObj.ContainsKey ("price"))
			{
				ProcessForPrice (appConfigObj);
			} else
			{
				Debug.LogWarning ("price config not found");
			}

			if (appConfigObj.ContainsKey ("tutorial"))
			{
				ProcessForSkipTutorial (appConfigObj);
			} else
			{
				Debug.LogWarning ("SP Tutorial config not found");
			}

			if (appConfigObj.ContainsKey ("drCharacters"))
			{
				ProcessForDRCharacters (appConfigObj);
			} 
			else
			{
				Debug.LogWarning ("DR Character config not found");
			}

			if (appConfigObj.ContainsKey ("relatedApps"))
			{
				ProcessForRelatedApps (appConfigObj);
			} 
			else
			{
				Debug.LogWarning ("Interesting Apps config not found");
			}
			if (appConfigObj.ContainsKey ("letterCollect"))
			{
				ProcessForLetterCollect (appConfigObj);
			} 
			else
			{
				Debug.LogWarning ("Letter Collect config not found");
			}

			if (appConfigObj.ContainsKey ("mpMode"))
			{
				ProcessForMPMode (appConfigObj);
			} 
			else
			{
				Debug.LogWarning ("Multiplayer Mode config not found");
			}
			if (appConfigObj.ContainsKey ("laddooRevive"))
			{
				ProcessForLaddooRevive (appConfigObj);
			} 
			else
			{
				Debug.LogWarning ("Laddoo Revive Cost config not found");
			}
			return true;
		} 
		catch (Exception e) 
		{
			Debug.LogWarning ("Error parsing app-config.json " + e.Message + " " + e.StackTrace + " json : " + appConfigJson);
			return false;
		}
	}

	/// <summary>
	/// Keys are rank numbers written as JSON strings; for example, {"3": 10} sets the cost for rank
	/// 3 to 10. A non-numeric key throws FormatException, which TryPopulatingValues catches.
	/// </summary>
	private void ProcessForLaddooRevive (Dictionary<string, object> appConfigObj)
	{
		var laddooReviveObj = appConfigObj["laddooRevive"] as Dictionary<string, object>;

		foreach (var entry in laddooReviveObj)
		{
			int rank = Convert.ToInt32(entry.Key);
			int amount = Convert.ToInt32(entry.Value);
			_rankLaddooReviveCostConfig[rank] = amount;
		}
	}

	public static bool ShortCircuitDRCharacters
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// A missing shouldShortCircuit throws KeyNotFoundException. When called from
	/// PopulateFromDownloadedAppConfig, that exception is caught and only logged.
	/// </summary>
	void ProcessForDRCharacters(Dictionary<string, object> appConfigObj)
	{
		var drCharactersObj = appConfigObj["drCharacters"] as Dictionary<string, object>;

		_ShortCircuitDRCharacters = Convert.ToBoolean(drCharactersObj["shouldShortCircuit"]);

		Debug.Log("Setting _ShortCircuitDRCharacters to " + _ShortCircuitDRCharacters);
	}
	public static Dictionary<string,string> RelatedAppsPresent{
		get{
		return _Instance._appNamePackageNameDict;
		}
	}
	public static Dictionary<string, object> letterCollectConfig {
		get {
			return _Instance._idLetterCollectConfigs;
		}
	}
	/// <summary>
	/// Letter collect lists are keyed by id, and related app package names by app name.
	/// </summary>
	Dictionary<string, object> _idLetterCollectConfigs = new Dictionary<string, object>();
	Dictionary<string,string> _appNamePackageNameDict = new Dictionary<string, string>();
	/// <summary>
	/// Values that are not JSON arrays are stored as null, since the as cast yields null. An id
	/// seen again overwrites its earlier list.
	/// </summary>
	void ProcessForLetterCollect(Dictionary<string,object> appConfigObj){
		var _letterCollectObj = appConfigObj ["letterCollect"] as Dictionary<string,object>;

		foreach (var entry in _letterCollectObj) {
			string innerValues=entry.Key;

			List<object> _rewardValue = entry.Value as List<System.Object>;
			_idLetterCollectConfigs [innerValues] = _rewardValue;
		}
	}

	void ProcessForRelatedApps(Dictionary<string,object> appConfigObj)
	{
		var relatedAppsObj = appConfigObj["relatedApps"] as Dictionary<string, object>;

		var interestingAppsObj = relatedAppsObj ["interestingApps"] as Dictionary<string,object>;

		foreach (var entry in interestingAppsObj) {
      
			// Names already present are kept. When the persisted config is applied after the
			// bundled one, an app name found in both keeps its bundled package name.
			if (_appNamePackageNameDict.ContainsKey (entry.Key)) {
				continue;
			}

			_appNamePackageNameDict.Add (entry.Key, Convert.ToString (entry.Value));
		}


	}


	/// <summary>
	/// Applies only the tutorial and drCharacters sections of a freshly downloaded config. Errors
	/// are logged, not returned, so the caller cannot tell whether they were applied.
	/// </summary>
	void PopulateFromDownloadedAppConfig(Dictionary<string, object> appConfigObj)
	{
		try 
		{
			if (appConfigObj.ContainsKey ("tutorial"))
			{
				ProcessForSkipTutorial (appConfigObj);
			} 
			else
			{
				Debug.LogWarning ("SP Tutorial config not found in newly downloaded config");
			}

			if (appConfigObj.ContainsKey ("drCharacters")) 
			{
				ProcessForDRCharacters (appConfigObj);
			} 
			else 
			{
				Debug.LogWarning ("DR Character config not found in newly downloaded config");
			}
		} 
		catch (Exception e) 
		{
			Debug.LogWarning ("Error populating from downloaded app-config object " + e.Message + " " + e.StackTrace + " json : " + Json.Encode(appConfigObj));
		}
	}

	/// <summary>
	/// Enabled flag per ad unit id. Ids not in the dictionary count as disabled in
	/// GreedyGameAdUnitStatus.
	/// </summary>
	Dictionary<string, bool> _GGEnabledAdUnits = new Dictionary<string, bool>();
	void ProcessForGreedyGames(Dictionary<string, object> appConfigObj)
	{
		var greedyGamesConfigObj = appConfigObj["greedyGames"] as Dictionary<string, object>;

		// When isEnabled is false nothing changes, so entries from an earlier config stay in the
		// dictionary.
		if(Convert.ToBoolean(greedyGamesConfigObj["isEnabled"]))
		{
			var adObjs = greedyGamesConfigObj["configuredIds"] as List<System.Object>;
			foreach(var entry in adObjs)
			{
				var innerObj = entry as Dictionary<string, object>;
				var adUnitId = innerObj["id"] as string;

				_GGEnabledAdUnits[adUnitId] = Convert.ToBoolean(innerObj["enabled"]);
			}
		}
	}

	public static bool GreedyGameAdUnitStatus(string id)
	{
		if(_Instance._GGEnabledAdUnits.ContainsKey(id))
			return _Instance._GGEnabledAdUnits[id];

		return false;
	}

	public static bool IsInterstitialEnabledOnGameOver
	{
		get
		{
			
		
			return _Instance._IsInterstitialEnabledOnGameOver;
		}
	}

	public static int MinimumGameOversRequiredBeforeShowingInterstitial
	{
		get
		{
			return _Instance._MinimumGameOversRequiredBeforeShowingInterstitial;
		}
	}

	public static bool ShouldShowInterstitialToNonAdWatchers
	{
		get
		{
			return _Instance._ShowInterstitialToAll;
		}
	}

	/// <summary>
	/// Defaults kept when no interstitial section is applied: shown on game over, shown to all,
	/// after at least 3 game overs.
	/// </summary>
	bool _IsInterstitialEnabledOnGameOver = true;
	int _MinimumGameOversRequiredBeforeShowingInterstitial = 3;
	bool _ShowInterstitialToAll = true;
	/// <summary>
	/// All three keys are required. If one is missing, the fields set before it keep their new
	/// values and the exception goes to the caller.
	/// </summary>
	void ProcessForInterstitials(Dictionary<string,object> appConfigObj)
	{
		var interstitialConfigObj = appConfigObj["interstitial"] as Dictionary<string, object>;

		_IsInterstitialEnabledOnGameOver = Convert.ToBoolean(interstitialConfigObj["isEnabledOnGameOver"]);
		_ShowInterstitialToAll = Convert.ToBoolean(interstitialConfigObj["showToAll"]);
		_MinimumGameOversRequiredBeforeShowingInterstitial = Convert.ToInt32(interstitialConfigObj["minGameOversRequired"]);
	}

	public static int MinimumRankForSuggestingRateTheApp
	{
		get
		{
			return _Instance._MinimumRankForSuggestingRateTheApp;
		}
	}

	public static int MinimumTimesToShowWithoutStars
	{
		get
		{
			return _Instance._MinimumTimesToShowWithoutStars;
		}
	}

	/// <summary>
	/// Defaults kept when no ratePopup section is applied.
	/// </summary>
	int _MinimumRankForSuggestingRateTheApp = 3;
	int _MinimumTimesToShowWithoutStars = 1;

	void ProcessForRateApp(Dictionary<string,object> appConfigObj)
	{
		var ratePopupConfigObj = appConfigObj["ratePopup"] as Dictionary<string, object>;

		_MinimumRankForSuggestingRateTheApp = Convert.ToInt32(ratePopupConfigObj["minRankForSuggestion"]);
		_MinimumTimesToShowWithoutStars = Convert.ToInt32(ratePopupConfigObj["minTimesToShowWithoutStars"]);
	}

	public static List<string> BootPrompts
	{
		get
		{
			return _Instance._BootPrompts;
		}
	}

	List<string> _BootPrompts = new List<string>();
	/// <summary>
	/// Appends and never clears, so each call adds to what earlier calls loaded. Entries that are
	/// not strings are added as null.
	/// </summary>
	void ProcessBootPrompts(Dictionary<string, object> appConfigObj)
	{
		var promptsObj = appConfigObj["bootPrompts"] as List<System.Object>;
		foreach(var entry in promptsObj)
		{
			var bootPrompt = entry as string;
			_BootPrompts.Add(bootPrompt);
		}
	}

	/// <summary>
	/// Feeds the same _BootPrompts list as ProcessBootPrompts.
	/// </summary>
	void ProcessSponseredBootPrompts(Dictionary<string, object> appConfigObj)
	{
		var promptsObj = appConfigObj["sponseredBootPrompts"] as List<System.Object>;
		foreach(var entry in promptsObj)
		{
			var bootPrompt = entry as string;
			_BootPrompts.Add(bootPrompt);
		}
	}
	public static bool  IsTapstreamReferralEnabled {get{return _Instance._IsTapstreamReferralEnabled;}}
	public static Dictionary<string,string> WhatsappShareImagesURLs {get{return _Instance._whatsappShareImagesUrl;}}
	public static Dictionary<string,string> WhatsappShareTexts {get{return _Instance._whatsappShareText;}}
	Dictionary<string, string> _whatsappShareImagesUrl = new Dictionary<string, string>();
	Dictionary<string, string> _whatsappShareText = new Dictionary<string, string>();
	void ProcessForReferral(Dictionary<string,object> appConfigObj)
	{
		var referralConfigObj = appConfigObj["referral"] as Dictionary<string, object>;

		_IsTapstreamReferralEnabled = Convert.ToBoolean(referralConfigObj["tapstreamEnabled"]);
		var imageUrlsObj = referralConfigObj["whatsappShareImagesUrl"] as Dictionary<string, object>;
		// Both dictionaries are cleared before filling, so each referral section replaces the
		// previous URLs and texts rather than merging. Add then cannot collide, because decoded
		// keys are unique.
		_whatsappShareImagesUrl.Clear();
		foreach(var entry in imageUrlsObj)
		{
			_whatsappShareImagesUrl.Add(entry.Key, Convert.ToString(entry.Value));
		}

		var shareTextObj = referralConfigObj["whatsappShareText"] as Dictionary<string, object>;
		_whatsappShareText.Clear();
		foreach(var entry in shareTextObj)
		{
			_whatsappShareText.Add(entry.Key, Convert.ToString(entry.Value));
		}

	}

	/// <summary>
	/// Active campaigns gathered by ProcessForCampaignPlacement: the whole campaign object per
	/// placement key, words by rank, and texts by key.
	/// </summary>
	public static Dictionary<string,object> _CampaignPlacementConfig = new Dictionary<string, object>();
	public static Dictionary<int,string> _CampaignRankWords = new Dictionary<int, string>();
	public static Dictionary<string, string> _CampaignTexts = new Dictionary<string, string>();

	/// <summary>
	/// Each mmCampaigns key holds a list of campaigns. rankWords and campaignTexts go to their own
	/// dictionaries, and any other key becomes a placement. A later active campaign with the same
	/// placement, rank or text key replaces an earlier one; for example, rank 5 sets
	/// _CampaignRankWords[5].
	/// </summary>
	private void ProcessForCampaignPlacement (Dictionary<string, object> appConfigObj)
	{
		var campaignConfigsObj = appConfigObj["mmCampaigns"] as Dictionary<string, object>;
		foreach (var entry in campaignConfigsObj)
		{
			List<object> _campaignObjs = entry.Value as List<System.Object>;
			foreach(var _campaignObj in _campaignObjs)
			{
				var campaign = _campaignObj as Dictionary<string, object>;
				// Times are Unix seconds; e.g. 1500000000 becomes a DateTime roughly 47.5 years
				// after 1970-01-01 (mid-2017). The DateTime has Kind Unspecified but is compared with UtcNow.
				long startTime = long.Parse(campaign["startTime"].ToString());
				long endTime = long.Parse(campaign["endTime"].ToString());

				// Runs before the time check, so a campaign's file is requested even when the
				// campaign is not active now.
				DownloadMMCampaignFile(campaign);

				// The campaign dictionary is changed in place: the numeric times become DateTime
				// values, and those are what the stored placement objects hold.
				campaign["startTime"] = new DateTime(1970, 1, 1).AddSeconds(startTime);
				campaign["endTime"] = new DateTime(1970,1,1).AddSeconds(endTime);
				// Both bounds are exclusive, so a campaign is inactive at exactly its start or end
				// second.
				if(DateTime.UtcNow > (DateTime) campaign["startTime"] && DateTime.UtcNow < (DateTime) campaign["endTime"])
				{
					if (entry.Key == "rankWords")
					{
						_CampaignRankWords[int.Parse(campaign["rank"].ToString())] = campaign["word"].ToString();
					} 
					else if (entry.Key == "campaignTexts")
					{
						_CampaignTexts[campaign["key"].ToString()] = campaign["text"].ToString();
					}
					else 
					{
						_CampaignPlacementConfig[entry.Key] = campaign;
					}
				}
			}
		}	
	}

	/// <summary>
	/// Needs both fileName and fileUrl. A file that already exists under that name is not
	/// downloaded again, even if fileUrl changes.
	/// </summary>
	private void DownloadMMCampaignFile(Dictionary<string, object> campaign)
	{
		if (campaign.ContainsKey("fileName") && campaign.ContainsKey("fileUrl"))
		{
			string fileName = campaign["fileName"] as string;
			string fileUrl = campaign["fileUrl"] as string;

			if (string.IsNullOrEmpty(fileName))
			{
				return;
			}

			// Path.Combine returns fileName alone when it is rooted, and it leaves .. segments
			// unresolved. IsInsideFolder resolves the combined path before comparing.
			var writePath = Path.Combine(Application.persistentDataPath, fileName);
			if (!IsInsideFolder(Application.persistentDataPath, writePath))
			{
				Debug.LogWarning("Campaign file name points outside the data folder: " + fileName);
				return;
			}

			if (!File.Exists(writePath))
			{
				// The callback writes the body only on status 200 or 304. Other statuses and
				// failed requests write nothing, and an exception is only logged.
				HTTPRequest request = new HTTPRequest(new Uri(fileUrl), HTTPMethods.Get, (req, resp) => 
					{
						if (req.Exception != null)
						{
							Debug.LogError(req.Exception);
						}

						if (resp != null)
						{
							if (resp.StatusCode == 200 || resp.StatusCode == 304)
							{
								File.WriteAllBytes(writePath, resp.Data);
							}
						}
					});
				request.Send();
			}
		} 
	}

	/// <summary>
	/// Compares full paths, with a trailing separator added to the base. With base /data, /data/a
	/// passes, while /data2/a and /data/../a (resolved to /a) fail. The comparison is ordinal, so
	/// it is case sensitive.
	/// </summary>
	private static bool IsInsideFolder(string baseFolder, string path)
	{
		string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		string fullPath = Path.GetFullPath(path);
		return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
	}

	public static Dictionary<string, int> _PokePrices = new Dictionary<string, int>();
	/// <summary>
	/// Each price entry is an object holding a cost; for example, {"hint": {"cost": 50}} sets
	/// _PokePrices["hint"] to 50. A later config overwrites costs key by key.
	/// </summary>
	private void ProcessForPrice (Dictionary<string, object> appConfigObj)
	{
		var pricesObj = appConfigObj["price"] as Dictionary<string, object>;

		foreach (var entry in pricesObj)
		{
			var price = entry.Value as Dictionary<string, object>;
			_PokePrices[entry.Key] = int.Parse(price["cost"].ToString());
		}
	}

	public static bool showSkipSPTutorialButton = false;
	private void ProcessForSkipTutorial (Dictionary<string, object> appConfigObj)
	{
		var tutorialObj = appConfigObj["tutorial"] as Dictionary<string, object>;

		// TryParse accepts True or true in any letter case, so a boolean's ToString text parses.
		// On failure it sets the field to false, so the event below reports false.
		bool isTryParsing = bool.TryParse(tutorialObj["showSkipSPTutorialButton"].ToString(), out showSkipSPTutorialButton);
		if (!isTryParsing)
		{
			Debug.LogError("Error parsing showSPSkipTutorialButton config!");
		}

		// The event is sent on every call with the parsed value, so listeners also hear when the
		// button should be hidden.
		if (showSkipSPTutorialButton)
		{
			SimpleEventManager.NotifyEvent(GameEvents.Show_Skip_Tutorial_Button, true);
		}
		else
		{
			SimpleEventManager.NotifyEvent(GameEvents.Show_Skip_Tutorial_Button, false);
		}
	}
}
