/*
 * Keeps the store's character carousel display in step with the character at the center. Each time
 * the carousel reports a new centered character, it clears the TV container, spawns that
 * character's puppet animation into it and rebuilds the action buttons. SetupButtonsInTheatre
 * alone decides which buttons show: it hides every button, then takes the first matching rule in a
 * fixed priority and returns. The click handlers change character status through NewStoreManager
 * or CharacterSwitcher and then call SetupButtonsInTheatre again, so the buttons follow the new
 * state. Two static delegates let experiment code restyle the in-app buy button and wrap the buy
 * click; when they are null the default path runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreScreenCharacterCarouselController : MonoBehaviour {

    /// <summary>
    /// When _OnButtonExperiment is set, SetupButtonsInTheatre passes it the in-app buy button's
    /// GameObject and the character instead of applying the default sprite and price text.
    /// </summary>
    public delegate void ButtonExperiment(GameObject BuyButton, PlayableCharacter character);
    public NewStoreManager _StoreManager;
    public CarouselCharacterHandler _CarouselCharacterHandler;
    public static ButtonExperiment _OnButtonExperiment;
	/// <summary>
	/// When _OnBuyClickExp is set, BuyClickForCharacter calls it first and starts the in-app
	/// purchase only from inside the callback it hands over.
	/// </summary>
	public delegate void ExpBuyClickHandler(PlayableCharacter character, System.Action<bool> onFinish);
    public static ExpBuyClickHandler _OnBuyClickExp;

    FBHandler _FBHandler;
    /// <summary>
    /// Holds the spawned puppet; its children are destroyed on every center change, and its own
    /// local position and scale are set per character.
    /// </summary>
    public GameObject _TVGameObject;
    public GameObject _BobbleMalePuppetAnimation;
    public GameObject _BobbleFemalePuppetAnimation;
    public Text _AttributeGameObject;
    public Text _CharacterNameGameObject;
    public Button _BuyButton;
    public Button _TryButton;
    public Button _SelectButton;
    public Button _SelectedButton;
    public Button _FBLoginButton;
    public Button _FBInviteButton;
    public Button _BobbleButton;
    public Button _LockedButton;
    public Button _IAPBuyMeButton;
    /// <summary>
    /// Applied to the in-app buy button only on the default path, when no button experiment is
    /// registered.
    /// </summary>
    public Sprite _BuyButtonSprite;

    void Start () {
        // Removing before adding keeps a single subscription if Start runs again, so each center
        // change rebuilds once rather than several times.
        _CarouselCharacterHandler._OnNewPlayableCharacterInCenter -= AddCharacterAnimationToTV;
        _CarouselCharacterHandler._OnNewPlayableCharacterInCenter += AddCharacterAnimationToTV;
        
        _CarouselCharacterHandler._OnNewPlayableCharacterInCenter -= SetupButtonsInTheatre;
        _CarouselCharacterHandler._OnNewPlayableCharacterInCenter += SetupButtonsInTheatre;

        // The bobble's look can change outside the store; the puppet is rebuilt only when the
        // bobble is centered, which swaps between the male and female prefab in place.
        SimpleEventManager.RegisterForEvent(GameEvents.Bobble_Head_Changed, delegate () {
            if (_CarouselCharacterHandler._CurrentCharacterInCenter == PlayableCharacter.BOBBLE) {
                AddCharacterAnimationToTV (PlayableCharacter.BOBBLE);
            }
        });

        // The center-change handlers run only on later changes, so a character already centered
        // when Start runs is applied once here; NONE means nothing is centered yet.
        if (_CarouselCharacterHandler._CurrentCharacterInCenter != PlayableCharacter.NONE) {
            AddCharacterAnimationToTV(_CarouselCharacterHandler._CurrentCharacterInCenter);
            SetupButtonsInTheatre(_CarouselCharacterHandler._CurrentCharacterInCenter);
        }

        _FBHandler = FindObjectOfType<FBHandler>();
        // UpdateButtonsPostLogin acts only on a successful login status from this event.
        FBPopUpController._Instance._SendStatusToFBNotification -= UpdateButtonsPostLogin;
        FBPopUpController._Instance._SendStatusToFBNotification += UpdateButtonsPostLogin;
        // Lets the buy button experiment request a rebuild for whatever character is centered at
        // that moment.
        BuyButtonReplacerExperiment._UpdateButtonsInTheatre -= UpdateButtonsInTheatre;
        BuyButtonReplacerExperiment._UpdateButtonsInTheatre += UpdateButtonsInTheatre;
    }

    /// <summary>
    /// Reads the centered character when called rather than taking one as an argument, so it can
    /// serve as a parameterless callback.
    /// </summary>
    void UpdateButtonsInTheatre()
    {        
        var pc = _CarouselCharacterHandler._CurrentCharacterInCenter;
        SetupButtonsInTheatre (pc);
    }

    /// <summary>
    /// Copies the prefab under the TV with neutral local placement, then frames it by moving and
    /// scaling the TV itself with the per-character offset and max scale from NewStoreManager.
    /// </summary>
    void AddPuppetAnimationToTV(GameObject puppetAnimation, PlayableCharacter pc)
    {
        // Setting parent keeps the world placement, so the clone's local position and scale are
        // reset afterwards to sit exactly at the TV's origin.
        var clone = Instantiate(puppetAnimation.transform, Vector3.zero, Quaternion.identity) as Transform;
        clone.parent = _TVGameObject.transform;
        clone.localPosition = Vector3.zero;
        clone.localScale = Vector3.one;

        _TVGameObject.transform.localPosition = _StoreManager.GetPositionOffset(pc);
        float maxScale = _StoreManager.GetMaxScaleForItem(pc);
        // Only X and Y are scaled: a max scale of 1.5 gives (1.5, 1.5, 1).
        _TVGameObject.transform.localScale = new Vector3(maxScale, maxScale, 1);

        // Expects the prefab root to carry a Puppet2D_GlobalControl; the sorting layer makes the
        // puppet draw on the store screen's layer.
        Puppet2DHelper.SetSortingLayer(clone.GetComponent<Puppet2D_GlobalControl>(), "storeScreen");
    }

    void AddCharacterAnimationToTV(PlayableCharacter pc)
    {
        // Destroy takes effect at the end of the frame, so iterating the children while destroying
        // them is fine, and after the frame only the new puppet remains.
        foreach(Transform child in _TVGameObject.transform)
        {
            Destroy(child.gameObject);
        }
        
		// A "male" result picks the male prefab; any other value picks the female one.
		if (NewStoreManager.IsBobbleCharacter (pc)) {
			if (BobbleHeadManager.GetGender () == "male") {
                AddPuppetAnimationToTV (_BobbleMalePuppetAnimation, pc);
			} else {
				AddPuppetAnimationToTV (_BobbleFemalePuppetAnimation, pc);
			}
		} else {
			var puppetAnimation = _StoreManager.GetPuppetAnimationForItem (pc);
			AddPuppetAnimationToTV (puppetAnimation, pc);
		}
    }

    /// <summary>
    /// Hides all nine buttons, so each branch of SetupButtonsInTheatre only has to show what it
    /// needs.
    /// </summary>
    void HideAllButtons()
    {
        _BuyButton.gameObject.SetActive(false);
        _TryButton.gameObject.SetActive(false);
        _SelectButton.gameObject.SetActive(false);
        _SelectedButton.gameObject.SetActive(false);
        _FBLoginButton.gameObject.SetActive(false);
        _FBInviteButton.gameObject.SetActive(false);
		_BobbleButton.gameObject.SetActive (false);
		_LockedButton.gameObject.SetActive (false);
        _IAPBuyMeButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Also restores interactable, because DisableButtons may have cleared it on an earlier
    /// rebuild; a button that must stay inert is disabled after being shown.
    /// </summary>
    void ShowButtons(params Button[] buttons)
    {
        for(var i = 0; i < buttons.Length; i++)
        {
            buttons[i].gameObject.SetActive(true);
            buttons[i].interactable = true;
        }
    }

    /// <summary>
    /// Leaves the buttons visible but unclickable, as used for the Selected and Locked labels.
    /// </summary>
    void DisableButtons(params Button[] buttons)
    {
        for (var i = 0; i < buttons.Length; i++)
        {
            buttons[i].interactable = false;
        }
    }

    /// <summary>
    /// Branch order is the priority: a reward character that is purchased and selected gets only a
    /// disabled Selected button, even though later rules would also match. A character that matches
    /// no rule, including a coming-soon one, keeps every button hidden.
    /// </summary>
    void SetupButtonsInTheatre(PlayableCharacter character)
    {
        _AttributeGameObject.text = _StoreManager.GetAttributeForItem(character);
        _CharacterNameGameObject.text = _StoreManager.GetNameForItem(character);

        HideAllButtons();

        // A reward character can be selected once it is purchased or once FBHandler reports it
        // configured; before either, only the login button shows.
        if (NewStoreManager.IsFBRewardCharacter(character))
        {
            var eventTag = ("StoreChar:" + character.ToString()).TrimForGA();
            CBHAAnalyticsHandler.ReportScreen(eventTag);

            if (NewStoreManager.IsPlayableCharacterPurchased(character))
            {
                if (NewStoreManager.IsSelectedPlayableCharacter(character))
                {
                    ShowButtons(_SelectedButton);
                    DisableButtons(_SelectedButton);
                }
                else
                {
                    ShowButtons(_SelectButton);
                }
            }
            else if (_FBHandler.IsFBConfigured())
            {
                if (NewStoreManager.IsSelectedPlayableCharacter(character))
                {
                    ShowButtons(_SelectedButton);
                    DisableButtons(_SelectedButton);
                }
                else
                {
                    ShowButtons(_SelectButton);
                }
            }
            else
            {
                ShowButtons(_FBLoginButton);
            }

            return;
        }

        // Bobble characters skip the purchase and lock checks entirely; until the bobble is
        // configured, only the button that starts its setup shows.
        if (NewStoreManager.IsBobbleCharacter(character))
        {
			var eventTag = ("StoreChar:" + character.ToString()).TrimForGA();
			CBHAAnalyticsHandler.ReportScreen(eventTag);

            if (BobbleHeadManager.IsBobbleConfigured())
            {
                if (NewStoreManager.IsSelectedPlayableCharacter(character))
                {
                    ShowButtons(_SelectedButton);
                    DisableButtons(_SelectedButton);
                }
                else
                {
                    ShowButtons(_SelectButton);
                }
            }
			else 
			{
                ShowButtons(_BobbleButton);
            }

            return;
        }

        // The pending in-app purchase check goes through the store manager instance, not the
        // static checks, and takes priority over the locked and coin-purchase states.
        if (_StoreManager.IsPlayableCharacterPendingIAP(character))
        {
            var eventTag = ("StoreChar:" + character.ToString()).TrimForGA();
            CBHAAnalyticsHandler.ReportScreen(eventTag);

            float cost = _StoreManager.GetIAPCostOfItem(character);
            
            // Both paths show the buy and try buttons. Without an experiment, the label becomes
            // the cost with a prefix, so a cost of 49 reads "RS. 49", and the text is recentered
            // inside the button.
            if(_OnButtonExperiment != null)
            {
                ShowButtons(_IAPBuyMeButton, _TryButton);
                _OnButtonExperiment(_IAPBuyMeButton.gameObject, character);
            } else
            {
                ShowButtons(_IAPBuyMeButton, _TryButton);
                if(_IAPBuyMeButton.GetComponentInChildren<Text>() != null)
                {
                    _IAPBuyMeButton.GetComponent<Image>().sprite = _BuyButtonSprite;
                    _IAPBuyMeButton.GetComponentInChildren<Text>().text = "RS. " + cost;
                    _IAPBuyMeButton.GetComponentInChildren<Text>().GetComponent<RectTransform>().localPosition = Vector3.zero;
                }
            }            
            return;
        }

        // The locked label shows the unlock rank, so a rank of 12 reads "LEVEL 12"; it is
        // disabled, leaving Try as the only clickable button.
        if (NewStoreManager.IsPlayableCharacterLocked (character))
        {
            ShowButtons(_TryButton, _LockedButton);
            int unlockRank = _StoreManager.GetUnlockRankFor(character);
            _LockedButton.GetComponentInChildren<Text>().text = "LEVEL " + unlockRank;
            DisableButtons(_LockedButton);
            return;
        }

        // The coin price is written as the bare number; the screen report is sent only for
        // characters outside rank-up.
        if (NewStoreManager.IsPlayableCharacterPendingPurchase (character))
        {
            AnalyticsForNonRankUp(character);
            ShowButtons(_TryButton, _BuyButton);
            float cost = _StoreManager.GetCostOfItem(character);
            _BuyButton.GetComponentInChildren<Text>().text = cost.ToString();
            return;
        }

        // This rule covers purchased characters that are not selected; the next rule catches
        // selected ones whatever their purchase state.
        if (NewStoreManager.IsPlayableCharacterPurchased (character) && !NewStoreManager.IsSelectedPlayableCharacter (character))
        {
            ShowButtons(_SelectButton);
            return;
        }

        if (NewStoreManager.IsSelectedPlayableCharacter (character))
        {
            ShowButtons(_SelectedButton);
            DisableButtons(_SelectedButton);
            return;
        }
			
		if (NewStoreManager.IsPlayableCharacterComingSoon (character)) {
			return;
		}
    }

    /// <summary>
    /// Only starts the rewarded video; the trial begins in OnVideoWatched and only if the video was
    /// watched.
    /// </summary>
    public void TryMeFromStore()
    {
        AnalyticsForTryMe();
        HeyZapHandler.ShowIncentivizedAd(HeyZapHandler.HEYZAP_CONTENT_AD, OnVideoWatched, null);
    }

    /// <summary>
    /// Reads the centered character when the ad finishes, not when it starts, and needs a TryMe
    /// object in the scene. The old reward is stored before trial mode starts.
    /// </summary>
    void OnVideoWatched(bool status)
    {
        if (status == true)
        {
            var pc = _CarouselCharacterHandler._CurrentCharacterInCenter;
            FindObjectOfType<TryMe>().SetOldReward(pc);
            GameManager.StartTrialMode(pc);

            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("TryMe:StoreScreen:" + pc.ToString().TrimForGA());
        }
    }
        
    /// <summary>
    /// The session is reported before the status changes. The buttons are rebuilt, which now shows
    /// the disabled Selected button, before CharacterSwitcher swaps the character.
    /// </summary>
    public void SelectClickForCharacter()
    {
        NewStoreManager.ReportSessB4Switch();
        
        var pc = _CarouselCharacterHandler._CurrentCharacterInCenter;
        NewStoreManager.SetPlayableCharacterStatus(pc, IsStatus.SELECTED);
        
        SetupButtonsInTheatre(pc);
        
        CharacterSwitcher cs = FindObjectOfType<CharacterSwitcher>();
        cs.SelectCharacter(pc, true);
        
    }

    /// <summary>
    /// Reports the click and sets the experiments' source screen, then takes either the in-app
    /// purchase path or the coin purchase path. On success, both paths select the character, switch
    /// to it and rebuild the buttons; on failure nothing changes. A character in neither pending
    /// state gets only the click analytics.
    /// </summary>
    public void BuyClickForCharacter()
    {
        PlayableCharacter character = _CarouselCharacterHandler._CurrentCharacterInCenter;
        string charTrimmed = character.ToString().TrimForGA();
        CBHAAnalyticsHandler.ReportUIButtonPress ("Shopping", "BuyCharacter");
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Store:BuyClick:" + charTrimmed);

        if (PaymentMethodExperiment._SetSourceScreenForPaymentMethod != null)
        {
            PaymentMethodExperiment._SetSourceScreenForPaymentMethod.Invoke("Store");
        }
        if (DropOffSurveyExperiment._SetSourceScreenForDropOffMethod != null)
        {
            DropOffSurveyExperiment._SetSourceScreenForDropOffMethod.Invoke("Store");
        }

        if (_StoreManager.IsPlayableCharacterPendingIAP(character))
        {
            Debug.Log("Calling IAP for character");
            var iapEventTag = ("Buy:" + character.ToString()).TrimForGA();
            CBHAAnalyticsHandler.ReportUIButtonPress ("Shopping", iapEventTag);

            // With the buy experiment registered, the purchase starts only if the experiment
            // invokes the callback; if it never does, nothing is bought.
            if (_OnBuyClickExp != null)
            {
                if(BuyButtonReplacerExperiment._SetSourceScreenForBuyButtonReplacer != null)
                {
                    BuyButtonReplacerExperiment._SetSourceScreenForBuyButtonReplacer.Invoke("Store");
                }
                _OnBuyClickExp(character, (onFinish) => {
                    _StoreManager.PurchasePlayableCharacter(character, success => {
                        if (success)
                        {
                            NewStoreManager.SetPlayableCharacterStatus(character, IsStatus.SELECTED);

                            CharacterSwitcher cs = FindObjectOfType<CharacterSwitcher>();
                            cs.SelectCharacter(character, true);

                            SetupButtonsInTheatre(character);
                        }
                    });
                });
            }
            else
            {
                _StoreManager.PurchasePlayableCharacter(character, success => {
                    if (success)
                    {
                        NewStoreManager.SetPlayableCharacterStatus(character, IsStatus.SELECTED);

                        CharacterSwitcher cs = FindObjectOfType<CharacterSwitcher>();
                        cs.SelectCharacter(character, true);

                        SetupButtonsInTheatre(character);
                    }
                });
            }

            return;
        }

        if (NewStoreManager.IsPlayableCharacterPendingPurchase(character))
        {
            AnalyticsForPurchase(character);
            _StoreManager.PurchasePlayableCharacter (character, success => {
                if (success) {
                    NewStoreManager.SetPlayableCharacterStatus (character, IsStatus.SELECTED);

                    CharacterSwitcher cs = FindObjectOfType<CharacterSwitcher> ();
                    cs.SelectCharacter (character, true);

                    SetupButtonsInTheatre (character);
                }
            });
        }

    }

	/// <summary>
	/// Rebuilds the buttons for BOBBLE by name once the setup flow's callback fires, not for
	/// whatever is centered.
	/// </summary>
	public void BobbleClicked(){
		CBHAAnalyticsHandler.ReportUIButtonPress ("Shopping", "BobbleCarousel");

		var mbs = FindObjectOfType<MainBobbleScript> ();
		mbs.SwitchToDosAndDontsWithInternetCheck(() => {
			SetupButtonsInTheatre (PlayableCharacter.BOBBLE);
		});
	}

    public void FBLoginClicked()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress ("Shopping", "FBLoginCarousel");
        FBPopUpController._Instance.ShowFBPopUp();
    }

    public void FBInviteClicked()
    {
        FBPopUpController._Instance.ShowFBPopUp();
    }

    /// <summary>
    /// After a login, the carousel jumps to TRON_BHEEM and rebuilds its buttons; a failed or
    /// cancelled login changes nothing.
    /// </summary>
    void UpdateButtonsPostLogin(bool didLogin)
    {
        if (didLogin)
        {
            _CarouselCharacterHandler.InstantClampToPlayableCharacter(PlayableCharacter.TRON_BHEEM);
            SetupButtonsInTheatre(PlayableCharacter.TRON_BHEEM);
        }
    }

    /// <summary>
    /// This and the next two helpers report only for characters outside rank-up, with the tag
    /// prefixes "StoreChar:", "Buy:" and "Try:".
    /// </summary>
    void AnalyticsForNonRankUp(PlayableCharacter character)
    {
        if (NewStoreManager.IsPlayableCharacterOutsideRankUp(character))
        {
            var eventTag = ("StoreChar:" + character.ToString()).TrimForGA();
            CBHAAnalyticsHandler.ReportScreen(eventTag);
        }
    }

    void AnalyticsForPurchase(PlayableCharacter character)
    {
        if (NewStoreManager.IsPlayableCharacterOutsideRankUp (character))
        {
            var eventTag = ("Buy:" + character.ToString()).TrimForGA();
            CBHAAnalyticsHandler.ReportUIButtonPress ("Shopping", eventTag);
        }
    }

    void AnalyticsForTryMe()
    {
        var character = _CarouselCharacterHandler._CurrentCharacterInCenter;

        if (NewStoreManager.IsPlayableCharacterOutsideRankUp (character))
        {
            var eventTag = ("Try:" + character.ToString()).TrimForGA();
            CBHAAnalyticsHandler.ReportUIButtonPress ("Shopping", eventTag);
        }
    }

}
