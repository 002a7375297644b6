using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The analytics builders' side of the event hub: the listeners they register here are kept per
/// event, so deregistering an event removes every listener registered here for it (and none that
/// the game registered on SimpleEventManager itself). It also fills the parameters that every
/// adda event carries.
/// </summary>
public static class BraleLiaAnalyticsHandler
{
    private static readonly Dictionary<GameEvents, List<Delegate>> _registered = new Dictionary<GameEvents, List<Delegate>>();

    public static void RegisterForEvent(GameEvents gameEvent, Action listener)
    {
        SimpleEventManager.RegisterForEvent(gameEvent, listener);
        Track(gameEvent, listener);
    }

    public static void RegisterForEvent(GameEvents gameEvent, Action<object> listener)
    {
        SimpleEventManager.RegisterForEvent(gameEvent, listener);
        Track(gameEvent, listener);
    }

    /// <summary>
    /// Removes every listener registered here for the event; the listener argument the builders
    /// pass (a fresh empty lambda) names no registration, so it is not used.
    /// </summary>
    public static void DeRegisterForEvent(GameEvents gameEvent, Action listener = null)
    {
        List<Delegate> listeners;
        if (!_registered.TryGetValue(gameEvent, out listeners))
        {
            return;
        }
        foreach (Delegate registered in listeners)
        {
            SimpleEventManager.DeRegisterForEvent(gameEvent, registered);
        }
        listeners.Clear();
    }

    public static void DeRegisterForEvents(GameEvents[] gameEvents)
    {
        foreach (GameEvents gameEvent in gameEvents)
        {
            DeRegisterForEvent(gameEvent);
        }
    }

    // When the app started, on the engine's clock.
    public static DateTime GetAppLaunchTime()
    {
        return DateTime.Now - TimeSpan.FromSeconds(Time.realtimeSinceStartup);
    }

    /// <summary>
    /// Adds (or replaces) the asked adda parameters, read from the adda's details: its code and
    /// name, the challenge's type, whether it is on and the minutes it has left, the player's rank
    /// by current score (1 is the leader, 0 when the player is not in it) and the number of players.
    /// </summary>
    public static void AddCommonAddaParameters(List<ANALYTICS_EVENT_PARAMETERS> parameterTypes, ref Dictionary<ANALYTICS_EVENT_PARAMETERS, object> parameters, AddaAPIModel.Details details)
    {
        foreach (ANALYTICS_EVENT_PARAMETERS type in parameterTypes)
        {
            switch (type)
            {
                case ANALYTICS_EVENT_PARAMETERS.ADDA_CODE:
                    parameters.AddOrReplace(type, details.AddaCode);
                    break;
                case ANALYTICS_EVENT_PARAMETERS.ADDA_NAME:
                    parameters.AddOrReplace(type, details.AddaName);
                    break;
                case ANALYTICS_EVENT_PARAMETERS.CHALLENGE_TYPE:
                    parameters.AddOrReplace(type, details.CurrentChallenge.Type.ToString());
                    break;
                case ANALYTICS_EVENT_PARAMETERS.CHALLENGE_ACTIVE:
                    parameters.AddOrReplace(type, (details.CurrentChallenge.IsActive ? ANALYTICS_STRINGS.YES : ANALYTICS_STRINGS.NO).ToCustomStr());
                    break;
                case ANALYTICS_EVENT_PARAMETERS.CHALLENGE_REMAINING_TIME:
                    long secondsLeft = AddaAPIUtils.GetTimeRemainingFromTS(details._ServerTimeAtSync, details._ClientTimeAtSync, details.CurrentChallenge.EndTS);
                    parameters.AddOrReplace(type, Math.Max(0L, secondsLeft) / 60);
                    break;
                case ANALYTICS_EVENT_PARAMETERS.MP_RANK:
                    parameters.AddOrReplace(type, PlayerRank(details));
                    break;
                case ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_PLAYERS:
                    parameters.AddOrReplace(type, details.Participants.Count);
                    break;
            }
        }
    }

    private static int PlayerRank(AddaAPIModel.Details details)
    {
        string playerId = details.AddaID == BheemDaAddaManager.BHEEM_DA_ADDA_ID ? BheemDaAddaManager.BheemAddaPlayerId : MultiplayerModeHandler.GetActivePlayerId();
        AddaAPIModel.Participant player = details.ParticipantForID(playerId);
        if (player == null)
        {
            return 0;
        }
        return 1 + details.Participants.FindAll(p => p.CurrentChallengeScore > player.CurrentChallengeScore).Count;
    }

    private static void Track(GameEvents gameEvent, Delegate listener)
    {
        List<Delegate> listeners;
        if (!_registered.TryGetValue(gameEvent, out listeners))
        {
            listeners = new List<Delegate>();
            _registered[gameEvent] = listeners;
        }
        listeners.Add(listener);
    }
}
