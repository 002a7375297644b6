/*
 * Shows a payment drop-off survey after a failed coin-bank purchase that took longer than
 * _DelayThreshold seconds. Initialize hooks CoinBank so StartTimer stamps the start of each IAP
 * and HandlePaymentFlow receives the failure code; the elapsed whole seconds decide whether
 * ShowPopUp runs. The pop-up randomly swaps the two options, records their order, and logs show,
 * submit and close events tagged with the source screen. Submitting calls the stored finish
 * callback, which turns the payment-vendor experiment off; closing does not.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class DropOffSurveyExperiment : MonoBehaviour 
{
	#region Public Variables
	public Sprite _UncheckedSprite;
	public Sprite _CheckedSprite;
	public GameObject _Wallet;
	public GameObject _Carrier;
	public GameObject _Screen1;
	public GameObject _Screen2;
	public GameObject _Canvas;

	public Image _WalletCheck;
	public Image _CarrierCheck;
	public Button _Submit;
	public Button _Close;
	#endregion
	
	#region Private Variables
	/// <summary>
	/// Set by ShowPopUp and called by OnSubmit, so a submit needs a pop-up shown first.
	/// </summary>
	private Action<bool> _Finish;

	public static Action<string> _SetSourceScreenForDropOffMethod;
	private string _SourceScreen;

	/// <summary>
	/// Stays "None" until an option is clicked; the carrier option is logged as "Telco".
	/// </summary>
	private string _SelectedOption = "None";
	private string _OrderOfOptions = string.Empty;

	// For delay handling
	public int _DelayThreshold;
	private DateTime _StartTime;
	private DateTime _EndTime;
	#endregion

	#region Singleton
	public static DropOffSurveyExperiment _Instance = null;
	#endregion

	#region Unity callback
	void OnEnable()
	{
		Initialize();
	}
	#endregion
	
	#region Initialization
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	private void Initialize()
	{
		// The back button runs ClosePopup directly, so it hides the survey without logging a close
		// event.
		BackButtonHandler.forPaymentExperimentPopUp = ClosePopup;
		// CoinBank._Instance must already exist when this component is enabled.
		CoinBank._Instance._HandlePaymentFailure = HandlePaymentFlow;
		_SetSourceScreenForDropOffMethod = delegate (string screenName)
		{
			Debug.Log("Source Screen : " + screenName);
			_SourceScreen = screenName;
		};
		CoinBank._Instance._IAPStarted = StartTimer;
		GameAnalytics.NewDesignEvent("DropOff:Start");
	}

	void OnDisable()
	{
		CoinBank._Instance._HandlePaymentFailure = null;
		_SetSourceScreenForDropOffMethod = null;
		CoinBank._Instance._IAPStarted = null;
	}

	/// <summary>
	/// Swap the survey options.
	/// </summary>
	private void Swap()
	{
		// Half the time the two options trade places.
		if(UnityEngine.Random.Range(0f, 1f) < 0.5f)
		{
			Vector3 temp = _Wallet.transform.localPosition;
			_Wallet.transform.localPosition = _Carrier.transform.localPosition;
			_Carrier.transform.localPosition = temp;
		}
	}
	#endregion

	#region Actions
	/// <summary>
	/// Wallet Button Click Handler.
	/// </summary>
	public void OnWalletButtonClickped()
	{
		_WalletCheck.sprite = _CheckedSprite;
		_CarrierCheck.sprite = _UncheckedSprite;
		_Submit.interactable = true;
		_SelectedOption = "Wallet";
	}

	/// <summary>
	/// Carrier Button Click Handler.
	/// </summary>
	public void OnCarrierButtonClicked()
	{
		_WalletCheck.sprite = _UncheckedSprite;
		_CarrierCheck.sprite = _CheckedSprite;
		_Submit.interactable = true;
		_SelectedOption = "Telco";
	}

	/// <summary>
	/// action on Submit Click.
	/// </summary>
	public void OnSubmit()
	{
		GameAnalytics.NewDesignEvent("DropOff:" + _SourceScreen.TrimForGA() + ":" + _OrderOfOptions.TrimForGA() + ":" + _SelectedOption.TrimForGA() + ":Submit");
		ClosePopup();
		// Submit hides screen 1, flashes screen 2, then reports completion.
		ShowNextScreen();
		_Finish(true);
	}

	/// <summary>
	/// shows the second screen
	/// </summary>
	private void ShowNextScreen()
	{
		_Screen2.SetActive(true);

		// Screen 2 hides again after RunLater's delay of 1.0.
		this.RunLater(1.0f, () =>
		{
			_Screen2.SetActive(false);
		});
	}

	/// <summary>
	/// Closes the pop up.
	/// </summary>
	public void ClosePopup()
	{
		// Only screen 1 is hidden; _Canvas stays active.
		_Screen1.SetActive(false);
		BackButtonHandler.IsPayementExperimentScreenActive = false;
	}
	
	/// <summary>
	/// Ready this instance.
	/// </summary>
	private void Ready()
	{
		_WalletCheck.sprite = _UncheckedSprite;
		_CarrierCheck.sprite = _UncheckedSprite;
		_Submit.interactable = false;
		Swap();
	}

	/// <summary>
	/// Shows the pop up.
	/// </summary>
	private void ShowPopUp(int responseCode, Action<bool> OnExit)
	{
		// Ready must run before OrderForAnalytics, because the order is read from the positions
		// left by Swap.
		Ready();
		OrderForAnalytics();
		_Screen1.SetActive(true);
		_Canvas.SetActive(true);
		BackButtonHandler.IsPayementExperimentScreenActive = true;
		_Finish = OnExit;
		GameAnalytics.NewDesignEvent("DropOff:" + _SourceScreen.TrimForGA() + ":" + _OrderOfOptions.TrimForGA() + ":Show:" + responseCode.ToString().TrimForGA());
	}
	
	/// <summary>
	/// Handles the payment vendor flow.
	/// </summary>
	public void HandlePaymentFlow(int responseCode)
	{
		// E.g. threshold 5: a failure 5.8 s after StartTimer truncates to 5, which is not greater
		// than 5, so no pop-up; 6.2 s gives 6 and shows it.
		_EndTime = DateTime.Now;
		int TimeDifference = TimeSince(_StartTime, _EndTime);

		if (TimeDifference > _DelayThreshold) 
		{
			ShowPopUp (responseCode, delegate(bool isSubmit) {
				if (isSubmit) 
				{
					PaymentsExperimentController._Instance.TurnOffPaymentvendorExperiment ();
				}
			});
		}
	}

	/// <summary>
	/// Orders for analytics.
	/// </summary>
	private void OrderForAnalytics()
	{
		// Wallet further right means the left-to-right order is Telco, then Wallet.
		if(_Wallet.GetComponent<RectTransform>().localPosition.x > _Carrier.GetComponent<RectTransform>().localPosition.x)
		{
			_OrderOfOptions = "Telco-Wallet";
		}
		else
		{
			_OrderOfOptions = "Wallet-Telco";
		}
	}

	/// <summary>
	/// Action on Close click.
	/// </summary>
	public void CloseButtonClick()
	{
		// Logs whatever option is selected at that moment, possibly "None", and does not call
		// _Finish.
		GameAnalytics.NewDesignEvent("DropOff:" + _SourceScreen.TrimForGA() + ":" + _OrderOfOptions.TrimForGA() + ":" + _SelectedOption.TrimForGA() + ":Close");
		ClosePopup();
	}

	/// <summary>
	/// Starts the timer.
	/// </summary>
	private void StartTimer()
	{
		_StartTime = DateTime.Now;
	}

	/// <summary>
	/// Times since.
	/// </summary>
	/// <returns>The since.</returns>
	/// <param name="startTime">Start time.</param>
	/// <param name="endTime">End time.</param>
	private int TimeSince(DateTime startTime, DateTime endTime)
	{
		// The int cast truncates toward zero, dropping fractional seconds.
		return (int)endTime.Subtract(startTime).TotalSeconds;
	}
	#endregion
}
