// Stand-in for the game server's Adda API and device identity (MMaadhar): players, addas and their challenges kept in memory, answered in the JSON shapes AddaAPIModel (Details, Gist, Notification) and MMaadharClient parse.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;

public sealed partial class GameServer
{
    public sealed class AddaPlayer
    {
        public string Id;
        public string GivenName;
        public string JpgUrl;
        public byte[] Jpg;
        public readonly List<Dictionary<string, object>> Notifications = new List<Dictionary<string, object>>();
    }

    // One adda: members in the order they joined, each with a participant record (ext) and its
    // version, and the running challenge (AddaChallengeType numbers: 1 laddoo collection, 2 high
    // score, 3 object collection).
    public sealed class Adda
    {
        public string Id;
        public string Code;
        public string Name;
        public long CreatedAt;
        public readonly List<string> Members = new List<string>();
        public readonly Dictionary<string, Dictionary<string, object>> Participants = new Dictionary<string, Dictionary<string, object>>();
        public readonly Dictionary<string, int> ParticipantVersions = new Dictionary<string, int>();
        public bool ChallengeActive;
        public string ChallengeIid = "";
        public long ChallengeType = 1;
        public long ChallengeStart;
        public long ChallengeEnd;
        public long ChallengeSequence;
        public Dictionary<string, object> LastChallengeGist;
        // The pokes each member received in the running challenge.
        public readonly Dictionary<string, List<object>> Pokes = new Dictionary<string, List<object>>();
    }

    public readonly Dictionary<string, AddaPlayer> AddaPlayers = new Dictionary<string, AddaPlayer>();
    public readonly List<Adda> Addas = new List<Adda>();

    // Devices known by their MMaadhar id: secret and client ext.
    public readonly Dictionary<string, string> MMaadharSecrets = new Dictionary<string, string>();
    public readonly Dictionary<string, Dictionary<string, object>> MMaadharClientExt = new Dictionary<string, Dictionary<string, object>>();

    // Most players an adda takes; a challenge runs once two are in.
    public int AddaCapacity = 5;
    // A challenge's length; the environment variable GAME_CHALLENGE_SECONDS sets it for a start.
    public long ChallengeSeconds = long.Parse(Environment.GetEnvironmentVariable("GAME_CHALLENGE_SECONDS") ?? "86400");
    public string AddaTerrainConfigUrl = "http://cdn.example/baddalevelconfig_v300.bytes";
    public long AddaTerrainConfigMinVersion = 300;

    // The terrains of each challenge type: the start terrain, then the loop.
    public Dictionary<long, string[]> ChallengeTerrains = new Dictionary<long, string[]>
    {
        { 1, new[] { "adda_start", "adda_laddoo_1", "adda_laddoo_2" } },
        { 2, new[] { "adda_start", "adda_highscore_1", "adda_highscore_2" } },
        { 3, new[] { "adda_start", "adda_object_1", "adda_object_2" } }
    };

    public const string ErrorUnknownPlayer = "Unknown player";
    public const string ErrorInvalidCode = "There is no adda with that code";
    public const string ErrorAddaFull = "That adda is full";
    public const string ErrorNoAdda = "This adda does not exist any more";
    public const string ErrorNotMember = "You are not in this adda";

    private const string AddaCodeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

