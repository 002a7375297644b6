/*
 * Runs one shared text-entry window in three modes: new user name, new adda name and join code.
 * Each ShowFor method applies its mode's texts through Show, then sets a validator that rejects
 * input over that mode's maximum length and an error for empty input. The virtual keyboard's input
 * callback runs that validator and copies accepted text to the hinted text box. The keyboard's
 * accept callback hands the value to the caller. Cancelling from the keyboard or the window's back
 * button calls onComplete with null and closes the window. When the caller passes onBackButton,
 * the global BackButtonHandler state is saved in static fields on entry and restored on exit.
 */
using System;
using PelviVex.Core.UI;
using PelviVex.Stock.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// GetComponent in WindowRef relies on this attribute, so a UIWindow is always present on the same
/// object.
/// </summary>
[RequireComponent (typeof(UIWindow))]
public class AddaUserInputScreen : MonoBehaviour {
	[SerializeField] private Text _TxtTitleRef;
	[SerializeField] private Text _TxtButtonCaptionRef;
	[SerializeField] private Text _InputErrorTextRef;
	[SerializeField] private VirtualKeyboard _VirtualKeyboardRef;
	[SerializeField] private HintedTextBox _HintedTextBoxRef;
	[SerializeField] private TapButton _HintedTextButton;
	[SerializeField] private InputScreenConfig _NewUserConfig;
	[SerializeField] private InputScreenConfig _NewAddaConfig;
	[SerializeField] private InputScreenConfig _JoinAddaConfig;

	/// <summary>
	/// Each maximum is enforced by the mode's validator. Input over it is cut back to exactly this
	/// many characters.
	/// </summary>
	[SerializeField] private int _UserNameMaxLength = 6;
	/// <summary>
	/// Both error strings go through string.Format with the max length as argument 0, so "{0}" in
	/// the text shows the limit.
	/// </summary>
	[SerializeField] private string _UserNameMinError;
	[SerializeField] private string _UserNameMaxError;

	[SerializeField] private int _AddaNameMaxLength = 6;
	[SerializeField] private string _AddaNameMaxError;
	[SerializeField] private string _AddaNameMinError;

	[SerializeField] private int _AddaCodeMaxLength = 6;
	[SerializeField] private string _AddaCodeMinError;
	[SerializeField] private string _AddaCodeMaxError;

	/// <summary>
	/// Static, so the saved back-button state is shared by every instance of this screen. It is
	/// written by DisableBackButtonHandler and read by ResetBackButtonToOld.
	/// </summary>
	static bool oldModeSelectorEnabled = false;

	/// <summary>
	/// Assigned by the ShowFor methods after Show has wired the keyboard. The keyboard input
	/// callback reads it later, when the user types.
	/// </summary>
	private Func<string, bool> _Validate;
	private string _MinErrorMessageToShow;
	private string _MaxErrorMessageToShow;

	private UIWindow _winRef;

	public Action _OnBackButton;//if backbutton is pressed

	[Serializable]
	private struct InputScreenConfig {
		public string titleText;
		public string hintText;
		public string buttonText;
		public string dropBannerText;
	}

	private UIWindow WindowRef {
		get {
			if (_winRef == null) {
				_winRef = GetComponent<UIWindow>();
			}
			return _winRef;
		}
	}

	static Action oldOnModeSelectorEnabled;
	/// <summary>
	/// Writes the saved flag and handler back to BackButtonHandler. If DisableBackButtonHandler
	/// never ran, the values written are false and null, the static field defaults.
	/// </summary>
	public static void ResetBackButtonToOld(){
		BackButtonHandler.IsModeSelectorAvailable = oldModeSelectorEnabled;
		BackButtonHandler.forModeSelectorScreen = oldOnModeSelectorEnabled;
	}

