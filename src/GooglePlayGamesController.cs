using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sign-in rests on two stored flags, DidTryLoginOnce and CanAutoLogin. Launch signs in
/// automatically only when both are 1.
/// </summary>
public class GooglePlayGamesController : MonoBehaviour
{
	/// <summary>
	/// Assigned in Start. The static methods dereference it, so they must not run before Start.
	/// </summary>
	public static GooglePlayGamesController _Instance = null;
	private string[] _ACIDForRank;
	private int _CanAutoLogin = 0;
	private string _CanAutoLoginKey = "GooglePlayGamesController_CanAutoLogin";

	public void SetupCanAutoLogin()
	{
		// Get the last value
		_CanAutoLogin = ZPlayerPrefs.GetInt(_CanAutoLoginKey, 0, true);
	}

	private void SetCannotAutoLogin()
	{
		// Storage is written only when the value actually changes.
		if (_CanAutoLogin == 1) {
			ZPlayerPrefs.SetInt (_CanAutoLoginKey, 0);
			PlayerPrefs.Save ();
		}
		_CanAutoLogin = 0;
	}

	private void SetCanAutoLogin()
	{
		if (_CanAutoLogin == 0) {
			ZPlayerPrefs.SetInt (_CanAutoLoginKey, 1);
			PlayerPrefs.Save ();
		}
		_CanAutoLogin = 1;
	}

	private int _LastKnownSyncedRank = 0;
	private string _LastKnownSyncedRankKey = "GooglePlayGamesController_LastKnownSyncedRank";
	/// <summary>
	/// Start overwrites this from storage, where a missing key reads as 0.
	/// </summary>
	private int _DidTryLoginOnce = 1;
	private string _DidTryLoginOnceKey = "GooglePlayGamesController_DidTryLoginOnce";
	private static bool _UnlockInProgress = false;

	void Start()
	{
		_Instance = this;

		// Index 0 is a placeholder so that rank N maps to index N. Ranks 1 to 10 are configured,
		// and rank 11 and above are ignored.
		_ACIDForRank = new string[] {
				"dummy"
				,"ACHIEVEMENT_ID_RANK_1"
				,"ACHIEVEMENT_ID_RANK_2"
				,"ACHIEVEMENT_ID_RANK_3"
				,"ACHIEVEMENT_ID_RANK_4"
				,"ACHIEVEMENT_ID_RANK_5"
				,"ACHIEVEMENT_ID_RANK_6"
				,"ACHIEVEMENT_ID_RANK_7"
				,"ACHIEVEMENT_ID_RANK_8"
				,"ACHIEVEMENT_ID_RANK_9"
				,"ACHIEVEMENT_ID_RANK_10"
			};

		// Find out whether we are allowed to automatically login at launch
		SetupCanAutoLogin ();

		// Find out whether we have tried to login to games at all in the last launch
		SetupDidTryLoginOnce ();

		// Retrieve the last known synced rank
		InitLastKnownSyncedRank ();

		// If we tried login last time, and the player allowed us, we will automatically try to login now.
		if (_DidTryLoginOnce == 1 && _CanAutoLogin == 1) {
			Debug.Log ("Automatically logging in at launch");
			this.RunASecondAfterLaunch (delegate {
				ReallyLoginNow (delegate(bool didLogin) {
					Debug.Log ("Automatic attempt to login at launch status => " + didLogin);
				});
			});
		}

	}

	// Login to games, get used locally whereever needed!
	public static void LoginFromUI(UnityAction<bool> onComplete)
	{
		// Prompts regardless of the stored flags. A success turns both flags on, so later
		// achievement unlocks can sign in without asking.
		if (!GetLoginStatus ()) {
			// Not yet logged in
			_Instance.ReallyLoginNow (delegate(bool didSucceed) {
				if (didSucceed) {
					// You're logged in now, enable autologin next launch.
					_Instance.SetCanAutoLogin();
					_Instance.SetDidTryLoginOnce();
				}

				onComplete (didSucceed);
			});
		} else {
			// Already logged in
			onComplete (true);
		}
	}

