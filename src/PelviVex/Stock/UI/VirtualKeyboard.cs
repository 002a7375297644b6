/// VirtualKeyboard
///
/// Brief		: simple virtual keyboard not unlike the one on a ps3
///				  allows for inputs and sends values to the
///				  calling system via callbacks
///

using UnityEngine;
using System.Collections.Generic;

using PelviVex.Core.UI;
using System;

namespace PelviVex.Stock.UI {
	public class VirtualKeyboard : UIControl {

		#region privates

		[SerializeField]
		private VirtualKeyboard_FunctionKey[] 	_FunctionKeys;

		private Dictionary< VirtualKeyboard_Functions, Func<string, string> > _FunctionMap = null;

		private Action<string>					_OnInputCallback = null;
		private Action<bool,string>				_OnCompleteCallback = null; //true if accepted, false if cancelled

		//Local string
		private string							outputString;

		#endregion

		public override void Initialize () {
			base.Initialize();
			TapButton[] allKeys = GetAllTapButtons();

			//init output string to blank
			outputString = string.Empty;

			//PHASE 1: set all the button listeners
			foreach( TapButton key in allKeys ) {
				// Each direct child TapButton appends its value to the output, so key values must
				// hold the characters to type.
				key.SetOnClickListener( ( string x ) => {
					outputString += x;
					FlushOutput( outputString );
				});
			}

			if( _FunctionMap == null ) InitFunctionKeyMap( ref _FunctionMap );
			// Function keys are set after the plain keys, so a function key that is also a direct
			// child keeps the function listener.
			Array.ForEach( _FunctionKeys, ( fk ) => {
				fk._key.SetOnClickListener( ( string x ) => {
					// Every function key must map to an entry in _FunctionMap, or the lookup
					// throws.
					outputString = _FunctionMap[fk._func]( outputString );
					FlushOutput( outputString );
				});
			});
		}

		private void InitFunctionKeyMap( ref Dictionary< VirtualKeyboard_Functions, Func<string, string> > funcMap ) {
			//PHASE 2: set up function keys
			funcMap = new Dictionary<VirtualKeyboard_Functions, Func<string, string>>();
			funcMap[VirtualKeyboard_Functions.Backspace] = HandleBackspace;
			funcMap[VirtualKeyboard_Functions.Clear] = HandleClear;
			funcMap[VirtualKeyboard_Functions.Accept] = HandleAccept;
			funcMap[VirtualKeyboard_Functions.Cancel] = HandleCancel;
		}

		private TapButton[] GetAllTapButtons() {
			List<TapButton> retArr = new List<TapButton>();
			foreach( Transform child in this.transform ) {
				TapButton button = child.GetComponent<TapButton>();
				if( button == null ) continue;
				retArr.Add( button );
			}
			return retArr.ToArray();
		}

		/*
		 *	Sends the current output to the input callback
		 */
		private void FlushOutput( string s ) {
			if( _OnInputCallback != null ) _OnInputCallback( s );
		}

		/*
		 *	Resets output string to the input value
		 */
		public void ResetOutputString( string newString ) {
			outputString = newString;
		}

		/*
		 *	Sets callback for when input is recieved by the keyboard
		 *	each time a button is pushed
		 */
		public void SetOnInputCallback( Action<string> callback ) {
			_OnInputCallback = callback;
		}

		/*
		 *	Sets callback for when input is recieved by the keyboard
		 *	when accept or cancel is pressed
		 */
		public void SetOnCompleteCallback( Action<bool,string> callback ) {
			_OnCompleteCallback = callback;
		}

		//function key listeners
		private string HandleBackspace( string s ) {
			// An empty string is left as is, so backspace on nothing does nothing.
			if( s.Length > 0 ) s = s.Substring( 0, s.Length - 1 );
			return s;
		}

		private string HandleClear( string s ) {
			s = string.Empty;
			return s;
		}

		/// <summary>
		/// Accept and Cancel report the text but leave it unchanged, so the input callback still
		/// gets the same text afterwards.
		/// </summary>
		private string HandleAccept( string s ) {
			if( _OnCompleteCallback != null ) _OnCompleteCallback( true, s );
			return s;
		}

		private string HandleCancel( string s ) {
			if( _OnCompleteCallback != null ) _OnCompleteCallback( false, s );
			return s;
		}
	}



}
