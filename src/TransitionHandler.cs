/*
 * Slides menu, mission-panel and rank-up UI elements on and off screen with Transition objects,
 * each of which tweens one anchoredPosition coordinate along an AnimationCurve. Awake caches each
 * element's starting anchoredPosition as its home. Every transition method computes its start and
 * end values as offsets from those cached homes, so Awake must run before any of them. Each method
 * stores its Transition objects in the shared _trans slots, and Update advances every non-null
 * slot each frame. OnComplete handlers snap elements back home, re-enable buttons, schedule
 * follow-up slides with Invoke, or call the finish delegates that hand control to other code.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Random = UnityEngine.Random;


/// <summary>
///  This class controls the transitions in the game.
/// </summary>
public class TransitionHandler : MonoBehaviour {

    /// <summary>
    /// Callback type for the end of the title fade-out; both _OnTransitionFinish and
    /// _OnTransitionFinishNowTry use it.
    /// </summary>
    public delegate void TransitionFinished();
    public delegate void GOTransitionFinished();
    public delegate void MainMenuTransitionInFinished();
    /// <summary>
    ///  This is an animation curve which is used while starting the fade in transitions.
    /// </summary>
    public AnimationCurve _FadeInCurve;
    /// <summary>
    ///  This is an animation curve which is used while starting the fade out transitions.
    /// </summary>
    public AnimationCurve _FadeOutCurve;

    /// <summary>
    /// Upper end of the time range, starting at 0, handed to every Transition built here. The
    /// mission panel fade-outs use _endTime + 1, so with 0.5 they run over 0 to 1.5.
    /// </summary>
    public float _endTime;

    private float _t = 0f;
    private float _Value = 0F;

    /// <summary>
    /// Called by the settings slide's OnComplete at the end of TitleScreenFadeOut:
    /// _OnTransitionFinishNowTry when GameManager reports trial mode, otherwise
    /// _OnTransitionFinish. Neither call checks for null, so whichever one is chosen must be
    /// assigned before the fade-out completes.
    /// </summary>
    public TransitionFinished _OnTransitionFinish;
    public TransitionFinished _OnTransitionFinishNowTry;

    public GOTransitionFinished _OnGameOverTransitionFinishHandler;

    public MainMenuTransitionInFinished _OnMainMenuReady;

    /// <summary>
    /// Ten shared slots that Update advances each frame. Methods overwrite slots freely, so
    /// starting a transition in a slot drops whatever was there, and the earlier transition simply
    /// stops being advanced. A slot is only emptied when set back to null, which the mission-panel
    /// fade-ins and StartRankUpTransition do in their OnComplete.
    /// </summary>
    public Transition _trans = null;

    public Transition _trans1 = null;

    public Transition _trans2s = null;

    public Transition _trans3 = null;

    public  Transition _trans4, _trans5, _trans6, _trans7, _trans8, _trans9;

    
    /// <summary>
    /// Scene references set in the Inspector. Awake reads the RectTransform of many of these, so
    /// each of those must be assigned and carry a RectTransform, or Awake throws.
    /// </summary>
    public GameObject _setting;

    public GameObject _PlayButton;

    public GameObject _Scrollbar;

    public GameObject _Mall;

    public GameObject _DailyReward;

    public GameObject _StartScreenCanvas;

    public GameObject _OneLeftToCenter;

    public GameObject _TwoLeftToCenter;

    public GameObject _OneRightToCenter;

    public GameObject _TwoRightToCenter;

    public GameObject _GameOverCanvas;

    public GameObject _UIElements;

    public GameObject _Home;

    public GameObject _ShopInGameOver;

    public GameManager _GameManager;

    public GameObject _MultiplayerUiElements;

    public GameObject _MultiplayerMissionPanel;

    /// <summary>
    /// Home positions cached in Awake from each element's anchoredPosition. Transitions tween one
    /// axis away from or back to these values and hold the other axis at its home value.
    /// </summary>
    private Vector2 _MMMultiplayerMissionOrigPos;

    public GameObject _RankUpCanvas;
    private Vector2 _RankUpOrigPos;

    public GameObject _MainMenuTitle;

    private Vector2 _MMShopOrigPos;

    private Vector2 _MMSettingsOrigPos;

    private Vector2 _MMTitleOrigPos;// for mall

    private Vector2 _MMPlayOrigPos;

    private Vector2 _MMScrollBarOrigPos;

    private Vector2 _MMMallOrigPos;

    private Vector2 _MMDailyRewardPos;

    private Vector2 _MMTitleImageOrigPos;

    private Vector2 _MissionPanelOrigPos;

    private Vector2 _RUWhatNextWordOrigPos;

    private Vector2 _MMOneLeftToCenter;

    private Vector2 _MMTwoLeftToCenter;

    private Vector2 _MMOneRightToCenter;

    private Vector2 _MMTwoRightToCenter;

    private Vector2 _RUWordsOrigPos;

    private Vector2 _RURankOrigPos;

    public GameObject _RUWords;

    public GameObject _RURank;


    private RankUpScene _RankUpScene;

    /// <summary>
    /// Set at the end of Awake. It points at the last TransitionHandler to wake, and stays unset if
    /// Awake throws on a missing reference before reaching it.
    /// </summary>
    public static TransitionHandler _Instance;

    public GameObject _LaddooBankButton;

    public GameObject _GangajalButton;

    public GameObject _PlayAgain;

    public GameObject _FreeButton;

    public GameObject _MissionPanel;

    /// <summary>
    /// Seconds passed to Invoke between a mission panel finishing its slide in and its slide out
    /// starting.
    /// </summary>
    public float _TimeForMissionPanel;


    /// <summary>
    /// Caches home positions before any transition can run. The value captured is whatever the
    /// layout holds at Awake, so moving an element before this point shifts its home.
    /// FindObjectOfType returns null when no such object is active, and a null RankUpScene only
    /// fails later, in StartRankUpInTransition.
    /// </summary>
    private void Awake()
    {

        _GameManager = FindObjectOfType<GameManager>();

        _MMMultiplayerMissionOrigPos = _MultiplayerMissionPanel.GetComponent<RectTransform>().anchoredPosition;
        
        _MMMallOrigPos = _Mall.GetComponent<RectTransform>().anchoredPosition;

        _MMDailyRewardPos = _DailyReward.GetComponent<RectTransform>().anchoredPosition;

        _MMSettingsOrigPos = _setting.GetComponent<RectTransform>().anchoredPosition;
        
        _MissionPanelOrigPos = _MissionPanel.GetComponent<RectTransform>().anchoredPosition;

        _MMPlayOrigPos = _PlayButton.GetComponent<RectTransform>().anchoredPosition;

        _MMScrollBarOrigPos = _Scrollbar.GetComponent<RectTransform>().anchoredPosition;

        _MMOneLeftToCenter = _OneLeftToCenter.GetComponent<RectTransform>().anchoredPosition;

        _MMTwoLeftToCenter = _TwoLeftToCenter.GetComponent<RectTransform>().anchoredPosition;

        _MMOneRightToCenter = _OneRightToCenter.GetComponent<RectTransform>().anchoredPosition;

        _MMTwoRightToCenter = _TwoRightToCenter.GetComponent<RectTransform>().anchoredPosition;

        _RUWordsOrigPos = _RUWords.GetComponent<RectTransform>().anchoredPosition;

        _RURankOrigPos = _RURank.GetComponent<RectTransform>().anchoredPosition;

        _RankUpScene = FindObjectOfType<RankUpScene>();
        _RankUpOrigPos = _RankUpCanvas.GetComponent<RectTransform>().anchoredPosition;

        _MMTitleImageOrigPos = _MainMenuTitle.GetComponent<RectTransform>().anchoredPosition;
        _Instance = this;

        
    }

    /// <summary>
    ///  This method is responsible for starting the transition fade from title to main menu.
    /// </summary>
    public void TitleScreenFadeOut() {

        // None of the Transitions below is advanced until it is stored in a slot at the end of the
        // method, so all of them start on the same Update frame.
        CBHAAnalyticsHandler.ReportScreen("GameUI");

        // The mall button slides 400 units up from its home y; with a home y of 120 the tween runs
        // between 120 and 520.
        Transition trans = new Transition(_FadeOutCurve, 0F, _endTime,
            _MMMallOrigPos.y,
            _MMMallOrigPos.y + 400);

        trans.OnUpdate = delegate(float x) {
            var pos = _MMMallOrigPos;
            pos.y = x;
            _Mall.GetComponent<RectTransform>().anchoredPosition = pos;
        };

        trans.OnComplete = delegate {
            _Mall.GetComponent<RectTransform>().anchoredPosition = _MMTitleOrigPos;
            _Mall.GetComponent<Button>().interactable = true;
        };

        Transition trans1 = new Transition(_FadeOutCurve, 0F, _endTime,
                        _MMDailyRewardPos.y,
                        _MMDailyRewardPos.y + 400);

        trans1.OnUpdate = delegate(float x) {
            var pos = _MMDailyRewardPos;
            pos.y = x;
            _DailyReward.GetComponent<RectTransform>().anchoredPosition = pos;
        };

        trans1.OnComplete = delegate {
            _DailyReward.GetComponent<RectTransform>().anchoredPosition = _MMDailyRewardPos;
            _DailyReward.GetComponent<Button>().interactable = true;
        };

        // Settings moves only 200 units up. Its OnComplete is the finish point for the whole
        // fade-out: it snaps the mall, daily reward and settings buttons, then hands off through
        // one of the finish callbacks.
        Transition trans3 = new Transition(_FadeOutCurve, 0F, _endTime,
                    _MMSettingsOrigPos.y,
                    _MMSettingsOrigPos.y + 200);

        trans3.OnUpdate = delegate(float x) {
            var pos = _MMSettingsOrigPos;
            pos.y = x;
            _setting.GetComponent<RectTransform>().anchoredPosition = pos;
        };

        trans3.OnComplete = delegate {
            _Mall.GetComponent<RectTransform>().anchoredPosition = _MMTitleOrigPos;
            _Mall.GetComponent<Button>().interactable = true;
            _DailyReward.GetComponent<RectTransform>().anchoredPosition = _MMDailyRewardPos;
            _DailyReward.GetComponent<Button>().interactable = true;
            _setting.GetComponent<RectTransform>().anchoredPosition = _MMSettingsOrigPos;
            // The return keeps the trial path from also firing _OnTransitionFinish, so exactly one
            // of the two callbacks runs.
            if(GameManager.IsTrialModeActive()) {
                _OnTransitionFinishNowTry();
                return;
            }
            _OnTransitionFinish();
        };

        // The play button slides 200 units right along x.
        Transition trans4 = new Transition(_FadeOutCurve, 0F, _endTime,
            _MMPlayOrigPos.x,
            _MMPlayOrigPos.x + 200);

        // Each child of the play button is made non-interactive for the slide and re-enabled by
        // trans4's OnComplete. Every child must have a Button component, or GetComponent returns
        // null and the assignment throws.
        foreach(Transform t in _PlayButton.transform) {
            t.GetComponent<Button>().interactable = false;
        }
        trans4.OnUpdate =
            delegate(float x) {
                var pos = _MMPlayOrigPos;
                pos.x = x;
                _PlayButton.GetComponent<RectTransform>().anchoredPosition = pos;

            };

        trans4.OnComplete += () => {
            foreach (Transform t in _PlayButton.transform) {
                t.GetComponent<Button>().interactable = true;
            }
        };

        // The scrollbar moves 100 units down while the buttons above it move up.
        Transition trans5 = new Transition(_FadeOutCurve, 0F, _endTime,
                    _MMScrollBarOrigPos.y,
                    _MMScrollBarOrigPos.y - 100);

        trans5.OnUpdate =
            delegate(float x) {
                var pos = _MMScrollBarOrigPos;
                pos.y = x;
                _Scrollbar.GetComponent<RectTransform>().anchoredPosition = pos;
            };

        trans5.OnComplete += () => {
            _Scrollbar.GetComponent<RectTransform>().anchoredPosition = _MMScrollBarOrigPos;
        };

        // The four side holders slide outward by 450 units: the two left ones toward lower x, the
        // two right ones toward higher x. Each OnComplete snaps its holder back home and destroys
        // the holder's first child if it has one, so one fade-out removes at most one child per
        // holder.
        Transition trans6 = new Transition(_FadeOutCurve, 0F, _endTime,
                    _MMOneLeftToCenter.x,
                    _MMOneLeftToCenter.x - 450);

        trans6.OnUpdate =
            delegate(float x) {
                var pos = _MMOneLeftToCenter;
                pos.x = x;
                _OneLeftToCenter.GetComponent<RectTransform>().anchoredPosition = pos;
            };

        trans6.OnComplete += () => {
            _OneLeftToCenter.GetComponent<RectTransform>().anchoredPosition = _MMOneLeftToCenter;
            // Destroy takes effect at the end of the frame, so childCount still counts this child
            // until then.
            if(_OneLeftToCenter.transform.childCount>0) {
                Destroy(_OneLeftToCenter.transform.GetChild(0).gameObject);
            }
        };

        Transition trans7 = new Transition(_FadeOutCurve, 0F, _endTime,
            _MMTwoLeftToCenter.x,
            _MMTwoLeftToCenter.x - 450);

        trans7.OnUpdate =
            delegate(float x) {
                var pos = _MMTwoLeftToCenter;
                pos.x = x;
                _TwoLeftToCenter.GetComponent<RectTransform>().anchoredPosition = pos;
            };

        trans7.OnComplete += () => {
            _TwoLeftToCenter.GetComponent<RectTransform>().anchoredPosition = _MMTwoLeftToCenter;
            if (_TwoLeftToCenter.transform.childCount > 0) {
                Destroy(_TwoLeftToCenter.transform.GetChild(0).gameObject);
            }
        };


        Transition trans2 = new Transition(_FadeOutCurve, 0f, _endTime,
                   _MMOneRightToCenter.x,
                   _MMOneRightToCenter.x + 450);

        trans2.OnUpdate =
            delegate(float x) {
                var pos = _MMOneRightToCenter;
                pos.x = x;
                _OneRightToCenter.GetComponent<RectTransform>().anchoredPosition = pos;
            };
        trans2.OnComplete += () => {
            _OneRightToCenter.GetComponent<RectTransform>().anchoredPosition = _MMOneRightToCenter;
            if (_OneRightToCenter.transform.childCount > 0) {
                Destroy(_OneRightToCenter.transform.GetChild(0).gameObject);
            }
        };

        Transition trans5s2 = new Transition(_FadeOutCurve, 0f, _endTime,
                   _MMTwoRightToCenter.x,
                   _MMTwoRightToCenter.x + 450);

        trans5s2.OnUpdate =
            delegate(float x) {
                var pos = _MMTwoRightToCenter;
                pos.x = x;
                _TwoRightToCenter.GetComponent<RectTransform>().anchoredPosition = pos;
            };

        trans5s2.OnComplete += () => {
            _TwoRightToCenter.GetComponent<RectTransform>().anchoredPosition = _MMTwoRightToCenter;
            if (_TwoRightToCenter.transform.childCount > 0) {
                Destroy(_TwoRightToCenter.transform.GetChild(0).gameObject);
            }
        };

        // The title image uses _FadeInCurve even though it leaves, moving 400 units down.
        Transition trans9 = new Transition(_FadeInCurve, 0F, _endTime,
            _MMTitleImageOrigPos.y,
            _MMTitleImageOrigPos.y - 400);

        trans9.OnUpdate = delegate(float x) {
            var pos = _MMTitleImageOrigPos;
            pos.y = x;
            _MainMenuTitle.GetComponent<RectTransform>().anchoredPosition = pos;
        };

        trans9.OnComplete = delegate {
            _MainMenuTitle.GetComponent<RectTransform>().anchoredPosition = _MMTitleImageOrigPos;
        };

        // Stores the transitions in the slots that Update drives. The scrollbar goes to _trans8
        // and the second right holder to _trans5, so slot names do not match local names. Any
        // transition a slot held before is replaced.
        _trans = trans;
        _trans1 = trans1;
        _trans2s = trans2;
        _trans3 = trans3;
        _trans4 = trans4;
        _trans8 = trans5;
        _trans5 = trans5s2;
        _trans6 = trans6;
        _trans7 = trans7;
        _trans9 = trans9;
    }

    /// <summary>
    /// Slides the play button from 200 units right of home back to home, replacing only _trans4.
    /// When once is true, the first OnUpdate activates the parent of StartScreenHandler's _Play
    /// object. The lambda captures the once parameter itself, so setting it false inside keeps
    /// later frames of the same transition from repeating the call.
    /// </summary>
    public void FadeInPlayButton(bool once)
    {

        Transition trans4 = new Transition(_FadeInCurve, 0F, _endTime,
            _MMPlayOrigPos.x + 200,
            _MMPlayOrigPos.x);

        trans4.OnUpdate =
            delegate(float x) {
                var pos = _MMPlayOrigPos;
                pos.x = x;
                _PlayButton.GetComponent<RectTransform>().anchoredPosition = pos;
                if (once) {
                    StartScreenHandler._Instance._Play.transform.parent.gameObject.SetActive(true);
                    once = false;
                }

            };

        trans4.OnComplete = () => {
            _PlayButton.GetComponent<RectTransform>().anchoredPosition = _MMPlayOrigPos;

        };

        _trans4 = trans4;
    }

    /// <summary>
    /// Reverses TitleScreenFadeOut for the mall, daily reward, settings, play button, scrollbar and
    /// title image: each starts at an offset and returns to its home. Settings starts 100 above
    /// home here, where the fade-out took it 200 up. The side holders are not brought back.
    /// </summary>
    public void TitleScreenFadeIn () {
        CBHAAnalyticsHandler.ReportScreen("StartScreen");

        Transition trans1 = new Transition(_FadeInCurve, 0F, _endTime,
            _MMMallOrigPos.y + 400,
            _MMMallOrigPos.y);
        
        trans1.OnUpdate = delegate(float x) {
            var pos = _MMMallOrigPos;
            pos.y = x;
            _Mall.GetComponent<RectTransform>().anchoredPosition = pos;
        };

        // Completion of the mall slide also calls StartScreenHandler's HandleGreedyAds, once per
        // fade-in.
        trans1.OnComplete = delegate {
            _Mall.GetComponent<RectTransform>().anchoredPosition = _MMMallOrigPos;
            _Mall.GetComponent<Button>().interactable = true;
            StartScreenHandler._Instance.HandleGreedyAds();
        };

        Transition trans2 = new Transition(_FadeInCurve, 0F, _endTime,
            _MMDailyRewardPos.y + 400,
            _MMDailyRewardPos.y);

        trans2.OnUpdate = delegate(float x) {
            var pos = _MMDailyRewardPos;
            pos.y = x;
            _DailyReward.GetComponent<RectTransform>().anchoredPosition = pos;
        };

        trans2.OnComplete = delegate {
            _DailyReward.GetComponent<RectTransform>().anchoredPosition = _MMDailyRewardPos;
            _DailyReward.GetComponent<Button>().interactable = true;
        };

        Transition trans3 = new Transition(_FadeInCurve, 0F, _endTime,
            _MMSettingsOrigPos.y + 100,
            _MMSettingsOrigPos.y);

        trans3.OnUpdate = delegate(float x) {
            var pos = _MMSettingsOrigPos;
            pos.y = x;
            _setting.GetComponent<RectTransform>().anchoredPosition = pos;
        };

        // The settings completion also snaps the mall and daily reward home and re-enables them,
        // so all three end at home even if their own handlers already ran.
        trans3.OnComplete = delegate {
            _setting.GetComponent<RectTransform>().anchoredPosition = _MMSettingsOrigPos;
            _DailyReward.GetComponent<RectTransform>().anchoredPosition = _MMDailyRewardPos;
            _DailyReward.GetComponent<Button>().interactable = true;
            _Mall.GetComponent<RectTransform>().anchoredPosition = _MMMallOrigPos;
            _Mall.GetComponent<Button>().interactable = true;
        };
        

        Transition trans4 = new Transition(_FadeInCurve, 0F, _endTime,
                       _MMPlayOrigPos.x + 200,
                       _MMPlayOrigPos.x);

        trans4.OnUpdate =
            delegate(float x) {
                var pos = _MMPlayOrigPos;
                pos.x = x;
                _PlayButton.GetComponent<RectTransform>().anchoredPosition = pos;

            };

        trans4.OnComplete = () => {
            _PlayButton.GetComponent<RectTransform>().anchoredPosition = _MMPlayOrigPos;

        };

        Transition trans5 = new Transition(_FadeInCurve, 0F, _endTime,
            _MMScrollBarOrigPos.y - 100,
            _MMScrollBarOrigPos.y);

        trans5.OnUpdate =
            delegate(float x) {
                var pos = _MMScrollBarOrigPos;
                pos.y = x;
                _Scrollbar.GetComponent<RectTransform>().anchoredPosition = pos;
            };

        trans5.OnComplete = () => {
            _Scrollbar.GetComponent<RectTransform>().anchoredPosition = _MMScrollBarOrigPos;
        };


        Transition trans9 = new Transition(_FadeInCurve, 0F, _endTime,
              _MMTitleImageOrigPos.y - 400,
              _MMTitleImageOrigPos.y);

        trans9.OnUpdate = delegate(float x) {
            var pos = _MMTitleImageOrigPos;
            pos.y = x;
            _MainMenuTitle.GetComponent<RectTransform>().anchoredPosition = pos;
        };

        trans9.OnComplete = delegate {
            _MainMenuTitle.GetComponent<RectTransform>().anchoredPosition = _MMTitleImageOrigPos;
        };

        // Only six slots are replaced here, and the title image goes into _trans2s. _trans5,
        // _trans6, _trans7 and _trans9 keep whatever they held before.
        _trans4 = trans4;
        _trans3 = trans3;
        _trans8 = trans5;
        _trans = trans1;
        _trans1 = trans2;
        _trans2s = trans9;
    }

    /// <summary>
    ///  This method is responsible for fading in the game over Screen.
    /// </summary>
    public void GameOverScreenFadeIn() {
        // Only reports the screen to analytics; no transition is built.
        CBHAAnalyticsHandler.ReportScreen("GameOver");
    }

    

    /// <summary>
    /// Slides the single-player mission panel up 300 units into its home, then runs
    /// MissionPanelInGameFadeOut after _TimeForMissionPanel seconds. Nothing happens when there is
    /// no next rank.
    /// </summary>
    public void MissionPanelInGameFadeIn()
    {
        if(!RankAndMissionsHandler.HasNextRank()){
            return;
        }
        // FindChild looks up a direct child named MissionsPanel. If none exists it returns null,
        // and the .gameObject access throws.
        if(!_UIElements.transform.FindChild("MissionsPanel").gameObject.activeSelf)
        {
            _UIElements.transform.FindChild("MissionsPanel").gameObject.SetActive(true);
        }
        Transition trans = new Transition(_FadeInCurve, 0F, _endTime,
            _MissionPanelOrigPos.y-300,
            _MissionPanelOrigPos.y);

        trans.OnUpdate = delegate(float x) {
            var pos = _MissionPanelOrigPos;
            pos.y = x;
            _MissionPanel.GetComponent<RectTransform>().anchoredPosition = pos;
            // The parent UI container is switched on from inside the update so the panel is
            // visible while it moves; later frames find it active and skip this.
            if(!_UIElements.activeSelf)
            {
                _UIElements.SetActive(true);
            }  
        };
        trans.OnComplete = delegate {
            _MissionPanel.GetComponent<RectTransform>().anchoredPosition = _MissionPanelOrigPos;
            // Clearing the slot stops Update from advancing this transition until the delayed
            // fade-out fills the slot again.
            _trans = null;
            // Invoke finds the method by its name string, so renaming MissionPanelInGameFadeOut
            // breaks this without a compile error.
            Invoke("MissionPanelInGameFadeOut",_TimeForMissionPanel);
        };

        _trans = trans;
    }


    /// <summary>
    /// Drops the mission panel 1000 units below home over 0 to _endTime + 1. Its OnComplete is
    /// empty, so the slot keeps this transition until another method replaces it.
    /// </summary>
    public void MissionPanelInGameFadeOut()
    {
        Transition trans = new Transition(_FadeOutCurve, 0F, _endTime + 1,
            _MissionPanelOrigPos.y,
            _MissionPanelOrigPos.y - 1000);

        trans.OnUpdate = delegate(float x) {
            var pos = _MissionPanelOrigPos;
            pos.y = x;
            _MissionPanel.GetComponent<RectTransform>().anchoredPosition = pos;
        };
        trans.OnComplete = delegate {
        };

        _trans = trans;
    
    }

    /// <summary>
    /// Multiplayer counterpart: the panel rises from 1000 units below home, and each update makes
    /// sure both the multiplayer UI container and the panel are active. Completion clears _trans
    /// and schedules the fade-out by name after _TimeForMissionPanel seconds. Unlike the
    /// single-player version, there is no rank check.
    /// </summary>
    public void MultiplayerMissionPanelInGameFadeIn()
    {
        Transition trans = new Transition(_FadeInCurve, 0F, _endTime,
            _MMMultiplayerMissionOrigPos.y - 1000,
            _MMMultiplayerMissionOrigPos.y);

        trans.OnUpdate = delegate(float x) {
            var pos = _MMMultiplayerMissionOrigPos;
            pos.y = x;
            _MultiplayerMissionPanel.GetComponent<RectTransform>().anchoredPosition = pos;
            if(!_MultiplayerUiElements.activeSelf)
            {
                _MultiplayerUiElements.SetActive(true);
            }
            if(!_MultiplayerMissionPanel.activeSelf)
            {
                _MultiplayerMissionPanel.SetActive(true);
            }
        };
        trans.OnComplete = delegate {
          
            _MultiplayerMissionPanel.GetComponent<RectTransform>().anchoredPosition = _MMMultiplayerMissionOrigPos;
            _trans = null;
            Invoke("MultiplayerMissionPanelInGameFadeOut",_TimeForMissionPanel);
        };

        _trans = trans;
    }

    /// <summary>
    /// Mirrors MissionPanelInGameFadeOut for the multiplayer panel, with the same longer range and
    /// empty completion.
    /// </summary>
    public void MultiplayerMissionPanelInGameFadeOut()
    {
        Transition trans = new Transition(_FadeOutCurve, 0F, _endTime + 1,
            _MMMultiplayerMissionOrigPos.y,
            _MMMultiplayerMissionOrigPos.y - 1000);

        trans.OnUpdate = delegate(float x) {
            var pos = _MMMultiplayerMissionOrigPos;
            pos.y = x;
            _MultiplayerMissionPanel.GetComponent<RectTransform>().anchoredPosition = pos;
        };
        trans.OnComplete = delegate {
        };

        _trans = trans;
    }

    /// <summary>
    /// Moves the rank-up words 700 units right and the rank 600 units down. The words' transition
    /// clears _trans when it completes; the rank's stays in _trans2s. Neither snaps back home, so
    /// both elements stay at their end positions.
    /// </summary>
    public void StartRankUpTransition () {
        CBHAAnalyticsHandler.ReportScreen("RankupOut");
        Transition trans = new Transition(_FadeOutCurve, 0F, _endTime,
            _RUWordsOrigPos.x,
            _RUWordsOrigPos.x + 700);
 
        trans.OnUpdate = delegate(float x) {
            var pos = _RUWordsOrigPos;
            pos.x = x;
            _RUWords.GetComponent<RectTransform>().anchoredPosition = pos;
        };
        // Storing the transition before OnComplete is set works because Update only advances it
        // after this method returns.
        _trans = trans;
        trans.OnComplete = delegate {
            _trans = null;
        };

        Transition trans1 = new Transition(_FadeOutCurve, 0F, _endTime,
            _RURankOrigPos.y,
            _RURankOrigPos.y - 600);

        trans1.OnUpdate = delegate(float x) {
            var pos = _RURankOrigPos;
            pos.y = x;
            _RURank.GetComponent<RectTransform>().anchoredPosition = pos;
        };
        _trans2s = trans1;
        trans1.OnComplete = delegate {
        };


        
    }


    /// <summary>
    /// Brings the words back from 700 units right and the rank from 600 units down, both on
    /// _FadeOutCurve.
    /// </summary>
    public void StartRankUpInTransition () {
        CBHAAnalyticsHandler.ReportScreen("RankupIn");
        Transition trans = new Transition(_FadeOutCurve, 0F, _endTime,
            _RUWordsOrigPos.x + 700,
            _RUWordsOrigPos.x);

        trans.OnUpdate = delegate(float x) {
            // Starts from the current anchoredPosition rather than the cached home, so only x
            // changes and y stays wherever it is.
            var pos = _RUWords.GetComponent<RectTransform>().anchoredPosition;
            pos.x = x;
            _RUWords.GetComponent<RectTransform>().anchoredPosition = pos;
        };

        trans.OnComplete = delegate {
            _RUWords.GetComponent<RectTransform>().anchoredPosition = _RUWordsOrigPos;
            // _RankUpScene comes from FindObjectOfType in Awake. If no RankUpScene existed then,
            // this line throws when the words arrive.
            _RankUpScene._NextButton.interactable = true;
        };
        _trans3 = trans;

        Transition trans1 = new Transition(_FadeOutCurve, 0F, _endTime,
            _RURankOrigPos.y - 600,
            _RURankOrigPos.y);

        trans1.OnUpdate = delegate(float x) {
            var pos = _RURankOrigPos;
            pos.y = x;
            _RURank.GetComponent<RectTransform>().anchoredPosition = pos;
        };

        trans1.OnComplete = delegate {
            _RURank.GetComponent<RectTransform>().anchoredPosition = _RURankOrigPos;

        };
        _trans2s = trans1;
    }

    /// <summary>
    /// Moves the rank-up canvas from 1000 units below home up to home on _FadeInCurve and snaps it
    /// there on completion. It reports the same RankupIn screen as StartRankUpInTransition.
    /// </summary>
    public void RankUpFallDownTransition()
    {
        CBHAAnalyticsHandler.ReportScreen("RankupIn");
        Transition trans = new Transition(_FadeInCurve, 0F, _endTime,
            _RankUpOrigPos.y - 1000,
            _RankUpOrigPos.y);

        trans.OnUpdate = delegate(float x) {
            var pos = _RankUpOrigPos;
            pos.y = x;
            _RankUpCanvas.GetComponent<RectTransform>().anchoredPosition = pos;
        };

        trans.OnComplete = delegate {
            _RankUpCanvas.GetComponent<RectTransform>().anchoredPosition = _RankUpOrigPos;
        };
        _trans = trans;
    }

    /// <summary>
    /// Advances every non-null slot by Time.smoothDeltaTime, Unity's smoothed frame delta, so tween
    /// speed follows averaged rather than raw frame time. Slots are checked in a fixed order, so
    /// callbacks fired during one slot's update can change later slots before they are checked this
    /// frame.
    /// </summary>
    private void Update() {
        if (_trans != null) {
            _trans.Update(Time.smoothDeltaTime);
        }

        if (_trans1 != null) {
            _trans1.Update(Time.smoothDeltaTime);
        }

        if (_trans2s != null) {
            _trans2s.Update(Time.smoothDeltaTime);
        }

        if (_trans3 != null) {
            _trans3.Update(Time.smoothDeltaTime);
        }

        if (_trans4 != null) {
            _trans4.Update(Time.smoothDeltaTime);
        }

        if (_trans5 != null) {
            _trans5.Update(Time.smoothDeltaTime);
        }

        if (_trans6 != null) {
            _trans6.Update(Time.smoothDeltaTime);
        }

        if (_trans7 != null) {
            _trans7.Update(Time.smoothDeltaTime);
        }

        if (_trans8 != null) {
            _trans8.Update(Time.smoothDeltaTime);
        }

        if(_trans9 != null) {
            _trans9.Update(Time.smoothDeltaTime);
        }
    }
}
