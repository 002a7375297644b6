using System;
using System.Collections.Generic;
using AddaAPIModel;
using BestHTTP;
using BestHTTP.Forms;
using BestHTTP.JSON;
using UnityEngine;

/// <summary>
/// The client of the game server's Adda API over BestHTTP: registers the player, creates, joins,
/// lists and leaves addas, reads an adda's details and the player's notifications. Answers come
/// on the main thread, in a frame after the call; every callback gets an error text (null on
/// success) that the screens show as a toast. The bot adda (BheemDaAddaManager) never goes to the
/// server: its details and pokes are its own. Requests are made for the active player
/// (MultiplayerModeHandler.GetActivePlayerId).
/// </summary>
public class AddaAPIManager
{
    public enum eCanJoinCode
    {
        awesome,
        invalid_code,
        adda_full,
        call_fail
    }

    const string BASE_URL = "https://service.game.example/adda/";

    public const string ERROR_CALL_FAILED = "Could not reach the server. Please try again.";
    public const string ERROR_NO_PLAYER = "Create your profile first.";

    const string KEY_NUMBER_OF_ADDAS = "ADDA_NUMBER_OF_ADDAS";

    /// <summary>
    /// How many addas on the server the player is in, as last learnt from a list, create, join or
    /// leave answer.
    /// </summary>
    public int NumberOfAddas
    {
        get { return PlayerPrefs.GetInt(KEY_NUMBER_OF_ADDAS, 0); }
        private set { PlayerPrefs.SetInt(KEY_NUMBER_OF_ADDAS, value); }
    }

    public void RegisterPlayer(string givenName, Texture2D pic, Action<string, string, string> onDone)
    {
        // onDone(err, playerId, jpgUrl); the picture, when there is one, is sent with the name.
        Dictionary<string, string> fields = new Dictionary<string, string>();
        fields["given_name"] = givenName;
        if (pic != null)
        {
            fields["jpg"] = Convert.ToBase64String(pic.EncodeToJPG());
        }
        Send(HTTPMethods.Post, "player/register", fields, (err, answer) =>
        {
            if (err != null)
            {
                onDone(err, null, null);
                return;
            }
            onDone(null, (string)answer["player_id"], (string)answer["jpg_url"]);
        });
    }

    public void CreateAdda(string addaName, Action<string, Details> onDone)
    {
        SendForDetails(HTTPMethods.Post, "create", new Dictionary<string, string> { { "adda_name", addaName } }, onDone);
    }

    /// <summary>
    /// Asks whether a code names an adda with room for one more; call_fail when the server could
    /// not be asked.
    /// </summary>
    public void CanJoinAdda(string addaCode, Action<eCanJoinCode> onDone)
    {
        Send(HTTPMethods.Get, "canJoin", new Dictionary<string, string> { { "adda_code", addaCode } }, (err, answer) =>
        {
            eCanJoinCode code;
            if (err != null || !Enum.TryParse((string)answer["can_join"], out code))
            {
                code = eCanJoinCode.call_fail;
            }
            onDone(code);
        });
    }

    public void JoinAdda(string addaCode, Action<string, Details> onDone)
    {
        SendForDetails(HTTPMethods.Post, "join", new Dictionary<string, string> { { "adda_code", addaCode } }, onDone);
    }

    /// <summary>
    /// The player's addas on the server, as gists; the bot adda is not among them.
    /// </summary>
    public void ListAddas(Action<string, List<Gist>> onDone)
    {
        Send(HTTPMethods.Get, "list", new Dictionary<string, string>(), (err, answer) =>
        {
            if (err != null)
            {
                onDone(err, null);
                return;
            }
            DateTime serverTime = ServerTime(answer);
            List<Gist> gists = new List<Gist>();
            foreach (object adda in (List<object>)answer["addas"])
            {
                gists.Add(new Gist((Dictionary<string, object>)adda, serverTime));
            }
            NumberOfAddas = gists.Count;
            onDone(null, gists);
        });
    }

    public void GetAddaDetails(string addaId, Action<string, Details> onDone)
    {
        if (addaId == BheemDaAddaManager.BHEEM_DA_ADDA_ID)
        {
            BheemDaAddaManager.GetAddaDetails(onDone);
            return;
        }
        SendForDetails(HTTPMethods.Get, "details", new Dictionary<string, string> { { "adda_id", addaId } }, onDone);
    }

    public void LeaveAdda(string addaId, Action<string> onDone)
    {
        Send(HTTPMethods.Post, "leave", new Dictionary<string, string> { { "adda_id", addaId } }, (err, answer) =>
        {
            if (err == null)
            {
                NumberOfAddas = Convert.ToInt32(answer["number_of_addas"]);
            }
            onDone(err);
        });
    }

    /// <summary>
    /// The notifications the server keeps for the player, newest first.
    /// </summary>
    public void GetNotifications(Action<string, AddaAPIModel.Notification[]> onDone)
    {
        Send(HTTPMethods.Get, "notifications", new Dictionary<string, string>(), (err, answer) =>
        {
            if (err != null)
            {
                onDone(err, null);
                return;
            }
            DateTime serverTime = ServerTime(answer);
            List<AddaAPIModel.Notification> notifications = new List<AddaAPIModel.Notification>();
            foreach (object n in (List<object>)answer["notifications"])
            {
                notifications.Add(new AddaAPIModel.Notification((Dictionary<string, object>)n, serverTime));
            }
            onDone(null, notifications.ToArray());
        });
    }

