/*
 * Sends GameAnalytics design events for UI, app lifecycle and gameplay through static methods,
 * with one component instance handling Unity lifecycle callbacks. Awake claims the single instance
 * slot and reads a first-launch flag. Start bumps a persisted launch counter. The first Update
 * reports the launch and the time it took. GSOpenTime turns on pause and focus reporting and
 * refreshes the counters. Per-session totals live in CurrentGS, which holds a non-reporting
 * placeholder between StartNewGS and EndCurrentGS, and registration hooks add to static spawn
 * counts that EndCurrentGS reports and clears.
 */
using System;
using UnityEngine;
using GameAnalyticsSDK;

/*
 * 
 *                                              Event Hierarchy:
 *   
 *                                                           <UIInteraction>
 *                                                                  |
 *                                               -------------------------------------
 *                                               |                                    |
 *                                              <ButtonPress>                     <ShowScreen>
 *                                               |                                    |
 *                                           <Screen>                             <Screen>
 *                                               |
 *                                           <Button>
 * 
 * 
 * 
 *                                              <Lifecycle>
 *                                                  |
 *                                            ------------------------------
 *                                            |            |      |        |
 *                                         <AppLaunch>   <Focused>  <Defocused>  <Paused>
 *                                           |
 *                                    ----------------
 *                                    |              |
 *                           <FirstTime>             -
 * 
 */

public class CBHAAnalyticsHandler : MonoBehaviour
{

    /// <summary>
    /// True if the persisted flag existed at Awake, so LogAppOpen tells first launches apart from
    /// later ones.
    /// </summary>
    private bool _WasLaunchedBefore;
    private string _LaunchSessionNumberKey = "LaunchSessionNumber";
    private int _LaunchSessionNumber;

    private static CBHAAnalyticsHandler _I;
    /// <summary>
    /// Baseline session count, so the pause handler can report how many gameplays happened since
    /// the last baseline.
    /// </summary>
    private static int _GameplaySessionNumber = 0;

    /// <summary>
    /// Set when the type is initialized and used as the zero point for the launch-time events.
    /// </summary>
    public static DateTime _StartTime = DateTime.Now;



    /// <summary>
    /// Built with isNull true, so anything recorded into it is never sent, and callers can use
    /// CurrentGS without a null check.
    /// </summary>
    static GSForAnalytics nullGS = new GSForAnalytics(true);
    public static GSForAnalytics CurrentGS = nullGS;

    /// <summary>
    /// Stays false until GSOpenTime runs, and no pause or focus events are sent before then.
    /// </summary>
    static bool GSReported;
    bool _AppLaunchReported;

    static int numberOfLaddoosInCurrentSession;
    static int numberOfRocksInCurrentSession;

    /// <summary>
    /// Replaces CurrentGS outright, so a session still open is dropped without its totals being
    /// reported.
    /// </summary>
    public static void StartNewGS() {

        
        CurrentGS = new GSForAnalytics(false);
        _GameplaySessionNumber = GameManager.GetSesstionNumber();
        CurrentGS.MyInitialize(_GameplaySessionNumber);



    }

    public static void EndCurrentGS() {

        // Ending when no session is open does nothing, and the spawn counts keep accumulating.
        if (CurrentGS == nullGS) { return; }
        
        CurrentGS.MyFinalize();

        CurrentGS = nullGS;

        GameAnalytics.NewDesignEvent("Gameplay:CoinsSpawned", numberOfLaddoosInCurrentSession);

        // The rocks event is split by rank, for example rank 3 gives
        // "Gameplay:RocksSpawned:rank3".
        string s = "rank" + RankAndMissionsHandler.GetCurrentRank();
        GameAnalytics.NewDesignEvent("Gameplay:RocksSpawned:" + s, numberOfRocksInCurrentSession);
        numberOfLaddoosInCurrentSession = 0;
        numberOfRocksInCurrentSession = 0;

    }

    public static void ReportUIButtonPress(string screenName, string buttonName) {

        // Screen "Shop" and button "Buy" give "UIInteraction:ButtonPress:Shop:Buy".
        GameAnalytics.NewDesignEvent("UIInteraction:ButtonPress:" + screenName + ":" + buttonName);

    }

    public static void ReportScreen(string screenName) {

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("UIInteraction:ShowScreen:" + screenName);

    }

    void Awake() {

        // A later instance disables itself, and _I keeps pointing to the first one.
        if (_I != null) {
            Debug.LogWarning("Another instance of CBHAAnalyticsHandler is running. Disabling myself");
            enabled = false;
            return;
        }

        _I = this;

        _WasLaunchedBefore = PlayerPrefs.HasKey("z_player_pref_game_analytics_was_launched_before");

        numberOfLaddoosInCurrentSession = 0;
        numberOfRocksInCurrentSession = 0;
        GameAnalyticsSDK.GameAnalytics.SetCustomDimension01("googleplay");        
    }

    void Start() {

        // The counter is read with a default of 0, incremented and written back, then flushed to
        // disk.
        _LaunchSessionNumber = ZPlayerPrefs.GetInt(_LaunchSessionNumberKey, 0, true);
        ++_LaunchSessionNumber;
        ZPlayerPrefs.SetInt(_LaunchSessionNumberKey, _LaunchSessionNumber);
        PlayerPrefs.Save();

        _GameplaySessionNumber = GameManager.GetSesstionNumber();

    }



