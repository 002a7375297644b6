/*
 * Shows a leaderboard built from FBHandler's default entries plus the player's own entry. It fills
 * child slots Item0 to Item(_RosterSize-1) with name, photo and score, highlights the player's
 * slot, scrolls to it, and shows the login or invite button depending on Facebook status. Photos
 * come from CachedSpriteForUserID. It returns an in-memory sprite or the stub image, and in the
 * second case it starts a load from the temporary cache folder or from the Graph API. When a
 * sprite arrives, _UserIDImageSpriteAvailableHandler calls OnSpriteImageAvailable, which refreshes
 * the matching slots. Awake must run first, because it seeds the sprite map, builds the sorted
 * list and reads the stored user ID.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;

public class LeaderBoardUIController : MonoBehaviour {

	public Button _FBLoginButton;
	public Button _FBInviteButton;
	public GameObject _RosterContentParent;
	public int _RosterSize;
	public FBHandler.ScoreEntry[] _DefaultScoreEntries;
	public Sprite _StubImage;
	FBHandler _FBHandler;

	List<FBHandler.ScoreEntry> _DefaultScoreEntriesList;
	public List<FBHandler.ScoreEntry> _CachedScoreEntry = new List<FBHandler.ScoreEntry>();

	FBPopUpController _FBPopUpController;

	string _ImageCacheRoot;
	Dictionary<string, Sprite> _UserIDToSpriteMap;
	public delegate void UserIDImageSpriteAvailableDelegate (string userID);
	public UserIDImageSpriteAvailableDelegate _UserIDImageSpriteAvailableHandler;

	public UnityEngine.UI.ScrollRect _RosterScrollParent;

    string _FBUserID;
    /// <summary>
    /// ZPlayerPrefs key for the stored Facebook user ID, which Awake reads once.
    /// </summary>
    static string FB_USER_ID_PREF_KEY = "z_player_pref_fb_handler_user_id";


    void Awake () {
		_FBPopUpController = FindObjectOfType<FBPopUpController>();
		// Removing before adding keeps a single subscription even if Awake runs again against the
		// same popup.
		_FBPopUpController._SendStatusToFBNotification -= UpdateLeaderBoardFBButtons;
		_FBPopUpController._SendStatusToFBNotification += UpdateLeaderBoardFBButtons;

        _FBHandler = FindObjectOfType<FBHandler>();
		// Overrides the inspector value with FBHandler's defaults, whose sprites seed the map
		// below.
		_DefaultScoreEntries = _FBHandler._DefaultScoreEntries;

		_ImageCacheRoot = Application.temporaryCachePath;
		_UserIDToSpriteMap = new Dictionary<string, Sprite>();
		for (int ii = 0; ii < _DefaultScoreEntries.Length; ii++) {
			_UserIDToSpriteMap[_DefaultScoreEntries[ii].userID] = _DefaultScoreEntries[ii].sprite;
		}
		_DefaultScoreEntriesList = new List<FBHandler.ScoreEntry>();
		_DefaultScoreEntriesList.AddRange(_DefaultScoreEntries);
        // Sorts by score, highest first: scores 50, 200, 120 become 200, 120, 50.
        _DefaultScoreEntriesList.Sort((x, y) => y.score.CompareTo(x.score));
		_UserIDImageSpriteAvailableHandler += OnSpriteImageAvailable;


        if (ZPlayerPrefs.HasKey(FB_USER_ID_PREF_KEY)) {
            _FBUserID = ZPlayerPrefs.GetString(FB_USER_ID_PREF_KEY);
        }
    }

	public void UpdateMyScoreInRoster () {
		// With no entry of its own, a new "Me" entry is added, and the last (lowest) entry is
		// dropped first when the list already holds _RosterSize or more, so adding does not grow a
		// full list.
		FBHandler.ScoreEntry me = MyEntry(_DefaultScoreEntriesList);
		if (me == null) {
			me = new FBHandler.ScoreEntry();
			me.SetMine();
			me.name = "Me";
			if (_DefaultScoreEntriesList.Count >= _RosterSize) _DefaultScoreEntriesList.RemoveAt(_DefaultScoreEntriesList.Count - 1);
			_DefaultScoreEntriesList.Add(me);
		}
		// Score and user ID are refreshed on every call, and the re-sort then moves the player's
		// row to its rank.
		me.score = ScoreManager.GetHighScore();
		me.userID = _FBUserID;

        _DefaultScoreEntriesList.Sort((x, y) => y.score.CompareTo(x.score));
		SetupRoster(_DefaultScoreEntriesList);
    }

	FBHandler.ScoreEntry MyEntry (List<FBHandler.ScoreEntry> li) {
		// Searching has a side effect: the entry whose userID equals the stored ID is marked as
		// the player's before IsMe is tested.
		return li.Find(e => {if (e.userID == _FBUserID) e.SetMine(); return e.IsMe();});
	}

	public void SetupRoster (List<FBHandler.ScoreEntry> entries) {
		int myEntryIndex = MyEntryIndex(entries);
		// Adopts the given list, so that later sprite updates and UpdateMyScoreInRoster work on
		// these same entries.
		_DefaultScoreEntriesList = entries;
		for (int ii = 0; ii < _RosterSize; ii++) {
			Transform heroSlot = _RosterContentParent.transform.FindChild("Item" + ii);
			// A short roster leaves its last slots empty.
			heroSlot.gameObject.SetActive(ii < entries.Count);
			if (ii >= entries.Count) continue;
			heroSlot.FindChild("naam").GetComponent<Text>().text = entries[ii].name;
			heroSlot.FindChild("photumask").FindChild("photu").GetComponent<Image>().sprite = CachedSpriteForUserID(entries[ii].userID);
			heroSlot.FindChild("escore").GetComponent<Text>().text = entries[ii].score.ToString();
			// Only the player's slot keeps its ForMe child; without Facebook configured, the slot
			// also gets a Button whose click starts login.
			if (myEntryIndex == ii) {
				heroSlot.GetChild(0).gameObject.SetActive(true);
				if (_FBHandler.IsFBConfigured()) {
					heroSlot.FindChild("ForMe").FindChild("MyPic").gameObject.SetActive(false);
				} else {
					if (heroSlot.gameObject.GetComponent<Button> () == null) {
						heroSlot.gameObject.AddComponent <Button> ();
					}
					Button buttonH = heroSlot.gameObject.GetComponent<Button> ();
					buttonH.onClick.AddListener (() => OnClickOnMyPicFBLogin(heroSlot));
				}
			} else {
				heroSlot.FindChild("ForMe").gameObject.SetActive(false);
			}
		}

		float scrollNormH;
		// Normalized position 1 is the top of the scroll view and 0 the bottom; for example, index
		// 4 gives (9 - 4) / 10 = 0.5.
		if (myEntryIndex <= 1) {
			scrollNormH = 1.0f;
		} else if (myEntryIndex >= _RosterSize - 2) {
			scrollNormH = 0f;
		} else {
			scrollNormH = (9.0f - myEntryIndex)/10.0f;
		}

		_RosterScrollParent.verticalNormalizedPosition = scrollNormH;

		_CachedScoreEntry = entries;

		// Each entry takes its sprite from the cache, which can start loads for IDs not yet in the
		// map.
		foreach (FBHandler.ScoreEntry entryScore in _CachedScoreEntry) {
			entryScore.sprite = CachedSpriteForUserID(entryScore.userID);
		}

		UpdateLeaderBoardFBButtons(_FBHandler.IsFBConfigured());
    }
    int MyEntryIndex (List<FBHandler.ScoreEntry> li) {
        return li.FindIndex(e => { if (e.userID == _FBUserID) e.SetMine(); return e.IsMe(); });
    }


    /// <summary>
    /// A null or not-yet-loaded ID gets the stub image; for an unknown ID a load also starts, and
    /// its completion repaints the slots through the handler.
    /// </summary>
    public Sprite CachedSpriteForUserID (string userID) {
		if (userID == null) {
			return _StubImage;
		}
		if (_UserIDToSpriteMap.ContainsKey(userID)) {
			return _UserIDToSpriteMap[userID];
		} else {
			LoadCachedSpriteForUserID(userID);
			return _StubImage;
		}
	}

	void LoadCachedSpriteForUserID (string userID) {
		string cachedImgPath = _ImageCacheRoot + "/" + userID + ".png";
		if (File.Exists(cachedImgPath)) {
			// Range(0, 100) yields integers from 0 to 99, so values 0 to 14 (a 15% chance) delete
			// the cached file and fetch it again.
			if (Random.Range(0, 100) < 15) {
				// It's time to check 
				File.Delete(cachedImgPath);
                
				
				CacheImageForUserID (userID);
				return;
			}
			byte[] imgData = File.ReadAllBytes(cachedImgPath);
			// LoadImage resizes this 2x2 texture to the decoded image; if decoding fails, nothing
			// is stored and the stub stays.
			Texture2D profilePic = new Texture2D(2,2);
			if (profilePic.LoadImage(imgData)) {
				Sprite sprite = Sprite.Create(profilePic, new Rect(0, 0, profilePic.width, profilePic.height), new Vector2(0.5f, 0.5f));
				_UserIDToSpriteMap[userID] = sprite;
				_UserIDImageSpriteAvailableHandler(userID);
			}
		} else {
			CacheImageForUserID(userID);
		}
	}

	public void CacheImageForUserID (string userID) {
		Debug.Log("Cache image called for userID "+ userID);
		// The Graph callback stores the sprite and notifies at once, and it passes the PNG write
		// to the background queue.
		ThreadingUtils.RunOnForegroundQueue(delegate () {
			string cachedImgPath = _ImageCacheRoot + "/" + userID + ".png";
			if (!File.Exists(cachedImgPath)) {  
				FB.API("/" + userID + "/picture?width=100&height=100", HttpMethod.GET,
					       delegate(IGraphResult iRes) {
							// On error nothing enters the map, so the next lookup for this ID
							// tries again.
							if (iRes.Error != null) {
								Debug.LogError("Error fetching image for "+ userID);
								return;
							}
							Texture2D profilePic = iRes.Texture;
							Sprite sprite = Sprite.Create(profilePic, new Rect(0, 0, profilePic.width, profilePic.height), new Vector2(0.5f, 0.5f));
							_UserIDToSpriteMap[userID] = sprite;
							_UserIDImageSpriteAvailableHandler(userID);

							byte[] pngData = iRes.Texture.EncodeToPNG();

							ThreadingUtils.RunOnBackgroundQueue(delegate ()
							{
								File.WriteAllBytes(cachedImgPath, pngData);
							});
						}); 
			} else {
				// The file exists by the time this runs, so it is loaded from disk instead, and
				// the 15% refresh roll applies again.
				LoadCachedSpriteForUserID(userID);
			}
		});
	}

	void OnSpriteImageAvailable (string userID) {
		// List index ii matches slot Item ii, the same layout SetupRoster uses.
		for (int ii = 0; ii < _DefaultScoreEntriesList.Count; ii++) {
			if (_DefaultScoreEntriesList[ii].userID == userID) {
				Transform heroSlot = _RosterContentParent.transform.FindChild("Item" + ii);
				heroSlot.FindChild("photumask").FindChild("photu").GetComponent<Image>().sprite = CachedSpriteForUserID(userID);
			}
		}
	}

	void UpdateLeaderBoardFBButtons (bool status) {
		if (status) {
			_FBLoginButton.gameObject.SetActive(false);
			_FBInviteButton.gameObject.SetActive(true);
		} else {
			_FBLoginButton.gameObject.SetActive(true);
			_FBInviteButton.gameObject.SetActive(false);
		}
	}

	public void OnClickOnMyPicFBLogin (Transform t) {
		CBHAAnalyticsHandler.ReportUIButtonPress("GameOver", "MyPic");
		// Facebook status is checked again after the login request, and the slot's button is
		// removed only if Facebook is configured by then.
		if (!_FBHandler.IsFBConfigured()) {
			OnClickFBLogin();
		}
		if(_FBHandler.IsFBConfigured()) {
			Destroy(t.gameObject.GetComponent<Button> ());
		}
	}

	public void OnClickFBLogin () {
		CBHAAnalyticsHandler.ReportUIButtonPress("GameOver", "LeaderboardLogin");
		_FBPopUpController.ShowFBPopUp();
	}

	public void OnClickFBInvite () {
		CBHAAnalyticsHandler.ReportUIButtonPress("GameOver", "LeaderboardInvite");
		_FBPopUpController.ShowFBPopUp();
	}

}
