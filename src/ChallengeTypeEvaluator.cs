using UnityEngine;

public interface ChallengeTypeEvaluator
{
    /// <summary>
    /// The context is taken by value, so later changes to the caller's copy are not seen.
    /// </summary>
    void Initialize(ChallengeContextInfo context);
    void Evaluate();
    void UpdateHUD();
    // This run's score as the challenge counts it.
    int GetFinalScore();
    // The adda's leader once this run's score counts; null outside an adda.
    AddaAPIModel.Participant GetCurrentLeader();
}

public static class ChallengeLeader
{
    public static AddaAPIModel.Participant Self(ChallengeContextInfo context)
    {
        return context._details == null ? null : context._details.Participants.Find(p => p.ParticipantID == context._participantId);
    }

    // The player leads only with a run strictly better than the server's leader; on a tie the
    // server's leader stays.
    public static AddaAPIModel.Participant Find(ChallengeContextInfo context, int finalScore)
    {
        if (context._details == null || context._details.Participants.Count == 0)
        {
            return null;
        }
        AddaAPIModel.Participant leader = context._details.GetCurrentLeader();
        AddaAPIModel.Participant self = Self(context);
        return self != null && finalScore > leader.CurrentChallengeScore ? self : leader;
    }
}
