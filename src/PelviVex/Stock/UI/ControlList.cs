/// ControlList
///
/// Brief		: Holds multiple UIControls which can be scrolled
///				  based on user interaction or external input
///

using UnityEngine;
using System.Collections.Generic;

using PelviVex.Core.UI;
using UnityEngine.EventSystems;

namespace PelviVex.Stock.UI {
	/// <summary>
	/// A vertical list that clones its first child as a row template and stacks the clones below it
	/// at a fixed spacing, scrolled by dragging. The required Mask clips rows outside the list's
	/// rect.
	/// </summary>
	[RequireComponent(typeof(UnityEngine.UI.Image))]
	[RequireComponent(typeof(UnityEngine.UI.Mask))]
	public class ControlList : UIControl {

		#region privates

		/// <summary>
		/// Gap between rows; it is added after every row, including the last, in spacing and height
		/// sums.
		/// </summary>
		[SerializeField]
		private float 					_Buffer = 10.0f;

		private UIControl 				_ControlPrefabRef = null;
		private List<UIControl> 		_ControlList = null;

		private EventTrigger 			_EventTrigger = null;

		/// <summary>
		/// Subtracted from every row's y; it runs from 0 at the top down to _ScrollEndPos.
		/// </summary>
		private float					_ScrollOffset = 0f;
		private float					_ScrollEndPos = 0f;

		private System.Action<float>	_OnScroll = null;
		private System.Action<bool>		_OnFocus = null;

		#endregion

		public override void Initialize () {
			base.Initialize();

			// Each Initialize clears any previous scroll callback.
			SetOnScrollCallback( null );

			// The null guards make Initialize safe to call again: the template, list and drag
			// listeners are created only once.
			if( _ControlPrefabRef == null ) {
				Transform ControlPrefab = transform.GetChild( 0 );
				_ControlPrefabRef = ControlPrefab.GetComponent<UIControl>();
				_ControlPrefabRef.gameObject.SetActive( false );
			}

			if( _ControlList == null) {
				_ControlList = new List<UIControl>();
			}

			if( _EventTrigger == null ) {
				_EventTrigger = gameObject.AddComponent<EventTrigger>();

				EventTrigger.Entry e = new EventTrigger.Entry();
				e.eventID = EventTriggerType.BeginDrag;
				e.callback.AddListener( ( data ) => { OnBeginDrag( (PointerEventData)data ); } );
				_EventTrigger.triggers.Add( e );

				e = new EventTrigger.Entry();
				e.eventID = EventTriggerType.Drag;
				e.callback.AddListener( ( data ) => { OnDrag( (PointerEventData)data) ; } );
				_EventTrigger.triggers.Add( e );

				e = new EventTrigger.Entry();
				e.eventID = EventTriggerType.EndDrag;
				e.callback.AddListener( ( data ) => { OnEndDrag( (PointerEventData)data ); } );
				_EventTrigger.triggers.Add( e );


			}

			RefreshControlPositions();
		}

		public bool ShouldShowScroll() {
			// With 90-high rows and a buffer of 10, four rows need 400, so a list 350 high returns
			// true.
			float totalContentHeight = ( _ControlPrefabRef.GetRectTransform().rect.height + _Buffer ) * _ControlList.Count;
			return ( totalContentHeight > GetRectTransform().rect.height );
		}

		public int NumControlsInList {
			get { return _ControlList.Count; }
		}

		public float GetScrollPosition() {
			// Gives 0 at the top and 1 when the last row sits at the template's position. With one
			// row _ScrollEndPos is 0, and the float division gives NaN or infinity rather than
			// throwing.
			return (_ScrollOffset / _ScrollEndPos);
		}

		public void SetScrollPosition( float scroll ) {
			// For example, 0.5 with _ScrollEndPos -300 sets the offset to -150.
			_ScrollOffset = scroll * _ScrollEndPos;
			RefreshControlPositions();
		}

		public UIControl AddControl() {
			return AddControlAt( _ControlList.Count );


		}

		public UIControl AddControlAt( int pos ) {
			// Out-of-range positions insert at the start or the end instead of throwing.
			pos = Mathf.Clamp( pos, 0, _ControlList.Count );

			UIControl control = GameObject.Instantiate( _ControlPrefabRef ) as UIControl;
			InitControlTransform( control.GetRectTransform() );

			_ControlList.Insert( pos, control );
			RefreshControlPositions();

			// The scroll limit depends on the row count, so it is recomputed after every insert
			// and removal.
			_ScrollEndPos = CalculateEndScrollPosition();

			return control;
		}

