using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Drives the challenge mode: switches between the mode selector and the challenge UI, schedules
/// the countdown and game-over callbacks on TimerCallbacks, and swaps the score HUD icon to match
/// the goal.
/// </summary>
public class MultiplayerModeHandler : MonoBehaviour
{
    public GameObject _ModeSelectorPanel, _MultiplayerUI;
    private AddaChallengeModeHandler _challengModeHandler;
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

    private bool _StartScreenThroughChallenges = false;
    private int _CountDown, _SessionTime;
    private string _ChallengeName;

    /// <summary>
    /// Called once per second by the recurrent timer callback; it is null until the one-second
    /// callback assigns UpdateStartCountDown, so the first tick must come no earlier than that.
    /// </summary>
    private System.Action _CountDownState; 
    void Awake() {
        _MultiplayerTimerScript = (MultiplayerTimerScript)_MultiplayerUIElements.GetComponent<MultiplayerTimerScript>();
        _TimerCallbacks = GetComponent<TimerCallbacks>();
        _challengModeHandler = GetComponent<AddaChallengeModeHandler>();
        
        SimpleEventManager.RegisterForEvent(GameEvents.Multiplayer_GameMode_Activated, () =>
        {
            _ModeSelectorPanel.SetActive(false);
            _MultiplayerUI.SetActive(true);

            InitializeAddaChallengeMode();
        });
        SimpleEventManager.RegisterForEvent(GameEvents.Singleplayer_GameMode_Activated, () =>
        {
            _ModeSelectorPanel.SetActive(false);
            _MultiplayerUI.SetActive(false);

            GameTerrainHandler.GetReference().SetTerrainAppendMode(TerrainAppendingMode.Mostly_Random);
        });

        SimpleEventManager.RegisterForEvent(GameEvents.Challenge_Started, () => {
            PlayGameInMultiplayerMode();
        });

        // Static hooks let the start screen and back button reach this instance; a second instance
        // would overwrite them.
        StartScreenHandler._ShowModeSelector = ShowModeSelectorScreen;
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
        if (TutorialModeManager.IsTutorialEnabled())
        {
            _ModeSelectorPanel.SetActive(false);
        }
        else
        {
            _ModeSelectorPanel.SetActive(true);
        }
    }
    /// <summary>
    /// Callback times are seconds since StartTimer, and totalTime already includes three lead-in
    /// seconds. For a 60 second challenge, totalTime is 63: "3" shows at 0, "2" and "1" come from
    /// the ticks, "Go!" plays at 3, the last ten seconds count down from 53, and game over runs at
    /// 63.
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
                _CountDownState = UpdateStartCountDown;
            }},
            new TimeBasedCallBackInfo() { _Time = 3, _Callback = () => 
            {
                // The game becomes ready and the session clock is loaded only here, so
                // UpdateStartCountDown shows no time during the first three seconds.
                GameManager.Instance.SetGameReady(true);
                SetUIElements(true);
                _MissionPanel.GetComponent<AddaMissionPanel>().Show(_challengModeHandler.GetActiveChallengeType());
                _MultiplayerTimerScript.StopScalar();
                _MultiplayerTimerScript.StartScalar("Go!");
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
    /// Each tick scales the next countdown digit in, and while play is running it also shows and
    /// decrements the remaining session seconds. With _CountDown at 2, the ticks show "2" and then
    /// "1", and after that only the clock changes.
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

    public void InitChallengeMode(ChallengeContextInfo context)
    {
        _StartScreenThroughChallenges = true;
        BackButtonHandler.IsChallengeScreenActive = false;
        BackButtonHandler.IsStartScreenAcive = true;
        _MultiplayerUI.gameObject.SetActive(false);
        _challengModeHandler.InitChallenge(context);
        _ChallengeName = _challengModeHandler.GetActiveChallengeName();
        StartScreenHandler._Instance.SetMultiplayerScreen(_ChallengeName, _AddaName);
        // Adds three seconds for the "3, 2, 1" lead-in before "Go!", so the playable time equals
        // context._duration.
        int totalTimerDuration = context._duration + 3;
        _TimerCallbacks.InitializeTimeBasedCallbacks(totalTimerDuration, GetTimeBasedCallbackInfoConfig(totalTimerDuration));
        // The timer must be initialised first, because AddRecurrentCallback uses its total time
        // and returns nothing when that time is zero.
        _TimerCallbacks.AddRecurrentCallback(1, () =>
        {
            _CountDownState();
        }
        );
        // This shows a fog-of-war poke every 20 seconds of timer time, and that includes the
        // lead-in.
        _TimerCallbacks.AddRecurrentCallback(20, () =>
        {
            PokeConfigInfo pokeConfig = new PokeConfigInfo(PokeType.FogOfWar, "Invert", null);
            GetComponent<AddaPokeHandler>().ShowPoke(pokeConfig, null);
        }
        );
    }

    public void StartChallenge(int mode)
    {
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

        // Types not listed leave _highScore at its default of 0.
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
    /// After a challenge was started from the challenges screen, the back action returns to the
    /// challenge UI once and clears the flag. After that it falls back to the mode selector.
    /// </summary>
    private void ShowModeSelectorScreen() {
        if (!_StartScreenThroughChallenges)
        {
            _ModeSelectorPanel.SetActive(true);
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

    public void SetUIElements(bool status)
    {
        foreach (Transform child in _MultiplayerUIElements.transform)
        {
            child.gameObject.SetActive(status);
        }
    }

    public void PlayGameInMultiplayerMode() {

        _MultiplayerUIElements.SetActive(true);
        SetUIElements(false);
        _CountDownTimer.SetActive(true);
        _TimerCallbacks.StartTimer();
    }

    /// <summary>
    /// The loading dots run for at least three seconds before the internet check. The screen closes
    /// and returns home only when the callback reports true; otherwise the dots keep running.
    /// </summary>
    public void GameOver()
    {
        GameManager.Instance.SetGameReady(false);
        _MultiplayerGameOverScreen.SetActive(true);
        StartCoroutine("LoadingDotsCR", _Dots);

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

    /// <summary>
    /// Lights the dots one at a time every half second, then clears them all and repeats until it
    /// is stopped by name.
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
	
}
