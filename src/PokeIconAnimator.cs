using System;
using System.Collections;
using PelviVex.Core;
using PelviVex.Core.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays an icon flight on its RectTransform: a pop, a move from start to end with a scale curve,
/// and a second pop with the same curve. Each step starts from the previous step's completion
/// callback, and onComplete runs last. Every step goes through Animate, which turns elapsed
/// deltaTime into 0-to-1 progress. Cancel stops all coroutines, so the chain halts and onComplete
/// is never called.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class PokeIconAnimator : UIControl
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
    private AnimationCurve _PopAnimCurve;
    [SerializeField]
    private float _PopAnimDuration;

    private RectTransform _rect;

    /// <summary>
    /// Captured on the first StartAnimation only; every scale curve multiplies it, so a curve value
    /// of 1 means the original size.
    /// </summary>
    private Vector3 _initScale;

    public void StartAnimation(Vector3 startPos, Vector3 endPos, Sprite icon, Action onComplete)
    {
        if (_rect == null)
        {
            _rect = GetComponent<RectTransform>();
            _initScale = _rect.localScale;
        }
        _ImageRef.sprite = icon;
        _rect.position = startPos;
        // Moving to the last sibling draws the icon above its siblings.
        transform.SetAsLastSibling();

        // Pop at start
        Pop(_PopAnimDuration, delegate ()
        {
            MoveAndScale(_AnimDuration, startPos, endPos, delegate ()
            {
                Pop(_PopAnimDuration, delegate ()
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
            // A position curve value of 0 puts the icon at startPos and 1 puts it at endPos;
            // values outside that range overshoot.
            _rect.position = startPos + diffPos * _PosAnimCurve.Evaluate(t);
            _rect.localScale = _initScale * _ScaleAnimCurve.Evaluate(t);
        }, delegate ()
        {
            _rect.position = endPos;
            _rect.localScale = _initScale * _ScaleAnimCurve.Evaluate(1);
            if (onComplete != null)
                onComplete();
        }));
    }

    void Pop(float duration, Action onComplete)
    {
        StartCoroutine(Animate(duration, delegate (float t)
        {
            _rect.localScale = _initScale * _PopAnimCurve.Evaluate(t);
        }, delegate ()
        {
            _rect.localScale = _initScale * _PopAnimCurve.Evaluate(1);
            if (onComplete != null)
                onComplete();
        }));
    }

    IEnumerator Animate(float duration, Action<float> onUpdate, Action onComplete)
    {
        // Example: duration 0.5 at 0.1 s frames gives progress 0, 0.2, 0.4, 0.6 and 0.8. Progress
        // never reaches 1 inside the loop, so completion callbacks evaluate their curves at 1
        // explicitly. A duration of 0 or less completes on the first step.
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