		public void RemoveControl( UIControl control ) {
			// Rows are matched by reference; if the control is not found, nothing is removed.
			int pos = _ControlList.FindIndex( ( UIControl c ) => {
					if( c == control ) return true;
					return false;
			} );

			if( pos < 0 ) return;
			RemoveControlAt( pos );
		}

		public void RemoveControlAt( int pos ) {
			if( pos < 0 || pos >= _ControlList.Count ) return;

			UIControl control = _ControlList[pos];
			GameObject.Destroy( control.gameObject );
			// Destroy takes effect later, but the row leaves the list now, so the refresh below
			// ignores it.
			_ControlList.RemoveAt( pos );

			RefreshControlPositions();

			_ScrollEndPos = CalculateEndScrollPosition();
		}

		private void RefreshControlPositions() {
			for( int i = 0; i < _ControlList.Count; i++ ) {
				UIControl control = _ControlList[i];
				control.GetRectTransform().anchoredPosition3D = CalculateControlPosition( i, _ScrollOffset );
			}
		}

		private void InitControlTransform( RectTransform rt ) {
			// SetParent keeps world transforms by default, so the local scale is copied from the
			// template afterwards.
			rt.transform.SetParent( _ControlPrefabRef.transform.parent );
			rt.gameObject.SetActive( true );

			RectTransform prefabTransform = _ControlPrefabRef.GetRectTransform();
			rt.transform.localScale = prefabTransform.localScale;
		}

		private Vector3 CalculateControlPosition( int ind, float scrollOffset = 0.0f ) {
			RectTransform prefabTransform = _ControlPrefabRef.GetRectTransform();
			Vector3 nextPos = prefabTransform.anchoredPosition3D;
				// With template y 0, height 90, buffer 10, index 2 and offset -50, y becomes -(200
				// - 50) = -150.
				nextPos.y -= ( ind * ( prefabTransform.rect.height + _Buffer ) ) + scrollOffset;

			return nextPos;
		}

		public void CleanupAllControls() {
			// Destroys every row but keeps the hidden template.
			while( _ControlList.Count > 0 ) {
				GameObject.Destroy( _ControlList[0].gameObject  );
				_ControlList.RemoveAt(0);
			}
		}

		public void SetOnScrollCallback( System.Action<float> callback ) {
			_OnScroll = callback;
		}

		public void SetOnFocusCallback( System.Action<bool> callback ) {
			_OnFocus = callback;
		}

		//GUI handlers

		private void OnBeginDrag( PointerEventData data ) {
			if( _OnFocus != null ) _OnFocus( true );
		}

		private void OnDrag( PointerEventData data ) {
			// Dragging up gives a positive delta, which lowers the offset and moves the rows up.
			// Nothing is clamped during the drag; OnEndDrag eases the list back into range.
			_ScrollOffset -= data.delta.y;

			RefreshControlPositions();
			if( _OnScroll != null ) _OnScroll( GetScrollPosition() );
		}

		private float CalculateEndScrollPosition() {
			// Last row y minus template y; rows share the template's y, so this is the last row's
			// distance from the template, times minus one.
			float endScrollPos = CalculateControlPosition( _ControlList.Count - 1 ).y;
				endScrollPos -= _ControlPrefabRef.GetRectTransform().anchoredPosition3D.y;
			return endScrollPos;
		}

		private void OnEndDrag( PointerEventData data ) {
			float destScroll = _ScrollOffset;
			// The upper clamp comes second, so with an empty list, where _ScrollEndPos is
			// positive, the target becomes 0.
			if( destScroll < _ScrollEndPos ) destScroll = _ScrollEndPos;
			if( destScroll > 0 ) destScroll = 0.0f;

			RunWhile(() => {
				// Each step halves the remaining distance. From -400 toward -300 it goes to -350,
				// then -325, and so on; once within 1 unit it snaps to the target and returns
				// false.
				_ScrollOffset += ( destScroll - _ScrollOffset ) * 0.5f;
				RefreshControlPositions();
				if( _OnScroll != null ) _OnScroll( GetScrollPosition() );

				if( Mathf.Abs( _ScrollOffset - destScroll ) > 1.0f ) {
					return true;
				}
				_ScrollOffset = destScroll;
				return false;
			});

			if( _OnFocus != null ) _OnFocus( false );
		}
	}
}
