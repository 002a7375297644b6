/// HintedTextBox
///
/// Brief		: Displays hinted text box above button
///

using UnityEngine;

using UnityEngine.UI;
using PelviVex.Core.UI;
using UnityEngine.EventSystems;

namespace PelviVex.Stock.UI {
	/// <summary>
	/// Shows a separate hint Text only while this Text is empty.
	/// </summary>
	[RequireComponent(typeof(Text))]
	public class HintedTextBox : UIControl {

		#region" privates"

		[SerializeField]
		private Text _HintTextBox;

		private Text _textRef = null;

		private Text TextRef {
			get {
				// Looked up lazily, so SetText works even before Initialize.
				if( _textRef == null ) _textRef = GetComponent<Text>();
				return _textRef;
			}
		}

		#endregion

		public override void Initialize () {
			base.Initialize();

			// Reapplies the starting text so the hint's visibility matches it.
			SetText( TextRef.text );
		}


		public void SetText( string value ) {
			TextRef.text = value;
			// An empty string shows the hint; any character hides it.
			if( TextRef.text.Length > 0 ) ShowHintText( false );
			else ShowHintText( true );
		}

		public void SetHintText( string value ) {
			// The hint box is optional, so both uses check it for null.
			if( _HintTextBox != null ) _HintTextBox.text = value;
		}

		private void ShowHintText( bool state ) {
			if( _HintTextBox != null ) _HintTextBox.gameObject.SetActive( state );
		}

		public string GetText() {
			return TextRef.text;
		}
	}



}
