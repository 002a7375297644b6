/*
 * Celebrates a finished adda for the given rank. It shows a crown for rank 1, picks texts by rank,
 * shows the reward for that rank and starts confetti. Claim grants the reward notes. The notes
 * button's animation-complete callback then triggers Close. Close animates the player picture
 * toward the info screen's player panel and fades this screen out. The caller's onComplete runs
 * when the picture animation ends.
 */
using System;
using PelviVex.Stock.UI;
using UnityEngine;
using UnityEngine.UI;

public class AddaWinnerScreen : MonoBehaviour {

	[SerializeField] private GameObject _Crown;
	[SerializeField] private Image _PlayerPicTarget;
	[SerializeField] private Text _WinnerTextRef;
	[SerializeField] private Text _WinnerSubTextRef;
	[SerializeField] private Text _RewardTextRef;
	[SerializeField] private AddaNotesButton _NotesButton;
	[SerializeField] private Button _ClaimButton;
	[SerializeField] private WinnerPicAnimator _WinnerPicAnimator;
	[SerializeField] private ConfettiEffect _ConfettiLeft;
	[SerializeField] private ConfettiEffect _ConfettiRight;

	[SerializeField] private string[] _WinnerText;
	[SerializeField] private string[] _WinnerSubText;

	private int _ClaimAmount;
	private int _Rank;
	private AddaInfoScreen _InfoScreenRef;
	private AddaAPIModel.Details _AddaDetails;
	private Action _OnCompleteCallback;

	public void Show(int rank, AddaAPIModel.Details addaDetails, AddaInfoScreen infoScreenRef, Action onComplete) {
		_Rank = rank;
		_AddaDetails = addaDetails;
		_InfoScreenRef = infoScreenRef;
		_OnCompleteCallback = onComplete;
		// The sprite is assigned whenever the cache's callback delivers it.
		ChehraCache.CachedChehraWithURL(MultiplayerModeHandler.GetActivePlayerUrl(), (Sprite s) => {
			_PlayerPicTarget.sprite = s;
		});

		HandleCrown(rank);
		_NotesButton.SetNotes(MultiplayerModeHandler.GetNumberOfNotes(), false);
		// The callback clears itself after calling Close, so Close runs once per Show from this
		// source.
		_NotesButton.SetOnAnimationCompleteCallback(() => {
			Close();
			_NotesButton.SetOnAnimationCompleteCallback(null);
		});
		SetScreenTexts(rank);
		this.transform.SetAsLastSibling();
		this.gameObject.SetActive(true);

		HandleConfetti();
	}

	private void HandleCrown(int rank) {
		if (rank == 1) {
			_Crown.SetActive(true);
		} else {
			_Crown.SetActive(false);
		}
	}

	private void HandleConfetti() {
		_ConfettiLeft.StartSpawning();
		_ConfettiRight.StartSpawning();
	}

	private void SetScreenTexts(int rank) {
		_ClaimAmount = MultiplayerModeHandler.GetRewardForRank(rank);
		this._RewardTextRef.text = string.Format("Claim {0}", _ClaimAmount.ToString());
		// Rank 1 reads index 0. Both text arrays need at least `rank` entries.
		rank--; // Ranks are 1-based.

		this._WinnerTextRef.text = _WinnerText[rank];
		this._WinnerSubTextRef.text = _WinnerSubText[rank];
	}

	public void Close() {
		Vector3 wstartPos = _PlayerPicTarget.gameObject.transform.position;
		Vector3 wendPos = _InfoScreenRef.GetPlayerPanelImgPosition();
		_WinnerPicAnimator.gameObject.SetActive(true);
		// The picture animation and the fade below run side by side. Only the animation's end
		// calls the completion callback.
		_WinnerPicAnimator.StartAnimation(wstartPos, wendPos, _PlayerPicTarget.sprite, () => {
			_WinnerPicAnimator.gameObject.SetActive(false);
			if (_OnCompleteCallback != null) {
				_OnCompleteCallback();
			}
		});

		this.gameObject.GetComponent<TransitionFadeIn>().StartTransition(() =>
		{
			// Re-enables the claim button, which Claim hid, so the next Show starts with it
			// visible.
			_ClaimButton.gameObject.SetActive(true);
			this.gameObject.SetActive(false);
		});		
	}

	/// <summary>
	/// Hiding the claim button stops a second claim while this screen is showing. Rank 1 also
	/// raises the Challenge_Won event.
	/// </summary>
	public void Claim() {
		if (this._Rank == 1) {
			SimpleEventManager.NotifyEvent(GameEvents.Challenge_Won);
		}
		CBHAAnalyticsHandler.ReportUIButtonPress("AddaInfoScreen", "Claim:" + this._Rank.ToString());
		this._ClaimButton.gameObject.SetActive(false);
		MultiplayerModeHandler.AddNotes(_ClaimAmount);
		MultiplayerModeHandler.ClearLastChallengePlayedIID(_AddaDetails.AddaID);
	}
}
