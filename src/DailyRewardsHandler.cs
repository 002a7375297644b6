/*
 * Runs the daily reward carousel: one item per day, unlocked in order. The unlocked index, the
 * claimed index, the unlock time and a first-showing flag are kept in persistent preferences.
 * Awake gathers the carousel items and the stored index; menu and game-over events then call
 * HandleDailyRewardsScreen. On a due day that method advances the index, selects that day's
 * character, stamps the time, schedules three reminder notifications and opens the panel. Opening
 * the panel builds the item layout, and each item the carousel centres flows through
 * HandleItemSelected to pick the Play, Try, Unlock or coupon buttons, while static methods answer
 * lookups by day item through the single live instance.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

/// <summary>
/// Keeps one live instance in _instance, set in Awake, so the static queries answer for the most
/// recently awakened handler and return a neutral value while none exists.
/// </summary>
public class DailyRewardsHandler : MonoBehaviour {

	private static DailyRewardsHandler _instance;
	public GameObject _PanelRef;

	public Text _DescTextRef;

	public Button _BtnHome;
	public Button _BtnPlay;
	public Button _BtnTry;
	public Button _BtnTryLater;
	public Button _BtnUnlock;
	public Button _BtnClaimCouponNoInternet;
	public Button _BtnClaimCoupon;

	public Text _TxtEnableInternet;



	public AddNewItemToCarousel _AddCarouselItemToHome;

	public GameObject _PanelD0;
	public Text _PanelD0Text;
	public Text _PanelDEText;

	public CarouselHandler _CarouselHandler;

	public UnityBridge _UnityBridgeRef;

	public GameObject _GG_NoAdUnit;

	private bool _ShowCoupons;

	public int _TotalRewards = 7;

	/// <summary>
	/// Invoked with true when the panel opens and with false when ShowHomeScreen closes it; only
	/// one listener is held, and a new registration replaces the old one.
	/// </summary>
	private static Action<bool> _onDailyRewardsShownCallback;

	/// <summary>
	/// Persisted keys: the index of the last unlocked day, the last claimed day, the local time of
	/// the last unlock as invariant-culture text, and a flag whose presence alone marks the first
	/// showing as done.
	/// </summary>
	static string _DR_KEY_REWARD_UNLOCKED = "DR_KEY_REWARD_UNLOCKED";
	static string _DR_KEY_REWARD_CLAIMED = "DR_KEY_REWARD_CLAIMED";
	static string _DR_KEY_LAST_UNLOCKED_TIME = "DR_KEY_LAST_UNLOCKED_TIME";
	static string _DR_KEY_SHOWD0 = "DR_KEY_SHOWD0";

	static string _ANALYTICS_DAILY_REWARDS_SCREEN = "DailyRewards";
	static string _ANALYTICS_PLAY_AS_FIRST_TIME = "PlayAs:FirstTime";
	static string _ANALYTICS_PLAY_AS_SELECTED = "PlayAs:Selected";
	static string _ANALYTICS_PLAY_AS_SWITCH = "PlayAs:Switch";

	public string _TxtUnlockTomorrow = "Unlock Tomorrow";
	public string _TxtUnlockAfterDays = "Unlock in {x} days";

	/// <summary>
	/// Reminder delays in hours after an unlock; HandleNotifications converts them to milliseconds
	/// in an int, e.g. 25 h gives 90,000,000 ms, so only values up to 596 hours fit.
	/// </summary>
	public uint _FirstReminderInterval = 25;
	public uint _SecondReminderInterval = 49;
	public uint _ThirdReminderInterval = 97;

	/// <summary>
	/// Three reminders for one day, sent after the first, second and third interval.
	/// </summary>
	[Serializable]
	public struct DailyNotificationProps
	{
		public LocalNotificationProps _First;
		public LocalNotificationProps _Second;
		public LocalNotificationProps _Third;
	}
	
	/// <summary>
	/// Texts and an optional image resource for one reminder; an empty image name sends an empty
	/// image path.
	/// </summary>
	[Serializable]
		public struct LocalNotificationProps
	{
		public string _Title;
		public string _Body;

		public string _ImageName;
	}

	/// <summary>
	/// One entry per day, read at the index of the next day to unlock, so entry 1 holds the
	/// reminders scheduled right after day 0 is unlocked.
	/// </summary>
	public DailyNotificationProps[] _NotificationProps;

	/// <summary>
	/// Item of the current unlocked day, the one that gets the Play button; null before the first
	/// unlock, and it keeps its last value once every item is done.
	/// </summary>
	private DailyRewardInfo _nextRewardInfo;

	/// <summary>
	/// Zero-based index of the newest unlocked day: -1 means none yet, and a value equal to the
	/// item count means every item is unlocked. Awake replaces the initializer with the stored
	/// value.
	/// </summary>
	private int _LastRewardUnlocked = 1;

	private bool _isDailyRewardsInitialized = false;

	/// <summary>
	/// Item the carousel currently centres on, used by Play, Try and the unlock countdown.
	/// </summary>
	private DailyRewardInfo _lastSelectedItemRef = null;
	private CarouselItem[] _itemList;
	
	/// <summary>
	/// Overlay whose animation length delays the ad fetch in ShowAdAfterOverlay.
	/// </summary>
	public GameObject _Overlay;

	
	// The two parameters added here are -
	// latestReward - denoting the latest day that has been unlocked
	// reuse - this is true when the action is called multiple times in a row (this is to handled the case where the item has already been added to the home panel and we need to clean up the old item before adding it again)
	public delegate void AddNewItemToCarousel(int nextReward, bool reuse);

	

	/// <summary>
	/// Asks whether the screen would open now; false while no handler has awoken.
	/// </summary>
	public static bool WillShowDailyRewards()
	{
		if (_instance == null)
		{
			return false;
		}
		return _instance.ShouldShowDailyRewards();
	}

	/// <summary>
	/// Sets the coupon flag and shows the enable-internet hint; item coupons follow the flag only
	/// when the layout is next built and an item is next selected.
	/// </summary>
	public static void EnableCouponMode(bool state)
	{
		if (_instance == null)
		{
			return;
		}
		_instance._ShowCoupons = state;
		_instance._TxtEnableInternet.gameObject.SetActive(state);
	}

	public static bool IsDailyRewardsScreenActive()
	{
		if (_instance == null)
		{
			return false;
		}
		return _instance._PanelRef.activeSelf;
	}

	public static void SetDailyRewardsShownCallback(Action<bool> callback)
	{
		_onDailyRewardsShownCallback = callback;
	}

	/// <summary>
	/// Taken from the player object in Awake and used for every character switch in this class.
	/// </summary>
	private CharacterSwitcher _characterSwitcherRef;

	/// <summary>
	/// Picks a random unlocked item. Random.Range with ints excludes its upper bound, so with
	/// _LastRewardUnlocked at 3 the index is 0, 1 or 2, and a draw past the list is clamped to the
	/// last item. Returns NONE while the index is below 1 or the item has no DailyRewardInfo.
	/// </summary>
	public static UnlockReward GetRandomD7UnlockedCharacter( )
	{
		if (_instance == null || _instance._LastRewardUnlocked < 1)
		{
			return UnlockReward.NONE;
		}
		CarouselItem chosenItem = null;
		if (_instance._LastRewardUnlocked < 2)
		{
			chosenItem = _instance._itemList[0];
		}
		else
		{
			// Choose a random item from the unlocked ones
			int rand = UnityEngine.Random.Range(0, _instance._LastRewardUnlocked);
			if (rand >= _instance._itemList.Length)
			{
				rand = _instance._itemList.Length - 1;
			}
			chosenItem = _instance._itemList[rand];
		}
		
		DailyRewardInfo drInfo = chosenItem.gameObject.GetComponent<DailyRewardInfo>();
		if (drInfo == null )
		{
			return UnlockReward.NONE;
		}
		return drInfo._UnlockReward;
	}

	/// <summary>
	/// Maps a reward to the character of the first item whose DailyRewardInfo carries that reward;
	/// NONE before any unlock or without a match.
	/// </summary>
	public static PlayableCharacter GetPlayabaleCharacterForD7Reward(UnlockReward unlockReward )
	{
		if (_instance == null || _instance._LastRewardUnlocked < 0)
		{
			return PlayableCharacter.NONE;
		}

		DailyRewardInfo drInfo = _instance.FindDailyRewardInfoForUnlockReward( unlockReward );
		if (drInfo == null )
		{
			return PlayableCharacter.NONE;
		}
		return drInfo._Character;
	}

	/// <summary>
	/// True when any carousel item carries this character.
	/// </summary>
	public static bool IsPlayableCharacterD7( PlayableCharacter pChar )
	{
		if (_instance == null )
		{
			return false;
		}

		DailyRewardInfo drInfo = _instance.FindDailyRewardInfoForPlayableCharacter( pChar );
		if (drInfo == null )
		{
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Goes through the character, so a reward with no item yields NONE, which then counts only if
	/// some item carries NONE.
	/// </summary>
	public static bool IsUnlockRewardD7( UnlockReward u )
	{
		if (_instance == null )
		{
			return false;
		}

		PlayableCharacter pChar = GetPlayabaleCharacterForD7Reward( u );
		return IsPlayableCharacterD7( pChar );
	}

	public static string GetDescriptionForD7Reward(UnlockReward unlockReward )
	{
		if (_instance == null || _instance._LastRewardUnlocked < 0)
		{
			return string.Empty;
		}
		
		DailyRewardInfo drInfo = _instance.FindDailyRewardInfoForUnlockReward( unlockReward );
		if (drInfo == null )
		{
			return string.Empty;
		}
		return drInfo._TextDescription;
	}
	
	public static string GetDescriptionForD7Character(PlayableCharacter playableCharacter )
	{
		if (_instance == null || _instance._LastRewardUnlocked < 0)
		{
			return string.Empty;
		}
		
		DailyRewardInfo drInfo = _instance.FindDailyRewardInfoForPlayableCharacter( playableCharacter );
		if (drInfo == null )
		{
			return string.Empty;
		}
		return drInfo._TextDescription;
	}
		
	/// <summary>
	/// Returns the current text of the item's name label rather than a stored string.
	/// </summary>
	public static string GetNameForD7Character(PlayableCharacter playableCharacter )
	{
		if (_instance == null || _instance._LastRewardUnlocked < 0)
		{
			return string.Empty;
		}
		
		DailyRewardInfo drInfo = _instance.FindDailyRewardInfoForPlayableCharacter( playableCharacter );
		if (drInfo == null )
		{
			return string.Empty;
		}
		return drInfo._CharacterName.text;
	}

	/// <summary>
	/// Order matters here: the home screen is shown first so the panel starts hidden, and the item
	/// list is gathered before the carousel callback or any event can index it.
	/// </summary>
	void Awake()
	{
		_instance = this;
		_characterSwitcherRef = PlayerUtil.ThePlayer().GetComponent<CharacterSwitcher>();
		_isDailyRewardsInitialized = false;
		_LastRewardUnlocked = -1;
		ShowHomeScreen();
		AttachGreedyGamesToHomebutton();
		SetSidePanels(false, false);
		GetAllCarouselItems();

		_LastRewardUnlocked = GetLastRewardUnlocked();

		// The start screen calls UnlockedOnSameDay to re-add today's item to the home panel when
		// it opens on the day of an unlock.
		StartScreenHandler._OnD7CharacterAvailability = UnlockedOnSameDay;


		_CarouselHandler._ThrottleStrongly = false;

		// Each time the carousel centres an item, its DailyRewardInfo drives the text and buttons;
		// items without one are ignored.
		_CarouselHandler._OnNewItemInCenter = (CarouselItem it) => {
			DailyRewardInfo drInfo = it.GetComponent<DailyRewardInfo>();
			if ( drInfo != null )
			{
				HandleItemSelected( drInfo );
			}
		};

		// First-time players get the screen from game over; ShowD7FromGameOver deregisters itself
		// after doing so.
		SimpleEventManager.RegisterForEvent( GameEvents.Game_Over_Show, ShowD7FromGameOver);

		_lastSelectedItemRef = null;
		_forcedMode = false;
		_fromEndScreen = false;

		// Returning to the start screen re-checks whether a day is due; _fromEndScreen is cleared
		// so closing the panel does not ask the game-over screen to go home.
		SimpleEventManager.RegisterForEvent( GameEvents.Main_Menu_Shown, ()=>{
			_fromEndScreen = false;
			HandleDailyRewardsScreen();
		});
		SimpleEventManager.RegisterForEvent( GameEvents.Start_Screen_From_GO_And_Pause, ()=>{
			_fromEndScreen = false;
			HandleDailyRewardsScreen();
		});

		InitializeAnalyticsPlayCounters();

		RegisterAnalyticEvents();
	}

	/// <summary>
	/// True while a just-unlocked item is forced on the player: Home is hidden, back does nothing,
	/// and earlier items offer Try Later instead of Try.
	/// </summary>
	private bool _forcedMode;

	/// <summary>
	/// Set when the screen was opened from game over, so ShowHomeScreen also sends the game-over
	/// screen home.
	/// </summary>
	private bool _fromEndScreen;

	public HomeFromGetFree _ClickGetFree;

	/// <summary>
	/// Called from OnPlayClicked after the character is selected, when assigned.
	/// </summary>
	public delegate void HomeFromGetFree();

	/// <summary>
	/// Acts only until the first showing is recorded; after handling it once, the game-over hook is
	/// removed so later game overs do not reopen the screen.
	/// </summary>
	private void ShowD7FromGameOver()
	{
		if ( IsFirstTime() )
		{
			_fromEndScreen = true;

			HandleDailyRewardsScreen();

			SimpleEventManager.DeRegisterForEvent( GameEvents.Game_Over_Show, ShowD7FromGameOver);
		}
	}

	/// <summary>
	/// While true, HandleItemSelected ignores centred items until the intended one arrives; set by
	/// InitializeDailyRewards.
	/// </summary>
	private bool _FirstTimeClamp;

	/// <summary>
	/// False until an item is first added to the home panel, then passed as the reuse flag so later
	/// adds clean up the earlier one.
	/// </summary>
	private bool _DidAddCarouselItemToHome ;

	/// <summary>
	/// Compares the selected item's CarouselItem with the first entry of _itemList; false when
	/// nothing is selected.
	/// </summary>
	private bool IsCurrentSelectedItemFirst()
	{
		if ( _lastSelectedItemRef == null )
		{
			return false;
		}

		if ( _lastSelectedItemRef.GetComponent<CarouselItem>() == _itemList[0] )
		{
			return true;
		}
		return false;
	}

	private bool IsCurrentSelectedItemLast()
	{
		if ( _lastSelectedItemRef == null )
		{
			return false;
		}

		if ( _lastSelectedItemRef.GetComponent<CarouselItem>() == _itemList[_itemList.Length-1] )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The panel shows for either end; the start text shows only for first alone and the end text
	/// only for last alone, so passing both shows the panel with neither text.
	/// </summary>
	private void SetSidePanels(bool first, bool last )
	{
		_PanelD0.SetActive( first || last );
		_PanelD0Text.gameObject.SetActive( first && ! last );
		_PanelDEText.gameObject.SetActive( ! first && last );
	}

	/// <summary>
	/// A day count of zero or less covers the same day and also the -1 returned when no unlock time
	/// is stored, and the stored index must name a real item.
	/// </summary>
	private void UnlockedOnSameDay()
	{
		if ( GetNumberOfDaysSinceLastUnlocked() <= 0 && GetLastRewardUnlocked() >= 0 && GetLastRewardUnlocked() < _itemList.Length )
		{
			_AddCarouselItemToHome( GetLastRewardUnlocked(), _DidAddCarouselItemToHome );
			_DidAddCarouselItemToHome = true;
		}
	}

	// ANALYTICS

	Dictionary<PlayableCharacter, int> _characterPlayCount = new Dictionary<PlayableCharacter, int>();
	/// <summary>
	/// Seeds a zero play count for fourteen characters; Dictionary.Add throws on a duplicate key,
	/// so this runs once per instance, from Awake.
	/// </summary>
	private void InitializeAnalyticsPlayCounters()
	{
		_characterPlayCount.Add( PlayableCharacter.AMITABH, 0 );
		
		_characterPlayCount.Add( PlayableCharacter.DEEPIKA, 0 );
		
		_characterPlayCount.Add( PlayableCharacter.KATRINA, 0 );
		
		_characterPlayCount.Add( PlayableCharacter.RAJNI, 0 );
		
		_characterPlayCount.Add( PlayableCharacter.SALMAN, 0 );
		
		_characterPlayCount.Add( PlayableCharacter.SRK, 0 );
		
		_characterPlayCount.Add( PlayableCharacter.SUNNY, 0 );
		
		_characterPlayCount.Add( PlayableCharacter.SACHIN, 0 );
		
		_characterPlayCount.Add( PlayableCharacter.SANIA, 0 );
		
		_characterPlayCount.Add( PlayableCharacter.MARY, 0 );
		
		_characterPlayCount.Add( PlayableCharacter.BOLT, 0 );
		
		_characterPlayCount.Add( PlayableCharacter.NEHWAL, 0 );
		
		_characterPlayCount.Add( PlayableCharacter.MESSI, 0 );
		
		_characterPlayCount.Add( PlayableCharacter.DHONI, 0 );
	}
	
	/// <summary>
	/// Linear search returning the first match; the lambda dereferences each item's
	/// DailyRewardInfo, so every item is expected to carry one.
	/// </summary>
	private DailyRewardInfo FindDailyRewardInfoForUnlockReward(UnlockReward ur )
	{

		int index = Array.FindIndex(_itemList, x=> x.gameObject.GetComponent<DailyRewardInfo>()._UnlockReward == ur);
		if ( index < 0 )
		{
			return null;
		}
		CarouselItem ciRef = _instance._itemList[index];
		return ciRef.gameObject.GetComponent<DailyRewardInfo>();
	}

	/// <summary>
	/// Unlike the reward lookup, this returns null when the item list has not been gathered yet.
	/// </summary>
	private DailyRewardInfo FindDailyRewardInfoForPlayableCharacter(PlayableCharacter pChar )
	{
		if ( _itemList == null )
		{
			return null;
		}
		int index = Array.FindIndex(_itemList, x=> x.gameObject.GetComponent<DailyRewardInfo>()._Character == pChar);
		if ( index < 0 )
		{
			return null;
		}
		CarouselItem ciRef = _instance._itemList[index];
		return ciRef.gameObject.GetComponent<DailyRewardInfo>();
	}

	private void RegisterAnalyticEvents()
	{
		SimpleEventManager.RegisterForEvent( GameEvents.GamePlay_Started, ()=>{
			PlayableCharacter pChar = NewStoreManager.GetSelectedPlayableCharacter();
			if ( pChar >= PlayableCharacter.MESSI && pChar <= PlayableCharacter.NEHWAL )
			{
			}
		});
	}

	/// <summary>
	/// Reports the day about to be unlocked, at index plus one because HandleDailyRewardsScreen
	/// increments afterwards, with the whole days since the previous unlock; skipped on the first
	/// showing.
	/// </summary>
	private void AnalyticsHook()
	{
		if ( ! IsFirstTime() && _LastRewardUnlocked >= -1 && _LastRewardUnlocked < 13 )
		{
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("DailyRewards:" + _itemList[ _LastRewardUnlocked + 1].GetComponent<DailyRewardInfo>()._Character.ToString() + ":Unlocked:", GetNumberOfDaysSinceLastUnlocked() );
		}
	}
	

	/// <summary>
	/// Unless the tutorial runs, a due day makes a returning player advance _LastRewardUnlocked by
	/// one and store it, then selects that item's character. The first-time flag and time are then
	/// stored, reminders scheduled and the panel opened. Example: a fresh install keeps -1 on the
	/// first showing, so nothing is forced and item 0 is centred; on the next due day -1 becomes 0
	/// and item 0's character is granted and forced.
	/// </summary>
	private void HandleDailyRewardsScreen()
	{
		if ( TutorialModeManager.IsTutorialEnabled() )
		{
			return;
		}

		if ( ShouldShowDailyRewards() )
		{
			AnalyticsHook();

			EnableHomeButton(true);

			if ( ! IsFirstTime() )
			{
				// lr starts as the claimed index and is replaced only in the in-range branch.
				int lr = GetLastRewardClaimed();
				_LastRewardUnlocked++;
				SetLastRewardUnlocked( _LastRewardUnlocked );

				// Once the index passes the last item, the daily character is no longer granted;
				// the previously selected character is demoted to AVAILABLE_UNSELECTED and the fixed fallback
				// character is selected and set to SELECTED instead.
				if ( _LastRewardUnlocked < _itemList.Length )
				{
					lr = _LastRewardUnlocked;
					SetLastRewardClaimed(lr);

					DailyRewardInfo drInfo = _itemList[lr].GetComponent<DailyRewardInfo>();
					NewStoreManager.SetPlayableCharacterStatus(drInfo._Character, PlayableCharacterStatus.SELECTED);
					// SELECT
					_characterSwitcherRef.SelectCharacter(drInfo._Character, false);
					PlayerAnimationController.ResetPlayerForHome();
				}
				else
				{
					// Select the card character item
					PlayableCharacter pChar = NewStoreManager.GetSelectedPlayableCharacter();
					NewStoreManager.SetPlayableCharacterStatus(pChar, PlayableCharacterStatus.AVAILABLE_UNSELECTED);
					_characterSwitcherRef.SelectCharacter(PlayableCharacter.BARFILA_BHEEM, true);
					NewStoreManager.SetPlayableCharacterStatus(PlayableCharacter.BARFILA_BHEEM, PlayableCharacterStatus.SELECTED);
				}
			}

			// Stored after the increment so IsFirstTime still answers true throughout the branch
			// above on the first showing.
			SetFirstTimeComplete();
			// The unlock time is stored as local DateTime text in the invariant culture, so a
			// change of the device clock between save and load can shift the day count.
			SetLastUnlockedTime();


			// Runs after the increment and time stamp so the reminders target the day after the
			// new one.
			HandleNotifications();

			// On the first showing the index is still -1, so nothing is forced and Home stays
			// available.
			if ( _LastRewardUnlocked >= 0 && _LastRewardUnlocked < _itemList.Length )
			{
				// The newly unlocked item must be shown on the home panel
				_forcedMode = true;
				EnableHomeButton(false);
				_AddCarouselItemToHome(_LastRewardUnlocked, _DidAddCarouselItemToHome);
				_DidAddCarouselItemToHome = true ;
			}

			ShowDailyRewardScreen();
			
			
		}
	}

	/// <summary>
	/// Writes the flag once; later calls find the key and return.
	/// </summary>
	private void SetFirstTimeComplete()
	{
		if ( ZPlayerPrefs.HasKey( _DR_KEY_SHOWD0) )
		{
			return;
		}
		ZPlayerPrefs.SetInt(_DR_KEY_SHOWD0, 1);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Logs a scheduled-notification event to Google Analytics, then hands the request to the
	/// native bridge.
	/// </summary>
	private void ScheduleLocalNotification(int id, int delayMs, string title, string body, string ticker, string icon, string image, string buttonCopy, string gaTrackingLabel, string gaPropertyID )
	{
		GoogleAnalyticsV4.getInstance().LogEvent("PN", "scheduled", gaTrackingLabel, 1);
		_UnityBridgeRef.ScheduleLocalNotification(id, delayMs, title, body, ticker, icon, image, buttonCopy, false, gaTrackingLabel, gaPropertyID);
	}

	private void HandleNotifications()
	{
		// The schedule for the next day is read at index _LastRewardUnlocked + 1, so this guard
		// keeps that index inside _NotificationProps; with one entry a day, the last day schedules
		// nothing.
		if ( _LastRewardUnlocked >= _NotificationProps.Length - 1 )
		{
			Debug.LogWarning("Scheduling notifications after D14 and later is not implemented");
			return;
		}
		// Hours to milliseconds: 49 h gives 176,400,000 and 97 h gives 349,200,000, both within
		// int.
		int firstReminderTime = (int)_FirstReminderInterval * 60 * 60 * 1000 ;
		int secondReminderTime = (int) _SecondReminderInterval * 60 * 60 * 1000 ;
		int thirdReminderTime = (int) _ThirdReminderInterval * 60 * 60 * 1000;
		DailyNotificationProps p = _NotificationProps[_LastRewardUnlocked + 1];

		string firstImagePath = string.Empty;
		byte[] firstImageBytes = null;
		// Image bytes come from TextAsset resources loaded here, before the background work, since
		// Unity's Resources API is used from the main thread; without a name the path stays empty.
		if ( p._First._ImageName != null && p._First._ImageName.Length > 0 )
		{
			firstImageBytes = Resources.Load<TextAsset>(p._First._ImageName).bytes;
			firstImagePath = Application.persistentDataPath + "/" + "d7_notif1" + ".jpg";
		}

		string secondImagePath = string.Empty;
		byte[] secondImageBytes = null;
		if ( p._Second._ImageName != null && p._Second._ImageName.Length > 0 )
		{
			secondImageBytes = Resources.Load<TextAsset>(p._Second._ImageName).bytes;
			secondImagePath = Application.persistentDataPath + "/" + "d7_notif2" + ".jpg";

		}

		string thirdImagePath = string.Empty;
		byte[] thirdImageBytes = null;
		if ( p._Third._ImageName != null && p._Third._ImageName.Length > 0 )
		{
			thirdImagePath = Application.persistentDataPath + "/" + "d7_notif3" + ".jpg";
			thirdImageBytes = Resources.Load<TextAsset>(p._Third._ImageName).bytes;
		}

		

		string buttonCopy = "Play Chhota Bheem Game";

		// Files are written on a background queue, and scheduling is queued to the foreground only
		// after the writes, so each image exists before its notification is scheduled.
		ThreadingUtils.RunOnBackgroundQueue(()=>{

			if ( firstImageBytes != null )
			{
				File.WriteAllBytes(firstImagePath, firstImageBytes );
			}

			if ( secondImageBytes != null )
			{
				File.WriteAllBytes(secondImagePath, secondImageBytes );
			}

			if ( thirdImageBytes != null )
			{
				File.WriteAllBytes(thirdImagePath, thirdImageBytes );
			}

			ThreadingUtils.RunOnForegroundQueue(()=>{

				// Fixed ids 1 to 3, one per reminder; each title also serves as the ticker text.
				ScheduleLocalNotification(1, firstReminderTime, p._First._Title, p._First._Body, p._First._Title,
				                          "small_icon", firstImagePath, buttonCopy, "daily_notif1",
				                          GoogleAnalyticsV4.GAPropertyID());
				ScheduleLocalNotification(2, secondReminderTime, p._Second._Title, p._Second._Body, p._Second._Title,
				                          "small_icon", secondImagePath, buttonCopy, "daily_notif2",
				                          GoogleAnalyticsV4.GAPropertyID());
				ScheduleLocalNotification(3, thirdReminderTime, p._Third._Title, p._Third._Body, p._Third._Title,
				                          "small_icon", thirdImagePath, buttonCopy, "daily_notif3",
				                          GoogleAnalyticsV4.GAPropertyID());
			});

		});


		// This indexes _itemList with the next day, so it relies on _NotificationProps being no
		// longer than _itemList.
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("DailyRewards:" + _itemList[ _LastRewardUnlocked + 1].GetComponent<DailyRewardInfo>()._Character.ToString() + ":PN:Scheduled" );
	}

	/// <summary>
	/// Shows or hides Home and sets what back does: return home when enabled, nothing when disabled
	/// so forced mode cannot be dismissed. The active flag is set true either way.
	/// </summary>
	private void EnableHomeButton(bool state)
	{
		if ( _BtnHome != null )
		{
			_BtnHome.gameObject.SetActive(state);
		}
		BackButtonHandler.IsDailyRewardsScreenActive = true;

		if ( state )
		{
			BackButtonHandler.forDailyRewardsScreen = ()=>{
				BackButtonHandler.IsDailyRewardsScreenActive = false;
				ShowHomeScreen();
			};
		}
		else
		{
			BackButtonHandler.forDailyRewardsScreen = ()=>{
				
			};
		}
	}


	/// <summary>
	/// Each Home click logs impression counts and fetches a main-screen ad unit when ads may be
	/// shown.
	/// </summary>
	void AttachGreedyGamesToHomebutton()
	{
		_BtnHome.onClick.AddListener(delegate {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:TotalImp:Float:MainScreen",1);
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:TotalImpSum",1);
			if (CBHAGreedyGamesHandler.CanShowGreedyAds() ) 
			{
				CBHAGreedyGamesHandler.FetchGreedyAdUnit(GreedyAds.MAIN_SCREEN);
			}
		});
	}


	/// <summary>
	/// Common closing path for Home, back, Play and Try: hides the panel, reports false to the
	/// shown callback, leaves forced mode and clears floating ad heads.
	/// </summary>
	public void ShowHomeScreen()
	{
		if ( _fromEndScreen)
		{
			GameOverManager goRef = GameManager.Instance.gameObject.GetComponent<GameOverManager>();
			goRef.ShowHome();
		}

		if ( _PanelRef != null )
		{
			_PanelRef.SetActive(false);
		}

		if ( _onDailyRewardsShownCallback != null )
		{
			_onDailyRewardsShownCallback(false);
		}

		_forcedMode = false;
		BackButtonHandler.IsDailyRewardsScreenActive = false;

		CBHAGreedyGamesHandler.RemoveAllGreedyAdHeads();
	}



	/// <summary>
	/// Grants the centred character: marks it SELECTED, switches the player to it, resets the home
	/// pose and closes the panel. Needs a selected item, since _lastSelectedItemRef is
	/// dereferenced.
	/// </summary>
	public void OnPlayClicked()
	{
		NewStoreManager.SetPlayableCharacterStatus(_lastSelectedItemRef._Character, PlayableCharacterStatus.SELECTED);
		// SELECT
		_characterSwitcherRef.SelectCharacter(_lastSelectedItemRef._Character, false);
		PlayerAnimationController.ResetPlayerForHome();
		if ( _ClickGetFree != null )
		{
			_ClickGetFree();
		}

		ShowHomeScreen();

		StartScreenHandler._Instance.HandleGreedyAds();

		// UPDATE ANALYTICS HERE
		if ( _forcedMode )
		{
			CBHAAnalyticsHandler.ReportUIButtonPress(_ANALYTICS_DAILY_REWARDS_SCREEN, _ANALYTICS_PLAY_AS_FIRST_TIME);
		}
		else
		{
			PlayableCharacter pChar = NewStoreManager.GetSelectedPlayableCharacter();
			if ( pChar == _lastSelectedItemRef._Character )
			{
				//Clicked On Play As ALREADY Active Character button
				CBHAAnalyticsHandler.ReportUIButtonPress(_ANALYTICS_DAILY_REWARDS_SCREEN, _ANALYTICS_PLAY_AS_SELECTED);
			}
			else
			{
				//Clicked on Play As SWITCH Character button
				CBHAAnalyticsHandler.ReportUIButtonPress(_ANALYTICS_DAILY_REWARDS_SCREEN, _ANALYTICS_PLAY_AS_SWITCH);
			}
		}
	}

	/// <summary>
	/// Set when a rewarded video for Try completes; cleared from outside through
	/// EndDailyRewardTrialMode.
	/// </summary>
	private static bool _TrialModeActive = false;




	public static bool IsDailyRewardTrialActive()
	{
		return _TrialModeActive;
	}

	public static void EndDailyRewardTrialMode()
	{
		_TrialModeActive = false;
	}

	/// <summary>
	/// Plays an incentivized ad when online and one is available, with OnVideoViewComplete as its
	/// callback; otherwise only logs. The click itself is reported in both cases.
	/// </summary>
	public void OnTryClicked()
	{
		InternetConnectionHandler.MaybeShowNoInternetPopup(hasInternet => {
			var pChar = _lastSelectedItemRef._Character;
			if (hasInternet && HeyZapHandler.IsHeyzapAvailable(HeyZapHandler.HEYZAP_CONTENT_AD) )
			{
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("DailyRewards:Try:" + pChar.ToString().TrimForGA() + ":HasInternet");
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("DailyRewards:Try:HasInternet");
				HeyZapHandler.ShowIncentivizedAd(HeyZapHandler.HEYZAP_CONTENT_AD, OnVideoViewComplete, null);
			}
			else
			{
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("DailyRewards:Try:NoInternet");
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("DailyRewards:Try:" + pChar.ToString().TrimForGA() + ":NoInternet");
			}
			CBHAAnalyticsHandler.ReportUIButtonPress("DailyRewards", "TryClick");
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("DailyRewards:Try:" + pChar.ToString().TrimForGA());
		});
	}

	/// <summary>
	/// On a completed video the centred character is switched in and a fresh run starts from the
	/// trial start terrain; on failure, or with no selection, the panel just closes.
	/// </summary>
	public void OnVideoViewComplete( bool status )
	{
		if ( status && _lastSelectedItemRef != null )
		{
			_TrialModeActive = true;

			// SELECT
			_characterSwitcherRef.SelectCharacter(_lastSelectedItemRef._Character, true);

			GameManager.ForceTrialModeActive();
			GameManager.Instance._StartScreenCanvas.SetActive(false);
			GameTerrainHandler.GetReference().ReInitializeWithTerrain(GameManager.GetTrialModeStartTerrainName(), TerrainLoader.GetStartTerrainFeatures());
			PlayerAnimationController.ResumePlayer();
			GameManager.Instance.Restart();
			if (GameManager.Instance.OnTransitionToGameStarted != null)
			{
				GameManager.Instance.OnTransitionToGameStarted();
			}
		}
		ShowHomeScreen();
	}

	
	/// <summary>
	/// Collects CarouselItem children in scene order into an array sized childCount - 2, so the
	/// content must hold exactly two children without a CarouselItem; e.g. 16 children give 14
	/// slots.
	/// </summary>
	private void GetAllCarouselItems()
	{
		int childCount = _CarouselHandler._MyContent.transform.childCount;
		int itemCount = 0;
		_itemList = new CarouselItem[ childCount - 2 ];
		Transform t = _CarouselHandler._MyContent.transform;
		for ( int i = 0 ; i < childCount ; i ++ )
		{
			CarouselItem ci = t.GetChild(i).GetComponent<CarouselItem>();
			if ( ci != null )
			{
				_itemList[itemCount ++] = ci;
			}
		}
	}

	/// <summary>
	/// The index must lie within the gathered list.
	/// </summary>
	public CarouselItem TodaysDBobbleCarouselItem( int index)
	{
		return _itemList[index];
	}

	private void ResetStreak()
	{
		SetLastRewardUnlocked(1);
	}

	private void SetLastRewardUnlocked(int id)
	{
		ZPlayerPrefs.SetInt(_DR_KEY_REWARD_UNLOCKED, id);
		PlayerPrefs.Save ();
	}

	private void SetLastRewardClaimed(int id)
	{
		ZPlayerPrefs.SetInt(_DR_KEY_REWARD_CLAIMED, id);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Local time written in the invariant culture, so the invariant parse in
	/// GetNumberOfDaysSinceLastUnlocked reads it the same way under any device locale.
	/// </summary>
	private void SetLastUnlockedTime()
	{
		ZPlayerPrefs.SetString(_DR_KEY_LAST_UNLOCKED_TIME, System.DateTime.Now.ToString(CultureInfo.InvariantCulture));
		PlayerPrefs.Save ();
	}

	private bool IsStreakBroken()
	{
		if ( GetNumberOfDaysSinceLastUnlocked() > 1 )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// -1 when nothing is stored, matching the nothing-unlocked index.
	/// </summary>
	private int GetLastRewardUnlocked()
	{
		if ( ZPlayerPrefs.HasKey( _DR_KEY_REWARD_UNLOCKED ))
		{
			return ZPlayerPrefs.GetInt(_DR_KEY_REWARD_UNLOCKED );
		}
		return -1;
	}

	private int GetLastRewardClaimed()
	{
		if ( ZPlayerPrefs.HasKey( _DR_KEY_REWARD_CLAIMED ))
		{
			return ZPlayerPrefs.GetInt(_DR_KEY_REWARD_CLAIMED) ;
		}
		return -1;
	}

	/// <summary>
	/// TimeSpan.Days counts whole days and drops the rest: 23 h 59 min gives 0, 47 h gives 1.
	/// Returns -1 without a stored time, and a clock set back before the stamp gives a negative
	/// count.
	/// </summary>
	private int GetNumberOfDaysSinceLastUnlocked()
	{
		if ( ZPlayerPrefs.HasKey (_DR_KEY_LAST_UNLOCKED_TIME ))
		{
			string lastUnlockedTime = ZPlayerPrefs.GetString(_DR_KEY_LAST_UNLOCKED_TIME);
			
			DateTime parsedTime = System.DateTime.Parse(lastUnlockedTime, CultureInfo.InvariantCulture);

			return System.DateTime.Now.Subtract(parsedTime).Days;
		}
		return -1;
	}

	/// <summary>
	/// Formats the time to the next unlock without padding: 3725 s gives s 5, then 62 minutes, m 2,
	/// h 1, so "Ends in 1:2:5"; under a minute only seconds show, under an hour m:s.
	/// </summary>
	public string TimeLeft()
	{
		string retString = "Ends in {x}";
		int seconds = GetSecondsToNextUnlock();
		int s = seconds % 60;

		seconds = seconds / 60 ;
		if ( seconds == 0 && s <= 0)
		{
			return string.Empty ;
		}
		else if ( seconds == 0 )
		{
			return retString.Replace("{x}", s + " s");
		}
		int m = seconds % 60 ;
		seconds = seconds / 60 ;
		
		if ( seconds == 0 )
		{
			return retString.Replace("{x}", m + ":" + s);
		}
		
		int h = seconds % 24 ;
		if ( h != 0 )
		{
			return retString.Replace("{x}", h + ":" + m + ":" + s);
		}
		return string.Empty;
	}

	/// <summary>
	/// A day minus the seconds elapsed since the stamp, e.g. 20 h elapsed leaves 14,400; it turns
	/// negative once a day has passed, and is a full day when no stamp exists.
	/// </summary>
	private int GetSecondsToNextUnlock()
	{
		if ( ZPlayerPrefs.HasKey (_DR_KEY_LAST_UNLOCKED_TIME ))
		{
			string lastUnlockedTime = ZPlayerPrefs.GetString(_DR_KEY_LAST_UNLOCKED_TIME);
			DateTime parsedTime = System.DateTime.Parse(lastUnlockedTime, CultureInfo.InvariantCulture);
			int secondsSince = (int)System.DateTime.Now.Subtract(parsedTime).TotalSeconds;

			return 86400 - secondsSince;
		}
		else
		{
			return 24 * 60 * 60;
		}
	}



	private bool IsFirstTime()
	{
		if ( ! ZPlayerPrefs.HasKey( _DR_KEY_SHOWD0 ) )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Due on the first showing, never once every item is unlocked, and otherwise when at least one
	/// whole day has passed since the last unlock.
	/// </summary>
	public bool ShouldShowDailyRewards()
	{
		if ( IsFirstTime() )
		{
			return true;
		}

		if ( _LastRewardUnlocked >= _itemList.Length )
			return false;

		int daysSince = GetNumberOfDaysSinceLastUnlocked();
		if ( daysSince > 0 )
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Button entry point: opens the panel with Home enabled, without advancing a day.
	/// </summary>
	public void ShowDailyRewards()
	{
		GameManager.Instance.ResetSettingsAnimation();
		EnableHomeButton(true);
		ShowDailyRewardScreen();
		CBHAAnalyticsHandler.ReportUIButtonPress("StartScreen", "DailyRewardsButton");
	}

	/// <summary>
	/// Resets the selection to item 0, shows the overlay and starts its ad timer, builds the layout
	/// while the initialized flag is false, then fires the shown callback.
	/// </summary>
	private void ShowDailyRewardScreen()
	{
		if ( _PanelRef != null )
		{
			_lastSelectedItemRef = _itemList[0].gameObject.GetComponent<DailyRewardInfo>();
			_PanelRef.SetActive(true);
			AnimateOverlay();
			if ( ! _isDailyRewardsInitialized )
			{
				InitializeDailyRewards();
			}

			SetSidePanels( false, false );


			CBHAAnalyticsHandler.ReportScreen("DailyRewards");
			
			if ( _onDailyRewardsShownCallback != null )
			{
				_onDailyRewardsShownCallback(true);
			}
		}
	}

	/// <summary>
	/// Fetches a daily-rewards ad unit when allowed and shows the placeholder object otherwise.
	/// </summary>
	private void HandleGreedyAds()
	{
		CBHAGreedyGamesHandler.RemoveAllGreedyAdHeads();
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:TotalImp:Float:DailyRewards",1);
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:TotalImpSum",1);
		if (CBHAGreedyGamesHandler.CanShowGreedyAds() ) 
		{
			CBHAGreedyGamesHandler.FetchGreedyAdUnit(GreedyAds.DAILY_REWARDS);
			_GG_NoAdUnit.SetActive(false);
		} else {
			_GG_NoAdUnit.SetActive(true);
		}
	}

	/// <summary>
	/// Start panel only for the first item before any unlock, end panel only for the last item once
	/// all are unlocked; otherwise both side panels stay off.
	/// </summary>
	private void HandleSidePanels()
	{
		SetSidePanels( false, false );
		CarouselItem ci = _lastSelectedItemRef.gameObject.GetComponent<CarouselItem>() ;

		if ( ci == _itemList[0] && _LastRewardUnlocked < 0)
		{
			SetSidePanels( true, false );
			ShowTextDescriptionPanel(false);
		}

		if ( ci == _itemList[_itemList.Length - 1 ] && _LastRewardUnlocked >= _itemList.Length)
		{
			SetSidePanels( false, true );
			ShowTextDescriptionPanel(false);
		}
	}

	/// <summary>
	/// Moves the glow from the previous selection to the given item.
	/// </summary>
	private void HandleGlow(DailyRewardInfo drInfo)
	{
		if ( _lastSelectedItemRef != null )
		{
			_lastSelectedItemRef.EnableGlow(false);
		}

		drInfo.EnableGlow(true);
	}

	private void HideAllButtons()
	{
		_BtnUnlock.gameObject.SetActive(false);
		_BtnTry.gameObject.SetActive(false);
		_BtnTryLater.gameObject.SetActive(false);
		_BtnPlay.gameObject.SetActive(false);
		_BtnClaimCouponNoInternet.gameObject.SetActive(false);
		_BtnClaimCoupon.gameObject.SetActive(false);
	}

	private void EnableAllButtons( bool state )
	{
		_BtnUnlock.interactable = state;
		_BtnTry.interactable = state;
		_BtnTryLater.interactable = state;
		_BtnPlay.interactable = state;
		_BtnClaimCouponNoInternet.interactable = state;
		_BtnClaimCoupon.interactable = state;
	}

	/// <summary>
	/// Fills text and buttons for the centred item. In the clamp test &amp;&amp; binds tighter than
	/// ||, so it passes for the preselected item before any unlock, for the current day's item, or
	/// once all are unlocked. The current day gets Play plus a coupon button when coupons are on; a
	/// locked item gets Unlock with its countdown; an earlier item gets Try, or Try Later in forced
	/// mode.
	/// </summary>
	private void HandleItemSelected(DailyRewardInfo drInfo )
	{
		if ( _FirstTimeClamp )
		{
			if (
				_LastRewardUnlocked < 0 	&& _lastSelectedItemRef == drInfo ||
					_nextRewardInfo == drInfo ||
					_LastRewardUnlocked >= _itemList.Length
				)
			{
				_FirstTimeClamp = false;
			}
			else
			{
				return;
			}
		}


		_DescTextRef.text = drInfo._TextDescription;

		// Every button is hidden and made interactable, then one branch below reveals the right
		// ones.
		HideAllButtons();
		_TxtEnableInternet.gameObject.SetActive(false);
		EnableAllButtons( true );
		if ( drInfo == _nextRewardInfo  )
		{
			_BtnPlay.gameObject.SetActive(true);
			if ( _ShowCoupons )
			{
				if ( InternetConnectionHandler.HasInternetConnection() )
				{
					_BtnClaimCoupon.gameObject.SetActive(true);
				}
				else
				{
					_BtnClaimCouponNoInternet.gameObject.SetActive(true);
					_TxtEnableInternet.gameObject.SetActive(true);
				}
			}

			if ( ! _FirstTimeClamp )
			{
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("DailyRewards:Scroll:" + drInfo._Character.ToString().TrimForGA() );
			}
		}
		else if ( drInfo.IsLocked() )
		{
			_BtnUnlock.gameObject.SetActive(true);
			SetUnlockText(drInfo);
		}
		else
		{
			if ( _forcedMode )
			{
				_BtnTryLater.gameObject.SetActive(true);
			}
			else
			{
				_BtnTry.gameObject.SetActive(true);
			}
		}


		if ( ! _FirstTimeClamp )
		{
			ShowTextDescriptionPanel(true);
		}

		_lastSelectedItemRef = drInfo;


		
		HandleSidePanels();
		

		
		if ( ! _FirstTimeClamp )
		{
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("DailyRewards:Scroll:" + drInfo._Character.ToString().TrimForGA() );
		}
	}

	/// <summary>
	/// Zero-padded variant for the Unlock button: 3725 s gives "Unlock in 01:02:05 s", 59 s gives
	/// "Unlock in 59 s", and zero or less gives an empty string.
	/// </summary>
	private string GetTimeStringToNextUnlock(int secondsToNextUnlock )
	{
		string retString = "Unlock in {x}";
		int seconds = secondsToNextUnlock;
		int s = seconds % 60;
		
		seconds = seconds / 60 ;
		if ( seconds == 0 && s <= 0)
		{
			return string.Empty ;
		}
		else if ( seconds == 0 )
		{
			return retString.Replace("{x}", string.Format("{0:00}", s) + " s");
		}
		int m = seconds % 60 ;
		seconds = seconds / 60 ;
		
		if ( seconds == 0 )
		{
			return retString.Replace("{x}", string.Format("{0:00}", m )+ ":" + string.Format("{0:00}", s) + " s");
		}
		
		int h = seconds % 24 ;
		if ( h != 0 )
		{
			return retString.Replace("{x}", string.Format("{0:00}", h) + ":" + string.Format("{0:00}", m )+ ":" + string.Format("{0:00}", s) + " s");
		}
		return string.Empty;
	}

	private bool ShowSecondsInUnlockButton()
	{
		if ( _PanelRef.activeSelf && _BtnUnlock.gameObject.activeSelf )
			return true;

		return false;
	}

	/// <summary>
	/// Refreshes the countdown every frame while the panel and Unlock button are visible, so the
	/// seconds keep ticking.
	/// </summary>
	private void Update()
	{
		if ( ShowSecondsInUnlockButton() )
		{
			SetUnlockText( _lastSelectedItemRef );
		}
	}

	/// <summary>
	/// Defaults to the countdown to the next daily unlock; items two or more days ahead show a day
	/// count instead. Example: item 5 with index 2 unlocked gives 3, "Unlock in 3 days"; item 3
	/// gives 1 and keeps the countdown.
	/// </summary>
	private void SetUnlockText(DailyRewardInfo drInfo)
	{

		string unlockText = this.GetTimeStringToNextUnlock( this.GetSecondsToNextUnlock() );
		CarouselItem ci = drInfo.transform.GetComponent<CarouselItem>();
		if ( ci != null )
		{
			int pos = Array.IndexOf( _itemList, ci );
			if ( pos >= 0 )
			{
				pos -= _LastRewardUnlocked;
				if ( pos > 1 )
				{
					unlockText = _TxtUnlockAfterDays.Replace("{x}", "" + pos );
				}
			}
		}
		_BtnUnlock.GetComponentInChildren<Text>().text = unlockText;
	}

	/// <summary>
	/// Marks items 0 through ind as unlocked and checked without glow; ind is clamped to the last
	/// index, and -1 marks none.
	/// </summary>
	private void SetRewardsToTrialMode( int ind )
	{
		ind = ind >= _itemList.Length ?  _itemList.Length - 1  : ind;
			
		DailyRewardInfo drInfo = null;
		for ( int i = 0 ; i <= ind; i ++)
		{
			drInfo = _itemList[i].GetComponent<DailyRewardInfo>();
			drInfo.SetLocked (false);
			drInfo.EnableGlow(false);
			drInfo.EnableCheck(true);
			if ( _ShowCoupons)
			{
				drInfo.ShowCoupon(false);
				drInfo.EnableCoupon(false);
			}
		}
	}

	/// <summary>
	/// Locks every item after ind: with -1 all items are locked, with ind at or past the last index
	/// none are.
	/// </summary>
	private void SetRewardsToLockedMode(int ind)
	{
		DailyRewardInfo drInfo = null;
		for ( int i = ind + 1 ; i < _itemList.Length; i++)
		{
			drInfo = _itemList[i].GetComponent<DailyRewardInfo>();
			drInfo.SetLocked (true);
			drInfo.EnableGlow(false);
			drInfo.EnableCheck(false);
			if ( _ShowCoupons)
			{
				drInfo.ShowCoupon(true);
				drInfo.EnableCoupon(false);
			}
		}
	}

	private void DisplayAllCoupons( bool state)
	{
		DailyRewardInfo drInfo = null;
		for ( int i = 0 ; i < _itemList.Length ; i ++ )
		{
			drInfo = _itemList[i].GetComponent<DailyRewardInfo>();
			drInfo.ShowCoupon(state);
			drInfo.EnableCoupon(state);
		}

	}

	private void ShowTextDescriptionPanel(bool state)
	{
		_DescTextRef.transform.parent.gameObject.SetActive(state);
	}
	/// <summary>
	/// Builds the layout: coupons per flag, items up to the unlocked index checked, later ones
	/// locked, then the current day re-marked with glow and no check. The centre is item 0 before
	/// any unlock, the unlocked item while in range, or the last item once all are done. The
	/// carousel is clamped there and selected with _FirstTimeClamp set; that direct call meets a
	/// clamp condition and clears it.
	/// </summary>
	private void InitializeDailyRewards()
	{

		ShowTextDescriptionPanel(false);
		if ( _ShowCoupons )
		{
			_BtnClaimCoupon.gameObject.SetActive(true);
			_BtnClaimCouponNoInternet.gameObject.SetActive(true);
			DisplayAllCoupons(true);
		}
		else
		{
			_BtnClaimCoupon.gameObject.SetActive(false);
			_BtnClaimCouponNoInternet.gameObject.SetActive(false);
			DisplayAllCoupons(false);
		}

		SetRewardsToTrialMode( _LastRewardUnlocked );
		SetRewardsToLockedMode(_LastRewardUnlocked);
		int centre = _LastRewardUnlocked;
		if ( _LastRewardUnlocked < 0 )
		{
			centre = 0;
			_nextRewardInfo = null;
		}
		else if ( _LastRewardUnlocked < _itemList.Length )
		{
			centre = _LastRewardUnlocked;
			
			_nextRewardInfo = _itemList[ _LastRewardUnlocked ].GetComponent<DailyRewardInfo>();

			_nextRewardInfo.EnableGlow(true);
			_nextRewardInfo.EnableCheck(false);
			if ( _ShowCoupons )
			{

				_nextRewardInfo.ShowCoupon(true);
				_nextRewardInfo.EnableCoupon(true);
			}
		}
		else
		{
			centre = _itemList.Length - 1;
		}

		_CarouselHandler.MoveCarousel(1f);
		_CarouselHandler.ClampToItem( _itemList[ centre ] );
		
		HideAllButtons();
		_lastSelectedItemRef = _itemList[centre].GetComponent<DailyRewardInfo>();
		
		_FirstTimeClamp = true;
		HandleItemSelected( _lastSelectedItemRef );
	}

	/// <summary>
	/// Opens the current day's coupon link only with internet, a current day item and a non-empty
	/// URL.
	/// </summary>
	public void OnCouponClicked()
	{
		InternetConnectionHandler.MaybeShowNoInternetPopup(hasInternet => {
			if (hasInternet && _nextRewardInfo != null && _nextRewardInfo._CouponURL != string.Empty) {
				Application.OpenURL(_nextRewardInfo._CouponURL);
				CBHAAnalyticsHandler.ReportUIButtonPress("DailyRewards", "CouponClicked:" + _nextRewardInfo._CouponName);
			}
		});
	}

	/// <summary>
	/// StartCoroutine by name needs the string to match the coroutine method's name.
	/// </summary>
	private void AnimateOverlay()
	{
		_Overlay.SetActive(true);
		StartCoroutine("ShowAdAfterOverlay");
	}

	/// <summary>
	/// Waits the length of the overlay animator's current state on layer 0 before fetching the ad,
	/// so the ad follows the overlay animation.
	/// </summary>
	private IEnumerator ShowAdAfterOverlay()
	{
		yield return new WaitForSeconds(_Overlay.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
		HandleGreedyAds();
		yield break;
	}

	public void AnalyticeForLockedButton()
	{
		CBHAAnalyticsHandler.ReportUIButtonPress("DailyRewards", "Unlock2mrw");
	}

	// Debug functions
	public void Debug_Unlock(int day)
	{
		// day is one-based: day 3 stores index 2 as unlocked and 1 as claimed. The unlock time and
		// first-time flag are left as they are.
		if ( ZPlayerPrefs.HasKey( _DR_KEY_REWARD_UNLOCKED ))
		{
			ZPlayerPrefs.DeleteKey( _DR_KEY_REWARD_UNLOCKED );
		}

		if ( ZPlayerPrefs.HasKey( _DR_KEY_REWARD_CLAIMED ))
		{
			ZPlayerPrefs.DeleteKey( _DR_KEY_REWARD_CLAIMED );
		}

		_LastRewardUnlocked = day - 1;
		SetLastRewardUnlocked(_LastRewardUnlocked);
		SetLastRewardClaimed(_LastRewardUnlocked - 1);
	}

	/// <summary>
	/// Clears both stored indices and sets the in-memory index to -1; the unlock time and
	/// first-time flag are kept.
	/// </summary>
	public void Debug_Unlock_Reset()
	{
		if ( ZPlayerPrefs.HasKey( _DR_KEY_REWARD_UNLOCKED ))
		{
			ZPlayerPrefs.DeleteKey( _DR_KEY_REWARD_UNLOCKED );
		}
		
		if ( ZPlayerPrefs.HasKey( _DR_KEY_REWARD_CLAIMED ))
		{
			ZPlayerPrefs.DeleteKey( _DR_KEY_REWARD_CLAIMED );
		}
		_LastRewardUnlocked = -1;
	}

	/// <summary>
	/// Marks every item unlocked, so ShouldShowDailyRewards returns false once the first showing is
	/// recorded.
	/// </summary>
	public void Debug_Unlock_SetLast()
	{
		_LastRewardUnlocked = _itemList.Length;
		SetLastRewardUnlocked(_LastRewardUnlocked);
		SetLastRewardClaimed(_LastRewardUnlocked - 1);
	}

}
