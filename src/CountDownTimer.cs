/*
 * Serializable data for animating a countdown Text. AnimInfoObject evaluates a curve over
 * normalized time and scales it by amplitude. CountDownTimerInfo plays phases from one elapsed
 * time: a move-in offset upward, then a jiggle rotation that fades out over its final part, then a
 * reset. InitCountDown must run first to capture the resting position, and UpdateCountDown returns
 * true once every phase has finished.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public struct AnimInfoObject
{
    public AnimationCurve _curve;
    public float _duration;
    public float _amplitude;

    public float GetValue(float time)
    {
        // Example: duration 0.5, time 0.25 evaluates the curve at 0.5.
        return _curve.Evaluate(time / _duration) * _amplitude;
    }
}

[Serializable]
public struct CountDownTimerInfo
{
    public Text _TxtCountDown;

    public AnimInfoObject _MoveIn;
    public AnimInfoObject _Jiggle;
    public AnimInfoObject _FadeOut;

    private bool _initialized;
    private Vector2 _initPosition;

    public void InitCountDown(string value)
    {
        if (!_initialized)
        {
            _initPosition = _TxtCountDown.rectTransform.anchoredPosition;
            _initialized = true;
        }
        SetText(value);
    }

    public bool UpdateCountDown(float time)
    {

        if (time < _MoveIn._duration)
        {
            _TxtCountDown.rectTransform.anchoredPosition = Vector2.up * _MoveIn.GetValue(time) + _initPosition;
            return false;
        }

        // Pins the text at the move-in curve's end value for the rest of the animation.
        _TxtCountDown.rectTransform.anchoredPosition = Vector2.up * _MoveIn.GetValue(_MoveIn._duration) + _initPosition;

        time -= _MoveIn._duration;
        if (time < _Jiggle._duration)
        {
            _TxtCountDown.rectTransform.localRotation = Quaternion.Euler(0, 0, _Jiggle.GetValue(time));

            // Example: jiggle 1 s and fade 0.3 s start the fade 0.7 s into the jiggle, and FadeOut
            // then sees times 0..0.3.
            float fadeOutTime = _Jiggle._duration - _FadeOut._duration;
            if (time < fadeOutTime)
            {
                return false;
            }
            time -= fadeOutTime;
            SetAlpha(_FadeOut.GetValue(time));
            return false;
        }

        _TxtCountDown.rectTransform.anchoredPosition = _initPosition;
        _TxtCountDown.rectTransform.localRotation = Quaternion.Euler(0, 0, 0);
        // The default alpha 1 restores full opacity. The text must carry an Outline, which is read
        // without a null check.
        SetAlpha();

        return true;
    }

    public void FinishCountDown()
    {
    }

    private void SetText(string value, float scale = 1)
    {
        _TxtCountDown.text = value;
        _TxtCountDown.rectTransform.localScale = Vector3.one * scale;
    }

    private void SetAlpha(float value = 1)
    {
        Color color = _TxtCountDown.color;
        color.a = value;
        _TxtCountDown.color = color;

        Outline outLine = _TxtCountDown.gameObject.GetComponent<Outline>();

        color = outLine.effectColor;
        color.a = value;
        outLine.effectColor = color;
    }
}
