/// TapButton
///
/// Brief		: Simple button used to designate each element in
///				  a list-type UIControl, holds relevant data which
///				  can be composed or used as key values.
///

using UnityEngine;

using PelviVex.Core.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Each button carries a string value that is handed to the click listener, so one handler can
/// serve many buttons.
/// </summary>
public class TapButton : UIControl {

	[SerializeField]
	private GameObject _DownState;

	[SerializeField]
	private GameObject _UpState;

	public GameObject DownStateObject {
		get { return _DownState; } 
		set { _DownState = value; }
	}

	public GameObject UpStateObject {
		get { return _UpState; } 
		set { _UpState = value; }
	}

	[SerializeField]
	private string 			_value;

	private System.Action<string> _onClick;	//callback for when button is pushed
	
	private bool 			_eventListenersAdded;

	private bool isEnabled;

	public override void Initialize() {
		base.Initialize();

		// The guard keeps repeated Initialize calls from registering the pointer handlers more
		// than once.
		if( !_eventListenersAdded ) {
			SetOnPointerDown( OnPointerDown );
			SetOnPointerUp( OnPointerUp );
			_eventListenersAdded = true;
		}

		//Default state
		SetEnabled( true );
		ShowDownState( false );
	}

	public void SetOnClickListener( System.Action<string> callback ) {
		_onClick = callback;
	}

	private void OnPointerDown( PointerEventData data ) {
		ShowDownState( true );	//show down state
	}

	private void OnPointerUp( PointerEventData data ) {
		//perform action
		if( _onClick != null && isEnabled )  _onClick( _value );
		ShowDownState( false ); //show up state
	}

	private void ShowDownState( bool state ) {
		if( _UpState != null ) _UpState.SetActive( !state );
		if( _DownState != null ) _DownState.SetActive( state );
	}

	public string GetValue() {
		return _value;
	}

	public void SetValue( string value ) {
		_value = value;
	}

	public void SetEnabled( bool state ) {
		isEnabled = state;
	}
}
