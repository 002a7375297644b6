/*
 * Lists the player's addas as panels in a scrolling control list, with the bot adda always added
 * first, and lets the player enter one, create one, join one by code or open the notes store. Show
 * opens the window and sets its close and focus callbacks, then calls RefreshControlList, which
 * clears the list and either fetches the server list through GetAddaList or, with no active
 * player, shows only the bot adda. CreateAddaPanelFromGist picks one panel state per adda through
 * an ordered chain of checks, and the click callbacks it gives those states lead to
 * OnAddaSelected, which fetches details and hands off to MultiplayerModeHandler. Create and join
 * are gated by IsAddaLimitReached, which counts the controls currently in the list, so both depend
 * on the list having been filled. Analytics parameter dictionaries are filled step by step, often
 * inside asynchronous callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.SignalR.Messages;
using GameAnalyticsSDK;
using PelviVex.Core.UI;
using PelviVex.Stock.UI;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// WindowRef looks up UIWindow with GetComponent, so this attribute keeps that component on the
/// same GameObject.
/// </summary>
[RequireComponent(typeof(UIWindow))]

public class AddaListingScreen : MonoBehaviour
{
	[SerializeField] AddaNotesButton _NoteButton;
	[SerializeField] AddaNotesStore _NotesStore;
	/// <summary>
	/// Every refresh path calls CleanupAllControls on this list before adding panels, and
	/// IsAddaLimitReached reads its control count.
	/// </summary>
	[SerializeField] ControlList _AddaList;
	[SerializeField] ScrollBar _ScrollBar;
	/// <summary>
	/// Both hint texts are switched together by ShowHintTexts; they are visible when offline or
	/// when no player id exists.
	/// </summary>
	[SerializeField] Text _TxtHintCreateAdda;
	[SerializeField] Text _TxtHintJoinAdda;
	[SerializeField] GameObject _createAddaButton;

	#region Messages to display for user
	[SerializeField] string _Message_Join = "Join Adda to compete\nwith your friends!";
	[SerializeField] string _Message_Invite = "No friends have joined yet.";
	[SerializeField] string _Message_PlayFirst = "Play to set a Score";
	[SerializeField] string _Message_Tutorial = "Walk through the tutorial";
	/// <summary>
	/// The [playername] and [score] tokens are replaced by FormatMessagePlayerName and
	/// FormatMessagePlayerScore; a text edited in the Inspector must keep these exact tokens or
	/// they show literally.
	/// </summary>
	[SerializeField] string _Message_On = "[playername] scored [score]";
	[SerializeField] string _Message_Missed = "You missed the\nprevious challenge!";
	[SerializeField] string _Message_Complete = "[challengetype] completed";
	/// <summary>
	/// The {0} placeholder is filled with _MaxAddaLimit through string.Format in the create and
	/// join handlers.
	/// </summary>
	[SerializeField] string _ErrorAddaLimitReached = "You are already part of {0} addas!";
	#endregion

	#region UnityEditor References
	// Reference to UI window component
	UIWindow WindowRef { get { if (_winRef == null) _winRef = GetComponent<UIWindow>(); return _winRef; } }
	/// <summary>
	/// Filled lazily by WindowRef on first access.
	/// </summary>
	UIWindow _winRef;

	// Adda API Manager to get details
	AddaAPIManager AddaApiManager { get { if (_addaApiManager == null) _addaApiManager = MultiplayerModeHandler.GetAddaAPIManager(); return _addaApiManager; } }
	/// <summary>
	/// Fetched lazily from MultiplayerModeHandler by AddaApiManager on first access.
	/// </summary>
	AddaAPIManager _addaApiManager;
	#endregion

	/// <summary>
	/// Set in Awake, so it points to the most recently awakened instance.
	/// </summary>
	public static AddaListingScreen _Instance;

	#region UnityAPI
	/// <summary>
	/// Registers a close callback that only runs Close; Show sets a callback that also runs the
	/// caller's closecallback.
	/// </summary>
	void Awake()
	{
		_NoteButton.SetOnClickCallback(OnBuyNotesButtonClicked);

		_Instance = this;

		WindowRef.SetOnCloseCallback(()=> {
			Close ();
		});
	}
	#endregion


	/// <summary>
	/// With a non-null history the window is shown through ShowWithHistory; otherwise it is shown
	/// plainly.
	/// </summary>
	public void Show(System.Action closecallback, UIWindow[] history = null)
	{
		if (history != null) {
			WindowRef.ShowWithHistory (history);
		} else {
			WindowRef.Show ();
		}

		// Close runs before closecallback, so the list is cleared and the mode selector re-enabled
		// before the caller reacts.
		WindowRef.SetOnCloseCallback(()=> {
			Close ();
			closecallback();
		});

		//Show While creating Player and on 1st time Create addas
		BheemDaAddaManager.AddPlayer();

		// On each focus the list scrolls back to the top, and scroll changes are sent to the
		// scroll bar only while the bar is active in the hierarchy.
		WindowRef.SetOnFocusCallback (() => {
			_AddaList.SetScrollPosition(0);
			_AddaList.SetOnScrollCallback (s=>{
				if (_ScrollBar.gameObject.activeInHierarchy) {_ScrollBar.SetScroll (s);}
			});
			CheckIfTheCreateButtonNeedsAnimation();
		});

		// RefreshControlList does nothing unless WindowRef reports this window as current.
		RefreshControlList();
	}

	void ShowHintTexts(bool state)
	{
		_TxtHintCreateAdda.gameObject.SetActive (state);
		_TxtHintJoinAdda.gameObject.SetActive (state);
	}

	/// <summary>
	/// Offline, only the bot adda panel is built, with hints and the no-internet error; online, the
	/// server list is requested.
	/// </summary>
	void GetAddaList()
	{
		if (!InternetConnectionHandler.HasInternetConnection()) {
			CreateAddaPanelFromGist (BheemDaAddaManager.GetGist());

			ShowHintTexts(true);
			MultiplayerModeHandler.ShowNoInternetError();
			return;
		}

		// The loader is shown only while the window is active, but the callback below hides it in
		// every case.
		if (WindowRef.isActiveAndEnabled)
			MultiplayerModeHandler.ShowLoadingScreen(true);

		// On error the toast is shown and the list stays as RefreshControlList left it, with no
		// panels.
		AddaApiManager.ListAddas((err, list) => {
			// Hide loader
			MultiplayerModeHandler.ShowLoadingScreen(false);

			// if there was an error
			if (err != null) {
				GlobalScreenHolder.ShowToast(err);
				return;
			}

			//Cleanup control List
			if (_AddaList != null)
				_AddaList.CleanupAllControls ();


			// Bot Adda first
			CreateAddaPanelFromGist(BheemDaAddaManager.GetGist());

			// Create control for each adda
			list.ForEach(CreateAddaPanelFromGist);

			// The scroll bar is hidden first and shown again only when the list reports that it
			// needs scrolling.
			_ScrollBar.gameObject.SetActive (false); // enabling scroll bar when needed
			if (_AddaList.ShouldShowScroll ()) {
				_ScrollBar.gameObject.SetActive (true);
			}
		});
	}
	/// <summary>
	/// addaState is both the ADDA_STATE analytics value and the state passed to ShowAdda; FAILED
	/// starts as NO and is replaced on each failure path.
	/// </summary>
	private void OnAddaSelected (string id, string addaState)
	{
		var eventParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS,object> ();
		eventParameters.Add (ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO.ToCustomStr ());
		eventParameters.Add (ANALYTICS_EVENT_PARAMETERS.ADDA_STATE, addaState);
		// Offline, the failure is reported and the method returns before the list is cleared, so
		// the panels stay visible.
		if(!InternetConnectionHandler.HasInternetConnection())
		{
			eventParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO_INTERNET_CONNECTION.ToCustomStr ());
			SimpleEventManager.NotifyEvent (GameEvents.MP_Listing_Enter_Adda_Analytics, eventParameters);
			MultiplayerModeHandler.ShowNoInternetError();
			return;
		}

		// Only the bot adda id is reported as BotAdda; every other id counts as NonBotAdda.
		if (id == BheemDaAddaManager.BHEEM_DA_ADDA_ID) {
			CBHAAnalyticsHandler.ReportUIButtonPress ("AddaListingScreen", "ClickAdda:BotAdda");
		} else {
			CBHAAnalyticsHandler.ReportUIButtonPress ("AddaListingScreen", "ClickAdda:NonBotAdda");
		}	


		//Cleanup controlList
		if (_AddaList != null)
			_AddaList.CleanupAllControls ();

		// Show loading screen
		MultiplayerModeHandler.ShowLoadingScreen(true);
		// The list was cleared just before this request, so the error path calls
		// RefreshControlList to rebuild it before showing the toast.
		AddaApiManager.GetAddaDetails(id, (err, addaDetails) =>
		{				
			if (err != null) {
				MultiplayerModeHandler.ShowLoadingScreen(false);
				eventParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.REQUEST_FAILED.ToCustomStr ());
				SimpleEventManager.NotifyEvent (GameEvents.MP_Listing_Enter_Adda_Analytics, eventParameters);
				RefreshControlList ();
				GlobalScreenHolder.ShowToast (err);
				return;
			}


			// Copies the listed fields from addaDetails into eventParameters through the ref
			// argument before the success event is sent.
			BraleLiaAnalyticsHandler.AddCommonAddaParameters (
				new List<ANALYTICS_EVENT_PARAMETERS> () { 
					ANALYTICS_EVENT_PARAMETERS.ADDA_CODE,
					ANALYTICS_EVENT_PARAMETERS.ADDA_NAME,
					ANALYTICS_EVENT_PARAMETERS.CHALLENGE_TYPE,
					ANALYTICS_EVENT_PARAMETERS.CHALLENGE_ACTIVE,
					ANALYTICS_EVENT_PARAMETERS.CHALLENGE_REMAINING_TIME,
					ANALYTICS_EVENT_PARAMETERS.MP_RANK,
					ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_PLAYERS},
				ref eventParameters, 
				addaDetails);
			SimpleEventManager.NotifyEvent (GameEvents.MP_Listing_Enter_Adda_Analytics, eventParameters);
			MultiplayerModeHandler.ShowAdda (addaDetails, addaState, null);
		});
	}

	/// <summary>
	/// The checks run in a fixed order and the first match wins: tutorial pending (bot adda only),
	/// invite (challenge inactive), join, challenge complete, refreshing (time up), missed, first
	/// score, and challenge on.
	/// </summary>
	void CreateAddaPanelFromGist(AddaAPIModel.Gist adda)
	{
		var userPics = GetParticipantPicUrls (adda.Participants);

		// Reuse an existing control
		var addaButton = _AddaList.AddControl().GetComponent<AddaListPanel>();

		// Init the control with information
		addaButton.InitAddaDetails (adda.AddaCode, userPics, adda.ChallengeType, adda.AddaID);

		// The < comparison relies on the enum order, so every tutorial state before
		// ShownCompletionCard counts as pending.
		if (adda.AddaID == BheemDaAddaManager.BHEEM_DA_ADDA_ID && AddaTutorialStateManager.PokeTutorialState < PokeTutorialStates.ShownCompletionCard) {
			addaButton.SetStateTutorialPending (
				_Message_Tutorial,
				() => 
				{
					OnAddaSelected (adda.AddaID, "Beat");
					SimpleEventManager.NotifyEvent (GameEvents.Show_bheem_adda_from_listing_ftue, MultiplayerModeHandler.GetNumberOfAddas ());
				});						
		} 
		// If challenge not active
		else if(!adda.IsChallengeActive)
		{
			// This branch also applies to the bot adda once its tutorial is past and its challenge
			// is inactive.
			addaButton.SetStateInvite (
				_Message_Invite,
				() => {
					OnAddaSelected (adda.AddaID, "Invite");
				});
		}
		// If adda is not the bot adda, and user has not entered the adda even once
		// OR state unknown and has joined
		else if(adda.AddaID != BheemDaAddaManager.BHEEM_DA_ADDA_ID && MultiplayerModeHandler.HasPlayerJoinedButNotEnteredAdda(adda.AddaID))
		{
			addaButton.SetStateJoin (
				_Message_Join,
				() => {
					OnAddaSelected (adda.AddaID, "Join");
				});
		}
		else if (MultiplayerModeHandler.GetLastChallengePlayedIID(adda.AddaID) != null && adda.AddaID != BheemDaAddaManager.BHEEM_DA_ADDA_ID && MultiplayerModeHandler.GetLastChallengePlayedIID(adda.AddaID) == adda.LastChallengeIID) 
		{
			addaButton.SetStateChallengeComplete(
				_Message_Complete,
				adda.ChallengeType,
				adda.Participants.Count,
				() => {
					OnAddaSelected (adda.AddaID, "Claim");
				});
		}
		else
		{
			// If challenge already complete
			var timeRemaining = AddaAPIUtils.GetTimeRemainingFromTS(adda.ServerTimeAtSynch, adda.ClientTimeAtSynch, adda.EndTS);
			// When no time remains, the panel shows the refreshing state with no click callback,
			// and the later checks are skipped.
			if (timeRemaining <= 0) {
				addaButton.SetStateRefreshingChallenge();
				return;
			}

			var lastPlayedChallengeIID = MultiplayerModeHandler.GetLastChallengePlayedIID(adda.AddaID);
			// The lastPlayedChallengeIID read here can be null, which HasChallengeBeenMissed
			// treats as not missed.
			if (HasChallengeBeenMissed(adda,lastPlayedChallengeIID)) {
				addaButton.SetStateChallengeMissed(_Message_Missed, timeRemaining, adda.ChallengeType, adda.Participants.Count,
					() => {
						OnAddaSelected (adda.AddaID, "Missed");
					});
			}
			// Check if anyone scored yet
			else if(HasNobodyScoredYet(adda))
			{
				addaButton.SetStateChallengeFirst(
					_Message_PlayFirst,
					timeRemaining,
					() => {
						OnAddaSelected (adda.AddaID, "SetScore");
					});				
			}
			else
			{
				// HasNobodyScoredYet was false, so Participants has at least one entry here; the
				// highest score is taken over all participants, whatever challenge each last
				// played.
				var participantWithHighestScore = GetParticipantWithHighestScore (adda.Participants);
				var displayMessage = FormatMessagePlayerName (_Message_On, participantWithHighestScore.GivenName);
				displayMessage = FormatMessagePlayerScore (displayMessage, participantWithHighestScore.Score);

				addaButton.SetStateChallengeOn(
					displayMessage,
					timeRemaining,
					() => {
						OnAddaSelected (adda.AddaID, "Beat");
					});
			}
		}
	}

	/// <summary>
	/// Requires a non-empty list, since participants[0] throws on an empty one. The strict &gt;
	/// keeps the earliest on ties: scores 5, 9, 9 return the second participant.
	/// </summary>
	AddaAPIModel.GistParticipant GetParticipantWithHighestScore (List<AddaAPIModel.GistParticipant> participants)
	{
		var highestParticipant = participants [0];
		var highestScore = highestParticipant.Score;
		participants.ForEach (p => {
			if (p.Score > highestScore) {
				highestParticipant = p;
				highestScore = highestParticipant.Score;
			}});
		return highestParticipant;
	}

	string FormatMessagePlayerName (string message, string name)
	{
		return message.Replace ("[playername]", name);
	}
	string FormatMessagePlayerScore (string message, long score)
	{
		// Concatenating with "" turns the long into its decimal text, so 1200 becomes "1200".
		return message.Replace ("[score]", score + "");
	}
	/// <summary>
	/// If MultiplayerModeHandler has no name for the type, the message comes back unchanged with
	/// its token still in place.
	/// </summary>
	string FormatMessageChallengeType (string message, AddaChallengeType type)
	{
		var typestring = MultiplayerModeHandler.GetChallengeNameForType (type);
		if (typestring == null)		return message;
		return message.Replace ("[challengetype]", typestring );
	}
	/// <summary>
	/// Missed means the player has played a challenge here that is neither the last nor the current
	/// one. For example, last played "A", LastChallengeIID "B" and ChallengeIID "C" give true,
	/// while a null last played gives false.
	/// </summary>
	bool HasChallengeBeenMissed (AddaAPIModel.Gist gist, string lastChallengePlayedIID)
	{
		if (lastChallengePlayedIID == null) return false;
		if (lastChallengePlayedIID == gist.LastChallengeIID) return false;
		if (lastChallengePlayedIID == gist.ChallengeIID) return false;
		return true;
	}
	/// <summary>
	/// True when no participant's last played challenge is the current one; an empty participant
	/// list also gives true.
	/// </summary>
	bool HasNobodyScoredYet (AddaAPIModel.Gist gist)
	{
		return gist.Participants.TrueForAll (p =>
			p.LastChallengeIIDPlayed != gist.ChallengeIID);
	}

	/// <summary>
	/// The returned array keeps participant order, and the lambda advances the captured cnt as the
	/// index.
	/// </summary>
	string[] GetParticipantPicUrls(List<AddaAPIModel.GistParticipant> participants)
	{
		var urls = new string[participants.Count];

		var cnt = 0;
		participants.ForEach (p => urls[cnt++] = p.JpgUrl);

		return urls; 
	}
	/// <summary>
	/// Stops the create button animation, returns control to the mode selector, records the listing
	/// screen as the source for that screen, and clears the panels.
	/// </summary>
	public void Close()
	{
		StopAnimatingCreateButton ();
		MultiplayerModeHandler.EnableModeSelectorElements();
		AddaModeSelectorScreen._SourceScreen = ANALYTICS_SCREEN_NAMES.ADDA_LISTING_SCREEN;
		CBHAAnalyticsHandler.ReportScreen ("ModeSelector");
		if (_AddaList != null)
			_AddaList.CleanupAllControls ();
	}

	public void OnBackButtonClicked()
	{
		CBHAAnalyticsHandler.ReportUIButtonPress ("AddaListingScreen", "Back");
		WindowRef.Close ();
	}

	/// <summary>
	/// The limit excludes the bot adda, which IsAddaLimitReached adds back.
	/// </summary>
	static int _MaxAddaLimit = 3;

	public bool IsAddaLimitReached () {
		// With a limit of 3, the check is true at 4 or more controls, the bot adda plus three
		// others. It counts only the panels currently listed.
		if (_AddaList.NumControlsInList >= (_MaxAddaLimit + 1)) { //So because we know Bot Adda always exists.
			return true;
		}
		return false;
	}

	/// <summary>
	/// At the limit, a toast and a MAX_ADDA_LIMIT event are sent and creation does not start.
	/// </summary>
	public void OnCreateButtonClicked () {
		CBHAAnalyticsHandler.ReportUIButtonPress ("AddaListingScreen", "CreateAdda");
		if (IsAddaLimitReached ()) {
			GlobalScreenHolder.ShowToast (string.Format (_ErrorAddaLimitReached, _MaxAddaLimit));
			SimpleEventManager.NotifyEvent (GameEvents.MP_Listing_Screen_Create_Adda_Button_Analytics, 
				new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> () { 
					{ ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.MAX_ADDA_LIMIT.ToCustomStr () }
				});
			return;
		}

		// The button event records whether the device was online, but creation starts in both
		// cases.
		if (InternetConnectionHandler.HasInternetConnection ()) {
			SimpleEventManager.NotifyEvent (GameEvents.MP_Listing_Screen_Create_Adda_Button_Analytics, 
				new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> () { 
					{ ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO.ToCustomStr () }
				});
		} else {
			SimpleEventManager.NotifyEvent (GameEvents.MP_Listing_Screen_Create_Adda_Button_Analytics, 
				new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> () { 
					{ ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO_INTERNET_CONNECTION.ToCustomStr () }
				});
		}
		Dictionary<ANALYTICS_EVENT_PARAMETERS, object> eventParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();
		// Just to Report the func start if user wants to create adda.
		bool profileAlreadyExists = !string.IsNullOrEmpty(MultiplayerModeHandler.GetActivePlayerId());
		eventParameters.Add (ANALYTICS_EVENT_PARAMETERS.NUM_OTHER_ADDA , MultiplayerModeHandler.GetNumberOfAddas ());

		MultiplayerModeHandler.StartAddaCreationProcess((done, details)=> {
			eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.SOURCE_SCREEN, ANALYTICS_SCREEN_NAMES.ADDA_LISTING_SCREEN.ToCustomStr());
			// With no id before and an id afterwards, PROFILE_CREATED is YES; every other
			// combination records NO.
			bool profileCreatedIfNotAlready = !string.IsNullOrEmpty(MultiplayerModeHandler.GetActivePlayerId());
			if(profileAlreadyExists)
				eventParameters.Add (ANALYTICS_EVENT_PARAMETERS.PROFILE_CREATED, ANALYTICS_STRINGS.NO.ToCustomStr ());
			else if(profileCreatedIfNotAlready)
				eventParameters.Add (ANALYTICS_EVENT_PARAMETERS.PROFILE_CREATED, ANALYTICS_STRINGS.YES.ToCustomStr ());
			else
				eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.PROFILE_CREATED, ANALYTICS_STRINGS.NO.ToCustomStr ());

			if (done) {
				eventParameters.Add (ANALYTICS_EVENT_PARAMETERS.ADDA_CODE, details.AddaCode);
				eventParameters.Add (ANALYTICS_EVENT_PARAMETERS.ADDA_NAME, details.AddaName);
				eventParameters.Add (ANALYTICS_EVENT_PARAMETERS.CHALLENGE_TYPE, details.CurrentChallenge.Type.ToString ());
				SimpleEventManager.NotifyEvent (GameEvents.MP_Create_Adda_Success_Analytics, eventParameters);
				CBHAAnalyticsHandler.ReportScreen ("AddaCreateSuccess");
				if (_AddaList != null)
					_AddaList.CleanupAllControls ();
				MultiplayerModeHandler.ShowNewAddaSummary (details);

				// The creator flag and its design event are set only the first time the player
				// creates or joins any adda.
				if (!MultiplayerModeHandler.HasPlayerEverCreatedOrJoinedAdda()) {
					MultiplayerModeHandler.SetPlayerCreater();
					GameAnalytics.NewDesignEvent ("Adda:AddaCreater");
				}
				
				MultiplayerModeHandler.SetUserToCreatorOfAdda(details.AddaID);
			} else {
				// Connectivity is checked again when the callback runs, to choose between
				// NO_INTERNET_CONNECTION and REQUEST_FAILED.
				if(!InternetConnectionHandler.HasInternetConnection()) {
					eventParameters.Add (ANALYTICS_EVENT_PARAMETERS.REASON, ANALYTICS_STRINGS.NO_INTERNET_CONNECTION.ToCustomStr ());
				} else {
					eventParameters.Add (ANALYTICS_EVENT_PARAMETERS.REASON, ANALYTICS_STRINGS.REQUEST_FAILED.ToCustomStr ());
				}
				SimpleEventManager.NotifyEvent (GameEvents.MP_Create_Adda_Failure_Analytics, eventParameters);
			}
		});

		// Runs right after the creation process starts, without waiting for its callback.
		StopAnimatingCreateButton();
	}

	/// <summary>
	/// Uses the same limit gate and button analytics as OnCreateButtonClicked.
	/// </summary>
	public void OnJoinButtonClicked()
	{
		CBHAAnalyticsHandler.ReportUIButtonPress ("AddaListingScreen", "JoinAdda");
		if (IsAddaLimitReached ()) {
			GlobalScreenHolder.ShowToast (string.Format (_ErrorAddaLimitReached, _MaxAddaLimit));
			SimpleEventManager.NotifyEvent (GameEvents.MP_Listing_Screen_Join_Adda_Button_Analytics, 
				new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> () { 
					{ ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.MAX_ADDA_LIMIT.ToCustomStr () }
				});
			return;
		}

		if (InternetConnectionHandler.HasInternetConnection ()) {
			SimpleEventManager.NotifyEvent (GameEvents.MP_Listing_Screen_Join_Adda_Button_Analytics, 
				new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> () { 
					{ ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO.ToCustomStr () }
				});
		} else {
			SimpleEventManager.NotifyEvent (GameEvents.MP_Listing_Screen_Join_Adda_Button_Analytics, 
				new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> () { 
					{ ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO_INTERNET_CONNECTION.ToCustomStr () }
				});
		}
		// One dictionary is shared by every step below, so values are set with AddOrReplace and
		// later steps overwrite earlier ones.
		Dictionary<ANALYTICS_EVENT_PARAMETERS, object> eventParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();
		var profileAlreadyExists = !string.IsNullOrEmpty(MultiplayerModeHandler.GetActivePlayerId());

		// Holds the join step so it can run either directly or after a new player registers, and
		// records PROFILE_CREATED by comparing with the snapshot taken before input.
		System.Action<string> joinAdda = (ac => 
			MultiplayerModeHandler.StartJoinAddaProcess(ac, (done, details) =>
		{
			var profileCreatedIfNotAlready = !string.IsNullOrEmpty(MultiplayerModeHandler.GetActivePlayerId());
			if(profileAlreadyExists)
				eventParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.PROFILE_CREATED, ANALYTICS_STRINGS.NO.ToCustomStr ());
			else if(profileCreatedIfNotAlready)
				eventParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.PROFILE_CREATED, ANALYTICS_STRINGS.YES.ToCustomStr ());
			else
				eventParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.PROFILE_CREATED, ANALYTICS_STRINGS.NO.ToCustomStr ());
			if (done) {											
				BraleLiaAnalyticsHandler.AddCommonAddaParameters (
					new List<ANALYTICS_EVENT_PARAMETERS> () {
						ANALYTICS_EVENT_PARAMETERS.ADDA_NAME,
						ANALYTICS_EVENT_PARAMETERS.CHALLENGE_TYPE,
						ANALYTICS_EVENT_PARAMETERS.CHALLENGE_ACTIVE,
						ANALYTICS_EVENT_PARAMETERS.CHALLENGE_REMAINING_TIME,
						ANALYTICS_EVENT_PARAMETERS.MP_RANK,
						ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_PLAYERS},
					ref eventParameters,
					details);
				SimpleEventManager.NotifyEvent (GameEvents.MP_Listing_Join_Success_Analytics, eventParameters);
				if (_AddaList != null) {
					_AddaList.CleanupAllControls ();
				}

				// Runs after the list is cleared, and only when the join succeeded.
				MultiplayerModeHandler.JoinDoneWithStack(details);
			}
		}));


		// A null code ends the flow without any analytics event.
		MultiplayerModeHandler.GetAddaCodeFromInput(addaCode => {
			// if no code was provided
			if(addaCode == null) return;
			eventParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.ADDA_CODE, addaCode);
				
			MultiplayerModeHandler.CanJoinAdda(addaCode, state =>  
			{
				switch(state)
				{
					case AddaAPIManager.eCanJoinCode.awesome:
					{
						var playerid = MultiplayerModeHandler.GetActivePlayerId();
						// Without a player id, registration runs first, and the join happens only
						// after registration succeeds and the first callback of the profile
						// summary runs.
						if(playerid == null)
						{
							MultiplayerModeHandler.StartUserRegistrationProcess(done => {
								if(done){
									MultiplayerModeHandler.ShowNewPlayerProfileSummary(()=>{
										joinAdda(addaCode);
									}, ()=>{});
								}
							}, null);
						}
						else
						{
							joinAdda(addaCode);
						}
						break;
					}
					// Each failure case records its reason and PROFILE_CREATED as NO before the
					// failure event.
					case AddaAPIManager.eCanJoinCode.invalid_code:
						eventParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.REASON, ANALYTICS_STRINGS.WRONG_CODE.ToCustomStr ());
						eventParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.PROFILE_CREATED, ANALYTICS_STRINGS.NO.ToCustomStr ());
						SimpleEventManager.NotifyEvent (GameEvents.MP_Listing_Join_Failure_Analytics, eventParameters);
						break;
					case AddaAPIManager.eCanJoinCode.adda_full:
						eventParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.REASON, ANALYTICS_STRINGS.ADDA_FULL.ToCustomStr());
						eventParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.PROFILE_CREATED, ANALYTICS_STRINGS.NO.ToCustomStr ());
						SimpleEventManager.NotifyEvent (GameEvents.MP_Listing_Join_Failure_Analytics, eventParameters);
						break;
					// A failed call is reported as NO_INTERNET_CONNECTION when offline and as
					// REQUEST_FAILED otherwise.
					case AddaAPIManager.eCanJoinCode.call_fail:
						if(InternetConnectionHandler.HasInternetConnection()) {
							eventParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.REASON, ANALYTICS_STRINGS.REQUEST_FAILED.ToCustomStr ());
						} else {
							eventParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.REASON, ANALYTICS_STRINGS.NO_INTERNET_CONNECTION.ToCustomStr ());
						}
						eventParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.PROFILE_CREATED, ANALYTICS_STRINGS.NO.ToCustomStr ());
						SimpleEventManager.NotifyEvent (GameEvents.MP_Listing_Join_Failure_Analytics, eventParameters);
						break;
				}
			});
		}, null);
		StopAnimatingCreateButton ();
	}

	/// <summary>
	/// Returns early unless this is the current window, so the focus and pause handlers do not
	/// rebuild a hidden screen.
	/// </summary>
	public void RefreshControlList()
	{
		if (!WindowRef.IsCurrentWindow ())
			return;
		
		_NoteButton.SetNotes(MultiplayerModeHandler.GetNumberOfNotes(), false);

		// Once the tutorial is complete, a bot adda details request is sent and its result is
		// ignored.
		if (AddaTutorialStateManager.PokeTutorialState == PokeTutorialStates.Complete) {
			BheemDaAddaManager.GetAddaDetails((err, det) => {});
		}
		
		//Cleanup controlList
		_AddaList.CleanupAllControls ();

		ShowHintTexts(false);

		// With a player id the list comes from GetAddaList, which clears it again in its own
		// callback; without one only the bot adda panel and hints are shown.
		if (MultiplayerModeHandler.GetActivePlayerId() != null) {
			GetAddaList ();
		} else {
			ShowHintTexts(true);
			CreateAddaPanelFromGist (BheemDaAddaManager.GetGist());
			_ScrollBar.gameObject.SetActive (false); // enabling scroll bar when needed
		}
		// Runs right away, even while the list request is still pending.
		CheckIfTheCreateButtonNeedsAnimation();
	}

	public void OnRefreshButtonClicked()
	{
		CBHAAnalyticsHandler.ReportUIButtonPress ("AddaListingScreen", "Refresh");
		RefreshControlList ();
	}

	public void OnBuyNotesButtonClicked()
	{
		CBHAAnalyticsHandler.ReportUIButtonPress ("AddaListingScreen", "BuyNotes");
		CBHAAnalyticsHandler.ReportScreen ("NotesStore");
		var eventParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS,object> ();
		eventParameters.Add (ANALYTICS_EVENT_PARAMETERS.SOURCE_SCREEN, ANALYTICS_SCREEN_NAMES.ADDA_LISTING_SCREEN.ToCustomStr ());
		SimpleEventManager.NotifyEvent (GameEvents.MP_Note_Store_Enter_Analytics, eventParameters);
		// On success the notes count is set again, with true instead of the false used in
		// RefreshControlList.
		_NotesStore.Show(success =>{
			if(success)
			{
				_NoteButton.SetNotes(MultiplayerModeHandler.GetNumberOfNotes(), true);
			}
		}, ANALYTICS_SCREEN_NAMES.ADDA_LISTING_SCREEN, null);
	}

	/// <summary>
	/// Refreshes when focus is lost, because status is false then.
	/// </summary>
	void OnApplicationFocus (bool status)
	{
		if (!status) {
			RefreshControlList ();
		}
	}

	/// <summary>
	/// Refreshes when the application resumes.
	/// </summary>
	void OnApplicationPause(bool status)
	{
		if(!status) // Pause OFF
			RefreshControlList();
	}

	/// <summary>
	/// The create button animates until the player has created or joined an adda.
	/// </summary>
	void CheckIfTheCreateButtonNeedsAnimation()
	{
		if (!MultiplayerModeHandler.HasPlayerEverCreatedOrJoinedAdda()) {
			StartAnimatingCreateButton ();
		} else {
			StopAnimatingCreateButton ();
		}
	}

	/// <summary>
	/// An Animation component is optional; without one nothing plays.
	/// </summary>
	void StartAnimatingCreateButton()
	{
		var anim = _createAddaButton.GetComponent<Animation> ();
		if (anim != null) {
			anim.Play ();
		}
	}

	void StopAnimatingCreateButton()
	{
		var anim = _createAddaButton.GetComponent<Animation> ();
		if (anim != null && anim.isPlaying) {
			anim.Stop ();
			// Rewinds the default clip to its start so the next Play begins from the first frame.
			anim[anim.clip.name].time = 0;
		}
	}
}