    /// <summary>
    /// Tells the adda's other players that the active player now holds the challenge's top score.
    /// </summary>
    public void SendHighestScoreNotifications(Details details)
    {
        Send(HTTPMethods.Post, "notify/highestScore", new Dictionary<string, string> { { "adda_id", details.AddaID } }, (err, answer) =>
        {
            if (err != null)
            {
                Debug.LogWarning("[AddaAPI] highest score notification: " + err);
            }
        });
    }

    /// <summary>
    /// Tells each listed player that the active player has just beaten their score.
    /// </summary>
    public void SendBeatScoreNotifications(Details details, string[] beatenPlayerIds)
    {
        Dictionary<string, string> fields = new Dictionary<string, string> { { "adda_id", details.AddaID }, { "beaten_ids", string.Join(",", beatenPlayerIds) } };
        Send(HTTPMethods.Post, "notify/beatScore", fields, (err, answer) =>
        {
            if (err != null)
            {
                Debug.LogWarning("[AddaAPI] beat score notification: " + err);
            }
        });
    }

    /// <summary>
    /// Sends a poke to a participant, its type by number as the poke records keep it; limitHit runs
    /// before onDone when the server refuses more pokes for that participant.
    /// </summary>
    public void PokeParticipantInAdda(Details details, Participant participant, PokeType type, Action<string> onDone, Action limitHit)
    {
        if (details.AddaID == BheemDaAddaManager.BHEEM_DA_ADDA_ID)
        {
            BheemDaAddaManager.PokeParticipant(participant.ParticipantID, type, onDone);
            return;
        }
        Dictionary<string, string> fields = new Dictionary<string, string> { { "adda_id", details.AddaID }, { "to_id", participant.ParticipantID }, { "poke_type", ((int)type).ToString() } };
        Send(HTTPMethods.Post, "poke", fields, (err, answer) =>
        {
            if (err == null && answer.ContainsKey("limit_hit") && (bool)answer["limit_hit"])
            {
                limitHit();
            }
            onDone(err);
        });
    }

    /// <summary>
    /// Sends the active player's final score of the adda's current challenge; the server keeps the
    /// player's best of that challenge and answers with the adda's details.
    /// </summary>
    public void SubmitScore(Details details, long score, Action<string, Details> onDone)
    {
        Dictionary<string, string> fields = new Dictionary<string, string> { { "adda_id", details.AddaID }, { "challenge_iid", details.CurrentChallenge.ChallengeIID }, { "score", score.ToString() } };
        SendForDetails(HTTPMethods.Post, "score/submit", fields, onDone);
    }

    void SendForDetails(HTTPMethods method, string path, Dictionary<string, string> fields, Action<string, Details> onDone)
    {
        Send(method, path, fields, (err, answer) =>
        {
            if (err != null)
            {
                onDone(err, null);
                return;
            }
            if (answer.ContainsKey("number_of_addas"))
            {
                NumberOfAddas = Convert.ToInt32(answer["number_of_addas"]);
            }
            onDone(null, new Details((Dictionary<string, object>)answer["adda"], ServerTime(answer)));
        });
    }

    static DateTime ServerTime(Dictionary<string, object> answer)
    {
        return AddaAPIUtils.DateTimeFromEpoch(Convert.ToInt64(answer["server_time"]));
    }

    /// <summary>
    /// Sends the fields (in the query for GET, as a form otherwise) with the active player's id,
    /// and hands on the decoded answer, or an error: the server's own message for a refused call,
    /// ERROR_CALL_FAILED when it could not be reached or answered nonsense. Registering and asking
    /// about a code are the calls a player without a profile can make.
    /// </summary>
    void Send(HTTPMethods method, string path, Dictionary<string, string> fields, Action<string, Dictionary<string, object>> onDone)
    {
        string playerId = MultiplayerModeHandler.GetActivePlayerId();
        if (playerId == null && path != "player/register" && path != "canJoin")
        {
            onDone(ERROR_NO_PLAYER, null);
            return;
        }
        if (playerId != null)
        {
            fields["player_id"] = playerId;
        }

        string url = BASE_URL + path;
        HTTPUrlEncodedForm form = new HTTPUrlEncodedForm();
        if (method == HTTPMethods.Get)
        {
            List<string> query = new List<string>();
            foreach (KeyValuePair<string, string> f in fields)
            {
                query.Add(Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value));
            }
            url += "?" + string.Join("&", query.ToArray());
        }
        else
        {
            foreach (KeyValuePair<string, string> f in fields)
            {
                form.AddField(f.Key, f.Value);
            }
        }

        HTTPRequest request = new HTTPRequest(new Uri(url), method, (req, resp) =>
        {
            Dictionary<string, object> answer = null;
            if (req.State == HTTPRequestStates.Finished && resp != null)
            {
                answer = Json.Decode(resp.DataAsText) as Dictionary<string, object>;
            }
            if (answer == null)
            {
                Debug.LogWarning("[AddaAPI] " + path + " failed: " + req.State + (req.Exception != null ? " " + req.Exception.Message : ""));
                onDone(ERROR_CALL_FAILED, null);
                return;
            }
            if (resp.StatusCode != 200 || answer.ContainsKey("error"))
            {
                string error = answer.ContainsKey("error") ? answer["error"] as string : null;
                onDone(string.IsNullOrEmpty(error) ? ERROR_CALL_FAILED : error, null);
                return;
            }
            onDone(null, answer);
        });
        if (method != HTTPMethods.Get)
        {
            request.SetForm(form);
        }
        request.Send();
    }
}
