/*
 * Drives the try-me offer on the game-over screen and the trial it starts. ShowTryMe checks the
 * session count or a static flag, takes a reward from the game manager, and resolves it into a
 * cost, puppet and text. After a delay it shows the popup through Show, if the game-over screen is
 * still up. Play goes through a rewarded ad (OnPopUpHeyzap, then VideoViewStatus) or a laddoo
 * payment (OnPopUp, then ConsumeFromLaddoos); each path starts trial mode for _Reward and records
 * it as the last tried player. Closing slides the popup out, destroys the puppet, and deactivates
 * the popup once the animation length has passed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class TryMe : MonoBehaviour {

    /// <summary>
    /// When false, ShowTryMe returns at once without calling its callback.
    /// </summary>
    public bool _EnableTryMe = true;     
	/// <summary>
	/// The session interval for the offer, used as the modulo divisor, so it must be non-zero; with
	/// 5, sessions 5, 10 and 15 qualify.
	/// </summary>
	public int _ShowTryMeEvery = 5;
    /// <summary>
    /// The reward currently offered, set by ShowTryMe or SetOldReward; OnPopUp and VideoViewStatus
    /// start the trial for whatever value it holds.
    /// </summary>
    [HideInInspector]
    public UnlockReward _Reward;
    public GameObject _TrialPopUp;
	public GameObject _Puppet;
	public Text _Body;
	/// <summary>
	/// Seconds between scheduling the offer and checking whether the game-over screen is still
	/// active.
	/// </summary>
	public float _DelayForTryMe;
    public string _TrialModeStartTerrain;
    public string _MountTextBody;
    public string _CharacterTextBody;
	public GameObject _GameOverScreen;

	public Button _PlayTrailerButton;
	public Button _LaddoosButton;

	public Text _PlayTrailerText;
	public Text _LaddoosText;

	[Range(0,100)]
	public int _D7CharacterProbability = 50;

	public TryMePositionScaleHandler _TryMePositionScaleHandler;

	/// <summary>
	/// Analytics label of the item Show last displayed; it is set only for a character or mount and
	/// is reused by the play events.
	/// </summary>
	private string _TrialItemForGA = string.Empty;
	public GameObject _GG_NoAdUnit;
	
	private MountsHandler _MountsHandler;
    private UnlockReward _LastTriedPlayer;
    private NewStoreManager _NewStoreManager;

    private GameOverManager _GameOverManager;
	
	/// <summary>
	/// A static override shared by all instances: when true, the offer ignores the session
	/// interval.
	/// </summary>
	public static bool _CanShowTryMe = false;

    private void Start()
    {
        _MountsHandler = FindObjectOfType<MountsHandler>();
        _MountsHandler = GetComponent<MountsHandler>();
        _NewStoreManager = GetComponent<NewStoreManager>();
        _MountsHandler = GetComponent<MountsHandler>();

        // Found anywhere in the scene; ShowTryMe blocks its layer and ClosePopUp restores it.
        _GameOverManager = FindObjectOfType<GameOverManager>();

        // Subscribed as a method so it can be removed again when this object is destroyed.
        BackButtonHandler.forTryMePopUp += ClosePopUp;
    }

    private void OnDestroy()
    {
        // Without this, the static event would keep a reference to this destroyed component.
        BackButtonHandler.forTryMePopUp -= ClosePopUp;
    }

    /// <summary>
    /// Reverses Show: starts the slide-out, restores the game-over layer, destroys the puppet,
    /// hides both play buttons, clears the back-button flag and removes ad heads. The popup is
    /// deactivated later by CloseOnEnd.
    /// </summary>
    public void ClosePopUp() {
        
        // With false, this only clears the animator flag; the ad coroutine starts on slide-in
        // only.
        SetSlideInAnimation(_TrialPopUp,false);
        _GameOverManager.EnableWholeLayer(true);

        // Remove old puppet
        RemoveOldPuppet ();
        StartCoroutine ("CloseOnEnd");
        _PlayTrailerButton.gameObject.SetActive (false);
        _LaddoosButton.gameObject.SetActive (false);

        BackButtonHandler.IsTryMePopUpActive = false;
        CBHAGreedyGamesHandler.RemoveAllGreedyAdHeads();
    }

    #region Helpers

    private void SetLastTriedPlayer(UnlockReward _Reward) {
        _LastTriedPlayer = _Reward;
    }

    public UnlockReward GetLastTriedPlayer() {
        return _LastTriedPlayer;
    }
    #endregion

    #region Reward Helpers


    /// <summary>
    /// The callback gets true when an offer is scheduled and false when the session does not
    /// qualify. It is not called when try-me is disabled, trial mode is active, or the reward is
    /// NONE.
    /// </summary>
    public void ShowTryMeWithCB (System.Action<bool> showTryMe) {
        ShowTryMe (willShow => {
            showTryMe (willShow);
        });
    }
    #endregion

    #region Core methods

    private void ShowTryMe(System.Action<bool> showingTryMe) {

        string bod = string.Empty;
        PlayableCharacter puppet = PlayableCharacter.NONE;
        MountType mountObj = MountType.None;
        MountUpgradeType mountUpgrade = MountUpgradeType.None;
        RankInfo rankInfo = null;

        // The laddoo price; it stays 0 when the reward matches none of the three sources below.
        int cost = 0;

        if(!_EnableTryMe) {
            return;
        }

        if(!GameManager.IsTrialModeActive()) {
            // Decides wheter to show a try me popop/ bottom popup
            int numberGames = GameManager.GetSesstionNumber();
            // For example, with an interval of 5, session 10 qualifies and session 12 does not,
            // unless the static flag is set.
            if(numberGames % _ShowTryMeEvery == 0 || _CanShowTryMe) {

                _Reward = GameManager.GetRewardItemForTrial ();
				if (_Reward != UnlockReward.NONE)
                {
                    Debug.Log("Reward: " + _Reward.ToString());
                    
                    // First check if character is d7 one
                    if(DailyRewardsHandler.GetPlayabaleCharacterForD7Reward(_Reward) != PlayableCharacter.NONE) {
                        cost = 100;
                        puppet = DailyRewardsHandler.GetPlayabaleCharacterForD7Reward(_Reward);
                        bod = DailyRewardsHandler.GetDescriptionForD7Reward(_Reward);
                    }
                    else {
                        // Else playable character in store objects
                        StoreObject reward = System.Array.Find(_NewStoreManager._StoreObjects, x => x._TrialInfo._Reward == _Reward);
                        if(reward != null) {
                            cost = 100;
                            puppet = reward._Character;
                            bod = FindObjectOfType<NewStoreManager>().GetBodyTextForNonRewards(_Reward);
                        }
                        else {
                            
                            // Check if this reward is preset in the Level Rank story                            
                            if(RankAndMissionsHandler.GetRankInfoForReward(_Reward) != null) {
                                // A rank entry can supply a mount and upgrade as well as a
                                // character, so the popup may show a mount instead.
                                rankInfo = RankAndMissionsHandler.GetRankInfoForReward(_Reward);
                                cost = rankInfo._CostforTrial;
                                mountObj = rankInfo._MountType;
                                mountUpgrade = rankInfo._MountUpgrade;
                                puppet = rankInfo._PlayableCharacter;
                                bod = rankInfo._TextForTrial;
                            }
                        }
                    }

                    // The callback and the layer block happen now; whether the popup appears is
                    // decided only after the delay.
                    showingTryMe(true);
                    _GameOverManager.EnableWholeLayer(false);
                    
                    // After the delay the popup shows only if the game-over screen is still
                    // active. If an ad is available the offer is free; otherwise it is paid, and
                    // only when the player holds at least 100 laddoos. With neither, nothing is
                    // shown.
                    Extensions.RunLater (this, _DelayForTryMe, () => {
						// Check to see if the game over screen is active or not
						if(_GameOverScreen.activeSelf) {
                            if(HeyZapHandler.IsHeyzapAvailable(HeyZapHandler.HEYZAP_CONTENT_AD)) {
                                // A cost of 0 with caption FREE makes Show use the ad button.
                                Show(bod, puppet, mountObj, mountUpgrade, 0, "FREE");
                            }
                            else {
                                if(LaddooController.GetTotalLaddoos() >= 100) {
                                    // A non-zero cost makes Show use the laddoo button with the
                                    // cost as its caption.
                                    Show(bod, puppet, mountObj, mountUpgrade, cost, null);   
                                }
                            }
						}
                    });    
				}
			}
            else {
                showingTryMe(false);
            }
        }
	}

    /// <summary>
    /// Runs only while the popup is inactive, so a second call during display does nothing. A
    /// character takes priority over a mount, and a reward with neither shows just the text and
    /// button.
    /// </summary>
    private void Show(string body, PlayableCharacter item, MountType mount, MountUpgradeType mountUpgrade, int cost, string btnCaption) {
        // CHeck if the value is false, then switch the pop up on
        // Else no need to on the pop up

        if(!_TrialPopUp.activeSelf) {
            GameObject instance = null;

            _TrialPopUp.SetActive (true);
			SetSlideInAnimation (_TrialPopUp, true);

            BackButtonHandler.IsTryMePopUpActive = true;
            _Body.text = body;
			_Body.transform.localScale = Vector3.one;
			// A cost of 0 selects the ad button with the given caption; any other value selects
			// the laddoo button showing the cost.
			if(cost == 0) {
				_PlayTrailerButton.gameObject.SetActive(true);
				_PlayTrailerText.text = btnCaption;
			}
			else {
				_LaddoosButton.gameObject.SetActive(true);
				_LaddoosText.text = "" + cost;
			}

            if(item != PlayableCharacter.NONE) {
                // D7 characters are copied from the character switcher's animators; other
                // characters come from the store's puppet prefab.
                if(DailyRewardsHandler.IsPlayableCharacterD7(item)) {
                    // Check for the index, in the character switcher
                    int index = System.Array.FindIndex(CharacterSwitcher.Instance._PlayableCharacters, x => {
                        if(x._CharacterType == item) {
                            return true;                    
                        }
                        return false;
                    });
                    if(index >= 0) {
                        GameObject target = CharacterSwitcher.Instance._PlayableCharacters[index]._Animator.gameObject;
                        instance = Instantiate(target, Vector3.zero, Quaternion.identity) as GameObject;

                        // Change the layer for all the components
                        instance.layer = 5;
                            
							if(instance.CompareTag("D7Female")) {
							instance.transform.FindChild("Katrina_Happy_Head").gameObject.layer = 5;
						}
						else {
							instance.transform.FindChild("bone_1/Salman_HappyHead").gameObject.layer = 5;
						}
                    }
                }
                else {
                    instance = Instantiate(_NewStoreManager.GetPuppetAnimationForItem(item), Vector3.zero, Quaternion.identity) as GameObject;
                }

                // Assigning parent keeps the world transform, so local position and scale are
                // reset to sit at the container's origin.
                instance.transform.parent = _Puppet.transform;
                instance.transform.localPosition = Vector3.zero;
                instance.transform.localScale = Vector3.one;

                // The container, not the copy, carries the per-character offset and scale.
                _Puppet.transform.localPosition = _TryMePositionScaleHandler.GetPositionForCharacter (item);
                _Puppet.transform.localScale = _TryMePositionScaleHandler.GetScaleForCharacter(item);

                _TrialItemForGA = (item).ToString().TrimForGA();
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("TryMe:GameOverScreen:Show:" + _TrialItemForGA);
            }

            else if(mount != MountType.None) {
                // Show Mount
                instance = Instantiate(_MountsHandler.GetPuppetAnimationForItem(mount, mountUpgrade));

                // Turns on the copy's objects for this upgrade; a missing handler, or a null or
                // empty list, leaves the base mount.
                MountUpgradeReferenceHandler mountHandler = instance.GetComponent<MountUpgradeReferenceHandler>();
                if (mountHandler != null) {
                    GameObject[] referenceArray = mountHandler.GetUpgradeReferencesFor(mountUpgrade);
                    if(referenceArray != null && referenceArray.Length > 0) {
                        foreach(GameObject tmp in referenceArray) {
                            tmp.SetActive(true);
                        }
                    }
                }

                // Show mount
                instance.transform.parent = _Puppet.transform;
                instance.transform.localPosition = Vector3.zero;
                instance.transform.localScale = Vector3.one;

                _Puppet.transform.localPosition = _TryMePositionScaleHandler.GetPositionForMount(mount);
                _Puppet.transform.localScale = _TryMePositionScaleHandler.GetScaleForMount(mount);

                _TrialItemForGA = (mount.ToString() + "_" + mountUpgrade.ToString()).TrimForGA();
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("TryMe:GameOverScreen:Show:" + _TrialItemForGA);
            }

            else {
                // No mount or character. Probably a reward item not present in those list

            }

            // instance stays null when neither a character nor a mount was given, so the sorting
            // layer is skipped.
            if(instance != null) {
                Puppet2DHelper.SetSortingLayer(instance.GetComponent<Puppet2D_GlobalControl>(), "bobbleUI");
            }
            CBHAAnalyticsHandler.ReportScreen("TryMe");
        }
    }

	/// <summary>
	/// Closes first, then waits for the length of the animator's current state, so the ad opens
	/// after the slide-out; the ad result goes to VideoViewStatus.
	/// </summary>
	public void OnPopUpHeyzap() {
		ClosePopUp ();

		float waitTime = _TrialPopUp.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo (0).length;
		Extensions.RunLater (this, waitTime, () => {
        	HeyZapHandler.ShowIncentivizedAd(HeyZapHandler.HEYZAP_CONTENT_AD, VideoViewStatus);
		});
        CBHAAnalyticsHandler.ReportUIButtonPress("TryMe", "Play");
	}

	/// <summary>
	/// The laddoo path: closes the popup, then charges for and starts the trial for _Reward.
	/// </summary>
	public void OnPopUp() {
		ClosePopUp ();
		ConsumeFromLaddoos (_Reward);

        CBHAAnalyticsHandler.ReportUIButtonPress("TryMe", "Play");
	}

	/// <summary>
	/// Destroys every child of the puppet container; Unity defers the destruction to the end of the
	/// frame.
	/// </summary>
	private void RemoveOldPuppet() {
		foreach (Transform tr in _Puppet.transform) {
			Destroy(tr.gameObject);
		}
	}

    /// <summary>
    /// The trial starts only if the ad reports success and the game-over screen is still active
    /// when the result arrives; otherwise nothing changes.
    /// </summary>
    public void VideoViewStatus (bool status) {
		if (_GameOverScreen.activeSelf) {
			if (status) {
				GameManager.StartTrialMode (_Reward);
				SetLastTriedPlayer (_Reward);

				GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("TryMe:GameOverScreen:Play:" + _TrialItemForGA);
			}
		}
    }

    /// <summary>
    /// The price comes from the reward's rank entry if it has one, otherwise a flat 100. The trial
    /// starts only if the laddoo controller reports the amount consumed; a rank cost of 50, for
    /// example, charges 50 under the trimmed TryMe_ label.
    /// </summary>
    public void ConsumeFromLaddoos(UnlockReward reward) {

		RankInfo rankInfo = RankAndMissionsHandler.GetRankInfoForReward (reward);
		int cost;
		string item = "unset";
		if (rankInfo != null) {
			item = ("TryMe_" + rankInfo._Reward.ToString()).TrimForGA();
			cost = rankInfo._CostforTrial;

		} else {
			item = ("TryMe_" + reward).TrimForGA();
			cost = 100;
		}

        if(LaddooController.ConsumeFromTotalLaddoos(cost, "tryme", item)) {
            GameManager.StartTrialMode (reward);
            SetLastTriedPlayer (_Reward);
            
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("TryMe:GameOverScreen:Play:" + _TrialItemForGA);
        }
    }

    /// <summary>
    /// A store character takes precedence, and its pending-purchase state is the answer. Otherwise
    /// a rank entry answers for its character if set, or else for its mount, true when that mount's
    /// store status is LOCKED. A reward found in neither source gives false.
    /// </summary>
    public bool IsRewardAvailableForPurchase() {
		RankInfo info = RankAndMissionsHandler.GetRankInfoForReward (_Reward);
		PlayableCharacter playableCharacterTarget = _NewStoreManager.GetPlayableCharacterForReward (_Reward);

        if(info != null || playableCharacterTarget != PlayableCharacter.NONE) {

            if(playableCharacterTarget != PlayableCharacter.NONE) {
                return NewStoreManager.IsPlayableCharacterPendingPurchase (playableCharacterTarget);
            }
            else if(info != null) {
                // Check for both 
                int mountStatus = 0;
                bool playableCharacterPendingStatus = false;
                if(info._PlayableCharacter != PlayableCharacter.NONE) {
                    playableCharacterPendingStatus = NewStoreManager.IsPlayableCharacterPendingPurchase(info._PlayableCharacter);
                }
                else if(info._MountType != MountType.None) {
                    mountStatus = MountsHandler.GetStoreUnlockStatusFor(info._MountType, info._MountUpgrade);
                }


                return (info._PlayableCharacter != PlayableCharacter.NONE && playableCharacterPendingStatus) ||
                    (info._MountType != MountType.None && mountStatus == (int)MountStoreStatus.LOCKED);
            }
        }

        return false;
    }

    /// <summary>
    /// Maps six playable characters to their rewards and anything else to NONE, then records the
    /// result as the last tried player.
    /// </summary>
    public void SetOldReward(PlayableCharacter character) {
		if (character == PlayableCharacter.APNA_BHEEM) {
				// Classic Bheem
				_Reward = UnlockReward.CLASSIC_BHEEM;
		} else if (character == PlayableCharacter.RAJA_BHEEM) {
				_Reward = UnlockReward.RAJA_BHEEM;
		} else if (character == PlayableCharacter.SWEET_CHUTKI) {
				_Reward = UnlockReward.SWEET_CHUTKI;
		}else if (character == PlayableCharacter.JAGGU) {
				_Reward = UnlockReward.JAGGU;
		}else if (character == PlayableCharacter.SHANDAAR_RAJU) {
				_Reward = UnlockReward.RAJU;
		}else if (character == PlayableCharacter.RANI_CHUTKI) {
				_Reward = UnlockReward.RANI_CHUTKI;
		}
		else { // Not in scope of the rewards
				_Reward = UnlockReward.NONE;
		}

		SetLastTriedPlayer (_Reward);
	}

    /// <summary>
    /// Covers four mounts, each with its base and Shield upgrade. Any other mount or upgrade leaves
    /// _Reward unchanged, and that earlier value is what gets recorded as last tried.
    /// </summary>
    public void SetOldReward(MountType mount, MountUpgradeType upgrade) {
        if(mount == MountType.Dog) {
            if(upgrade == MountUpgradeType.None) {
                _Reward = UnlockReward.DOG_WITH_SWEATER;
            }
            else if(upgrade == MountUpgradeType.Shield) {
                _Reward = UnlockReward.DOG_SHIELD;
            }
        }

        else if(mount == MountType.Rickshaw) {
            if(upgrade == MountUpgradeType.None) {
                _Reward = UnlockReward.AUTO_RICKSHAW;
            }
            else if(upgrade == MountUpgradeType.Shield) {
                _Reward = UnlockReward.AUTO_SHIELD;
            }
        }

        else if(mount == MountType.Buffalo) {
            if(upgrade == MountUpgradeType.None) {
                _Reward = UnlockReward.BUFFALO;
            }
            else if(upgrade == MountUpgradeType.Shield) {
                _Reward = UnlockReward.BUFFALO_SHIELD;
            }
        }

        else if(mount == MountType.Elephant) {
            if(upgrade == MountUpgradeType.None) {
                _Reward = UnlockReward.ELEPHANT;
            }
            else if(upgrade == MountUpgradeType.Shield) {
                _Reward = UnlockReward.ELEPHANT_SHIELD;
            }
        }

        SetLastTriedPlayer(_Reward);
    }

    #region Slide In Slide Out

    /// <summary>
    /// Drives the SlideIn flag on the popup's first child animator; sliding in also starts the
    /// ad-fetch coroutine.
    /// </summary>
    private void SetSlideInAnimation(GameObject popUp, bool state) {
        
        _TrialPopUp.GetComponentInChildren<Animator>().SetBool("SlideIn",state);
        if(state) {
            StartCoroutine("ShowAdOnTryMe");
        }
    }

    /// <summary>
    /// Waits one length of the animator's current state, so the ad area is filled after the
    /// slide-in plays.
    /// </summary>
    private IEnumerator ShowAdOnTryMe() {
        yield return new WaitForSeconds(_TrialPopUp.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).length);
        HandleGreedyAds();
    }

    /// <summary>
    /// Counts an impression on every slide-in. It then fetches a try-me ad unit and hides the no-ad
    /// placeholder, or shows the placeholder when ads cannot be shown.
    /// </summary>
    private void HandleGreedyAds() {
        // Update total impression and float impression
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:TotalImp:Float:TryScreen", 1f);        
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:TotalImpSum", 1f);
        
        
        if(CBHAGreedyGamesHandler.CanShowGreedyAds()) {
            // Fetch new ad
            CBHAGreedyGamesHandler.FetchGreedyAdUnit(GreedyAds.TRY_ME);
            _GG_NoAdUnit.SetActive(false);
        }
        else {
            _GG_NoAdUnit.SetActive(true);
        }
    }

    #endregion

	/// <summary>
	/// Deactivates the popup only after the current animator state's length, so the slide-out can
	/// play first.
	/// </summary>
	private IEnumerator CloseOnEnd() {
		yield return new WaitForSeconds (_TrialPopUp.GetComponentInChildren<Animator> ().GetCurrentAnimatorStateInfo (0).length);
		_TrialPopUp.SetActive (false);
	}

    /// <summary>
    /// The close button's handler logs the press, while the back-button path calls ClosePopUp
    /// directly without this analytics event.
    /// </summary>
    public void ClosePopUpClick () {
        CBHAAnalyticsHandler.ReportUIButtonPress("TryMe", "Close");
        ClosePopUp();
    }

    #endregion
}
