/*
 * Shows a one-time popup when the player's rank reaches the rank count. It keeps a stored status
 * key where 0 means not shown and 2 means shown.
 */
using UnityEngine;

public class RankUpFinishPopUp : MonoBehaviour {
	public static RankUpFinishPopUp _Instance;
	public GameObject _RankUpFinishPopUp;
	bool _Initialized;
	static string RANK_UP_FINISH_POPUP = "RankUpFinishPopUpShowed";
	public static int GetPopUpStatus()
	{
		if(!ZPlayerPrefs.HasKey(RANK_UP_FINISH_POPUP))
		{
			// A missing key is created as 0 so the first read reports not shown.
			ZPlayerPrefs.SetInt(RANK_UP_FINISH_POPUP,0);
			ZPlayerPrefs.Save();
		}
		return ZPlayerPrefs.GetInt(RANK_UP_FINISH_POPUP);
	}
	public static void SetPopUpShown()
	{
		ZPlayerPrefs.SetInt(RANK_UP_FINISH_POPUP,2);
		ZPlayerPrefs.Save();
	}
	void Initialize()
	{
		if(_Initialized)
			return;
		_Initialized = true;
		// Each instance resets the status to 0 once on Start, so a new instance can show the popup
		// again.
		ZPlayerPrefs.SetInt(RANK_UP_FINISH_POPUP,0);
		ZPlayerPrefs.Save();
	}
	void Awake()
	{
		_Instance = this;
	}
	// Use this for initialization
	void Start () 
	{
		Initialize();
		BackButtonHandler.forRankUpFinishPopUp = () =>
		{
			ClosePopUp();
		};
	}
	public void ShowRankUpFinishIfNecessary()
	{
		int currentRank = RankAndMissionsHandler.GetCurrentRank();
		int totalNumberOfRanks = RankAndMissionsHandler.GetTotalRanks();
		// Example: with 10 total ranks and current rank 10, a status of 0 passes, is set to 2 and
		// the popup opens; later calls fail the status check.
		if(currentRank == totalNumberOfRanks && RankUpFinishPopUp.GetPopUpStatus() < 2)
		{
			RankUpFinishPopUp.SetPopUpShown();
			BackButtonHandler.IsRankUpFinishPopUpActive = true;
			ShowPopUp();
		}
	}
	void ShowPopUp()
	{
		if(!_RankUpFinishPopUp.activeSelf)
		{
			_RankUpFinishPopUp.SetActive(true);
		}
	}
	
	public void ClosePopUp()
	{
		if(_RankUpFinishPopUp.activeSelf)
		{
			_RankUpFinishPopUp.SetActive(false);
			BackButtonHandler.IsRankUpFinishPopUpActive = false;
		}
	}
}
