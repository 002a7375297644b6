/*
 * Runs callbacks at times measured from StartTimer, kept in a list sorted by time.
 * InitializeTimeBasedCallbacks sets the total and replaces the list, and single or recurrent
 * callbacks are then inserted in time order. The countdown coroutine advances only while not
 * paused, fires entries in order as time passes them, and ends once time reaches the total.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimerCallbacks : MonoBehaviour
{
    private List<TimeBasedCallBackInfo> _TimeBasedCallBacks = new List<TimeBasedCallBackInfo>();
    private int _TotalTime;
    private bool _paused = false;
    private Coroutine _TimerCoroutine;

    public void InitializeTimeBasedCallbacks(int totalTime, TimeBasedCallBackInfo[] callbacks)
    {
        _TotalTime = totalTime;
        // Every earlier entry, recurrent ones included, is dropped here, so recurrent callbacks
        // have to be added after this call.
        _TimeBasedCallBacks.Clear();
        if (callbacks == null)
        {
            return;
        }


        _TimeBasedCallBacks = new List<TimeBasedCallBackInfo>(callbacks);
        // List.Sort is not stable, so entries from the array with equal times may run in either
        // order.
        SortCallbackList();
    }

    public void AddTimedCallback(float atTime, System.Action callback)
    {
        TimeBasedCallBackInfo __temp = new TimeBasedCallBackInfo();
        __temp._Callback = callback;
        __temp._Time = atTime;

        AddTimedCallbackInfo(__temp);
    }

    private void AddTimedCallbackInfo(TimeBasedCallBackInfo info)
    {
        // Inserts before the first strictly later entry, so equal times keep the order they were
        // added: adding 3 to [1, 3, 4] gives [1, 3, new 3, 4].
        int __index = _TimeBasedCallBacks.FindIndex(x => x._Time > info._Time ? true : false);
        if (__index < 0)
        {
            _TimeBasedCallBacks.Add(info);
        }
        else
        {
            _TimeBasedCallBacks.Insert(__index, info);
        }
        
    }

    public void AddRecurrentCallback(float interval, System.Action callback, float startTime = 0f)
    {
        // Needs InitializeTimeBasedCallbacks first; with no total set, nothing is added.
        if (_TotalTime <= 0)
        {
            return;
        }

        // For interval 1 and total 63, this adds callbacks at 1, 2, ... 63 (startTime moves them
        // all later). The callback at exactly the total time may never fire, because the loop
        // stops once time reaches _TotalTime. An interval of zero or less would never end.
        for (float i = startTime + interval; i <= _TotalTime; i += interval)
        {
            AddTimedCallback(i, callback);
        }
    }

    public void StartTimer()
    {
        // The handle is kept so StopTimer can end this run.
        _TimerCoroutine = StartCoroutine(TimerCountDown());
    }

    public void StopTimer()
    {
        if (_TimerCoroutine != null)
        {
            StopCoroutine(_TimerCoroutine);
            _TimerCoroutine = null;
        }
    }

    public void PauseTimer(bool state)
    {
        _paused = state;
    }

    private IEnumerator TimerCountDown()
    {
        float time = 0.0f;
        int nextCallback = 0;

        // Starting clears any pause set earlier.
        PauseTimer(false);
        while (time < _TotalTime)
        {
            while (_paused)
            {
                yield return null;
            }

            time += Time.deltaTime;
            // An entry fires on the first frame whose elapsed time is strictly past it, and
            // several can fire in one frame, in list order. nextCallback is local, so every
            // StartTimer begins again from the first entry.
            while(nextCallback < _TimeBasedCallBacks.Count && _TimeBasedCallBacks[nextCallback]._Time < time)
            {
                _TimeBasedCallBacks[nextCallback]._Callback();
                nextCallback++;
            }
            yield return null;
        }

        yield return null;
    }

    private void SortCallbackList()
    {
        _TimeBasedCallBacks.Sort(
            (x, y) =>
            {
                if (x._Time < y._Time) { return -1; }
                if (x._Time > y._Time) { return 1; }
                else { return 0; }
            }
        );
    }

}
