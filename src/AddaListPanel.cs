/*
 * Drives one adda entry in a list: InitAddaDetails fills in the name, fans the player pictures out
 * in a ring and sets the challenge icon. After that, one SetState method picks which status box is
 * visible and what the stats button does. Every SetState call first hides all boxes and bumps a
 * generation counter, which stops any countdown started by an earlier state. Countdowns tick once
 * per real second and switch the panel to the refreshing state when they reach zero. Join, invite
 * and running states clear the per-adda analytics-sent flag, while the missed and complete states
 * report challenge-end analytics once per adda id.
 */
using UnityEngine;
using PelviVex.Core.UI;
using UnityEngine.UI;
using PelviVex.Core;
using System;
using DG.Tweening;

public class AddaListPanel : UIControl
{
	[SerializeField]
	Text _TxtAddaName;
	[SerializeField]
	Text _TxtAddaMessage;

	/// <summary>
	/// Shown by SetStateRefreshingChallenge; a value set in the inspector replaces this default.
	/// </summary>
	[SerializeField]
	string _MsgRefreshingAdda = "Calculating Scores, please come back after a while";

	[SerializeField]
	GameObject _BackPanel;

	[SerializeField]
	GameObject _HitArea;

	AddaChallengeIconDropper _challengeIconRef;

	#region Status Box Logic
	/// <summary>
	/// Pairs a status box with the text its countdown writes to; it is serializable so each pair
	/// can be set up in the inspector. Boxes without a countdown leave _TxtTimer unused.
	/// </summary>
	[Serializable]
	private struct PanelModeInfo
	{
		public GameObject _Box;
		public Text _TxtTimer;

		public void SetActive(bool state)
		{
			_Box.SetActive(state);
		}
	}

	[SerializeField]
	PanelModeInfo _StatusBox_Join;

	[SerializeField]
	PanelModeInfo _StatusBox_Invite;

	[SerializeField]
	PanelModeInfo _StatusBox_ChallengeOn;

	[SerializeField]
	PanelModeInfo _StatusBox_ChallengeFirst;

	[SerializeField]
	PanelModeInfo _StatusBox_ChallengeMissed;

	[SerializeField]
	PanelModeInfo _StatusBox_ChallengeComplete;

	[SerializeField]
	PanelModeInfo _StatusBox_ChallengeTutorial;

	[SerializeField]
	PanelModeInfo _StatusBox_RefreshingChallenge;
	#endregion

	[SerializeField]
	RectTransform _PlayerPicHolder;

	[SerializeField]
	float _PlayerPicSeperationMax;

	[SerializeField]
	float _PlayerPicSeperationMin;

	[SerializeField]
	float _PlayerPicsCapacity;

	/// <summary>
	/// Run by OnStatsButtonClicked; every SetState call replaces it.
	/// </summary>
	Action _activeStateAction;
	string _AddaID;
	/// <summary>
	/// Bumped by HideAllStatusBoxes; a countdown stops once this no longer matches the value it
	/// captured when it started.
	/// </summary>
	int _timerGeneration;

	public AddaChallengeIconDropper ChallengeIcon
	{
		get{
			// Looked up on the same GameObject the first time it is needed, then kept.
			if (_challengeIconRef == null) {
				_challengeIconRef = GetComponent <AddaChallengeIconDropper> ();
			}
			return _challengeIconRef;
		}
	}

	public void OnStatsButtonClicked(){
		_activeStateAction.Invoke ();
	}

	public void InitAddaDetails(string addaName, string[] playerpics, AddaChallengeType challengeType, string addaId) {
		_TxtAddaName.text = addaName;
		_AddaID = addaId;

		// Pictures are laid out only when there is at least one, so SetupPlayerPics never divides
		// 360 by zero.
		if(playerpics.Length > 0)
		{
			SetupPlayerPics (_PlayerPicHolder, playerpics);
		}
		ChallengeIcon.SetChallengeType (challengeType);
		// Moved to last sibling after the pictures are cloned, so it sits above its earlier
		// siblings in draw order and in uGUI raycast order.
		_HitArea.transform.SetAsLastSibling ();
	}

