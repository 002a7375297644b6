/*
 * Scales the object uniformly from _initScale to _finalScale along the transition curve, e.g. 0 to
 * 1 with curve value 0.5 gives scale 0.5; curve values above 1 overshoot the final scale.
 */
using UnityEngine;

namespace PelviVex.Stock.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class TransitionPopIn : PelviVex.Core.UI.UITransition
    {
        RectTransform _targTrans;

        public float _initScale = 0f;
        public float _finalScale;

        float _diffScale;

        public override void OnBegin()
        {
            _targTrans = GetComponent<RectTransform>();
            _targTrans.localScale = Vector3.one * _initScale;

            _diffScale = _finalScale - _initScale;
        }

        public override void OnUpdate(float val)
        {
            _targTrans.localScale = Vector3.one * (_initScale + (_diffScale * val));
        }

        public override void OnEnd()
        {
            _targTrans.localScale = Vector3.one * _finalScale;
        }
    }
}
