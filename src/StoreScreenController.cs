/*
 * Opens, closes and routes the store screen and switches between its character and mount
 * carousels. Every launch path goes through OpenStoreScreen, which shows the panel and rank and
 * chooses the Next button or the Play and Home pair; then one carousel is shown and snapped to a
 * character or mount. Closing restores the start screen when it is active, hides the panel and
 * clears the back-button flag. Start maps the back button to whichever of Next, Home or plain
 * close is visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreScreenController : MonoBehaviour {

    public GameObject _CharacterCarousel;
    public GameObject _MountsCarousel;
	public GameObject _BobbleAll;
    public CarouselCharacterHandler _CarouselCharacterHandler;
    public CarouselMountsHandler _CarouselMountsHandler;
    public Button _ShowCharacters;
    public Button _ShowMounts;
    public Sprite _CharacterSelected;
    public Sprite _CharacterNotSelected;
    public Sprite _MountSelected;
    public Sprite _MountNotSelected;
    public GameObject _MainPanel;
    public Text _RankText;

    public GameObject _GetSwamiButton;

    FBPopUpController _FBPopUpController;
    FBHandler _FBHandler;
    NewStoreManager _NewStoreManager;

    /// <summary>
    /// Assigned in Awake, so the last controller to awake is the one reachable statically.
    /// </summary>
    public static StoreScreenController _Instance;

    public GameObject _NextButton;
    public GameObject _PlayButton;
    public GameObject _HomeButton;

	void Awake()
	{
		_Instance = this;
	}

    /// <summary>
    /// OpenStoreScreen reads _FBHandler and _NewStoreManager, which are only found here, so the
    /// store must not be opened before Start has run.
    /// </summary>
    void Start()
    {
        // Back acts as Next when the store was opened from a flow that continues, such as rank-up,
        // as Home when Home is shown, and otherwise just closes.
        BackButtonHandler.forShoppingScreen = delegate() {
            if (_NextButton.activeSelf)
            {
                NextButtonClicked();
            }
            else if (_HomeButton.activeSelf)
            {
                HomeButtonClicked();
            }
            else
            {
                CloseStoreScreen();
            }
        };

        _FBPopUpController = FindObjectOfType<FBPopUpController>();
        _FBHandler = FindObjectOfType<FBHandler>();
        
        _FBPopUpController._SendStatusToFBNotification -= UpdateSwamiButton;
        _FBPopUpController._SendStatusToFBNotification += UpdateSwamiButton;

        _NewStoreManager = FindObjectOfType<NewStoreManager>();
    }

    /// <summary>
    /// Marks the character tab as active with its selected sprite and a 1.1 scale, and resets the
    /// mount tab; the mounts version mirrors this.
    /// </summary>
    void ReallyShowCharacterCarousel()
    {
        _ShowCharacters.GetComponent<Image>().sprite = _CharacterSelected;
        _ShowCharacters.GetComponent<RectTransform>().localScale = new Vector3(1.1f, 1.1f, 1.1f);

        _ShowMounts.GetComponent<Image>().sprite = _MountNotSelected;
        _ShowMounts.GetComponent<RectTransform>().localScale = Vector3.one;

        _CharacterCarousel.SetActive(true);
        _MountsCarousel.SetActive(false);
    }

    void ReallyShowMountsCarousel()
    {
        
        _ShowCharacters.GetComponent<Image>().sprite = _CharacterNotSelected;
        _ShowCharacters.GetComponent<RectTransform>().localScale = Vector3.one;

        _ShowMounts.GetComponent<Image>().sprite = _MountSelected;
        _ShowMounts.GetComponent<RectTransform>().localScale = new Vector3(1.1f, 1.1f, 1.1f);

        _CharacterCarousel.SetActive(false);
        _MountsCarousel.SetActive(true);
    }

	/// <summary>
	/// The UI versions add a button report and snap to the selected character or the last unlocked
	/// mount.
	/// </summary>
	public void ShowCharacterCarouselFromUI()
	{
		ReallyShowCharacterCarousel ();
		CBHAAnalyticsHandler.ReportUIButtonPress ("Shopping", "LoadCharacter");
		ScrollToSelectedCharacter ();
	}

	public void ShowMountsCarouselFromUI()
	{
		ReallyShowMountsCarousel ();
		CBHAAnalyticsHandler.ReportUIButtonPress ("Shopping", "LoadMounts");
		ScrollToNearestUnlock ();
	}
		
	/// <summary>
	/// Opens with Play and Home, since isNext defaults to false, and removes the ad heads from the
	/// main screen.
	/// </summary>
	public void LaunchStoreScreenFromMainScreen(){
        GameManager.Instance.ResetSettingsAnimation();

        OpenStoreScreen ();
		ReallyShowCharacterCarousel ();
		ScrollToSelectedCharacter ();

		CBHAAnalyticsHandler.ReportUIButtonPress ("StartScreen", "ShoppingButton");
        
        CBHAGreedyGamesHandler.RemoveAllGreedyAdHeads();
    }

    public void LaunchStoreFromGameOverScreen()
    {
        OpenStoreScreen();
        ReallyShowCharacterCarousel();
        ScrollToSelectedCharacter();
        CBHAAnalyticsHandler.ReportUIButtonPress("GameOver", "ShoppingButton");
    }

	/// <summary>
	/// Rank-up launches pass true, so Next replaces Play and Home.
	/// </summary>
	public void LaunchFromRankUpWithCharacter(PlayableCharacter pc)
    {
        OpenStoreAndGoTo(true, pc, MountType.None, MountUpgradeType.None);
    }

	public void LaunchFromRankUpWithMount(MountType mt, MountUpgradeType mut)
    {
        OpenStoreAndGoTo(true, PlayableCharacter.NONE, mt, mut);
    }

	/// <summary>
	/// Opens with Next, then hides it, leaving none of Next, Play or Home visible; the back button
	/// then falls through to CloseStoreScreen.
	/// </summary>
	public void LaunchFromTutorial(MountType mt, MountUpgradeType mut){
        OpenStoreAndGoTo(true, PlayableCharacter.NONE, mt, mut);
        _NextButton.SetActive(false);
    }

    public void LaunchStoreNextFalse(PlayableCharacter pc)
    {
        OpenStoreAndGoTo(false, pc, MountType.None, MountUpgradeType.None);
    }

	public void OpenStoreScreen(bool isNext = false)
    {
		CBHAAnalyticsHandler.ReportScreen ("Shopping");

        _MainPanel.SetActive(true);
        // The rank is shown one-based: a _currentRank of 0 displays "1".
        _RankText.text = (RankAndMissionsHandler._currentRank + 1).ToString();
        // During the tutorial the shopping flag is left unset.
        if (!TutorialModeManager.IsTutorialEnabled()) {
			BackButtonHandler.IsShoppingScreenActive = true;
		}

        if(isNext)
        {
            _NextButton.SetActive(true);
            _PlayButton.SetActive(false);
            _HomeButton.SetActive(false);
        } else
        {
            _NextButton.SetActive(false);
            _PlayButton.SetActive(true);
            _HomeButton.SetActive(true);
        }

        // The reward button shows only while FBHandler reports it is not configured and the reward
        // is still locked.
        if ((!_FBHandler.IsFBConfigured()) && (!_NewStoreManager.IsFBRewardUnlocked()))
        {
            _GetSwamiButton.SetActive(true);
        } else
        {
            _GetSwamiButton.SetActive(false);
        }

        InternetConnectionHandler.MaybeShowNoInternetBeacon (onFinish => {
            Debug.Log ("Finished no internet beacon");
        });
    }

    /// <summary>
    /// The start screen is refreshed and re-centred on the selected character only when it exists
    /// and is active.
    /// </summary>
    public void CloseStoreScreen()
    {
        if(StartScreenHandler._Instance != null && StartScreenHandler._Instance.gameObject.activeSelf)
        {
            StartScreenHandler._Instance.UpdateBobble ();
            CharacterSwitcher.Instance.ToggleCharacterVisibility(false);
            StartScreenHandler._Instance.InstantClamp(NewStoreManager.GetSelectedPlayableCharacter());
        }
        _MainPanel.SetActive(false);
		BackButtonHandler.IsShoppingScreenActive = false;   
	}

    /// <summary>
    /// Falls back to BARFILA_BHEEM when the selected character is not in the store; the snap
    /// happens only when the result is not NONE.
    /// </summary>
    void ScrollToSelectedCharacter()
    {
        var selectedCharacter = NewStoreManager.GetSelectedPlayableCharacter();
        if (!NewStoreManager.IsCharacterInStore(selectedCharacter))
        {
            selectedCharacter = PlayableCharacter.BARFILA_BHEEM;
        }
        if (selectedCharacter != PlayableCharacter.NONE)
        {
            _CarouselCharacterHandler.InstantClampToPlayableCharacter(selectedCharacter);
        }
    }

    /// <summary>
    /// Snaps to the most recently unlocked mount with no upgrade; with none unlocked, the carousel
    /// stays where it is.
    /// </summary>
    void ScrollToNearestUnlock()
    {
        var mountToScroll = MountsHandler.GetLastMountUnlocked();
        if (mountToScroll != MountType.None)
        {
            _CarouselMountsHandler.InstantClampToMount(mountToScroll, MountUpgradeType.None);
        }
    }

    /// <summary>
    /// A character takes priority over a mount; when both are None, the store opens without
    /// changing which carousel is shown.
    /// </summary>
    void OpenStoreAndGoTo(bool showNextInsteadOfPlay, PlayableCharacter character = PlayableCharacter.NONE, MountType mount = MountType.None, MountUpgradeType mountUpgradeType = MountUpgradeType.None)
    {
        OpenStoreScreen(showNextInsteadOfPlay);
        if (character != PlayableCharacter.NONE)
        {
            ReallyShowCharacterCarousel();
            _CarouselCharacterHandler.InstantClampToPlayableCharacter(character);
        }
        else if (mount != MountType.None)
        {
            ReallyShowMountsCarousel();
            _CarouselMountsHandler.InstantClampToMount(mount, mountUpgradeType);
        }
    }

    /// <summary>
    /// The store closes before play resumes, then the game-started events fire and the play click
    /// is reported.
    /// </summary>
    public void PlayAgainButtonClicked(){
		CloseStoreScreen ();
		FindObjectOfType<GameManager> ().PlayFromShopping ();

        PlayerUtil.ThePlayer().GetComponent<PlayerEffectsHandler>().EnableTronTrail();
		CBHAAnalyticsHandler.ReportUIButtonPress ("Shopping", "Play");

        TouchPosition.GameStarted.Invoke();
		InternetConnectionHandler._GameStartedDisableBeacon.Invoke ();
    }

	/// <summary>
	/// Returns to the home screen and fetches a main-screen ad unit only when
	/// CBHAGreedyGamesHandler allows it.
	/// </summary>
	public void HomeButtonClicked()
    {
		CloseStoreScreen ();
		FindObjectOfType<GameManager> ().ShowHomeFromStoreScreen ();
		CBHAAnalyticsHandler.ReportUIButtonPress ("Shopping", "Home");
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("AdEvents:TotalImp:Float:MainScreen", 1f);
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("AdEvents:TotalImpSum", 1f);

        if(CBHAGreedyGamesHandler.CanShowGreedyAds())
        {
            CBHAGreedyGamesHandler.FetchGreedyAdUnit(GreedyAds.MAIN_SCREEN);
        }
    }

    /// <summary>
    /// Returns to the game-over flow by turning the game-over screen off and fading the transition
    /// in.
    /// </summary>
    public void NextButtonClicked()
    {
        CloseStoreScreen();
        FindObjectOfType<GameOverManager>().SetGameOverScreen(false);
        FindObjectOfType<TransitionHandler>().GameOverScreenFadeIn();
        CBHAAnalyticsHandler.ReportUIButtonPress("Shopping", "Next");
    }

    public void GetSwamiOnFbFromStore()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("Shopping", "SocialButton");
        _FBPopUpController.ShowFBPopUp();        
    }

    /// <summary>
    /// Shows the reward button on logout and hides it on login, without checking the reward state
    /// the way OpenStoreScreen does.
    /// </summary>
    void UpdateSwamiButton(bool status)
    {
        _GetSwamiButton.SetActive(!status);
    }

    static System.Action<bool> cbn;
    /// <summary>
    /// After the bobble flow finishes, the store reopens with Play and Home and snaps to BOBBLE.
    /// </summary>
    public void OnBobbleClick()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress ("Shopping", "BobbleButton");
        
        MainBobbleScript._Instance.StartBobbleFromStoreScreenOrMainScreen(() => {
            LaunchStoreNextFalse(PlayableCharacter.BOBBLE);
        });
    }
}