	public void SetStateJoin(string msg, Action onSelect) {
		HideAllStatusBoxes ();
		_StatusBox_Join.SetActive (true);
		_TxtAddaMessage.text = msg;
		_activeStateAction = onSelect;

		MultiplayerModeHandler.ResetAnalyticsSentForChallenge (_AddaID);
	}

	public void SetStateInvite(string msg, Action onSelect) {
		HideAllStatusBoxes ();
		_StatusBox_Invite.SetActive (true);
		_TxtAddaMessage.text = msg;
		_activeStateAction = onSelect;

		MultiplayerModeHandler.ResetAnalyticsSentForChallenge (_AddaID);
	}

	public void SetStateChallengeFirst(string msg, long timeleft, Action onSelect) {
		HideAllStatusBoxes ();
		_StatusBox_ChallengeFirst.SetActive (true);
		_TxtAddaMessage.text = msg;
		// The countdown starts after HideAllStatusBoxes has bumped the generation, so this one
		// keeps running while any older one stops.
		ShowTimerText (timeleft, _StatusBox_ChallengeFirst._TxtTimer);
		_activeStateAction = onSelect;

		MultiplayerModeHandler.ResetAnalyticsSentForChallenge (_AddaID);
	}

	public void SetStateChallengeOn(string msg, long timeleft, Action onSelect) {
		HideAllStatusBoxes ();
		_StatusBox_ChallengeOn.SetActive (true);
		_TxtAddaMessage.text = msg;
		ShowTimerText (timeleft, _StatusBox_ChallengeOn._TxtTimer);
		_activeStateAction = onSelect;

		MultiplayerModeHandler.ResetAnalyticsSentForChallenge(_AddaID);
	}

	public void SetStateTutorialPending(string msg, Action onSelect)
	{
		HideAllStatusBoxes ();
		// Reuses the ChallengeOn box but starts no countdown.
		_StatusBox_ChallengeOn.SetActive (true);
		_TxtAddaMessage.text = msg;
		_activeStateAction = onSelect;

		MultiplayerModeHandler.ResetAnalyticsSentForChallenge(_AddaID);
	}

	public void SetStateChallengeMissed(string msg, long timeleft, AddaChallengeType type, int numOfParticipants, Action onSelect) {
		HideAllStatusBoxes ();
		_StatusBox_ChallengeMissed.SetActive (true);
		_TxtAddaMessage.text = msg;
		ShowTimerText (timeleft, _StatusBox_ChallengeMissed._TxtTimer);
		_activeStateAction = onSelect;

		// Missed and complete both report challenge-end analytics; the sent flag limits this to
		// one report per adda id until a join, invite or running state clears it.
		OnChallengeCompleteAnalytics (type, numOfParticipants, _AddaID);
	}

	public void SetStateChallengeComplete(string msg, AddaChallengeType type, int numOfParticipants, Action onSelect) {
		HideAllStatusBoxes ();
		_StatusBox_ChallengeComplete.SetActive (true);
		_TxtAddaMessage.text = msg;
		_activeStateAction = onSelect;

		OnChallengeCompleteAnalytics (type, numOfParticipants, _AddaID);
	}

	public void SetStateTutorial()
	{
		HideAllStatusBoxes ();
		_TxtAddaName.gameObject.SetActive (false);
		_TxtAddaMessage.gameObject.SetActive (false);
		_BackPanel.gameObject.SetActive (false);
		_StatusBox_ChallengeTutorial.SetActive (true);
		// An empty action makes the stats button do nothing in this state.
		_activeStateAction = delegate {
			
		};
	}

	public void SetStateRefreshingChallenge()
	{
		HideAllStatusBoxes ();
		ChallengeIcon.SetChallengeType (AddaChallengeType.None);
		_TxtAddaName.gameObject.SetActive (true);
		_TxtAddaMessage.gameObject.SetActive (true);
		_TxtAddaMessage.text = _MsgRefreshingAdda;
		_BackPanel.gameObject.SetActive (true);
		_StatusBox_RefreshingChallenge.SetActive (true);
		_activeStateAction = delegate {

		};
	}

