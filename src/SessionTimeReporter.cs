/*
 * Measures the length of a play session and reports it to GameAnalytics as a design event named
 * after a duration bucket. The start is stamped when play starts, and each span the app spends out
 * of focus is added to the start so that it is not counted. GameEnded takes the end time,
 * subtracts the shifted start and sends the matching bucket.
 */
using GameAnalyticsSDK;
using UnityEngine;

public class SessionTimeReporter : MonoBehaviour
{
    /// <summary>
    /// All timestamps are Time.timeSinceLevelLoad values in seconds.
    /// </summary>
    float _SessionStart;
    float _SessionEnd;

    float _PauseTimer;
    float _AppFocusTimer;

    float _Diff;

    private void Awake()
    {
        // Timers are reset at each play start, so values from an earlier session do not carry
        // over.
        PlayLoop.OnPlayStarted(() =>
            {
                ResetAllTimers();
                _SessionStart = Time.timeSinceLevelLoad;
            });
    }

    void Start ()
    {
		
	}
	
    /// <summary>
    /// Focus lost records a timestamp and focus gained adds the time since that timestamp to the
    /// start, so the session is shifted by the span spent out of focus.
    /// </summary>
    void OnApplicationFocus(bool status)
    {
        if(status)
        {
            RestartTimerForAppFocus();
        }
        else
        {
            StopTimerForAppFocus();
        }
    }

    private void ResetAllTimers()
    {
        _SessionStart = 0;
        _SessionEnd = 0;
        _PauseTimer = 0;
        _AppFocusTimer = 0;
        _Diff = 0;
    }

    private void StopTimerForPause()
    {
        _PauseTimer = Time.timeSinceLevelLoad;
    }

    private void RestartTimerForPause()
    {
        // The stored stamp is replaced by the elapsed span, which is added to the start, e.g. a
        // pause at 40 and a resume at 55 move the start 15 seconds later.
        _PauseTimer = Time.timeSinceLevelLoad - _PauseTimer;
        _SessionStart += _PauseTimer;
    }

    private void StopTimerForAppFocus()
    {
        _AppFocusTimer = Time.timeSinceLevelLoad;
    }

    private void RestartTimerForAppFocus()
    {
        // Focus lost at 100 and regained at 130 moves the start by 30; the next focus loss
        // overwrites the timer with a fresh stamp.
        _AppFocusTimer = Time.timeSinceLevelLoad - _AppFocusTimer;
        _SessionStart += _AppFocusTimer;
    }

    private void GameEnded()
    {
        _SessionEnd = Time.timeSinceLevelLoad;
        // Example: a start of 10 moved by 30 to 40 and an end of 125 give 85 seconds, sent as the
        // 60To90 bucket.
        _Diff = _SessionEnd - _SessionStart;
        SendAnalyticsEvents();
    }

    private void SendAnalyticsEvents()
    {
        
        // Buckets include their upper bound: exactly 30 is LessThan30 and 30.5 is 30To60, while
        // zero or negative spans also land in LessThan30 and anything above 510 in MoreThan510.
        // Most buckets span 30 seconds, but 210To270 spans 60.
        if (_Diff <= 30)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:LessThan30");
        }
        else if (_Diff > 30 && _Diff <= 60)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:30To60");
        }
        else if (_Diff > 60 && _Diff <= 90)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:60To90");
        }
        else if (_Diff > 90 && _Diff <= 120)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:90To120");
        }
        else if (_Diff > 120 && _Diff <= 150)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:120To150");
        }
        else if (_Diff > 150 && _Diff <= 180)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:150To180");
        }
        else if (_Diff > 180 && _Diff <= 210)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:180To210");
        }
        else if (_Diff > 210 && _Diff <= 270)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:210To270");
        }
        else if (_Diff > 270 && _Diff <= 300)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:270To300");
        }
        else if (_Diff > 300 && _Diff <= 330)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:300To330");
        }
        else if (_Diff > 330 && _Diff <= 360)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:330To360");
        }
        else if (_Diff > 360 && _Diff <= 390)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:360To390");
        }
        else if (_Diff > 390 && _Diff <= 420)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:390To420");
        }
        else if (_Diff > 420 && _Diff <= 450)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:420To450");
        }
        else if (_Diff > 450 && _Diff <= 480)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:450To480");
        }
        else if (_Diff > 480 && _Diff <= 510)
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:480To510");
        }
        else
        {
            GameAnalytics.NewDesignEvent("GamePlaySession:SessionTime:MoreThan510");
        }
    }
    
}
