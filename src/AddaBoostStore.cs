/*
 * Runs a store window where the player adds boosts before a multiplayer challenge, paying with
 * notes or by watching a rewarded video, and then starts or replays the round. Show stores the
 * callback, sets the boost count, chooses notes or video mode by comparing the note balance with
 * _Cost, and decides whether Play or the video replay button is visible. Each purchase attempt
 * updates Boosts and then chooses the mode again from the new balance. Every exit goes through
 * SetCompleted, which reports the outcome to the caller and closes the window. Analytics go out as
 * parameter dictionaries through SimpleEventManager, alongside direct button-press reports.
 */
using PelviVex.Core.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelviVex.Stock.UI;
using GameAnalyticsSDK;

/// <summary>
/// The required UIWindow is what WindowRef fetches and caches, and it is used for showing, closing
/// and back-button handling.
/// </summary>
[RequireComponent(typeof(UIWindow))]
public class AddaBoostStore : MonoBehaviour
{
    [SerializeField]
    Text _TxtGetBoost;

    [SerializeField]
    Text _TxtBoostCount;

    [SerializeField]
    Text _TxtDescription;

    [SerializeField]
    Image _ImgNotes;

    [SerializeField]
    Image _ImgVideo;

    [SerializeField]
    Image _ImgNotesFill;

    [SerializeField]
    Image _ImgVideoFill;
    
    [SerializeField]
    Button _BtnGetBoost;

    [SerializeField]
    string _VideoNotAvailable;

    [SerializeField]
    string _NormalDescription;

    [SerializeField]
    string _LimitReachedDesciption;

    [SerializeField]
    Color _DisabledColor;

    [SerializeField]
    Color _EnabledColorVideo;

    [SerializeField]
    Color _EnabledColorNotes;

    [SerializeField]
    Button _BtnReplayVideo;

    [SerializeField]
    Button _BtnReplayNotes;

    [SerializeField]
    Button _BtnPlay;

    /// <summary>
    /// Composite format string; the notes replay cost is passed to it as the first argument.
    /// </summary>
    [SerializeField]
    string _ReplayWithNotesText;

    /// <summary>
    /// Shown as a toast when spending notes on a replay fails.
    /// </summary>
    [SerializeField]
    string _PlayWithNotesButtonText = "You don't have enough notes. Get some !";

    /// <summary>
    /// Note price of a replay, separate from _Cost, which is the price of one boost.
    /// </summary>
    [SerializeField]
    int _ReplayWithNotesCost;

    [SerializeField]
    AddaNotesButton _NotesButton;

    //animate the count
    [SerializeField]
    GameObject _ImgNumBoosts;

    /// <summary>
    /// Note price of one boost, and also the mode threshold: a balance below it switches the get
    /// button to video mode.
    /// </summary>
    [SerializeField]
    int _Cost;

    /// <summary>
    /// HandleBoostLimit disables the get button once the boost count is at or above this value.
    /// </summary>
    [SerializeField]
    int _MaxAllowedBoosts;

    /// <summary>
    /// Base caption of the get button, captured from its label on the first Show so later captions
    /// add the cost or FREE to this base rather than to an already extended label.
    /// </summary>
    string _boostText;

    /// <summary>
    /// Arguments in order: success, final boost count, whether an ad was watched, whether notes
    /// were spent.
    /// </summary>
    Action<bool, int, bool, bool> _onCompleted;

    UIWindow _winRef;
    /// <summary>
    /// True when the get button buys with a video; InitializeForVideo sets it, Initialize clears
    /// it, and OnGetButtonClicked branches on it.
    /// </summary>
    bool _videoState;