    private void AddAddaRoutes()
    {
        AddAddaScreenRoutes();
        Route("POST", "/adda/player/register", request =>
        {
            Dictionary<string, string> p = Params(request);
            string name;
            if (!p.TryGetValue("given_name", out name) || string.IsNullOrWhiteSpace(name))
            {
                return Response.Json(new Dictionary<string, object> { { "error", "A name is needed" } }, 400);
            }
            AddaPlayer player = new AddaPlayer { Id = NewHex(32), GivenName = name.Trim(), JpgUrl = "" };
            string jpg;
            if (p.TryGetValue("jpg", out jpg) && jpg.Length > 0)
            {
                player.Jpg = Convert.FromBase64String(jpg);
                player.JpgUrl = "https://service.game.example/adda/pics/" + player.Id + ".jpg";
                Route("GET", "/adda/pics/" + player.Id + ".jpg", picRequest =>
                {
                    Response picture = new Response();
                    picture.ContentType = "image/jpeg";
                    picture.Body = player.Jpg;
                    return picture;
                });
            }
            lock (this)
            {
                AddaPlayers[player.Id] = player;
            }
            return Response.Json(new Dictionary<string, object> { { "player_id", player.Id }, { "given_name", player.GivenName }, { "jpg_url", player.JpgUrl } });
        });

        Route("POST", "/adda/create", request => WithPlayer(request, (p, player) =>
        {
            string name;
            if (!p.TryGetValue("adda_name", out name) || string.IsNullOrWhiteSpace(name))
            {
                return Response.Json(new Dictionary<string, object> { { "error", "An adda name is needed" } }, 400);
            }
            Adda adda = new Adda { Id = NewHex(32), Code = NewCode(), Name = name.Trim(), CreatedAt = Now() };
            Addas.Add(adda);
            AddMember(adda, player);
            return DetailsAnswer(adda, player);
        }));

        // Asked before the player has a profile too.
        Route("GET", "/adda/canJoin", request =>
        {
            Dictionary<string, string> p = Params(request);
            lock (this)
            {
                Adda adda = AddaByCode(p);
                bool member = adda != null && p.ContainsKey("player_id") && adda.Members.Contains(p["player_id"]);
                string answer = adda == null ? "invalid_code" : adda.Members.Count >= AddaCapacity && !member ? "adda_full" : "awesome";
                return Response.Json(new Dictionary<string, object> { { "can_join", answer } });
            }
        });

        Route("POST", "/adda/join", request => WithPlayer(request, (p, player) =>
        {
            Adda adda = AddaByCode(p);
            if (adda == null)
            {
                return Response.Json(new Dictionary<string, object> { { "error", ErrorInvalidCode } }, 404);
            }
            if (!adda.Members.Contains(player.Id))
            {
                if (adda.Members.Count >= AddaCapacity)
                {
                    return Response.Json(new Dictionary<string, object> { { "error", ErrorAddaFull } }, 409);
                }
                foreach (string member in adda.Members)
                {
                    Notify(AddaPlayers[member], player.GivenName + " joined " + adda.Name);
                }
                AddMember(adda, player);
            }
            return DetailsAnswer(adda, player);
        }));

        Route("GET", "/adda/list", request => WithPlayer(request, (p, player) =>
        {
            List<object> gists = new List<object>();
            foreach (Adda adda in Addas)
            {
                if (adda.Members.Contains(player.Id))
                {
                    Advance(adda);
                    gists.Add(Gist(adda));
                }
            }
            return Response.Json(new Dictionary<string, object> { { "addas", gists }, { "server_time", Now() } });
        }));

        Route("GET", "/adda/details", request => WithPlayer(request, (p, player) =>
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
            return DetailsAnswer(adda, player);
        }));

        Route("POST", "/adda/leave", request => WithPlayer(request, (p, player) =>
        {
            Adda adda = AddaById(p);
            if (adda == null || !adda.Members.Contains(player.Id))
            {
                return Response.Json(new Dictionary<string, object> { { "error", ErrorNotMember } }, 403);
            }
            adda.Members.Remove(player.Id);
            adda.Participants.Remove(player.Id);
            adda.ParticipantVersions.Remove(player.Id);
            if (adda.Members.Count == 0)
            {
                Addas.Remove(adda);
            }
            return Response.Json(new Dictionary<string, object> { { "status", "ok" }, { "number_of_addas", AddaCount(player) } });
        }));

        Route("GET", "/adda/notifications", request => WithPlayer(request, (p, player) =>
        {
            List<object> newestFirst = new List<object>(player.Notifications);
            newestFirst.Reverse();
            return Response.Json(new Dictionary<string, object> { { "notifications", newestFirst }, { "server_time", Now() } });
        }));