	public static void LogoutFromUI()
	{
		if(GetLoginStatus())
		{
			PlayGamesPlatform.Instance.SignOut ();
		}
		
		// Runs even when not signed in. DidTryLoginOnce stays 1, so background sign-in through
		// LoginIfYouCan fails until LoginFromUI succeeds again.
		_Instance.SetCannotAutoLogin();
	}

	public static bool GetLoginStatus()
	{
		return PlayGamesPlatform.Instance.localUser.authenticated;
	}

	private void SetupDidTryLoginOnce()
	{
		_DidTryLoginOnce = ZPlayerPrefs.GetInt (_DidTryLoginOnceKey, 0, true);
	}

	private void SetDidTryLoginOnce()
	{
		if (_DidTryLoginOnce == 0) {
			ZPlayerPrefs.SetInt(_DidTryLoginOnceKey, 1);
			PlayerPrefs.Save();
		}
		_DidTryLoginOnce = 1;
	}

	private void TryLoginForFirstTime(UnityAction<bool> cb)
	{
		Debug.Log ("Trying to login to google play services for the first time.");

		PlayGamesPlatform.Instance.localUser.Authenticate ((didLogin) => {
			if(!didLogin)
			{
				Debug.Log ("Attempt to login for the first time failed. Will not enable GPG autologin.");
			}
			else
			{
				Debug.Log ("Attempt to login for the first time succeeded. Will enable GPG autologin.");
				SetCanAutoLogin();
			}
			// Set on failure too, so the first-time prompt happens at most once. After a failed
			// first attempt, background sign-in stays off.
			SetDidTryLoginOnce();
			cb(didLogin);
		});
	}

	public static void ShowAchievementsUI(UnityAction<bool> cb)
	{
		UnityAction postSignIn = delegate()
		{
			PlayGamesPlatform.Instance.ShowAchievementsUI(
				delegate(UIStatus status)
				{
					Debug.Log("---- STATUS IS = "+status);
					
					if(status == UIStatus.Valid)
					{
						cb(true);
					}
					else
					{
						cb(false);
					}
				}
			);
		};

		if(PlayGamesPlatform.Instance.localUser.authenticated)
		{
			postSignIn();
			return;
		}

		LoginFromUI (delegate(bool didSucceed) {
			if(didSucceed)
			{
				postSignIn ();
			}
			else
			{
				cb(false);
			}
		});
	}


	/// <summary>
	/// Used by achievement unlocks. Only the very first attempt prompts; after that it signs in
	/// only if auto-login is allowed.
	/// </summary>
	private void LoginIfYouCan(UnityAction<bool> cb)
	{
		if (_DidTryLoginOnce == 0) {
			TryLoginForFirstTime (cb);
		} else {
			Debug.Log ("Asked to login to google play services for the second time. Checking if can auto login.");
			if (_CanAutoLogin == 1) {
				Debug.Log ("Can auto login. Doing that now.");
				ReallyLoginNow (cb);
			} else {
				Debug.Log ("Cannot auto login. Failing.");
				cb (false);
			}
		}
	}
	
	private void ReallyLoginNow(UnityAction<bool> cb)
	{
		Debug.Log ("Logging in to GPG");
		PlayGamesPlatform.Instance.localUser.Authenticate ((didLogin) => {
			Debug.Log ("GPG Did Login => " + didLogin);
			cb(didLogin);
		});
	}

	
	private void InitLastKnownSyncedRank()
	{
		_LastKnownSyncedRank = ZPlayerPrefs.GetInt (_LastKnownSyncedRankKey, 0, true);
	}


	private void SetLastKnownSyncedRank(int rank)
	{
		ZPlayerPrefs.SetInt (_LastKnownSyncedRankKey, rank);
		PlayerPrefs.Save ();

		_LastKnownSyncedRank = rank;
	}
	

	public static void UnlockAchievementForRank(int rank)
	{
		// Static guard. Overlapping requests are dropped, not queued.
		if (_UnlockInProgress) {
			Debug.LogError ("UnlockAchievementForRank called while last operation in progress. Ignoring.");
			return;
		}
		
		if (rank >= _Instance._ACIDForRank.Length) {
			Debug.Log ("Achievement not configured for rank " + rank + ". Ignoring achivement unlock request.");
			return;
		}
		
		_UnlockInProgress = true;
		
		Debug.Log ("UnlockAchievementForRank called with rank " + rank);
		
		_Instance.UnlockAchievementForRankRec (rank, delegate(bool didSucceed) {
			_UnlockInProgress = false;
			Debug.Log ("UnlockAchieveForRank finished");
		});
		
	}
	
