using UnityEngine;
using HotAmplitudePackage;
using System;
using System.Security.Cryptography;
using BHLog;


#if UNITY_IOS
using UnityEngine.iOS;
#endif


public enum ANALYTICS_SCREEN_NAMES {
	[AnalyticsCustomString("SinglePlayer Start Screen")]
	SINGLEPLAYER_START_SCREEN,

	[AnalyticsCustomString("DailyRewards Screen")]
	DAILY_REWARDS_SCREEN,

	[AnalyticsCustomString("Store Screen")]
	STORE_SCREEN,

	[AnalyticsCustomString("Try Screen")]
	TRY_SCREEN,

	[AnalyticsCustomString("Post Tutorial")]
	POST_TUTORIAL,

	[AnalyticsCustomString("Whatsapp Join Full")]
	WHATSAPP_JOIN_FULL,

	[AnalyticsCustomString("Code Join Full")]
	CODE_JOIN_FULL,

	[AnalyticsCustomString("Adda Gateway Join")]
	ADDA_GATEWAY_JOIN,

	[AnalyticsCustomString("Adda Listing Screen")]
	ADDA_LISTING_SCREEN,

	[AnalyticsCustomString("App Launch")]
	APP_LAUNCH,

	[AnalyticsCustomString("Force Create Adda")]
	FORCE_CREATE_ADDA,

	[AnalyticsCustomString("Adda Info Screen")]
	ADDA_INFO_SCREEN,

	[AnalyticsCustomString("Adda Gateway Popup")]
	ADDA_GATEWAY_POPUP,

	[AnalyticsCustomString("Adda Challenge End")]
	ADDA_CHALLENGE_END,

	[AnalyticsCustomString("SP GameOver Screen")]
	SINGLEPLAYER_GAMEOVER_SCREEN,

	[AnalyticsCustomString("Bobble Nudge Popup")]
	BOBBLE_NUDGE_POPUP,

	[AnalyticsCustomString("SP Carousel")]
	SP_CAROUSEL,

	[AnalyticsCustomString("MP Carousel")]
	MP_CAROUSEL,

	[AnalyticsCustomString("SP In-Game")]
	SP_IN_GAME,

	[AnalyticsCustomString("Adda Note Store")]
	ADDA_NOTE_STORE,

	[AnalyticsCustomString("Character Reward")]
	CHARACTER_REWARD,

	[AnalyticsCustomString("Mount Reward")]
	MOUNT_REWARD,

	[AnalyticsCustomString("Store Bobble")]
	STORE_BOBBLE,

	[AnalyticsCustomString("Gameover Bobble")]
	GAMEOVER_BOBBLE,

	[AnalyticsCustomString("Gameover Success")]
	GAMEOVER_SUCCESS,

	[AnalyticsCustomString("Gameover Failure")]
	GAMEOVER_FAILURE,
	}

public enum ANALYTICS_EVENT_PARAMETERS {
	[AnalyticsCustomString("Current Level")]
	PLAYER_LEVEL,

	[AnalyticsCustomString("Score")]
	SCORE,

	[AnalyticsCustomString("Lifetime App Launches")]
	LIFETIME_APP_LAUNCHES,

	[AnalyticsCustomString("Load Time in secs")]
	LOAD_TIME,

	[AnalyticsCustomString("Network Connection")]
	NETWORK_CONNECTION_TYPE,

	[AnalyticsCustomString("Time Since Install in Mins")]
	TUTORIAL_TIME_SINCE_FIRST_APP_LAUNCH,

	[AnalyticsCustomString("Time since App Launch in mins")]
	SINGLEPLAYER_START_TIME_SINCE_APP_LAUNCH,

	[AnalyticsCustomString("Source Screen")]
	SOURCE_SCREEN,

	[AnalyticsCustomString("Character Chosen")]
	CHARACTER_CHOSEN,

	[AnalyticsCustomString("Length of Game Run in Secs")]
	GAME_LENGTH_WITH_PAUSE,

	[AnalyticsCustomString("Revives")]
	REVIVE_COUNT,

	[AnalyticsCustomString("Phrase to be Collected")]
	WORD_COLLECTED,

	[AnalyticsCustomString("Percentage Letters Collected")]
	PERCENT_WORD_COLLECTED,

	[AnalyticsCustomString("Pauses")]
	NUMBER_OF_PAUSES,