        Route("POST", "/mmaadhar/register", request =>
        {
            lock (this)
            {
                string mmid = NewHex(24);
                string secret = NewHex(32);
                MMaadharSecrets[mmid] = secret;
                MMaadharClientExt[mmid] = new Dictionary<string, object>();
                return Response.Json(new Dictionary<string, object> { { "mmid", mmid }, { "secret", secret } });
            }
        });

        Route("POST", "/mmaadhar/clientExt", request =>
        {
            Dictionary<string, string> p = Params(request);
            lock (this)
            {
                string mmid = p.ContainsKey("mmid") ? p["mmid"] : "";
                string secret;
                if (!MMaadharSecrets.TryGetValue(mmid, out secret) || !p.ContainsKey("secret") || p["secret"] != secret)
                {
                    return Response.Json(new Dictionary<string, object> { { "error", "Unknown device" } }, 403);
                }
                Dictionary<string, object> ext = BestHTTP.JSON.Json.Decode(p.ContainsKey("ext") ? p["ext"] : "") as Dictionary<string, object>;
                if (ext == null)
                {
                    return Response.Json(new Dictionary<string, object> { { "error", "No ext" } }, 400);
                }
                foreach (KeyValuePair<string, object> item in ext)
                {
                    MMaadharClientExt[mmid][item.Key] = item.Value;
                }
                return Response.Json(new Dictionary<string, object> { { "status", "ok" } });
            }
        });
    }

    // Leaves a message for a player, as the notification screen lists them.
    public void Notify(AddaPlayer player, string message)
    {
        player.Notifications.Add(new Dictionary<string, object> { { "message", message }, { "created_at_ts", Now() } });
    }

    // The query's and the form's fields together.
    private static Dictionary<string, string> Params(Request request)
    {
        Dictionary<string, string> fields = request.Method == "GET" ? new Dictionary<string, string>() : request.Form;
        foreach (string pair in request.Query.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            fields[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = WebUtility.UrlDecode(eq < 0 ? "" : pair.Substring(eq + 1));
        }
        return fields;
    }

    private Response WithPlayer(Request request, Func<Dictionary<string, string>, AddaPlayer, Response> answer)
    {
        Dictionary<string, string> p = Params(request);
        lock (this)
        {
            AddaPlayer player;
            if (!p.ContainsKey("player_id") || !AddaPlayers.TryGetValue(p["player_id"], out player))
            {
                return Response.Json(new Dictionary<string, object> { { "error", ErrorUnknownPlayer } }, 403);
            }
            return answer(p, player);
        }
    }

    private Adda AddaByCode(Dictionary<string, string> p)
    {
        string code = p.ContainsKey("adda_code") ? p["adda_code"].Trim().ToUpperInvariant() : "";
        return Addas.Find(a => a.Code == code);
    }

    private Adda AddaById(Dictionary<string, string> p)
    {
        string id = p.ContainsKey("adda_id") ? p["adda_id"] : "";
        return Addas.Find(a => a.Id == id);
    }

    private int AddaCount(AddaPlayer player)
    {
        return Addas.FindAll(a => a.Members.Contains(player.Id)).Count;
    }

    private void AddMember(Adda adda, AddaPlayer player)
    {
        adda.Members.Add(player.Id);
        adda.Participants[player.Id] = new Dictionary<string, object>
        {
            { "id", player.Id },
            { "given_name", player.GivenName },
            { "jpg_url", player.JpgUrl },
            { "last_challenge_iid_played", "00000000000000000000000000000000" },
            { "score", 0L },
            { "scored_at_ts", 0L }
        };
        adda.ParticipantVersions[player.Id] = 1;
        Advance(adda);
    }

    // A challenge starts once two players are in; one that has ended is kept as the last
    // challenge's gist and the next type's challenge starts.
    private void Advance(Adda adda)
    {
        long now = Now();
        if (adda.ChallengeActive && now >= adda.ChallengeEnd)
        {
            adda.LastChallengeGist = Gist(adda);
            adda.LastChallengeGist["challenge_iid"] = adda.ChallengeIid;
            adda.ChallengeActive = false;
            adda.ChallengeType = adda.ChallengeType % 3 + 1;
        }
        if (!adda.ChallengeActive && adda.Members.Count >= 2)
        {
            adda.ChallengeActive = true;
            adda.ChallengeIid = NewHex(32);
            adda.ChallengeSequence++;
            adda.ChallengeStart = now;
            adda.ChallengeEnd = now + ChallengeSeconds;
            adda.Pokes.Clear();
        }
    }

    private Response DetailsAnswer(Adda adda, AddaPlayer player)
    {
        Advance(adda);
        string[] terrains = ChallengeTerrains[adda.ChallengeType];
        List<object> shared = new List<object>
        {
            Shared("current_challenge", "1", new Dictionary<string, object>
            {
                { "is_active", adda.ChallengeActive },
                { "challenge_iid", adda.ChallengeIid },
                { "type", adda.ChallengeType },
                { "start_ts", adda.ChallengeStart },
                { "end_ts", adda.ChallengeEnd },
                { "terrain_config_min_version", AddaTerrainConfigMinVersion },
                { "terrain_config_download_url", AddaTerrainConfigUrl },
                { "sequence_number", adda.ChallengeSequence },
                { "start_terrain_id", terrains[0] },
                { "loopable_terrain_seq", new List<object>(terrains[1..]) }
            })
        };
        foreach (string member in adda.Members)
        {
            shared.Add(Shared("participant-" + member, adda.ParticipantVersions[member].ToString(), adda.Participants[member]));
            List<object> pokes;
            adda.Pokes.TryGetValue(member, out pokes);
            pokes = pokes ?? new List<object>();
            shared.Add(Shared("poke-receiver-" + member, pokes.Count.ToString(), new Dictionary<string, object> { { "id", member }, { "pokes", new List<object>(pokes) } }));
        }
        if (adda.LastChallengeGist != null)
        {
            shared.Add(Shared("last_challenge_gist", "1", adda.LastChallengeGist));
        }
        Dictionary<string, object> details = new Dictionary<string, object>
        {
            { "adda_id", adda.Id },
            { "adda_name", adda.Name },
            { "adda_code", adda.Code },
            { "created_at_ts", adda.CreatedAt },
            { "shared_objs", shared }
        };
        return Response.Json(new Dictionary<string, object> { { "adda", details }, { "server_time", Now() }, { "number_of_addas", AddaCount(player) } });
    }

    private Dictionary<string, object> Gist(Adda adda)
    {
        List<object> participants = new List<object>();
        foreach (string member in adda.Members)
        {
            participants.Add(new Dictionary<string, object>(adda.Participants[member]));
        }
        return new Dictionary<string, object>
        {
            { "adda_id", adda.Id },
            { "adda_code", adda.Code },
            { "adda_name", adda.Name },
            { "current_challenge_type", adda.ChallengeType },
            { "current_challenge_is_active", adda.ChallengeActive },
            { "last_challenge_iid", adda.LastChallengeGist == null ? "" : adda.LastChallengeGist["challenge_iid"] },
            { "current_challenge_iid", adda.ChallengeIid },
            { "current_challenge_start_ts", adda.ChallengeStart },
            { "current_challenge_end_ts", adda.ChallengeEnd },
            { "current_challenge_sequence_number", adda.ChallengeSequence },
            { "participants_list", participants }
        };
    }

    private static Dictionary<string, object> Shared(string name, string version, Dictionary<string, object> ext)
    {
        return new Dictionary<string, object> { { "shared_name", name }, { "ext_version", version }, { "ext", ext } };
    }

    private string NewCode()
    {
        string code;
        do
        {
            char[] letters = new char[6];
            for (int i = 0; i < letters.Length; i++)
            {
                letters[i] = AddaCodeLetters[RandomNumberGenerator.GetInt32(AddaCodeLetters.Length)];
            }
            code = new string(letters);
        }
        while (Addas.Exists(a => a.Code == code));
        return code;
    }

    private static string NewHex(int length)
    {
        return Convert.ToHexString(RandomNumberGenerator.GetBytes(length / 2)).ToLowerInvariant();
    }

    private static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
