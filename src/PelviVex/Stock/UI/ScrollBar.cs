/// ScrollBar
///
/// Brief		: Simple scrollbar used for visually feedback
///				  purposes for list-type UI
///

using UnityEngine;
using PelviVex.Core.UI;

namespace PelviVex.Stock.UI {
	[RequireComponent(typeof(UnityEngine.UI.Image))]
	public class ScrollBar : UIControl {

		#region" privates"

		/// <summary>
		/// The first child is the head, which is moved along the bar and squashed when the value
		/// overshoots.
		/// </summary>
		private RectTransform 	_head;

		[SerializeField]
		[Range( 0, 1 )]
		private float 			_minHeadScale = 0.1f;

		private float 			_initPos;
		private float			_endPos;
		private float 			_initHeadScaleY;

		#endregion

		public override void Initialize() {
			base.Initialize();
		
			if( _head == null ) {
				Transform head = transform.GetChild(0);
				_head = head.GetComponent<RectTransform>();

				_initPos = _head.anchoredPosition3D.y;
				// With head y 0, bar height 200 and head height 40, the end is -160, which puts
				// the head's bottom at the bar's bottom.
				_endPos = ( _initPos - GetRectTransform().rect.height ) + _head.rect.height;
				_initHeadScaleY = _head.localScale.y;
			}
		}

		public void SetScroll( float value ) {
			float clampedVal = Mathf.Clamp( value, 0, 1 );
			// This is the overshoot beyond 0..1: 1.2 gives 0.2, and -0.3 gives -0.3.
			float remainder = value - clampedVal;

			//do scale first
			Vector3 scale = _head.localScale;
				// The head shrinks by the overshoot in either direction; -0.3 gives 0.7 of its
				// starting scale, limited below by _minHeadScale.
				scale.y = _initHeadScaleY * ( 1.0f - Mathf.Abs( remainder ) );
				scale.y = Mathf.Clamp( scale.y, _minHeadScale, 1.0f );
			_head.localScale = scale;

			// Only overshoot past the end moves the head further, capped at 1 - _minHeadScale.
			if( remainder < 0 ) remainder = 0.0f;
			if( remainder > 1 - _minHeadScale ) remainder = 1 - _minHeadScale;

			//now position
			Vector3 newPos = _head.anchoredPosition3D;
				// For a value of 1.2, the head sits at _endPos minus 0.2 head heights. rect.height
				// ignores localScale, so the shift uses the unscaled height.
				newPos.y = _initPos + ( ( _endPos - _initPos ) * clampedVal ) - ( remainder * _head.rect.height );
			_head.anchoredPosition3D = newPos;
		}

	}
}