	[AnalyticsCustomString("Ladoos Collected")]
	LADDOO_COLLECTED,

	[AnalyticsCustomString("Sponsored Collectibles Collected")] 
	SPONSORED_COLLECTIBLE_COLLECTED,

	[AnalyticsCustomString("GameOver Reason")] 
	END_GAME_REASON,

	[AnalyticsCustomString("Time since app launch in mins")] 
	MULTIPLAYER_START_TIME_SINCE_APP_LAUNCH,

	[AnalyticsCustomString("Challenge type")] 
	CHALLENGE_TYPE,

	[AnalyticsCustomString("Nitros Bought")] 
	NITROS_BOUGHT,

	[AnalyticsCustomString("Pokes Pending")] 
	POKES_BEFORE_PLAY,

	[AnalyticsCustomString("Number of players in adda")] 
	PLAYERS_IN_ADDA,

	[AnalyticsCustomString("Player Rank")] 
	MP_RANK,

	[AnalyticsCustomString("Character Type")] 
	CHARACTER_TYPE,

	[AnalyticsCustomString("Try")] 
	TRY,

	[AnalyticsCustomString("Mount Chosen")] 
	MOUNT_CHOSEN,

	[AnalyticsCustomString("Thaalis Missed")] 
	TUTORIAL_THALI_MISSED,

	[AnalyticsCustomString("Jumps")] 
	JUMPS,

	[AnalyticsCustomString("Deaths")] 
	PLAYER_DIE,

	[AnalyticsCustomString("First Fire Deaths")] 
	PLAYER_DIE_ON_FIRST_FIRE,

	[AnalyticsCustomString("P Letter Deaths")] 
	FIRST_LETTER_DEATH,

	[AnalyticsCustomString("R Letter Deaths")] 
	SECOND_LETTER_DEATH,

	[AnalyticsCustomString("O Letter Deaths")] 
	THIRD_LETTER_DEATH,

	[AnalyticsCustomString("Time taken in secs")] 
	TOTAL_TUTORIAL_TIME,

	[AnalyticsCustomString("Time taken in secs")] 
	TIME_TILL_LETTER_COLLECTION,

	[AnalyticsCustomString("Resumes")] 
	NUMBER_OF_RESUMES,

	[AnalyticsCustomString("External Interrupts")] 
	NUMBER_OF_INTERRUPTS,

	[AnalyticsCustomString("Revives")] 
	NUMBER_OF_REVIVES,

	[AnalyticsCustomString("Did Rank Up")] 
	DID_RANK_UP,

	[AnalyticsCustomString("Adda Code")] 
	ADDA_CODE,

	[AnalyticsCustomString("Adda Name")] 
	ADDA_NAME,

	[AnalyticsCustomString("Players in Adda")] 
	NUMBER_OF_PLAYERS,

	[AnalyticsCustomString("User Profile Name")] 
	ADDA_USER_NAME,

	[AnalyticsCustomString("Time left in Challenge in mins")] 
	CHALLENGE_REMAINING_TIME,

	[AnalyticsCustomString("Did watch Ad to Play")] 
	DID_WATCH_AD_TO_PLAY,

	[AnalyticsCustomString("Bot Adda")] 
	BOT_ADDA,

	[AnalyticsCustomString("Length of Game Run in Secs")] 
	MULTIPLAYER_GAME_LENGTH,

	[AnalyticsCustomString("Nitros Used")] 
	NITROS_USED,

	[AnalyticsCustomString("Pokes Suffered")] 
	POKES_SUFFERED,

	[AnalyticsCustomString("Deaths")] 
	MULTIPLAYER_PLAYER_DEATH,

	[AnalyticsCustomString("Did spend notes to Play")] 
	DID_SPEND_NOTES_TO_PLAY,

	[AnalyticsCustomString("Best Score")] 
	BEST_SCORE,

	[AnalyticsCustomString("Challenge End Reason")] 
	CHALLENGE_END_REASON,

	[AnalyticsCustomString("Profile")] 
	ADDA_CREATOR_OR_JOINER,

	[AnalyticsCustomString("Days since Last Open")] 
	LAST_APP_LAUNCH_DAYS,

	[AnalyticsCustomString("Internet Connection Type")]
	INTERNET_CONNECTION_TYPE,

	[AnalyticsCustomString("Today App Launches")]
	TODAY_APP_LAUNCHES,

	[AnalyticsCustomString("Attempts")]
	TUTORIAL_ATTEMPTS,

