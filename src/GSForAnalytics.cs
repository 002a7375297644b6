/*
 * Gathers the counts and durations of one gameplay session and sends them as design events when
 * the session ends. MyInitialize resets the counters and stamps the start tick, the Report methods
 * add to them during play, and MyFinalize turns tick spans into seconds and reports the totals.
 * Mount and platform times are measured between paired on and off calls. All sending goes through
 * an inner wrapper that discards events when the object was built with isNull true.
 */
using System;


// This class will record the time spent, coin streaks count etc and then 
// log them for every game session. Any recording will be done through the
// present gsForAnalytics object

public class GSForAnalytics {

    MyGameAnalytics myGA;

    long _StartTick;
    long _WrongLandings;
    long _WrongLandingsMount;
    long _CoinStreaks;
    long _RockBroken;
    long _Jumps;
    long _JumpsMount;
    long _TicksOnMount;
    long _MountTaken;
    /// <summary>
    /// Tick at the last ReportDidMount, and ReportDidDisMount adds the time elapsed since it.
    /// </summary>
    long _LastStartTickForMount;

    long _NumTimesOnPlatform;
    long _TicksOnPlatform;
    /// <summary>
    /// -1 marks that the player is not on a platform.
    /// </summary>
    long _LastStartTickForPlatform;

    int _GSNumber;
    long _ThaliCollected;
    int _DoubleJumpCount;
    int _EnemyShown;

    bool _DidReportFirstWrongLanding;

    public GSForAnalytics(bool isNull) {
        myGA = new MyGameAnalytics(isNull);
    }

    public void MyInitialize(int GSNum) {

        _GSNumber = GSNum;

        _StartTick = DateTime.Now.Ticks;
        _WrongLandings = 0;
        _WrongLandingsMount = 0;
        _CoinStreaks = 0;
        _RockBroken = 0;
        _Jumps = 0;
        _JumpsMount = 0;
        _ThaliCollected = 0;
        _TicksOnMount = 0;
        _MountTaken = 0;
        _DidReportFirstWrongLanding = false;
        _NumTimesOnPlatform = 0;
        _TicksOnPlatform = 0;
        _LastStartTickForPlatform = -1;

        _DoubleJumpCount = 0;
        _EnemyShown = 0;

    }

    public void MyFinalize() {
        
        
        long ticks = DateTime.Now.Ticks - _StartTick;
        // DateTime ticks are 100 ns, so dividing by ten million gives seconds, for example
        // 25,000,000 ticks give 2.5 s.
        float timeInSec = ticks/10000000f;

        float timeOnMount = _TicksOnMount / 10000000f;
        float timeOnPlatform = _TicksOnPlatform / 10000000f;

        // Sends the same set of totals under a given prefix separator, so the lambda can be reused
        // for the copies kept per session.
        Action<string> reportEvents = (string sep) => {

            myGA.NewDesignEvent("Gameplay" + sep + "SessionLength", timeInSec);
            myGA.NewDesignEvent("Gameplay" + sep + "SessLenMounted", timeOnMount);
            myGA.NewDesignEvent("Gameplay" + sep + "SessLenPlatform", timeOnPlatform);

            myGA.NewDesignEvent("Gameplay" + sep + "WrongLandings", _WrongLandings);
            myGA.NewDesignEvent("Gameplay" + sep + "WrongLandingsMount", _WrongLandingsMount);
            myGA.NewDesignEvent("Gameplay" + sep + "CoinStreaks", _CoinStreaks);
            myGA.NewDesignEvent("Gameplay" + sep + "InvuRockBoom", _RockBroken);
            myGA.NewDesignEvent("Gameplay" + sep + "NumJumps", _Jumps);
            myGA.NewDesignEvent("Gameplay" + sep + "NumJumpsMount", _JumpsMount);
            myGA.NewDesignEvent("Gameplay" + sep + "ThaliCollected", _ThaliCollected);
            myGA.NewDesignEvent("Gameplay" + sep + "MountTaken", _MountTaken);
            myGA.NewDesignEvent("Gameplay" + sep + "NumTimesOnPlatform", _NumTimesOnPlatform);
            myGA.NewDesignEvent("Gameplay" + sep + "DoubleJumpCount", _DoubleJumpCount);
            myGA.NewDesignEvent("Gameplay" + sep + "EnemyShownCount", _EnemyShown);

        };

        // Report all events with default separator
        reportEvents(":");

        // Sampling the events
        if (_GSNumber == 2 || _GSNumber == 4 || _GSNumber == 10 || _GSNumber == 20) {

            // Only sessions 2, 4, 10 and 20 get a second copy, for example
            // "Gameplay:session4:SessionLength".
            reportEvents(":session" + _GSNumber + ":");

        }

        // Sessions numbered up to 5 fall in the Under5Sess bucket.
        string GSCountString = _GSNumber <= 5 ? "Under5Sess" : "Over5Sess";

        // Each session adds one count to a single double-jump bucket, for example 6 double jumps
        // in session 7 count under "Gameplay:Over5Sess:HistDJ:bUnder8".
        if (_DoubleJumpCount <= 3) {

            myGA.NewDesignEvent("Gameplay:" + GSCountString + ":HistDJ:aUnder3", 1f);

        } else {

            if (_DoubleJumpCount <= 8) {

                myGA.NewDesignEvent("Gameplay:" + GSCountString + ":HistDJ:bUnder8", 1f);

            } else {

                if (_DoubleJumpCount <= 15) {

                    myGA.NewDesignEvent("Gameplay:" + GSCountString + ":HistDJ:cUnder15", 1f);

                } else {

                    myGA.NewDesignEvent("Gameplay:" + GSCountString + ":HistDJ:dOver15", 1f);

                }

            }

        }

    }

