/*
 * Drives one adda's info window: it shows the participants of the current or last challenge in
 * ranked panels, a countdown to the challenge end, the pokes each participant holds, and the Play,
 * notes, poke and invite actions. Show stores the details, API manager and player id, then
 * registers a focus callback that rebuilds everything through InitializeAddaInfo. RefreshDetails
 * refetches the details from AddaAPIManager and then runs a follow-up, such as starting a
 * challenge, applying a sent poke or showing the winner screen. Pokes pass through a shared queue
 * that PlayPokeAnimations plays one at a time on the single PokeIconAnimator, and the same chain
 * steps a guided tutorial through PokeTutorialStates for the adda with id
 * BheemDaAddaManager.BHEEM_DA_ADDA_ID. A per-adda epoch kept in PlayerPrefs splits the pokes on
 * the player into ones already seen and new ones that are animated.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelviVex.Core.UI;

/// <summary>
/// UIWindow is required because WindowRef fetches it with GetComponent, and every show, close and
/// back-button change goes through it.
/// </summary>
[RequireComponent(typeof(UIWindow))]
public class AddaInfoScreen : MonoBehaviour
{
    /// <summary>
    /// Upper bound on pokes per opponent panel; AddPokesToPanel adds an empty, tappable slot only
    /// while the receiver holds fewer than this many pokes.
    /// </summary>
    private const int MAX_NUMBER_OF_POKES = 2;

    [SerializeField] private AddaNotesButton _NoteButton;
    [SerializeField] private Text _TxtAddaName;
    [SerializeField] private Text _TxtAddaCode;
    [SerializeField] private Text _TxtAddaTime;
    [SerializeField] private Text _TxtChallengeEnds;
    [SerializeField] private Text _TxtChallengeComplete;
    [SerializeField] private GameObject _PlayButton;
    [SerializeField] private Button _LeaveButton;
    [SerializeField] private Button _BackButton;
    [SerializeField] private GameObject _NextChallengeButton;
    [SerializeField] private PokeIconAnimator _PokeIconAnimObj;
    [SerializeField] private AddaPokeStore _PokeStore;
    [SerializeField] private AddaBoostStore _BoostStore;
    [SerializeField] private AddaNotesStore _NotesStore;
    [SerializeField] private AddaChallengeIconDropper _ChallengeIconHolder;
    [SerializeField] private AddaWinnerScreen _WinnerIsScreen;
    [SerializeField] private GameObject _ChallengeResetScreen;
    [SerializeField] private GameObject _TutorialOverlayScreen;
    [SerializeField] private Text _TutorialOverlayText;
    /// <summary>
    /// Seconds before the challenge end at which the countdown greys out Play with
    /// ChallengeAboutToResetText; with the default 120, a tick reporting 119 s left disables it.
    /// </summary>
    [SerializeField] private int _DisableTimeBeforeChallengeReset = 120;
    
    [SerializeField] private string _TutorialGivePokeText = "Send a poke to someone";
    [SerializeField] private string _TutorialNowPlayText = "Now that you have received the poke , its time to play !";
    [SerializeField] private string InvitePeopleToastText = "Invite at least one friend to begin playing in the Adda";
    [SerializeField] private string ChallengeAboutToResetText = "Oops too late ! Play in the next challenge";
    [SerializeField] private string MaxPokesReached = "No more pokes allowed on this participant";
    
    /// <summary>
    /// Winner screen appears after this amount of seconds
    /// </summary>
    [SerializeField] private float _WinnerWaitTime;

    /// <summary>
    /// Applied by InitializeAddaInfo and RefreshInfoScreen to the picture on panel 0, which holds
    /// the top-ranked participant because panels are filled in sorted order.
    /// </summary>
    [SerializeField] private Color _WinnerHighlight;
    /// <summary>
    /// Colors the local player's panel; it is set after SetupPlayerInfo has reset every panel to
    /// _NonPlayerHighlight.
    /// </summary>
    [SerializeField] private Color _PlayerHighlight;
    [SerializeField] private Color _NonPlayerHighlight;

    /// <summary>
    /// Maps each PokeType to its icon; GetPokeIconFor takes the first matching entry and returns
    /// null for a type with no entry.
    /// </summary>
    [SerializeField] private AddaInfoScreenStructs.AddaInfoScreenPokeTypeConfig[] _PokeConfig;

    /// <summary>
    /// Panels in rank order: index i shows the participant ranked i+1, and panels beyond the
    /// participant count are blanked with no player id.
    /// </summary>
    [SerializeField] private AddaPlayerPanel[] _PlayerPanels;

    private UIWindow _winRef;
    private AddaAPIManager _addaApiManagerRef;
    private AddaAPIModel.Details _addaDetails;
    private String _PlayerID;
    /// <summary>
    /// Pending poke animations; PlayPokeAnimations always takes the last entry, so the most
    /// recently queued poke plays first.
    /// </summary>
    private List<AddaInfoScreenStructs.PokeAnimationConfig> _pokeAnimQueue = new List<AddaInfoScreenStructs.PokeAnimationConfig>();
    /// <summary>
    /// True while an animation chain is running; it stops a second chain from starting on the
    /// shared PokeIconAnimator.
    /// </summary>
    private bool _playingPokes;
    /// <summary>
    /// Set while a Play-triggered refresh is in flight, so a focus event during that time skips the
    /// full rebuild once.
    /// </summary>
    private bool _onPlayClicked;
    /// <summary>
    /// Cleared whenever the running layout is built and set again on each countdown tick;
    /// OnPlayButtonClicked starts nothing while it is false.
    /// </summary>
    private bool _isPlayButtonActive;
    private string _isPlayButtonDisabledReason;
    /// <summary>
    /// Real-time stamp of the last disabled-Play toast, used to show at most one such toast every
    /// two seconds.
    /// </summary>
    private float _lastTimeShown;
    /// <summary>
    /// Handle of the running countdown coroutine, kept so StartCountDown can stop the old one
    /// before it starts another.
    /// </summary>
    private Coroutine _countDownRoutine;

    /// <summary>
    /// Installed as the window's back-button intercept handler whenever back navigation is allowed.
    /// </summary>
    public void OnBackButtonClicked()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("AddaInfoScreen", "Back");
        CloseAddaInfoScreen();
    }

    /// <summary>
    /// PlayerPrefs key prefix; the adda id is appended so each adda keeps its own last-seen server
    /// epoch.
    /// </summary>
    private static string LAST_ADDA_UPDATE_SERVER_TIME = "KEY_ADDA_LAST_UPDATE_TIME_";

    /// <summary>
    /// Animations and coroutines are cancelled before the close, so no poke or countdown callback
    /// acts on the closed window; the listing is refreshed afterwards.
    /// </summary>
    private void CloseAddaInfoScreen()
    {
        CBHAAnalyticsHandler.ReportScreen("AddaListingScreen");
        CancelAllPokeAnimations();
        StopAllCoroutines();
        WindowRef.Close();
        MultiplayerModeHandler.RefreshAddaListing();
    }

    /// <summary>
    /// Starts a challenge only after refetching the details, so the challenge entered matches the
    /// server state rather than what was on screen. A tap on an inactive Play only explains itself
    /// through PlayButtonDisabledAndClicked.
    /// </summary>
    public void OnPlayButtonClicked()
    {
        if (!InternetConnectionHandler.HasInternetConnection())
        {
            MultiplayerModeHandler.ShowNoInternetError();
            return;
        }

        if (!_isPlayButtonActive)
        {
            PlayButtonDisabledAndClicked();
            return;
        }
        
        // Raised before the refresh so a focus event while the loading screen is up does not
        // rebuild the screen; the callback clears it again at its end.
        _onPlayClicked = true;

        // Before we start the game we should refresh and retreive latest adda details
        // on which we will base the challenge
        RefreshDetails(() =>
        {
            // init challenge - redirect to nitro store
            if (IsChallengeFirstTimePlay(_addaDetails))
            {
                // The free-play counter is reset only on the first play of this challenge IID;
                // replays keep counting.
                MultiplayerModeHandler.ResetNumFreePlaysExceededForChallenge(_addaDetails.AddaID);
            }

            // nitro = boosts
            int boosts = _BoostStore.Boosts;
            // The store opens with at least the default boost count, e.g. a stored 0 becomes
            // GetDefaultNumberOfBoosts().
            if (boosts <= 0)
            {
                boosts = MultiplayerModeHandler.GetDefaultNumberOfBoosts();
            }

            CBHAAnalyticsHandler.ReportScreen("NitroStore");
            CBHAAnalyticsHandler.ReportUIButtonPress("AddaInfoScreen", "PlayButton");

            // if is adda is bheem play with bheem and the current state says player sent poke
            // skip the boost screen and start the bheem challenge
            if (_addaDetails.AddaID == BheemDaAddaManager.BHEEM_DA_ADDA_ID &&
                AddaTutorialStateManager.PokeTutorialState == PokeTutorialStates.PlayerSentPoke)
            {
                _NoteButton.SetNotes(MultiplayerModeHandler.GetNumberOfNotes());
                var pokeConfig = GetPokeConfigInfoList(_addaDetails, _PlayerID);
                // Nothing is bought when the store is skipped, so the session value is 0 minus the
                // default, the same as boughtBoosts minus the default with boughtBoosts at 0 in
                // the store path.
                MultiplayerModeHandler.SetBoostBoughtInSession(-MultiplayerModeHandler.GetDefaultNumberOfBoosts());
                if (!IsChallengeFirstTimePlay(_addaDetails))
                {
                    MultiplayerModeHandler.IncrementReplaysCountInChallenge();
                }

                MultiplayerModeHandler.InitChallengeMode(_addaDetails, 0, pokeConfig, GetOpponentPlayerInfo());
            }
            else
            {
                // Show boosts screen
                _BoostStore.Show(MultiplayerModeHandler.GetNumberOfNotes(), boosts, _addaDetails, (success, boughtBoosts, didWatchAd, didSpendNotes) =>
                {
                    // A store run that reports no success starts nothing and leaves the screen as
                    // it is.
                    if (success)
                    {
                        _NoteButton.SetNotes(MultiplayerModeHandler.GetNumberOfNotes());
                        var pokeConfig = GetPokeConfigInfoList(_addaDetails, _PlayerID);
                        // Stores boosts bought relative to the default, e.g. 5 bought with a
                        // default of 3 records 2.
                        MultiplayerModeHandler.SetBoostBoughtInSession(boughtBoosts - MultiplayerModeHandler.GetDefaultNumberOfBoosts());
                        if (!IsChallengeFirstTimePlay(_addaDetails))
                        {
                            MultiplayerModeHandler.IncrementReplaysCountInChallenge();
                        }
                        MultiplayerModeHandler.InitChallengeMode(_addaDetails, boughtBoosts, pokeConfig, GetOpponentPlayerInfo(), didWatchAd, didSpendNotes);
                    }
                });
            }

            // Runs as soon as the store is opened or the challenge has started, without waiting
            // for the store callback, so any queued poke animations are dropped either way.
            CancelAllPokeAnimations();
            _onPlayClicked = false;
        });
    }

    /// <summary>
    /// True when no challenge has been played in this adda or the last one played differs from the
    /// current challenge IID, as after a reset to a new challenge.
    /// </summary>
    bool IsChallengeFirstTimePlay(AddaAPIModel.Details addaDetails)
    {
        string lastPlayedChallengeIID = MultiplayerModeHandler.GetLastChallengePlayedIID(addaDetails.AddaID);

        if (lastPlayedChallengeIID == null || lastPlayedChallengeIID != addaDetails.CurrentChallenge.ChallengeIID)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds the opponent list for InitChallengeMode from every participant except the local
    /// player, taking each picture from that player's panel, or ChehraCache.DefaultChehra when no
    /// panel shows them.
    /// </summary>
    OpponentPlayerInfo[] GetOpponentPlayerInfo()
    {
        List<OpponentPlayerInfo> oppPlayers = new List<OpponentPlayerInfo>();
        _addaDetails.Participants.ForEach(p =>
        {
            if (p.ParticipantID == _PlayerID)
            {
                return;
            }

            OpponentPlayerInfo oppPlayerInfo = new OpponentPlayerInfo();
            oppPlayerInfo._name = p.GivenName;
            oppPlayerInfo._id = p.ParticipantID;
            AddaPlayerPanel panel = FindPanelForPlayerId(p.ParticipantID);
            if (panel != null)
            {
                oppPlayerInfo._pic = panel.GetPlayerSprite();
            }
            else
            {
                oppPlayerInfo._pic = ChehraCache.DefaultChehra;
            }
            oppPlayers.Add(oppPlayerInfo);
        });

        return oppPlayers.ToArray();
    }

    /// <summary>
    /// Opens the notes store with analytics tagged with the adda's details; the notes counter is
    /// refreshed, with its second argument true, only when a purchase succeeds.
    /// </summary>
    public void OnBuyNotesButtonClicked()
    {
        CBHAAnalyticsHandler.ReportScreen("NotesStore");
        CBHAAnalyticsHandler.ReportUIButtonPress("AddaInfoScreen", "BuyNotes");

        Dictionary<ANALYTICS_EVENT_PARAMETERS, object> eventParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();

        eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.SOURCE_SCREEN, ANALYTICS_SCREEN_NAMES.ADDA_INFO_SCREEN.ToCustomStr());

        BraleLiaAnalyticsHandler.AddCommonAddaParameters(new List<ANALYTICS_EVENT_PARAMETERS> {
            ANALYTICS_EVENT_PARAMETERS.ADDA_CODE,
            ANALYTICS_EVENT_PARAMETERS.ADDA_NAME,
            ANALYTICS_EVENT_PARAMETERS.CHALLENGE_TYPE,
            ANALYTICS_EVENT_PARAMETERS.CHALLENGE_ACTIVE,
            ANALYTICS_EVENT_PARAMETERS.CHALLENGE_REMAINING_TIME,
            ANALYTICS_EVENT_PARAMETERS.MP_RANK,
            ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_PLAYERS
        }, ref eventParameters, _addaDetails);

        SimpleEventManager.NotifyEvent(GameEvents.MP_Note_Store_Enter_Analytics, eventParameters);

        _NotesStore.Show((success) =>
        {
            if (success)
            {
                _NoteButton.SetNotes(MultiplayerModeHandler.GetNumberOfNotes(), true);
            }
        }, ANALYTICS_SCREEN_NAMES.ADDA_INFO_SCREEN, _addaDetails);
    }

    public void OnRefreshButtonClicked()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("AddaInfoScreen", "Refresh");
        RefreshInfoScreen();
    }

    /// <summary>
    /// Takes the same path as refresh; after a reset the refetched details can carry the new
    /// challenge for RefreshInfoScreen to show.
    /// </summary>
    public void OnNextChallengeButtonClicked()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("AddaInfoScreen", "NextChalng");
        RefreshInfoScreen();
    }

    /// <summary>
    /// Lists the pokes that others have placed on playerId, with each sender's picture and name
    /// taken from their panel, for the challenge about to start.
    /// </summary>
    PokeConfigInfo[] GetPokeConfigInfoList(AddaAPIModel.Details addaDetails, string playerId)
    {
        AddaAPIModel.PokeReceiver pokeReceiver = AddaAPIUtils.PokeReceiverForID(addaDetails, playerId);
        List<PokeConfigInfo> configInfo = new List<PokeConfigInfo>();
        // Pokes from participants without a panel are skipped; a player never poked has no
        // receiver record.
        for (int i = 0; pokeReceiver != null && i < pokeReceiver.Pokes.Count; i++)
        {
            AddaPlayerPanel playerPanel = FindPanelForPlayerId(pokeReceiver.Pokes[i].FromParticipantID);
            if (playerPanel == null)
            {
                continue;
            }
            configInfo.Add(new PokeConfigInfo(pokeReceiver.Pokes[i].Type,
                string.Empty,
                playerPanel.GetPlayerSprite(),
                playerPanel.GetPlayerName()));
        }
        return configInfo.ToArray();
    }

    /// <summary>
    /// Returns null for a null array; otherwise one icon per type that has a config entry, so a
    /// type without one is dropped and the result can be shorter than the input.
    /// </summary>
    Sprite[] GetPokeIconListFor(PokeType[] types)
    {
        if (types == null)
        {
            return null;
        }
        List<Sprite> icons = new List<Sprite>();
        for (int i = 0; i < types.Length; i++)
        {
            Sprite icon = GetPokeIconFor(types[i]);
            if (icon != null)
            {
                icons.Add(icon);
            }
        }
        return icons.ToArray();
    }

    Sprite GetPokeIconFor(PokeType t)
    {
        int result = Array.FindIndex(_PokeConfig, x => x._PokeType == t);
        if (result < 0)
        {
            return null;
        }
        return _PokeConfig[result]._PokeIcon;
    }

    /// <summary>
    /// Binds the screen to one adda and opens the window, on top of a window history when one is
    /// given. Show does not build the layout itself: the focus callback recomputes the time
    /// remaining and rebuilds each time the window gains focus, so coming back from a challenge or
    /// a store shows fresh state.
    /// </summary>
    public void Show(AddaAPIModel.Details addaDetails, AddaAPIManager addaAPIManager, string playerId, UIWindow[] history = null)
    {
        _addaDetails = addaDetails;
        _addaApiManagerRef = addaAPIManager;
        _PlayerID = playerId;

        // Re-enabled first because the same screen object serves every adda; only the tutorial
        // adda turns it off again.
        _LeaveButton.SetEnabled(true);
        
        // Disable leave button for bheem
        if (addaDetails.AddaID == BheemDaAddaManager.BHEEM_DA_ADDA_ID)
        {
            _LeaveButton.SetEnabled(false);
        }

        WindowRef.SetOnFocusCallback(() =>
        {
            double timeRemainingForChallenge = GetTimeRemainingForChallenge(_addaDetails);
            InitializeAddaInfo(_addaDetails, timeRemainingForChallenge);

            // Disable back button for bheem - until player sends a poke
            if (addaDetails.AddaID == BheemDaAddaManager.BHEEM_DA_ADDA_ID &&
                AddaTutorialStateManager.PokeTutorialState < PokeTutorialStates.PlayerSentPoke)
            {
                // An empty handler swallows back presses, keeping the player in the tutorial until
                // they have sent a poke.
                WindowRef.SetOnBackButtonInterceptHandler(() => { });
            }
            else
            {
                WindowRef.SetOnBackButtonInterceptHandler(OnBackButtonClicked);
            }

            _NoteButton.SetNotes(MultiplayerModeHandler.GetNumberOfNotes());
        });
        _NoteButton.SetOnClickCallback(OnBuyNotesButtonClicked);

        // Hide bheem tutorial-screen if it doesn't need to be shown
        if (AddaTutorialStateManager.PokeTutorialState == PokeTutorialStates.Complete)
        {
            _TutorialOverlayScreen.SetActive(false);
        }

        // With a history the window is shown on top of those windows; otherwise it opens on its
        // own.
        if (history != null)
        {
            WindowRef.ShowWithHistory(history);
        }
        else
        {
            WindowRef.Show();
        }

        // Disable back button for bheem - until player sends a poke
        if (addaDetails.AddaID == BheemDaAddaManager.BHEEM_DA_ADDA_ID &&
            AddaTutorialStateManager.PokeTutorialState < PokeTutorialStates.PlayerSentPoke)
        {
            // Set here as well as in the focus callback, so back presses are handled as intended
            // from the moment the window opens.
            WindowRef.SetOnBackButtonInterceptHandler(() => { });
        }
        else
        {
            WindowRef.SetOnBackButtonInterceptHandler(OnBackButtonClicked);
        }
        
        SimpleEventManager.NotifyEvent(GameEvents.AddaInfoScreenShown);
    }

    public void setNewDetails(AddaAPIModel.Details addaDetails)
    {
        _addaDetails = addaDetails;
    }

    /// <summary>
    /// Start point for a poke leaving the local player's panel; it expects that player to be shown
    /// on a panel.
    /// </summary>
    public Vector3 GetPlayerPanelImgPosition()
    {
        return FindPanelForPlayerId(_PlayerID).GetPokeStartPosition();
    }

    bool IsChallengeResettingScreenActive()
    {
        // The resetting overlay counts as shown when its GameObject is active; RefreshDetails uses
        // this to skip the loading screen.
        return _ChallengeResetScreen.gameObject.activeSelf;
    }

    /// <summary>
    /// Moving the overlay to the last sibling draws it over the screen; the back button is then
    /// moved above it so the player can still leave while waiting.
    /// </summary>
    void ShowChallengeResettingScreen()
    {
        _ChallengeResetScreen.gameObject.SetActive(true);
        _ChallengeResetScreen.transform.SetAsLastSibling();

        if (_BackButton != null)
        {
            _BackButton.transform.SetAsLastSibling();
        }
    }

    void HideChallengeResettingScreen()
    {
        if (IsChallengeResettingScreenActive())
        {
            _ChallengeResetScreen.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Applies alpha to each CanvasRenderer under g; GetComponentsInChildren without arguments
    /// skips inactive objects.
    /// </summary>
    void SetObjectAlpha(GameObject g, float alpha)
    {
        CanvasRenderer[] renderers = g.GetComponentsInChildren<CanvasRenderer>();
        Array.ForEach<CanvasRenderer>(renderers, r => r.SetAlpha(alpha));
    }

    /// <summary>
    /// Full rebuild run by the focus callback: either the ranked results of the last played
    /// challenge with the winner screen, or the running challenge with pokes, timer and queued
    /// animations. It ends by storing the sync epoch that decides which pokes count as new on the
    /// next rebuild.
    /// </summary>
    void InitializeAddaInfo(AddaAPIModel.Details addaInfo, double timeRemaining)
    {
        if (_onPlayClicked)
        {
            _onPlayClicked = false;
            return;
        }

        // Stops the old countdown and any pending coroutine before a new countdown is started
        // further down.
        StopAllCoroutines();
        InitializeAddaScreen(addaInfo);

        // Both timer texts start hidden; SetTimerText shows them again only when the current
        // challenge is active.
        _TxtAddaTime.gameObject.SetActive(false);
        _TxtChallengeEnds.gameObject.SetActive(false);

        // Disable all buttons while player is in the middle of the bheem tutorial
        if (addaInfo.AddaID == BheemDaAddaManager.BHEEM_DA_ADDA_ID &&
            AddaTutorialStateManager.PokeTutorialState == PokeTutorialStates.Started)
        {
            // Clicks stay off until the tutorial poke chain turns them back on in
            // StartBheemTutorialFlowAfterReceivingPoke.
            DisableAllClicks();
        }

        // If we manage to get back from the next challenge wait
        if (timeRemaining >= 0)
        {
            // A non-negative time remaining means the challenge has not ended, so a resetting
            // overlay left from earlier is removed.
            HideChallengeResettingScreen();
        }

        if (IsChallengeReadyForReward())
        {
            // GetPlayerRank returns 0 when the player is absent from the gist; the rebuild stops
            // there and the sync epoch is not stored.
            int playerRank = GetPlayerRank(_PlayerID);
            if (playerRank <= 0)
            {
                Debug.Log("Player not in this Adda, WTF!");
                return;
            }

            // Show rank screen, fade controls
            WindowRef.SetOnBackButtonInterceptHandler(() => { });
            _BackButton.interactable = false;
            // The back button and back intercept stay blocked until the winner screen's closing
            // callback restores them.
            _WinnerIsScreen.Show(playerRank, addaInfo, this, () =>
            {
                WindowRef.SetOnBackButtonInterceptHandler(OnBackButtonClicked);
                _BackButton.interactable = true;
            });
            SetupForChallengeExpired(addaInfo, playerRank);
            // The player's panel is found by gist order because SetupForChallengeExpired filled
            // the panels in that same order.
            FindPanelForPlayerIdInGist(_PlayerID).SetPanelHighlight(_PlayerHighlight);
        }
        else
        {
            SetupForChallengeRunning(addaInfo);

            // Epoch of the last sync stored for this adda, or 0 when there is none; pokes given
            // after it count as new.
            long lastSynchTime = GetLastAddaUpdateServerTime(addaInfo.AddaID);

            AddaPlayerPanel currentPlayerPanel = FindPanelForPlayerId(_PlayerID);
            // The player cannot poke themself, so their own panel never offers a poke slot.
            currentPlayerPanel.CanReceivePoke = false;

            //  Add/Process pokes for each participant
            List<AddaAPIModel.PokeReceiver> recs = addaInfo.PokeReceivers;
            recs.ForEach(pr =>
            {
                if (pr.ReceiverID != _PlayerID)
                {
                    // Other receivers only get their icons and, where allowed, a poke slot; no
                    // animation is played for them.
                    AddPokesToPanel(pr, FindPanelForPlayerId(pr.ReceiverID));
                    return;
                }

                // Queue all events from this user 
                pr.Pokes.ForEach(poke =>
                {
                    // With a stored epoch of 1000, a poke given at epoch 1200 is queued to fly
                    // into the player's panel, while one given at 900 is placed without animation;
                    // on a first visit the stored 0 makes every poke animate.
                    if (AddaAPIUtils.DateTimeToEpoch(poke.GivenAtTS) > lastSynchTime)
                    {
                        QueueUpPokeAnimation(poke.FromParticipantID, _PlayerID, poke.Type);
                    }
                    else
                    {
                        currentPlayerPanel.AddPoke(GetPokeIconFor(poke.Type), false);
                    }
                });
            });

            currentPlayerPanel.SetPanelHighlight(_PlayerHighlight);
            if (_addaDetails.CurrentChallenge.IsActive)
            {
                SetTimerText(timeRemaining);
                StartCountDown(timeRemaining);

                // check to see if we need to wait for the
                // next challenge
                if (timeRemaining < 0)
                {
                    // Time remaining below zero while the challenge is still marked active means
                    // the next challenge has not arrived, so the waiting overlay covers the
                    // screen.
                    ShowChallengeResettingScreen();
                }

                // If we have more pokes to play - start the adda
                if (_pokeAnimQueue.Count > 0 && !_playingPokes)
                {
                    // The one-second delay lets the rebuilt panels settle before the first icon
                    // flies between them.
                    this.RunLater(1f, () =>
                    {
                        PlayPokeAnimations(_playingPokes);
                    });
                }
            }
        }

        // Panel 0 always shows the top-ranked entry, so the crown and winner highlight go there in
        // both layouts.
        _PlayerPanels[0].SetPlayerPicHighlight(_WinnerHighlight);
        _PlayerPanels[0].ShowCrown();

        // Saved after the pokes were split into new and old, so the next rebuild treats only pokes
        // newer than this sync as new.
        SetLastAddaUpdateServerTime(addaInfo.AddaID, addaInfo._ServerTimeAtSync, addaInfo._ClientTimeAtSync);
    }

    /// <summary>
    /// Plays the last queued poke and removes it once its animation ends. pp is the caller's
    /// _playingPokes, so true means a chain is already running and the call does nothing. Outside
    /// the tutorial each completion calls back in with false until the queue is empty, which clears
    /// _playingPokes; in the two tutorial states a single poke plays and control passes to the next
    /// tutorial step.
    /// </summary>
    void PlayPokeAnimations(bool pp)
    {
        if (pp)
        {
            return;
        }
        if (_pokeAnimQueue.Count <= 0)
        {
            _playingPokes = false;
            return;
        }

        _playingPokes = true;
        var item = _pokeAnimQueue[_pokeAnimQueue.Count - 1];

        if (_addaDetails.AddaID == BheemDaAddaManager.BHEEM_DA_ADDA_ID &&
            AddaTutorialStateManager.PokeTutorialState == PokeTutorialStates.Started)
        {
            // First tutorial stage: the poke landing on the player moves the state to
            // PlayerGivenPoke and opens the send-a-poke step; the rest of the queue is left
            // unplayed.
            StartPokeAnimation(item._fromId, item._toId, item._type, () =>
            {
                _pokeAnimQueue.Remove(item);
                AddaTutorialStateManager.PokeTutorialState = PokeTutorialStates.PlayerGivenPoke;
                _playingPokes = false;
                StartBheemTutorialFlowAfterReceivingPoke();
            });
        }
        else if (_addaDetails.AddaID == BheemDaAddaManager.BHEEM_DA_ADDA_ID &&
            AddaTutorialStateManager.PokeTutorialState == PokeTutorialStates.PlayerGivenPoke)
        {
            // Second stage: once the player's own tutorial poke lands, the state moves to
            // PlayerSentPoke, the event is reported and the play prompt is shown.
            StartPokeAnimation(item._fromId, item._toId, item._type, () =>
            {
                _pokeAnimQueue.Remove(item);
                AddaTutorialStateManager.PokeTutorialState = PokeTutorialStates.PlayerSentPoke;
                SimpleEventManager.NotifyEvent(GameEvents.Player_sent_poke_tutorial, MultiplayerModeHandler.GetNumberOfAddas());
                _playingPokes = false;
                StartBheemTutorialAfterSendingPoke();
            });
        }
        else
        {
            // Modify tutorial flags and reset poke buttons
            if (AddaTutorialStateManager.PokeTutorialState != PokeTutorialStates.Complete &&
                item._fromId == _PlayerID)
            {
                // Any poke the player sends outside the tutorial marks it complete;
                // ResetPokeNudges then hides every poke highlight, since its show condition needs
                // an incomplete tutorial.
                AddaTutorialStateManager.PokeTutorialState = PokeTutorialStates.Complete;
                ResetPokeNudges();
            }

            StartPokeAnimation(item._fromId, item._toId, item._type, () =>
            {
                _pokeAnimQueue.Remove(item);
                PlayPokeAnimations(pp);
            });
        }
    }

    /// <summary>
    /// Shows the poke nudge on panels that can take a poke while the tutorial is incomplete and
    /// AddaID differs from BheemDaAddaManager.BheemAddaPlayerId, and hides it on all others.
    /// </summary>
    void ResetPokeNudges()
    {
        for (int i = 0; i < _PlayerPanels.Length; i++)
        {
            if (_PlayerPanels[i].CanReceivePoke &&
                _addaDetails.AddaID != BheemDaAddaManager.BheemAddaPlayerId &&
                AddaTutorialStateManager.PokeTutorialState != PokeTutorialStates.Complete)
            {
                _PlayerPanels[i].ShowPokeHighlight();
            }
            else
            {
                _PlayerPanels[i].HidePokeHighlight();
            }
        }
    }

    /// <summary>
    /// Shows a receiver's pokes and decides whether the local player may poke them: not when the
    /// receiver is the player, already holds a poke from the player, or holds MAX_NUMBER_OF_POKES
    /// pokes. One poke from someone else gives [that type, None] and CanReceivePoke true; one poke
    /// from the player gives just [that type]; two pokes give both types and no slot.
    /// </summary>
    void AddPokesToPanel(AddaAPIModel.PokeReceiver pokeReceiver, AddaPlayerPanel playerPanel)
    {
        bool canPoke = (pokeReceiver.ReceiverID != _PlayerID);

        // add poke icons to the user
        List<PokeType> types = new List<PokeType>();
        foreach (var poke in pokeReceiver.Pokes)
        {
            canPoke = (poke.FromParticipantID != _PlayerID) && canPoke;
            types.Add(poke.Type);
        }

        // Cleared first so a panel that no longer qualifies loses a slot left from an earlier
        // build.
        playerPanel.CanReceivePoke = false;
        // no poke if poke is already received from the same participant
        if (types.Count < MAX_NUMBER_OF_POKES && canPoke)
        {
            // None is the empty slot the player taps to poke; it shows only when _PokeConfig has
            // an icon for None.
            types.Add(PokeType.None);
            playerPanel.CanReceivePoke = true;

            // The nudge is shown only outside the tutorial adda while the tutorial is incomplete.
            if (_addaDetails.AddaID != BheemDaAddaManager.BHEEM_DA_ADDA_ID &&
                AddaTutorialStateManager.PokeTutorialState != PokeTutorialStates.Complete)
            {
                playerPanel.ShowPokeHighlight();
            }
            else
            {
                playerPanel.HidePokeHighlight();
            }
        }

        Sprite[] icons = GetPokeIconListFor(types.ToArray());
        playerPanel.UpdatePokes(icons);
    }
    
    /// <summary>
    /// Recreates the list if it is null; entries are later consumed from the end by
    /// PlayPokeAnimations.
    /// </summary>
    void QueueUpPokeAnimation(String fromId, String toId, PokeType type)
    {
        if (_pokeAnimQueue == null)
        {
            _pokeAnimQueue = new List<AddaInfoScreenStructs.PokeAnimationConfig>();
        }
        _pokeAnimQueue.Add(new AddaInfoScreenStructs.PokeAnimationConfig()
        {
            _fromId = fromId,
            _toId = toId,
            _type = type
        });
    }

    void ClearPokeAnimQueue()
    {
        if (_pokeAnimQueue != null)
        {
            _pokeAnimQueue.Clear();
        }
    }

    /// <summary>
    /// Stores the server epoch that AddaAPIUtils estimates from the server and client times of the
    /// sync, as a string under the per-adda key.
    /// </summary>
    static void SetLastAddaUpdateServerTime(string addaId, DateTime serverTime, DateTime clientTime)
    {
        long epoch = AddaAPIUtils.ProbableServerEpoch(serverTime, clientTime);
        PlayerPrefs.SetString(LAST_ADDA_UPDATE_SERVER_TIME + addaId, epoch.ToString());
    }

    /// <summary>
    /// Returns 0 when the key is missing, which makes every poke on the player count as new.
    /// </summary>
    static long GetLastAddaUpdateServerTime(string addaId)
    {
        var prefKey = LAST_ADDA_UPDATE_SERVER_TIME + addaId;
        if (PlayerPrefs.HasKey(prefKey))
        {
            var epochValue = PlayerPrefs.GetString(prefKey);
            return Convert.ToInt64(epochValue);
        }
        return 0;
    }

    /// <summary>
    /// Refetches the adda, replaces _addaDetails, starts a picture preload whose callback updates
    /// every panel's picture, hides the loading screen and then runs onRefreshComplete. With no
    /// connection it shows the no-internet error and the callback never runs.
    /// </summary>
    void RefreshDetails(Action onRefreshComplete = null)
    {
        // check internet connectivity
        if (!InternetConnectionHandler.HasInternetConnection())
        {
            MultiplayerModeHandler.ShowNoInternetError();
            return;
        }

        // The loading screen is not raised over the resetting overlay, which already covers the
        // screen.
        if (!IsChallengeResettingScreenActive())
        {
            MultiplayerModeHandler.ShowLoadingScreen(true);    
        }
        _addaApiManagerRef.GetAddaDetails(_addaDetails.AddaID, (err, details) =>
        {
            // On error the loading screen goes, the toast is shown and the callback is skipped.
            if (err != null)
            {
                MultiplayerModeHandler.ShowLoadingScreen(false);
                // show error toast
                GlobalScreenHolder.ShowToast(err);
                return;
            }

            // Everything after this, the callback included, reads the new details through the
            // field.
            this._addaDetails = details;

            // preload player pics
            MultiplayerModeHandler.PreloadAllPlayerPics(_addaDetails.Participants, () =>
            {
                Array.ForEach<AddaPlayerPanel>(_PlayerPanels, panel => {
                    panel.UpdatePlayerPic();
                });
            });

            MultiplayerModeHandler.ShowLoadingScreen(false);

            if (onRefreshComplete != null)
            {
                onRefreshComplete();
            }
        });
    }

    /// <summary>
    /// True only for the challenge the player last played, once it shows up as LastChallengeGist;
    /// false for the tutorial adda, for a player who never played here, and when the gist is
    /// missing or belongs to another challenge.
    /// </summary>
    bool IsChallengeReadyForReward()
    {
        // show winner screen only if chellange is player played - and challenge is expired
        if (_addaDetails.AddaID == BheemDaAddaManager.BHEEM_DA_ADDA_ID)
        {
            return false;
        }

        string lastPlayedChallengeIID = MultiplayerModeHandler.GetLastChallengePlayedIID(_addaDetails.AddaID);

        if (lastPlayedChallengeIID == null)
        {
            return false;
        }

        if (_addaDetails.LastChallengeGist == null ||
            _addaDetails.LastChallengeGist.ChallengeIID != lastPlayedChallengeIID)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Refetches and updates the screen without the full rebuild of InitializeAddaInfo: it resumes
    /// queued animations, then restarts the timer for a running challenge or shows the winner
    /// screen for a finished one. The running branch does not refill the panels.
    /// </summary>
    public void RefreshInfoScreen()
    {
        RefreshDetails(() =>
        {
            // Resumes animations still waiting in the queue when no chain is running.
            if (!_playingPokes && _pokeAnimQueue.Count > 0)
            {
                PlayPokeAnimations(_playingPokes);
            }

            // If it doesnt come here challenge is reward - found new challenge info
            if (!IsChallengeReadyForReward() && _addaDetails.CurrentChallenge.IsActive)
            {
                double timeRemaining = GetTimeRemainingForChallenge(_addaDetails);
                // A negative time remaining means the end has passed with no new challenge yet, so
                // the waiting overlay is shown; otherwise it is hidden.
                if (timeRemaining < 0)
                {
                    ShowChallengeResettingScreen();
                }
                else
                {
                    HideChallengeResettingScreen();
                }

                SetTimerText(timeRemaining);
                StartCountDown(timeRemaining);
            }
            // for expired challenge
            else if (IsChallengeReadyForReward())
            {
                HideChallengeResettingScreen();
                int playerRank = GetPlayerRank(_PlayerID);
                if (playerRank <= 0)
                {
                    Debug.Log("Player not in this Adda, WTF!");
                    return;
                }
                _BackButton.interactable = false;
                WindowRef.SetOnBackButtonInterceptHandler(() => { });
                _WinnerIsScreen.Show(playerRank, _addaDetails, this, () =>
                {
                    WindowRef.SetOnBackButtonInterceptHandler(OnBackButtonClicked);
                    _BackButton.interactable = true;
                });
                SetupForChallengeExpired(_addaDetails, playerRank);
                FindPanelForPlayerIdInGist(_PlayerID).SetPanelHighlight(_PlayerHighlight);
            }

            _PlayerPanels[0].SetPlayerPicHighlight(_WinnerHighlight);
            _PlayerPanels[0].ShowCrown();
        });
    }
    
    /// <summary>
    /// Tutorial form of poking panel panelNum: it opens the tutorial poke store, sends the poke
    /// and, on success, queues the player's poke with all clicks disabled. The animation then runs
    /// the PlayerGivenPoke branch of PlayPokeAnimations, which turns clicks back on through
    /// StartBheemTutorialAfterSendingPoke. Unlike OnAddaPanelClicked it does not check
    /// CanReceivePoke.
    /// </summary>
    void OnTutorialSendPokeClicked(int panelNum)
    {
        SimpleEventManager.NotifyEvent(GameEvents.MP_Tutorial_Bheem_Enter_Poke_Store);
        // Maps the panel to a participant by player id; a panel with no matching participant does
        // nothing.
        int idx = _addaDetails.Participants.FindIndex(x => x.ParticipantID == _PlayerPanels[panelNum].GetPlayerId());
        if (idx < _addaDetails.Participants.Count && idx > -1)
        {
            AddaAPIModel.Participant participant = _addaDetails.Participants[idx];

            if (participant.ParticipantID == _PlayerID)
            {
                // same user,
                return;
            }

            bool allowpoke = true;
            AddaPlayerPanel panel = _PlayerPanels[panelNum];
            _PokeStore.ShowForTutorial((success, typeSelected, currency, cost) =>
            {
                if (success)
                {
                    MultiplayerModeHandler.ShowLoadingScreen(true);
                    _addaApiManagerRef.PokeParticipantInAdda(_addaDetails, participant, typeSelected, err =>
                    {
                        if (err != null)
                        {
                            MultiplayerModeHandler.ShowLoadingScreen(false);
                            // show error toast
                            GlobalScreenHolder.ShowToast(err);
                            return;
                        }

                        // allowpoke is cleared by the second callback passed to
                        // PokeParticipantInAdda. When it is cleared, the loading screen goes and
                        // the limit toast is shown instead of applying the poke.
                        if (allowpoke)
                        {
                            RefreshDetails(() => {
                                MultiplayerModeHandler.ShowLoadingScreen(false);
                                panel.CanReceivePoke = false;
                                // An icon for None is added to the panel at once, before the
                                // animation lands the chosen poke's icon on it.
                                panel.AddPoke(GetPokeIconFor(PokeType.None), true);
                                Debug.Log("Queueing up poke animation");
                                QueueUpPokeAnimation(_PlayerID, participant.ParticipantID, typeSelected);
                                DisableAllClicks();
                                PlayPokeAnimations(_playingPokes);

                                CBHAAnalyticsHandler.ReportUIButtonPress("PokeStore", typeSelected.ToString() + ":" + "Notes");
                                // Notes are deducted locally only after the server accepted the
                                // poke and the refetch finished.
                                MultiplayerModeHandler.SpendNotes(cost);
                                _NoteButton.SetNotes(MultiplayerModeHandler.GetNumberOfNotes());
                                MultiplayerModeHandler.IncrementTotalPokeCountPerChallenge();
                            });
                        }
                        else
                        {
                            MultiplayerModeHandler.ShowLoadingScreen(false);
                            GlobalScreenHolder.ShowToast(MaxPokesReached);
                        }

                    },
                    () =>
                    {
                        allowpoke = false;
                    });
                }
            });
        }
    }

    /// <summary>
    /// Handles a tap on panel panelNum: a panel whose id matches a participant takes the poke path,
    /// and any other panel, such as a blank one, starts an invite share. A poke is offered only
    /// when the panel's CanReceivePoke is set, and it is sent, refetched, shown and animated before
    /// notes are spent.
    /// </summary>
    void OnAddaPanelClicked(int panelNum)
    {
        int idx = _addaDetails.Participants.FindIndex(x => x.ParticipantID == _PlayerPanels[panelNum].GetPlayerId());
        if (idx < _addaDetails.Participants.Count && idx > -1)
        {
            // Poke
            
            var pokeEventParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();

            // 1-based position of the local player's panel for analytics, or -1 when no panel
            // shows them; the player on panel index 2 reports 3.
            int senderPosition = 0;

            for (senderPosition = 0; senderPosition < _PlayerPanels.Length; senderPosition++)
            {
                if (_PlayerPanels[senderPosition].GetPlayerId() == _PlayerID)
                {
                    break;
                }
            }

            if (senderPosition < _PlayerPanels.Length)
            {
                pokeEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.SENDER_POSITION, senderPosition + 1);
            }
            else
            {
                pokeEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.SENDER_POSITION, -1);
            }
            pokeEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.RECEIVER_POSITION, panelNum + 1);

            // Counts of pokes on the sender and on the receiver, read from the details as they
            // stand at this tap.
            int pokeCountSender = AddaAPIUtils.PokeReceiverForID(_addaDetails, _PlayerID).Pokes.Count;
            int pokeCountReceiver = AddaAPIUtils.PokeReceiverForID(_addaDetails, _PlayerPanels[panelNum].GetPlayerId()).Pokes.Count;

            pokeEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.POKES_ON_SENDER, pokeCountSender);
            pokeEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.POKES_ON_RECEIVER, pokeCountReceiver);

            BraleLiaAnalyticsHandler.AddCommonAddaParameters(new List<ANALYTICS_EVENT_PARAMETERS> {
                ANALYTICS_EVENT_PARAMETERS.ADDA_CODE,
                ANALYTICS_EVENT_PARAMETERS.ADDA_NAME,
                ANALYTICS_EVENT_PARAMETERS.CHALLENGE_TYPE,
                ANALYTICS_EVENT_PARAMETERS.CHALLENGE_ACTIVE,
                ANALYTICS_EVENT_PARAMETERS.CHALLENGE_REMAINING_TIME,
                ANALYTICS_EVENT_PARAMETERS.MP_RANK,
                ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_PLAYERS
            }, ref pokeEventParameters, _addaDetails);

            AddaAPIModel.Participant participant = _addaDetails.Participants[idx];

            if (participant.ParticipantID == _PlayerID)
            {
                // same user,
                return;
            }

            bool allowpoke = true;
            AddaPlayerPanel panel = _PlayerPanels[panelNum];
            if (panel.CanReceivePoke)
            {
                CBHAAnalyticsHandler.ReportScreen("PokeStore");
                CBHAAnalyticsHandler.ReportUIButtonPress("AddaInfoScreen", "Poke:" + GetCurrentRankForPlayer(participant.ParticipantID));
                _PokeStore.Show(MultiplayerModeHandler.GetNumberOfNotes(), _addaDetails, (success, typeSelected, currency, cost) =>
                {
                    // Currency and type are added before success is checked; the event itself is
                    // sent only on the paths below.
                    pokeEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.CURRENCY_USED, currency.ToCustomStr());
                    pokeEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.POKE_TYPE, ConvertPokeTypeToAnalyticsString(typeSelected).ToCustomStr());
                    if (success)
                    {
                        MultiplayerModeHandler.ShowLoadingScreen(true);
                        _addaApiManagerRef.PokeParticipantInAdda(_addaDetails, participant, typeSelected, err =>
                        {
                            if (err != null)
                            {
                                // show error toast
                                pokeEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.REQUEST_FAILED.ToCustomStr());
                                SimpleEventManager.NotifyEvent(GameEvents.MP_Poke_Sent_Analytics, pokeEventParameters);
                                if (currency == ANALYTICS_STRINGS.NOTES)
                                {
                                    _PokeStore.OnPokeBoughtWithNotesAnalytics(false, ConvertPokeTypeToAnalyticsString(typeSelected), cost);
                                }
                                MultiplayerModeHandler.ShowLoadingScreen(false);
                                GlobalScreenHolder.ShowToast(err);
                                return;
                            }

                            // With allowpoke false the limit toast is shown and POKE_LIMIT_REACHED
                            // is reported, and no notes are spent.
                            if (allowpoke)
                            {
                                RefreshDetails(() =>
                                {
                                    MultiplayerModeHandler.ShowLoadingScreen(false);
                                    panel.CanReceivePoke = false;
                                    panel.AddPoke(GetPokeIconFor(PokeType.None), true);
                                    QueueUpPokeAnimation(_PlayerID, participant.ParticipantID, typeSelected);
                                    PlayPokeAnimations(_playingPokes);
                                
                                    // Outside the tutorial adda, while the tutorial is incomplete,
                                    // the nudge on the poked panel is removed since it can take no
                                    // more pokes from the player.
                                    if (_addaDetails.AddaID != BheemDaAddaManager.BHEEM_DA_ADDA_ID &&
                                        AddaTutorialStateManager.PokeTutorialState != PokeTutorialStates.Complete)
                                    {
                                        panel.HidePokeHighlight();
                                    }

                                    CBHAAnalyticsHandler.ReportUIButtonPress("PokeStore", typeSelected.ToString() + ":" + "Notes");
                                    MultiplayerModeHandler.SpendNotes(cost);
                                    _NoteButton.SetNotes(MultiplayerModeHandler.GetNumberOfNotes());
                                    MultiplayerModeHandler.IncrementTotalPokeCountPerChallenge();

                                    pokeEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO.ToCustomStr());
                                    SimpleEventManager.NotifyEvent(GameEvents.MP_Poke_Sent_Analytics, pokeEventParameters);
                                    if (currency == ANALYTICS_STRINGS.NOTES)
                                    {
                                        _PokeStore.OnPokeBoughtWithNotesAnalytics(true, ConvertPokeTypeToAnalyticsString(typeSelected), cost);
                                    }
                                });
                            }
                            else
                            {
                                pokeEventParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.POKE_LIMIT_REACHED.ToCustomStr());
                                SimpleEventManager.NotifyEvent(GameEvents.MP_Poke_Sent_Analytics, pokeEventParameters);
                                if (currency == ANALYTICS_STRINGS.NOTES)
                                {
                                    _PokeStore.OnPokeBoughtWithNotesAnalytics(false, ConvertPokeTypeToAnalyticsString(typeSelected), cost);
                                }
                                MultiplayerModeHandler.ShowLoadingScreen(false);
                                GlobalScreenHolder.ShowToast(MaxPokesReached);
                            }
                        },
                        () =>
                        {
                            allowpoke = false;
                        });
                    }
                });
            }
        }
        else
        {
            // Share
            CBHAAnalyticsHandler.ReportUIButtonPress("AddaInfoScreen", "InviteFriends");

            // Invite path for panels without a participant; the share callback's reason is
            // recorded as the FAILED parameter of the invite event.
            var eventParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();
            eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.POSITION, panelNum + 1);

            BraleLiaAnalyticsHandler.AddCommonAddaParameters(new List<ANALYTICS_EVENT_PARAMETERS> {
                ANALYTICS_EVENT_PARAMETERS.ADDA_CODE,
                ANALYTICS_EVENT_PARAMETERS.ADDA_NAME,
                ANALYTICS_EVENT_PARAMETERS.CHALLENGE_TYPE,
                ANALYTICS_EVENT_PARAMETERS.CHALLENGE_ACTIVE,
                ANALYTICS_EVENT_PARAMETERS.CHALLENGE_REMAINING_TIME,
                ANALYTICS_EVENT_PARAMETERS.MP_RANK,
                ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_PLAYERS
            }, ref eventParameters, _addaDetails);

            WhatsappShare._Instance.ShareAddaCodeOnWhatsapp(
                _addaDetails.AddaCode,
                AddaAPIUtils.ParticipantForID(_addaDetails, _PlayerID).GivenName,
                AddaAPIUtils.ParticipantForID(_addaDetails, _PlayerID).JpgUrl,
                MMaadharClient.Instance.MMID,
                reason =>
                {
                    eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, reason.ToCustomStr());
                    SimpleEventManager.NotifyEvent(GameEvents.MP_Adda_User_Invite_Analytics, eventParameters);
                });
        }
    }

    /// <summary>
    /// Maps poke types to analytics labels; None and any unlisted type map to
    /// ANALYTICS_STRINGS.NONE.
    /// </summary>
    public ANALYTICS_STRINGS ConvertPokeTypeToAnalyticsString(PokeType poke)
    {
        switch (poke)
        {
            case PokeType.EarthShaker:
                return ANALYTICS_STRINGS.POKE_EARTHQUAKE;
            case PokeType.FogOfWar:
                return ANALYTICS_STRINGS.POKE_FOG;
            case PokeType.Invert:
                return ANALYTICS_STRINGS.POKE_INVERT;
            case PokeType.Pitchkaari:
                return ANALYTICS_STRINGS.POKE_PITCHKAARI;
            case PokeType.Tar:
                return ANALYTICS_STRINGS.POKE_TAR;
            default:
                return ANALYTICS_STRINGS.NONE;
        }
    }

    /// <summary>
    /// LeaveAdda closes the screen from its callback, while the stored user status for the adda is
    /// deleted straight away without waiting for that callback.
    /// </summary>
    public void OnLeaveAddaClicked()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("AddaInfoScreen", "Leave");

        // Leave adda
        MultiplayerModeHandler.LeaveAdda(_addaDetails.AddaID, () =>
        {
            CloseAddaInfoScreen();
        });

        MultiplayerModeHandler.DeleteUserStatusForAdda(_addaDetails.AddaID);
    }

    /// <summary>
    /// Flies the poke icon from the sender panel's start point to the receiver panel's end point on
    /// the single shared PokeIconAnimator, then adds the icon to the receiver.
    /// </summary>
    void StartPokeAnimation(String fromPlayer, String toPlayer, PokeType pokeType, Action onComplete)
    {
        // None is a placeholder slot, not an animatable poke. An early return still runs
        // onComplete, so an animation chain waiting on it goes on to the next poke.
        if (pokeType == PokeType.None)
        {
            if (onComplete != null) onComplete();
            return;
        }

        Sprite pokeSprite = GetPokeIconFor(pokeType);
        if (pokeSprite == null)
        {
            if (onComplete != null) onComplete();
            return;
        }

        AddaPlayerPanel fromPanel = FindPanelForPlayerId(fromPlayer);
        AddaPlayerPanel toPanel = FindPanelForPlayerId(toPlayer);

        // Without both panels there is nothing to animate between; the chain goes on.
        if (fromPanel == null || toPanel == null)
        {
            if (onComplete != null) onComplete();
            return;
        }

        Vector3 from = fromPanel.GetPokeStartPosition();
        Vector3 to = toPanel.GetPokeEndPosition();

        // The animator object is shown only for the flight and hidden again in its completion.
        _PokeIconAnimObj.gameObject.SetActive(true);
        _PokeIconAnimObj.StartAnimation(from, to, pokeSprite, () =>
        {
            // The icon is added only on landing; the second argument is true when the local player
            // was the sender.
            toPanel.AddPoke(pokeSprite, fromPlayer == _PlayerID);
            _PokeIconAnimObj.gameObject.SetActive(false);
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    /// <summary>
    /// Empties the queue, clears _playingPokes so a later PlayPokeAnimations call can start a new
    /// chain, and stops the animator mid-flight.
    /// </summary>
    void CancelAllPokeAnimations()
    {
        ClearPokeAnimQueue();
        _playingPokes = false;
        _PokeIconAnimObj.Cancel();
        _PokeIconAnimObj.gameObject.SetActive(false);
    }

    /// <summary>
    /// Linear search by player id; returns null when no panel shows that player.
    /// </summary>
    AddaPlayerPanel FindPanelForPlayerId(String playerId)
    {
        for (int i = 0; i < _PlayerPanels.Length; i++)
        {
            if (_PlayerPanels[i].GetPlayerId() == playerId)
            {
                return _PlayerPanels[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The index in the gist's sorted participants doubles as the panel index, because
    /// SetupPlayerInfo(Gist) fills panels in that order; null when the player is absent or ranked
    /// past the last panel.
    /// </summary>
    AddaPlayerPanel FindPanelForPlayerIdInGist(String playerId)
    {
        List<AddaAPIModel.GistParticipant> sorted = _addaDetails.LastChallengeGist.GetSortedParticipants();
        int idx = sorted.FindIndex(x =>
        {
            if (x.ParticipantID == playerId)
            {
                return true;
            }
            return false;
        });

        if (idx < 0 || idx >= _PlayerPanels.Length)
        {
            return null;
        }

        return _PlayerPanels[idx];
    }

    /// <summary>
    /// Ordinal text for a rank: 1, 2 and 3 get st, nd and rd, and every other value gets th, e.g. 4
    /// gives 4th.
    /// </summary>
    string GetSuffixedPosition(int pos)
    {
        if (pos == 1)
        {
            return pos + "st";
        }
        else if (pos == 2)
        {
            return pos + "nd";
        }
        else if (pos == 3)
        {
            return pos + "rd";
        }
        else
        {
            return pos + "th";
        }

    }

    /// <summary>
    /// 1-based position in the last challenge gist's sorted order; 0 when the player is not in it,
    /// which callers treat as not ranked.
    /// </summary>
    public int GetPlayerRank(string playerId)
    {
        List<AddaAPIModel.GistParticipant> sorted = _addaDetails.LastChallengeGist.GetSortedParticipants();
        int idx = sorted.FindIndex(x =>
        {
            if (x.ParticipantID == playerId)
            {
                return true;
            }
            return false;
        });

        return idx + 1;
    }

    /// <summary>
    /// Rank as currently shown on that player's panel.
    /// </summary>
    public int GetCurrentRankForPlayer(string playerID)
    {
        AddaPlayerPanel panel = FindPanelForPlayerId(playerID);
        return panel.GetPlayerRank();
    }

    /// <summary>
    /// Reads the name and code from _addaDetails; its one caller passes that same object.
    /// </summary>
    void InitializeAddaScreen(AddaAPIModel.Details addaDetails)
    {
        _TxtAddaName.text = _addaDetails.AddaName;
        _TxtAddaCode.text = _addaDetails.AddaCode;
        _NoteButton.SetNotes(MultiplayerModeHandler.GetNumberOfNotes());
    }

    /// <summary>
    /// Play is shown but inactive; the countdown makes it usable on its first tick outside the
    /// final window.
    /// </summary>
    void SetupForChallengeRunning(AddaAPIModel.Details addaDetails)
    {
        _PlayButton.SetActive(true);
        SetPlayButtonComponentState(false);
        _NextChallengeButton.SetActive(false);
        _TxtChallengeComplete.gameObject.SetActive(false);
        // The challenge icon follows the current challenge here and the gist's challenge in the
        // expired layout.
        _ChallengeIconHolder.SetChallengeType(_addaDetails.CurrentChallenge.Type);

        SetupPlayerInfo(_addaDetails);
    }

    /// <summary>
    /// Switches to the results layout: Play and timer hidden, next-challenge button and complete
    /// text shown, panels filled from the last challenge gist.
    /// </summary>
    void SetupForChallengeExpired(AddaAPIModel.Details addaDetails, int playerRank)
    {
        _PlayButton.SetActive(false);
        _NextChallengeButton.SetActive(true);
        _TxtChallengeComplete.gameObject.SetActive(true);

        _TxtChallengeEnds.gameObject.SetActive(false);
        _TxtAddaTime.gameObject.SetActive(false);

        AddaAPIModel.Gist challengeGist = _addaDetails.LastChallengeGist;

        _ChallengeIconHolder.SetChallengeType(challengeGist.ChallengeType);

        SetupPlayerInfo(_addaDetails.LastChallengeGist);
    }

    /// <summary>
    /// Ranks the participants, sends score notifications when flagged, remembers the new order and
    /// fills the panels. The list inside addaInfo is sorted in place: higher CurrentChallengeScore
    /// first and, on equal scores, the earlier ScoredAtTS first.
    /// </summary>
    void SetupPlayerInfo(AddaAPIModel.Details addaInfo)
    {
        List<AddaAPIModel.Participant> participants = addaInfo.Participants;

        participants.Sort((x, y) =>
        {
            // compare others
            if (x.CurrentChallengeScore > y.CurrentChallengeScore)
            {
                return -1;
            }
            else if (x.CurrentChallengeScore < y.CurrentChallengeScore)
            {
                return 1;
            }
            else
            {
                if (x.ScoredAtTS < y.ScoredAtTS)
                {
                    return -1;
                }
                else if (x.ScoredAtTS > y.ScoredAtTS)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        });

        // When the highest-score check is flagged and the player leads, only the highest-score
        // notification goes out; otherwise either flag leads to beat-score notifications.
        if (MultiplayerModeHandler.ShouldCheckHighestScore() && participants[0].ParticipantID == _PlayerID)
        {
            _addaApiManagerRef.SendHighestScoreNotifications(addaInfo);
        }
        else if (MultiplayerModeHandler.ShouldCheckBeatScore() || MultiplayerModeHandler.ShouldCheckHighestScore())
        {
            List<AddaAPIModel.Participant> oldSortedList = MultiplayerModeHandler.GetOldSortedParticipants(addaInfo.CurrentChallenge.ChallengeIID);

            // With no stored order for this challenge, everyone with a non-zero score ranked below
            // the player is notified, walking up from the bottom to the player; [A, Me, B at 5, C
            // at 0] notifies B only.
            if (oldSortedList == null)
            {
                List<AddaAPIModel.Participant> scorePlayersIDList = new List<AddaAPIModel.Participant>();
                for (int i = participants.Count - 1; i >= 0; i--)
                {
                    if (participants[i].ParticipantID == _PlayerID)
                    {
                        break;
                    }
                    if (participants[i].CurrentChallengeScore != 0)
                    {
                        scorePlayersIDList.Add(participants[i]);
                    }
                }

                int scorePlayersListCount = scorePlayersIDList.Count;

                if (scorePlayersListCount > 0)
                {
                    string[] scoreNotificationPlayerIDs = new string[scorePlayersListCount];
                    for (int j = 0; j < scorePlayersListCount; j++)
                    {
                        scoreNotificationPlayerIDs[j] = scorePlayersIDList[j].ParticipantID;
                    }
                    _addaApiManagerRef.SendBeatScoreNotifications(addaInfo, scoreNotificationPlayerIDs);
                }
            }
            else
            {
                var playerOldIdx = oldSortedList.FindIndex(x => x.ParticipantID == _PlayerID);
                var playerCurrentIdx = participants.FindIndex(x => x.ParticipantID == _PlayerID);

                List<AddaAPIModel.Participant> scoreNotificationPlayers = new List<AddaAPIModel.Participant>();

                // Notifies only when the player moved up: each old position from the player's new
                // index up to their old one is checked, and its occupant is notified if their
                // score is non-zero and they now rank below the player. Old [A, B, Me] and new
                // [Me, A, B] notify A and B.
                if (playerCurrentIdx > -1 && playerCurrentIdx < playerOldIdx)
                {
                    for (int i = playerCurrentIdx; i < playerOldIdx; i++)
                    {
                        if (oldSortedList[i].CurrentChallengeScore != 0)
                        {
                            var oldParticipatIdxInNewList = participants.FindIndex(x => x.ParticipantID == oldSortedList[i].ParticipantID);

                            if (oldParticipatIdxInNewList > playerCurrentIdx)
                            {
                                scoreNotificationPlayers.Add(oldSortedList[i]);
                            }
                        }
                    }

                    int scorePlayerListCount = scoreNotificationPlayers.Count;

                    if (scorePlayerListCount > 0)
                    {
                        string[] scoreNotificationPlayerIDs = new string[scorePlayerListCount];
                        for (int j = 0; j < scorePlayerListCount; j++)
                        {
                            scoreNotificationPlayerIDs[j] = scoreNotificationPlayers[j].ParticipantID;
                        }
                        _addaApiManagerRef.SendBeatScoreNotifications(addaInfo, scoreNotificationPlayerIDs);
                    }
                }
            }
        }
        // The order is saved and both flags cleared on every call, so each check applies to one
        // rebuild only.
        MultiplayerModeHandler.SetOldSortedParticipants(addaInfo.CurrentChallenge.ChallengeIID, participants);
        MultiplayerModeHandler.SetCheckBeatScore(false);
        MultiplayerModeHandler.SetCheckHighestScore(false);

        for (int i = 0; i < _PlayerPanels.Length; i++)
        {
            if (i < participants.Count)
            {
                _PlayerPanels[i].SetPlayerInfo(i+1, (int)participants[i].CurrentChallengeScore, participants[i].GivenName, participants[i].JpgUrl, participants[i].ParticipantID);
            }
            else
            {
                // Panels past the last participant are blanked with rank -1 and no id; a tap on
                // one finds no participant and takes the invite path.
                _PlayerPanels[i].SetPlayerInfo(-1, 0, String.Empty, null, null);
            }
            // A copy per iteration, because all closures share the C# for-loop variable and would
            // otherwise see its final value.
            int ivalue = i;
            _PlayerPanels[i].SetOnPlayerPanelClicked(() =>
            {
                OnAddaPanelClicked(ivalue);
            });
            _PlayerPanels[i].SetPanelHighlight(_NonPlayerHighlight);
        }
    }

    /// <summary>
    /// Fills panels from the gist's sorted participants with their gist scores; click handlers set
    /// by the other overload stay as they were.
    /// </summary>
    void SetupPlayerInfo(AddaAPIModel.Gist addaGist)
    {
        List<AddaAPIModel.GistParticipant> sorted = addaGist.GetSortedParticipants();

        for (int i = 0; i < _PlayerPanels.Length; i++)
        {
            if (i < sorted.Count)
            {
                _PlayerPanels[i].SetPlayerInfo(i+1, (int)sorted[i].Score, sorted[i].GivenName, sorted[i].JpgUrl, sorted[i].ParticipantID);
            }
            else
            {
                _PlayerPanels[i].SetPlayerInfo(-1, 0, String.Empty, null, null);
            }
            _PlayerPanels[i].SetPanelHighlight(_NonPlayerHighlight);
        }
    }

    List<PokeType> GetPokeTypeListForAddaPokes(List<AddaAPIModel.Poke> addaPokes)
    {
        List<PokeType> types = new List<PokeType>();
        for (int i = 0; i < addaPokes.Count; i++)
        {
            types.Add(addaPokes[i].Type);
        }
        return types;
    }

    /// <summary>
    /// Same slot rule as AddPokesToPanel without the check on who sent the pokes: a None slot is
    /// added below MAX_NUMBER_OF_POKES unless isPlayer is true.
    /// </summary>
    PokeType[] GetPokeTypesForPokeReceiver(AddaAPIModel.PokeReceiver pokeReceiver, bool isPlayer = false)
    {
        List<PokeType> types = GetPokeTypeListForAddaPokes(pokeReceiver.Pokes);
        if (types.Count < MAX_NUMBER_OF_POKES && !isPlayer)
        {
            types.Add(PokeType.None);
        }
        return types.ToArray();
    }

    /// <summary>
    /// Caches the required UIWindow on first use.
    /// </summary>
    UIWindow WindowRef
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
    /// Seconds left until CurrentChallenge.EndTS, computed by AddaAPIUtils from the server and
    /// client times of the last sync; negative once the end has passed.
    /// </summary>
    public double GetTimeRemainingForChallenge(AddaAPIModel.Details addaInfo)
    {
        long timeRemaining = AddaAPIUtils.GetTimeRemainingFromTS(addaInfo._ServerTimeAtSync, addaInfo._ClientTimeAtSync, addaInfo.CurrentChallenge.EndTS);
        return Convert.ToDouble(timeRemaining);
    }

    void StartCountDown(double timeLeft)
    {
        // The countdown coroutine starts one second after launch, in place of one still running.
        this.RunASecondAfterLaunch(() =>
        {
             if (_countDownRoutine != null)
             {
                 StopCoroutine(_countDownRoutine);
             }
             _countDownRoutine = base.StartCoroutine(this.CountDownCR(timeLeft, (x) => 
             {
                 SetTimerText(x);

                 // With the default 120, a tick at 119 s disables Play with the about-to-reset
                 // text, unless the tutorial state is PlayerSentPoke, which keeps the tutorial's
                 // Play prompt usable.
                 if (x <= _DisableTimeBeforeChallengeReset
                     && AddaTutorialStateManager.PokeTutorialState != PokeTutorialStates.PlayerSentPoke)
                 {
                     SetPlayButtonComponentState(false, ChallengeAboutToResetText);
                 }
                 else
                 {
                     SetPlayButtonComponentState(true);
                 }
             }, () =>
             {
                 // At zero the screen is refetched, so a finished challenge moves on to the
                 // waiting overlay or the results.
                 SetTimerText(0);
                 RefreshInfoScreen();
             }));
        });
    }
    
    /// <summary>
    /// Shows both timer texts and formats the value as hours:minutes:seconds, with negative values
    /// shown as 00:00:00; TimeSpan.Hours holds only the part below a day, so 90061 s shows
    /// 01:01:01.
    /// </summary>
    void SetTimerText(double value)
    {
        _TxtAddaTime.gameObject.SetActive(true);
        _TxtChallengeEnds.gameObject.SetActive(true);

        TimeSpan time = TimeSpan.FromSeconds(value);

        if (time <= TimeSpan.Zero)
        {
            time = TimeSpan.Zero;
        }

        string formattedTime = string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
        _TxtAddaTime.text = formattedTime;
    }

    /// <summary>
    /// Counts down using wall-clock deltas from DateTime.Now on each frame. With 0.4 s frames
    /// untilNextSecond goes 1, 0.6, 0.2, -0.2, then becomes 0.8 and onSecond receives the duration
    /// minus 1.2; onComplete runs once t reaches 0 or below.
    /// </summary>
    IEnumerator CountDownCR(double duration, Action<double> onSecond, Action onComplete)
    {
        double t = duration;
        float untilNextSecond = 1;
        DateTime lastDateTime = System.DateTime.Now;
        float elapsedSeconds = 0;
        while (t > 0)
        {
            elapsedSeconds = (float)(System.DateTime.Now - lastDateTime).TotalMilliseconds/1000;
            lastDateTime = System.DateTime.Now;
            t -= elapsedSeconds;
            untilNextSecond -= elapsedSeconds;
            if (untilNextSecond < 0) {
                // Only one second is added back per frame, so after a gap longer than a second
                // onSecond fires on the following frames until untilNextSecond is positive again.
                untilNextSecond ++;
                if (onSecond != null) {
                    onSecond(t);
                }
            }
            yield return null;
        }
        if (onComplete != null) {
            onComplete();
        }
    }

    /// <summary>
    /// Final tutorial prompt: clicks come back, the play text shows, and the Play button is placed
    /// just above the overlay so it is the visible target.
    /// </summary>
    void StartBheemTutorialAfterSendingPoke()
    {
        // Enable all
        EnableAllClicks();

        // Show message with arrow
        _TutorialOverlayScreen.SetActive(true);

        _TutorialOverlayText.text = _TutorialNowPlayText;

        // re-play on any event - hack for resetting the animator
        _TutorialOverlayText.GetComponent<Animator>().Play("PokeText", -1, 0);

        // Raise play button above the tutorial overlay
        _PlayButton.transform.SetSiblingIndex(_TutorialOverlayScreen.transform.GetSiblingIndex() + 1);
    }

    /// <summary>
    /// Only active objects are affected, since GetComponentsInChildren without arguments skips
    /// inactive ones; EnableAllClicks reaches the same set.
    /// </summary>
    void DisableAllClicks()
    {
        Button[] buttton = GetComponentsInChildren<Button>();
        Array.ForEach<Button>(buttton, b => b.interactable = false);
        TapButton[] tapButtons = GetComponentsInChildren<TapButton>();
        Array.ForEach<TapButton>(tapButtons, t => t.SetEnabled(false));
    }

    void EnableAllClicks()
    {
        Button[] buttton = GetComponentsInChildren<Button>();
        Array.ForEach<Button>(buttton, b => b.interactable = true);
        TapButton[] tapButtons = GetComponentsInChildren<TapButton>();
        Array.ForEach<TapButton>(tapButtons, t => t.SetEnabled(true));
    }

    /// <summary>
    /// After the tutorial poke lands on the player, their panel is raised above the overlay with
    /// its poke highlight for four seconds. Then clicks come back, the send text shows, the panel
    /// drops below the overlay, and copies of panel 2's highlight and poke icon are placed on the
    /// overlay. Tapping the copied icon, which is given a Button here, removes the overlay and
    /// calls OnTutorialSendPokeClicked(2).
    /// </summary>
    void StartBheemTutorialFlowAfterReceivingPoke()
    {
        SimpleEventManager.NotifyEvent(GameEvents.MP_Tutorial_Bheem_Auto_Poke);

        // Disable all buttons and show message, each subsequent action should enable all
        _TutorialOverlayScreen.SetActive(true);

        // Get player panel
        AddaPlayerPanel playerPanel = FindPanelForPlayerId(_PlayerID);

        // Raise to top
        playerPanel.transform.SetSiblingIndex(_TutorialOverlayScreen.transform.GetSiblingIndex()+1);

        // Highlight the player panel poke
        playerPanel.ShowPokeHighlight();

        // Wait for 4 seconds
        this.RunLater(4, () =>
        {
            // Enable all
            EnableAllClicks();

            // Show textarea
            _TutorialOverlayText.text = _TutorialGivePokeText;

            // re-play on any event - hack for resetting the animator
            _TutorialOverlayText.GetComponent<Animator>().Play("PokeText", -1, 0);

            // Move player panel back below the tutorial overlay
            playerPanel.transform.SetSiblingIndex(_TutorialOverlayScreen.transform.GetSiblingIndex()-1);

            // Stop (replace) poke highlight from player panel, and place above the tutorial overlay screen
            playerPanel.HidePokeHighlight();

            // Panel index 2 is the fixed target of the tutorial poke, so this step needs at least
            // three panels.
            GameObject pokeHighlight = _PlayerPanels[2].GetPokeHighlightObjectCopy();
            pokeHighlight.transform.SetParent(_TutorialOverlayScreen.transform);
            _PlayerPanels[2].StartPokeHighlightNudge(pokeHighlight);

            GameObject poke = _PlayerPanels[2].GetPokeIconObjectCopy();
            poke.transform.SetParent(_TutorialOverlayScreen.transform);
            poke.SetActive(true);

            // Attach component
            poke.AddComponent<Button>();
            poke.GetComponent<Button>().onClick.AddListener(() => {
                _PlayerPanels[2].StopPokeHighlightNudge(pokeHighlight);
                poke.SetActive(false);
                _TutorialOverlayScreen.SetActive(false);
                OnTutorialSendPokeClicked(2);
            });
        });
    }

    /// <summary>
    /// Keeps the logical state and its reason in step with the button's look; OnPlayButtonClicked
    /// reads the state and passes a refused tap to PlayButtonDisabledAndClicked.
    /// </summary>
    void SetPlayButtonComponentState(bool isActive, string reason = null)
    {
        _isPlayButtonActive = isActive;
        _isPlayButtonDisabledReason = reason;
        _PlayButton.GetComponent<Button>().SetEnabledLook(isActive);
    }

    /// <summary>
    /// With one participant or none the invite text is shown, otherwise the stored reason if there
    /// is one. Toasts are limited to one per two seconds of real time, so taps at 10.0 s and 11.5 s
    /// show one toast.
    /// </summary>
    void PlayButtonDisabledAndClicked()
    {
        if (_addaDetails.Participants.Count <= 1)
        {
            if (Time.realtimeSinceStartup - _lastTimeShown > 2)
            {
                _lastTimeShown = Time.realtimeSinceStartup;
                GlobalScreenHolder.ShowToast(InvitePeopleToastText);
            }
        }
        else if (_isPlayButtonDisabledReason != null)
        {
            if (Time.realtimeSinceStartup - _lastTimeShown > 2)
            {
                _lastTimeShown = Time.realtimeSinceStartup;
                GlobalScreenHolder.ShowToast(_isPlayButtonDisabledReason);
            }
        }
    }
}
