/*
 * Plays a winner picture's flight on its RectTransform: a first pop from the original scale, a
 * move from start to end with a scale curve, and a second pop. The second pop scales from whatever
 * scale the move ended at. Each step starts from the previous step's completion callback, and
 * onComplete runs last. All steps share Animate's deltaTime-driven 0-to-1 progress. Cancel stops
 * every coroutine, leaving onComplete uncalled.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class WinnerPicAnimator : MonoBehaviour
{
    [SerializeField]
    private Image _ImageRef;

    [SerializeField]
    private AnimationCurve _PosAnimCurve;
    [SerializeField]
    private AnimationCurve _ScaleAnimCurve;
    [SerializeField]
    private float _AnimDuration;

    [SerializeField]
    private AnimationCurve _FirstPopAnimCurve;
    [SerializeField]
    private AnimationCurve _SecondPopAnimCurve;
    [SerializeField]
    private float _FirstPopAnimDuration;
    [SerializeField]
    private float _SecondPopAnimDuration;

    private RectTransform _rect;

    /// <summary>
    /// Read once on the first StartAnimation and kept for later runs; the move's scale curve
    /// multiplies it.
    /// </summary>
    private Vector3 _InitScale;
    private Vector3 _FirstPopInitScale;
    private Vector3 _SecondPopInitScale;

    public void StartAnimation(Vector3 startPos, Vector3 endPos, Sprite icon, Action onComplete)
    {
        if (_rect == null)
        {
            _rect = GetComponent<RectTransform>();
            _InitScale = _rect.localScale;
        }
        _ImageRef.sprite = icon;
        _rect.position = startPos;
        transform.SetAsLastSibling();

        // Pop at start
        _FirstPopInitScale = _InitScale;
        Pop(_FirstPopAnimDuration, _FirstPopAnimCurve, _FirstPopInitScale, delegate ()
        {
            MoveAndScale(_AnimDuration, startPos, endPos, delegate ()
            {
                // The second pop's base is the move's final scale. Example: original scale 1 and a
                // move curve ending at 0.5 mean a second pop peaking at 1.2 reaches 0.6.
                _SecondPopInitScale = _rect.localScale;
                Pop(_SecondPopAnimDuration, _SecondPopAnimCurve, _SecondPopInitScale, delegate ()
                {
                    if (onComplete != null)
                        onComplete();
                });
            });
        });
    }

    public void Cancel()
    {
        StopAllCoroutines();
    }

    void MoveAndScale(float duration, Vector3 startPos, Vector3 endPos, Action onComplete)
    {
        Vector3 diffPos = endPos - startPos;
        StartCoroutine(Animate(duration, delegate (float t)
        {
            _rect.position = startPos + diffPos * _PosAnimCurve.Evaluate(t);
            _rect.localScale = _InitScale * _ScaleAnimCurve.Evaluate(t);
        }, delegate ()
        {
            _rect.position = endPos;
            _rect.localScale = _InitScale * _ScaleAnimCurve.Evaluate(1);
            if (onComplete != null)
                onComplete();
        }));
    }

    void Pop(float duration, AnimationCurve curve, Vector3 initScale, Action onComplete)
    {
        StartCoroutine(Animate(duration, delegate (float t)
        {
            // Scales from the base passed in, so the two pops can start from different sizes.
            _rect.localScale = initScale * curve.Evaluate(t);
        }, delegate ()
        {
            _rect.localScale = initScale * curve.Evaluate(1);
            if (onComplete != null)
                onComplete();
        }));
    }

    IEnumerator Animate(float duration, Action<float> onUpdate, Action onComplete)
    {
        // Progress runs from 0 up to just below 1. The completion callbacks apply the curve's end
        // value themselves, and a duration of 0 or less completes on the first step.
        float t = duration;
        while (t > 0)
        {
            onUpdate(1 - t / duration);
            t -= Time.deltaTime;
            yield return null;
        }
        onComplete();
    }
}
