/*
 * Runs the revive offer shown when a run ends, then either revives the player or falls through to
 * the game-over or rank-up screen. SetReviveScreen picks the ad panel or the no-ad panel and
 * starts the CountDown coroutine, which ticks _CountDownSeconds down and calls Close when it
 * reaches zero. ReviveClicked spends gangajal, or moves to the not-enough panel, where laddoos
 * cover the shortfall, and then to a buy pop-up if laddoos are short too. Every successful route
 * ends in ReallyRevive and every failed one in Close. The revive price is kept in a static cache
 * backed by ZPlayerPrefs and doubles after each revive.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections;
using Fabric.Answers;
using GameAnalyticsSDK;

public class ReviveScreen : MonoBehaviour {

    /// <summary>
    /// Set to true by ShowUnityAd; nothing in this class reads it or sets it back to false.
    /// </summary>
    public static bool ForRevive = false;
    /// <summary>
    /// Valid only while _Initialized is true. ResetReviveAmount clears the flag so the next
    /// GetReviveAmount reads the stored value again.
    /// </summary>
    private static int _CachedReviveAmount;
    private static bool _Initialized = false;

    public GameObject _RevivePanel;
    public GameObject _NotEnoughPanel;
    public GameObject _RevivePanelWithoutVideo;
    public GameObject _PopUp;
    public GameObject _GameOverScreen;
    public GameObject _UIElements;
    public GameObject _VideoButton;
    public GameObject _BuyButton;
    public Text _CountDown;
    /// <summary>
    /// Seconds left, shared by all three panels; the Show methods set it and CountDown decrements
    /// it.
    /// </summary>
    float _CountDownSeconds;
    public Text _ReviveAmount;
    public Text RemainingGangajal;
    /// <summary>
    /// Gangajal price of the revive on the ad or no-ad panel, charged by ReviveClicked.
    /// </summary>
    int _ReviveAmountNumber;
    public Text _RemainingGangajalNP;
    public Text _RequiredGangajalNP;
    public Text _BuyGangajalNP;
    public Text _LaddooAmountNP;
    public Text _TotalLaddooNP;
    public Text _CountDownNP;
    public Text _BuyMorePopUp;
    public Text _CountDownWV;
    public Text _ReviveAmountWV;
    public Text RemainingGangajalWV;
    /// <summary>
    /// Both set by ShowNotEnoughPanel: the laddoos that pay for the missing gangajal and the full
    /// gangajal price.
    /// </summary>
    int _NeededLaddoos;
    int _NeededGangajal;

    /// <summary>
    /// Laddoos per missing gangajal; the product is truncated to an int when stored in
    /// _NeededLaddoos.
    /// </summary>
    public float _CostOfEachGangajal;
    /// <summary>
    /// Real seconds between countdown ticks; each tick removes one from _CountDownSeconds.
    /// </summary>
    public float _TimeInterval;

    bool _ShowBuy;
    GameOverManager _GOManager;
    GameManager _GameManager;
    TransitionHandler _TransitionHandler;
    PlayerController _PlayerController;
    EnemyController _EnemyController;
    TextPromptController _TextPromptController;
    TextPrompts _TextPrompts;
    RankUpScene _RankUpScene;
    PlayerEnemySyncHelper _PlayerEnemySyncHelper;
    CoinBank _CoinBank;
    GangajalManager _GangajalManager;
    LaddooController _LaddooController;
    HeyZapHandler _HeyzapAds;

    public GameObject _OverlayPanel;
    public GameObject _BuyButtonInPopUp;
    private Vector2 _RevivePanelOrigPos;
    private Vector2 _RevivePanelNoVidOrigPos;
    public Button _ReviveButton;

    /// <summary>
    /// Kept so ShowNewRevive can rebuild the no-ad panel with the same price and timer when no ad
    /// turns up.
    /// </summary>
    int _Amount;
    float _Timer;

    public Text _NumLaddoosPopUp;
    /// <summary>
    /// Built by ShowBuyPopUp; BuyMoreClicked invokes it, so the pop-up must have been shown first
    /// or the call throws on a null delegate.
    /// </summary>
    private Action _BuyMoreClickedHandler;
    private static string REVIVE_AMOUNT = "ReviveAmount";

    /// <summary>
    /// Loads the stored amount once; later calls do nothing until ResetReviveAmount clears the
    /// flag.
    /// </summary>
    public static void Initialize() {
        if (_Initialized) {
            return;
        }
        _Initialized = true;
        _CachedReviveAmount = GetReviveAmountFromPref();
    }

    /// <summary>
    /// On first use the key is created with 1, so a new player's revive price level starts at 1.
    /// </summary>
    public static int GetReviveAmountFromPref() {
        if (!ZPlayerPrefs.HasKey(REVIVE_AMOUNT)) {
            ZPlayerPrefs.SetInt(REVIVE_AMOUNT, 1);
            PlayerPrefs.Save();
        }

        return ZPlayerPrefs.GetInt(REVIVE_AMOUNT);
    }

    /// <summary>
    /// After this the cache still holds the old value, but the next GetReviveAmount re-initializes
    /// and recreates the key at 1.
    /// </summary>
    public static void ResetReviveAmount() {
        ZPlayerPrefs.DeleteKey(REVIVE_AMOUNT);
        PlayerPrefs.Save();
        _Initialized = false;
    }

    public static int GetReviveAmount() {
        Initialize();
        return _CachedReviveAmount;
    }

    public static void SetReviveAmount(int amount) {
        _CachedReviveAmount = amount;
        ZPlayerPrefs.SetInt(REVIVE_AMOUNT, amount);
        ZPlayerPrefs.Save();
    }

    /// <summary>
    /// Doubles the amount on each revive: 1 → 2 → 4 → 8. A missing key is first set to 1, so the
    /// result is then 2.
    /// </summary>
    public static void IncreaseReviveAmount() {
        if (!ZPlayerPrefs.HasKey(REVIVE_AMOUNT)) {
            SetReviveAmount(1);
        }
        int amt = GetReviveAmount();
        amt = amt * 2;
        SetReviveAmount(amt);
    }

    /// <summary>
    /// Subscribed in Awake so the labels follow currency changes before Start runs. The -= before
    /// += keeps this instance from being registered twice.
    /// </summary>
    void Awake() {
        _GangajalManager = FindObjectOfType<GangajalManager>();
        _LaddooController = FindObjectOfType<LaddooController>();
        _GangajalManager._GangajalIncreasedHandlers -= UpdateGangajal;
        _GangajalManager._GangajalIncreasedHandlers += UpdateGangajal;
        _LaddooController._LaddooIncreasedHandlers -= UpdateLaddoo;
        _LaddooController._LaddooIncreasedHandlers += UpdateLaddoo;
    }

    void Start () {
        _GOManager = FindObjectOfType<GameOverManager>();
        _TransitionHandler = FindObjectOfType<TransitionHandler>();
        _PlayerController = FindObjectOfType<PlayerController>();
        _GameManager = FindObjectOfType<GameManager>();
        _EnemyController = FindObjectOfType<EnemyController>();
        _TextPromptController = FindObjectOfType<TextPromptController>();
        _TextPrompts = FindObjectOfType<TextPrompts>();
        _HeyzapAds = FindObjectOfType<HeyZapHandler>();
        // When enemies are disabled nothing hooks SetUIElements, so the HUD is not hidden on the
        // enemy's approach.
        if (!PlayerUtil.IsEnemyDisabled()) {
            _EnemyController._ReachedToKillPlayerHandlers -= SetUIElements;
            _EnemyController._ReachedToKillPlayerHandlers += SetUIElements;
        }
        // When the ad handler reports that no ad is available, the player is moved to the no-ad
        // panel.
        _HeyzapAds._IncentivizedAdNoAd -= ShowNewRevive;
        _HeyzapAds._IncentivizedAdNoAd += ShowNewRevive;
        _RankUpScene = FindObjectOfType<RankUpScene>();
        _CoinBank = FindObjectOfType<CoinBank>();
        _PlayerEnemySyncHelper = FindObjectOfType<PlayerEnemySyncHelper>();
        // A static event, so OnDestroy removes the handler to stop it from calling a destroyed
        // instance.
        BackButtonHandler.forReviveScreen += Close;
        // The slide-in animation moves the panels, so their starting positions are kept here and
        // written back whenever a panel is hidden.
        _RevivePanelOrigPos = _RevivePanel.GetComponent<RectTransform>().anchoredPosition;
        _RevivePanelNoVidOrigPos = _RevivePanelWithoutVideo.GetComponent<RectTransform>().anchoredPosition;
    }

    void OnDestroy() {
        BackButtonHandler.forReviveScreen -= Close;
    }

    /// <summary>
    /// Entry point of the revive flow, with a default price of 20 and a default timer of 5.
    /// </summary>
    public void SetReviveScreen(int amount = 20, float timer = 5) {
        GameAnalytics.NewDesignEvent("Revive:Started");
        SoundManager.PlayEffect(SoundEffects.REVIVE_COUNTDOWN);
        BackButtonHandler.IsReviveScreenActive = true;

        _Amount = amount;
        _Timer = timer;

        // The ad offer needs a connection, an available ad and a stored revive amount of 2 or
        // less. Amounts run 1, 2, 4, so after two revives only the no-ad panel appears.
        if (InternetConnectionHandler.HasInternetConnection() && 
            HeyZapHandler.IsHeyzapAvailable(HeyZapHandler.HEYZAP_GAMEPLAY_AD) &&
            GetReviveAmount() <= 2) {
            ShowReviveWithAd(amount, timer);
        } else {
            ShowReviveWithoutAd(amount, timer);
        }

        TouchPosition.GameEnded();
    }

    public void ShowReviveWithAd(int amount, float timer) {
        CBHAAnalyticsHandler.ReportScreen("ReviveWithAd");
        _OverlayPanel.SetActive(true);
        _RevivePanel.SetActive(true);
        SetSlideInAnimation(_RevivePanel);
        _CountDownSeconds = timer;
        _CountDown.text = timer.ToString();
        _ReviveAmount.text = amount.ToString();
        RemainingGangajal.text = GangajalManager.GetTotalGangajal().ToString();
        _ReviveAmountNumber = amount;
        // Started by name so that StopCoroutine("CountDown") elsewhere can stop it.
        StartCoroutine("CountDown");
    }

    public void ShowReviveWithoutAd(int amount, float timer) {
        CBHAAnalyticsHandler.ReportScreen("ReviveNoAd");
        _OverlayPanel.SetActive(true);
        _RevivePanel.SetActive(false);
        _RevivePanelWithoutVideo.SetActive(true);
        SetSlideInAnimation(_RevivePanelWithoutVideo);
        _CountDownSeconds = timer;
        _CountDownWV.text = timer.ToString();
        _ReviveAmountWV.text = amount.ToString();
        RemainingGangajalWV.text = GangajalManager.GetTotalGangajal().ToString();
        _ReviveAmountNumber = amount;
        StartCoroutine("CountDown");
    }

    /// <summary>
    /// Only a true status switches panels; false leaves the current one as it is.
    /// </summary>
    public void ShowNewRevive(bool status) {
        if (status == true) {
            ShowReviveWithoutAd(_Amount, _Timer);
        }
    }
    
    /// <summary>
    /// With a timer of 5 the value goes 4, 3, 2, 1, 0, and Close runs at 0. Close fires only when
    /// the value lands on exactly 0, so a start of 5.5 would end the loop at -0.5 without closing.
    /// Each label updates only while its panel is active.
    /// </summary>
    public IEnumerator CountDown() {
        while (_CountDownSeconds >= 0) {
            yield return new WaitForSeconds(_TimeInterval);
            _CountDownSeconds--;
            if (_CountDownSeconds == 0) {
                Close();
            }
            if (_RevivePanel.activeSelf) {
                _CountDown.text = _CountDownSeconds.ToString();
            }
            if (_NotEnoughPanel.activeSelf) {
                _CountDownNP.text = _CountDownSeconds.ToString();
            }
            if (_RevivePanelWithoutVideo.activeSelf) {
                _CountDownWV.text = _CountDownSeconds.ToString();
            }
        }
    }

    /// <summary>
    /// The failure path: hides every panel, restores the HUD and saves progress. It then shows the
    /// rank-up scene if a mission was achieved, and otherwise the game-over screen, told whether a
    /// high score was set.
    /// </summary>
    public void Close() {
        GameAnalytics.NewDesignEvent("Revive:Failure");
        BackButtonHandler.IsReviveScreenActive = false;
        SoundManager.StopEffect(SoundEffects.REVIVE_COUNTDOWN);
        _OverlayPanel.SetActive(false);
        if (_RevivePanel.activeSelf) {
            _RevivePanel.GetComponent<RectTransform>().anchoredPosition = _RevivePanelOrigPos;
            _RevivePanel.SetActive(false);
        }
        if (_NotEnoughPanel.activeSelf) {
            _NotEnoughPanel.SetActive(false);
        }
        if (_PopUp.activeSelf) {
            _PopUp.SetActive(false);
        }
        if (_RevivePanelWithoutVideo.activeSelf) {
            _RevivePanelWithoutVideo.GetComponent<RectTransform>().anchoredPosition = _RevivePanelNoVidOrigPos;
            _RevivePanelWithoutVideo.SetActive(false);
        }
        _UIElements.SetActive(false);
        SetUIElementsPostRevive();
        RankAndMissionsHandler.SaveProgress();
        bool status = ScoreManager.CheckForHighScore();
        if (RankAndMissionsHandler._missionAchieved) {
            _RankUpScene.SetRankUpScene();
        } else {
            _GOManager.SetGameOverScreen(status);
            _TransitionHandler.GameOverScreenFadeIn();
        }
        
        // When Close runs from inside CountDown, this stops the coroutine so no further ticks
        // follow.
        StopCoroutine("CountDown");
    }
    
    /// <summary>
    /// The success path. It hides the panels like Close does but leaves _PopUp alone, since the buy
    /// handler hides it before buying. It does not stop CountDown, so every caller stops it first.
    /// </summary>
    void ReallyRevive() {
        BackButtonHandler.IsReviveScreenActive = false;
        SetUIElementsPostRevive();
        GameAnalytics.NewDesignEvent("Revive:Successful");
        CBHAAnalyticsHandler.ReportScreen("GameUI");
        _OverlayPanel.SetActive(false);
        if (_RevivePanel.activeSelf) {
            _RevivePanel.GetComponent<RectTransform>().anchoredPosition = _RevivePanelOrigPos;
            _RevivePanel.SetActive(false);
        }
        if (_NotEnoughPanel.activeSelf) {
            _NotEnoughPanel.SetActive(false);
        }
        if (_RevivePanelWithoutVideo.activeSelf) {
            _RevivePanelWithoutVideo.GetComponent<RectTransform>().anchoredPosition = _RevivePanelNoVidOrigPos;
            _RevivePanelWithoutVideo.SetActive(false);
        }
        _GameManager.ReviveGame();
        _PlayerEnemySyncHelper.OnRevivePlayer();
        _PlayerController.RevivePlayer();
        _EnemyController.RevivePlayer();
        PlayerAnimationController.ResumePlayer();
        PlayerAnimationController.ResumeEnemy();
        // Doubles the stored amount, which limits the ad offer on later game overs.
        IncreaseReviveAmount();
        _TextPromptController.SetTextPrompt(_TextPrompts.GetRandomText(TextMessageType.PostReviveScreen));
        FindObjectOfType<PlayLoop>().TriggerRevive();

        // Reapplies the saved music and SFX settings after the countdown and other effects were
        // stopped.
        SoundManager.SetMusic(SoundManager.GetMusicState());
        SoundManager.SetSFX(SoundManager.GetSFXState());
        TouchPosition.GameStarted();
    }
    
    /// <summary>
    /// Example: price 20, 5 gangajal held, _CostOfEachGangajal 2.5. Then extra is 15,
    /// _NeededLaddoos is 37 after truncating 37.5, and the label shows 37.5.
    /// </summary>
    public void ShowNotEnoughPanel(int amount, float timer = 5) {
        CBHAAnalyticsHandler.ReportScreen("NotEnough");
        if (_RevivePanelWithoutVideo.activeSelf) {
            _RevivePanelWithoutVideo.GetComponent<RectTransform>().anchoredPosition = _RevivePanelNoVidOrigPos;
            _RevivePanelWithoutVideo.SetActive(false);
        }
        if(_RevivePanel.activeSelf) {
            _RevivePanel.GetComponent<RectTransform>().anchoredPosition = _RevivePanelOrigPos;
            _RevivePanel.SetActive(false);
        }

        _NotEnoughPanel.SetActive(true);
        _CountDownNP.text = timer.ToString();
        _CountDownSeconds = timer;
        _TotalLaddooNP.text = LaddooController.GetTotalLaddoos().ToString();
        _RemainingGangajalNP.text = GangajalManager.GetTotalGangajal().ToString();
        _RequiredGangajalNP.text = amount.ToString();
        _NeededGangajal = amount;
        int extra = amount - GangajalManager.GetTotalGangajal();
        _BuyGangajalNP.text = extra.ToString();
        _NeededLaddoos = (int) (extra * _CostOfEachGangajal);
        _LaddooAmountNP.text = (extra * _CostOfEachGangajal).ToString();
        // The countdown starts again from timer (default 5), not from where the previous panel
        // stopped.
        StartCoroutine("CountDown");
    }

    /// <summary>
    /// The parameter is the laddoo amount needed, and CoinBank maps it to a pack. The click handler
    /// captures that pack and runs only while the pop-up is active. It hides the pop-up, then on a
    /// successful purchase charges the laddoos and revives, and on failure closes.
    /// </summary>
    public void ShowBuyPopUp(int _Amount) {
        CBHAAnalyticsHandler.ReportScreen("BuyCoinsForRevive");
        _OverlayPanel.SetActive(true);
        _NotEnoughPanel.SetActive(false);
        _PopUp.SetActive(true);
        var pack= _CoinBank.GetPackDetails(_Amount);
        _BuyMorePopUp.text = "Rs. "+pack._cost.ToString();
        if (Boostbank._OnBuyButtonReplace != null) {
            Boostbank._OnBuyButtonReplace(_BuyButtonInPopUp, pack._cost);
        }
        _NumLaddoosPopUp.text = pack._Laddoo.ToString();
        GameAnalytics.NewDesignEvent("BuyMoreLaddoos:"+pack._Laddoo.ToString().TrimForGA());
        _BuyMoreClickedHandler = () => {
            CBHAAnalyticsHandler.ReportUIButtonPress("BuyCoinsForRevive", "ReallyBuy");
            Answers.LogStartCheckout((decimal)pack._cost, "INR", 1);
            if (_PopUp.activeSelf) {
                _PopUp.SetActive(false);
                _CoinBank.BuyClickedWithCallBack(pack, (bool Success) => {
                    if (Success) {
                        LaddooController.ConsumeFromTotalLaddoos(_NeededLaddoos, "gameplay", "revivebuy");
                        ReallyRevive();
                    } else {
                        Close();
                    }
                });
            }
        };

        // Each experiment hook is called only if something subscribed, because invoking an empty
        // delegate throws.
        if (PaymentMethodExperiment._SetSourceScreenForPaymentMethod != null) {
            PaymentMethodExperiment._SetSourceScreenForPaymentMethod("NotEnoughInRevive");
        }
        if (DropOffSurveyExperiment._SetSourceScreenForDropOffMethod != null) {
            DropOffSurveyExperiment._SetSourceScreenForDropOffMethod("NotEnoughInRevive");
        }
        if (BuyButtonReplacerExperiment._SetSourceScreenForBuyButtonReplacer != null)
            BuyButtonReplacerExperiment._SetSourceScreenForBuyButtonReplacer("NotEnoughInStore");
    }

    /// <summary>
    /// Three cases. On the not-enough panel, laddoos are charged or the buy pop-up opens. On the
    /// other panels, the full price is charged or the not-enough panel opens. The countdown is
    /// stopped first so it cannot close the screen during these steps.
    /// </summary>
    public void ReviveClicked() {
        CBHAAnalyticsHandler.ReportUIButtonPress("Revive", "Revive");
        SoundManager.StopEffects();
        StopCoroutine("CountDown");
        if (_NotEnoughPanel.activeSelf) {
            if (LaddooController.ConsumeFromTotalLaddoos(_NeededLaddoos, "gameplay", "revive")) {
                // The spent laddoos pay for the gangajal still missing (15 in the example), bringing
                // the total up to _NeededGangajal so the consume below can take all of it.
                var extragg = _NeededGangajal - GangajalManager.GetTotalGangajal();
                GangajalManager.AddGangajal(extragg);
                if (GangajalManager.ConsumeGangajal(_NeededGangajal)) {
                    ReallyRevive();
                }
            } else {
                // The countdown stays stopped while the pop-up is up; only the buy result leads
                // on.
                ShowBuyPopUp(_NeededLaddoos);
            }
        } else if (GangajalManager.ConsumeGangajal(_ReviveAmountNumber)) {
            ReallyRevive();
        } else {
            Debug.Log("Showing not enough panel with revive amount " + _ReviveAmountNumber.ToString());
            // ShowNotEnoughPanel restarts the countdown, which was stopped above.
            ShowNotEnoughPanel(_ReviveAmountNumber);
        }
    }

    /// <summary>
    /// Runs when the enemy reaches the player and hides every HUD child except GameOverText.
    /// </summary>
    public void SetUIElements() {
        foreach (Transform child in _UIElements.transform) {
            if (child.name != "GameOverText") {
                child.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows the HUD children again except PauseLayer and CountDown and turns pause back on. At the
    /// top rank the missions panel and word list stay hidden.
    /// </summary>
    public void SetUIElementsPostRevive() {
        foreach (Transform child in _UIElements.transform)   {
            if (child.name != "PauseLayer" && child.name != "CountDown") {
                child.gameObject.SetActive(true);
            }
        }

        PauseLayer.ReEnablePause();

        int rank = RankAndMissionsHandler.GetCurrentRank();
        int maxRank = RankAndMissionsHandler.GetTotalRanks();
        if (rank == maxRank) {
            _UIElements.transform.FindChild("MissionsPanel").gameObject.SetActive(false);
            _UIElements.transform.FindChild("WordsList").gameObject.SetActive(false);
        }
    }

    //HZAds
    public void ShowUnityAd() {
        // The countdown is stopped so it cannot close the screen while the ad plays; the outcome
        // arrives in RewardedVideoViewStatus.
        CBHAAnalyticsHandler.ReportScreen("HeyzappAd");
        SoundManager.StopEffects();
        StopCoroutine("CountDown");
        ForRevive = true;
        HeyZapHandler.ShowIncentivizedAd(HeyZapHandler.HEYZAP_GAMEPLAY_AD, RewardedVideoViewStatus, null);
    }

    /// <summary>
    /// A watched ad revives; anything else ends the run through Close.
    /// </summary>
    public void RewardedVideoViewStatus(bool status) {
        CBHAAnalyticsHandler.ReportScreen("PostHeyzappAd");
        if (status) {
            StopCoroutine("CountDown");
            ReallyRevive();
        } else {
            Close();
        }        
    }
    
    public void BuyMoreClicked() {
        _BuyMoreClickedHandler();
    }

    /// <summary>
    /// Updates all three gangajal labels, whichever panel is visible.
    /// </summary>
    void UpdateGangajal() {
        _RemainingGangajalNP.text = GangajalManager.GetTotalGangajal().ToString();
        RemainingGangajal.text = GangajalManager.GetTotalGangajal().ToString();
        RemainingGangajalWV.text = GangajalManager.GetTotalGangajal().ToString();
    }

    void UpdateLaddoo() {
        _TotalLaddooNP.text = LaddooController.GetTotalLaddoos().ToString();
    }

    /// <summary>
    /// Sets SlideIn on the first Animator under the panel; the panel's position is restored from
    /// the saved values when it closes.
    /// </summary>
    public void SetSlideInAnimation(GameObject popUp) {
        popUp.GetComponentInChildren<Animator>().SetBool("SlideIn", true);
    }

}
