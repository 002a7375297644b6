/*
 * Runs a scripted tutorial mode. A single scene instance registers itself in Awake, and
 * InitializeTutorial reads the saved tutorial phase from PlayerPrefs: if the phase is COMPLETE it
 * shuts the component down, otherwise it saves the player's rank and mission state, zeroes them
 * and switches the game into tutorial mode. Other code then drives the tutorial through
 * TriggerEvent, which sends each TutorialEvent to a handler taking an int, where usually a
 * positive value shows or enables and zero or below hides or disables. Mission events go to
 * ITutorialMissionHandler objects keyed by mission type, and screen taps reach one-shot callbacks
 * that Update polls. Exiting restores the saved settings, writes COMPLETE, nulls the static
 * instance so later events do nothing, and returns the game to single-player mode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GreedyGame.Runtime;
using UnityEngine.UI;


public class TutorialModeManager : MonoBehaviour
{
	/// <summary>
	/// Holds the tutorial phase as an int that is compared against TutorialPhaseTypes values;
	/// within this class only ExitTutorialMode writes it, and it writes COMPLETE.
	/// </summary>
	public static string PLAYERPREF_TUTORIAL_KEY = "TUTORIAL_SHOWN";

	/// <summary>
	/// Values for SetLevelLoopMode; a finished mission turns looping off for good.
	/// </summary>
	public static class TutLoopMode
	{
		public const int DS_FOREVER = 0;
	}
	//input disable is getting used across the game -- so adding static one
	static bool _disableInputs = false;
	/// <summary>
	/// The setter pushes the value into GameManager.DisableInputs, so the two stay in step only
	/// while changes go through this property.
	/// </summary>
	public static bool DisableInputs{
		get{return _disableInputs;}
		set {
			_disableInputs = value;
			GameManager.DisableInputs = _disableInputs;
		}
	}

	static bool _freezeGame = false;
	/// <summary>
	/// Freezing sets the time scale to 0 and unfreezing sets it to 1, so any other time scale set
	/// elsewhere is replaced by 1 when the tutorial unfreezes.
	/// </summary>
	public static bool FreezeGame{
		get{return _freezeGame;}
		set {
			_freezeGame = value;
			if(_freezeGame)
			{
				GameManager.SetTimeScale(0);
			}
			else
			{
				GameManager.SetTimeScale(1);
			}
		}
	}
	
	/// <summary>
	/// Set in Awake and nulled when the tutorial is skipped or exited; TriggerEvent and
	/// GetPlayerRank test it for null to tell whether the tutorial is still running.
	/// </summary>
	static TutorialModeManager _instance;
	/// <summary>
	/// Static copy of the inspector terrain list, so IsTutorialModeTerrain can answer without an
	/// instance.
	/// </summary>
	static string[] _TutorialTerrainNameRef;
	public static TextPromptController _textPromptControllerRef;
	public static RankUpScene _rankUpSceneRef;
	/// <summary>
	/// Position of the text panel captured at start; ShowTutorialText puts the panel back here each
	/// time it is shown or hidden.
	/// </summary>
	static Vector2 _PanelInitialPosition;
	static int _InitialFontSize;
	public static FireWorks _fireWorkRef;

	
	/// <summary>
	/// This function will run at the begining of game - before the terrains are loaded
	/// any initialization that needs to be before the initial terrain loading should be 
	/// done here.
	/// So the terrain level needs to known from externally.
	/// So using static variable
	/// </summary>
	static void InitializeTutorial()
	{
		// Stays 0 when the key is absent, and that value goes to GetInitialPlayerSettings as the
		// returning-player marker.
		int tutVal = 0;
		if(PlayerPrefs.HasKey(PLAYERPREF_TUTORIAL_KEY))
		{
			tutVal = PlayerPrefs.GetInt(PLAYERPREF_TUTORIAL_KEY);
			if(tutVal == (int)TutorialPhaseTypes.COMPLETE)
			{
				// On this path the tutorial UI stays hidden and the instance is nulled, so the
				// first-play and play-start callbacks registered later in Awake find no instance
				// and do nothing.
				_instance.DiabaleAllUI();
				_instance.enabled = false;
				_instance = null;
				return;
			}
		}
		else
		{
			//The rank was set test runs -- reset it
			RankAndMissionsHandler.ResetPlayerRankForTutorial();

		}
		// Order matters: GetInitialPlayerSettings saves rank and missions before zeroing them, and
		// both handler tables must exist before any TriggerEvent arrives.
		_instance.enabled = true;
		_instance._TutorialUI.SetActive(true);
		_instance.GetInitialPlayerSettings(tutVal);
		_instance.ConfigureTutorials();

		_instance.ConfigureMissions();

		_textPromptControllerRef = FindObjectOfType<TextPromptController>();
		_rankUpSceneRef = FindObjectOfType<RankUpScene>();
		_PanelInitialPosition = _instance._tutRefHandler._TutorialTextPanel.GetComponent<RectTransform>().anchoredPosition;
		_fireWorkRef = FindObjectOfType<FireWorks>();

		// Registered only on the active path and deregistered in ExitTutorialMode.
		SimpleEventManager.RegisterForEvent(GameEvents.TutorialFingerPressButtonFrame, _instance.SychJumpButtonPressWithFinger);

	
		GameManager.SetGameMode(GameMode.TUTORIAL);
		SimpleEventManager.NotifyEvent(GameEvents.Tutorials_GameMode_Activated);
	}

	public static bool IsTutorialEnabled()
	{
		return GameManager.IsGameModeActive (GameMode.TUTORIAL);
	}

	/// <summary>
	/// Returns a one-based rank: the live rank once the tutorial is gone, otherwise the rank saved
	/// before the tutorial zeroed it; for example, a saved rank of 2 gives 3.
	/// </summary>
	public static int GetPlayerRank()
	{
		if(_instance == null)
		{
			return RankAndMissionsHandler.GetCurrentRank() + 1;
		}
		return _instance._rank + 1;
	}
	
	//Handling the events
	public static void TriggerEvent(TutorialEvent evt, int val)
	{
		// Events arriving after skip or exit are ignored, and event types with no entry from
		// ConfigureTutorials are dropped without error.
		if(_instance == null)
		{
			return;
		}

		if(_instance._eventHandler.ContainsKey(evt))
		{
			_instance._eventHandler[evt]( val );
		}
	}

	public static string TutorialTerrainName()
	{
		return _tutorialTerrainName;
	}
	/// <summary>
	/// Tutorial feature now has to be loaded after the game manager has done 
	/// all its initialization!!! So separating load from initlaization
	/// </summary>
	public static void LoadTutorialFeature()
	{
		// The counter has to be set first, because LoadStartTerrainForTutorials appends the
		// terrain at _currentTutorialLevel.
		_instance.SetupTutorialFeatureCounter();
		_instance.LoadStartTerrainForTutorials();		
	}
		
	public static bool IsTutorialModeTerrain(string name)
	{
		// Exact string match against the inspector list; a name not in the list gives index -1 and
		// therefore false.
		int index = Array.FindIndex(_TutorialTerrainNameRef, x => {
			if(x == name) return true;
			return false;
		});
		if(index < 0) return false;
		return true;
	}



	[Tooltip("Array of string messages in order of how they should be shown")]
	public string[] _TutorialText;
	
	
	
	/// <summary>
	/// Indexed by the int sent with Start_Mission and Check_Mission events.
	/// </summary>
	public TutorialMissionInfo[] _Missions;
	public GameObject _TutorialUI;	
	public TutorialUIReferenceHandler _TutUI{
		get{return _tutRefHandler;}
	}
	
	/// <summary>
	/// Entry 0 is the base terrain that is rebuilt after a death, and later entries are appended
	/// one per Load_NextTerrain; a null or empty entry ends the tutorial there.
	/// </summary>
	[Tooltip("In order tutorial terrains to be loaded")]
	public string [] _TutorialTerrainName;

	public float _MountSpawnDistanceFromPlayer;

	public Vector3 _PlayerSpawnPosition;
	public float _BackflipCutoffAngle;

	/// <summary>
	/// Starting index into _TutorialTerrainName for players whose saved phase is RETURNING.
	/// </summary>
	public int _ReturningUsersTerrainStart;

	/// <summary>
	/// While true, Load_NextTerrain re-appends the current level instead of advancing; each play
	/// start sets it back to false.
	/// </summary>
	bool _LevelLoopMode = false;
	int _currentTutorialLevel = 0;
	
	TutorialUIReferenceHandler _tutRefHandler;
	StoreScreenController _StoreScreeenControllerRef;
	public static GameObject _UIElements;
	public static GameObject  _MissionsPanel;
	public static GameObject  _WordsList;
	private GameTerrainHandler _terrainHandlerRef;

	/// <summary>
	/// Tracks whether the jump button is showing, so StartTutorialAfterPlayerDie can put it back
	/// the same way.
	/// </summary>
	bool _showJumpButton = false;

	Dictionary<TutorialEvent, Action<int>> _eventHandler;
	Dictionary<TutorialMissionEvent, ITutorialMissionHandler> _missionHandler;
	static string _tutorialTerrainName;
	static Text _tutorialText;
	InputManager _IM;

	GameHUDHelper _gameHud;
	AudioHandler _audioHandler;

	JumpButtonHandler _jumpButtonRef;
	FliesInAir _fliesInAir;
	Action _CheckRankupDone;

	/// <summary>
	/// The instance, terrain list and UI handler must be set before InitializeTutorial, which reads
	/// them; the HUD lookups after it run even when the tutorial was skipped.
	/// </summary>
	void Awake()
	{
		_instance = this;
		_fliesInAir = PlayerUtil.ThePlayer().GetComponent<FliesInAir> ();
		_TutorialTerrainNameRef = _TutorialTerrainName;
		_currentTutorialLevel = 0;
		_tutRefHandler = _TutorialUI.GetComponent<TutorialUIReferenceHandler>();
		_tutorialTerrainName = _TutorialTerrainName[0];
		InitializeTutorial();
		// Deferred to the first play: gets the terrain handler and input manager, then starts the
		// tutorial, and schedules the notification only if the tutorial is still active.
		PlayLoop.OnFirstPlay(()=>{
			if(_terrainHandlerRef == null)
			{
				_terrainHandlerRef = GameTerrainHandler.GetReference ();
			}
			
			_IM = FindObjectOfType<InputManager>();
			StartTutorial();
			if(_instance != null)
			{
				TutorialNotificationScheduler.ScheduleLocalNotification();
			}
		});

		// At each play start during the tutorial, looping and double jump are switched off again.
		PlayLoop.OnPlayStarted (() => {
			if(_instance == null)
				return;

			_LevelLoopMode = false;
			EnableDoubleJump(0);
		}
		);
		
		_gameHud = FindObjectOfType<GameHUDHelper>();
		_audioHandler = FindObjectOfType<AudioHandler>();
		_UIElements = _gameHud.gameObject;
		_MissionsPanel = _UIElements.transform.FindChild("MissionsPanel").gameObject;
		_WordsList = _UIElements.transform.FindChild("WordsList").gameObject;
		_jumpButtonRef = GetJumpButtonHandler();
		_StoreScreeenControllerRef = FindObjectOfType<StoreScreenController>();
	}


	
	/// <summary>
	/// Found lazily under the HUD object, so _UIElements must already be set, as Awake does before
	/// calling this.
	/// </summary>
	JumpButtonHandler GetJumpButtonHandler()
	{
		if(_jumpButtonRef == null)
		{
			_jumpButtonRef = _UIElements.transform.FindChild("JumpButton").GetComponent<JumpButtonHandler>();
		}
			return _jumpButtonRef;
	}


	/// <summary>
	/// Seconds before the jump popup's OK button appears.
	/// </summary>
	public float _JumpPopupButtonVisibleTimer = 2f;
	public float _MaskDelayForRankUp = 1f;
	public float _MaskDelayForStore = 1f;
	//To Load features in sync with the tutorial -- trigger eventHandlers
	void ConfigureTutorials()
	{
		
		// Each handler receives the int given to TriggerEvent; calling this again builds a new
		// table in place of the old one.
		_eventHandler = new Dictionary<TutorialEvent, Action<int>>();
		_eventHandler[TutorialEvent.Show_Message] = ShowMessage;
		_eventHandler[TutorialEvent.Start_Mission] = StartMission;
		_eventHandler[TutorialEvent.Check_Mission] = CheckMission;
		_eventHandler[TutorialEvent.Enable_DoubleJump] = EnableDoubleJump;
		_eventHandler[TutorialEvent.Level_Loop_Mode] = SetLevelLoopMode;
		_eventHandler[TutorialEvent.Pause_Game] = PauseGame;
		_eventHandler [TutorialEvent.Clear_MissionText] = ClearMissionText;
		_eventHandler [TutorialEvent.Load_NextTerrain] = LoadNextTerrain;
		_eventHandler [TutorialEvent.Jumped_Over_Obstacles] = PlayerJumpedOverObstacles;
		_eventHandler[TutorialEvent.Letter_Collected] = LetterCollectedEvent;
		_eventHandler[TutorialEvent.Show_RankUp] = ShowRankUpScene;
		_eventHandler[TutorialEvent.Spawn_Mount] = SpawnMount;
		_eventHandler[TutorialEvent.Exit_Tutorial] = ExitTutorialMode;
		_eventHandler[TutorialEvent.Show_Jump_Popup] = ShowJumpPopup;
		_eventHandler[TutorialEvent.Set_Jump_Popup_Title] = SetJumpPopupTitle;
		_eventHandler[TutorialEvent.Show_Jump_Button] = ShowJumpIndicator;
		_eventHandler[TutorialEvent.Show_The_Finger] = ShowTheFinger;
		_eventHandler[TutorialEvent.Show_Tutorial_Complete] = ShowTutorialCompletePopup;

	}

	/// <summary>
	/// A positive val shows the popup and locks time and input, then arms a tap callback that
	/// clears itself, hides the popup through the zero branch and cancels the scheduled
	/// notification.
	/// </summary>
	void ShowTutorialCompletePopup(int val)
	{
		if(val > 0)
		{
			_TutUI.ShowTutorialCompletePopup(true);
			FreezeGame = true;
			DisableInputs = true;
			_OnScreenTouched = ()=>{
				_OnScreenTouched = null;
				ShowTutorialCompletePopup(0);
				TutorialNotificationScheduler.CancelLocalNotification();
			};
		}
		else
		{
			FreezeGame = false;
			_TutUI.ShowTutorialCompletePopup(false);
			DisableInputs = false;
		}
	}

	/// <summary>
	/// Only a positive val acts: it freezes the game and hides the message and mission text, then
	/// after _MaskDelayForRankUp seconds shows masked panel 0 and enables the button that leads to
	/// RankupSceneButtonClicked.
	/// </summary>
	void ShowRankUpScene(int val)
	{
		if(val > 0)
		{
			_rankUpSceneRef.RankUpForTutorial();
			SoundManager.HandleUI();
			FreezeGame = true;
			DisableInputs = true;
			ShowMessage(-1);
			ClearMissionText(0);
			_TutUI.UpdateRankUpGetThisButton();
			this.RunLater(_MaskDelayForRankUp, ()=>{
				_TutUI.ShowMaskedPanel(0);
				_rankUpSceneRef.EnableButtonOnRankUp();
			});
			
		}
	}
	
	/// <summary>
	/// Second step of the rank-up flow: it opens the store on the Dog mount, hides the rank-up
	/// scene and shows masked panel 1 after _MaskDelayForStore seconds, and the freeze stays on
	/// until ShopScreenBuyClicked.
	/// </summary>
	public void RankupSceneButtonClicked()
	{
		_StoreScreeenControllerRef.LaunchFromTutorial(MountType.Dog, MountUpgradeType.None);
		_TutUI.AddMountAnimationToTV(MountType.Dog, MountUpgradeType.None);
		_rankUpSceneRef._RankUpScene.SetActive(false);
		if(_audioHandler != null)
		{
			_audioHandler.PlayButtonClick();
		}
		
		_TutUI.HideMaskedPanels();
		_TutUI.IntializeStoreScreenMask(MountType.Dog, MountUpgradeType.None);
		this.RunLater(_MaskDelayForStore, ()=>{
			_TutUI.ShowMaskedPanel(1);
		});
		
		CBHAAnalyticsHandler.ReportUIButtonPress("TutorialMode", "GetThisButton");
		
	}
	
	/// <summary>
	/// Last step of the flow: it completes the tutorial purchase, closes the store and releases the
	/// freeze and input lock that ShowRankUpScene set.
	/// </summary>
	public void ShopScreenBuyClicked()
	{
		NewStoreManager._Instance.BuyClickedFromTutorial (null);
		_StoreScreeenControllerRef.CloseStoreScreen ();
		_TutUI.HideMaskedPanels ();
		DisableInputs = false;
		FreezeGame = false;
		SoundManager.UnHandleUI ();
		CharacterSwitcher.Instance.ToggleCharacterVisibility (true);
		CBHAAnalyticsHandler.ReportUIButtonPress ("TutorialMode", "FreeButton");
	}
	/// <summary>
	/// val is not used. The OK callback turns input back on but leaves time frozen, so the next tap
	/// that is not the back button unfreezes the game and forces an in-air double jump; both
	/// callbacks clear themselves so each fires once.
	/// </summary>
	void ShowJumpPopup(int val)
	{
		_tutRefHandler._JumpTutorialPopupPanel.SetActive(true);
		_tutRefHandler._JumpTutorialPopupUIButton.gameObject.SetActive (false);
		FreezeGame = true;
		DisableInputs = true;
		ShowJumpIndicator (0);
		ShowTheFinger (0);
		_tutRefHandler._OnJumpPopupOkayCallback = () => {
			DisableInputs = false;
			ShowJumpIndicator(1);
			ShowTheFinger (1);
			EnableDoubleJump(1);
			_tutRefHandler._OnJumpPopupOkayCallback = null;
			_tutRefHandler._JumpTutorialPopupPanel.SetActive(false);
			_OnScreenTouchedButBackButton = () =>
			{
				_OnScreenTouchedButBackButton = null;
				FreezeGame = false;
				_fliesInAir.ForceInAirDoubleJump();
			};
		};

		this.RunLater (_JumpPopupButtonVisibleTimer, () => {
			_tutRefHandler._JumpTutorialPopupUIButton.gameObject.SetActive (true);
		});
	}

	/// <summary>
	/// An out-of-range index falls back to message 0; for example, val 7 with five messages shows
	/// _TutorialText[0].
	/// </summary>
	void SetJumpPopupTitle(int val)
	{
		if(val < 0 || val >= _TutorialText.Length)
		{
			val = 0;
		}
		_TutUI._JumpTutorialTitleText.text = _TutorialText [val];
	}
	void SpawnMount(int val)
	{
		MountsHandler.ForceMountSpawn(_MountSpawnDistanceFromPlayer);		
	}

	/// <summary>
	/// Keys match TutorialMissionInfo._Type, and each handler is built with this manager.
	/// </summary>
	void ConfigureMissions()
	{
		_missionHandler = new Dictionary <TutorialMissionEvent, ITutorialMissionHandler>();
		_missionHandler[TutorialMissionEvent.Collect_Thalis] = new ThaliCollectionMission(this);
		_missionHandler[TutorialMissionEvent.Collect_Word] = new WordCollectionMission(this);
		_missionHandler[TutorialMissionEvent.Perform_Jump] = new JumpsMission(this);
		_missionHandler [TutorialMissionEvent.Flaming_Thalis] = new CollectThaliOverFire (this);
	}

	public void ShowTutorialText(bool state)
	{
		_tutRefHandler._TutorialTextPanel.SetActive(state);
		_tutRefHandler._TutorialTextPanel.GetComponent<RectTransform>().anchoredPosition = _PanelInitialPosition;
	}



	void LoadStartTerrainForTutorials()
	{
		if(_terrainHandlerRef == null)
		{
			_terrainHandlerRef = GameTerrainHandler.GetReference ();
		}
		// Turns on the terrain appending override, which ExitTutorialMode turns back off, then
		// appends the tutorial terrain for the current level and places the player at the spawn
		// point.
		_terrainHandlerRef.OverrideTerrainAppending (true);
		_terrainHandlerRef.ForceAppendTerrain (_TutorialTerrainName [_currentTutorialLevel], TerrainLoader.GetTutorialTerrains ());
		PlayerUtil.ThePlayerController ()._VirtualSpacePosition = _PlayerSpawnPosition;
	}

	//for GA
	[HideInInspector]
	public string _GATutWorld;
	private void SetupTutorialFeatureCounter()
	{
		_GATutWorld = "new_tutorial";
		_currentTutorialLevel = 1;
		// Without the key this reads 0, so the player is treated as new; new players start at
		// level 1 and returning players start at _ReturningUsersTerrainStart.
		int val = PlayerPrefs.GetInt(PLAYERPREF_TUTORIAL_KEY);
		if(val == (int)TutorialPhaseTypes.RETURNING)
		{
			_GATutWorld = "ret_tutorial";
			_currentTutorialLevel = _ReturningUsersTerrainStart;
		}

	}

	void StartTutorial()
	{
		// Runs on the first play; because it calls SetupTutorialFeatureCounter again, the level
		// counter returns to its starting value at that point.
		if(_instance == null)
		{
			return;
		}
		//show some UI elements
		var tempObj = _tutRefHandler._TutorialTextPanel.transform.FindChild("TutorialText");
		// If the child is missing, _tutorialText keeps its earlier value, and ShowMessage writes
		// through it.
		if(tempObj != null) 
			_tutorialText = tempObj.GetComponent<Text>();
		_UIElements.SetActive(true);
		DisableAllUIElements();
		SetupTutorialFeatureCounter();
		EnableDoubleJump(0);
		ShowJumpIndicator (0);
		GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, _GATutWorld);
		var dictionary = new Dictionary<string, object>();
		dictionary.Add("Tutorial", "Start");
		Fabric.Answers.Answers.LogCustom("Tutorial", dictionary);
	}

	void DiabaleAllUI()
	{
		_tutRefHandler._TutorialTextPanel.SetActive(false);
		_tutRefHandler._TutorialFlipProgressbar.SetActive(false);
		_TutorialUI.SetActive(false);
	}

	public Action _OnScreenTouched;
	public Action _OnScreenTouchedButBackButton;
	void Update()
	{
		// _IM is found at first play; nothing here is pending before that.
		if(_IM == null)
		{
			return;
		}
		// A back press also fires _OnScreenTouched, but _OnScreenTouchedButBackButton fires only
		// on presses that are not the back button; both can run in the same frame.
		if(Input.GetMouseButtonDown(0) || _IM.DidPressBack())
		{

			if(_OnScreenTouched != null)
			{
				_OnScreenTouched();
			}

			if(_OnScreenTouchedButBackButton != null && _IM.DidPressBack() == false)
			{
				_OnScreenTouchedButBackButton();
			}
		}

		// Polled every frame for as long as it is set.
		if (_CheckRankupDone != null) {
			_CheckRankupDone();
		}
	}

	private void LoadNextTerrain(int val)
	{
		// Example with three terrains, at level 1 and not looping: the counter becomes 2 and
		// terrain 2 is appended; the next call makes it 3, past the end, so the easy start terrain
		// is appended and the tutorial exits.
		if(_LevelLoopMode == false)
		{
			_currentTutorialLevel ++;
		}
		if(_currentTutorialLevel < _TutorialTerrainName.Length)
		{
			_tutorialTerrainName = _TutorialTerrainName[_currentTutorialLevel];
			if(_tutorialTerrainName != null && _tutorialTerrainName != string.Empty)
			{
				_terrainHandlerRef.ForceAppendTerrain (_tutorialTerrainName, TerrainLoader.GetTutorialTerrains ());
				return;
			}
		}
		
		_terrainHandlerRef.AppendStartTerrain (DifficultyLevel.Easy);
		ExitTutorialMode (0);
		
	}

	/// <summary>
	/// Nulling _instance early makes later TriggerEvent calls do nothing; HandlePlayerSettings
	/// reads the key before it is overwritten with COMPLETE, so the laddoo source tag carries the
	/// old phase.
	/// </summary>
	private void ExitTutorialMode(int val = 0)
	{
		_terrainHandlerRef.OverrideTerrainAppending (false);
		MountsHandler.StartSpawnChecking ();
		ClearMissionText (0);
		ShowMessage (-1);
		_instance.enabled = false;
		_instance = null;
		HandlePlayerSettings();
		PlayerPrefs.SetInt(PLAYERPREF_TUTORIAL_KEY, (int)TutorialPhaseTypes.COMPLETE);
		PlayerPrefs.Save();
		_terrainHandlerRef.ResetDistanceCovered();
		ScoreManager.GetInstance().ResetDisplay();
		_UIElements.SetActive(true);
		RestoreAllUIElements();
		PauseLayer.ReEnablePause();
		RankAndMissionsHandler.StartMission ();
		SimpleEventManager.DeRegisterForEvent(GameEvents.TutorialFingerPressButtonFrame, SychJumpButtonPressWithFinger);
		//turn off tutorial ui and setup the normal UI & flags
		GameManager.Instance.GetTransitionHandler().MissionPanelInGameFadeIn();
		GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, _GATutWorld);
		var dictionary = new Dictionary<string, object>();
		dictionary.Add("Tutorial", "Complete");
		GoogleAnalyticsV4.getInstance().LogScreen("tutorial_complete");
		Fabric.Answers.Answers.LogCustom("Tutorial", dictionary);

		TutorialNotificationScheduler.CancelLocalNotification ();
		SimpleEventManager.NotifyEvent (GameEvents.Tutorial_Mode_Ended);	
		GameManager.SetGameMode (GameMode.SINGLE_PLAYER);
	}

	int _laddooCount;
	int _rank;
	int _missionProgress;
	int _missionWord;
	void GetInitialPlayerSettings(int tutVal)
	{
		// Saves laddoos, rank, mission progress and mission word, then zeroes rank and mission
		// state for the tutorial; tutVal is kept so HandlePlayerSettings can decide whether to
		// restore them.
		_laddooCount = LaddooController.GetTotalLaddoos();
		_rank = RankAndMissionsHandler.LoadCurrentRank();
		_missionProgress = RankAndMissionsHandler.LoadActiveMissionProgress();
		_missionWord = RankAndMissionsHandler.LoadActiveMissionWord();
		RankAndMissionsHandler.HardSetPlayerRank(0);
		RankAndMissionsHandler.HardSetMissionWord(0);
		RankAndMissionsHandler.HardSetMissionProgress(0);

		_returningPlayer = tutVal;
	}

	int _returningPlayer;
	void HandlePlayerSettings()
	{
		// Resets the laddoo total and adds back the count saved at start; rank and missions are
		// restored only for returning players, so new players keep the values from the tutorial.
		LaddooController.ResetLadoos();
		LaddooController.AddLaddoosToTotal(_laddooCount, "tutorial_"+PlayerPrefs.GetInt(PLAYERPREF_TUTORIAL_KEY));
		if(_returningPlayer == (int)TutorialPhaseTypes.RETURNING)
		{
			RankAndMissionsHandler.HardSetPlayerRank(_rank);
			RankAndMissionsHandler.HardSetMissionWord(_missionWord);
			RankAndMissionsHandler.HardSetMissionProgress(_missionProgress);
		}
	}

	void PauseGame(int val)
	{
		if(val > 0)
		{
			FreezeGame = true;
		}
		else
		{
			FreezeGame = false;
		}
	}


	[HideInInspector]
	public ItemCheckPanel _CurrentActiveCheckPanel;
	void ClearMissionText(int val)
	{
		// Also resets and hides the check panel that a mission handler may have set, and clears
		// the reference.
		SetTutorialMissionText (null);
		if(_CurrentActiveCheckPanel != null)
		{
			_CurrentActiveCheckPanel.Reset();
			_CurrentActiveCheckPanel.gameObject.SetActive(false);
			_CurrentActiveCheckPanel = null;
		}
	}
	void ShowMessage(int val)
	{

		//hide message -- skip displaying text
		if(val < 0)
		{
			ShowTutorialText(false);
			return;
		}
		if(val < _TutorialText.Length)
		{
			_tutorialText.text = _TutorialText[val];
			ShowTutorialText(true);
		}
	}
	
	//Start the mission checking
	void StartMission(int val)
	{
		// Out-of-range indices and mission types with no handler are ignored.
		if(val < 0 || val >= _Missions.Length)  return;
		TutorialMissionInfo mInfo = _Missions[val];
		if(_missionHandler.ContainsKey(mInfo._Type) == false) return;
		_missionHandler[mInfo._Type].StartMission(mInfo);
	}
	
	//To check if anything happens in terms of mission start and mission end	
	void CheckMission(int val)
	{
		if(val < 0 || val >= _Missions.Length)  return;
		TutorialMissionInfo mInfo = _Missions[val];
		if(_missionHandler.ContainsKey(mInfo._Type) == false) return; //no such mission
		_missionHandler[mInfo._Type].CheckMission();
	}
	
	//Just the double jump
	void EnableDoubleJump(int val)
	{
		if(_fliesInAir != null)
		{
			if(val > 0)
			{
				_fliesInAir.EnableDoubleJump(true);
			}
			else
			{
				_fliesInAir.EnableDoubleJump(false);
			}
		}
	}
	
	
	
	public void SetLevelLoopMode(int val)
	{
		// Positive turns looping on, and any other value turns it off.
		if(val > 0)
		{
			_LevelLoopMode = true;
		}
		else
		{
			_LevelLoopMode = false;
		}
	}
	
	
	//normal message		
	public void SetTutorialMissionText(string text)
	{
		if (_tutRefHandler._TutorialMissionTextPanel == null) {
						return;
				}
		var parent = _tutRefHandler._TutorialMissionTextPanel.transform.parent;//Parent holds the scaling, a layer at top holds the position, this is a workaround
		// Null or empty text hides the scaling parent instead of showing an empty panel.
		if(text == null || text == string.Empty)
		{
			parent.gameObject.SetActive(false);
		}
		else
		{
			parent.gameObject.SetActive(true);
			_tutRefHandler._TutorialMissionTextPanel.GetComponent<Text>().text = text;
		}
	}
	
	
	
	public Action _OnPlayerJumpedOverObstacles;
	void PlayerJumpedOverObstacles(int val)
	{
		// Relays to whichever callback a mission handler has set; when none is set, nothing
		// happens.
		if(_OnPlayerJumpedOverObstacles != null)
		{
			_OnPlayerJumpedOverObstacles();
		}
	}

	public void ShowPlayerDiePopup(bool state)
	{
		_tutRefHandler._TutorialPlayerDiePopup.SetActive(state);
		// The finger is hidden while the die popup shows and comes back when the popup closes.
		if(state == true)
		{
			ShowTheFinger(0);
		}
		else
		{
			ShowTheFinger(1);
		}
	}

	public Action _OnPlayerCollectedLetter;
	void LetterCollectedEvent(int val)
	{
		if(_OnPlayerCollectedLetter != null)
		{
			_OnPlayerCollectedLetter();
		}
	}


	/// Restarts the tutorial after the player dies, once the die popup is tapped.
	public void StartTutorialAfterPlayerDie()
	{
		//Hide the message
		ShowMessage(-1);
		//transform back to default
		PlayerUtil.ThePlayer().GetComponent<CharacterSwitcher>().ResetPuppetToolCharacter();
		PlayerAnimationController.ResumePlayer();
		//return position start
		PlayerUtil.ThePlayerController().ResetPlayer(_PlayerSpawnPosition);
		PlayerUtil.ThePlayer().GetComponent<FallsOnGround>().RestartGame();
		
		//Reset terrain level
		_terrainHandlerRef.ReInitializeWithTerrain(_TutorialTerrainName[0], TerrainLoader.GetTutorialTerrains());
		//currentTutorialLevel will be same as reset, so just call Force append -- to append next level
		_terrainHandlerRef.ForceAppendTerrain(_TutorialTerrainName[_currentTutorialLevel], TerrainLoader.GetTutorialTerrains());
		
		if(_showJumpButton)// was shown before and is no longer visible
		{
			ShowJumpIndicator(1);
		}
		else
		{
			ShowJumpIndicator (0);
		}
	}
	
	public void EndMission()
	{
	}
	
	//turn off all the UI for tutorials
	public void DisableAllUIElements()
	{	
		if(_gameHud == null)
		{
			_gameHud = _UIElements.GetComponent<GameHUDHelper>();
		}
		_gameHud.DisableAll();
		
	}
	public void RestoreAllUIElements()
	{	
		if(_gameHud == null)
		{
			_gameHud = _UIElements.GetComponent<GameHUDHelper>();
		}
		_gameHud.Restore();
		// Restoring the HUD also shows the jump button, which the tutorial may have hidden.
		ShowJumpIndicator(1);
	}

	public void ShowJumpIndicator(int val)
	{
		
		JumpButtonHandler jRef = GetJumpButtonHandler();
		// When no handler is found, nothing changes, including _showJumpButton.
		if(jRef == null)
		{
			return;
		}
		if(val > 0)
		{
			//Show button
			jRef.gameObject.SetActive(true);
			_showJumpButton = true;
		}
		else
		{
			//hide button
			jRef.gameObject.SetActive(false);
			_showJumpButton = false;
		}
	}

	public void ShowTheFinger(int val)
	{
		if(val > 0)
		{
			_TutUI.ShowFinger(true);
		}
		else
		{
			_TutUI.ShowFinger(false);
		}
	}

	#pragma warning disable 0219
	/// <summary>
	/// Plays the jump button's pressed animation on the frame event where the tutorial finger
	/// presses it.
	/// </summary>
	void SychJumpButtonPressWithFinger()
	{
		_jumpButtonRef.SetDownAnimation ();
	}
}
