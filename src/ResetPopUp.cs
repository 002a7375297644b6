/*
 * Offers a one-time progress reset for laddoos and carries it out. SetResetPopUp works out the
 * reward from the stored rank and shows the popup over a hidden start screen. ResetAndGiveReward
 * credits that amount, wipes rank, mission and tutorial keys, marks the reset as done and restores
 * the start screen. A flag in ZPlayerPrefs holds 0 or 1 for whether the reset has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResetPopUp : MonoBehaviour {
	public GameObject _ResetPopUp;
	public Text _TitleText;
	public Text _BodyText;
	public string _TitleTextString;
	public string _BodyTextString;
	private int _RewardAmount;
	public int _BaseAmount = 500;

	private static string PLAYERPREF_RANK_KEY = "PLAYER_RANK";
	private static string PLAYERPREF_MISSION_KEY = "PLAYER_MISSION_PROGRESS";
	private static string PLAYERPREF_MISSION_WORD = "PLAYER_MISSION_WORD";
	private static string PLAYERPREF_TUTORIAL_KEY = "TUTORIAL_SHOWN";

	private static string RESET_DATA_DONE = "RESET_STATUS";

	public static void ResetUserData() {
		ZPlayerPrefs.DeleteKey(PLAYERPREF_RANK_KEY);
		ZPlayerPrefs.DeleteKey(PLAYERPREF_MISSION_KEY);
		ZPlayerPrefs.DeleteKey(PLAYERPREF_MISSION_WORD);
		// The rank held in memory is read again from the wiped prefs, so it starts over at 0.
		RankAndMissionsHandler.HardSetPlayerRank(-1);
		PlayerPrefs.DeleteKey(PLAYERPREF_TUTORIAL_KEY);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// A missing flag is first stored as 0, so later calls find the key.
	/// </summary>
	public static int GetResetStatus() {
		if(ZPlayerPrefs.HasKey(RESET_DATA_DONE)) {
			return ZPlayerPrefs.GetInt(RESET_DATA_DONE);
		} else {
			ZPlayerPrefs.SetInt(RESET_DATA_DONE, 0);
			return ZPlayerPrefs.GetInt(RESET_DATA_DONE);
		}
	}

	public static void SetResetStatus(bool status) {
		if(status == true) {
			ZPlayerPrefs.SetInt(RESET_DATA_DONE, 1);
		} else {
			ZPlayerPrefs.SetInt(RESET_DATA_DONE, 0);
		}
	}

	void Start () {
		if(ZPlayerPrefsManager.IsFirstLaunch() == false) {

			if(GetResetStatus() == 0) {
			} else {
			}

		} else {
		}
	}
	void Update () {
	}

	/// <summary>
	/// Sets _RewardAmount before GetText reads it into the body text.
	/// </summary>
	public void SetResetPopUp() {
			if(_ResetPopUp.activeSelf == false) {
				_ResetPopUp.SetActive(true);
			}

			SetRewardAmount();

			_TitleText.text = _TitleTextString;
			_BodyText.text = GetText();

			DisableStartScreen();
	}

	public void CloseResetPopUp() {
			if(_ResetPopUp.activeSelf == true) {
				_ResetPopUp.SetActive(false);
			}
	}

	/// <summary>
	/// The credited amount is the one worked out when the popup was shown, before the rank key is
	/// deleted.
	/// </summary>
	public void ResetAndGiveReward() {
		GiveReward();
		ResetUserData();
		SetResetStatus(true);
		CloseResetPopUp();
		GetThingsBack();
		StartTutorial();
	}

	public void SetRewardAmount() {
		// The stored rank is counted from 0, so with the default base of 500 a stored rank of 3
		// gives 4 * 500 = 2000 laddoos.
		int _UserRank = ZPlayerPrefs.GetInt(PLAYERPREF_RANK_KEY) + 1;

		_RewardAmount = _BaseAmount * _UserRank;
	}

	private void GiveReward() {
		LaddooController.AddLaddoosToTotal(_RewardAmount, "resetincentive");
	}

	public void DisableStartScreen() {
		FindObjectOfType<GameManager>()._StartScreenCanvas.gameObject.SetActive(false);
	}

	public void GetThingsBack() {
		FindObjectOfType<GameManager>()._StartScreenCanvas.gameObject.SetActive(true);
		FindObjectOfType<GameManager>()._Shopping.gameObject.SetActive(false);
	}

	public void StartTutorial() {
	}

	/// <summary>
	/// The amount fills the {0} placeholder in _BodyTextString.
	/// </summary>
	public string GetText() {
		return string.Format(_BodyTextString, _RewardAmount);
	}
}
