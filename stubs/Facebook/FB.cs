// Stand-in for the Facebook SDK for Unity's FB class (Facebook.Unity): one local player signs in; the friends, scores and pictures are what FBStandIn has been given; answers come back at once.
// At each login the player's friends (with their scores) and invitable friends are read from facebook-friends.json in the data folder, when it is there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; internal set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            Debug.Log("FB: initialized");
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, FBStandIn.DeclinesLogin, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, FBStandIn.DeclinesPublish, callback);
        }

        /// <summary>
        /// Every permission asked for is granted unless FBStandIn.DeclinesLogin or DeclinesPublish
        /// is set, and no dialog is shown, whereas the SDK shows a login dialog in which the player
        /// may grant only some of them.
        /// </summary>
        private static void LogIn(IEnumerable<string> permissions, bool declined, FacebookDelegate<ILoginResult> callback)
        {
            Result result = new Result();
            if (declined)
            {
                Debug.Log("FB: login cancelled by the player");
                result.Cancelled = true;
                result.AccessToken = AccessToken.CurrentAccessToken;
            }
            else
            {
                List<string> granted = new List<string>();
                if (AccessToken.CurrentAccessToken != null)
                {
                    granted.AddRange(AccessToken.CurrentAccessToken.Permissions);
                }
                foreach (string p in permissions ?? new string[0])
                {
                    if (!granted.Contains(p))
                    {
                        granted.Add(p);
                    }
                }
                FBStandIn.ReadFriendsFile();
                AccessToken.CurrentAccessToken = new AccessToken("standin-token-" + FBStandIn.LocalUserId, FBStandIn.LocalUserId, DateTime.UtcNow.AddDays(60), granted);
                Debug.Log("FB: " + FBStandIn.LocalUserName + " logged in with " + Utilities.ToCommaSeparateList(granted));
                result.AccessToken = AccessToken.CurrentAccessToken;
                result.RawResult = "{\"user_id\":\"" + FBStandIn.LocalUserId + "\"}";
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            Debug.Log("FB: logged out");
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Result result = Answer(query, method, formData);
            Debug.Log("FB: " + method + " " + query + (result.Error != null ? " -> " + result.Error : ""));
            if (callback != null)
            {
                callback(result);
            }
        }

        private static Result Answer(string query, HttpMethod method, IDictionary<string, string> formData)
        {
            string path = query.Split('?')[0];
            if (!IsLoggedIn)
            {
                return new Result { Error = "An active access token must be used to query information about the current user." };
            }
            if (path == "/app/scores" && method == HttpMethod.GET)
            {
                List<object> data = new List<object>();
                foreach (FBStandIn.Friend f in FBStandIn.ScoresHighestFirst())
                {
                    data.Add(new Dictionary<string, object>
                    {
                        { "score", f.Score },
                        { "user", new Dictionary<string, object> { { "id", f.Id }, { "name", f.Name } } }
                    });
                }
                return Result.FromJson(Facebook.MiniJSON.Json.Serialize(new Dictionary<string, object> { { "data", data } }));
            }
            if (path == "/me/scores" && method == HttpMethod.POST)
            {
                long score;
                string text;
                if (formData == null || !formData.TryGetValue("score", out text) || !long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out score))
                {
                    return new Result { Error = "Graph API error: 400 Bad Request" };
                }
                if (!new List<string>(AccessToken.CurrentAccessToken.Permissions).Contains("publish_actions"))
                {
                    return new Result { Error = "403 Forbidden" };
                }
                FBStandIn.SetScore(FBStandIn.LocalUserId, FBStandIn.LocalUserName, score);
                return Result.FromJson("{\"success\":true}");
            }
            if (path.EndsWith("/picture", StringComparison.Ordinal) && method == HttpMethod.GET)
            {
                // Any path ending in /picture gets a new blank 100×100 texture here, whoever the
                // user is, whereas the SDK fills Texture with the image it downloads.
                Result picture = Result.FromJson("{}");
                picture.Texture = new Texture2D(100, 100);
                return picture;
            }
            // Here any other path or method gets this error, whereas the Graph API answers many
            // more queries.
            return new Result { Error = "Graph API error: 400 Bad Request" };
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            // The to, filters, excludeIds, maxRecipients and data arguments are ignored here, and
            // every invitable friend counts as a recipient, whereas the SDK opens a dialog in
            // which the player picks recipients or cancels.
            List<string> sentTo = FBStandIn.InvitableFriends.ConvertAll(f => f.Id);
            FBStandIn.AppRequests.Add(message);
            Debug.Log("FB: app request \"" + title + "\" sent to " + sentTo.Count + " friends (" + string.Join(", ", FBStandIn.InvitableFriends.ConvertAll(f => f.Name)) + "): " + message);
            if (callback != null)
            {
                callback(new Result { RequestID = "standin-request-" + FBStandIn.AppRequests.Count, To = sentTo, RawResult = "{}" });
            }
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            // Here photoURL is ignored and every share succeeds with a post id, whereas the SDK
            // shows a share dialog that the player can cancel.
            FBStandIn.Shares.Add(contentURL + " | " + contentTitle + " | " + contentDescription);
            Debug.Log("FB: share link " + contentURL + " \"" + contentTitle + "\" (" + Mobile.ShareDialogMode + ")");
            if (callback != null)
            {
                callback(new Result { PostId = "standin-post-" + FBStandIn.Shares.Count, RawResult = "{\"postId\":\"standin-post-" + FBStandIn.Shares.Count + "\"}" });
            }
        }

        public static class Mobile
        {
            public static ShareDialogMode ShareDialogMode { get; set; }
        }
    }

    // What the Facebook stand-in holds: the local player, the friends' scores, and what was sent.
    public static class FBStandIn
    {
        public class Friend
        {
            public string Id;
            public string Name;
            public long Score;
        }

        private static readonly List<Friend> s_Scores = new List<Friend>();

        public static string LocalUserId = "100000000000001";
        public static string LocalUserName = "Local Player";
        public static bool DeclinesLogin;
        public static bool DeclinesPublish;
        public static readonly List<Friend> InvitableFriends = new List<Friend>();
        public static readonly List<string> Shares = new List<string>();
        public static readonly List<string> AppRequests = new List<string>();

        public static void SetScore(string id, string name, long score)
        {
            Friend f = s_Scores.Find(e => e.Id == id);
            if (f == null)
            {
                f = new Friend { Id = id, Name = name };
                s_Scores.Add(f);
            }
            f.Score = score;
        }

        // The file's shape: {"friends": [{"id": "2001", "name": "Indumati Devi", "score": 3000}, ...],
        //                   "invitable_friends": [{"id": "3001", "name": "Tuntun Mausi"}, ...]}
        public static void ReadFriendsFile()
        {
            string path = Path.Combine(Application.persistentDataPath, "facebook-friends.json");
            if (!File.Exists(path))
            {
                return;
            }
            Dictionary<string, object> file = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(File.ReadAllText(path));
            List<object> friends = (List<object>)file["friends"];
            List<object> invitable = (List<object>)file["invitable_friends"];
            foreach (Dictionary<string, object> friend in friends)
            {
                SetScore((string)friend["id"], (string)friend["name"], (long)friend["score"]);
            }
            foreach (Dictionary<string, object> friend in invitable)
            {
                if (!InvitableFriends.Exists(f => f.Id == (string)friend["id"]))
                {
                    InvitableFriends.Add(new Friend { Id = (string)friend["id"], Name = (string)friend["name"] });
                }
            }
            Debug.Log("FB: " + friends.Count + " friends and " + invitable.Count + " invitable friends from " + path);
        }

        public static List<Friend> ScoresHighestFirst()
        {
            List<Friend> list = new List<Friend>(s_Scores);
            list.Sort((x, y) => y.Score.CompareTo(x.Score));
            return list;
        }

        public static void Reset()
        {
            s_Scores.Clear();
            InvitableFriends.Clear();
            Shares.Clear();
            AppRequests.Clear();
            DeclinesLogin = false;
            DeclinesPublish = false;
            AccessToken.CurrentAccessToken = null;
            FB.IsInitialized = false;
            FB.Mobile.ShareDialogMode = ShareDialogMode.DEFAULT;
        }
    }
}