	[AnalyticsCustomString("Lifetime Starts")]
	GAME_LIFETIME_STARTS,

	[AnalyticsCustomString("Today Starts")]
	GAME_TODAY_STARTS,

	[AnalyticsCustomString("Last Internet Seen in days")]
	LAST_INTERNET_CONNECTION_SEEN_DAYS,

	[AnalyticsCustomString("Session Starts")]
	GAME_PER_SESSION,

	[AnalyticsCustomString("Revives Through")]
	REVIVES_THROUGH,

	[AnalyticsCustomString("Mount Used")]
	MOUNT_USED,

	[AnalyticsCustomString("Phrase Length")]
	PHRASE_LENGTH,

	[AnalyticsCustomString("Letters Collected in Game Run")]
	NUM_LETTERS_COLLECTED_IN_GAME_RUN,

	[AnalyticsCustomString("Pokes")]
	POKES,

	[AnalyticsCustomString("Terrain Sequence")]
	TERRAINS_SEQ,

	[AnalyticsCustomString("Trigger")]
	TRIGGER,

	[AnalyticsCustomString("Action")]
	ACTION,

	[AnalyticsCustomString("Response")]
	RESPONSE,

	[AnalyticsCustomString("Friends Addas")]
	NUM_OTHER_ADDA,

	[AnalyticsCustomString("Play Through")]
	MP_PLAY_THROUGH,

	[AnalyticsCustomString("Adda Type")]
	ADDA_TYPE,

	[AnalyticsCustomString("Game Mode")]
	GAME_MODE,

	[AnalyticsCustomString("Internet Available")]
	INTERNET_AVAILABLE,

	[AnalyticsCustomString("Notifications")]
	NOTIFICATION_COUNT,

	[AnalyticsCustomString("SP Games Played")]
	SP_GAMES_PLAYED,

	[AnalyticsCustomString("MP Games Played")]
	MP_GAMES_PLAYED,

	[AnalyticsCustomString("Profile Exists")]
	ADDA_PROFILE_EXISTS,


	[AnalyticsCustomString("Notes")]
	MP_TOTAL_NOTES,

	[AnalyticsCustomString("Bheem Tutorial Completed")]
	BHEEM_TUTORIAL_COMPLETED,

	[AnalyticsCustomString("Played in Bheem Adda")]
	PLAYED_IN_BHEEM_ADDA,

	[AnalyticsCustomString("Failed")]
	FAILED,

	[AnalyticsCustomString("Profile Created")]
	PROFILE_CREATED,

	[AnalyticsCustomString("Reason")]
	REASON,

	[AnalyticsCustomString("Lifetime Challenges Won")]
	LIFETIME_CHALLENGES_WON,

	[AnalyticsCustomString("Position")]
	POSITION,

	[AnalyticsCustomString("Challenge Active")]
	CHALLENGE_ACTIVE,

	[AnalyticsCustomString("Picture Taken")]
	PICTURE_TAKEN,

	[AnalyticsCustomString("Currency Used")]
	CURRENCY_USED,

	[AnalyticsCustomString("Total Count")]
	TOTAL_COUNT,

	[AnalyticsCustomString("Amount Bought")]
	AMOUNT_BOUGHT,

	[AnalyticsCustomString("Purchase Value")]
	PURCHASE_VALUE,

	[AnalyticsCustomString("Poke Type")]
	POKE_TYPE,

	[AnalyticsCustomString("Sender Position")]
	SENDER_POSITION,

	[AnalyticsCustomString("Receiver Position")]
	RECEIVER_POSITION,

	[AnalyticsCustomString("Pokes on Sender")]
	POKES_ON_SENDER,

	[AnalyticsCustomString("Pokes on Receiver")]
	POKES_ON_RECEIVER,

	[AnalyticsCustomString("SP Tutorial Completed")]
	SP_TUTORIAL_COMPLETED,

	[AnalyticsCustomString("Adda State")]
	ADDA_STATE,

	[AnalyticsCustomString("Inviter MMID")]
	INVITER_MMID,

	[AnalyticsCustomString("Last Tutorial Stage")]
	LAST_TUTORIAL_STAGE,

	[AnalyticsCustomString("Skip Available")]
	SKIP_AVAILABLE,


	[AnalyticsCustomString("Bobble Exists")]
	BOBBLE_EXISTS,

