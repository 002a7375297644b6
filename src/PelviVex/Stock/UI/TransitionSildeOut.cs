/*
 * Slides the RectTransform from its anchored position, recorded once in Awake, by FinalOffset
 * scaled by the transition value. For example, val 0.5 with an offset of (100, 0) moves it 50 to
 * the right. Every run starts from that same origin, and OnBegin and OnEnd apply the curve at 0
 * and 1.
 */
using UnityEngine;

using PelviVex.Core.UI;

namespace PelviVex.Stock.UI {
	[RequireComponent(typeof(RectTransform))]
	public class TransitionSildeOut : UITransition {

		private RectTransform	_targTrans;
		private Vector2			_startPosition;

		private Vector2 		_diffOffset;
		public Vector2 			FinalOffset;

		private void Awake() {
			_targTrans = GetComponent<RectTransform>();
			_startPosition = _targTrans.anchoredPosition;
		}

		public override void OnBegin () {
			_targTrans.anchoredPosition = _startPosition + ( GetCurveAtNormalizedTime( 0.0f ) * FinalOffset );
		}

		public override void OnUpdate ( float val ) {
			_targTrans.anchoredPosition = _startPosition + ( FinalOffset * val );
		}

		public override void OnEnd () {
			_targTrans.anchoredPosition = _startPosition + ( GetCurveAtNormalizedTime( 1.0f ) * FinalOffset );
		}
	}
}
