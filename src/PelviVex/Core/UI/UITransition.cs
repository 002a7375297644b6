/*
 * Base for transitions that animate a UI object over _transitionTime seconds: StartTransition runs
 * OnBegin, then OnUpdate each frame with the curve's value, then OnEnd and the completion
 * callback. Derived classes set their start state in OnBegin, interpolate in OnUpdate and snap to
 * the final state in OnEnd.
 */
using System.Collections;
using System;
using UnityEngine;

namespace PelviVex.Core.UI
{
    public abstract class UITransition : UIBase
    {
        public TransitionType _transitionType;
        public AnimationCurve _transitionCurve;
        public float _transitionTime;

        private Action _onCompleted = null;

        /// <summary>
        /// Returns the first transition in the array with the given type, or null when none
        /// matches.
        /// </summary>
        public static UITransition FindTransitionOfType(TransitionType type, UITransition[] transitions)
        {
            UITransition t = null;

            t = Array.Find<UITransition>(transitions, (UITransition x) =>
            {
                if (x._transitionType == type)
                    return true;

                return false;
            });

            return t;
        }

        /*
         * Override these in deriving classes
         */

        public abstract void OnBegin();
        public abstract void OnUpdate(float val);
        public abstract void OnEnd();

        /*
         * Base controls
         */
        // The curve's value at t, where 0 is the start of the transition and 1 its end.
        public float GetCurveAtNormalizedTime(float t)
        {
            return _transitionCurve.Evaluate(t);
        }

        public void StartTransition(Action onCompeleted = null)
        {
            _onCompleted = onCompeleted;
            StartCoroutine(UpdateTransition());
        }

        IEnumerator UpdateTransition()
        {
            OnBegin();

            yield return null;

            float t = 0f;

            // Example: _transitionTime 0.5 and frames of 0.2 s give OnUpdate the curve at 0, 0.4
            // and 0.8, then OnEnd; with a zero time the loop is skipped.
            while(t < _transitionTime)
            {
                OnUpdate(_transitionCurve.Evaluate(t/_transitionTime));
                t += Time.deltaTime;
                yield return null;
            }

            OnEnd();

            if(_onCompleted != null)
                _onCompleted();
        }
    }
}
