/*
 * Runs the notes shop window, which sells note bundles for real money or grants a bundle for
 * watching a rewarded ad. Show stores the Adda details and source screen, fills each panel from
 * the matching Android config and keeps the completion callback. Each outcome that closes the
 * window goes through SetClosed, which reports true only after MultiplayerModeHandler.AddNotes has
 * added notes. Each purchase path builds local analytics dictionaries, adds a FAILED flag once the
 * result is known and posts them through SimpleEventManager. _FlowInProgress blocks a second paid
 * purchase until the first one's callback returns.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using PelviVex.Core.UI;

using GameAnalyticsSDK;
using System;

public class AddaNotesStore : MonoBehaviour
{
	[SerializeField] private AddaNotesStoreUtils.AddaNotesPanelConfig[] _androidPanelConfig;
	[SerializeField] private AddaNotesStoreUtils.IOSAddaNotesPanelConfig[] _iosPanelConfig;
	[SerializeField] private AddaNotesPanel[] _panels;
	/// <summary>
	/// Toast text shown when no rewarded ad can be fetched or shown.
	/// </summary>
	[SerializeField] private string _VideoNotAvailable;

	private UIWindow _winRef;

	private Action<bool> _onComplete;
	/// <summary>
	/// Set when a paid purchase starts and cleared first thing in its result callback, whatever the
	/// result.
	/// </summary>
	private bool _FlowInProgress;
	/// <summary>
	/// Optional Adda context passed to Show; when it is null, the Adda-specific analytics
	/// parameters are left out.
	/// </summary>
	private AddaAPIModel.Details _AddaDetails;
	/// <summary>
	/// Each Show call overwrites this, so the default applies only to analytics sent before the
	/// first Show.
	/// </summary>
	private ANALYTICS_SCREEN_NAMES _SourceScreen = ANALYTICS_SCREEN_NAMES.ADDA_NOTE_STORE;

	private UIWindow WindowRef
	{
		get
		{
			if (_winRef == null)
			{
				_winRef = GetComponent<UIWindow>();
			}
			return _winRef;
		}
	}

	/// <summary>
	/// num indexes _androidPanelConfig, the same array that fills the panels, and must be within
	/// its bounds.
	/// </summary>
	public void OnBuyButtonClicked(int num)
	{
		Dictionary<ANALYTICS_EVENT_PARAMETERS, object> buyNotesEventParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();
		buyNotesEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.CURRENCY_USED, ANALYTICS_STRINGS.IAP.ToCustomStr());

		// Adds the listed common Adda fields into the buy-notes parameters by ref, and only when
		// Show was given details.
		if (_AddaDetails != null)
		{
			BraleLiaAnalyticsHandler.AddCommonAddaParameters(
				new List<ANALYTICS_EVENT_PARAMETERS>() {
				ANALYTICS_EVENT_PARAMETERS.ADDA_CODE,
				ANALYTICS_EVENT_PARAMETERS.ADDA_NAME,
				ANALYTICS_EVENT_PARAMETERS.CHALLENGE_TYPE,
				ANALYTICS_EVENT_PARAMETERS.CHALLENGE_ACTIVE,
				ANALYTICS_EVENT_PARAMETERS.CHALLENGE_REMAINING_TIME,
				ANALYTICS_EVENT_PARAMETERS.MP_RANK,
				ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_PLAYERS},
				ref buyNotesEventParameters,
				_AddaDetails);
		}

		Dictionary<ANALYTICS_EVENT_PARAMETERS, object> purchaseWithRealMoneyEventParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();
		purchaseWithRealMoneyEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.SOURCE_SCREEN, _SourceScreen.ToCustomStr());
		purchaseWithRealMoneyEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.ITEM_BOUGHT, ANALYTICS_STRINGS.NOTES.ToCustomStr());

		AddaNotesStoreUtils.AddaNotesPanelConfig conf = _androidPanelConfig[num];

		buyNotesEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.PURCHASE_VALUE, conf._Cost);
		buyNotesEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.AMOUNT_BOUGHT, conf._Notes);

		purchaseWithRealMoneyEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.ITEM_PRICE, conf._Cost);
		purchaseWithRealMoneyEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.ITEM_DESCRIPTION, conf._Notes + " " + ANALYTICS_STRINGS.NOTES.ToCustomStr());
		purchaseWithRealMoneyEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.SKU_ID, conf._skuID);

		// The analytics dictionaries above are built on every click, but only a click with no
		// pending purchase sends them; a repeat click just shows a "Request Pending" toast.
		if (!_FlowInProgress)
		{
			_FlowInProgress = true;
			InAppPurchaseUtils inAppHandler = new InAppPurchaseUtils(null, null, null);
			CBHAAnalyticsHandler.ReportUIButtonPress("NotesStore", conf._Notes + " Notes");
			inAppHandler.BuyClickedInternalWithInternetCheck(true, conf._skuID, (didSucceed, reasonForFailure) =>
			{
				// Cleared before the result branches, so a failed payment can be tried again from
				// the still-open window.
				_FlowInProgress = false;
				if (didSucceed)
				{
					// Both dictionaries are new for each click, so adding FAILED once here cannot
					// collide with an existing key.
					purchaseWithRealMoneyEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO.ToCustomStr());
					SimpleEventManager.NotifyEvent(GameEvents.Purchase_with_Real_Currency_Analytics, purchaseWithRealMoneyEventParameters);
					CBHAAppsFlyerHelper.ReportPurchaseCompleted(conf._Cost, conf._skuID);

					MultiplayerModeHandler.AddNotes(conf._Notes);

					buyNotesEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO.ToCustomStr());
					SimpleEventManager.NotifyEvent(GameEvents.MP_Buy_Notes_Analytics, buyNotesEventParameters);

					// The window closes and the completion callback receives true only after the
					// notes were added.
					SetClosed(true);
				}
				else
				{
					purchaseWithRealMoneyEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.YES.ToCustomStr());
					SimpleEventManager.NotifyEvent(GameEvents.Purchase_with_Real_Currency_Analytics, purchaseWithRealMoneyEventParameters);

					buyNotesEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.YES.ToCustomStr());
					SimpleEventManager.NotifyEvent(GameEvents.MP_Buy_Notes_Analytics, buyNotesEventParameters);

					// On failure the window stays open; only the toast and the failure analytics
					// follow.
					GlobalScreenHolder.ShowToast("Payment Failed");
				}

				// Logged for both outcomes, with didSucceed telling them apart and the config cost
				// as the amount.
				Fabric.Answers.Answers.LogPurchase(
					(decimal)conf._Cost,
					"INR",
					didSucceed,
					null,
					null,
					conf._skuID,
					null);
			});
		}
		else
		{
			GlobalScreenHolder.ShowToast("Request Pending");
		}
	}

	/// <summary>
	/// The free offer always grants the note count of _androidPanelConfig[0] and reports a purchase
	/// value of 0.
	/// </summary>
	public void OnBuyFreeClicked()
	{
		Dictionary<ANALYTICS_EVENT_PARAMETERS, object> eventParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();
		eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.CURRENCY_USED, ANALYTICS_STRINGS.VIDEO.ToCustomStr());
		eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.PURCHASE_VALUE, 0);

		if (_AddaDetails != null)
		{
			BraleLiaAnalyticsHandler.AddCommonAddaParameters(
				new List<ANALYTICS_EVENT_PARAMETERS>() {
				ANALYTICS_EVENT_PARAMETERS.ADDA_CODE,
				ANALYTICS_EVENT_PARAMETERS.ADDA_NAME,
				ANALYTICS_EVENT_PARAMETERS.CHALLENGE_TYPE,
				ANALYTICS_EVENT_PARAMETERS.CHALLENGE_ACTIVE,
				ANALYTICS_EVENT_PARAMETERS.CHALLENGE_REMAINING_TIME,
				ANALYTICS_EVENT_PARAMETERS.MP_RANK,
				ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_PLAYERS},
				ref eventParameters,
				_AddaDetails);
		}

		AddaNotesStoreUtils.AddaNotesPanelConfig conf = _androidPanelConfig[0];

		eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.AMOUNT_BOUGHT, conf._Notes);

		CBHAAnalyticsHandler.ReportUIButtonPress("NotesStore", "GetFree");
		GameAnalytics.NewDesignEvent("Adda:AdWatch:Request:Notes");
		// Three callbacks follow: the watch result, the fetch result, and
		// OnInitiatedAdWatchAnalytics for whether the ad was shown.
		if (AdController.IsAdAvailable(HeyZapHandler.HEYZAP_CONTENT_AD))
		{
			AdController.ShowIncentivizedAd(HeyZapHandler.HEYZAP_CONTENT_AD,
				delegate (bool watchStatus)
				{
					if (watchStatus)
					{
						OnCompletedAdWatchAnalytics();
						GameAnalytics.NewDesignEvent("Adda:AdWatch:Complete:Notes");
						MultiplayerModeHandler.AddNotes(conf._Notes);
						eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO.ToCustomStr());
						SimpleEventManager.NotifyEvent(GameEvents.MP_Buy_Notes_Analytics, eventParameters);
						SetClosed(true);
					}
					else
					{
						GameAnalytics.NewDesignEvent("Adda:AdWatch:Error:Notes");
						eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.YES.ToCustomStr());
						SimpleEventManager.NotifyEvent(GameEvents.MP_Buy_Notes_Analytics, eventParameters);
						// An ad that was shown but not fully watched closes the store with false,
						// as the close button does.
						SetClosed(false);
					}

				},
				delegate (bool fetchStatus)
				{
					// A failed fetch only shows a toast and reports; the window stays open.
					if (!fetchStatus)
					{
						GameAnalytics.NewDesignEvent("Adda:AdWatch:Error:Notes");
						eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.YES.ToCustomStr());
						SimpleEventManager.NotifyEvent(GameEvents.MP_Buy_Notes_Analytics, eventParameters);
						GlobalScreenHolder.ShowToast(_VideoNotAvailable);
					}
				},
				OnInitiatedAdWatchAnalytics);
		}
		else
		{
			// With no ad available, the attempt is reported as failed without trying to show one.
			eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.YES.ToCustomStr());
			SimpleEventManager.NotifyEvent(GameEvents.MP_Buy_Notes_Analytics, eventParameters);
			GlobalScreenHolder.ShowToast(_VideoNotAvailable);
		}
	}

	private void OnInitiatedAdWatchAnalytics(bool shown)
	{
		Dictionary<ANALYTICS_EVENT_PARAMETERS, object> eventParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();
		eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.SOURCE_SCREEN, _SourceScreen.ToCustomStr());
		eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.TRIGGER, ANALYTICS_STRINGS.TRIGGER_NOTE.ToCustomStr());
		// FAILED is NO when the ad was shown and YES when it was not.
		if (shown)
		{
			eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO.ToCustomStr());
		}
		else
		{
			eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.YES.ToCustomStr());
		}

		SimpleEventManager.NotifyEvent(GameEvents.Initiated_Ad_Watch_Analytics, eventParameters);
	}

	private void OnCompletedAdWatchAnalytics()
	{
		Dictionary<ANALYTICS_EVENT_PARAMETERS, object> eventParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();
		eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.SOURCE_SCREEN, _SourceScreen.ToCustomStr());
		eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.TRIGGER, ANALYTICS_STRINGS.TRIGGER_NOTE.ToCustomStr());
		SimpleEventManager.NotifyEvent(GameEvents.Completed_Ad_Watch_Analytics, eventParameters);
	}

	public void OnCloseButtonClicked()
	{
		CBHAAnalyticsHandler.ReportUIButtonPress("NotesStore", "Back");
		SetClosed(false);
	}

	/// <summary>
	/// Stores onComplete for SetClosed, replacing any earlier callback, then shows the window.
	/// </summary>
	private void ReallyShow(Action<bool> onComplete)
	{
		_onComplete = onComplete;
		WindowRef.Show();
		// Back closes the window and passes false to _onComplete, like the close button.
		WindowRef.SetOnBackButtonInterceptHandler(delegate ()
		{
			CBHAAnalyticsHandler.ReportUIButtonPress("NotesStore", "Back");
			SetClosed(false);
		});
	}

	public void Show(Action<bool> onComplete, ANALYTICS_SCREEN_NAMES sourceScreen, AddaAPIModel.Details addaDetails = null)
	{
		_AddaDetails = addaDetails;
		_SourceScreen = sourceScreen;
		// Panel i takes _androidPanelConfig[i], so that array needs at least as many entries as
		// _panels.
		Enumerable.Range(0, _panels.Length).ToList().ForEach(i =>
		{
			_panels[i].InitializeForAndroid(_androidPanelConfig[i]);
		});
		ReallyShow(onComplete);
	}

	/// <summary>
	/// Closes the window before invoking the callback, so the caller runs after Close; a null
	/// callback is skipped.
	/// </summary>
	void SetClosed(bool state)
	{
		WindowRef.Close();
		if (_onComplete != null)
		{
			_onComplete(state);
		}
	}
}
