/*
 * Connects the game to Facebook for a friends' high-score leaderboard: it logs the player in,
 * persists the login state, posts the local high score and periodically rebuilds the roster shown
 * by LeaderBoardUIController. Login is two-stage (read permissions, then publish_actions), and
 * only full success stores the user ID and token and turns on auto-login. _FBUserID is the shared
 * switch: the update coroutine polls only while it is non-null, and ForceClearFBLogin nulls it to
 * pause polling. StartupFB must be called after Awake to start polling and show the default
 * roster; server results are merged with the default entries and the player's own score before
 * display.
 */
using System.Collections;
using System.Collections.Generic;
using GameAnalyticsSDK;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class FBHandler : MonoBehaviour {
    public GameObject _FBPopUpController;
    
    static string FB_ACCESS_TOKEN_PREF_KEY = "z_player_pref_fb_handler_access_token";
    static string FB_USER_ID_PREF_KEY = "z_player_pref_fb_handler_user_id";
    static string FB_SHOULD_AUTO_LOGIN_KEY = "z_player_pref_fb_should_auto_login";
    /// <summary>
    /// Persisted flag that makes the first successful UI login report FirstTime = true only once
    /// per install.
    /// </summary>
    static string FB_DID_UNLOCK_SWAMI_KEY = "z_player_pref_fb_did_get_laddoos";
    
    public Text _FBLogoutButton;
    
    /// <summary>
    /// Upper bound on rows handed to SetupRoster by BuildRoster.
    /// </summary>
    public int _RosterSize;
    public ScoreEntry[] _DefaultScoreEntries;

    /// <summary>
    /// Seconds between leaderboard fetches, passed directly to WaitForSeconds.
    /// </summary>
    public int _LeaderboardUpdateInterval;
    
    public bool _FBHandlerLoggedIn;

    LeaderBoardUIController _LeaderBoardUIController;
    
    List<ScoreEntry> _DefaultScoreEntriesList;
    
    private bool _CachedDidUnlockSwami = false;

    private bool shouldAutoLogin = false;
    
    
    [System.Serializable]
    public class ScoreEntry {
        public string name;
        public long score;
        public string userID;
        public Sprite sprite;

        /// <summary>
        /// Set only through SetMine and never reset, so an entry object once marked stays marked
        /// across later searches.
        /// </summary>
        private bool isMe = false;

        public bool IsMe() {
            return isMe;
        }

        public void SetMine() {
            isMe = true;
        }
    }

    private bool ready = false;
    
    private string _FBUserID;

    public static FBHandler _Instance;

    private bool pendingLogin = false;

    public delegate void FBInternalLogin(bool status);
    /// <summary>
    /// Invoked with true before the Facebook login request and with false when its read-permission
    /// callback ends; it must be assigned before any login, or the call throws
    /// NullReferenceException.
    /// </summary>
    public FBInternalLogin _ReallyLogin;
    
    /// <summary>
    /// Runs before StartupFB, so the default roster is already sorted by descending score and the
    /// saved user ID is loaded by the time polling starts.
    /// </summary>
    private void Awake() {
        _Instance = this;
        // LoginCR waits for the SDK to be initialized, and nothing else initializes it.
        if (!FB.IsInitialized) FB.Init();
        _LeaderBoardUIController = FindObjectOfType<LeaderBoardUIController>();
        _DefaultScoreEntriesList = new List<ScoreEntry>();
        _DefaultScoreEntriesList.AddRange(_DefaultScoreEntries);
        _DefaultScoreEntriesList.Sort((x, y) => y.score.CompareTo(x.score));
        
        if (ZPlayerPrefs.HasKey(FB_SHOULD_AUTO_LOGIN_KEY)) {
            shouldAutoLogin = ZPlayerPrefs.GetInt(FB_SHOULD_AUTO_LOGIN_KEY) == 1;
        }
        
        if (ZPlayerPrefs.HasKey(FB_USER_ID_PREF_KEY)) {
            _FBUserID = ZPlayerPrefs.GetString(FB_USER_ID_PREF_KEY);
        }
        InitDidUnlockSwami();
    }
    
    /// <summary>
    /// A missing key is written as 0 so later reads take the HasKey branch.
    /// </summary>
    private void InitDidUnlockSwami() {
        if (ZPlayerPrefs.HasKey(FB_DID_UNLOCK_SWAMI_KEY)) {
            _CachedDidUnlockSwami = ZPlayerPrefs.GetInt(FB_DID_UNLOCK_SWAMI_KEY) == 1 ? true : false;
        } else {
            _CachedDidUnlockSwami = false;
            ZPlayerPrefs.SetInt(FB_DID_UNLOCK_SWAMI_KEY, 0);
            PlayerPrefs.Save();
        }
    }
    
    private void SetDidUnlockSwami() {
        _CachedDidUnlockSwami = true;
        ZPlayerPrefs.SetInt(FB_DID_UNLOCK_SWAMI_KEY, 1);
        PlayerPrefs.Save();
    }

    // Use this for initialization
    void Start() {
    }

    /// <summary>
    /// Auto-login is delayed about a second and needs a connection; the leaderboard poller and
    /// default roster start regardless, and ready is set last.
    /// </summary>
    public void StartupFB() {
        if (shouldAutoLogin) {
            this.RunASecondAfterLaunch(() => {
                 InternetConnectionHandler.MaybeShowNoInternetPopup(connected => {
                     if(connected) {
                        StartCoroutine(LoginCR());                       
                     }
                 });
            });
        }
        StartCoroutine(AutoupdateLeaderboardCR());
        _LeaderBoardUIController.SetupRoster(_DefaultScoreEntriesList);
        ready = true;
    }

    public bool IsReady() {
        return ready;
    }
    
    /// <summary>
    /// The callback receives (success, firstTime); firstTime is true only when the persisted unlock
    /// flag was still unset, and the flag is set before the callback runs. When there is no
    /// connection the callback is not invoked.
    /// </summary>
    public void LoginToFBFromUI(System.Action<bool, bool> cb = null) {
        // Login returns (Success, FirstTime)
        GameAnalytics.NewDesignEvent("Leaderboard:FBLoginRequested");
        
        InternetConnectionHandler.MaybeShowNoInternetPopup(connected => {
            if(connected) {
                StartCoroutine(LoginCR(didLogin => {
                    if(didLogin) {
                        if(!_CachedDidUnlockSwami) {
                            this.SetDidUnlockSwami();
                            if(cb != null) cb(true, true);
                        } else {
                            if(cb != null) cb(true, false);
                        }
                        GameAnalytics.NewDesignEvent("Leaderboard:FBLoginSuccessful");
                    } else {
                        if(cb != null) cb(false, false);
                        GameAnalytics.NewDesignEvent("Leaderboard:FBLoginFailed");
                    }
                }));                            
            }
        });
    }

    /// <summary>
    /// When logged in, onFinish(false) fires after the local state is cleared; otherwise
    /// onFinish(true) fires as soon as the popup is shown, before any login has happened.
    /// </summary>
    public void ToggleFBFromUI(System.Action<bool> onFinish) {
        if (FB.IsLoggedIn) {
            FB.LogOut();
            ForceClearFBLogin(onSuccess => {
                if (onSuccess) {
                    if (_FBLogoutButton != null) {
                        _FBLogoutButton.text = "LOG IN";
                    }
                    onFinish(false);
                }
            });
        } else {
            _FBPopUpController.GetComponent<FBPopUpController>().ShowFBPopUp();
            onFinish(true);
        }
    }

    /// <summary>
    /// Waits each frame until the SDK reports initialized, then logs in. On success it persists
    /// auto-login, posts the current high score and updates the UI; on failure it wipes all stored
    /// login state.
    /// </summary>
    IEnumerator LoginCR(System.Action<bool> postLogin = null) {
        pendingLogin = true;
        Debug.Log("Waiting for initialize to login");
        while (!FB.IsInitialized) {
            yield return null;
        }

        ReallyLoginNow(didLogin => {
            if (didLogin) {
                shouldAutoLogin = true;
                ZPlayerPrefs.SetInt(FB_SHOULD_AUTO_LOGIN_KEY, 1);
                PlayerPrefs.Save();
                // ReallyLoginNow sets _FBUserID before reporting success, so this caches the new
                // user's image rather than a stale ID.
                _LeaderBoardUIController.CacheImageForUserID(_FBUserID);
                SaveMyScore(ScoreManager.GetHighScore());
                _LeaderBoardUIController.UpdateMyScoreInRoster();
                if (_FBLogoutButton != null) {
                    _FBLogoutButton.text = "LOG OUT";
                }
            } else {
                ForceClearFBLogin();
            }
            if (postLogin != null) postLogin(didLogin);
            pendingLogin = false;
        });
    }

    /// <summary>
    /// Succeeds only if the read-permission login returns a token and the follow-up publish login
    /// returns a token whose permission list includes publish_actions; every other path reports
    /// false. The user ID and token are saved before postLogin(true).
    /// </summary>
    void ReallyLoginNow(System.Action<bool> postLogin) {
        Debug.Log("Requesting login to facebook");
        GameAnalytics.NewDesignEvent("Leaderboard:FBInternalStarted");
        _ReallyLogin(true);
        FB.LogInWithReadPermissions(new List<string>() {"public_profile", "email", "user_friends"},
            tRes => {
            if (tRes.Cancelled || tRes.Error != null || tRes.AccessToken == null) {
                GameAnalytics.NewDesignEvent("Leaderboard:FBInternalFailed");
                Debug.Log("Could not login to facebook on error " + tRes.Error);
                postLogin(false);
            } else {
                GameAnalytics.NewDesignEvent("Leaderboard:FBInternalSuccess");
                GameAnalytics.NewDesignEvent("Leaderboard:FBPublishStarted");
                Debug.Log("Logged in to facebook. Now requesting publish_actions permission.");
                FB.LogInWithPublishPermissions(
                    new List<string>() {
                        "publish_actions"
                    },
                    pRes => {
                        // Unlike the read step, Cancelled is not checked here; a cancelled publish
                        // request counts as failure only when it has an error or no token.
                        if (pRes.Error != null || pRes.AccessToken == null) {
                            GameAnalytics.NewDesignEvent("Leaderboard:FBPublishFailed");
                            Debug.Log("Some error occured while getting publish_actions permission.");
                            postLogin(false);
                        } else {
                            GameAnalytics.NewDesignEvent("Leaderboard:FBPublishCompleted");
                            bool hasPublish = false;
                            foreach (string permission in pRes.AccessToken.Permissions) {
                                if (permission == "publish_actions") {
                                    hasPublish = true;
                                    break;
                                }
                            }

                            if (!hasPublish) {
                                GameAnalytics.NewDesignEvent("Leaderboard:FBPublishNoPerm");
                                Debug.Log("Could not get the publish_actions permission.");
                                postLogin(false);
                            } else {
                                GameAnalytics.NewDesignEvent("Leaderboard:FBPublishSuccess");
                                Debug.Log("Got publish_actions permission. Everything is awesome.");
                                Debug.Log("UserID: " + pRes.AccessToken.UserId);
                                Debug.Log("Expires at: " + pRes.AccessToken.ExpirationTime);
                                Debug.Log("Permissions: " +
                                          Facebook.Unity.Utilities.ToCommaSeparateList(
                                              pRes.AccessToken.Permissions));
                                ZPlayerPrefs.SetString(FB_ACCESS_TOKEN_PREF_KEY, pRes.AccessToken.TokenString);
                                ZPlayerPrefs.SetString(FB_USER_ID_PREF_KEY, pRes.AccessToken.UserId);
                                PlayerPrefs.Save();
                                _FBUserID = pRes.AccessToken.UserId;
                                postLogin(true);
                            }
                        }
                    });
            }
            // Reached in both branches of the read-permission callback, after the publish request
            // has been issued rather than after its result arrives.
            _ReallyLogin(false);
        });
    }

    /// <summary>
    /// Resets the in-memory and persisted login state but does not call FB.LogOut. With _FBUserID
    /// null, AutoupdateLeaderboardCR stops fetching until the next successful login.
    /// </summary>
    void ForceClearFBLogin(System.Action<bool> OnSuccess = null) {
        shouldAutoLogin = false;
        _FBUserID = null;
        ZPlayerPrefs.DeleteKey(FB_USER_ID_PREF_KEY);
        ZPlayerPrefs.DeleteKey(FB_ACCESS_TOKEN_PREF_KEY);
        ZPlayerPrefs.DeleteKey(FB_SHOULD_AUTO_LOGIN_KEY);
        PlayerPrefs.Save();
        
        if (OnSuccess != null) {
            // Yeah this function couldn't really fail so no need for the bool success here.
            OnSuccess(true);
        }
    }
    
    /// <summary>
    /// Find's predicate marks every entry it reaches whose userID equals _FBUserID, then returns
    /// the first marked entry. Comparison is plain string equality, so while _FBUserID is null an
    /// entry with a null userID matches.
    /// </summary>
    private ScoreEntry MyEntry(List<ScoreEntry> li) {
            return li.Find(e => {
                if (e.userID == _FBUserID) {
                    e.SetMine();
                }
                return e.IsMe();
            });
    }
    
    /// <summary>
    /// Same marking search as MyEntry, but returns the index, or -1 when no entry is marked.
    /// </summary>
    private int MyEntryIndex(List<ScoreEntry> li) {
        return li.FindIndex(e => {
            if (e.userID == _FBUserID) {
                e.SetMine();
            }
            return e.IsMe();
        });
    }

    /// <summary>
    /// Parses the Graph response on a background queue and hands the finished list to the UI on the
    /// foreground queue. The player's row always carries the local high score, even if the server
    /// value differs.
    /// </summary>
    void BuildRoster(IGraphResult res) {
        ThreadingUtils.RunOnBackgroundQueue(() => {
            List<ScoreEntry> board = new List<ScoreEntry>();
            
            // Each item is expected to hold a "user" object with "id" and "name" plus a numeric
            // "score"; a missing key or other shape throws inside the loop.
            var scoreEntries = res.ResultDictionary["data"] as IList<object>;
            int i = 0;
            foreach (var obj in scoreEntries) {
                var entry = obj as IDictionary<string, object>;
                var user = entry["user"] as IDictionary<string, object>;
                var user_id = user["id"] as string;
                var scoreEntry = new ScoreEntry();
                scoreEntry.name = user["name"] as string;
                // Keeps only the first word of the name, e.g. "First Last" becomes "First".
                scoreEntry.name = scoreEntry.name.Split(' ')[0];
                // Unboxing cast: the parsed value must already be a boxed long, or this throws
                // InvalidCastException.
                scoreEntry.score = (long) entry["score"];
                scoreEntry.userID = user_id;
                board.Add(scoreEntry);
                _LeaderBoardUIController.CacheImageForUserID(user_id);

                i++;
                // The check runs after adding, so up to _RosterSize + 1 server entries are taken;
                // with _RosterSize 5, the loop breaks after the sixth.
                if (i > _RosterSize) {
                    break;
                }
            }

            // Default entries are always mixed in, so the roster is padded when few friends have
            // scores.
            board.AddRange(_DefaultScoreEntries);

            var myEntry = MyEntry(board);
            if (myEntry == null) {
                myEntry = new ScoreEntry();
                myEntry.SetMine();
                myEntry.name = "Me";
                board.Add(myEntry);
            }
            myEntry.score = ScoreManager.GetHighScore();
            myEntry.userID = _FBUserID;
            board.Sort((x, y) => y.score.CompareTo(x.score));
            
            // Truncates to the top _RosterSize rows. If that cuts the player off, the second
            // search fails and the last row is replaced by the player: with _RosterSize 5 and the
            // player ranked 7th, rows 1–4 are kept and the player becomes row 5.
            board = board.GetRange(0, Mathf.Min(_RosterSize, board.Count));
            myEntry = MyEntry(board);
            if (myEntry == null) {
                myEntry = new ScoreEntry();
                myEntry.SetMine();
                myEntry.name = "Me";
                myEntry.score = ScoreManager.GetHighScore();
                myEntry.userID = _FBUserID;
                board = board.GetRange(0, _RosterSize - 1);
                board.Add(myEntry);
            }
            Debug.Log("Roster is built. Updating view.");
            
            ThreadingUtils.RunOnForegroundQueue(() => {
                // Reports the number of entries in the server response, not the truncated roster
                // size.
                GameAnalytics.NewDesignEvent("Leaderboards:FoundFriends", scoreEntries.Count);
                _LeaderBoardUIController.SetupRoster(board);
            });
        });
    }

    /// <summary>
    /// _FBUserID can be loaded from prefs before login completes, so a fetch may start early;
    /// UpdateLeaderboardsFromServer then returns immediately while the SDK is not logged in.
    /// </summary>
    IEnumerator AutoupdateLeaderboardCR() {
        while (true) {
            yield return new WaitForSeconds(0.1f);
            
            // Always wait for user to be logged in. 
            while (_FBUserID == null) {
                yield return null;
            }
            
            UpdateLeaderboardsFromServer();
            yield return new WaitForSeconds(_LeaderboardUpdateInterval);
        }
    }

    private bool updateLeaderboardInProgress = false;
    /// <summary>
    /// Only one fetch runs at a time and extra requests are dropped, not queued. The flag clears
    /// when the response arrives, so a new fetch can begin while BuildRoster is still working in
    /// the background.
    /// </summary>
    public void UpdateLeaderboardsFromServer() {
        if (updateLeaderboardInProgress) {
            Debug.Log("Ignoring request to update leaderboards from server, since an older request is already in progress.");
            return;            
        }
        
        if (!FB.IsLoggedIn) {
            Debug.Log("Cannot update leaderboards from server since user isn't logged into facebook");
            return;
        }
        
        updateLeaderboardInProgress = true;
        Debug.Log("Fetching highscores from facebook graph API");
        FB.API("/app/scores", HttpMethod.GET, res => {
            if (res.Error != null) {
                Debug.Log("Error fetching leaderboard: " + res.Error);
                // Only this exact error text clears the stored login; other errors leave it in
                // place for the next cycle.
                if (res.Error == "Graph API error: 400 Bad Request") {
                   ForceClearFBLogin();
                }
            } else {
                Debug.Log("Successfully fetched leaderboard. Now building roster.");
                BuildRoster(res);
            }
            updateLeaderboardInProgress = false;
        });
    }

    private bool scoreUpdateInProgress = false;
    /// <summary>
    /// Posts the score as a string form parameter. Requests made while a post is pending are
    /// dropped. Success triggers a leaderboard fetch so the new score appears; 403 or 400 errors
    /// clear the stored login.
    /// </summary>
    public void SaveMyScore(int score) {
        if (scoreUpdateInProgress) {
            Debug.Log("Ignoring request to save score since a previous score update is already in progress");
            return;
        }

        if (!FB.IsLoggedIn) {
            Debug.Log("Cannot submit highscore because user is not logged in!");
            return;
        }

        scoreUpdateInProgress = true;
        Debug.Log("Updating my high score on facebook graph API");
        FB.API("/me/scores", HttpMethod.POST, res => {
            if (res.Error != null) {
                Debug.Log("Error posting score of the user: " + res.Error);
                if (res.Error == "403 Forbidden" || res.Error == "Graph API error: 400 Bad Request") {
                    ForceClearFBLogin();
                }
            } else {
                Debug.Log("Successfully posted score of the user");
                Debug.Log("success = " + res.ResultDictionary["success"]);
                UpdateLeaderboardsFromServer();
            }
            scoreUpdateInProgress = false;
        }, new Dictionary<string, string>() {
            {"score", score.ToString()}
        });
    }

    public bool IsFBLoggedIn() {
        return FB.IsLoggedIn;
    }
    
    /// <summary>
    /// Reports the persisted auto-login preference, not the SDK's current session state.
    /// </summary>
    public bool IsFBConfigured() {
        return shouldAutoLogin;
    }
    
    /// <summary>
    /// Uses the cached sprite of the player's row in the UI's cached roster; if no row is marked,
    /// it falls back to a random default sprite, which requires _DefaultScoreEntries to be
    /// non-empty.
    /// </summary>
    public Sprite GetMyFBPic() {
        foreach (ScoreEntry entry in _LeaderBoardUIController._CachedScoreEntry) {
            if (entry.IsMe()) {
                return _LeaderBoardUIController.CachedSpriteForUserID(entry.userID);
            }
        }

        return _DefaultScoreEntries[Random.Range(0, _DefaultScoreEntries.Length)].sprite;
    }
}