	[AnalyticsCustomString("Lifetime Initiations")]
	LIFETIME_INITIATIONS,

		[AnalyticsCustomString("Today Initiations")]
	TODAY_INITIATIONS,

		[AnalyticsCustomString("Session Initiations")]
	SESSION_INITIATIONS,

		[AnalyticsCustomString("Lifetime Completions")]
	LIFETIME_COMPLETIONS,

		[AnalyticsCustomString("Today Completions")]
	TODAY_COMPLETIONS,

		[AnalyticsCustomString("Session Completions")]
	SESSION_COMPLETIONS,


		[AnalyticsCustomString("Lifetime Purchases")]
	LIFETIME_PURCHASES,

	[AnalyticsCustomString("Lifetime Value")]
	LIFETIME_VALUE,

	[AnalyticsCustomString("Days Since Last Purchase")]
	DAYS_SINCE_LAST_PURCHASE,

	[AnalyticsCustomString("Item Bought")]
	ITEM_BOUGHT,

	[AnalyticsCustomString("Item Description")]
	ITEM_DESCRIPTION,

	[AnalyticsCustomString("Item Price")]
	ITEM_PRICE,

	[AnalyticsCustomString("SKU ID")]
	SKU_ID,

	[AnalyticsCustomString("Domain")]
	DOMAIN,

	[AnalyticsCustomString("Run ID")]
	RUN_ID,

	[AnalyticsCustomString("Distance Since Start")]
	DISTANCE_SINCE_START,

	[AnalyticsCustomString("Experiment ID")]
	EXPERIMENT_ID,

	[AnalyticsCustomString("Attempts for Level")]
	LEVEL_ATTEMPTS,
	
	[AnalyticsCustomString("Watched Video for Letter")]
	WATCHED_VIDEO_FOR_LETTER,

	[AnalyticsCustomString("Score")]
	MULTIPLAYER_TUTORIAL_SCORE,

	[AnalyticsCustomString("Actual Letter Position")]
	ACTUAL_LETTER_POSITION,

	[AnalyticsCustomString("Level Letter Position")]
	LEVEL_LETTER_POSITION,
	
	[AnalyticsCustomString("Level Difficulty")]
	LEVEL_DIFFICULTY,

	[AnalyticsCustomString("Letter")]
	LETTER,

	[AnalyticsCustomString("Death Reason")]
	DEATH_REASON,

	[AnalyticsCustomString("Type")]
	AD_WATCHED_TYPE,

	[AnalyticsCustomString("Laddoos")]
	TOTAL_LADDOOS,

	[AnalyticsCustomString("Reward Name")]
	REWARD_NAME,

	[AnalyticsCustomString("Reward Type")]
	REWARD_TYPE,

	[AnalyticsCustomString("Shown Price")]
	REWARD_SHOWN_PRICE,

	[AnalyticsCustomString("Actual Price")]
	REWARD_ACTUAL_PRICE,

	[AnalyticsCustomString("Sponsored Spawn Count")]
	SPONSORED_SPAWN_COUNT
}

public enum ANALYTICS_STRINGS {
	[AnalyticsCustomString("Die")]
	PLAYER_DIE,

	[AnalyticsCustomString("Quit")]
	PLAYER_QUIT,

	[AnalyticsCustomString("Win")]
	PLAYER_WIN,

	[AnalyticsCustomString("Fire")]
	PLAYER_DIE_FIRE,

	[AnalyticsCustomString("Valley")]
	PLAYER_DIE_VALLEY,

	[AnalyticsCustomString("Challenge End Properly")]
	CHALLENGE_END_PROPERLY,

	[AnalyticsCustomString("Challenge End Abruptly")]
	CHALLENGE_END_ABRUPTLY,

	[AnalyticsCustomString("Cellular Data")]
	CELLULAR_DATA,

	[AnalyticsCustomString("Wifi")]
	WIFI,

	[AnalyticsCustomString("No Internet Connection")]
	NO_INTERNET_CONNECTION,

	[AnalyticsCustomString("Bobble")]
	BOBBLE,

	[AnalyticsCustomString("FB")]
	FB,

	[AnalyticsCustomString("Sponsored")]
	SPONSORED,

	[AnalyticsCustomString("Referral")]
	REFERRAL,

	[AnalyticsCustomString("Purchased")]
	PURCHASED,

	[AnalyticsCustomString("Google")]
	GOOGLE,

