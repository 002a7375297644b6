// Stand-in for the game server's adda-screen calls: score notifications to the other players and pokes, left in each player's notification list.
using System;
using System.Collections.Generic;

public sealed partial class GameServer
{
    // Pokes one player may send another in one challenge.
    public int PokeLimit = 3;
    private readonly Dictionary<string, int> _pokesSent = new Dictionary<string, int>();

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
            string key = adda.ChallengeIid + ":" + player.Id + ":" + to;
            int sent;
            _pokesSent.TryGetValue(key, out sent);
            if (sent >= PokeLimit)
            {
                return Response.Json(new Dictionary<string, object> { { "limit_hit", true } });
            }
            _pokesSent[key] = sent + 1;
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
