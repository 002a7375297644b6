// Stand-in for the game server's adda-screen calls: score notifications to the other players and pokes, kept on the receiver's poke record of the running challenge and left in their notification list.
using System;
using System.Collections.Generic;

public sealed partial class GameServer
{
    // Pokes one player may receive in one challenge.
    public int PokeLimit = 2;

    private void AddAddaScreenRoutes()
    {
        Route("POST", "/adda/notify/highestScore", request => WithMemberAdda(request, (p, player, adda) =>
        {
            foreach (string member in adda.Members)
            {
                if (member != player.Id)
                {
                    Notify(AddaPlayers[member], player.GivenName + " has the highest score in " + adda.Name + "!");
                }
            }
            return Response.Json(new Dictionary<string, object> { { "status", "ok" } });
        }));

        Route("POST", "/adda/notify/beatScore", request => WithMemberAdda(request, (p, player, adda) =>
        {
            string ids = p.ContainsKey("beaten_ids") ? p["beaten_ids"] : "";
            foreach (string id in ids.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                if (id != player.Id && adda.Members.Contains(id))
                {
                    Notify(AddaPlayers[id], player.GivenName + " beat your score in " + adda.Name + "!");
                }
            }
            return Response.Json(new Dictionary<string, object> { { "status", "ok" } });
        }));

        Route("POST", "/adda/poke", request => WithMemberAdda(request, (p, player, adda) =>
        {
            string to = p.ContainsKey("to_id") ? p["to_id"] : "";
            if (!adda.Members.Contains(to))
            {
                return Response.Json(new Dictionary<string, object> { { "error", ErrorNotMember } }, 403);
            }
            long type;
            if (!p.ContainsKey("poke_type") || !long.TryParse(p["poke_type"], out type))
            {
                return Response.Json(new Dictionary<string, object> { { "error", "A poke type is needed" } }, 400);
            }
            Advance(adda);
            List<object> pokes;
            if (!adda.Pokes.TryGetValue(to, out pokes))
            {
                pokes = adda.Pokes[to] = new List<object>();
            }
            if (pokes.Count >= PokeLimit)
            {
                return Response.Json(new Dictionary<string, object> { { "limit_hit", true } });
            }
            pokes.Add(new Dictionary<string, object> { { "from_participant_id", player.Id }, { "to_participant_id", to }, { "type", type }, { "given_at_ts", Now() } });
            Notify(AddaPlayers[to], player.GivenName + " poked you in " + adda.Name + "!");
            return Response.Json(new Dictionary<string, object> { { "limit_hit", false } });
        }));
    }

    private Response WithMemberAdda(Request request, Func<Dictionary<string, string>, AddaPlayer, Adda, Response> answer)
    {
        return WithPlayer(request, (p, player) =>
        {
            Adda adda = AddaById(p);
            if (adda == null)
            {
                return Response.Json(new Dictionary<string, object> { { "error", ErrorNoAdda } }, 404);
            }
            if (!adda.Members.Contains(player.Id))
            {
                return Response.Json(new Dictionary<string, object> { { "error", ErrorNotMember } }, 403);
            }
            return answer(p, player, adda);
        });
    }
}
