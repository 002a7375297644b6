// Stand-in for the game server's challenge score submit: the player's best score of the adda's running challenge, kept in the participant record the leaderboard reads.
using System;
using System.Collections.Generic;

public sealed partial class GameServer
{
    public const string ErrorChallengeOver = "This challenge is over";

    // Called once from the constructor; adding the routes again only replaces them.
    public void AddChallengeRoutes()
    {
        Route("POST", "/adda/score/submit", request => WithMemberAdda(request, (p, player, adda) =>
        {
            Advance(adda);
            string iid = p.ContainsKey("challenge_iid") ? p["challenge_iid"] : "";
            if (!adda.ChallengeActive || iid != adda.ChallengeIid)
            {
                return Response.Json(new Dictionary<string, object> { { "error", ErrorChallengeOver } }, 409);
            }
            long score;
            if (!p.ContainsKey("score") || !long.TryParse(p["score"], out score) || score < 0)
            {
                return Response.Json(new Dictionary<string, object> { { "error", "A score is needed" } }, 400);
            }
            Dictionary<string, object> me = adda.Participants[player.Id];
            bool playedThisChallenge = (string)me["last_challenge_iid_played"] == adda.ChallengeIid;
            if (!playedThisChallenge || score > Convert.ToInt64(me["score"]))
            {
                me["score"] = score;
                me["scored_at_ts"] = Now();
                me["last_challenge_iid_played"] = adda.ChallengeIid;
                adda.ParticipantVersions[player.Id]++;
            }
            return DetailsAnswer(adda, player);
        }));
    }
}
