/*
 * Manages the laddoo currency: a persisted spendable total, two sub-wallets tracking how much of
 * it was bought or earned from ads, and a static count of laddoos collected in the current run.
 * LaddooHit and LaddooThaliHit raise the run count during play. AddLaddoosToTotal banks it into
 * the total at game over, and the other add methods credit rewards, purchases, ads and Facebook
 * login. Each add and consume reports GameAnalytics source or sink events and fires
 * _LaddooIncreasedHandlers. Awake sets _Instance before Initialize, which reads that instance's
 * starting grant.
 */
using System;
using UnityEngine;

public class LaddooController : MonoBehaviour
{
    /// <summary>
    /// Fired after the add methods and after a successful consume, so it signals decreases as well
    /// as increases.
    /// </summary>
    public delegate void LaddooIncreased();

    private static int _LaddoosCollectedInCurrentGame;

    /// <summary>
    /// The part of this run's count already banked: a revived run dies again and banks again.
    /// </summary>
    private static int _LaddoosBankedInCurrentGame;

    public LaddooController.LaddooIncreased _LaddooIncreasedHandlers;

    public static LaddooController _Instance;

    /// <summary>
    /// _SimpleLaddoos is the spendable balance; the bought and watched wallets only record what
    /// part of it came from purchases and ads.
    /// </summary>
    private static LaddooWallet _SimpleLaddoos;

    private static LaddooWallet _WatchedLaddos;

    private static LaddooWallet _BoughtLaddoos;

    /// <summary>
    /// Static guard, so the wallets are built once even if several controllers wake.
    /// </summary>
    private static bool _Initiated;

    public int _InitialLaddoosToNewUser;

    public int _LaddooForThali;

    public GameObject _Player;

    public float _TimeLimitForLadooStreak;

    public int _LaddoosForStreak;

    private int _LaddoosCollectedInCurrentStreak;

    private float _CheckTime;

    private ScoreManager _ScoreManager;

    private static string TOTAL_LADDOO_COUNT_KEY = "TotalLaddooCount";

    private static string TOTAL_BOUGHT_LADDOO_COUNT_KEY = "TotalBoughtLaddooCount";

    private static string TOTAL_WATCHED_LADDOO_COUNT_KEY = "TotalWatchedLaddooCount";

    /// <summary>
    /// The new-user analytics fire only when no total key is stored yet; the starting grant is
    /// handed to the total wallet along with its key.
    /// </summary>
    public static void Initialize()
    {
        if (LaddooController._Initiated)
        {
            return;
        }
        LaddooController._Initiated = true;
        if (!ZPlayerPrefs.HasKey(LaddooController.TOTAL_LADDOO_COUNT_KEY))
        {
            LaddooController.GA_SRC("laddoo", (float)LaddooController._Instance._InitialLaddoosToNewUser, "gameplay", "init");
            LaddooController.GA_SRC("earned", (float)LaddooController._Instance._InitialLaddoosToNewUser, "gameplay", "init");
        }
        LaddooController._SimpleLaddoos = new LaddooWallet(LaddooController.TOTAL_LADDOO_COUNT_KEY, LaddooController._Instance._InitialLaddoosToNewUser);
        LaddooController._BoughtLaddoos = new LaddooWallet(LaddooController.TOTAL_BOUGHT_LADDOO_COUNT_KEY, 0);
        LaddooController._WatchedLaddos = new LaddooWallet(LaddooController.TOTAL_WATCHED_LADDOO_COUNT_KEY, 0);
    }