    /// <summary>
    /// Tag sent with the ad-watch analytics; it is set just before an ad is shown so the initiated
    /// and completed events can tell a boost ad from a replay ad.
    /// </summary>
    ANALYTICS_STRINGS analyticsVideoInitTrigger = ANALYTICS_STRINGS.TRIGGER_NITRO;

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
    /// The setter also writes the count into its label, so assigning Boosts keeps the display
    /// current.
    /// </summary>
    public int Boosts
    {
        get
        {
            return _boosts;
        }
        private set
        {
            _boosts = value;
            _TxtBoostCount.text = "" + _boosts;
        }
    }

    /// <summary>
    /// Set in Show, then read by OnHide to decide whether a failed ad may replace the Play button.
    /// </summary>
    bool _shouldFreePlay;
    int _boosts;
	/// <summary>
	/// Kept as a field because a video purchase finishes later in OnVideoWatched or OnHide, which
	/// add FAILED and TOTAL_COUNT to this same dictionary before sending it.
	/// </summary>
	Dictionary<ANALYTICS_EVENT_PARAMETERS, object> buyNitroEventParameters;

    /// <summary>
    /// Replaces each stored key with the text that Localization returns for it, overwriting the
    /// fields in place.
    /// </summary>
    void PrepareForLocalization()
    {
        Localization local = Localization.getInstance();
        _boostText = local.GetString(_boostText);
        _ReplayWithNotesText = local.GetString(_ReplayWithNotesText);
        _VideoNotAvailable = local.GetString(_VideoNotAvailable);
        _NormalDescription = local.GetString(_NormalDescription);
        _LimitReachedDesciption = local.GetString(_LimitReachedDesciption);
        _PlayWithNotesButtonText = local.GetString(_PlayWithNotesButtonText);
    }

    /// <summary>
    /// When a challenge ends, the default boosts are cleared and the count is reset to zero, which
    /// also updates the label.
    /// </summary>
    void Awake()
    {
        SimpleEventManager.RegisterForEvent(GameEvents.Challenge_Ended, () =>
        {
            MultiplayerModeHandler.ClearDefaultNumberOfBoosts();
            Boosts = 0;
        });
    }

    AddaAPIModel.Details _AddaDetails;
    /// <summary>
    /// Example: with _Cost 50, a balance of 30 selects video mode with a FREE caption, while a
    /// balance of 80 selects notes mode with the caption ending in 50.
    /// </summary>
    public void Show(int notes, int boosts, AddaAPIModel.Details addaDetails, Action<bool, int, bool, bool> onCompleted)
    {
        // Captured only while still null, so repeated Show calls keep the original caption.
        if (_boostText == null)
            _boostText = _TxtGetBoost.text;

        _onCompleted = onCompleted;
        Boosts = boosts;

        _NotesButton.SetNotes(notes, false);

        if (notes < _Cost)
            InitializeForVideo(boosts);
        else
            Initialize(boosts);

        _AddaDetails = addaDetails;
        // While a free play for this challenge remains, Play is shown; once they are used up,
        // the replay-by-video button is shown.
        _shouldFreePlay = MultiplayerModeHandler.HasFreePlayLeftForChallenge(addaDetails.AddaID);
        if (_shouldFreePlay)
            ShowButton(_BtnPlay);
        else
            ShowButton(_BtnReplayVideo);
        
        // Sends the store-entry analytics event with the common challenge parameters.
        Dictionary<ANALYTICS_EVENT_PARAMETERS, object> ArgParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>{};
        BraleLiaAnalyticsHandler.AddCommonAddaParameters(
            new List<ANALYTICS_EVENT_PARAMETERS> {
			ANALYTICS_EVENT_PARAMETERS.ADDA_CODE,
            ANALYTICS_EVENT_PARAMETERS.ADDA_NAME,
                ANALYTICS_EVENT_PARAMETERS.CHALLENGE_TYPE,
                ANALYTICS_EVENT_PARAMETERS.CHALLENGE_ACTIVE,
                ANALYTICS_EVENT_PARAMETERS.CHALLENGE_REMAINING_TIME,
                ANALYTICS_EVENT_PARAMETERS.MP_RANK,
                ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_PLAYERS
            }, ref ArgParameters, _AddaDetails);

		SimpleEventManager.NotifyEvent(GameEvents.MP_Nitro_Store_Enter_Analytics, ArgParameters);
        
        WindowRef.Show();
        // The back button is intercepted so it reports like the close button and finishes with
        // success false, keeping the current boost count.
        WindowRef.SetOnBackButtonInterceptHandler(() =>
        {
            CBHAAnalyticsHandler.ReportUIButtonPress("NitroStore", "Back");
            SetCompleted(false, Boosts, false, false);
        });
    }