    public void ReportDoubleJump() {

        _DoubleJumpCount++;

    }

    public void ReportEnemyShown() {

        _EnemyShown++;

    }

    public void ReportWrongLanding() {

        // Time to the first wrong landing is sent at once and only once per initialized session.
        if (!_DidReportFirstWrongLanding) {
            long ticks = DateTime.Now.Ticks - _StartTick;
            float time = ticks / 10000000f;

            myGA.NewDesignEvent("Gameplay:TimeToFirstWL", time);
            _DidReportFirstWrongLanding = true;

        }

        ++_WrongLandings;

        // Whether the player is mounted is checked when the landing is reported.
        if (PlayerUtil.ThePlayerMountController().IsOnMount)
            ++_WrongLandingsMount;

    }

    public void ReportCoinStreak() {

        ++_CoinStreaks;
        
    }

    public void ReportRockBroken() {

        ++_RockBroken;

    }

    public void ReportJump() {

        ++_Jumps;

        if (PlayerUtil.ThePlayerMountController().IsOnMount)
            ++_JumpsMount;
        
    }

    public void ReportThaliCollected() {

        ++_ThaliCollected;

    }

    public void ReportDidMount() {

        _LastStartTickForMount = DateTime.Now.Ticks;

    }

    public void ReportDidDisMount() {

        // Mount time is summed over rides, and each dismount counts as one ride taken.
        _TicksOnMount += DateTime.Now.Ticks - _LastStartTickForMount;
        ++_MountTaken;
        
    }

    public void ReportPlayerOnPlatform() {

        _LastStartTickForPlatform = DateTime.Now.Ticks;
        ++_NumTimesOnPlatform;

    }

    public void ReportPlayerOffPlatform() {

        // An off call without a matching on call is ignored, and resetting to -1 keeps a repeated
        // off call from being counted twice.
        if (_LastStartTickForPlatform != -1) {
            _TicksOnPlatform += DateTime.Now.Ticks - _LastStartTickForPlatform;
            _LastStartTickForPlatform = -1;
        }

    }

    class MyGameAnalytics {

        bool nullify;

        public MyGameAnalytics(bool isNull) {
            nullify = isNull;
        }

        public void NewDesignEvent(string eventKey, float eventValue) {

            // When the wrapper is nullified, every event passes through it without reaching the
            // SDK.
            if (!nullify) {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventKey, eventValue);
            }

        }

    }

}