	/// <summary>
	/// Saves the current flag and handler, then sets the flag true and the handler to a no-op. A
	/// null handler is saved as an empty lambda, so a later restore never writes null.
	/// </summary>
	public static void DisableBackButtonHandler(){

		oldModeSelectorEnabled = BackButtonHandler.IsModeSelectorAvailable;
		Action currentOnModeSelectorScreen =  BackButtonHandler.forModeSelectorScreen;
		if(currentOnModeSelectorScreen != null)
			oldOnModeSelectorEnabled = (Action) currentOnModeSelectorScreen.Clone();
		else
			oldOnModeSelectorEnabled = () => {};

		BackButtonHandler.IsModeSelectorAvailable = true;
		BackButtonHandler.forModeSelectorScreen = () => {};
	}

	/// <summary>
	/// The global back-button state is only changed when onBackButton is given. Without it,
	/// cancelling still reports analytics and calls onComplete(null).
	/// </summary>
	public void ShowForNewUser(string screenName, Action<string> onComplete, Action onBackButton  = null) {
		if(onBackButton != null){
			_OnBackButton = onBackButton;
			DisableBackButtonHandler();
		}
		Show(_NewUserConfig, screenName, onComplete);
		// Example with a max of 6: typing "ABCDEFG" resets the keyboard buffer to "ABCDEF", stores
		// the formatted max error and returns false. The text box then keeps its previous text.
		this._Validate = delegate(string value) {
			if(value.Length > _UserNameMaxLength){
				this._MaxErrorMessageToShow = string.Format(_UserNameMaxError ,_UserNameMaxLength);
				_VirtualKeyboardRef.ResetOutputString(value.Substring(0, _UserNameMaxLength));
				return false;
			}
			else{
				return true;
			}
		};
		this._MinErrorMessageToShow = _UserNameMinError;
	}

	public void ShowForNewAdda(string screenName, Action<string> onComplete, Action onBackButton = null) {
		if(onBackButton != null){
			_OnBackButton = onBackButton;
			DisableBackButtonHandler();
		}
		Show(_NewAddaConfig, screenName, onComplete);
		this._Validate = delegate(string value) {
			if(value.Length > _AddaNameMaxLength){
				this._MaxErrorMessageToShow = string.Format(_AddaNameMaxError,_AddaNameMaxLength);
				_VirtualKeyboardRef.ResetOutputString(value.Substring(0, _AddaNameMaxLength));
				return false;
			}
			else{
				return true;
			}
		};
		this._MinErrorMessageToShow = _AddaNameMinError;
	}

	public void ShowForJoinAdda(string screenName, Action<string> onComplete, Action onBackButton = null) {
		if(onBackButton != null){
			_OnBackButton = onBackButton;
			DisableBackButtonHandler();
		}
		Show(_JoinAddaConfig, screenName, onComplete);
		this._Validate = delegate(string value) {
			if(value.Length > _AddaCodeMaxLength){
				this._MaxErrorMessageToShow = string.Format(_AddaCodeMaxError,_AddaCodeMaxLength);
				_VirtualKeyboardRef.ResetOutputString(value.Substring(0, _AddaCodeMaxLength));
				return false;
			}
			else{
				return true;
			}
		};
		this._MinErrorMessageToShow = _AddaCodeMinError;
	}


