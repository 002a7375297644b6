/*
 * Awake has to run before the rest: it sets _Instance, which the static lobby calls use to reach
 * the screens, and it wires the mode events and back-key hooks. A challenge runs in two steps.
 * InitChallengeMode builds the schedule on TimerCallbacks: the challenge duration plus a 3-second
 * lead-in, with a 1-second tick and a 20-second poke tick. The Challenge_Started event then starts
 * that timer. The scheduled entries drive the on-screen countdowns, the clock and finally
 * GameOver, which ends play and returns home after a connectivity check. Lobby state lives in
 * PlayerPrefs, partly under per-adda keys.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using PelviVex.Core.UI;

/// <summary>
/// Drives the challenge mode: switches between the mode selector and the challenge UI, schedules
/// the countdown and game-over callbacks on TimerCallbacks, and swaps the score HUD icon to match
/// the goal. Its statics run the adda lobby for the adda screens: the player's profile, creating,
/// joining, listing, entering and leaving addas (see the "Adda lobby" region).
/// </summary>
public partial class MultiplayerModeHandler : MonoBehaviour
{
    public GameObject _ModeSelectorPanel, _MultiplayerUI;
    private AddaChallengeModeHandler _challengModeHandler;
    /// <summary>
    /// Fixed adda name that InitChallengeMode passes to the start screen together with the
    /// challenge name.
    /// </summary>
    private string _AddaName = "Bheem Da Adda";
    public GameObject _MultiplayerUIElements;
    public GameObject _MultiplayerGameOverScreen;
    public GameObject _CountDownTimer;
    public AddaMissionPanel _MissionPanel;

    public Image _ScoreLaddooImage, _ScoreHighScoreImage, _ScoreMatkaImage;
    public Text _HighestScore, _Score;

    public GameObject[] _Dots;

    private MultiplayerTimerScript _MultiplayerTimerScript;
    private TimerCallbacks _TimerCallbacks;

    /// <summary>
    /// Set when the start screen was reached from a challenge, so the next ShowModeSelectorScreen
    /// goes back to the challenge UI once instead of opening the selector.
    /// </summary>
    private bool _StartScreenThroughChallenges = false;
    /// <summary>
    /// _CountDown is how many digits the current countdown still has to flash; _SessionTime is the
    /// clock's seconds left, set at the "Go!" entry.
    /// </summary>
    private int _CountDown, _SessionTime;
    private string _ChallengeName;

    /// <summary>
    /// Called on every 1-second tick; null until the time-1 entry assigns it, and both countdowns
    /// assign the same UpdateStartCountDown.
    /// </summary>
    private System.Action _CountDownState; 
    void Awake() {
        // Assigned first because the static lobby methods reach the screens and panels through
        // _Instance.
        _Instance = this;
        AddaTutorialStateManager.Initialize();

        _MultiplayerTimerScript = _MultiplayerUIElements.GetComponent<MultiplayerTimerScript>();
        _TimerCallbacks = GetComponent<TimerCallbacks>();
        _challengModeHandler = GetComponent<AddaChallengeModeHandler>();
        
        // The mode selector stays open under the adda listing (SetMultiPlayerMode hides its
        // elements), so closing the listing shows it again.
        SimpleEventManager.RegisterForEvent(GameEvents.Multiplayer_GameMode_Activated, () =>
        {
            // Besides showing the challenge UI, activation loads the adda challenge terrains.
            _MultiplayerUI.SetActive(true);

            InitializeAddaChallengeMode();
        });
        SimpleEventManager.RegisterForEvent(GameEvents.Singleplayer_GameMode_Activated, () =>
        {
            SetModeSelectorActive(false);
            _MultiplayerUI.SetActive(false);

            GameTerrainHandler.GetReference().SetTerrainAppendMode(TerrainAppendingMode.Mostly_Random);
        });

        // Starting here relies on InitChallengeMode having built the schedule first.
        SimpleEventManager.RegisterForEvent(GameEvents.Challenge_Started, () => {
            PlayGameInMultiplayerMode();
        });

        StartScreenHandler._ShowModeSelector = ShowModeSelectorScreen;
        // Acts only while the challenge-screen flag is set and clears it afterwards, so a single
        // press returns to the selector.
        BackButtonHandler.forChallengeScreen = () => {
            if (BackButtonHandler.IsChallengeScreenActive)
            {
                ShowModeSelectorScreen();
                BackButtonHandler.IsChallengeScreenActive = false;
            }
        };
    }

    void Start()
    {
        // The selector stays hidden while the tutorial is enabled.
        SetModeSelectorActive(!TutorialModeManager.IsTutorialEnabled());
    }
    /// <summary>
    /// Builds the challenge schedule in timer seconds, where totalTime already includes the
    /// 3-second lead-in. If the game reports play from 3 on, a 60-second challenge (total 63) runs
    /// like this: the clock shows 60 at 3 and 1 at 62, the ticks from 53 to 62 flash 10 down to 1,
    /// and GameOver sets the clock to 0:00 at 63.
    /// </summary>
    private TimeBasedCallBackInfo[] GetTimeBasedCallbackInfoConfig(float totalTime)
    {
        return new TimeBasedCallBackInfo[]
        {
            new TimeBasedCallBackInfo(){ _Callback = () =>
            {
                _MultiplayerTimerScript.StopScalar();
                _MultiplayerTimerScript.StartScalar("3");
            }},
            new TimeBasedCallBackInfo(){ _Time = 1, _Callback = () =>
            {
                InitForStartCountDown();
                // Assigned before the tick of the same second runs. The recurrent ticks are added
                // after this schedule, and TimerCallbacks places later entries after earlier ones
                // with an equal time. So the tick at 1 flashes "2" and the tick at 2 flashes "1".
                _CountDownState = UpdateStartCountDown;
            }},
            new TimeBasedCallBackInfo() { _Time = 3, _Callback = () => 
            {
                GameManager.Instance.SetGameReady(true);
                SetUIElements(true);
                _MissionPanel.GetComponent<AddaMissionPanel>().Show(_challengModeHandler.GetActiveChallengeType());
                _MultiplayerTimerScript.StopScalar();
                _MultiplayerTimerScript.StartScalar("Go!");
                // _SessionTime starts at the full duration here, and the tick in this same second
                // shows it first.
                InitialiseTimer();
            }},
            new TimeBasedCallBackInfo() { _Time = 4, _Callback = () =>
            {
                _MultiplayerTimerScript.SetTextNull();
                _MultiplayerTimerScript.StopScalar();
            }},
            new TimeBasedCallBackInfo() { _Time = totalTime - 10, _Callback = () => 
            {
                InitForFinalCountDown();
                // Reuses the start countdown's state; with _CountDown at 10, the next ten ticks
                // flash 10 down to 1.
                _CountDownState = UpdateStartCountDown;
            }},
            new TimeBasedCallBackInfo() { _Time = totalTime, _Callback = () => 
            {
                _MultiplayerTimerScript.SetTextNull();
                _MultiplayerTimerScript.StopScalar();
                _MultiplayerTimerScript.ShowTime(0);
                GameOver();
            }}
        }; 
    }

    private void InitForStartCountDown()
    {
        _CountDown = 2;
    }

    private void InitForFinalCountDown()
    {
        _CountDown = 10;
    }

    private void InitialiseTimer()
    {
        _SessionTime = _challengModeHandler.GetActiveChallengeDuration();
    }

    /// <summary>
    /// Each tick flashes the next digit while any remain. Separately, it shows and decrements the
    /// clock while GameManager reports play, so during the final countdown both happen together.
    /// </summary>
    private void UpdateStartCountDown()
    {
        if (_CountDown > 0)
        {
            _MultiplayerTimerScript.StopScalar();
            _MultiplayerTimerScript.StartScalar(_CountDown.ToString());
            _CountDown--;
        }
        if (GameManager.Instance.IsGamePlaying())
        {
            _MultiplayerTimerScript.ShowTime(_SessionTime);
            _SessionTime--;
        }
    }

    /// <summary>
    /// Must run before Challenge_Started. It sets the challenge on AddaChallengeModeHandler, opens
    /// the start screen and replaces the timer schedule. The recurrent callbacks are added only
    /// after InitializeTimeBasedCallbacks, because that call sets the total time they need and
    /// replaces the list.
    /// </summary>
    public void InitChallengeMode(ChallengeContextInfo context)
    {
        _StartScreenThroughChallenges = true;
        // From here the back key belongs to the start screen, not to the challenge screen.
        BackButtonHandler.IsChallengeScreenActive = false;
        BackButtonHandler.IsStartScreenAcive = true;
        _MultiplayerUI.gameObject.SetActive(false);
        _challengModeHandler.InitChallenge(context);
        _ChallengeName = _challengModeHandler.GetActiveChallengeName();
        StartScreenHandler._Instance.SetMultiplayerScreen(_ChallengeName, _AddaName);
        // Example: a 60-second challenge gives a 63-second timer.
        int totalTimerDuration = context._duration + 3;
        _TimerCallbacks.InitializeTimeBasedCallbacks(totalTimerDuration, GetTimeBasedCallbackInfoConfig(totalTimerDuration));
        _TimerCallbacks.AddRecurrentCallback(1, () =>
        {
            // Calls whatever _CountDownState holds when the tick fires.
            _CountDownState();
        }
        );
        // This shows the next poke the other players sent every 20 seconds of timer time, and
        // that includes the lead-in.
        int nextPoke = 0;
        // nextPoke is captured by this closure, so each InitChallengeMode call starts again from
        // the first poke. Once the pokes run out, or when there are none, later ticks do nothing.
        _TimerCallbacks.AddRecurrentCallback(20, () =>
        {
            if (context._pokes == null || nextPoke >= context._pokes.Length)
            {
                return;
            }
            PokeConfigInfo pokeConfig = context._pokes[nextPoke++];
            GetComponent<AddaPokeHandler>().ShowPoke(pokeConfig, null);
        }
        );
    }

    public void StartChallenge(int mode)
    {
        // The int is cast to AddaChallengeType as it is.
        InitChallengeMode(GetChallengeContext((AddaChallengeType)mode));
    }

    private ChallengeContextInfo GetChallengeContext(AddaChallengeType mode)
    {
        ChallengeContextInfo context = new ChallengeContextInfo();
        AddaChallengeConfig config = GetComponent<AddaChallengeModeHandler>().GetChallengeConfigForType(mode);
        context._gameTerrains = config._PlayTerrains;
        context._startTerrain = config._StartTerrain;
        context._duration = config._Duration;
        context._type = mode;
        context._ChallengeName = config._ChallengeName;

        // The target score depends on the type; any other type keeps the context's default.
        switch (mode)
        {
            case AddaChallengeType.High_Score:
                context._highScore = 1000;
                break;
            case AddaChallengeType.Laddoo_Collection:
                context._highScore = 100;
                break;
            case AddaChallengeType.Object_Collection:
                context._highScore = 10;
                break;
        }

        return context;
    }

    /// <summary>
    /// Used by the start screen and the back key. After a challenge, it returns to the challenge UI
    /// once, clears the flag and arms the back key for the challenge screen. Otherwise it shows the
    /// selector and hides the challenge UI.
    /// </summary>
    private void ShowModeSelectorScreen() {
        if (!_StartScreenThroughChallenges)
        {
            SetModeSelectorActive(true);
            _MultiplayerUI.SetActive(false);
        }
        else {
            _MultiplayerUI.SetActive(true);
            _StartScreenThroughChallenges = false;
            BackButtonHandler.IsChallengeScreenActive = true;
        }
    }

    private void InitializeAddaChallengeMode() {
        TerrainLoader.LoadAddaChallengeTerrains();
    }

    private void ToggleAllScoreImages(bool status) {
        _ScoreHighScoreImage.gameObject.SetActive(status);
        _ScoreLaddooImage.gameObject.SetActive(status);
        _ScoreMatkaImage.gameObject.SetActive(status);
    }

    /// <summary>
    /// Each HUD setter hides all three icons and then shows one, so exactly one is visible.
    /// </summary>
    public void SetLaddooHUD() {
        ToggleAllScoreImages(false);
        _ScoreLaddooImage.gameObject.SetActive(true);
    }

    public void SetMatkaHUD()
    {
        ToggleAllScoreImages(false);
        _ScoreMatkaImage.gameObject.SetActive(true);
    }

    public void SetHighScoreHUD()
    {
        ToggleAllScoreImages(false);
        _ScoreHighScoreImage.gameObject.SetActive(true);
    }

    public void SetScore(int score) {
        _Score.text = ""+score;
    }

    public void SetHighestScore(int score)
    {
        _HighestScore.text = ""+score;
    }

    /// <summary>
    /// Toggles each direct child rather than the container, so the container can stay active while
    /// its contents are hidden.
    /// </summary>
    public void SetUIElements(bool status)
    {
        foreach (Transform child in _MultiplayerUIElements.transform)
        {
            child.gameObject.SetActive(status);
        }
    }

    /// <summary>
    /// The HUD container comes on with its children hidden; the "Go!" entry at 3 seconds shows
    /// them.
    /// </summary>
    public void PlayGameInMultiplayerMode() {

        _MultiplayerUIElements.SetActive(true);
        SetUIElements(false);
        _CountDownTimer.SetActive(true);
        _TimerCallbacks.StartTimer();
    }

    public void GameOver()
    {
        // Play stops before the score is submitted and the end event is sent.
        GameManager.Instance.SetGameReady(false);
        SubmitChallengeScore();
        SimpleEventManager.NotifyEvent(GameEvents.Challenge_Ended);
        _MultiplayerGameOverScreen.SetActive(true);
        // Started by name so that the name-based StopCoroutine below can stop it.
        StartCoroutine("LoadingDotsCR", _Dots);

        // After 3 seconds the connectivity check runs. Only a true status stops the dots, hides
        // the HUD and the game-over screen, reopens the challenge UI and goes home; otherwise
        // everything stays as it is.
        this.RunLater(3, () =>
             {
                 InternetConnectionHandler.MaybeShowNoInternetPopup(
                        status=>
                        {
                            if (status)
                            {
                                StopCoroutine("LoadingDotsCR");
                                _MultiplayerUIElements.SetActive(false);
                                _MultiplayerGameOverScreen.SetActive(false);
                                _MultiplayerUI.SetActive(true);

                                GameManager.Instance.GetComponent<PlayLoop>().ShowHome();
                            }
                        }
                     );
             }
        );
    }

    // Quitting the app in a challenge run leaves the challenge unfinished.
    void OnApplicationQuit()
    {
        // Sent only when multiplayer mode is active and GameManager reports play.
        if (GameManager.IsGameModeActive(GameMode.MULTI_PLAYER) && GameManager.Instance.IsGamePlaying())
        {
            SimpleEventManager.NotifyEvent(GameEvents.Challenge_Ended_abruptly);
        }
    }

    /// <summary>
    /// Lights one more dot every half second, then turns them all off for one step. With three dots
    /// the cycle is one, two, three lit, then none, taking two seconds. It runs until stopped.
    /// </summary>
    IEnumerator LoadingDotsCR(GameObject[] array)
    {
        int i = 0;
        foreach (var go in array)
        {
            go.SetActive(false); ;
        }

        while (true)
        {
            if (i < array.Length)
            {
                array[i].SetActive(true);
                i++;
            }
            else
            {
                i = 0;

                foreach (var go in array)
                {
                    go.SetActive(false); ;
                }
            }

            yield return new WaitForSeconds(0.5f);
        }

    }

    #region Adda lobby

    // The adda screens; the mode selector is _ModeSelectorPanel's AddaModeSelectorScreen.
    public GameObject _AddaScreens;
    public AddaListingScreen _AddaListingScreen;
    public AddaUserInputScreen _AddaUserInputScreen;
    public AddaUserPicScreen _AddaUserPicScreen;
    public AddaSummaryScreen _AddaSummaryScreen;
    public AddaGatewayPopup _AddaGatewayPopup;
    public GameObject _LoadingScreen;

    /// <summary>
    /// Toasts that CanJoinAdda shows for the invalid_code and adda_full answers.
    /// </summary>
    public string _InvalidCodeMessage = "There is no adda with that code";
    public string _AddaFullMessage = "That adda is full";

    private static MultiplayerModeHandler _Instance;
    /// <summary>
    /// Created on first use by GetAddaAPIManager and then shared by every lobby call.
    /// </summary>
    private static AddaAPIManager _AddaAPIManager;

    // The profile and the player's standing in each adda, kept in PlayerPrefs.
    private const string KEY_PLAYER_ID = "ADDA_PLAYER_ID";
    private const string KEY_PLAYER_NAME = "ADDA_PLAYER_NAME";
    private const string KEY_PLAYER_URL = "ADDA_PLAYER_JPG_URL";
    private const string KEY_FIRST_ADDA_ROLE = "ADDA_FIRST_ADDA_ROLE";
    /// <summary>
    /// These keys are prefixes: the adda id is appended, so each adda has its own entry.
    /// </summary>
    private const string KEY_CREATOR_OF_ADDA = "ADDA_CREATOR_OF_";
    private const string KEY_USER_STATUS = "ADDA_USER_STATUS_";
    private const string KEY_LAST_CHALLENGE_PLAYED = "ADDA_LAST_CHALLENGE_PLAYED_";
    private const string KEY_NOTES = "ADDA_NOTES";
    private const string KEY_ANALYTICS_SENT = "ADDA_ANALYTICS_SENT_";
    private const string KEY_POKES_SENT = "ADDA_POKES_SENT_IN_CHALLENGE";
    private const string KEY_BOOSTS_BOUGHT = "ADDA_BOOSTS_BOUGHT_IN_CHALLENGE";
    private const string KEY_REPLAYS = "ADDA_REPLAYS_IN_CHALLENGE";
    /// <summary>
    /// Values of the per-adda status key: StartJoinAddaProcess writes JOINED, and ShowAdda
    /// overwrites it with ENTERED.
    /// </summary>
    private const string STATUS_JOINED = "JOINED";
    private const string STATUS_ENTERED = "ENTERED";

    // The picture taken for the profile in this session; null shows the default face.
    public static Sprite ActivePlayerPic;

    public static AddaAPIManager GetAddaAPIManager()
    {
        if (_AddaAPIManager == null)
        {
            _AddaAPIManager = new AddaAPIManager();
        }
        return _AddaAPIManager;
    }

    // Null until the player has registered a profile.
    public static string GetActivePlayerId()
    {
        return PrefOrNull(KEY_PLAYER_ID);
    }

    public static string GetActivePlayerName()
    {
        return PrefOrNull(KEY_PLAYER_NAME);
    }

    public static string GetActivePlayerUrl()
    {
        return PrefOrNull(KEY_PLAYER_URL);
    }

    /// <summary>
    /// Tells an absent key (null) apart from a stored string.
    /// </summary>
    private static string PrefOrNull(string key)
    {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
    }

    /// <summary>
    /// Asks the name (input screen), then the picture (selfie screen), then registers the profile
    /// on the server; onDone(true) once it is saved. Cancelling the name reports false; the back
    /// key on the picture returns to the name.
    /// </summary>
    public static void StartUserRegistrationProcess(Action<bool> onDone, Action onBackButton)
    {
        // Reads _Instance, so Awake must already have run.
        MultiplayerModeHandler mmh = _Instance;
        mmh._AddaUserInputScreen.ShowForNewUser("CreateUserScreen", playerName =>
        {
            if (playerName == null)
            {
                onDone(false);
                return;
            }
            mmh._AddaUserPicScreen.Show(pic =>
            {
                ShowLoadingScreen(true);
                // The loading screen covers the server call, and both input screens are closed
                // whatever the outcome.
                GetAddaAPIManager().RegisterPlayer(playerName, pic, (err, playerId, jpgUrl) =>
                {
                    ShowLoadingScreen(false);
                    mmh._AddaUserPicScreen.Close();
                    mmh._AddaUserInputScreen.Close();
                    if (err != null)
                    {
                        GlobalScreenHolder.ShowToast(err);
                        onDone(false);
                        return;
                    }
                    // The three profile keys are written and saved before the bot adda gets the
                    // player and before onDone, so GetActivePlayerId is already set when the
                    // caller resumes.
                    PlayerPrefs.SetString(KEY_PLAYER_ID, playerId);
                    PlayerPrefs.SetString(KEY_PLAYER_NAME, playerName);
                    PlayerPrefs.SetString(KEY_PLAYER_URL, jpgUrl);
                    PlayerPrefs.Save();
                    BheemDaAddaManager.AddPlayer();
                    Debug.Log("[Adda] Profile created for " + playerName);
                    onDone(true);
                });
            });
        }, onBackButton);
    }

    public static void ShowNewPlayerProfileSummary(Action onComplete, Action onBackButton)
    {
        _Instance._AddaSummaryScreen.ShowForUserProfile(onComplete, onBackButton);
    }

    /// <summary>
    /// Creates an adda: registers the profile first if there is none (and shows its summary), asks
    /// the adda's name and sends it. onDone runs once: (true, details) when created, (false, null)
    /// when cancelled or refused.
    /// </summary>
    public static void StartAddaCreationProcess(Action<bool, AddaAPIModel.Details> onDone)
    {
        MultiplayerModeHandler mmh = _Instance;
        // Kept as a delegate so the same step can run at once or after the new profile's summary.
        Action askNameAndCreate = () =>
        {
            mmh._AddaUserInputScreen.ShowForNewAdda("CreateAddaScreen", addaName =>
            {
                if (addaName == null)
                {
                    onDone(false, null);
                    return;
                }
                ShowLoadingScreen(true);
                GetAddaAPIManager().CreateAdda(addaName, (err, details) =>
                {
                    ShowLoadingScreen(false);
                    mmh._AddaUserInputScreen.Close();
                    if (err != null)
                    {
                        GlobalScreenHolder.ShowToast(err);
                        onDone(false, null);
                        return;
                    }
                    Debug.Log("[Adda] Created " + details.AddaName + " with code " + details.AddaCode);
                    // onDone runs before the first role is recorded, so on a first creation it
                    // still sees HasPlayerEverCreatedOrJoinedAdda as false.
                    onDone(true, details);
                    if (!HasPlayerEverCreatedOrJoinedAdda())
                    {
                        SetPlayerCreater();
                    }
                });
            });
        };

        if (GetActivePlayerId() != null)
        {
            askNameAndCreate();
            return;
        }
        StartUserRegistrationProcess(done =>
        {
            if (done)
            {
                // Completing the profile summary continues into naming the adda; no back action is
                // given.
                ShowNewPlayerProfileSummary(askNameAndCreate, null);
            }
            else
            {
                onDone(false, null);
            }
        }, null);
    }

    public static void ShowNewAddaSummary(AddaAPIModel.Details details)
    {
        _Instance._AddaSummaryScreen.Show(details);
    }

    public static void SetUserToCreatorOfAdda(string addaId)
    {
        // Stored as 1 per adda; DeleteUserStatusForAdda removes it together with the status.
        PlayerPrefs.SetInt(KEY_CREATOR_OF_ADDA + addaId, 1);
    }

    // The player's first adda was one they created.
    public static void SetPlayerCreater()
    {
        PlayerPrefs.SetString(KEY_FIRST_ADDA_ROLE, "creator");
    }

    public static bool HasPlayerEverCreatedOrJoinedAdda()
    {
        return PlayerPrefs.HasKey(KEY_FIRST_ADDA_ROLE);
    }

    // Joined on the server but never opened on this device.
    public static bool HasPlayerJoinedButNotEnteredAdda(string addaId)
    {
        // True only while the status is JOINED; ShowAdda changes it to ENTERED, and a missing key
        // gives false.
        return PrefOrNull(KEY_USER_STATUS + addaId) == STATUS_JOINED;
    }

    public static void DeleteUserStatusForAdda(string addaId)
    {
        PlayerPrefs.DeleteKey(KEY_USER_STATUS + addaId);
        PlayerPrefs.DeleteKey(KEY_CREATOR_OF_ADDA + addaId);
    }

    /// <summary>
    /// Asks an adda code on the input screen; onCode gets it in capitals, or null when cancelled.
    /// </summary>
    public static void GetAddaCodeFromInput(Action<string> onCode, Action onBackButton)
    {
        MultiplayerModeHandler mmh = _Instance;
        mmh._AddaUserInputScreen.ShowForJoinAdda("JoinAddaScreen", code =>
        {
            if (code != null)
            {
                mmh._AddaUserInputScreen.Close();
                // For example "  ab12 " becomes "AB12". On cancel, the screen is left open and
                // null is passed through.
                code = code.Trim().ToUpperInvariant();
            }
            onCode(code);
        }, onBackButton);
    }

    /// <summary>
    /// Asks the server whether the code can be joined; a refusal is also shown to the player.
    /// </summary>
    public static void CanJoinAdda(string addaCode, Action<AddaAPIManager.eCanJoinCode> onAnswer)
    {
        ShowLoadingScreen(true);
        GetAddaAPIManager().CanJoinAdda(addaCode, state =>
        {
            ShowLoadingScreen(false);
            // States not listed here, such as awesome, show nothing. Every state, refusals
            // included, still reaches onAnswer after its toast.
            switch (state)
            {
                case AddaAPIManager.eCanJoinCode.invalid_code:
                    GlobalScreenHolder.ShowToast(_Instance._InvalidCodeMessage);
                    break;
                case AddaAPIManager.eCanJoinCode.adda_full:
                    GlobalScreenHolder.ShowToast(_Instance._AddaFullMessage);
                    break;
                case AddaAPIManager.eCanJoinCode.call_fail:
                    if (InternetConnectionHandler.HasInternetConnection())
                    {
                        GlobalScreenHolder.ShowToast(AddaAPIManager.ERROR_CALL_FAILED);
                    }
                    else
                    {
                        ShowNoInternetError();
                    }
                    break;
            }
            Debug.Log("[Adda] Can join " + addaCode + ": " + state);
            onAnswer(state);
        });
    }

    public static void StartJoinAddaProcess(string addaCode, Action<bool, AddaAPIModel.Details> onDone)
    {
        ShowLoadingScreen(true);
        GetAddaAPIManager().JoinAdda(addaCode, (err, details) =>
        {
            ShowLoadingScreen(false);
            if (err != null)
            {
                GlobalScreenHolder.ShowToast(err);
                onDone(false, null);
                return;
            }
            // The joiner role is recorded only when no role is stored, so a player whose first
            // adda was one they created stays a creator.
            PlayerPrefs.SetString(KEY_USER_STATUS + details.AddaID, STATUS_JOINED);
            if (!HasPlayerEverCreatedOrJoinedAdda())
            {
                PlayerPrefs.SetString(KEY_FIRST_ADDA_ROLE, "joiner");
            }
            Debug.Log("[Adda] Joined " + details.AddaName + " (" + details.AddaCode + ")");
            onDone(true, details);
        });
    }

    // Opens the joined adda over the listing, so closing it returns there.
    public static void JoinDoneWithStack(AddaAPIModel.Details details)
    {
        UIWindow listing = _Instance._AddaListingScreen.GetComponent<UIWindow>();
        ShowAdda(details, "Join", new UIWindow[] { listing });
    }

    // The gateway's "enter code".
    public static void ShowJoinAddaFromFTUEGatewayPopup()
    {
        GetAddaCodeFromInput(addaCode =>
        {
            if (addaCode != null)
            {
                JoinAddaWithCode(addaCode);
            }
        }, null);
    }

    /// <summary>
    /// Joins by a code given outside the listing (the gateway, an invite link): the same steps as
    /// the listing's join, with the profile made first when there is none; a full adda shows the
    /// gateway again with its "full" message.
    /// </summary>
    public static void JoinAddaWithCode(string addaCode)
    {
        CanJoinAdda(addaCode, state =>
        {
            // A full adda reopens the gateway with its message. Other refusals were already
            // toasted by CanJoinAdda and end here.
            if (state == AddaAPIManager.eCanJoinCode.adda_full)
            {
                _Instance._AddaGatewayPopup.Show(true);
                return;
            }
            if (state != AddaAPIManager.eCanJoinCode.awesome)
            {
                return;
            }
            Action join = () => StartJoinAddaProcess(addaCode, (done, details) =>
            {
                if (done)
                {
                    JoinDoneWithStack(details);
                }
            });
            if (GetActivePlayerId() != null)
            {
                join();
                return;
            }
            // If registration fails or is cancelled, nothing more happens.
            StartUserRegistrationProcess(done =>
            {
                if (done)
                {
                    ShowNewPlayerProfileSummary(join, null);
                }
            }, null);
        });
    }

    // The gateway's "join Bheem": opens the bot adda, where the poke tutorial runs.
    public static void ShowBheemAddaFromFTUEGatewayPopup()
    {
        ShowLoadingScreen(true);
        BheemDaAddaManager.GetAddaDetails((err, details) =>
        {
            ShowLoadingScreen(false);
            if (err != null)
            {
                GlobalScreenHolder.ShowToast(err);
                return;
            }
            UIWindow listing = _Instance._AddaListingScreen.GetComponent<UIWindow>();
            ShowAdda(details, "Beat", new UIWindow[] { listing });
        });
    }

    /// <summary>
    /// Enters an adda: marks it entered on this device and opens its info screen (the adda screen)
    /// for the player, whose id in the bot adda is the bot adda's own.
    /// </summary>
    public static void ShowAdda(AddaAPIModel.Details details, string addaState, UIWindow[] history)
    {
        ShowLoadingScreen(false);
        // The bot adda is never marked entered in PlayerPrefs. Only its NotShown tutorial state
        // moves to Started; later states are left alone.
        bool isBotAdda = details.AddaID == BheemDaAddaManager.BHEEM_DA_ADDA_ID;
        if (!isBotAdda)
        {
            PlayerPrefs.SetString(KEY_USER_STATUS + details.AddaID, STATUS_ENTERED);
        }
        else if (AddaTutorialStateManager.PokeTutorialState == PokeTutorialStates.NotShown)
        {
            // Entering Bheem's adda starts the poke tutorial: Bheem's poke on the player plays first.
            AddaTutorialStateManager.PokeTutorialState = PokeTutorialStates.Started;
        }
        Debug.Log("[Adda] Entering " + details.AddaName + " (" + addaState + "), players: " + details.Participants.Count);
        // In the bot adda the player's id is BheemAddaPlayerId. Elsewhere it is the profile id,
        // which is null without a profile.
        ShowAddaInfoScreen(details, isBotAdda ? BheemDaAddaManager.BheemAddaPlayerId : GetActivePlayerId(), history);
    }

    static partial void ShowAddaInfoScreen(AddaAPIModel.Details details, string playerId, UIWindow[] history);

    public static void LeaveAdda(string addaId, Action onLeft)
    {
        ShowLoadingScreen(true);
        // On an error onLeft never runs. The per-adda keys are not touched here;
        // DeleteUserStatusForAdda removes them.
        GetAddaAPIManager().LeaveAdda(addaId, err =>
        {
            ShowLoadingScreen(false);
            if (err != null)
            {
                GlobalScreenHolder.ShowToast(err);
                return;
            }
            Debug.Log("[Adda] Left adda " + addaId);
            onLeft();
        });
    }

    // The player's addas on the server, as last counted (listing, create, join, leave).
    public static int GetNumberOfAddas()
    {
        return GetAddaAPIManager().NumberOfAddas;
    }

    public static void RefreshAddaListing()
    {
        _Instance._AddaListingScreen.RefreshControlList();
    }

    /// <summary>
    /// Downloads every participant's picture into the face cache, then runs onDone.
    /// </summary>
    public static void PreloadAllPlayerPics(List<AddaAPIModel.Participant> participants, Action onDone)
    {
        // Counts down as each download reports back, for example 3, 2, 1, 0 for three players, and
        // calls onDone when it reaches 0. An empty list finishes at once, and onDone runs only if
        // every download calls back.
        int pending = participants.Count;
        if (pending == 0)
        {
            onDone();
            return;
        }
        participants.ForEach(p => ChehraCache.DownloadAndCacheChehraWithURL(p.JpgUrl, () =>
        {
            if (--pending == 0)
            {
                onDone();
            }
        }));
    }

    public static void ShowAddaScreens(bool show, bool showListing)
    {
        _Instance._AddaScreens.SetActive(show);
        // The listing opens only when both flags are true; hiding needs only show set to false.
        if (show && showListing)
        {
            _Instance._AddaListingScreen.Show(() => { });
        }
    }

    public static void ShowChallengeScreens(bool show)
    {
        _Instance._MultiplayerUI.SetActive(show);
    }

    public static void ShowLoadingScreen(bool show)
    {
        _Instance._LoadingScreen.SetActive(show);
    }

    public static void ShowNoInternetError()
    {
        InternetConnectionHandler.MaybeShowNoInternetPopup(null);
    }

    public static void EnableModeSelectorElements()
    {
        // Undoes the DisableElements done by SetMultiPlayerMode; without the selector component it
        // does nothing.
        AddaModeSelectorScreen selector = _Instance._ModeSelectorPanel.GetComponent<AddaModeSelectorScreen>();
        if (selector != null)
        {
            selector.EnableElements();
        }
    }

    public static void GetAddaNotifications(Action<AddaAPIModel.Notification[]> onNotifications)
    {
        // Without a profile there is no server call. Both that case and a server error give an
        // empty array.
        if (GetActivePlayerId() == null)
        {
            onNotifications(new AddaAPIModel.Notification[0]);
            return;
        }
        GetAddaAPIManager().GetNotifications((err, notifications) =>
        {
            onNotifications(err == null ? notifications : new AddaAPIModel.Notification[0]);
        });
    }

    /// <summary>
    /// Multiplayer chosen on the mode selector: the adda listing opens over it; a player who has
    /// never been in an adda sees the gateway popup on top (join Bheem, locked below rank 2, or
    /// enter a code).
    /// </summary>
    public void SetMultiPlayerMode()
    {
        // The mode is set before the event, so its listeners, including the one registered in
        // Awake, see MULTI_PLAYER.
        GameManager.SetGameMode(GameMode.MULTI_PLAYER);
        SimpleEventManager.NotifyEvent(GameEvents.Multiplayer_GameMode_Activated);
        AddaModeSelectorScreen.SetSeenMultiplayer();
        AddaModeSelectorScreen selector = _ModeSelectorPanel.GetComponent<AddaModeSelectorScreen>();
        if (selector != null)
        {
            selector.DisableElements();
        }
        ShowAddaScreens(true, true);
        // The gateway shows only for a player with no stored adda role whose poke tutorial has not
        // yet reached the completion card.
        if (!HasPlayerEverCreatedOrJoinedAdda() && AddaTutorialStateManager.PokeTutorialState < PokeTutorialStates.ShownCompletionCard)
        {
            SimpleEventManager.NotifyEvent(GameEvents.AddaGatewayPopUp_user_initiated);
            _AddaGatewayPopup.Show(false);
        }
    }

    public void SetSinglePlayerMode()
    {
        BackButtonHandler.IsModeSelectorAvailable = false;
        BackButtonHandler.IsStartScreenAcive = true;
        // The event goes out before the mode changes, so its listeners still see the previous
        // mode.
        SimpleEventManager.NotifyEvent(GameEvents.Singleplayer_GameMode_Activated);
        GameManager.SetGameMode(GameMode.SINGLE_PLAYER);
    }

    /// <summary>
    /// While the mode selector is the open window, the back key leaves the game; under the adda
    /// screens the windows handle it themselves. A press that closed the window above the selector
    /// in this very frame (the selector just got the focus back) is not taken as a second press.
    /// </summary>
    public void RefreshBackButtonHandler()
    {
        UIWindow selector = _ModeSelectorPanel.GetComponent<UIWindow>();
        int focusFrame = Time.frameCount;
        BackButtonHandler.IsModeSelectorAvailable = true;
        BackButtonHandler.forModeSelectorScreen = () =>
        {
            if (selector != null && selector.IsCurrentWindow() && Time.frameCount > focusFrame && BackButtonHandler.beforeGameQuit != null)
            {
                BackButtonHandler.beforeGameQuit();
            }
        };
    }

    // The mode selector is a window when it has one, a plain panel otherwise.
    void SetModeSelectorActive(bool active)
    {
        AddaModeSelectorScreen selector = _ModeSelectorPanel.GetComponent<AddaModeSelectorScreen>();
        if (selector == null)
        {
            _ModeSelectorPanel.SetActive(active);
        }
        else if (active)
        {
            selector.Show();
        }
        else if (!selector.GetComponent<UIWindow>().IsClosed)
        {
            selector.Close();
        }
    }

    #endregion

    #region Adda state the lobby screens read (the adda screen writes it)

    public static int GetNumberOfNotes()
    {
        return PlayerPrefs.GetInt(KEY_NOTES, 0);
    }

    public static void AddNotes(int notes)
    {
        // A negative amount subtracts, with no floor at zero. The total is saved at once and
        // announced with NotesValueChanged.
        PlayerPrefs.SetInt(KEY_NOTES, GetNumberOfNotes() + notes);
        PlayerPrefs.Save();
        SimpleEventManager.NotifyEvent(GameEvents.NotesValueChanged);
    }

    // Null until the player has played a challenge of that adda.
    public static string GetLastChallengePlayedIID(string addaId)
    {
        return PrefOrNull(KEY_LAST_CHALLENGE_PLAYED + addaId);
    }

    public static string GetChallengeNameForType(AddaChallengeType type)
    {
        // Null for None, before Awake has set _Instance, without a config, or with an empty name.
        if (type == AddaChallengeType.None || _Instance == null)
        {
            return null;
        }
        AddaChallengeConfig config = _Instance.GetComponent<AddaChallengeModeHandler>().GetChallengeConfigForType(type);
        return config == null || string.IsNullOrEmpty(config._ChallengeName) ? null : config._ChallengeName;
    }

    public static bool IsAnalyticsSentForChallenge(string addaId)
    {
        // Stored as 1 per adda; any other stored value reads as false.
        return PlayerPrefs.GetInt(KEY_ANALYTICS_SENT + addaId, 0) == 1;
    }

    public static void SetAnalyticsSentForChallenge(string addaId)
    {
        PlayerPrefs.SetInt(KEY_ANALYTICS_SENT + addaId, 1);
    }

    public static void ResetAnalyticsSentForChallenge(string addaId)
    {
        PlayerPrefs.DeleteKey(KEY_ANALYTICS_SENT + addaId);
    }

    /// <summary>
    /// These three counters are shared across all addas, not kept per adda.
    /// </summary>
    public static int GetTotalPokeSentInChallenge()
    {
        return PlayerPrefs.GetInt(KEY_POKES_SENT, 0);
    }

    public static int GetTotalBoostBoughtInChallenge()
    {
        return PlayerPrefs.GetInt(KEY_BOOSTS_BOUGHT, 0);
    }

    public static int GetTotalReplaysInChallenge()
    {
        return PlayerPrefs.GetInt(KEY_REPLAYS, 0);
    }

    public static void ResetChallengeCountsForAnalytics()
    {
        // Set to zero rather than deleted, and not saved here.
        PlayerPrefs.SetInt(KEY_POKES_SENT, 0);
        PlayerPrefs.SetInt(KEY_BOOSTS_BOUGHT, 0);
        PlayerPrefs.SetInt(KEY_REPLAYS, 0);
    }

    #endregion
}
