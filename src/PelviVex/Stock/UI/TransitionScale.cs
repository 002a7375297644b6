/// TransitionScale
///
/// Brief		: Scales object from val to val
///

using UnityEngine;

using UnityEngine.UI;
using PelviVex.Core.UI;

namespace PelviVex.Stock.UI {
	[RequireComponent(typeof(RectTransform))]
	public class TransitionScale : UITransition {

		private RectTransform	_targTrans;

		public float 			_initScale;
		public float 			_finalScale;

		public override void OnBegin () {
			_targTrans = GetComponent<RectTransform>();
			_targTrans.localScale = Vector3.one * _initScale;
		}

		public override void OnUpdate ( float val ) {
			// Update multiplies _initScale by val and never reads _finalScale: with _initScale 2
			// and val 0.5, the scale is 1.
			_targTrans.localScale = Vector3.one * ( _initScale * val );
		}

		public override void OnEnd () {
			// The scale then jumps to _finalScale regardless of the last value from OnUpdate.
			_targTrans.localScale = Vector3.one * _finalScale;
		}
	}
}
