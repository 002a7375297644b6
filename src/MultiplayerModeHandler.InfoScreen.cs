using System;
using System.Collections.Generic;
using UnityEngine;
using PelviVex.Core.UI;

/// <summary>
/// The adda lobby's link to the adda's own screen (AddaInfoScreen): entering an adda opens it, and
/// the forced-create screen reaches it. Also the adda screen's own state: the notes wallet, the
/// boosts carried between plays of a challenge, the free-play count, the rank rewards, the
/// score-notification flags and the per-challenge analytics counters, kept in PlayerPrefs.
/// </summary>
public partial class MultiplayerModeHandler
{
    public AddaInfoScreen _AddaInfoScreen;
    public AddaChallengeCompleteScreen _ChallengeCompleteScreen;

    // Notes a finishing rank earns (rank 1 first); ranks past the end earn nothing.
    public static int[] _RewardsForRank = { 100, 50, 25 };

    // Plays of a challenge that need no video or notes before a replay costs one.
    public const int NUM_FREE_PLAYS = 1;

    private const string KEY_DEFAULT_BOOSTS = "ADDA_DEFAULT_BOOSTS";
    private const string KEY_FREE_PLAYS_USED = "ADDA_FREE_PLAYS_USED_";
    private const string KEY_CHECK_HIGHEST_SCORE = "ADDA_CHECK_HIGHEST_SCORE";
    private const string KEY_CHECK_BEAT_SCORE = "ADDA_CHECK_BEAT_SCORE";

    // The last leaderboard seen for each challenge, to find whom the player has just passed.
    private static readonly Dictionary<string, List<AddaAPIModel.Participant>> _OldSortedParticipants = new Dictionary<string, List<AddaAPIModel.Participant>>();

    public static AddaInfoScreen GetAddaInfoScreenRef()
    {
        return _Instance._AddaInfoScreen;
    }

    static partial void ShowAddaInfoScreen(AddaAPIModel.Details details, string playerId, UIWindow[] history)
    {
        _Instance._AddaInfoScreen.Show(details, GetAddaAPIManager(), playerId, history);
    }

    // False, taking nothing, when the wallet holds fewer notes than asked.
    public static bool SpendNotes(int notes)
    {
        if (notes < 0 || GetNumberOfNotes() < notes)
        {
            return false;
        }
        AddNotes(-notes);
        return true;
    }

    public static int GetRewardForRank(int rank)
    {
        return rank >= 1 && rank <= _RewardsForRank.Length ? _RewardsForRank[rank - 1] : 0;
    }

    public static void ClearLastChallengePlayedIID(string addaId)
    {
        PlayerPrefs.DeleteKey(KEY_LAST_CHALLENGE_PLAYED + addaId);
    }

    // The boosts the player took into the last play, offered again on a replay of the challenge.
    public static int GetDefaultNumberOfBoosts()
    {
        return PlayerPrefs.GetInt(KEY_DEFAULT_BOOSTS, 0);
    }

    public static void ClearDefaultNumberOfBoosts()
    {
        PlayerPrefs.DeleteKey(KEY_DEFAULT_BOOSTS);
    }

    // Boosts bought on top of the default: they join the default and the challenge's bought count.
    public static void SetBoostBoughtInSession(int bought)
    {
        if (bought <= 0)
        {
            return;
        }
        PlayerPrefs.SetInt(KEY_DEFAULT_BOOSTS, GetDefaultNumberOfBoosts() + bought);
        PlayerPrefs.SetInt(KEY_BOOSTS_BOUGHT, GetTotalBoostBoughtInChallenge() + bought);
    }

    // True while the plays started in the adda's current challenge stay below the free ones (the
    // store offers Play), false once a replay must be paid for with a video or notes.
    public static bool HasFreePlayLeftForChallenge(string addaId)
    {
        return PlayerPrefs.GetInt(KEY_FREE_PLAYS_USED + addaId, 0) < NUM_FREE_PLAYS;
    }

    public static void ResetNumFreePlaysExceededForChallenge(string addaId)
    {
        PlayerPrefs.DeleteKey(KEY_FREE_PLAYS_USED + addaId);
    }

    public static bool ShouldCheckHighestScore()
    {
        return PlayerPrefs.GetInt(KEY_CHECK_HIGHEST_SCORE, 0) == 1;
    }

    public static void SetCheckHighestScore(bool check)
    {
        PlayerPrefs.SetInt(KEY_CHECK_HIGHEST_SCORE, check ? 1 : 0);
    }

    public static bool ShouldCheckBeatScore()
    {
        return PlayerPrefs.GetInt(KEY_CHECK_BEAT_SCORE, 0) == 1;
    }

    public static void SetCheckBeatScore(bool check)
    {
        PlayerPrefs.SetInt(KEY_CHECK_BEAT_SCORE, check ? 1 : 0);
    }