	private void Show(InputScreenConfig config, string screenName, Action<string> onComplete) {
		this._TxtTitleRef.text = config.titleText;
		this._HintedTextBoxRef.SetHintText(config.hintText);
		this._TxtButtonCaptionRef.text = config.buttonText;
		this._InputErrorTextRef.text = string.Empty;

		// Register virtual keyboard events.
		this._VirtualKeyboardRef.SetOnCompleteCallback((bool accept, string value) => {
			if(accept) {
				// Accepting an empty value only shows the min-length error. The window stays open
				// and onComplete is not called.
				if(value.Length <= 0){
					_InputErrorTextRef.text = this._MinErrorMessageToShow;
					return;
				}
				// The back-button state is restored before onComplete runs, so the caller's code
				// sees the restored handler. This accept path does not call Close.
				if(this._OnBackButton != null){
					ResetBackButtonToOld();
					this._OnBackButton = null;
				}
				onComplete(value);
			} else {
				// Cancel order: analytics, then onComplete(null) to tell the caller nothing was
				// entered, then the caller's back action, then the restore, then Close.
				CBHAAnalyticsHandler.ReportUIButtonPress(screenName, "Back");
				CBHAAnalyticsHandler.ReportScreen("AddaListingScreen");
				onComplete(null);
				if(this._OnBackButton != null){
					_OnBackButton();
					ResetBackButtonToOld();
					this._OnBackButton = null;
				}
				Close();
			}
		});

		this._VirtualKeyboardRef.SetOnInputCallback(delegate(string value) {
			// Text only reaches the box when it passes validation. The error line is cleared once
			// the input is non-empty, which removes an earlier min-length error.
			if(_Validate(value)){
				this._HintedTextBoxRef.SetText(value);
				if(value.Length > 0){
					this._InputErrorTextRef.text = string.Empty;
				}
			}
			else{
				this._InputErrorTextRef.text = this._MaxErrorMessageToShow;
			}

			
		});

		// Tapping the text area removes the hint text. The button's value argument is ignored.
		_HintedTextButton.SetOnClickListener((string value) => {
			_HintedTextBoxRef.SetHintText(string.Empty);
		});

		// On focus, the text box and the keyboard's buffer are both cleared, so the two start out
		// equal and empty.
		this.WindowRef.SetOnFocusCallback(() => {
			_HintedTextBoxRef.SetText(string.Empty);
			_VirtualKeyboardRef.ResetOutputString(string.Empty);
		});

		// Set visible state and register UIWindow events.
		_HintedTextBoxRef.SetText(string.Empty);
		WindowRef.Show();
		// The hardware back button follows the same steps as cancelling from the keyboard.
		WindowRef.SetOnBackButtonInterceptHandler(() => {
			CBHAAnalyticsHandler.ReportUIButtonPress(screenName, "Back");
			CBHAAnalyticsHandler.ReportScreen("AddaListingScreen");
			onComplete(null);
			if(this._OnBackButton != null){
				_OnBackButton();
				ResetBackButtonToOld();
				this._OnBackButton = null;
			}
			Close();
		});
	}

	public void Close() {
		WindowRef.Close();
	}

	[ContextMenu("Set Tap Button Labels")]
	public void SetTapButtonLabel() {
		if(_VirtualKeyboardRef == null) {
			return;
		}

		var allTapButtons = _VirtualKeyboardRef.GetComponentsInChildren<TapButton>();

		Array.ForEach(allTapButtons, (TapButton b) => {
			var val = b.GetValue();
	        b.gameObject.name = "BtnLetter_" + val;
	        var txts = b.transform.GetComponentsInChildren<Text>(true);
	        Array.ForEach(txts, (Text t) => {
	      		t.text = val;
	        });
	    });
	}

	[ContextMenu("Build All Buttons")]
    public void GenerateButtons() {
        var hSpacing = 70;
        var vSpacing = 65;

        var layout = "0,1,2,3,4,5,6,7,8,9;Q,W,E,R,T,Y,U,I,O,P;A,S,D,F,G,H,J,K,L;Z,X,C,V,B,N,M";

        var templateBtn = _VirtualKeyboardRef.transform.GetChild(0).gameObject;
        var startPos = templateBtn.GetComponent<RectTransform>().anchoredPosition3D;
        var rows = layout.Split(';');

        for(var r = 0; r < rows.Length; r++) {

            var relevantCols = rows[r].Split(',');

            for(var c = 0; c < relevantCols.Length; c++) {
                var label = relevantCols[c];

                var obj = GameObject.Instantiate(templateBtn);
                obj.transform.SetParent(templateBtn.transform.parent);
                obj.SetActive(true);
                obj.name = "BtnLetter_" + label;

                // The offset grows right per column and down per row. For example, row 2, column 3
                // lands at startPos + (210, -130, 0).
                var pos = startPos + new Vector3(c * hSpacing, -1 * r * vSpacing, 0);
                obj.GetComponent<RectTransform>().anchoredPosition3D = pos;

                var txts = obj.transform.GetComponentsInChildren<Text>(true);
                Array.ForEach(txts, (Text t) => {
                    t.text = label;
                });

                obj.GetComponent<TapButton>().SetValue(label);
            }
        }
    }
}