	void OnDestroy ()
	{
		// Stops any coroutines this component started once the panel is destroyed.
		StopAllCoroutines ();
	}

	void ShowTimerText (long timeleft, Text targetText) {
		// refreshTimer counts down real elapsed seconds taken from DateTime.Now, not frame time;
		// each time it passes zero, one second comes off timeleft and the text is redrawn.
		// Example: a timeleft of 3661 shows 01:01:00 after the first second.
		float refreshTimer = 1;
		var lastDateTime = DateTime.Now;
		float secondsSinceLastFrame = 0;
		int generation = _timerGeneration;
		RunWhile (
			delegate {
				if (generation != _timerGeneration) return false;
				secondsSinceLastFrame = (float)(DateTime.Now-lastDateTime).TotalMilliseconds/1000;
				lastDateTime = DateTime.Now;
				refreshTimer -= secondsSinceLastFrame;
				if (refreshTimer > 0) return true;
				// Adding one instead of resetting keeps the overshoot, so late frames don't make
				// the clock drift.
				refreshTimer++;
				timeleft--;
				if (timeleft <= 0) {
					targetText.text = "00:00:00";
					// This call bumps the generation itself, and returning false ends this
					// countdown.
					SetStateRefreshingChallenge ();
					return false;
				}
				TimeSpan t = TimeSpan.FromSeconds(timeleft);
				targetText.text = string.Format ("{0:00}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds);
				return true;
			}
		);
	}

	void HideAllStatusBoxes() {
		_timerGeneration++;
		_StatusBox_Join.SetActive (false);
		_StatusBox_Invite.SetActive (false);
		_StatusBox_ChallengeFirst.SetActive (false);
		_StatusBox_ChallengeOn.SetActive (false);
		_StatusBox_ChallengeMissed.SetActive (false);
		_StatusBox_ChallengeComplete.SetActive (false);
		_StatusBox_ChallengeTutorial.SetActive (false);
		_StatusBox_RefreshingChallenge.SetActive (false);
	}

	void SetupPlayerPics (RectTransform rect, string[] pics) {
		int len = pics.Length;
		float distance = 0;
		if (len > 1) {
			// The ring radius grows linearly from the minimum at two pictures to the maximum at
			// _PlayerPicsCapacity pictures; for example, a capacity of 6 with 4 pictures gives the
			// midpoint. A single picture keeps distance 0 and sits in the centre.
			distance = _PlayerPicSeperationMin+(_PlayerPicSeperationMax-_PlayerPicSeperationMin)*(1.0f*(len-2)/(_PlayerPicsCapacity-2.0f));
		}
		// Odd counts start at 90 degrees, and even counts are turned back by half a step. Because
		// angle grows before each placement, 3 pictures land at 210, 330 and 450 (straight up),
		// and 4 land at 135, 225, 315 and 405 degrees.
		float angle = 90 - (180f/len)*(1-(len % 2));
		float deltaAngle = 360f/len;
		var picTemplate = rect.gameObject;
		// Counts down, so pics are assigned from last to first around the ring; the template is
		// cloned each time and never moved itself.
		while (len-- > 0) {
			var newPic = GameObject.Instantiate (picTemplate);
			newPic.SetActive (true);
			newPic.transform.SetParent (picTemplate.transform.parent);
			newPic.transform.localPosition = picTemplate.transform.localPosition;
			angle += deltaAngle;
			PlacePlayerPic (newPic.GetComponent<RectTransform>(), distance, angle);
			SetPlayerPic (newPic, pics [len]);
		}
	}

	void PlacePlayerPic (RectTransform rect, float dist, float angle) {
		Vector3 originalPos = rect.localPosition;
		// Rotating the right vector about the z axis gives the unit direction (cos angle, sin
		// angle) in the panel's plane.
		Vector3 perpendicular = Quaternion.AngleAxis (angle, Vector3.forward)*Vector3.right;
		rect.localPosition = originalPos + perpendicular*dist;
	}

	void SetPlayerPic (GameObject g, string url) {
		ChehraCache.CachedChehraWithURL (url, delegate(Sprite s) {
			// The sprite may arrive after the clone is destroyed; Unity's overloaded null check on
			// destroyed objects skips it then.
			if (g != null) {
				g.transform.Find("Mask").Find("Pic").GetComponent<Image>().sprite = s;
			}
		});
	}

	// Analytics

	private static void OnChallengeCompleteAnalytics(AddaChallengeType type, int numOfParticipants, string addaID)
	{
		// Keeps the same adda's challenge end from being reported twice.
		if (MultiplayerModeHandler.IsAnalyticsSentForChallenge(addaID))
			return;

		MultiplayerModeHandler.SetAnalyticsSentForChallenge (addaID);

		var totalPokeSent = MultiplayerModeHandler.GetTotalPokeSentInChallenge ();
		var pokeBrackets = new int[4] {10,5,1,0};
		// Brackets are checked from high to low, and the first match sends one event. At 10 or
		// more, the MoreThan event fires at i = 0, so pokeBrackets[i-1] is read only from i = 1.
		// Example: 3 pokes fails 10 and 5, matches 1 and sends PokesSent:1-5; zero pokes matches
		// the 0 bracket.
		for (var i = 0; i < pokeBrackets.Length; i++) {
			if (totalPokeSent >= 10) {
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Adda:ChallengeEnd:"+type.ToString()+":PokesSent:MoreThan"+(pokeBrackets[i]));
				break;
			}
			if (totalPokeSent >= pokeBrackets[i]) {
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent(string.Format("Adda:ChallengeEnd:"+type.ToString()+":PokesSent:{0}-{1}", pokeBrackets[i], pokeBrackets[i-1]));
				break;
			}
		}

		var totalBoostBought = MultiplayerModeHandler.GetTotalBoostBoughtInChallenge ();
		var nitroBrackets = new int[4] {10, 6, 3, 1};
		// Same scheme as pokes, but with no bracket at 0, so a count of zero sends no NitrosBought
		// event.
		for (var i = 0; i < nitroBrackets.Length; i++) {
			if (totalBoostBought >= 10) {
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Adda:ChallengeEnd:"+type.ToString()+":NitrosBought:MoreThan"+(nitroBrackets[i]));
				break;
			}
			if (totalBoostBought >= nitroBrackets[i]) {
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent(string.Format("Adda:ChallengeEnd:"+type.ToString()+":NitrosBought:{0}-{1}", nitroBrackets[i], nitroBrackets[i-1]));
				break;
			}
		}

		var totalReplaysInChallenge = MultiplayerModeHandler.GetTotalReplaysInChallenge ();
		var replayBrackets = new int[4] {10, 6, 3, 1};
		// Same scheme as nitros; zero replays sends no Replays bracket event.
		for (var i = 0; i < replayBrackets.Length; i++) {
			if (totalReplaysInChallenge >= 10) {
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Adda:ChallengeEnd:"+type.ToString()+":Replays:MoreThan"+(replayBrackets[i]));
				break;
			}
			if (totalReplaysInChallenge >= replayBrackets[i]) {
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent(string.Format("Adda:ChallengeEnd:"+type.ToString()+":Replays:{0}-{1}", replayBrackets[i], replayBrackets[i-1]));
				break;
			}
		}

		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Adda:ChallengeEnd:"+type.ToString()+":NumOfPlayers:"+numOfParticipants);

		// The raw totals are also sent as event values, alongside the bracketed events.
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Adda:ChallengeEnd:TotalReplaySum", (float)totalReplaysInChallenge);
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Adda:ChallengeEnd:TotalNitroBought", (float)totalBoostBought);
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Adda:ChallengeEnd:TotalPokesSent", (float)totalPokeSent);

		// Called last, once every total has been read and sent.
		MultiplayerModeHandler.ResetChallengeCountsForAnalytics ();
	}
}
