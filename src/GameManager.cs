/*
 * Coordinates a run's screen flow and holds the static state the game shares: session and attempt
 * counters stored through ZPlayerPrefs, frame timing, trial and projectile flags, and the active
 * game mode. Awake registers the singleton, hooks the transition finish event and builds the trial
 * table, and Start puts the scene in its title state. PlayGame fades out the title, and the
 * transition's finish event calls FinishedTransitionNowPlayGame, which enters play and counts a
 * session. GameOver then picks a revive prompt, a letter popup or the game over screen, and
 * Restart, RestartGame and ReviveGame return to play. Static members reach scene objects through
 * _instance, so Awake must have run before they are called.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using GameAnalyticsSDK;

/// <summary>
/// Singleton: Awake stores the most recently awakened instance in _instance, and static members
/// such as StartTrialMode and GetRewardItemForTrial reach scene objects through it.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Static, so every reader shares it; StartFocus and ReleaseFocus set it, and under tutorial
    /// mode they copy TutorialModeManager.DisableInputs instead.
    /// </summary>
    private static bool _DisableInputsValue;
    private static GameManager _instance;
    /// <summary>
    /// Game-side multiplier that Update applies to produce DeltaTime and SmoothDeltaTime; it is
    /// separate from Unity's Time.timeScale, which StartFocus and ReleaseFocus change directly.
    /// </summary>
    private static float _timeScale = 1.0f;
    private static float _deltaTime;
    private static float _smoothDeltaTime;

    public float _StartScreenPlayerOffsset = 10;
    public float _StartScreenKartOffsset = 10;
    public float _StartScreenCamHeight = 20;

    /// <summary>
    /// True while a run is in play. The finish of the title transition, RestartGame, ReviveGame and
    /// PlayFromShopping set it, and Start and GameOver clear it; IsReadyToPlay also requires that
    /// the game is not paused.
    /// </summary>
    private bool _IsReady = false;


    public GameObject _StartScreenCanvas;
    public GameObject UIElements;

    public GameObject _GameOverScreen;
    /// <summary>
    /// Found in Start. PauseGame and the start and restart paths forward to it, so they need Start
    /// to have run first.
    /// </summary>
    private PlayLoop _ResetManager;
    /// <summary>
    /// Looked up in Start and again in RestartGame and ReviveGame; GameOver and StartTrialMode call
    /// into it.
    /// </summary>
    private GameOverManager _GOManager;
    private GameObject _UIParticle;

    public Text _GOText;
    /// <summary>
    /// Raised by PlayGame and by the store-screen StartTrialMode overloads as the move into play
    /// begins; OnGameStarted fires later, once play has actually started, in both
    /// FinishedTransition methods.
    /// </summary>
    public System.Action OnTransitionToGameStarted;
    public System.Action OnGameStarted;

    //Revive
    private ReviveScreen _ReviveScreen;

    //RankUp
    public Text _CurrentRank;

    //Game Over
    public bool _IsGameOver;

    public delegate void StartGame();
    public StartGame _DidGameStart;
    /// <summary>
    /// Found in Awake so that its finish event can be subscribed before Start asks it to fade the
    /// title in.
    /// </summary>
    private TransitionHandler _TransitionHandler;
    private TextPromptController _TextPromptController;

    public GameObject _SettingsPanel;
    public Button _BobbleButton;
    public Button _SocialButton;
    public Button _SettingsButton;
    public GameObject _bheem;

    /// <summary>
    /// Found in Start; StartFocus and ReleaseFocus both need it.
    /// </summary>
    private CameraZoom _gameCameraZoomRef;


    public static bool DisableInputs
    {
        get { return _DisableInputsValue; }
        set { _DisableInputsValue = value; }
    }

    public static GameManager Instance
    {
        get
        {
            return _instance;
        }
    }
    public static float DeltaTime { get { return _deltaTime; } }

    public static float SmoothDeltaTime { get { return _smoothDeltaTime; } }

    public static float TimeScaleSetting
    {
        get
        {
            return _timeScale;
        }
        set
        {
            _timeScale = value;
        }
    }

    /// <summary>
    /// The default of 1 is what Restart uses. The deltas saved here are Unity's raw values, and
    /// they stay until Update overwrites them with scaled ones on the next frame.
    /// </summary>
    public static void SetTimeScale(float scale = 1.0f)
    {
        TimeScaleSetting = scale;
        _deltaTime = Time.deltaTime;
        _smoothDeltaTime = Time.smoothDeltaTime;
    }

    /// <summary>
    /// Read-only view of the same field that TimeScaleSetting reads and writes.
    /// </summary>
    public static float TimeScale
    {
        get
        {
            return _timeScale;
        }
    }

    // Session update
    private static string PLAYER_GAME_SESSIONS = "GameSession";


    /// <summary>
    /// Session count loaded once by Initialize and then kept in memory; SetSession increments it
    /// and writes it back.
    /// </summary>
    private static int _CachedSessionNumber;
    private static int _CachedReviewPref;


    /// <summary>
    /// Guard that makes Initialize run its load only once per process.
    /// </summary>
    static bool _Initialized = false;

    public GameState _GameState;
    /// <summary>
    /// Idempotent: the first call loads the stored session count and every later call returns at
    /// once. Awake and GetSesstionNumber both call it, so the count is available even before Awake
    /// runs.
    /// </summary>
    public static void Initialize()
    {
        if (_Initialized) return;

        _Initialized = true;
        _CachedSessionNumber = GetSessionNumberFromPref();
    }

    /// <summary>
    /// Creates the key with 0 when it is absent, so a fresh install reads 0 and the key exists from
    /// then on.
    /// </summary>
    private static int GetSessionNumberFromPref()
    {
        //if doesnt have key set the cache to zero
        if (!ZPlayerPrefs.HasKey(PLAYER_GAME_SESSIONS))
        {
            ZPlayerPrefs.SetInt(PLAYER_GAME_SESSIONS, 0);
            ZPlayerPrefs.Save();
        }
        return ZPlayerPrefs.GetInt(PLAYER_GAME_SESSIONS);
    }

    /// <summary>
    /// Counts one run. For example, a stored 4 becomes 5 and is written back, the store and rank
    /// handlers record the session, the attempt counter for the current rank goes up, and the game
    /// over reason is cleared. The single Save at the end also persists the attempt write made in
    /// between. The play, restart and shop-play paths all call it.
    /// </summary>
    public static void SetSession()
    {
        _CachedSessionNumber++;
        ZPlayerPrefs.SetInt(PLAYER_GAME_SESSIONS, _CachedSessionNumber);
        NewStoreManager.AddSessionNumToCharacter();
        RankAndMissionsHandler.AddSessionNumber();
        IncrementLevelAttemptsCount(RankAndMissionsHandler.GetCurrentRank());
        _GameOverReason = GameOverReason.Unknown;

        ZPlayerPrefs.Save();
    }

    // Why the run ended: set by what ends it (a valley fall), cleared when a run starts or is revived.
    private static GameOverReason _GameOverReason = GameOverReason.Unknown;

    /// <summary>
    /// Writes the static field, so the reason is shared across instances and lasts until SetSession
    /// or ReviveGame clears it.
    /// </summary>
    public void SetGameOverReason(GameOverReason reason)
    {
        _GameOverReason = reason;
    }

    public GameOverReason GetGameOverReason()
    {
        return _GameOverReason;
    }

    private static string UNIQUE_RUN_ID = "UniqueRunId";

    /// <summary>
    /// One id per run: made on the first ask and kept until ResetPreferenceForUniqueRunId clears it
    /// at game over.
    /// </summary>
    public static string GetUniqueRunId()
    {
        if (!ZPlayerPrefs.HasKey(UNIQUE_RUN_ID))
        {
            // Guid gives a fresh random id. It is stored at once, so every later call in the same
            // run returns the same string.
            ZPlayerPrefs.SetString(UNIQUE_RUN_ID, Guid.NewGuid().ToString());
            ZPlayerPrefs.Save();
        }
        return ZPlayerPrefs.GetString(UNIQUE_RUN_ID);
    }

    public static void ResetPreferenceForUniqueRunId()
    {
        // Once the key is deleted, the next GetUniqueRunId call creates a new id.
        ZPlayerPrefs.DeleteKey(UNIQUE_RUN_ID);
        ZPlayerPrefs.Save();
    }

    /// <summary>
    /// Key prefix joined with the rank number; for example, rank 3 uses the key LevelAttempts_3.
    /// </summary>
    private static string LEVEL_ATTEMPTS = "LevelAttempts_";

    /// <summary>
    /// Runs started at the given rank; SetSession counts each run.
    /// </summary>
    public static int GetLevelAttemptsCount(int rank)
    {
        // No key means no runs yet at that rank, so 0 is returned without writing one.
        if (!ZPlayerPrefs.HasKey(LEVEL_ATTEMPTS + rank))
        {
            return 0;
        }
        return ZPlayerPrefs.GetInt(LEVEL_ATTEMPTS + rank);
    }

    /// <summary>
    /// Reads, increments and writes without saving; SetSession calls Save after calling it.
    /// </summary>
    private static void IncrementLevelAttemptsCount(int rank)
    {
        ZPlayerPrefs.SetInt(LEVEL_ATTEMPTS + rank, GetLevelAttemptsCount(rank) + 1);
    }

    /// <summary>
    /// Calls Initialize so that a call made before Awake still loads the stored count.
    /// </summary>
    public static int GetSesstionNumber()
    {
        Initialize();
        return _CachedSessionNumber;
    }

    /// <summary>
    /// Runs before Start, so it sets the singleton, hooks the transition finish to
    /// FinishedTransitionNowPlayGame and builds the trial table. It leaves the start, game over and
    /// UI roots active, and Start then hides the latter two.
    /// </summary>
    void Awake()
    {
        _instance = this;
        _TransitionHandler = FindObjectOfType<TransitionHandler>();
        _TextPromptController = FindObjectOfType<TextPromptController>();
        _TransitionHandler._OnTransitionFinish += FinishedTransitionNowPlayGame;


        _ReviveScreen = FindObjectOfType<ReviveScreen>();
        _StartScreenCanvas.SetActive(true);
        _GameOverScreen.SetActive(true);
        UIElements.SetActive(true);
        Initialize();
        InitializeTrialMode();
    }

    private void DisableSinglePlayerStartScreen()
    {
        _StartScreenCanvas.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        // ShowHome also reaches this method, so it resets everything a run changes: Unity's time
        // scale back to 1, not ready, title fade-in, dead text and revive count, sound, game state
        // back to IN_START, and projectile mode off.
        Time.timeScale = 1;
        _IsReady = false;
        _ResetManager = FindObjectOfType<PlayLoop>();
        _StartScreenCanvas.SetActive(true);
        _TransitionHandler.TitleScreenFadeIn();
        UIElements.SetActive(false);
        _GameOverScreen.SetActive(false);
        _GOManager = FindObjectOfType<GameOverManager>();
        _gameCameraZoomRef = FindObjectOfType<CameraZoom>();
        _TextPromptController.ResetDeadText();
        ReviveScreen.ResetReviveAmount();

        // Reapplies the saved music setting to the sound system.
        SoundManager.SetMusic(SoundManager.GetMusicState());

        //Reset Settings
        if (SoundManager.GetMusicState())
        {
            SoundManager.PlayEffect(SoundEffects.UI_MUSIC);
        }

        SoundManager.StopEffects();

        _GameState = GameState.IN_START;
        EndProjectileMode();
    }

    public TransitionHandler GetTransitionHandler()
    {
        return _TransitionHandler;
    }

    /// <summary>
    /// Turns on the controller only if one exists and is disabled; a null result is skipped.
    /// </summary>
    void OnTitleScreenFadeInComplete()
    {
        GooglePlayGamesController ggpc = FindObjectOfType<GooglePlayGamesController>();
        if (ggpc != null && ggpc.enabled == false)
        {
            ggpc.enabled = true;
        }
    }

    private bool _gamePaused = false;
    /// <summary>
    /// Only records the flag and tells PlayLoop; IsReadyToPlay reads the flag.
    /// </summary>
    public void PauseGame(bool pause)
    {
        _gamePaused = pause;
        if (_gamePaused)
        {
            _ResetManager.GamePaused();
        }
        else
        {
            _ResetManager.GameResumed();
        }
    }

    public bool IsGamePaused()
    {
        return _gamePaused;
    }

    /// <summary>
    /// False while paused even if a run is on, unlike IsGamePlaying, which ignores pause.
    /// </summary>
    public bool IsReadyToPlay()
    {
        return _IsReady && (!IsGamePaused());
    }

    public bool IsGamePlaying()
    {
        return _IsReady;
    }

    public void SetGameReady(bool state)
    {
        _IsReady = state;
    }

    // Update is called once per frame
    void Update()
    {
        // Recomputed every frame as Unity's delta times the game-side scale; for example, 0.016 s
        // at scale 0.5 gives 0.008 s.
        _deltaTime = Time.deltaTime * _timeScale;
        _smoothDeltaTime = Time.smoothDeltaTime * _timeScale;
    }

    /// <summary>
    /// Closes the settings animation, starts the title fade-out and sets the player skiing. The
    /// switch into play happens later in FinishedTransitionNowPlayGame, which Awake subscribed to
    /// the transition handler's finish event.
    /// </summary>
    public void PlayGame()
    {
        ResetSettingsAnimation();
        _TransitionHandler.TitleScreenFadeOut();
        SoundManager.UnHandleUI();

        if (OnTransitionToGameStarted != null)
        {
            OnTransitionToGameStarted();
        }
        BackButtonHandler.IsGameScreenActive = true;

        PlayerAnimationController.StartSkiing();
        PlayerUtil.ThePlayer().GetComponent<PlayerEffectsHandler>().EnableTronTrail();

        GoogleAnalyticsV4.getInstance().LogScreen("play_start");

    }

    public void FinishedTransitionNowPlayGame()
    {
        // Skipped while the tutorial is enabled.
        if (!TutorialModeManager.IsTutorialEnabled())
            _TransitionHandler.MissionPanelInGameFadeIn();

        // An active start canvas marks a first start from the title: only then is the canvas
        // hidden, the run marked ready, the SFX setting reapplied and a session counted. If the
        // canvas is already hidden, as OpenShoppingPanel leaves it, these steps are skipped and
        // PlayFromShopping does them itself.
        if (_StartScreenCanvas.activeSelf)
        {
            _StartScreenCanvas.SetActive(false);
            _IsReady = true;
            SoundManager.SetSFX(SoundManager.GetSFXState());
            SetSession();
        }
        SoundManager.PlayEffect(SoundEffects.ON_GROUND);
        _ResetManager.PlayStarted();
        if (OnGameStarted != null)
        {
            OnGameStarted();
        }

        PlayableCharacter thisTurnChar = NewStoreManager.GetSelectedPlayableCharacter();
        // The design event name is the prefix followed by the enum value's text.
        GameAnalytics.NewDesignEvent("SelectedCharacter:" + thisTurnChar);

        int currentRank = RankAndMissionsHandler.GetCurrentRank();
        int totalRanks = RankAndMissionsHandler.GetTotalRanks();
        // At or past the last rank, UIElements is shown but its missions panel child is hidden.
        if (currentRank >= totalRanks)
        {
            UIElements.SetActive(true);
            Transform transform = UIElements.transform.FindChild("MissionsPanel");
            transform.gameObject.SetActive(false);
        }
        _GameState = GameState.IN_PLAY;
        TouchPosition.GameStarted();
        InternetConnectionHandler._GameStartedDisableBeacon();
    }

    /// <summary>
    /// Same entry into play as FinishedTransitionNowPlayGame, but it does not mark the run ready,
    /// fade in the mission panel, send the character analytics event or run the top-rank check.
    /// </summary>
    public void FinishTransitionNowPlayInMultiplayerMode()
    {
        if (_StartScreenCanvas.activeSelf)
        {
            _StartScreenCanvas.SetActive(false);
            SoundManager.SetSFX(SoundManager.GetSFXState());
            SetSession();
        }
        SoundManager.PlayEffect(SoundEffects.ON_GROUND);
        _ResetManager.PlayStarted();
        if (OnGameStarted != null)
        {
            OnGameStarted();
        }

        PlayableCharacter thisTurnChar = NewStoreManager.GetSelectedPlayableCharacter();

        _GameState = GameState.IN_PLAY;
        TouchPosition.GameStarted();
        InternetConnectionHandler._GameStartedDisableBeacon();
    }

    public void OpenShopButtonClick()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("StartScreen", "Store");

        OpenShoppingPanel();
    }

    /// <summary>
    /// Hides both the home root and the game over root before the store opens, and hides the
    /// character, which PlayFromShopping makes visible again.
    /// </summary>
    public void OpenShoppingPanel()
    {
        _StartScreenCanvas.SetActive(false);
        _GameOverScreen.SetActive(false);
        FindObjectOfType<StoreScreenController>().LaunchStoreScreenFromMainScreen();
        PlayerAnimationController.ResumePlayer();
        FindObjectOfType<CharacterSwitcher>().ToggleCharacterVisibility(false);
    }

    /// <summary>
    /// Returns home through PlayLoop and clears the back-button handler's game over flag.
    /// </summary>
    public void ShowHomeFromStoreScreen()
    {
        _ResetManager.ShowHome();

        if (BackButtonHandler.IsGameOverScreenActive)
        {
            BackButtonHandler.IsGameOverScreenActive = false;
        }
    }

    /// <summary>
    /// Restarts a run from the game over or store paths. PlayLoop resets the level; projectile
    /// mode, time scale 1 and inputs are restored; then a session is counted and the state goes
    /// back to IN_PLAY. The store-screen StartTrialMode overloads call it.
    /// </summary>
    public void Restart()
    {
        _GameOverScreen.SetActive(false);
        _ResetManager.ResetGame();

        EndProjectileMode();
        SetTimeScale();
        DisableInputs = false;

        SetSession();
        SoundManager.UnHandleUI();
        BackButtonHandler.IsGameScreenActive = true;
        _GameState = GameState.IN_PLAY;
        TouchPosition.GameStarted();
        InternetConnectionHandler._GameStartedDisableBeacon();
        PlayerUtil.ThePlayer().GetComponent<PlayerEffectsHandler>().EnableTronTrail();
    }

    /// <summary>
    /// When set, GameOver calls only this and returns, skipping the laddoo tally and every screen.
    /// </summary>
    static Action _overrideGameOverCallBack;

    public static void SetGameOverOverrideForTutorial(System.Action callback)
    {
        _overrideGameOverCallBack = callback;
    }

    /// <summary>
    /// Clears the ready flag, banks the laddoos, then picks a screen. With _IsGameOver set,
    /// ShowReviveScreen chooses between the revive prompt and the letter popup; otherwise it goes
    /// straight to the game over screen with the high score check.
    /// </summary>
    public void GameOver()
    {
        if (_overrideGameOverCallBack != null)
        {
            _overrideGameOverCallBack();
            return;
        }

        _IsReady = false;

        //Also add Laddoos to Total
        LaddooController.AddLaddoosToTotal();

        if (_IsGameOver)
        {
            if (ShowReviveScreen())
            {
                _TextPromptController.SetReviveText();

                //revive animation
                int revive = ReviveScreen.GetReviveAmount();
                // Shows the revive prompt with the current revive amount and 5.0f as its second
                // argument.
                _ReviveScreen.SetReviveScreen(revive, 5.0f);
            }
            else
            {
                string letter = RankAndMissionsHandler.GetPresentMissionWord();
                int missionProgress = RankAndMissionsHandler.LoadActiveMissionProgress();
                // Components are given on a 0–255 scale and divided by 255 to reach Unity's 0–1
                // colour range, alpha included.
                Color back = new Vector4(3.0f, 20.0f, 68.0f, 50.0f) / 255.0f;
                CBHAAnalyticsHandler.ReportScreen("LetterCollectPopUp");
                GameAnalytics.NewDesignEvent("MissionGating:Revive:LetterCollectPopUp");
                // The popup reports its result through this callback. Success advances the
                // mission, saves it and shows the rank-up scene; failure hides the popup and
                // revive UI and shows the game over screen.
                LCNotificationController._Instance.ShowLCPopUp(letter, missionProgress, back, (bool success) =>
                {
                    if (success)
                    {
                        GameAnalytics.NewDesignEvent("MissionGating:VideoWatched:LastLetter");
                        GameAnalytics.NewDesignEvent("MissionGating:VideoWatched:Letter");
                        GameAnalytics.NewDesignEvent("MissionGating:RankUp");
                        GetComponent<RankAndMissionsHandler>().MissionProgress();
                        RankAndMissionsHandler.SaveProgress();
                        _ReviveScreen._UIElements.SetActive(false);
                        //Show the revive button and revive animation but without reviving :D
                        _ReviveScreen.SetUIElementsPostRevive();
                        CBHAAnalyticsHandler.ReportUIButtonPress("LetterCollectPopUp", "Ok");
                        GetComponent<RankUpScene>().SetRankUpScene();
                        LCNotificationController._Instance.Reset();
                    }
                    else
                    {
                        CBHAAnalyticsHandler.ReportUIButtonPress("LetterCollectPopUp", "Close");
                        LCNotificationController._Instance._LCCanvas.SetActive(false);
                        GetComponent<ReviveScreen>()._UIElements.SetActive(false);
                        GetComponent<ReviveScreen>().SetUIElementsPostRevive();
                        BackButtonHandler.IsGameScreenActive = false;
                        _GOManager.SetGameOverScreen(ScoreManager.CheckForHighScore());
                    }
                });
            }
        }
        else
        {
            BackButtonHandler.IsGameScreenActive = false;
            _GOManager.SetGameOverScreen(ScoreManager.CheckForHighScore());
        }
    }

    /// <summary>
    /// False only when online, the mission is not achieved and the player is on the last-but-one
    /// word; that case gets the letter popup in GameOver. Offline always shows the revive prompt.
    /// </summary>
    private bool ShowReviveScreen()
    {
        // Check if we should show the revive screen or the last but one screen
        if (InternetConnectionHandler.HasInternetConnection())
        {
            if (RankAndMissionsHandler.IsMissionAchieved())
            {
                return true;
            }
            else if (RankAndMissionsHandler.IsLastButOneWord())
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Reuses Start to put everything back in the title state.
    /// </summary>
    public void ShowHome()
    {
        BackButtonHandler.IsGameScreenActive = false;
        Start();
        PlayerUtil.ThePlayer().GetComponent<PlayerEffectsHandler>().DisableTronTrail();
    }

    /// <summary>
    /// Returns to play without counting a session. The character is made visible only when not
    /// mounted, and UIElements is shown unless the trial was started from the main screen. The
    /// revive count is reset here.
    /// </summary>
    public void RestartGame()
    {
        //Keep game state manageable. DO NOT spaghettify

        if (!PlayerUtil.ThePlayerMountController().IsOnMount)
            _bheem.GetComponent<CharacterSwitcher>().ToggleCharacterVisibility(true); //Making the player visible

        _IsReady = true;

        if (!StartScreenHandler._Instance._TrialFromMainScreen)
        {
            UIElements.SetActive(true);
        }
        _GOText.text = string.Empty;
        _GameOverScreen.SetActive(false);
        _GOManager = FindObjectOfType<GameOverManager>();
        _TransitionHandler.MissionPanelInGameFadeIn();
        //Changed for the Shandaar Scene to Work
        _TextPromptController.ResetDeadText();
        ReviveScreen.ResetReviveAmount();
        DisableInputs = false;
        _ResetManager.PlayStarted();
        SoundManager.PlayEffect(SoundEffects.ON_GROUND);

    }

    /// <summary>
    /// Continues the current run: ready again, reason cleared and screens hidden, but the revive
    /// count is left as is and PlayLoop is not told to start.
    /// </summary>
    public void ReviveGame()
    {
        //Keep game state manageable. DO NOT spaghettify
        _IsReady = true;
        _GameOverReason = GameOverReason.Unknown;

        UIElements.SetActive(true);
        _GOText.text = string.Empty;
        _GameOverScreen.SetActive(false);
        _GOManager = FindObjectOfType<GameOverManager>();
        _TextPromptController.ResetDeadText();
    }

    public void Feedback()
    {
        Application.OpenURL("http://tinyurl.com/pca9h79");
    }

    /// <summary>
    /// From the title state (IN_START) this does the whole first start plus the session count;
    /// otherwise PlayLoop resets the game. Either way the animator parameters are reset before
    /// skiing starts, so values left over from the store do not carry over.
    /// </summary>
    public void PlayFromShopping()
    {
        _bheem.GetComponent<CharacterSwitcher>().ToggleCharacterVisibility(true);//Making the player visible
        if (BackButtonHandler.IsGameOverScreenActive)
        {
            BackButtonHandler.IsGameOverScreenActive = false;
        }
        if (_GameState == GameState.IN_START)
        {
            FinishedTransitionNowPlayGame();
            _IsReady = true;
            SoundManager.SetSFX(SoundManager.GetSFXState());
            SetSession();
        }
        else
        {
            _ResetManager.ResetGame();
        }

        SoundManager.UnHandleUI();

        PlayerAnimationController.ResetAllParameters();
        PlayerAnimationController.StartSkiing();

        BackButtonHandler.IsGameScreenActive = true;
    }

    public enum FocusEvent
    {
        MILESTONE,
        DIE
    }

    /// <summary>
    /// Per-event settings; StartFocus uses the first profile whose _Event matches.
    /// </summary>
    [Serializable]
    public class FocusEventProfile
    {
        public FocusEvent _Event;
        public float _FocusCameraSize = 30;
        public float _FocusSpeed = 0.5f;
        public float _FocusDuration = 1f;
        [Range(0, 1f)]
        public float _SlowGameFactor = 0.2f;
        public bool _BlockInputs = true;
        public bool _LockToPlayer = true;
        public Vector2 _LockOffset = Vector2.zero;
    }

    public FocusEventProfile[] _FocusEvents;
    /// <summary>
    /// Remembers whether this focus blocked inputs, so ReleaseFocus unblocks only what it blocked.
    /// </summary>
    bool _FocusBlockInputs = false;
    /// <summary>
    /// Prevents overlapping focuses: a second StartFocus call while one is active does nothing.
    /// </summary>
    bool _FocusActive = false;

    /// <summary>
    /// Zooms the camera on the player, slows time and optionally blocks inputs, then schedules
    /// ReleaseFocus. With no matching profile nothing happens and _FocusActive stays false.
    /// </summary>
    public void StartFocus(FocusEvent fe = FocusEvent.MILESTONE)
    {
        if (_FocusActive)
            return;

        _FocusBlockInputs = false;

        FocusEventProfile mfe = Array.Find(_FocusEvents, (ep) =>
        {
            if (ep._Event == fe)
            {
                return true;
            }
            return false;
        });

        if (mfe == null)
            return;

        _FocusBlockInputs = mfe._BlockInputs;

        _gameCameraZoomRef.StartCameraFocus(PlayerUtil.ThePlayer(),
                                            mfe._FocusCameraSize,
                                            mfe._FocusSpeed,
                                            mfe._LockToPlayer,
                                            mfe._LockOffset);
        _FocusActive = true;
        // The delay is the duration times the slow factor; for example, 1 × 0.2 gives 0.2.
        this.RunLater(mfe._FocusDuration * (mfe._SlowGameFactor), () =>
        {
            ReleaseFocus();
        });
        if (mfe._BlockInputs)
        {
            DisableInputs = true;
            // In tutorial mode the tutorial's own input flag overrides the block.
            if (TutorialModeManager.IsTutorialEnabled()) DisableInputs = TutorialModeManager.DisableInputs;
        }

        Time.timeScale = mfe._SlowGameFactor;
    }

    /// <summary>
    /// Returns unless a focus is active, so the scheduled call and any earlier manual call cannot
    /// both act. It sets the time scale back to 1 regardless of what set it meanwhile.
    /// </summary>
    public void ReleaseFocus()
    {
        if (!_FocusActive)
            return;

        Time.timeScale = 1.0f;
        _gameCameraZoomRef.EndCameraFocus();
        if (_FocusBlockInputs)
        {
            DisableInputs = false;
            if (TutorialModeManager.IsTutorialEnabled()) DisableInputs = TutorialModeManager.DisableInputs;
        }

        _FocusActive = false;
    }

    public void ShowVideoTrailer()
    {
        Application.OpenURL("https://www.youtube.com/watch?v=o-_etNWpRrc");
    }

    #region Trial Mode Handling

    //------------- Upsell Priority --------------//

    static string UPSELL_PRIORITY_FOR_TRIAL = "UPSELL_PRIORITY_FOR_TRIAL";

    static void SetUpsellPriorityForTrial(int val)
    {
        // Writes without calling Save.
        ZPlayerPrefs.SetInt(UPSELL_PRIORITY_FOR_TRIAL, val);
    }

    /// <summary>
    /// A missing key is created as 0, so the rotation starts at its first stage.
    /// </summary>
    static int GetUpsellPriorityForTrial()
    {
        if (ZPlayerPrefs.HasKey(UPSELL_PRIORITY_FOR_TRIAL))
        {
            return ZPlayerPrefs.GetInt(UPSELL_PRIORITY_FOR_TRIAL);
        }
        else
        {
            SetUpsellPriorityForTrial(0);
            return 0;
        }
    }

    public static void ResetUpsellPriorityForTrialMode()
    {
        SetUpsellPriorityForTrial(0);
    }
    //------------- End Upsell Priority ---------//

    static System.Action[] _trialInitializers;
    /// <summary>
    /// Builds one action per UnlockReward value, indexed by the enum's integer value and sized by
    /// its number of names. Character entries switch to that character; mount entries give the
    /// player a trial mount and set the mount trial flag. Entries left unassigned stay null, and
    /// StartTrialMode ignores them. Awake calls this, so each load rebuilds the table and clears
    /// the trial flag.
    /// </summary>
    static void InitializeTrialMode()
    {
        int rewardCount = Enum.GetNames(typeof(UnlockReward)).Length;
        _trialInitializers = new System.Action[rewardCount];

        //Character
        _trialInitializers[(int)UnlockReward.CLASSIC_BHEEM] = () =>
        {
            // The switcher is looked up when the action runs, not when the table is built.
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.APNA_BHEEM, true);
        };
        _trialInitializers[(int)UnlockReward.SWAMIJI] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.SWAMIJI, true);
        };
        _trialInitializers[(int)UnlockReward.KALIA] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.KALIA, true);
        };
        _trialInitializers[(int)UnlockReward.DANCER] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.DANCER, true);
        };
        _trialInitializers[(int)UnlockReward.TRON_BHEEM] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.TRON_BHEEM, true);
        };
        _trialInitializers[(int)UnlockReward.WONDER_CHUTKI] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.WONDER_CHUTKI, true);
        };
        _trialInitializers[(int)UnlockReward.SALMAN] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.SALMAN, true);
        };
        _trialInitializers[(int)UnlockReward.DEEPIKA] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.DEEPIKA, true);
        };
        _trialInitializers[(int)UnlockReward.AMITABH] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.AMITABH, true);
        };
        _trialInitializers[(int)UnlockReward.KATRINA] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.KATRINA, true);
        };
        _trialInitializers[(int)UnlockReward.SRK] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.SRK, true);
        };
        _trialInitializers[(int)UnlockReward.SUNNY] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.SUNNY, true);
        };
        _trialInitializers[(int)UnlockReward.RAJNI] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.RAJNI, true);
        };
        _trialInitializers[(int)UnlockReward.RAJA_BHEEM] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.RAJA_BHEEM, true);
        };
        _trialInitializers[(int)UnlockReward.SWEET_CHUTKI] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.SWEET_CHUTKI, true);
        };
        _trialInitializers[(int)UnlockReward.RANI_CHUTKI] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.RANI_CHUTKI, true);
        };
        _trialInitializers[(int)UnlockReward.RAJU] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.SHANDAAR_RAJU, true);
        };
        _trialInitializers[(int)UnlockReward.JAGGU] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.JAGGU, true);
        };
        _trialInitializers[(int)UnlockReward.XMAS_BHEEM] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.CHRISTMAS_BHEEM, true);
        };
        _trialInitializers[(int)UnlockReward.BHAKTIMAAN] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.SHAKTIMAN, true);
        };
        _trialInitializers[(int)UnlockReward.SACHIN] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.SACHIN, true);
        };
        _trialInitializers[(int)UnlockReward.BOLT] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.BOLT, true);
        };
        _trialInitializers[(int)UnlockReward.DHONI] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.DHONI, true);
        };
        _trialInitializers[(int)UnlockReward.MARY] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.MARY, true);
        };
        _trialInitializers[(int)UnlockReward.SANIA] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.SANIA, true);
        };
        _trialInitializers[(int)UnlockReward.NEHWAL] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.NEHWAL, true);
        };
        _trialInitializers[(int)UnlockReward.MESSI] = () =>
        {
            CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
            charSwitcher.SelectCharacter(PlayableCharacter.MESSI, true);
        };

        //Mounts
        _trialInitializers[(int)UnlockReward.DOG_WITH_SWEATER] = () =>
        {
            // Each mount entry pairs a MountType with either None or Shield, looks up the player
            // at call time and sets the mount trial flag.
            PlayerUtil.ThePlayer().GetComponent<PlayerMountController>().SetMountForTrialMode(MountType.Dog, MountUpgradeType.None);
            _mountTrialModeActive = true;
        };
        _trialInitializers[(int)UnlockReward.DOG_SHIELD] = () =>
        {
            PlayerUtil.ThePlayer().GetComponent<PlayerMountController>().SetMountForTrialMode(MountType.Dog, MountUpgradeType.Shield);
            _mountTrialModeActive = true;
        };
        _trialInitializers[(int)UnlockReward.AUTO_RICKSHAW] = () =>
        {
            PlayerUtil.ThePlayer().GetComponent<PlayerMountController>().SetMountForTrialMode(MountType.Rickshaw, MountUpgradeType.None);
            _mountTrialModeActive = true;
        };
        _trialInitializers[(int)UnlockReward.AUTO_SHIELD] = () =>
        {
            PlayerUtil.ThePlayer().GetComponent<PlayerMountController>().SetMountForTrialMode(MountType.Rickshaw, MountUpgradeType.Shield);
            _mountTrialModeActive = true;
        };
        _trialInitializers[(int)UnlockReward.BUFFALO] = () =>
        {
            PlayerUtil.ThePlayer().GetComponent<PlayerMountController>().SetMountForTrialMode(MountType.Buffalo, MountUpgradeType.None);
            _mountTrialModeActive = true;
        };
        _trialInitializers[(int)UnlockReward.BUFFALO_SHIELD] = () =>
        {
            PlayerUtil.ThePlayer().GetComponent<PlayerMountController>().SetMountForTrialMode(MountType.Buffalo, MountUpgradeType.Shield);
            _mountTrialModeActive = true;
        };
        _trialInitializers[(int)UnlockReward.ELEPHANT] = () =>
        {
            PlayerUtil.ThePlayer().GetComponent<PlayerMountController>().SetMountForTrialMode(MountType.Elephant, MountUpgradeType.None);
            _mountTrialModeActive = true;
        };
        _trialInitializers[(int)UnlockReward.ELEPHANT_SHIELD] = () =>
        {
            PlayerUtil.ThePlayer().GetComponent<PlayerMountController>().SetMountForTrialMode(
                MountType.Elephant,
                MountUpgradeType.Shield);
            _mountTrialModeActive = true;
        };

        //Mount filters
        InitMountUpgradeFilters();

        _trialModeActive = false;
    }

    /// <summary>
    /// Re-selects the character saved in the store, undoing any switch made by a character trial.
    /// </summary>
    public static void RestoreSelectedPlayableCharacter()
    {
        CharacterSwitcher charSwitcher = FindObjectOfType<CharacterSwitcher>();
        PlayableCharacter character = NewStoreManager.GetSelectedPlayableCharacter();
        charSwitcher.SelectCharacter(character, true);
    }

    /// <summary>
    /// Rows are {basic, shielded} pairs: FilterHigherUpgradeMountRewards reads column 0 as the
    /// basic form and column 1 as the upgrade. The elephant pair is not listed, so both elephant
    /// entries are kept.
    /// </summary>
    static void InitMountUpgradeFilters()
    {
        _mountUpgradeFilter = new UnlockReward[,] {
            {UnlockReward.DOG_WITH_SWEATER, UnlockReward.DOG_SHIELD},
            {UnlockReward.AUTO_RICKSHAW, UnlockReward.AUTO_SHIELD},
            {UnlockReward.BUFFALO, UnlockReward.BUFFALO_SHIELD}
        };
    }

    static bool _trialModeActive = false;

    public static bool IsTrialModeActive()
    {
        return _trialModeActive;
    }

    public static void ForceTrialModeActive()
    {
        _trialModeActive = true;
    }

    /// <summary>
    /// Set only by mount trials; the character overload of StartTrialMode leaves it unchanged.
    /// </summary>
    static bool _mountTrialModeActive = false;

    public static bool IsMountTrialModeActive()
    {
        return _mountTrialModeActive;
    }

    /// <summary>
    /// Ignores NONE and rewards with no action. It restores the saved character first, so a mount
    /// trial uses that character while a character trial then replaces it, and then it restarts
    /// through GameOverManager.
    /// </summary>
    public static void StartTrialMode(UnlockReward trialObject)
    {
        if (trialObject == UnlockReward.NONE) return;

        int index = (int)trialObject;
        if (_trialInitializers[index] == null)
            return;

        RestoreSelectedPlayableCharacter();
        _trialInitializers[index]();
        _trialModeActive = true;

        _instance._GOManager.RestartGame();

        // TrimForGA is applied to the enum text to build the event name.
        GameAnalytics.NewDesignEvent("TryMe:GameOverScreen:" + trialObject.ToString().TrimForGA());
    }

    /// <summary>
    /// Sets the trial flag before switching. When the trial was not launched from the main screen,
    /// it also hides the start canvas and closes the store; Restart then begins the run.
    /// </summary>
    public static void StartTrialMode(PlayableCharacter character)
    {
        if (character == PlayableCharacter.NONE) return;
        _trialModeActive = true;
        _instance._bheem.GetComponent<CharacterSwitcher>().SelectCharacter(character, true);

        if (!StartScreenHandler._Instance._TrialFromMainScreen)
        {
            Instance._StartScreenCanvas.SetActive(false);
            GameObject.FindObjectOfType<StoreScreenController>().CloseStoreScreen();
        }

        PlayerAnimationController.ResumePlayer();
        _instance.Restart();
        BackButtonHandler.IsGameOverScreenActive = false;
        if (_instance.OnTransitionToGameStarted != null)
        {
            _instance.OnTransitionToGameStarted();
        }

        GameAnalytics.NewDesignEvent("TryMe:StoreScreen:" + character.ToString().TrimForGA());
    }

    /// <summary>
    /// Resets the upsell priority to 0, so the next GetRewardItemForTrial starts its rotation over.
    /// </summary>
    public static void StartTrialMode(MountType mount, MountUpgradeType upgrade)
    {
        _mountTrialModeActive = _trialModeActive = true;
        ResetUpsellPriorityForTrialMode();
        Instance._StartScreenCanvas.SetActive(false);
        GameObject.FindObjectOfType<StoreScreenController>().CloseStoreScreen();
        RestoreSelectedPlayableCharacter();
        _instance._bheem.GetComponent<PlayerMountController>().SetMountForTrialMode(mount, upgrade);

        _instance.Restart();
        BackButtonHandler.IsGameOverScreenActive = false;
        if (_instance.OnTransitionToGameStarted != null)
        {
            _instance.OnTransitionToGameStarted();
        }

        GameAnalytics.NewDesignEvent("TryMe:StoreScreen:" + mount.ToString().TrimForGA() + ":" + upgrade.ToString().TrimForGA());
    }

    public static void EndTrialMode()
    {
        PlayerUtil.ThePlayer().GetComponent<PlayerMountController>().ResetMountPostTrialMode();
        _trialModeActive = false;
        _mountTrialModeActive = false;
    }

    /// <summary>
    /// Picks one reward to offer by rotating a stored stage across calls. Stage 0 takes the first
    /// unbought item, stage 1 takes a random D7 character or the next locked item, and stage 2
    /// takes a weighted pick, after which the stage returns to 0. If a stage yields NONE, the next
    /// stage runs in the same call. The stage reached is saved for the next call.
    /// </summary>
    public static UnlockReward GetRewardItemForTrial()
    {
        int lockIndex = -1;
        // lockIndex comes back as the first locked position in arr, or -1 when none is reported.
        UnlockReward[] arr = RankAndMissionsHandler.GetRewardsAvailableForTrial(out lockIndex);
        UnlockReward reward = UnlockReward.NONE;

        //Trial for Challenges and other non rank upgrades
        NonRankRewardInfo[] nonRankRewards = NewStoreManager.GetAllNonRankUpTrialObjects();
        if (nonRankRewards != null && nonRankRewards.Length > 0)
        {
            // Merging reorders arr, so lockIndex is updated by reference.
            arr = AddAdditionalRewards(arr, nonRankRewards, ref lockIndex);
        }
        int upsellPriority = GetUpsellPriorityForTrial();
        if (upsellPriority == 0 && reward == UnlockReward.NONE)
        {
            reward = GetNextUnPurchased(arr, lockIndex);
            upsellPriority++;
        }
        if (upsellPriority == 1 && reward == UnlockReward.NONE)
        {
            //Get Random D7 char only if D7 Trial active
            int d7CharProbability = 50;
            // A TryMe component on this object overrides the default probability of 50.
            TryMe tryMe = _instance.gameObject.GetComponent<TryMe>();
            if (tryMe != null)
            {
                d7CharProbability = tryMe._D7CharacterProbability;
            }
            reward = DailyRewardsHandler.GetRandomD7UnlockedCharacter();

            //if D7 try not active the old way to continue
            if (UnityEngine.Random.Range(0, 100) + 1 < (100 - d7CharProbability) &&
                lockIndex > -1)
            {
                // The roll plus 1 runs from 1 to 100. With probability 50 the test passes for 1 to
                // 49, so 49 in 100 calls replace the D7 pick with the next locked reward, and only
                // when a locked index exists.
                reward = GetNextLocked(arr, lockIndex);
            }
            upsellPriority++;
        }
        if (upsellPriority > 1 && reward == UnlockReward.NONE)
        {
            reward = GetProbabilisticChoice(arr, lockIndex);
            upsellPriority = 0;
        }
        SetUpsellPriorityForTrial(upsellPriority);
        return reward;
    }

    /// <summary>
    /// Merges the rank rewards, each given its unlock priority as a pseudo rank, with the non-rank
    /// rewards, and sorts them all by pseudo rank ascending. lockIndex then moves to wherever the
    /// previously locked reward landed. List.Sort is not stable, so entries with equal pseudo rank
    /// may come out in any order.
    /// </summary>
    private static UnlockReward[] AddAdditionalRewards(UnlockReward[] arr, NonRankRewardInfo[] nonRew, ref int lockIndex)
    {
        UnlockReward lockedReward = UnlockReward.NONE;
        // With no locked entry, NONE is the value searched for.
        if (lockIndex >= 0)
            lockedReward = arr[lockIndex];

        List<NonRankRewardInfo> nonRankRewardsList = new List<NonRankRewardInfo>(nonRew);
        foreach (var item in arr)
        {
            NonRankRewardInfo info = new NonRankRewardInfo();
            info._Reward = item;
            info._PseudoRank = RankAndMissionsHandler.GetUnlockPriorityOfReward(item);
            nonRankRewardsList.Add(info);
        }

        nonRankRewardsList.Sort((x, y) =>
        {
            if (x._PseudoRank < y._PseudoRank) return -1;
            if (x._PseudoRank > y._PseudoRank) return 1;
            return 0;
        });

        UnlockReward[] newRewards = new UnlockReward[nonRankRewardsList.Count];
        for (int i = 0; i < nonRankRewardsList.Count; i++)
        {
            newRewards[i] = nonRankRewardsList[i]._Reward;
            if (newRewards[i] == lockedReward)
            {
                lockIndex = i;
            }
        }

        return newRewards;
    }

    /// <summary>
    /// Drops a basic mount when its shield upgrade is also unlocked, so only the higher one is
    /// offered; unlocked means before lockedIndex, and a negative index treats every entry as
    /// unlocked. For example, [DOG_WITH_SWEATER, X, DOG_SHIELD, Y] with lockedIndex 3: the shield
    /// at 2 and the sweater at 0 are both below 3, so the sweater is removed. Indices are looked up
    /// in the list as it shrinks.
    /// </summary>
    private static UnlockReward[] FilterHigherUpgradeMountRewards(UnlockReward[] arr, int lockedIndex = -1)
    {
        if (lockedIndex < 0)
            lockedIndex = arr.Length;

        List<UnlockReward> rewardList = new List<UnlockReward>(arr);
        int dimension = _mountUpgradeFilter.GetLength(0);
        for (int i = 0; i < dimension; i++)
        {
            int mountUpgradeIndex = rewardList.IndexOf(_mountUpgradeFilter[i, 1]);
            //Test for upgrade first
            if (mountUpgradeIndex >= 0 && mountUpgradeIndex < lockedIndex) //upgrade exists and is unlocked
            {
                int mountIndex = rewardList.IndexOf(_mountUpgradeFilter[i, 0]);
                //Test for mount Revealed
                if (mountIndex >= 0 && mountIndex < lockedIndex)
                {
                    //Remove simpler upgrade
                    rewardList.Remove(_mountUpgradeFilter[i, 0]);
                }
            }
        }
        return rewardList.ToArray();
    }

    private static UnlockReward[,] _mountUpgradeFilter;

    /// <summary>
    /// Returns the first entry after filtering, which is the earliest-ordered reward, or NONE if
    /// the filtered list is empty.
    /// </summary>
    static UnlockReward GetNextUnPurchased(UnlockReward[] list, int lockedInd)
    {
        list = FilterHigherUpgradeMountRewards(list, lockedInd);
        if (list.Length > 0)
        {
            return list[0];
        }
        else
        {
            return UnlockReward.NONE;
        }
    }

    static UnlockReward GetAnyUnPurchased(UnlockReward[] list, int lockedInd)
    {
        list = FilterHigherUpgradeMountRewards(list);
        // Random.Range with ints excludes the maximum, so the pick is from the first to the last
        // element. The list was filtered with every entry treated as unlocked.
        if (list.Length == 0) return UnlockReward.NONE;
        int range = UnityEngine.Random.Range(0, list.Length);
        return list[range];
    }

    /// <summary>
    /// Returns exactly the reward at the lock boundary, or NONE when there is no locked entry.
    /// </summary>
    static UnlockReward GetNextLocked(UnlockReward[] list, int lockedInd)
    {
        if (lockedInd < 0) return UnlockReward.NONE;

        return list[lockedInd];
    }

    static UnlockReward GetAnyLocked(UnlockReward[] list, int lockedInd)
    {
        if (lockedInd < 0) return UnlockReward.NONE;

        // Integer Range excludes the top value; for example, length 6 and lock index 4 picks 4 or
        // 5.
        int range = UnityEngine.Random.Range(lockedInd, list.Length);
        return list[range];
    }

    static UnlockReward GetProbabilisticChoice(UnlockReward[] list, int lockedInd)
    {
        // With nothing locked, the lock index is at or past the end, and any reward is picked at
        // random.
        if (lockedInd >= list.Length)
        {
            return GetAnyUnPurchased(list, lockedInd);
        }

        int random = UnityEngine.Random.Range(0, 100);
        // The three probabilities are rescaled to a 0–99 roll by integer division; for example,
        // weights summing to 25 give a scale of 4. A sum above 100 gives 0, so neither test passes
        // and the pick falls to GetAnyLocked. A sum of 0 or less returns NONE before dividing.
        int probabilityWeight = RankAndMissionsHandler.TryFarLockedProbability +
                                RankAndMissionsHandler.TryFirstLockedProbability +
                                RankAndMissionsHandler.TryNotBoughtProbability;
        if (probabilityWeight <= 0) return UnlockReward.NONE;

        probabilityWeight = 100 / probabilityWeight;
        if (random < (RankAndMissionsHandler.TryNotBoughtProbability) * probabilityWeight)
        {
            return GetNextUnPurchased(list, lockedInd);
        }
        else if (random < (RankAndMissionsHandler.TryFirstLockedProbability) * probabilityWeight)
        {
            return GetNextLocked(list, lockedInd);
        }

        return GetAnyLocked(list, lockedInd);
    }

    /// <summary>
    /// Debug helper that logs each entry between two marker lines.
    /// </summary>
    static void PrintUnlockArray(UnlockReward[] arr)
    {
        Debug.Log("Unlock Rewards-----------------------------");
        foreach (UnlockReward reward in arr)
        {
            Debug.Log(reward.ToString());
        }
        Debug.Log("Unlock Rewards------------------------- End");
    }
    #endregion

    public static string GetTrialModeStartTerrainName()
    {
        // Returns an empty string when no TryMe component sits on the manager's object; needs
        // _instance.
        TryMe tryMe = _instance.gameObject.GetComponent<TryMe>();
        if (tryMe == null)
            return string.Empty;

        return tryMe._TrialModeStartTerrain;
    }

    #region ProjectileMode

    static bool _projectileModeOn = false;
    public static bool IsProjectileModeOn { get { return _projectileModeOn; } }

    public void InitializeProjectileMode()
    {
    }

    /// <summary>
    /// Guarded by the flag, so repeated calls activate the launcher once; EndProjectileMode mirrors
    /// this. Start and Restart call EndProjectileMode, so each new run begins with projectile mode
    /// off.
    /// </summary>
    public static void StartProjectileMode()
    {
        if (_projectileModeOn) return;
        ProjectileLauncher.Activate();
        _projectileModeOn = true;
    }

    public static void EndProjectileMode()
    {
        if (!_projectileModeOn) return;
        ProjectileLauncher.DeActivate();
        _projectileModeOn = false;
    }

    #endregion

    /// <summary>
    /// Refreshes the music and SFX buttons, then flips the animator's ShowSettings bool to open or
    /// close the panel.
    /// </summary>
    public void ShowSettingsAnimation()
    {
        GetComponent<SettingsPanelHandler>().SetMusicAndSFXButtons();

        Animator myAnimator = _SettingsButtonForAnimation.GetComponent<Animator>();
        bool isOnScreen = myAnimator.GetBool("ShowSettings");
        if (isOnScreen)
        {
            myAnimator.SetBool("ShowSettings", false);
        }
        else
        {
            myAnimator.SetBool("ShowSettings", true);
        }
    }

    /// <summary>
    /// Forces the closed state; PlayGame calls it so the panel is not left open when play begins.
    /// </summary>
    public void ResetSettingsAnimation()
    {
        Animator myAnimator = _SettingsButtonForAnimation.GetComponent<Animator>();
        myAnimator.SetBool("ShowSettings", false);
    }

    /// <summary>
    /// Holds the Animator that both settings methods drive.
    /// </summary>
    public GameObject _SettingsButtonForAnimation;
    //At Home screen

    public Button _RewardsButton;

    //Home Screen

    public Button _Shopping;
    public Button _Play;

    #region GameMode

    static GameMode _activeGameMode;
    /// <summary>
    /// Only one mode is held at a time; setting a new one replaces the old.
    /// </summary>
    public static void SetGameMode(GameMode gameMode)
    {
        _activeGameMode = gameMode;
    }

    /// <summary>
    /// True only when the given mode equals the one last set.
    /// </summary>
    public static bool IsGameModeActive(GameMode gameMode)
    {
        return _activeGameMode == gameMode;
    }

    #endregion GameMode
}
