/*
 * Keeps a store screen's preview area and purchase buttons in step with whichever mount is in the
 * center of a carousel. Start attaches two handlers to the carousel's center-change event, and
 * runs both once if a mount is already centered. One handler rebuilds the animated preview under
 * the TV object; the other rewrites the name and attribute text and chooses which buttons show.
 * The public click handlers read the carousel's current center, and a successful purchase re-runs
 * the button setup for the bought mount.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreScreenMountsCarouselController : MonoBehaviour {

	public NewStoreManager _StoreManager;
	public MountsHandler _MountsHandler;
	public CarouselMountsHandler _CarouselMountsHandler;
	public GameObject _TVGameObject;
	public Text _AttributeGameObject;
	public Text _MountNameGameObject;

	public Button _BuyButton;
	public Button _TryButton;
	public Button _LockedButton;
	public Button _UnlockedButton;
	public Button _UpgradedButton;

	// Use this for initialization
	void Start () {
		// Removing each handler before adding it means this component attaches it at most once, so
		// a center change does not run the handler twice.
		_CarouselMountsHandler._OnNewMountInCenter -= AddMountAnimationToTV;
		_CarouselMountsHandler._OnNewMountInCenter += AddMountAnimationToTV;
		_CarouselMountsHandler._OnNewMountInCenter -= SetupButtonsInTheatre;
		_CarouselMountsHandler._OnNewMountInCenter += SetupButtonsInTheatre;

		// Fills the screen for a mount that is already centered when Start runs; None leaves the
		// text and buttons untouched.
		if(_CarouselMountsHandler._CurrentMountTypeInCenter != MountType.None) {
			AddMountAnimationToTV(_CarouselMountsHandler._CurrentMountTypeInCenter, _CarouselMountsHandler._CurrentMountUpgradeTypeInCenter);
			SetupButtonsInTheatre(_CarouselMountsHandler._CurrentMountTypeInCenter, _CarouselMountsHandler._CurrentMountUpgradeTypeInCenter);
		}
	}
	
	/// <summary>
	/// Swaps in a fresh copy of the mount's animation prefab, frames the TV container for that
	/// mount and upgrade, and, for an upgraded mount, switches on the upgrade objects that the copy
	/// exposes.
	/// </summary>
	private void AddMountAnimationToTV(MountType mt, MountUpgradeType mut) {
		GameObject animation = _MountsHandler.GetPuppetAnimationForItem (mt, mut);
		// Clears earlier previews so that only one animation sits under the TV; Unity defers
		// Destroy to the end of the frame, so old children still exist while the new copy is
		// added.
		foreach (Transform tr in _TVGameObject.transform) {
			Destroy(tr.gameObject);
		}
		Transform animationInstantiate = Instantiate(animation.transform, Vector3.zero, Quaternion.identity) as Transform;
		// Assigning parent keeps the world transform, so local position and scale are reset right
		// after, putting the copy at the container's origin at unit scale.
		animationInstantiate.parent = _TVGameObject.transform;
		animationInstantiate.localPosition = Vector3.zero;
		animationInstantiate.localScale = Vector3.one;
		Puppet2DHelper.SetSortingLayer (animationInstantiate.GetComponent<Puppet2D_GlobalControl> (), "storeScreen");
		// Offset and scale go on the TV container rather than the copy, so each mount and upgrade
		// pair is framed by its own values; the z scale stays 1.
		_TVGameObject.transform.localPosition = _MountsHandler.GetOffsetFor (mt, mut);

		float maxScale = _MountsHandler.GetMaxScaleFor (mt, mut);
		_TVGameObject.transform.localScale = new Vector3(maxScale, maxScale, 1);

		// A base mount has no upgrade objects to reveal, so the method ends here.
		if (mut == MountUpgradeType.None) {
			return;
		}

		// Activation touches only this instantiated copy, not the prefab; a copy without the
		// handler, or a null or empty list, keeps the base look.
		MountUpgradeReferenceHandler mountHandler = animationInstantiate.GetComponent<MountUpgradeReferenceHandler>();
		if (mountHandler != null) {
			GameObject[] referenceArray = mountHandler.GetUpgradeReferencesFor(mut);
			if(referenceArray != null && referenceArray.Length > 0) {
				foreach(GameObject tmp in referenceArray) {
					tmp.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Each setup pass starts from all five buttons hidden, so only the buttons a branch shows stay
	/// visible.
	/// </summary>
	private void HideAllButtons() {
		_BuyButton.gameObject.SetActive (false);
		_TryButton.gameObject.SetActive (false);
		_UnlockedButton.gameObject.SetActive (false);
		_UpgradedButton.gameObject.SetActive (false);
		_LockedButton.gameObject.SetActive (false);
	}

	/// <summary>
	/// Also re-enables interaction, because an earlier pass may have left the button
	/// non-interactable.
	/// </summary>
	private void ShowButtons(params Button[] buttons) {
		for (int i = 0; i < buttons.Length; i++) {
			buttons[i].gameObject.SetActive(true);
			buttons[i].interactable = true;
		}
	}

	/// <summary>
	/// Changes interactivity only, not visibility, so it must come after ShowButtons to leave a
	/// button visible but unclickable, such as the level-lock label.
	/// </summary>
	private void DisableButtons(params Button[] buttons) {
		for (int i = 0; i < buttons.Length; i++) {
			buttons[i].interactable = false;
		}
	}

	/// <summary>
	/// Sets the text and buttons for one mount and upgrade by comparing the upgrade's integer value
	/// with three stored progress values read for the mount.
	/// </summary>
	private void SetupButtonsInTheatre (MountType mt, MountUpgradeType mut) {

		_AttributeGameObject.text = _MountsHandler.GetAttributeForItem(mt, mut);
		_MountNameGameObject.text = _MountsHandler.GetNameForMountType (mt, mut);

		HideAllButtons ();

		int storeUnlockStatus = MountsHandler.GetMountsStoreUnlockedState(mt);
		int unlockUpgradeStatus = MountsHandler.GetUnlockUpgradeInStore (mt);
		int unlockedUpgradesLevelInRank = MountsHandler.GetUnlockedUpgradeLevel(mt);

		// In tutorial mode the stored progress is ignored and only an enabled Buy button with the
		// cost is shown.
		if (TutorialModeManager.IsTutorialEnabled ()) {
			ShowButtons(_BuyButton);
			float buyCost = _MountsHandler.GetCostForMount (mt, mut);
			_BuyButton.GetComponentInChildren<Text>().text = buyCost.ToString();
			return;
		}

		if (storeUnlockStatus == 0) { // Mount not unlocked by buying from store first time
			// A mount with status 0 that cannot be purchased ends with every button hidden.
			if (MountsHandler.IsMountAvailableForPurchase(mt)) {
				int unlockRank = _MountsHandler.GetUnlockRankFor(mt, mut);
				ShowButtons(_TryButton, _LockedButton);
				_LockedButton.GetComponentInChildren<Text>().text = "LEVEL " + unlockRank.ToString();
				DisableButtons(_LockedButton);
			}

		}
        else if (storeUnlockStatus == 1) {

			// Buy is offered when the upgrade equals the unlocked level, or when the upgrade is at
			// or below the store upgrade status. For example, with a store upgrade status of 2,
			// upgrade 1 shows Buy, while upgrade 3 with an unlocked level of 1 falls through to
			// the locked branch.
			if ((int)mut == unlockedUpgradesLevelInRank || unlockUpgradeStatus >= (int)mut) {
                ShowButtons(_TryButton, _BuyButton);

                float buyCost = _MountsHandler.GetCostForMount (mt, mut);
                // A cost of zero or less is shown as FREE instead of a number.
                if(buyCost > 0) {
                    _BuyButton.GetComponentInChildren<Text>().text = buyCost.ToString();
                }
                else {
                    _BuyButton.GetComponentInChildren<Text>().text = "FREE";
                }
			}
            else {
				// check level
                ShowButtons(_TryButton, _LockedButton);
                int unlockRank = _MountsHandler.GetUnlockRankFor(mt, mut);
                _LockedButton.GetComponentInChildren<Text>().text = "LEVEL " + unlockRank.ToString();
                DisableButtons(_LockedButton);
			}
		}
        else if (storeUnlockStatus == 2) {

			// The branches are tested in order and the first match wins. For example, with a store
			// upgrade status of 2, an unlocked level of 1 and upgrade 2, the first three tests
			// fail and the last one shows Buy.
			if (unlockUpgradeStatus == (int)mut && unlockedUpgradesLevelInRank == (int)mut) {
                ShowButtons(_UnlockedButton);
				DisableButtons(_UnlockedButton);
			}
            else if (unlockedUpgradesLevelInRank >= (int)mut) {
                ShowButtons(_UpgradedButton);
                DisableButtons(_UpgradedButton);
            }
            else if (unlockUpgradeStatus < (int)mut) {
                ShowButtons(_TryButton, _LockedButton);
                int unlockRank = _MountsHandler.GetUnlockRankFor(mt, mut);
                _LockedButton.GetComponentInChildren<Text>().text = "LEVEL " + unlockRank.ToString();
                DisableButtons(_LockedButton);
            }
            else if (unlockUpgradeStatus >= (int)mut && unlockedUpgradesLevelInRank < (int)mut) {
				ShowButtons(_TryButton, _BuyButton);
                
                float buyCost = _MountsHandler.GetCostForMount (mt, mut);
                if(buyCost > 0) {
                    _BuyButton.GetComponentInChildren<Text>().text = buyCost.ToString();
                }
                else {
                    _BuyButton.GetComponentInChildren<Text>().text = "FREE";
                }
			}
		}
	}

	/*
		Functions that are assigned in the unity components
	*/

	public void TryMeFromStore() {
        // The trial itself starts only in OnVideoWatched, which receives the ad's result.
        HeyZapHandler.ShowIncentivizedAd(HeyZapHandler.HEYZAP_CONTENT_AD, OnVideoWatched);
	}

    private void OnVideoWatched (bool status) {
        if (status) {
            // The carousel center is read when the ad result arrives, so the trial uses whatever
            // mount is centered at that moment.
            MountType mt = _CarouselMountsHandler._CurrentMountTypeInCenter;
			MountUpgradeType mut = _CarouselMountsHandler._CurrentMountUpgradeTypeInCenter;

			// Records the tried mount as the last reward before trial mode starts.
			FindObjectOfType<TryMe> ().SetOldReward (mt, mut);
			GameManager.StartTrialMode (mt, mut);

            string mountWithUpgradeGA = (mt.ToString() + "_" + mut.ToString()).TrimForGA();
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("TryMe:StoreScreen:" + mountWithUpgradeGA);
        }
    }

	public void BuyClickedForMount() {
        MountType item = _CarouselMountsHandler._CurrentMountTypeInCenter;
        MountUpgradeType upgrade = _CarouselMountsHandler._CurrentMountUpgradeTypeInCenter;

        // On success the buttons are refreshed for the item and upgrade captured at click time,
        // even if the carousel has moved since then.
        _StoreManager.PurchaseMount (item, upgrade, success => {
            if (success) {
                SetupButtonsInTheatre(item, upgrade);
            }
        });

        // These analytics run at click time, whatever the purchase result.
        string targetGA = (item + "_" + upgrade).ToString().TrimForGA();
        CBHAAnalyticsHandler.ReportUIButtonPress("Shopping", "BuyMount");
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Store:BuyClick:" + targetGA);
    }
}
