/*
 * Runs the end-of-run screen. SetGameOverScreen bumps a persisted game-over counter, fills the
 * score, rank and currency texts, sends analytics, marks the game state as ended and activates the
 * panel. It hands rate-app, try-me, Facebook score and leaderboard work to the callback it passes
 * to the beat-friend screen. Awake caches scene controllers, subscribes to laddoo and gangajal
 * change events so the bank texts follow the totals, and registers a repeat-play callback that
 * restarts the session clock and zeroes the static ad counters. The coin and boost bank panels
 * disable the screen's buttons through EnableWholeLayer while open, and back-button delegates
 * route to the close and home methods.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameOverManager : MonoBehaviour
{
    /// <summary>
    /// Invoked by EnableWholeLayer with the same flag it applied to the buttons, so listeners can
    /// mirror that enabled state.
    /// </summary>
    public delegate void ButtonStatus(bool status);

    /// <summary>
    /// Invoked inside SetGameOverScreen after the texts and game state are set and before the
    /// beat-friend flow starts.
    /// </summary>
    public delegate void GameOverSceneSet();

    public Text LaddooText;

    public Text ScoreText;

    public Text RankText;

    public Text LaddooBankText;

    public Text GameOverText;

    public Text HighScoreText;

    public ScoreManager ScoreManager;

    public Text GangajalBankText;

    public GameObject _CoinBankPanel;

    public GameObject _BoostPanel;

    public GameObject _GameOver;

    public GameObject _SorryPopUp;

    private TextPrompts _TextPrompts;

    private CoinBank _CoinBank;

    private Boostbank _BoostBank;

    private PlayLoop _PlayLoop;

    private BeatFriendController _BeatMyFriend;

    public Button _Shop;

    public Button _Home;

    public Button _PlayAgain;

    public Button _Gangajal;

    public Button _Laddoo;

    public Button _FreeButton;

    public Button _Notification;

    public Button _FBLoginButton;

    public Button _FBInviteButton;

    private LaddooController _LaddooController;

    private GangajalManager _GangajalManager;

    private GameManager _GameManager;

    private RankUpScene _RankUpScene;

    private FBHandler _FBHandler;

    private LeaderBoardUIController _LeaderBoardUIController;

    private TryMe _TryMe;

    private FliesInAir _FliesInAir;

    public Text _LevelText;

    public ReviewPopUpItems[] _RevivePopUpItems;

    private RateAppController _RateTheApp;

    public GameOverManager.ButtonStatus _NotifyButtonStatus;

    /// <summary>
    /// Assigned in Awake, so the instance whose Awake ran last is the one exposed.
    /// </summary>
    public static GameOverManager _Instance;

    public GameOverManager.GameOverSceneSet _OnGameOverSceneSet;

    /// <summary>
    /// A value of -1 means the persisted total has not been loaded yet; OnGameOverAnalytics loads
    /// it once, then keeps adding to it in memory and writing it back.
    /// </summary>
    private float _SumSessionLen = -1f;

    private PlayerController _PlayerControllerInternal;

    /// <summary>
    /// Upper bound for the laddoo bank text pulse; DoScaling grows the font up to this size, and
    /// ScaleDown shrinks it back to _MinFontSize.
    /// </summary>
    private int _MaxFontSize = 60;

    private int _MinFontSize = 40;

    /// <summary>
    /// Time.timeSinceLevelLoad captured by the repeat-play callback; it stays zero until that
    /// callback fires.
    /// </summary>
    private float _SessionStartTime;

    /// <summary>
    /// These counts accumulate until the next repeat play zeroes them, and GreedyGameAnalytics
    /// reports them at game over.
    /// </summary>
    private static int _AdCount;

    private static int _NonAdCount;

    private static int _CampaignLoadedCount;

    private static string GAMEOVER_COUNT = "gameover_count";

    public GameOverManager()
    {
    }

    /// <summary>
    /// The first call stores 1; each later call reads the value, adds one and writes it back, so a
    /// stored 3 becomes 4. The prefs are saved at once either way.
    /// </summary>
    private void SetGameOverCount()
    {
        if (!ZPlayerPrefs.HasKey(GAMEOVER_COUNT))
        {
            ZPlayerPrefs.SetInt(GAMEOVER_COUNT, 1);
        }
        else
        {
            int gameOverCount = ZPlayerPrefs.GetInt(GAMEOVER_COUNT);
            gameOverCount++;
            ZPlayerPrefs.SetInt(GAMEOVER_COUNT, gameOverCount);
        }
        ZPlayerPrefs.Save();
    }

    /// <summary>
    /// Returns 0 while no game over has been recorded.
    /// </summary>
    public static int GetGameOverCount()
    {
        if (ZPlayerPrefs.HasKey(GAMEOVER_COUNT))
        {
            return ZPlayerPrefs.GetInt(GAMEOVER_COUNT);
        }
        return 0;
    }

    /// <summary>
    /// LaddooController and GangajalManager are dereferenced right after lookup, so both must exist
    /// in the scene when this runs.
    /// </summary>
    private void Awake()
    {
        GameOverManager._Instance = this;
        this._LaddooController = UnityEngine.Object.FindObjectOfType<LaddooController>();
        this._GangajalManager = UnityEngine.Object.FindObjectOfType<GangajalManager>();
        this._RankUpScene = UnityEngine.Object.FindObjectOfType<RankUpScene>();
        this._BeatMyFriend = UnityEngine.Object.FindObjectOfType<BeatFriendController>();
        this._RateTheApp = UnityEngine.Object.FindObjectOfType<RateAppController>();
        this._TryMe = base.GetComponent<TryMe>();
        this._FliesInAir = UnityEngine.Object.FindObjectOfType<FliesInAir>();
        // Removing the handler before adding it leaves this instance with a single subscription of
        // each method, even if this code runs again.
        this._LaddooController._LaddooIncreasedHandlers -= new LaddooController.LaddooIncreased(this.UpdateLaddoo);
        this._LaddooController._LaddooIncreasedHandlers += new LaddooController.LaddooIncreased(this.UpdateLaddoo);
        this._GangajalManager._GangajalIncreasedHandlers -= new GangajalManager.GangajalIncreased(this.UpdateGangajal);
        this._GangajalManager._GangajalIncreasedHandlers += new GangajalManager.GangajalIncreased(this.UpdateGangajal);
        this._GameManager = UnityEngine.Object.FindObjectOfType<GameManager>();
        this._PlayLoop = UnityEngine.Object.FindObjectOfType<PlayLoop>();
        this._FBHandler = UnityEngine.Object.FindObjectOfType<FBHandler>();
        this._LeaderBoardUIController = UnityEngine.Object.FindObjectOfType<LeaderBoardUIController>();
        // Each repeat play restarts the session clock used by OnGameOverAnalytics and zeroes the
        // per-session ad counters.
        PlayLoop.OnRepeatPlay(delegate
        {
            this._SessionStartTime = Time.timeSinceLevelLoad;
            GameOverManager._AdCount = 0;
            GameOverManager._NonAdCount = 0;
            GameOverManager._CampaignLoadedCount = 0;
        });
        BackButtonHandler.forCoinBankScreen = delegate
        {
            this.CloseCoinBank();
        };
        BackButtonHandler.forBoostBankScreen = delegate
        {
            this.CloseBoostBank();
        };
    }

    /// <summary>
    /// Text prompts and both banks are found here rather than in Awake, so SetGameOverScreen,
    /// ShowCoinBank and ShowBoostBank rely on Start having run.
    /// </summary>
    private void Start()
    {
        this._TextPrompts = UnityEngine.Object.FindObjectOfType<TextPrompts>();
        this._CoinBank = UnityEngine.Object.FindObjectOfType<CoinBank>();
        this._BoostBank = UnityEngine.Object.FindObjectOfType<Boostbank>();
        BackButtonHandler.forGameOverScreen = delegate
        {
            this.ShowHome();
        };
    }

    /// <summary>
    /// Clears the back-button flag and re-enables the buttons before PlayLoop switches to the home
    /// screen.
    /// </summary>
    public void ShowHome()
    {
        BackButtonHandler.IsGameOverScreenActive = false;
        this.EnableWholeLayer(true);
        this._PlayLoop.ShowHome();
        CBHAAnalyticsHandler.ReportUIButtonPress("GameOver", "ShowHome");
        SimpleEventManager.NotifyEvent(GameEvents.Start_Screen_From_GO_And_Pause);
    }

    public void RestartGame()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("GameOver", "PlayAgain");
        BackButtonHandler.IsGameOverScreenActive = false;
        this._GameManager.Restart();
    }

    /// <summary>
    /// Lazy lookup: the result is cached once a PlayerController is found; while none exists, each
    /// access searches the scene again.
    /// </summary>
    private PlayerController _PlayerController
    {
        get
        {
            if (this._PlayerControllerInternal == null)
            {
                this._PlayerControllerInternal = UnityEngine.Object.FindObjectOfType<PlayerController>();
            }
            return this._PlayerControllerInternal;
        }
    }

    /// <summary>
    /// Ends the current game session report and adds this run's length to the persisted running sum
    /// of session lengths.
    /// </summary>
    private void OnGameOverAnalytics()
    {
        CBHAAnalyticsHandler.EndCurrentGS();
        if (this._SumSessionLen < 0f)
        {
            this._SumSessionLen = ZPlayerPrefs.GetFloat("GameOverManager_SumSessionLenth", 0f, true);
        }
        // With a session clock started at 10 s and a game over at 70 s, 60 s is added to the sum.
        this._SumSessionLen += Time.timeSinceLevelLoad - this._SessionStartTime;
        ZPlayerPrefs.SetFloat("GameOverManager_SumSessionLenth", this._SumSessionLen);
        PlayerPrefs.Save();
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Score:OnGameOver", (float)this.ScoreManager._scoreToDisplay);
        CBHAAppsFlyerHelper.ReportScore(this.ScoreManager._scoreToDisplay);
        // At sessions 2, 4, 10 and 20, the summed length divided by that session number is
        // reported as an average; for example, 300 s over session 2 gives 150.
        if (GameManager.GetSesstionNumber() == 2)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Gameplay:SecondSession:AvgLen", this._SumSessionLen / 2f);
        }
        if (GameManager.GetSesstionNumber() == 4)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Gameplay:FourthSession:AvgLen", this._SumSessionLen / 4f);
        }
        if (GameManager.GetSesstionNumber() == 10)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Gameplay:TenthSession:AvgLen", this._SumSessionLen / 10f);
        }
        if (GameManager.GetSesstionNumber() == 20)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Gameplay:TwentiethSession:AvgLen", this._SumSessionLen / 20f);
        }
        // Averages the double-jump timing gaps, using 0 for an empty list so there is no division
        // by zero, then rounds to two decimals, so 0.456 is reported as 0.46.
        System.Collections.Generic.List<float> allTimeDiff = this._FliesInAir.GetAllTimeDiff();
        float totalTimeDiff = 0f;
        for (int i = 0; i < allTimeDiff.Count; i++)
        {
            totalTimeDiff += allTimeDiff[i];
        }
        float averageTimeDiff;
        if ((float)allTimeDiff.Count == 0f)
        {
            averageTimeDiff = 0f;
        }
        else
        {
            averageTimeDiff = totalTimeDiff / (float)allTimeDiff.Count;
        }
        CBHAAnalyticsHandler.ReportAverageTimeForDoubleJump((float)Math.Round((double)averageTimeDiff, 2));
        // Cleared after reporting, so the next run's average starts from an empty list.
        this._FliesInAir.ResetAllTimeDiff();
        TouchPosition.GameEnded();
        TouchPosition.SendAnalytics();
        this.GreedyGameAnalytics();
    }

    /// <summary>
    /// Order matters here: the counter, texts and analytics come first, then the game state is set
    /// to IN_END, then the listeners are notified, trial modes are ended, the beat-friend flow
    /// starts and the panel is activated.
    /// </summary>
    public void SetGameOverScreen(bool _IsHighScore = false)
    {
        this.SetGameOverCount();
        HeyZapHandler.ShowInterstitial();
        SoundManager.HandleUI();
        this.LaddooText.text = LaddooController.GetLaddoosCollected().ToString();
        this.LaddooBankText.text = LaddooController.GetTotalLaddoos().ToString();
        this.GangajalBankText.text = GangajalManager.GetTotalGangajal().ToString();
        this.ScoreText.text = this.ScoreManager._scoreToDisplay.ToString();
        this.RankText.text = RankAndMissionsHandler.GetCurrentRankName().ToString();
        this.GameOverText.text = this._TextPrompts.GetRandomText(TextMessageType.Dead).ToString();
        this.OnGameOverAnalytics();
        MysteryBoxUIHandler._Instance.CheckIfFreeAvailable();
        // Set after the analytics so the rank-up popup and listeners called below see the ended
        // state.
        this._GameManager._GameState = GameState.IN_END;
        this.SetPlayAgainButtonText();
        RankUpFinishPopUp._Instance.ShowRankUpFinishIfNecessary();
        if (this._OnGameOverSceneSet != null)
        {
            this._OnGameOverSceneSet();
        }
        // Any active trial mode or daily reward trial ends with the run that used it.
        if (GameManager.IsTrialModeActive())
        {
            GameManager.EndTrialMode();
        }
        if (DailyRewardsHandler.IsDailyRewardTrialActive())
        {
            DailyRewardsHandler.EndDailyRewardTrialMode();
        }
        // The callback chooses a follow-up prompt: the BeatFriends rating when onFinish is true;
        // otherwise a rank-up rating, or the try-me offer, or neither.
        this._BeatMyFriend.ShowBeatFriendScreen(delegate(bool onFinish)
        {
            if (onFinish)
            {
                this._RateTheApp.ShowRateTheAppWithContext(ContextType.BeatFriends);
            }
            else
            {
                // The RankUp rating needs an achieved mission and a rank below the last one, for
                // example rank 3 of 10.
                if (RankAndMissionsHandler._missionAchieved && RankAndMissionsHandler.GetCurrentRank() < RankAndMissionsHandler.GetTotalRanks())
                {
                    this._RateTheApp.ShowRateTheAppWithContext(ContextType.RankUp);
                }
                // Try-me is offered only when the rank-up finish popup is hidden, no mission was
                // achieved and the bank holds at least 100 laddoos; if it won't show, the bobble
                // rating check runs instead.
                if (!RankUpFinishPopUp._Instance._RankUpFinishPopUp.activeSelf && !RankAndMissionsHandler._missionAchieved && LaddooController.GetTotalLaddoos() >= 100)
                {
                    this._TryMe.ShowTryMeWithCB(delegate(bool willShowTryMe)
                    {
                        if (!willShowTryMe)
                        {
                            BobbleRateAppHelper.CheckIfBobblePlayed();
                        }
                    });
                }
            }
            // These steps run on both branches: the laddoo reward pulse, Facebook startup, saving
            // the stored high score (not this run's score) and the leaderboard refresh.
            if (this._RankUpScene._LaddooReward)
            {
                this.SetGratificationForLaddooReward();
            }
            if (!this._FBHandler.IsReady())
            {
                this._FBHandler.StartupFB();
            }
            this._FBHandler.SaveMyScore(ScoreManager.GetHighScore());
            this._LeaderBoardUIController.UpdateMyScoreInRoster();
            InternetConnectionHandler.MaybeShowNoInternetBeacon(delegate (bool onComplete)
            {
            });
        });
        // The flag lets the back button map to ShowHome while this screen is up.
        BackButtonHandler.IsGameOverScreenActive = true;
        this.ShowGameOverScreen();
    }

    /// <summary>
    /// Sets the interactable flag of all nine screen buttons together, then notifies any
    /// _NotifyButtonStatus listener.
    /// </summary>
    public void EnableWholeLayer(bool status)
    {
        this._Shop.interactable = status;
        this._Home.interactable = status;
        this._PlayAgain.interactable = status;
        this._Gangajal.interactable = status;
        this._Laddoo.interactable = status;
        this._FreeButton.interactable = status;
        this._Notification.interactable = status;
        this._FBLoginButton.interactable = status;
        this._FBInviteButton.interactable = status;
        if (this._NotifyButtonStatus != null)
        {
            this._NotifyButtonStatus(status);
        }
    }

    /// <summary>
    /// The buttons stay disabled while the panel is open, and the back-button flag routes the back
    /// button to CloseCoinBank.
    /// </summary>
    public void ShowCoinBank()
    {
        CBHAAnalyticsHandler.ReportScreen("CoinBank");
        this._CoinBankPanel.SetActive(true);
        this._CoinBank.Initialize();
        this.EnableWholeLayer(false);
        BackButtonHandler.IsCoinBankScreenActive = true;
    }

    private void ShowGameOverScreen()
    {
        this._GameOver.SetActive(true);
        SimpleEventManager.NotifyEvent(GameEvents.Game_Over_Show);
        PlayerAnimationController.ResumePlayer();
        PlayerUtil.ThePlayerController().ResetPlayerOrientationAfterFall();
    }

    /// <summary>
    /// Buttons are re-enabled only when the game-over panel is active, so closing the coin bank
    /// from elsewhere leaves them as they are.
    /// </summary>
    public void CloseCoinBank()
    {
        CBHAAnalyticsHandler.ReportScreen("GameOver");
        this._CoinBankPanel.SetActive(false);
        if (this._GameOver.activeSelf)
        {
            this.EnableWholeLayer(true);
        }
        BackButtonHandler.IsCoinBankScreenActive = false;
    }

    public void ShowBoostBank()
    {
        CBHAAnalyticsHandler.ReportScreen("BoostBank");
        this._BoostPanel.SetActive(true);
        this.EnableWholeLayer(false);
        this._BoostBank.Initialize();
        BackButtonHandler.IsBoostBankActive = true;
    }

    /// <summary>
    /// Unlike CloseCoinBank, this re-enables the buttons whether or not the game-over panel is
    /// active.
    /// </summary>
    public void CloseBoostBank()
    {
        CBHAAnalyticsHandler.ReportScreen("GameOver");
        this._BoostPanel.SetActive(false);
        this.EnableWholeLayer(true);
        BackButtonHandler.IsBoostBankActive = false;
    }

    /// <summary>
    /// Handlers for the controllers' change events; they re-read the static totals rather than
    /// tracking deltas.
    /// </summary>
    private void UpdateLaddoo()
    {
        this.LaddooBankText.text = LaddooController.GetTotalLaddoos().ToString();
    }

    private void UpdateGangajal()
    {
        this.GangajalBankText.text = GangajalManager.GetTotalGangajal().ToString();
    }

    /// <summary>
    /// Starts the pulse 0.75 s later; the coroutine is started by name, so renaming DoScaling
    /// breaks it silently.
    /// </summary>
    private void SetGratificationForLaddooReward()
    {
        Extensions.RunLater(this, 0.75f, delegate
        {
            base.StartCoroutine("DoScaling");
        });
    }

    /// <summary>
    /// Grows the font by one point per frame until it reaches _MaxFontSize, then chains ScaleDown;
    /// from 40 that takes 20 frames.
    /// </summary>
    private IEnumerator DoScaling()
    {
        int size = this.LaddooBankText.GetComponent<Text>().fontSize;
        while (size < this._MaxFontSize)
        {
            this.LaddooBankText.GetComponent<Text>().fontSize++;
            yield return null;
            size++;
        }
        base.StartCoroutine("ScaleDown");
        yield break;
    }

    /// <summary>
    /// Shrinks one point per frame down to _MinFontSize, returning the text to its resting size.
    /// </summary>
    private IEnumerator ScaleDown()
    {
        int size = this.LaddooBankText.GetComponent<Text>().fontSize;
        while (size > this._MinFontSize)
        {
            this.LaddooBankText.GetComponent<Text>().fontSize--;
            yield return null;
            size--;
        }
        yield break;
    }

    public void OpenShoppingPanel()
    {
        this._GameManager.OpenShoppingPanel();
    }

    /// <summary>
    /// Shows the rank field plus one, so a stored 4 displays as 5.
    /// </summary>
    private void SetPlayAgainButtonText()
    {
        this._LevelText.text = (RankAndMissionsHandler._currentRank + 1).ToString();
    }

    public static void IncrementAdCount()
    {
        GameOverManager._AdCount++;
    }

    public static void IncrementNonAdCount()
    {
        GameOverManager._NonAdCount++;
    }

    public static void IncrementCampaignLoadedCount()
    {
        GameOverManager._CampaignLoadedCount++;
    }

    /// <summary>
    /// Each figure is sent under two event names; for example, 3 ad and 2 non-ad counts report 5
    /// impressions and 3 ad views.
    /// </summary>
    public void GreedyGameAnalytics()
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:TotalImp:Native:InGame", GameOverManager._AdCount + GameOverManager._NonAdCount);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:TotalImpSum", GameOverManager._AdCount + GameOverManager._NonAdCount);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:CampaignLoaded:Native:InGame", GameOverManager._CampaignLoadedCount);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:CampaignLoadSum", GameOverManager._CampaignLoadedCount);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:AdView:Native:InGame", GameOverManager._AdCount);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:AdViewSum", GameOverManager._AdCount);
    }
}
