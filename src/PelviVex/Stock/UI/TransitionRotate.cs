/*
 * Sets the RectTransform's world Z rotation to val × 90°, so 0.5 gives 45°; OnEnd leaves the last
 * angle as it was.
 */
using UnityEngine;

using PelviVex.Core.UI;

namespace PelviVex.Stock.UI {
	[RequireComponent(typeof(RectTransform))]
	public class TransitionRotate : UITransition {

		private RectTransform _Rect;

		public override void OnBegin () {
			// Fetched here, so OnUpdate depends on OnBegin having run first.
			_Rect = GetComponent<RectTransform>();
		}

		public override void OnUpdate ( float val ) {
			Quaternion q = _Rect.rotation;
				q = Quaternion.Euler( 0.0f, 0.0f, val * 90.0f );
			_Rect.rotation = q;
		}

		public override void OnEnd () {
		}
	}
}