    public void OnCloseButtonClicked()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("NitroStore", "Back");
        SetCompleted(false, Boosts, false, false);
    }

    /// <summary>
    /// Starts the round with success true and neither the ad flag nor the notes flag set.
    /// </summary>
    public void OnPlayButtonClicked(){

        CBHAAnalyticsHandler.ReportUIButtonPress ("NitroStore", "Start:Play");
        SetCompleted (true, Boosts, false, false);
    }

    /// <summary>
    /// If an ad is ready, the result arrives later in the replay callbacks; otherwise a toast is
    /// shown and the notes replay button, captioned with its cost, takes the place of the current
    /// button.
    /// </summary>
    public void OnReplayWithVideoClicked()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("NitroStore", "Start:Video");
        GameAnalytics.NewDesignEvent("Adda:AdWatch:Request:Replay");
        if(AdController.IsAdAvailable(HeyZapHandler.HEYZAP_CONTENT_AD))
        {
            analyticsVideoInitTrigger = ANALYTICS_STRINGS.TRIGGER_MP_PLAY;
            AdController.ShowIncentivizedAd(HeyZapHandler.HEYZAP_CONTENT_AD, OnVideoWatchedForReplay, OnHideForReplay, OnInitiatedAdWatchAnalytics);
        }
        else
        {
            GlobalScreenHolder.ShowToast(_VideoNotAvailable);
            ShowButton(_BtnReplayNotes);
            _BtnReplayNotes.SetCaption(string.Format(_ReplayWithNotesText, _ReplayWithNotesCost));

        }
    }

    /// <summary>
    /// The window closes only if the notes are spent; on failure a toast is shown and the window
    /// stays open for another choice.
    /// </summary>
    public void OnReplayWithNotesClicked()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("NitroStore", "Start:Notes");
        if (MultiplayerModeHandler.SpendNotes(_ReplayWithNotesCost))
        {
            // Resets this challenge's count of exceeded free plays before the round starts.
            MultiplayerModeHandler.ResetNumFreePlaysExceededForChallenge (_AddaDetails.AddaID);
            SetCompleted(true, Boosts, false, true);
        }
        else
        {
            GlobalScreenHolder.ShowToast(_PlayWithNotesButtonText);
        }
    }

	/// <summary>
	/// Only a completed watch starts the round, with the ad flag set; a failed watch only logs an
	/// error event and leaves the window open.
	/// </summary>
	void OnVideoWatchedForReplay(bool watchStatus)
    {
        if(watchStatus)
        {
            OnCompletedAdWatchAnalytics();
            GameAnalytics.NewDesignEvent("Adda:AdWatch:Complete:Replay");
            MultiplayerModeHandler.ResetNumFreePlaysExceededForChallenge(_AddaDetails.AddaID);
            SetCompleted(true, Boosts, true, false);
        }
        else
        {
            GameAnalytics.NewDesignEvent("Adda:AdWatch:Error:Replay");
        }
    }

    /// <summary>
    /// When the ad fails to show, the notes replay button is offered as a fallback.
    /// </summary>
    void OnHideForReplay(bool fetchStatus)
    {
        if(fetchStatus)
        {
        }
        else
        {
            GameAnalytics.NewDesignEvent("Adda:AdWatch:Error:Replay");
            ShowButton(_BtnReplayNotes);
            _BtnReplayNotes.SetCaption(string.Format(_ReplayWithNotesText, _ReplayWithNotesCost));
        }
    }

	/// <summary>
	/// FAILED is NO when the ad was shown and YES otherwise, tagged with the trigger stored before
	/// the ad was requested.
	/// </summary>
	void OnInitiatedAdWatchAnalytics(bool shown)
    {
        
        Dictionary<ANALYTICS_EVENT_PARAMETERS, object> ArgParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>{ };

        ArgParameters.Add(ANALYTICS_EVENT_PARAMETERS.SOURCE_SCREEN, ANALYTICS_SCREEN_NAMES.ADDA_INFO_SCREEN.ToCustomStr());
        ArgParameters.Add(ANALYTICS_EVENT_PARAMETERS.TRIGGER, analyticsVideoInitTrigger.ToCustomStr());
        if (shown)
            ArgParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO.ToCustomStr());
        else
            ArgParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.YES.ToCustomStr());

        SimpleEventManager.NotifyEvent(GameEvents.Initiated_Ad_Watch_Analytics, ArgParameters);
    }

	void OnCompletedAdWatchAnalytics()
    {        

        Dictionary<ANALYTICS_EVENT_PARAMETERS, object> ArgParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>{ };

        ArgParameters.Add(ANALYTICS_EVENT_PARAMETERS.SOURCE_SCREEN, ANALYTICS_SCREEN_NAMES.ADDA_INFO_SCREEN.ToCustomStr());
        ArgParameters.Add(ANALYTICS_EVENT_PARAMETERS.TRIGGER, analyticsVideoInitTrigger.ToCustomStr());

        SimpleEventManager.NotifyEvent(GameEvents.Completed_Ad_Watch_Analytics, ArgParameters);
    }

    /// <summary>
    /// In video mode the buy event is sent later by OnVideoWatched or OnHide; in notes mode it is
    /// completed and sent here straight away.
    /// </summary>
    public void OnGetButtonClicked()
    {
		buyNitroEventParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>{ };
		BraleLiaAnalyticsHandler.AddCommonAddaParameters(
			new List<ANALYTICS_EVENT_PARAMETERS> {
			ANALYTICS_EVENT_PARAMETERS.ADDA_CODE,
			ANALYTICS_EVENT_PARAMETERS.ADDA_NAME,
			ANALYTICS_EVENT_PARAMETERS.CHALLENGE_TYPE,
			ANALYTICS_EVENT_PARAMETERS.CHALLENGE_ACTIVE,
            ANALYTICS_EVENT_PARAMETERS.CHALLENGE_REMAINING_TIME,
            ANALYTICS_EVENT_PARAMETERS.MP_RANK,
            ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_PLAYERS
		}, ref buyNitroEventParameters, _AddaDetails);

        if (_videoState)
        {
            CBHAAnalyticsHandler.ReportUIButtonPress("NitroStore", "BuyButton:Video");
			buyNitroEventParameters.AddOrReplace(ANALYTICS_EVENT_PARAMETERS.CURRENCY_USED, ANALYTICS_STRINGS.VIDEO.ToCustomStr());
            if (AdController.IsAdAvailable(HeyZapHandler.HEYZAP_CONTENT_AD))
            {
                analyticsVideoInitTrigger = ANALYTICS_STRINGS.TRIGGER_NITRO;
                AdController.ShowIncentivizedAd(HeyZapHandler.HEYZAP_CONTENT_AD, OnVideoWatched, OnHide, OnInitiatedAdWatchAnalytics);
            }
            else
            {
                GlobalScreenHolder.ShowToast(_VideoNotAvailable);
            }
        }
        else
        {
			buyNitroEventParameters.AddOrReplace(ANALYTICS_EVENT_PARAMETERS.CURRENCY_USED, ANALYTICS_STRINGS.NOTES.ToCustomStr());
            CBHAAnalyticsHandler.ReportUIButtonPress("NitroStore", "BuyButton:Notes");
            // A boost is added only when SpendNotes reports success; the failed branch still logs
            // the attempt with the unchanged total.
            if (MultiplayerModeHandler.SpendNotes(_Cost)) {
                Boosts++;
                buyNitroEventParameters.AddOrReplace(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO.ToCustomStr());
                buyNitroEventParameters.AddOrReplace(ANALYTICS_EVENT_PARAMETERS.TOTAL_COUNT, Boosts);
                _ImgNumBoosts.GetComponent<TransitionScale>().StartTransition(null);
                OnNitroBoughtWithNotesAnalytics(true, _Cost);
            }
            else {
                buyNitroEventParameters.AddOrReplace(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.YES.ToCustomStr());
                buyNitroEventParameters.AddOrReplace(ANALYTICS_EVENT_PARAMETERS.TOTAL_COUNT, Boosts);
                OnNitroBoughtWithNotesAnalytics(false, _Cost);
            }
			SimpleEventManager.NotifyEvent(GameEvents.MP_Buy_Nitro_Analytics, buyNitroEventParameters);
        }

        // Chooses the mode again from the new balance, which also applies the boost limit.
        // Example: with a limit of 3 and 2 boosts, a notes purchase gives 3 and the get button
        // becomes disabled. In video mode the ad has not finished yet, so OnVideoWatched applies
        // the limit again after its increment.
        int notes = MultiplayerModeHandler.GetNumberOfNotes();
        if (notes < _Cost)
            InitializeForVideo(Boosts);
        else
            Initialize(Boosts);
    }

	/// <summary>
	/// A completed watch adds one boost, plays the count animation and applies the limit; in both
	/// cases the pending buy event is sent.
	/// </summary>
	void OnVideoWatched(bool watchStatus)
    {
        if (watchStatus)
        {
            OnCompletedAdWatchAnalytics();
            Boosts++;
            buyNitroEventParameters.AddOrReplace(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO.ToCustomStr());
            buyNitroEventParameters.AddOrReplace(ANALYTICS_EVENT_PARAMETERS.TOTAL_COUNT, Boosts);
            _ImgNumBoosts.GetComponent<TransitionScale>().StartTransition(null);
            HandleBoostLimit(Boosts);
        }
        else
        {
			buyNitroEventParameters.AddOrReplace(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.YES.ToCustomStr());
			buyNitroEventParameters.AddOrReplace(ANALYTICS_EVENT_PARAMETERS.TOTAL_COUNT, Boosts);
        }
		SimpleEventManager.NotifyEvent(GameEvents.MP_Buy_Nitro_Analytics, buyNitroEventParameters);
    }

	/// <summary>
	/// Only a failure to show is handled here: the buy is logged as failed, a toast is shown, and
	/// the notes replay button is offered unless a free play remains.
	/// </summary>
	void OnHide(bool fetchStatus)
    {
        if(!fetchStatus)
        {
			buyNitroEventParameters.AddOrReplace(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.YES.ToCustomStr());
			buyNitroEventParameters.AddOrReplace(ANALYTICS_EVENT_PARAMETERS.TOTAL_COUNT, Boosts);
			SimpleEventManager.NotifyEvent(GameEvents.MP_Buy_Nitro_Analytics, buyNitroEventParameters);
            GlobalScreenHolder.ShowToast(_VideoNotAvailable);
            // When Play is showing because a free play remains, it is kept instead of being
            // replaced by the notes replay button.
            if(!_shouldFreePlay)
            {
                ShowButton(_BtnReplayNotes);
                _BtnReplayNotes.SetCaption(string.Format(_ReplayWithNotesText, _ReplayWithNotesCost));
            }
        }
    }

    /// <summary>
    /// Builds a single purchase record for one boost priced at cost, with FAILED set from success.
    /// </summary>
    void OnNitroBoughtWithNotesAnalytics(bool success, int cost)
    {
        Dictionary<ANALYTICS_EVENT_PARAMETERS, object> ArgParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>{ };

        ArgParameters.Add(ANALYTICS_EVENT_PARAMETERS.ITEM_BOUGHT, ANALYTICS_STRINGS.TRIGGER_NITRO.ToCustomStr());
        ArgParameters.Add(ANALYTICS_EVENT_PARAMETERS.ITEM_DESCRIPTION, "1 " + ANALYTICS_STRINGS.TRIGGER_NITRO.ToCustomStr());
        ArgParameters.Add(ANALYTICS_EVENT_PARAMETERS.ITEM_PRICE, cost);
        ArgParameters.Add(ANALYTICS_EVENT_PARAMETERS.CURRENCY_USED, ANALYTICS_STRINGS.THROUGH_NOTES.ToCustomStr());
        ArgParameters.Add(ANALYTICS_EVENT_PARAMETERS.SOURCE_SCREEN, ANALYTICS_SCREEN_NAMES.ADDA_INFO_SCREEN.ToCustomStr());

        if (success)
            ArgParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO.ToCustomStr());
        else
            ArgParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.YES.ToCustomStr());

        SimpleEventManager.NotifyEvent(GameEvents.Purchase_with_Ingame_Currency_Analytics, ArgParameters);
    }

    /// <summary>
    /// Notes mode: HideAll first turns off both icons so only the notes icon ends up active, and
    /// the caption shows the boost price.
    /// </summary>
    void Initialize(int boosts)
    {
        HideAll();

        _TxtGetBoost.text = _boostText + " " + _Cost;

        _ImgNotes.gameObject.SetActive(true);

        _videoState = false;

        HandleBoostLimit(_boosts);
    }

    /// <summary>
    /// Video mode: same steps as Initialize, but the caption ends in FREE and the video icon is
    /// shown.
    /// </summary>
    void InitializeForVideo(int boosts)
    {
        HideAll();

        _TxtGetBoost.text = _boostText + " FREE";

        _ImgVideo.gameObject.SetActive(true);

        _videoState = true;

        HandleBoostLimit(_boosts);
    }

    /// <summary>
    /// The comparison is at or above, so a count equal to the maximum already counts as full.
    /// </summary>
    void HandleBoostLimit(int boosts)
    {
        if (boosts >= _MaxAllowedBoosts)
        {
            _TxtDescription.text = _LimitReachedDesciption;
            _ImgNotesFill.color = _DisabledColor;
            _ImgVideoFill.color = _DisabledColor;
            _BtnGetBoost.SetEnabled(false);
        }
        else
        {
            _TxtDescription.text = _NormalDescription;
            _ImgNotesFill.color = _EnabledColorNotes;
            _ImgVideoFill.color = _EnabledColorVideo;
            _BtnGetBoost.SetEnabled(true);
        }
    }

    /// <summary>
    /// Resets the caption to its base text and hides both currency icons before a mode turns one
    /// back on.
    /// </summary>
    void HideAll()
    {
        _TxtGetBoost.text = _boostText;
        _ImgNotes.gameObject.SetActive(false);
        _ImgVideo.gameObject.SetActive(false);
    }

    /// <summary>
    /// The callback runs before the window closes; with no callback the window just closes.
    /// </summary>
    void SetCompleted(bool success, int boosts, bool didWatchAd, bool didSpendNotes)
    {
        if (_onCompleted != null)
            _onCompleted(success, boosts, didWatchAd, didSpendNotes);

        WindowRef.Close();
    }

    /// <summary>
    /// Hides all three start buttons first, so only the given one is visible.
    /// </summary>
    void ShowButton(Button buttons)
    {
        HideAllButtons();
        buttons.gameObject.SetActive(true);
    }

    void HideAllButtons()
    {
        _BtnReplayVideo.gameObject.SetActive(false);
        _BtnReplayNotes.gameObject.SetActive(false);
        _BtnPlay.gameObject.SetActive(false);
    }
}
