/*
 * Slides the object into its layout position from _StartOffset away, using the anchored position
 * captured in Awake as the end point; with offset (0, -200) and curve value 0.25 it sits at (0,
 * -150) from the end.
 */
using UnityEngine;

namespace PelviVex.Stock.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class TransitionSlideIn : PelviVex.Core.UI.UITransition
    {
        public Vector2 _StartOffset;

        RectTransform _targTrans;
        Vector2 _finalPosition;
        Vector2 _diffOffset;

        void Awake()
        {
            _targTrans = GetComponent<RectTransform>();
            _finalPosition = _targTrans.anchoredPosition;
        }

        public override void OnBegin()
        {
            _targTrans.anchoredPosition =  _finalPosition + _StartOffset;
        }

        public override void OnUpdate(float val)
        {
            _targTrans.anchoredPosition = _finalPosition + (_StartOffset * (1f - val));
        }

        public override void OnEnd()
        {
            _targTrans.anchoredPosition = _finalPosition;
        }
    }
}
