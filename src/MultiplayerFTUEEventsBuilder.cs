/*
 * Records analytics for the multiplayer first-time tutorial and the adda gateway popup. Start
 * subscribes to tutorial and popup events. Most handlers bump a per-step attempt counter kept in
 * PlayerPrefs, so counts survive restarts, then build a parameter dictionary and republish it on a
 * matching analytics event through SimpleEventManager. The popup flow keeps state: opening the
 * popup creates _AddaGatewayPopupParameters with its trigger and subscribes to four button events,
 * and each button click adds the action and level and sends that dictionary. The play flow
 * likewise shares _PlayerDieCount between play start, a death handler and play finish.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.SimpleEventSystem;

public class MultiplayerFTUEEventsBuilder : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs keys, one per tutorial step, so each step keeps its own persistent attempt
    /// count.
    /// </summary>
    private static string ATTEMPTS_BHEEM_START = "attempts_in_bheem_tutorial_start";
    private static string ATTEMPTS_ENTER_POKE_STORE = "attempts_in_enter_poke_store";
    private static string ATTEMPTS_POKE_SENT = "attempts_in_poke_sending";
    private static string ATTEMPTS_GAME_PLAY = "attempts_in_game_start";
    private static string ATTEMPTS_GAME_END = "attempts_in_game_end";
    private static string ATTEMPTS_CREATE_ADDA = "attempts_in_create_adda";

    /// <summary>
    /// Created when the popup opens and filled in by SendAddaGatewayPopUpEvent, so it must exist
    /// before any gateway button event arrives.
    /// </summary>
    private Dictionary <ANALYTICS_EVENT_PARAMETERS, object> _AddaGatewayPopupParameters;
    private Dictionary <ANALYTICS_EVENT_PARAMETERS, object> _BheemTutorialStartParameters;

    /// <summary>
    /// Deaths counted between OnPlayStarted and OnPlayFinished, then reported with the finish
    /// event.
    /// </summary>
    private int _PlayerDieCount;

    /// <summary>
    /// The first call for a key stores 1, and later calls read the value and add one; Save writes
    /// to disk on every call so a crash does not lose the count.
    /// </summary>
    private static void IncrementAttemptsFor(string attemptType)
    {
        if (!PlayerPrefs.HasKey(attemptType))
        {
            PlayerPrefs.SetInt(attemptType, 1);
        }
        else
        {
            int attempts = PlayerPrefs.GetInt(attemptType);
            attempts++;
            PlayerPrefs.SetInt(attemptType, attempts);
        }
        PlayerPrefs.Save();
    }

    private static int GetAttemptsFor(string attemptType)
    {
        // Falls back to 1 when the key has never been set, so a step read before any increment
        // reports 1, not 0.
        return PlayerPrefs.GetInt(attemptType, 1);
    }

    private static MultiplayerFTUEEventsBuilder _Instance;

    void Awake ()
    {
        // Unity calls Start only on enabled scripts, so a duplicate disabled here never subscribes
        // to the events.
        if (_Instance != null)
        {
            this.enabled = false;
        }
        
        _Instance = this;
    }

    void Start ()
    {
        // The int casts in these handlers expect an int payload; any other payload type throws
        // InvalidCastException.
        SimpleEventManager.RegisterForEvent (GameEvents.AddaGatewayPopUp_user_initiated, () => OnUserInitiatedAddaGatewayPopUp ());
        SimpleEventManager.RegisterForEvent (GameEvents.AddaGatewayPopUp_forced, () => OnForcedAddaGatewayPopUp ());
        SimpleEventManager.RegisterForEvent (GameEvents.Show_bheem_adda_from_listing_ftue, (data) => OnBheemTutorialEntered (ANALYTICS_SCREEN_NAMES.ADDA_LISTING_SCREEN, (int)data));
        SimpleEventManager.RegisterForEvent (GameEvents.Player_sent_poke_tutorial, (data) => OnPlayerSentPoke ((int)data));
        SimpleEventManager.RegisterForEvent (GameEvents.MP_Play_Started_Tutorial, (data) => OnPlayStarted ((int)data));
        SimpleEventManager.RegisterForEvent (GameEvents.MP_Play_finished_tutorial, (data) => OnPlayFinished ((int)data));
        SimpleEventManager.RegisterForEvent (GameEvents.MP_adda_created_tutorial, (data) => OnAddaCreated ((int)data));
        SimpleEventManager.RegisterForEvent (GameEvents.MP_Tutorial_Bheem_Auto_Poke, OnPlayerReceivedAutoPoke);
        SimpleEventManager.RegisterForEvent (GameEvents.MP_Tutorial_Bheem_Enter_Poke_Store, OnPlayerEnterPokeStore);
    }

    private void RegisterForAddaGatewayPopUpEvents()
    {
        // Clears the four button events first, so opening the popup again replaces the handlers
        // instead of adding a second set, as far as DeRegisterForEvents removes them.
        DeRegisterForAddaGatewayPopUpEvents();

        BraleLiaAnalyticsHandler.RegisterForEvent (GameEvents.JoinClickOnAddaGateway, (userAction) => 
            {
                // The payload is cast to ANALYTICS_STRINGS, so publishers must pass that enum as
                // the user action.
                SendAddaGatewayPopUpEvent((ANALYTICS_STRINGS)userAction);
                // A Join click also counts as entering the tutorial, with the gateway as source
                // and zero other addas.
                OnBheemTutorialEntered(ANALYTICS_SCREEN_NAMES.ADDA_GATEWAY_JOIN, 0);
            });

        BraleLiaAnalyticsHandler.RegisterForEvent (GameEvents.EnterAddaCodeClickOnAddaGateway, (userAction) => 
            {
                SendAddaGatewayPopUpEvent((ANALYTICS_STRINGS)userAction);
            });

        BraleLiaAnalyticsHandler.RegisterForEvent (GameEvents.CloseClickOnAddaGateway, (userAction) => 
            {
                SendAddaGatewayPopUpEvent((ANALYTICS_STRINGS)userAction);
            });

        BraleLiaAnalyticsHandler.RegisterForEvent (GameEvents.CloseOnLevel2ClickOnAddaGateway, (userAction) => 
            {
                SendAddaGatewayPopUpEvent((ANALYTICS_STRINGS)userAction);
            });
    }

    private void DeRegisterForAddaGatewayPopUpEvents()
    {
        BraleLiaAnalyticsHandler.DeRegisterForEvents (new GameEvents[] {
            GameEvents.JoinClickOnAddaGateway,
            GameEvents.EnterAddaCodeClickOnAddaGateway,
            GameEvents.CloseClickOnAddaGateway,
            GameEvents.CloseOnLevel2ClickOnAddaGateway
        });
    }

    private void OnUserInitiatedAddaGatewayPopUp()
    {
        RegisterForAddaGatewayPopUpEvents ();

        // A fresh dictionary per popup open, so a trigger from an earlier open does not carry
        // over.
        _AddaGatewayPopupParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> ();
        _AddaGatewayPopupParameters.Add (ANALYTICS_EVENT_PARAMETERS.TRIGGER, ANALYTICS_STRINGS.TRIGGER_USER_INITIATED.ToCustomStr ());
    }

    private void SendAddaGatewayPopUpEvent (ANALYTICS_STRINGS userAction)
    {
        // AddOrReplace lets repeated clicks overwrite ACTION and PLAYER_LEVEL without a
        // duplicate-key exception, while TRIGGER from the popup open stays in place.
        _AddaGatewayPopupParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.ACTION, userAction.ToCustomStr ());
        _AddaGatewayPopupParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.PLAYER_LEVEL, RankAndMissionsHandler.GetCurrentRank ());

        // The same dictionary instance is sent each time, so a listener that keeps it sees later
        // changes.
        SimpleEventManager.NotifyEvent (GameEvents.AddaGatewayPopUpClose, _AddaGatewayPopupParameters);
    }

    private void OnForcedAddaGatewayPopUp ()
    {
        RegisterForAddaGatewayPopUpEvents ();

        _AddaGatewayPopupParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> ();
        _AddaGatewayPopupParameters.Add (ANALYTICS_EVENT_PARAMETERS.TRIGGER, ANALYTICS_STRINGS.TRIGGER_FORCED.ToCustomStr ());
    }

    private void OnBheemTutorialEntered (ANALYTICS_SCREEN_NAMES source, int numAddas)
    {
        _BheemTutorialStartParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> ();

        // Increments before reading, so the first entry reports 1 attempt, the second 2, and so
        // on.
        IncrementAttemptsFor (ATTEMPTS_BHEEM_START);

        _BheemTutorialStartParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.SOURCE_SCREEN, source.ToCustomStr ());
        _BheemTutorialStartParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.TUTORIAL_ATTEMPTS, GetAttemptsFor (ATTEMPTS_BHEEM_START));
        _BheemTutorialStartParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.PLAYER_LEVEL, RankAndMissionsHandler.GetCurrentRank ());
        _BheemTutorialStartParameters.AddOrReplace (ANALYTICS_EVENT_PARAMETERS.NUM_OTHER_ADDA, numAddas);

        SimpleEventManager.NotifyEvent (GameEvents.Bheem_adda_ftue_open_analytics, _BheemTutorialStartParameters);
    }

    private void OnPlayerReceivedAutoPoke ()
    {
        Dictionary <ANALYTICS_EVENT_PARAMETERS, object> autoPokeParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> ();
        // Reads the tutorial-start counter without incrementing it, so this reports how many times
        // the tutorial was started.
        autoPokeParameters.Add (ANALYTICS_EVENT_PARAMETERS.TUTORIAL_ATTEMPTS, GetAttemptsFor (ATTEMPTS_BHEEM_START));
        SimpleEventManager.NotifyEvent (GameEvents.MP_Tutorial_Bheem_Auto_Poke_Analytics, autoPokeParameters);
    }

    private void OnPlayerEnterPokeStore ()
    {
        IncrementAttemptsFor (ATTEMPTS_ENTER_POKE_STORE);

        Dictionary <ANALYTICS_EVENT_PARAMETERS, object> enterPokeStoreParams = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> ();
        enterPokeStoreParams.Add (ANALYTICS_EVENT_PARAMETERS.TUTORIAL_ATTEMPTS, GetAttemptsFor (ATTEMPTS_ENTER_POKE_STORE));
        SimpleEventManager.NotifyEvent (GameEvents.MP_Tutorial_Bheem_Enter_Poke_Store_Analytics, enterPokeStoreParams);
    }

    private void OnPlayerSentPoke (int numAddas)
    {
        IncrementAttemptsFor (ATTEMPTS_POKE_SENT);

        Dictionary <ANALYTICS_EVENT_PARAMETERS, object> pokeParams = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> () {
            { ANALYTICS_EVENT_PARAMETERS.TUTORIAL_ATTEMPTS, GetAttemptsFor (ATTEMPTS_POKE_SENT) },
            { ANALYTICS_EVENT_PARAMETERS.PLAYER_LEVEL, RankAndMissionsHandler.GetCurrentRank () },
            { ANALYTICS_EVENT_PARAMETERS.NUM_OTHER_ADDA, numAddas }
        };

        SimpleEventManager.NotifyEvent (GameEvents.Player_sent_poke_tutorial_analytics, pokeParams);
    }

    private void OnPlayStarted (int numAddas)
    {
        IncrementAttemptsFor (ATTEMPTS_GAME_PLAY);

        // Resets the count and re-subscribes after deregistering, so a handler left from an
        // earlier play does not count each death twice.
        _PlayerDieCount = 0;
        BraleLiaAnalyticsHandler.DeRegisterForEvent (GameEvents.Multiplayer_player_die);
        // Example: three multiplayer deaths before finish give MULTIPLAYER_PLAYER_DEATH 3 in
        // OnPlayFinished.
        BraleLiaAnalyticsHandler.RegisterForEvent (GameEvents.Multiplayer_player_die, () => 
        {
            _PlayerDieCount++;
        });

        Dictionary <ANALYTICS_EVENT_PARAMETERS, object> gameStartPlayParams = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> () {
            { ANALYTICS_EVENT_PARAMETERS.TUTORIAL_ATTEMPTS, GetAttemptsFor (ATTEMPTS_GAME_PLAY) },
            { ANALYTICS_EVENT_PARAMETERS.PLAYER_LEVEL, RankAndMissionsHandler.GetCurrentRank () },
            { ANALYTICS_EVENT_PARAMETERS.NUM_OTHER_ADDA, numAddas }
        };

        SimpleEventManager.NotifyEvent (GameEvents.MP_Play_Started_Tutorial_analytics, gameStartPlayParams);
    }

    private void OnPlayFinished (int numAddas)
    {
        IncrementAttemptsFor (ATTEMPTS_GAME_END);

        Dictionary <ANALYTICS_EVENT_PARAMETERS, object> gameFinishParams = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> () {
            { ANALYTICS_EVENT_PARAMETERS.TUTORIAL_ATTEMPTS, GetAttemptsFor (ATTEMPTS_GAME_END) },
            { ANALYTICS_EVENT_PARAMETERS.PLAYER_LEVEL, RankAndMissionsHandler.GetCurrentRank () },
            { ANALYTICS_EVENT_PARAMETERS.NUM_OTHER_ADDA, numAddas },
            { ANALYTICS_EVENT_PARAMETERS.MULTIPLAYER_PLAYER_DEATH, _PlayerDieCount },
            { ANALYTICS_EVENT_PARAMETERS.MULTIPLAYER_TUTORIAL_SCORE, LaddooController.GetLaddoosCollected () }
        };

        SimpleEventManager.NotifyEvent (GameEvents.MP_Play_finished_tutorial_analytics, gameFinishParams);
        // Unsubscribes after sending, so deaths after the tutorial play ends are not counted into
        // the next run.
        BraleLiaAnalyticsHandler.DeRegisterForEvent (GameEvents.Multiplayer_player_die);
    }

    private void OnAddaCreated (int numAddas)
    {
        IncrementAttemptsFor (ATTEMPTS_CREATE_ADDA);

        Dictionary <ANALYTICS_EVENT_PARAMETERS, object> createAddaParams = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object> () {
            { ANALYTICS_EVENT_PARAMETERS.TUTORIAL_ATTEMPTS, GetAttemptsFor (ATTEMPTS_CREATE_ADDA) },
            { ANALYTICS_EVENT_PARAMETERS.PLAYER_LEVEL, RankAndMissionsHandler.GetCurrentRank () },
            { ANALYTICS_EVENT_PARAMETERS.NUM_OTHER_ADDA, numAddas }
        };

        SimpleEventManager.NotifyEvent (GameEvents.MP_adda_created_tutorial_analytics, createAddaParams);
    }
}