    /// <summary>
    /// Sends a Source resource event plus a design event whose name joins the trimmed res, item and
    /// id with colons after "Design4Res:Source:".
    /// </summary>
    public static void GA_SRC(string res, float val, string item, string id)
    {
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, res, val, item, id);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(string.Concat(new string[]
        {
            "Design4Res:Source:",
            Extensions.TrimForGA(res),
            ":",
            Extensions.TrimForGA(item),
            ":",
            Extensions.TrimForGA(id)
        }));
    }

    /// <summary>
    /// Mirror of GA_SRC for spending, using the Sink flow and the "Design4Res:Sink:" prefix.
    /// </summary>
    public static void GA_SNK(string res, float val, string item, string id)
    {
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, res, val, item, id);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(string.Concat(new string[]
        {
            "Design4Res:Sink:",
            Extensions.TrimForGA(res),
            ":",
            Extensions.TrimForGA(item),
            ":",
            Extensions.TrimForGA(id)
        }));
    }

    public static int GetTotalLaddoos()
    {
        return LaddooController._SimpleLaddoos.Total;
    }

    /// <summary>
    /// Adds the run's count to the bank, less what an earlier death of this run (before a revive)
    /// banked already. It does not clear the run count; that happens on repeat play.
    /// </summary>
    public static int AddLaddoosToTotal()
    {
        // Banking only the difference stops a revived run from counting twice: with 30 banked at
        // the first death and 45 collected at the second, only 15 is added.
        int unbanked = LaddooController._LaddoosCollectedInCurrentGame - LaddooController._LaddoosBankedInCurrentGame;
        LaddooController._LaddoosBankedInCurrentGame = LaddooController._LaddoosCollectedInCurrentGame;
        LaddooController.GA_SRC("laddoo", (float)unbanked, "gameplay", "collected");
        LaddooController.GA_SRC("earned", (float)unbanked, "gameplay", "collected");
        // This design event carries the whole run count, not just the newly banked part.
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Laddoos:PerSess:Rank" + RankAndMissionsHandler.GetCurrentRank(), (float)LaddooController._LaddoosCollectedInCurrentGame);
        LaddooController._SimpleLaddoos.Total += unbanked;
        if (LaddooController._Instance._LaddooIncreasedHandlers != null)
        {
            LaddooController._Instance._LaddooIncreasedHandlers();
        }
        return LaddooController._SimpleLaddoos.Total;
    }

    public static int GetLaddoosCollected()
    {
        return LaddooController._LaddoosCollectedInCurrentGame;
    }

    /// <summary>
    /// When the amount exceeds the total, it returns false and changes nothing. Otherwise the spend
    /// is attributed to bought laddoos first, then watched, then earned; for 50 with 20 bought and
    /// 10 watched, that is 20, 10 and 20. Earned has no wallet of its own and is only reported.
    /// </summary>
    public static bool ConsumeFromTotalLaddoos(int amount, string itemType, string itemID)
    {
        int total = LaddooController._SimpleLaddoos.Total;
        if (amount <= total)
        {
            LaddooController._SimpleLaddoos.Total -= amount;
            LaddooController.GA_SNK("laddoo", (float)amount, itemType, itemID);
            if (LaddooController._Instance._LaddooIncreasedHandlers != null)
            {
                LaddooController._Instance._LaddooIncreasedHandlers();
            }
            int fromBought = Mathf.Min(amount, LaddooController._BoughtLaddoos.Total);
            int fromWatched = Mathf.Min(amount - fromBought, LaddooController._WatchedLaddos.Total);
            int fromEarned = amount - fromWatched - fromBought;
            if (fromBought > 0)
            {
                LaddooController.GA_SNK("bought", (float)fromBought, itemType, itemID);
                LaddooController._BoughtLaddoos.Total -= fromBought;
            }
            if (fromWatched > 0)
            {
                LaddooController.GA_SNK("watched", (float)fromWatched, itemType, itemID);
                LaddooController._WatchedLaddos.Total -= fromWatched;
            }
            if (fromEarned > 0)
            {
                LaddooController.GA_SNK("earned", (float)fromEarned, itemType, itemID);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Zeroes the total and the run counts but leaves the bought and watched wallets untouched, and
    /// fires no handlers or analytics.
    /// </summary>
    public static void ResetLadoos()
    {
        LaddooController._SimpleLaddoos.Total = 0;
        LaddooController._LaddoosCollectedInCurrentGame = 0;
        LaddooController._LaddoosBankedInCurrentGame = 0;
    }

    /// <summary>
    /// Credits a one-off reward as earned, with the trimmed reason used as the analytics id.
    /// </summary>
    public static void AddLaddoosToTotal(int amount, string reason)
    {
        LaddooController.GA_SRC("laddoo", (float)amount, "gameplay", Extensions.TrimForGA(reason));
        LaddooController.GA_SRC("earned", (float)amount, "gameplay", Extensions.TrimForGA(reason));
        LaddooController._SimpleLaddoos.Total += amount;
        if (LaddooController._Instance._LaddooIncreasedHandlers != null)
        {
            LaddooController._Instance._LaddooIncreasedHandlers();
        }
    }

    /// <summary>
    /// Purchases raise both the total and the bought wallet, so ConsumeFromTotalLaddoos spends them
    /// first.
    /// </summary>
    public static void AddLaddoosToTotalOnIAP(int amount)
    {
        LaddooController.GA_SRC("laddoo", (float)amount, "purchase", "IAP");
        LaddooController.GA_SRC("bought", (float)amount, "purchase", "IAP");
        LaddooController._SimpleLaddoos.Total += amount;
        LaddooController._BoughtLaddoos.Total += amount;
        if (LaddooController._Instance._LaddooIncreasedHandlers != null)
        {
            LaddooController._Instance._LaddooIncreasedHandlers();
        }
    }

    /// <summary>
    /// Ad rewards raise both the total and the watched wallet, which is spent after the bought one.
    /// </summary>
    public static void AddLaddoosToTotalOnAd(int amount)
    {
        LaddooController.GA_SRC("laddoo", (float)amount, "purchase", "Ad");
        LaddooController.GA_SRC("watched", (float)amount, "purchase", "Ad");
        LaddooController._SimpleLaddoos.Total += amount;
        LaddooController._WatchedLaddos.Total += amount;
        if (LaddooController._Instance._LaddooIncreasedHandlers != null)
        {
            LaddooController._Instance._LaddooIncreasedHandlers();
        }
    }

    public static void AddLaddoosOnFBLogin(int amount)
    {
        LaddooController.GA_SRC("laddoo", (float)amount, "gameplay", "fbincentive");
        LaddooController.GA_SRC("earned", (float)amount, "gameplay", "fbincentive");
        LaddooController._SimpleLaddoos.Total += amount;
        if (LaddooController._Instance._LaddooIncreasedHandlers != null)
        {
            LaddooController._Instance._LaddooIncreasedHandlers();
        }
    }

    /// <summary>
    /// _Instance is set before Initialize because Initialize reads
    /// _Instance._InitialLaddoosToNewUser. Each repeat play clears the run and banked counts and
    /// restarts the streak window.
    /// </summary>
    private void Awake()
    {
        LaddooController._Instance = this;
        PlayLoop.OnRepeatPlay(delegate
        {
            LaddooController._LaddoosCollectedInCurrentGame = 0;
            LaddooController._LaddoosBankedInCurrentGame = 0;
            this._LaddoosCollectedInCurrentStreak = 0;
            this._CheckTime = Time.time;
        });
        LaddooController.Initialize();
    }

    private void Start()
    {
        this._ScoreManager = UnityEngine.Object.FindObjectOfType<ScoreManager>();
    }

    /// <summary>
    /// Adds one to the run count and returns true when _LaddoosForStreak hits land within
    /// _TimeLimitForLadooStreak of the window start. A hit after the window has lapsed starts a new
    /// window at that hit with a count of 1. With a 2 s limit and 5 needed, the fifth hit within 2
    /// s returns true and resets the window at that hit.
    /// </summary>
    public bool LaddooHit(float time)
    {
        LaddooController._LaddoosCollectedInCurrentGame++;
        if (time - this._CheckTime > this._TimeLimitForLadooStreak)
        {
            this._CheckTime = time;
            this._LaddoosCollectedInCurrentStreak = 0;
        }
        this._LaddoosCollectedInCurrentStreak++;
        if (this._LaddoosCollectedInCurrentStreak >= this._LaddoosForStreak)
        {
            if (time - this._CheckTime <= this._TimeLimitForLadooStreak)
            {
                this._LaddoosCollectedInCurrentStreak = 0;
                this._CheckTime = time;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A thali adds its laddoos to the run count only; they reach the total when the run is banked.
    /// </summary>
    public void LaddooThaliHit()
    {
        LaddooController._LaddoosCollectedInCurrentGame += this._LaddooForThali;
        this._ScoreManager.AddBoostScore(BoostType.Laddoo_Thali);
        this._ScoreManager.SetBoostText(BoostType.Laddoo_Thali);
        SoundManager.PlayEffect(SoundEffects.BOOST_COIN);
        CBHAAnalyticsHandler.CurrentGS.ReportThaliCollected();
    }

    /// <summary>
    /// Re-runs Start, which looks up the ScoreManager again.
    /// </summary>
    public void RestartGame()
    {
        this.Start();
    }
}