	/// <summary>
	/// Unlocks every rank between the last synced rank and the requested rank, lowest first.
	/// Example: synced 3, rank 5 unlocks 4 and then 5. From a fresh install, rank 3 unlocks 1, 2
	/// and 3, and recursion stops at rank 0, so the placeholder is never reported.
	/// </summary>
	private void UnlockAchievementForRankRec(int rank, UnityAction<bool> cb)
	{
		_UnlockInProgress = true;
		if (rank > _LastKnownSyncedRank) {
			// If you are unlocking achievement for rank, make sure smaller ranks have already been unlocked.
			// The user may have reinstalled the game and the last synced rank may not be correct.
			Debug.Log ("LastKnownSyncedRank = " + 	_LastKnownSyncedRank + " is less than rank = " + rank + ". Recursing to unlock smaller achievements.");
			

			// STEP UP ---->
			// Unlock the previous rank first. If unlocking succeeds, come back and unlock this rank.
			UnlockAchievementForRankRec(rank-1, delegate(bool success)
										{
				if(success)
				{
					Debug.Log ("Asking to unlock achievement for rank " + rank);
					// STEPDOWN <----
					UnlockAchievementWithRank(rank, delegate(bool didSucceed)
					{
						if(didSucceed)
						{
							// Saved after each step, so a later failure leaves the next call
							// resuming above the last success.
							SetLastKnownSyncedRank(rank);
						}
						
						cb(didSucceed);
					});
				}
				else
				{
					// A failed lower rank stops all higher ranks in this call.
					Debug.Log ("Operation to unlock achievement for rank " + (rank-1) + " failed. Cascading failure.");
					cb(false);
				}
			});
			
		}
		else if (rank == _LastKnownSyncedRank) {
			// Equal to the synced rank counts as success, so the caller moves on to the next rank
			// up.
			cb(true);
		} else {
			Debug.Log ("Ignoring call to unlock achievement for rank less than last known synced rank");
			// A rank below the synced rank is reported as a failure even though it was unlocked
			// before.
			cb(false);
		}

	}
	
	private void UnlockAchievementWithRank(int rank, UnityAction<bool> cb)
	{
		UnityAction postSignin = delegate()
		{
			Debug.Log ("User is logged in. Unlocking achievement for rank " + rank);

			if(rank >= _Instance._ACIDForRank.Length)
			{
				Debug.LogError ("Trying to unlock achievement for rank "+rank+" which isn't configured. Ignoring.");
				cb(false);
				return;
			}

			// Get the achievement ID for the rank ...
			string aid = _Instance._ACIDForRank [rank];
			
			// ... then unlock ...
			UnlockAchievementWithID(aid, cb);
		};

		Debug.Log ("Asked to unlock achievement for rank " + rank + ". Checking if user is logged in to GPG.");
		 
		// Oh, not logged in yet :(, Login first ...
		if(!PlayGamesPlatform.Instance.localUser.authenticated)
		{
			LoginIfYouCan(
				delegate(bool didLogin)
				{
					if (didLogin) {
						postSignin();
					} else {
						Debug.Log ("User is not logged in. Cannot unlock achievement for rank " + rank + ".");
						cb(false);
					}
				});
		}
		else
		{ 
			// Oh, already logged in ... 
			postSignin();
		}
	}
	
	private void UnlockAchievementWithID(string achievementID, UnityAction<bool> cb)
	{
		// NOTE: Reporting 100% progress gets the player the 100% reward if not already achieved
		PlayGamesPlatform.Instance.ReportProgress(achievementID, 100.0, (success) => {
			if(success)
			{
				Debug.Log ("Achievement Unlock Success: " + achievementID);
			}
			else
			{
				Debug.Log ("Achievement Unlock Failed: " + achievementID);
			}
			cb(success);
		});
	}

}