	[AnalyticsCustomString("Facebook")]
	FACEBOOK,

	[AnalyticsCustomString("IAP")]
	IAP,

	[AnalyticsCustomString("Locked")]
	LOCKED,

	[AnalyticsCustomString("Daily Reward")]
	DAILY_REWARD,

	[AnalyticsCustomString("None")]
	NONE,

	[AnalyticsCustomString("Ad_")]
	REVIVE_AD,

	[AnalyticsCustomString("Booster_")]
	REVIVE_BOOSTER,

	[AnalyticsCustomString("EarthQuake")]
	POKE_EARTHQUAKE,

	[AnalyticsCustomString("Ulta Pulta")]
	POKE_INVERT,

	[AnalyticsCustomString("Pitchkaari")]
	POKE_PITCHKAARI,

	[AnalyticsCustomString("Tar")]
	POKE_TAR,

	[AnalyticsCustomString("Fog")]
	POKE_FOG,

	[AnalyticsCustomString("Join Bheem")]
	ACTION_JOIN_BHEEM,

	[AnalyticsCustomString("Enter Adda Code")]
	ACTION_ENTER_CODE,

	[AnalyticsCustomString("Close")]
	ACTION_CLOSE,

	[AnalyticsCustomString("Close with MP Unlocked")]
	ACTION_CLOSE_LEVEL_2,

	[AnalyticsCustomString("User Initiated")]
	TRIGGER_USER_INITIATED,

	[AnalyticsCustomString("Forced")]
	TRIGGER_FORCED,

	[AnalyticsCustomString("Launch")]
	ON_LAUNCH,

	[AnalyticsCustomString("Join Full")]
	JOIN_FULL,

	[AnalyticsCustomString("Join Success")]
	JOIN_SUCCESS,

	[AnalyticsCustomString("Incorrect Code")]
	JOIN_INCORRECT,

	[AnalyticsCustomString("Laddoo Locked")]
	LADDOO_LOCKED,
	
	[AnalyticsCustomString("Ad Watch")]
	THROUGH_AD,

	[AnalyticsCustomString("Notes")]
	THROUGH_NOTES,

	[AnalyticsCustomString("Organic")]
	THROUGH_ORGANIC,

	[AnalyticsCustomString("Bheem")]
	BHEEM,

	[AnalyticsCustomString("Friends")]
	FRIENDS,

	[AnalyticsCustomString("Low End")]
	LOW_END,

	[AnalyticsCustomString("High End")]
	HIGH_END,

	[AnalyticsCustomString("x86")]
	X86,

	[AnalyticsCustomString("ARM")]
	ARM,

	[AnalyticsCustomString("Singleplayer")]
	GAMEMODE_SINGLEPLAYER,

	[AnalyticsCustomString("Multiplayer")]
	GAMEMODE_MULTIPLAYER,

	[AnalyticsCustomString("Yes")]
	YES,

	[AnalyticsCustomString("No")]
	NO,

	[AnalyticsCustomString("Max Adda Limit")]
	MAX_ADDA_LIMIT,

	[AnalyticsCustomString("Request Failed")]
	REQUEST_FAILED,

	[AnalyticsCustomString("Wrong Code")]
	WRONG_CODE,

	[AnalyticsCustomString("Adda Full")]
	ADDA_FULL,

	[AnalyticsCustomString("Video")]
	VIDEO,

	[AnalyticsCustomString("Notes")]
	NOTES,

	[AnalyticsCustomString("Poke Limit Reached")]
	POKE_LIMIT_REACHED,

	[AnalyticsCustomString("Join")]
	ACTION_JOIN,

	[AnalyticsCustomString("Link")]
	ACTION_CLICK_LINK,

	[AnalyticsCustomString("Start")]
	START,

	[AnalyticsCustomString("Thaalis")]
	THAALIS,

	[AnalyticsCustomString("Fire")]
	FIRE,

	[AnalyticsCustomString("Letters")]
	LETTERS,

	[AnalyticsCustomString("Tutorial")]
	GAMEMODE_TUTORIAL,

	[AnalyticsCustomString("Character")]
	TRIGGER_CHARACTER,

	[AnalyticsCustomString("Mount")]
	TRIGGER_MOUNT,

	[AnalyticsCustomString("Letter")]
	TRIGGER_LETTER,

	[AnalyticsCustomString("MP Play")]
	TRIGGER_MP_PLAY,