    // Null when no leaderboard of that challenge was seen yet.
    public static List<AddaAPIModel.Participant> GetOldSortedParticipants(string challengeIID)
    {
        List<AddaAPIModel.Participant> old;
        return _OldSortedParticipants.TryGetValue(challengeIID, out old) ? old : null;
    }

    public static void SetOldSortedParticipants(string challengeIID, List<AddaAPIModel.Participant> participants)
    {
        _OldSortedParticipants[challengeIID] = new List<AddaAPIModel.Participant>(participants);
    }

    public static void IncrementTotalPokeCountPerChallenge()
    {
        PlayerPrefs.SetInt(KEY_POKES_SENT, GetTotalPokeSentInChallenge() + 1);
    }

    public static void IncrementReplaysCountInChallenge()
    {
        PlayerPrefs.SetInt(KEY_REPLAYS, GetTotalReplaysInChallenge() + 1);
    }

    // The adda whose challenge is being run; its final score goes to the server at game over.
    private static AddaAPIModel.Details _ActiveAddaDetails;

    // The entry to a challenge from the adda screen: the challenge is recorded as played in this
    // adda, the play counts against the free ones, and the run starts with the challenge type's
    // configuration on the challenge's terrains, the adda's leading score to beat, the boosts
    // taken into it and the pokes received.
    public static void InitChallengeMode(AddaAPIModel.Details details, int boosts, PokeConfigInfo[] pokes, OpponentPlayerInfo[] opponents, bool didWatchAd = false, bool didSpendNotes = false)
    {
        PlayerPrefs.SetString(KEY_LAST_CHALLENGE_PLAYED + details.AddaID, details.CurrentChallenge.ChallengeIID);
        PlayerPrefs.SetInt(KEY_FREE_PLAYS_USED + details.AddaID, PlayerPrefs.GetInt(KEY_FREE_PLAYS_USED + details.AddaID, 0) + 1);
        _ActiveAddaDetails = details;
        ChallengeContextInfo context = _Instance.GetChallengeContext(details.CurrentChallenge.Type);
        context._details = details;
        context._startTerrain = details.CurrentChallenge.StartTerrainID;
        context._gameTerrains = details.CurrentChallenge.LoopableTerrainSequence.ToArray();
        context._pokes = pokes;
        context._participantId = details.AddaID == BheemDaAddaManager.BHEEM_DA_ADDA_ID ? BheemDaAddaManager.BheemAddaPlayerId : GetActivePlayerId();
        context._highScore = details.Participants.Count == 0 ? 0 : (int)details.GetCurrentLeader().CurrentChallengeScore;
        if (_Instance._challengModeHandler._BoostPowerUp != null)
        {
            _Instance._challengModeHandler._BoostPowerUp._BoostCount = boosts;
        }
        _Instance.InitChallengeMode(context);
    }

    // The run's result on the challenge-complete screen while its final score goes to the server
    // (the bot adda keeps no scores there); a failed send offers a retry, and the screen closes
    // once the score is in and the result has shown for its time, or when the retry fails too.
    void SubmitChallengeScore()
    {
        AddaAPIModel.Details details = _ActiveAddaDetails;
        _ActiveAddaDetails = null;
        if (details == null || details.AddaID == BheemDaAddaManager.BHEEM_DA_ADDA_ID)
        {
            return;
        }
        int score = _challengModeHandler.GetActiveChallengeEvaluator().GetFinalScore();
        AddaAPIModel.Participant self = details.Participants.Find(p => p.ParticipantID == GetActivePlayerId());
        AddaAPIModel.Participant leader = details.GetCurrentLeader();
        AddaChallengeCompleteScreen screen = _ChallengeCompleteScreen;
        int waiting = 2;
        Action closeWhenDone = () =>
        {
            if (--waiting == 0)
            {
                screen.Close();
            }
        };
        Action submit = () => GetAddaAPIManager().SubmitScore(details, score, (err, updated) =>
        {
            if (err != null)
            {
                screen.OnScoreSubmitError();
                return;
            }
            Debug.Log("[Adda] Score " + score + " submitted in " + updated.AddaName);
            // The adda screen shows the new standings when it is back in focus, and tells the
            // others of a new top or beaten score.
            _AddaInfoScreen.setNewDetails(updated);
            SetCheckHighestScore(true);
            SetCheckBeatScore(true);
            closeWhenDone();
        });
        screen.Show(details.CurrentChallenge.Type, score, (int)self.CurrentChallengeScore, (int)leader.CurrentChallengeScore, self.JpgUrl, leader.JpgUrl, screen.Close, submit, closeWhenDone);
        submit();
    }

    public static string GetChallengeObjectiveForType(AddaChallengeType type)
    {
        switch (type)
        {
            case AddaChallengeType.Laddoo_Collection:
                return "Collect the most laddoos";
            case AddaChallengeType.High_Score:
                return "Score the most points";
            case AddaChallengeType.Object_Collection:
                return "Collect the most matkas";
        }
        return string.Empty;
    }
}
