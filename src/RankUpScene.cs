/*
 * Shows the rank-up reward panel after a run and routes the player onward from it. SetRankUpScene
 * either falls through to the game-over screen when no rank was gained, or fills the panel with a
 * mount, a character, a laddoo amount or a booster amount. The reward kind lives in the shared
 * pair _UnlockType/_UnlockTypeInt, which SetUnlockType, SetLaddooReward or SetBoosterReward must
 * fill before SetRankUpScene, ShopShoppingScreen and ShareImageForRankUp read it. typeof(int) tags
 * a laddoo amount and typeof(float) a booster amount; both hold the amount as an int.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GreedyGame.Runtime;

public class RankUpScene : MonoBehaviour {
	private RankAndMissionsHandler _RankAndMissionHandler;
	private TransitionHandler _TransitionHandler;

	public GameObject _RankUpScene;
	public GameObject _MountsPanel;
	public GameObject _GameOverScreen;
	private GameOverManager _GOManager;

	private int _CurrentRankNum;
	private int _PreviousRankNum;
	public float _TimeForAnimation;

	public Text _Word;
	public Text _Rank;

	public GameObject _UnlockRankUp;
	public Image _UnlockedSprite;

	public Button _NextButton;
	public Button _GetThis;
	public Button _Share;

	private NewStoreManager _NewStoreManager;

	/// <summary>
	/// Used as a tag, compared by identity against typeof(MountType), typeof(PlayableCharacter),
	/// typeof(int) and typeof(float); any other value makes every dispatch below do nothing.
	/// </summary>
	private System.Type _UnlockType;
	private int _UnlockTypeInt;

	public bool _LaddooReward;
	public bool _BoostReward;

	private MountsHandler _MountsHandler;
	private RankUpPositionHelper _RankUpPositionHelper;

	public GameObject _AnimatedPuppet;

	public static RankUpScene _Instance;

	public GameObject _UIElements;



	/// <summary>
	/// Caches the scene's handlers once and publishes this component through the static _Instance,
	/// so the last RankUpScene to wake is the one reached that way.
	/// </summary>
	private void Awake() {

		_RankAndMissionHandler = GetComponent<RankAndMissionsHandler>();
		_TransitionHandler = FindObjectOfType<TransitionHandler>();
		_GOManager = FindObjectOfType<GameOverManager>();

		_NewStoreManager = FindObjectOfType<NewStoreManager>();
		_MountsHandler = FindObjectOfType<MountsHandler>();

		_RankUpPositionHelper = FindObjectOfType<RankUpPositionHelper>();

		_Instance = this;
	}

	void Start () {

		// Points the back button at the same path as the store button, so backing out of the panel
		// still grants or routes the reward.
		BackButtonHandler.forRankUpScene = () => ShopShoppingScreen();
	}

	/// <summary>
	/// FUnction to set RankUpScene.
	/// </summary>
	public void SetRankUpScene() {

		if(_RankUpScene.activeSelf == false) {
			_RankUpScene.SetActive(true);
		}

		// No rank gained: the panel was just activated, and ShowGOScreen hides it again and moves
		// on to game over.
		if(RankAndMissionsHandler.DidRankUp() == false) {
			ShowGOScreen();
			return;
		}

		SoundManager.HandleUI();



		_TransitionHandler.RankUpFallDownTransition();

		_Word.text = _RankAndMissionHandler.GetLastMissionWord();
		_Rank.text = RankAndMissionsHandler.GetCurrentRank().ToString();

		// Clears any puppet built for an earlier rank-up; the local position is reset only when at
		// least one child exists.
		foreach(Transform child in _AnimatedPuppet.transform) {
			GameObject.Destroy(child.gameObject);
			Vector3 pos = new Vector3(0f, 0f, 0f);
			_AnimatedPuppet.transform.localPosition = pos;
		}


		_UnlockedSprite.enabled = false;
		_RankUpScene.transform.FindChild("UnlockedCharacters").gameObject.SetActive(false);



		UnlockReward _Reward = RankAndMissionsHandler.GetUnlockReward();

		// Coin and booster rewards overwrite _UnlockType here; for any other reward the type set
		// earlier through SetUnlockType stays in force.
		if(_Reward == UnlockReward.MORE_COINS) {
			SetLaddooReward( _RankAndMissionHandler._MoreLaddooRewardBase, _RankAndMissionHandler._LaddooRewardDelta );
		} else if(_Reward == UnlockReward.MORE_BOOSTER) {
			SetBoosterReward( _RankAndMissionHandler._MoreBoosterRewardBase, _RankAndMissionHandler._BoosterRewardDelta );
		}



		if(_UnlockType == typeof(MountType)) {
			AddMountToScene( (MountType) _UnlockTypeInt);
		} else if(_UnlockType == typeof(PlayableCharacter)) {
			AddCharcterToScene( (PlayableCharacter) _UnlockTypeInt );
		} else if(_UnlockType == typeof(int)) {
			_UnlockedSprite.sprite = _RankAndMissionHandler.GetLastMissionUnlock();
			// Replaces the mission word set above with the amount, e.g. "+180 LADDOOS".
			_Word.text = "+" + _UnlockTypeInt.ToString() + " LADDOOS";
		}
        else if (_UnlockType == typeof(float))
        {
            _UnlockedSprite.sprite = _RankAndMissionHandler.GetLastMissionUnlock();
			_Word.text = "+" + _UnlockTypeInt.ToString() + " BOOSTERS";
        }

		// Set only on the rank-up path, after the early return for no rank-up.
		BackButtonHandler.IsRankUpSceneActive = true;

		CBHAAnalyticsHandler.ReportScreen("RankUp");

		// Delays the sound and the fade-in of the reward sprite by 0.75 seconds, after the
		// fall-down transition has started.
		Invoke("ShowSprite",0.75f);


		double _Score = ScoreManager.GetInstance().GetScore();
		// The rank is already incremented here, so the level that just ended is reported as the
		// current rank minus one.
		Fabric.Answers.Answers.LogLevelEnd("Rank "+(RankAndMissionsHandler.GetCurrentRank()-1) , _Score, true, null);
	}

	/// <summary>
	/// In tutorial mode the panel is only hidden and the game-over screen is not brought in.
	/// </summary>
	public void ShowGOScreen() {
		if(TutorialModeManager.IsTutorialEnabled() == false) {
			_RankUpScene.SetActive(false);
			_GOManager.SetGameOverScreen(false);
			_TransitionHandler.GameOverScreenFadeIn();
		} else {
			_RankUpScene.SetActive(false);
			return;
		}
	}

	/// <summary>
	/// For mount and character rewards only the sound plays; the puppet built in SetRankUpScene is
	/// already on screen.
	/// </summary>
	private void ShowSprite() {
		SoundManager.PlayEffect(SoundEffects.RANK_UP);

		if(_UnlockType == typeof(int)) {
			_UnlockRankUp.SetActive(true);
			StartCoroutine("FadeInSprite", _UnlockedSprite);
			return;
		} else if(_UnlockType == typeof(float)) {
			_UnlockRankUp.SetActive(true);
            StartCoroutine("FadeInSprite", _UnlockedSprite);
			return;
        }
    }

	/// <summary>
	/// Starts the image fully transparent and raises alpha by 0.1 each frame, so the fade lasts
	/// about ten frames whatever the frame rate.
	/// </summary>
	private IEnumerator FadeInSprite(Image _sprite) {
		Color _newColor = _sprite.color;
		_newColor.a = 0f;
		
		if(_UnlockType == typeof(int)) {
			_sprite.enabled = true;
		} else if(_UnlockType == typeof(float)) {
			_sprite.enabled = true;
		} else {
			_sprite.enabled = false;
		}
		
		float _DeltaRange = 0f;
		while(_DeltaRange <= 1f) {
			_newColor.a = _DeltaRange;
			_sprite.color = _newColor;
			yield return null;
			_DeltaRange += 0.1f;
		}
	}

	/// <summary>
	/// The back-button flag is cleared after SetRankUpScene, because that call sets it to true.
	/// </summary>
	public void RankUpForTutorial() {
		_UIElements.SetActive(false);
		SetRankUpScene();
		DisableButtonsOnRankUp();
		BackButtonHandler.IsRankUpSceneActive = false;
	}

	/// <summary>
	/// FUnction to send to Shopping Screen
	/// </summary>
	public void ShopShoppingScreen() {
		// Both reward flags are cleared first and set again only for the laddoo or booster branch
		// that runs.
		_RankUpScene.SetActive(false);
		_LaddooReward = false;
		_BoostReward = false;
		
		if(_UnlockType == typeof(MountType)) {
			int _UpgradeNumInStore = MountsHandler.GetUnlockUpgradeInStore((MountType) _UnlockTypeInt);
			FindObjectOfType<StoreScreenController>().LaunchFromRankUpWithMount((MountType) _UnlockTypeInt, (MountUpgradeType) _UpgradeNumInStore);
		} else if(_UnlockType == typeof(PlayableCharacter)) {
			FindObjectOfType<StoreScreenController>().LaunchFromRankUpWithCharacter((PlayableCharacter) _UnlockTypeInt);
		} else if(_UnlockType == typeof(int)) {
			_LaddooReward = true;
			// Laddoo and booster amounts are credited here, when the player leaves the panel, not
			// when it is shown.
			LaddooController.AddLaddoosToTotal(_UnlockTypeInt, "rankup");
			_GOManager.SetGameOverScreen(false);
			_TransitionHandler.GameOverScreenFadeIn();
		} else if(_UnlockType == typeof(float)) {
			_BoostReward = true;
			GangajalManager.AddGangajal(_UnlockTypeInt);
			_GOManager.SetGameOverScreen(false);
			_TransitionHandler.GameOverScreenFadeIn();
		}

		BackButtonHandler.IsRankUpSceneActive = false;

		CBHAAnalyticsHandler.ReportUIButtonPress("RankUp", "Store");
	}

	public void SetUnlockType(System.Type _Enum, int item) {
		_UnlockType = _Enum;
		_UnlockTypeInt = item;
	}
    /// <summary>
    /// The cast truncates toward zero, so 2.7 is stored as 2.
    /// </summary>
    public void SetUnlockType(System.Type _Enum, float item)
    {
        _UnlockType = _Enum;
        _UnlockTypeInt = (int)item;
    }

	/// <summary>
	/// The amount grows by deltaReward for each rank above 32: at rank 40 with base 100 and delta
	/// 10 it is 100 + 8 * 10 = 180; a rank below 32 makes the product negative and lowers it. The
	/// local _CurrentRankNum leaves the field of that name unchanged.
	/// </summary>
	public void SetLaddooReward(int rewardAmount, int deltaReward) {
		_UnlockType = typeof(int);

		int _CurrentRankNum = RankAndMissionsHandler.GetCurrentRank();
		int _BeyondRankUpTo64 = _CurrentRankNum - 32;
		_UnlockTypeInt = rewardAmount + (_BeyondRankUpTo64 * deltaReward);
	}
    public void SetBoosterReward(int rewardAmount, int deltaReward)
    {
        _UnlockType = typeof(float);

        int _CurrentRankNum = RankAndMissionsHandler.GetCurrentRank();
        int _BeyondRankUpTo64 = _CurrentRankNum - 32;
        _UnlockTypeInt = rewardAmount + (_BeyondRankUpTo64 * deltaReward);
    }

	/// <summary>
	/// Clones the mount's store animator under _AnimatedPuppet, turns on the parts for the mount's
	/// store upgrade level, and then sizes and places the puppet parent through
	/// RankUpPositionHelper.
	/// </summary>
	private void AddMountToScene(MountType mount) {
		MountConfigInfo _MountInfo = _MountsHandler.GetMountConfig((MountType) _UnlockTypeInt);
		Debug.Log("Getting mount config");
		if(_MountInfo._MountAnimatorForStore != null) {
			_Word.text = _MountInfo._MountName;
			Transform _Mount	= (Transform) Instantiate(_MountInfo._MountAnimatorForStore.transform, _AnimatedPuppet.transform.position, Quaternion.identity);
			_Mount.transform.parent = _AnimatedPuppet.transform;
			_Mount.gameObject.SetActive(true);
			_Mount.localScale = Vector3.one;

			int _UpgradeNumInStore = MountsHandler.GetUnlockUpgradeInStore((MountType) _UnlockTypeInt);
			MountUpgradeReferenceHandler _UpgradesReference = _Mount.GetComponent<MountUpgradeReferenceHandler>();
			if(_UpgradesReference != null) {
				GameObject[] _Upgrades = _UpgradesReference.GetUpgradeReferencesFor((MountUpgradeType) _UpgradeNumInStore);
				if(_Upgrades != null && _Upgrades.Length > 0) {
					foreach(GameObject _Upgrade in _Upgrades) {
						_Upgrade.SetActive(true);
					}
				}
			}

			_Mount.parent.localScale = _RankUpPositionHelper.GetScaleForMount(_MountInfo._Type, (MountUpgradeType) _UpgradeNumInStore);
			_Mount.parent.localPosition = _RankUpPositionHelper.GetPositionForMount(_MountInfo._Type, (MountUpgradeType) _UpgradeNumInStore);

		} else {
			// No animator means nothing is cloned and _Word keeps its earlier text.
			Debug.Log("Mount Animation not found!!!");
		}

		
	}

    /// <summary>
	/// FUnction to add charcter sprite in the reward page.
	/// </summary>
	private void AddCharcterToScene(PlayableCharacter character) {
        	
        	_AnimatedPuppet.SetActive(true);

			Transform _Current = (Transform) Instantiate(_NewStoreManager.GetPuppetAnimationForItem((PlayableCharacter)_UnlockTypeInt).transform, _AnimatedPuppet.transform.position, Quaternion.identity);
			_Current.parent = _AnimatedPuppet.transform;
			_Current.localScale = Vector3.one;

			_Current.parent.localScale = _RankUpPositionHelper.GetScaleForCharacter((PlayableCharacter) _UnlockTypeInt);
			_Current.parent.localPosition = _RankUpPositionHelper.GetPositionForCharacter((PlayableCharacter) _UnlockTypeInt);

			_Word.text = _NewStoreManager.GetNameForItem((PlayableCharacter) _UnlockTypeInt);
	}

	private void DisableButtonsOnRankUp() {
		_GetThis.interactable = false;
		_Share.interactable = false;
	}
	
	
	public void EnableButtonOnRankUp() {
		_GetThis.interactable = true;
		_Share.interactable = true;
	}

    /// <summary>
    /// Function to share image for rankup generated at canvas.
    /// </summary>
    public void ShareImageForRankUp() {

		if(_UnlockType == typeof(MountType)) {
			
			int _UpgradeNumInStore = MountsHandler.GetUnlockUpgradeInStore((MountType) _UnlockTypeInt);
			MountConfigInfo _MountInfo = _MountsHandler.GetMountConfig((MountType) _UnlockTypeInt);
			ShareImageGeneratorForRankUp.GenerateShareImage(PlayableCharacter.NONE, _MountInfo._Type, (MountUpgradeType) _UpgradeNumInStore, false, false, (string imgPath) => {
				StartShareImage(imgPath);
			});
			
		} else if(_UnlockType == typeof(PlayableCharacter)) {
			ShareImageGeneratorForRankUp.GenerateShareImage((PlayableCharacter) _UnlockTypeInt, MountType.None, MountUpgradeType.None, false, false, (string imgPath) => {
				StartShareImage(imgPath);
			});
		} else if(_UnlockType == typeof(int)) {
			ShareImageGeneratorForRankUp.GenerateShareImage(PlayableCharacter.NONE, MountType.None, MountUpgradeType.None, true, false, (string imgPath) => {
				StartShareImage(imgPath);
			});
		} else if(_UnlockType == typeof(float)) {
			ShareImageGeneratorForRankUp.GenerateShareImage(PlayableCharacter.NONE, MountType.None, MountUpgradeType.None, false, true, (string imgPath) => {
				StartShareImage(imgPath);
			});
		}
    }

    private void StartShareImage(string imagePath) {
		WhatsappShare._Instance.ShareRankUpOnWhatsapp(imagePath);
	}
}
