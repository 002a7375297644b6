/*
 * Maps time to a value between two limits through a curve whose output is used as a 0–1 fraction.
 * A stored offset shifts that fraction, and values outside 0–1 are folded back according to the
 * curve's pre-wrap mode.
 */
using System;
using UnityEngine;

[Serializable]
public struct Variation
{
    public float _MinLimit;
    public float _MaxLimit;
    public float _TimeScale;
    public AnimationCurve _Variation;

    public Action OnLoop;

    private float _ValueOffset;
    private int _LoopCount;

    public float Evaluate(double t)
    {
        float evalT = (float)t*_TimeScale;
        // The counter rises by at most one per call, so a large jump in time fires OnLoop only
        // once.
        if(evalT - _LoopCount > 1){
            _LoopCount++;
            if(OnLoop != null)
                OnLoop();
        }
        float val =_Variation.Evaluate(evalT) + _ValueOffset;
        if(val < 0) val = FixLowerValueRange(val);
        if(val > 1) val = FixHigherValueRange(val);

        // With limits 2 and 6, a fraction of 0.25 gives 2 + 4 × 0.25 = 3.
        return _MinLimit + (_MaxLimit - _MinLimit)*val;
    }

    float FixLowerValueRange(float val)
    {
        if(_Variation.preWrapMode == WrapMode.Loop){
            return val + 1;
        }else if(_Variation.preWrapMode == WrapMode.PingPong){
            return -val;
        }
        return 0;
    }

    float FixHigherValueRange(float val)
    {
        if(_Variation.preWrapMode == WrapMode.Loop){
            return val - 1;
        }else if(_Variation.preWrapMode == WrapMode.PingPong){
            return 2 - val;
        }
        return 1;
    }

    public float CalculateTimeOffset(float val, float minT, float maxT)
    {
        float midT = minT + (maxT - minT)/2;
        // Halves the interval until it is under 0.001 wide. Picking the lower half when val is
        // below the midpoint value assumes the curve rises over the range.
        if((midT - minT) < 0.001f) return midT;
        float v = _Variation.Evaluate(midT);
        if(val < v){
            return CalculateTimeOffset(val, minT, midT);
        }else{
            return CalculateTimeOffset(val, midT, maxT);
        }
    }

    public void SetZeroValueOffset(float value)
    {
        float d = (_MaxLimit - _MinLimit);
        // A zero-width range has no fraction to compute, so the offset is reset to zero.
        if(d != 0)
            _ValueOffset = (value - _MinLimit)/d;
        else _ValueOffset = 0;
    }


}