	[AnalyticsCustomString("Nitro")]
	TRIGGER_NITRO,

	[AnalyticsCustomString("Poke")]
	TRIGGER_POKE,

	[AnalyticsCustomString("SP Revive")]
	TRIGGER_REVIVE,

	[AnalyticsCustomString("Note")]
	TRIGGER_NOTE,

	[AnalyticsCustomString("Laddoo")]
	TRIGGER_LADDOO,

	[AnalyticsCustomString("Mystery Box")]
	TRIGGER_MYSTERY_BOX,

	[AnalyticsCustomString("Settings")]
	TRIGGER_SETTINGS,

	[AnalyticsCustomString("Laddoo Bank Video")]
	LADDOO_BANK
}
			
public enum ANALYTICS_USER_PROPERTIES {
	[AnalyticsCustomString("Current Level")]
	CURRENT_RANK,

	[AnalyticsCustomString("User MM Id")]
	MMID,	

	[AnalyticsCustomString("Store")]
	INSTALLER_PACKAGE,

	[AnalyticsCustomString("Lifetime App Launches")]
	LIFETIME_APP_LAUNCH_COUNT,

	[AnalyticsCustomString("Lifetime in Days")]
	LIFETIME_APP_LAUNCH_DAYS,

	[AnalyticsCustomString("User Days")]
	LIFETIME_APP_USER_DAYS,

	[AnalyticsCustomString("SP Games Played")]
	SP_GAMES_PLAYED,

	[AnalyticsCustomString("MP Games Played")]
	MP_GAMES_PLAYED,
	
	[AnalyticsCustomString("Lifetime Ads Watched")]
	ADS_WATCHED,

	[AnalyticsCustomString("Build Tags")]
	BUILD_TAGS,

	[AnalyticsCustomString("Screen Specs")]
	SCREEN_INFO,

	[AnalyticsCustomString("Adda Count")]
	ADDA_COUNT,

	[AnalyticsCustomString("Pre Amplitude User")]
	EX_AMPLITUDE,


	[AnalyticsCustomString("Lifetime Challenges Won")]
	LIFETIME_CHALLENGES_WON,

	[AnalyticsCustomString("Lifetime Purchases with Real Money")]
	LIFETIME_PURCHASES_WITH_REAL_MONEY,

	[AnalyticsCustomString("Multiplayer Unlocked")]
	MULTIPLAYER_UNLOCKED,

	[AnalyticsCustomString("Last Internet Connection Type")]
	LAST_INTERNET_CONNECTION_TYPE,

	[AnalyticsCustomString("Notes")]
	NOTES,

	[AnalyticsCustomString("Laddoos")]
	LADDOOS,

	[AnalyticsCustomString("Daily Rewards")]
	DAILY_REWARDS,

	[AnalyticsCustomString("Storage Available (in KB)")]
	STORAGE_AVAILABLE,

	[AnalyticsCustomString("Install Count")]
	INSTALL_COUNT,

	[AnalyticsCustomString("Apps Installed")]
	INTERESTING_APPS_INSTALLED,

	[AnalyticsCustomString("Google Play Service Version Code")]
	GOOGLE_PLAY_SERVICES_VERSIONCODE,

	[AnalyticsCustomString("Language Selected")]
	LANGUAGE_SELECTED
}

/// <summary>
/// Hands the analytics events that the builders make on to the game's own analytics log: the
/// event's name, then each parameter under its analytics label.
/// </summary>
public class AmplitudeManager : MonoBehaviour
{
	void Awake()
	{
		SimpleEventManager.RegisterForEvent(GameEvents.Analytics_On_SinglePlayer_GameOver, data => LogEvent(GameEvents.Analytics_On_SinglePlayer_GameOver, data));
	}

	static void LogEvent(GameEvents gameEvent, object data)
	{
		System.Collections.Generic.Dictionary<string, object> eventObject = new System.Collections.Generic.Dictionary<string, object> { { "cat", "analytics" }, { "act", gameEvent.ToString() } };
		foreach (System.Collections.Generic.KeyValuePair<ANALYTICS_EVENT_PARAMETERS, object> parameter in (System.Collections.Generic.Dictionary<ANALYTICS_EVENT_PARAMETERS, object>)data)
		{
			eventObject[parameter.Key.ToCustomStr()] = parameter.Value;
		}
		CustomAnalytics.LogEventObject(eventObject);
	}
}