    void LogAppOpen() {

        GoogleAnalyticsV4.getInstance().LogScreen("app_launch");

        // The flag is written only after the first-time event, so every later launch reports plain
        // AppLaunch.
        if (_WasLaunchedBefore) {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Lifecycle:AppLaunch", _LaunchSessionNumber);
        } else {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Lifecycle:AppLaunch:FirstTime", _LaunchSessionNumber);
            PlayerPrefs.SetInt("z_player_pref_game_analytics_was_launched_before", 1);
        }

    }

    void OnApplicationPause() {

        if (GSReported) {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Lifecycle:Paused", _LaunchSessionNumber);
            // The value is the number of sessions since the baseline, for example a baseline of 5
            // and a current count of 8 give 3, and the baseline is then moved to 8.
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Lifecycle:GameplaysPerLaunch", GameManager.GetSesstionNumber() - _GameplaySessionNumber);

            _GameplaySessionNumber = GameManager.GetSesstionNumber();
        }

    }

    void OnApplicationFocus(bool focusStatus) {

        if (GSReported) {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Lifecycle:" + (focusStatus ? "Focused" : "Defocused"), _LaunchSessionNumber);
        }

    }

    void LogAppOpenTime() {

        TimeSpan t = DateTime.Now - _StartTime;
        float sec = (float)t.TotalSeconds;

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Lifecycle:AppLaunchTime", sec);


    }

    void PostGSOpen() {

        _LaunchSessionNumber = ZPlayerPrefs.GetInt(_LaunchSessionNumberKey, 0, true);
        ++_LaunchSessionNumber;
        ZPlayerPrefs.SetInt(_LaunchSessionNumberKey, _LaunchSessionNumber);
        PlayerPrefs.Save();

        _GameplaySessionNumber = GameManager.GetSesstionNumber();

    }

    /// <summary>
    /// Reports seconds since _StartTime, opens the lifecycle gate, and if an instance exists makes
    /// it reload and increment the launch counter.
    /// </summary>
    public static void GSOpenTime() {
        TimeSpan t = DateTime.Now - _StartTime;
        float sec = (float)t.TotalSeconds;

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Lifecycle:GSLaunchTime", sec);

        GSReported = true;


        if (_I != null) {
            _I.PostGSOpen();
        }

    }

    void Update() {

        // The flag limits the launch events to the first frame that Update runs.
        if (!_AppLaunchReported) {

            LogAppOpen();
            LogAppOpenTime();

            _AppLaunchReported = true;
        }

    }

    public static void ReportOnce(string key, string eventKey, int val) {
        // The key works as a persisted flag: the event is sent only while it reads 0, and the key
        // is then set to 1.
        if (ZPlayerPrefs.GetInt(key, 0, true) == 0) {
            GameAnalytics.NewDesignEvent(eventKey, val);
            ZPlayerPrefs.SetInt(key, 1);
            PlayerPrefs.Save();
        }

    }

    public static void ReportOnceAtThreshold(string key, int threshold, string eventKey, int val) {
        int c = ZPlayerPrefs.GetInt(key, 0, true);
        // With threshold 2, the first two calls only count 0 to 1 to 2, the third call reports and
        // stores 3, and every later call does nothing.
        if (c == threshold) {
            GameAnalytics.NewDesignEvent(eventKey, val);
            ZPlayerPrefs.SetInt(key, threshold + 1);
            PlayerPrefs.Save();
        } else if (c < threshold) {
            ZPlayerPrefs.SetInt(key, c + 1);
            PlayerPrefs.Save();
        }
    }

    public static void MovablesAnalysisHookOnRegistration(IMovabaleObject obj) {
        // Objects that are not SpawnableObject are ignored, and every coin and rock component
        // under the spawned object is counted.
        SpawnableObject s = obj as SpawnableObject;
        if (s != null) {
            int tot = s.GetComponentsInChildren<LaddooCollection>().Length;
            numberOfLaddoosInCurrentSession += tot;

            int tot2 = s.GetComponentsInChildren<HitsRocksAndDies>().Length;
            numberOfRocksInCurrentSession += tot2;
        }
    }

    public static void ReportFirstDoubleJump(double timeDifference) {

        var key = "PlayerController_FirstDj";
        // This uses a plain PlayerPrefs key, so it fires once per install, for example session 3
        // and a gap of 1.234 give "DoubleJump:GameplaySession:3:Time:1.23".
        if (!PlayerPrefs.HasKey(key)) {
            PlayerPrefs.SetInt(key, 1);
            PlayerPrefs.Save();
            int c = GameManager.GetSesstionNumber();
            GameAnalytics.NewDesignEvent("DoubleJump:GameplaySession:" +
                c + ":Time:" + Math.Round(timeDifference, 2));

        }
    }

    public static void ReportAverageTimeForDoubleJump(float average) {

        GameAnalytics.NewDesignEvent("DoubleJump:AverageTime", average);

    }

    /// <summary>
    /// About one call in twenty sends its event, since Random.value is compared with 0.05.
    /// </summary>
    static float samplingRate = .05f;
    public static void ReportSampled(string key, float value = 1) {
        if (UnityEngine.Random.value < samplingRate) {

            GameAnalytics.NewDesignEvent(key, value);

        }
    }
}
