/*
 * Runs the game's home screen: a horizontal carousel of playable characters, the single action
 * button row under it, level text and carousel analytics. Awake subscribes to events raised by
 * other screens, and Start picks either the tutorial layout or the carousel, which may first
 * scroll through from its last item to the selected character. Each frame Update reads the
 * slider's position to find the centred item, shows the matching buttons and greys them out while
 * the carousel sits away from a snap point. Play and OnTryClick hand off to GameManager and
 * TransitionHandler, and purchases go through NewStoreManager and refresh the buttons on success.
 * The flags _FirstTimeScroll, _FakeOnEnable, _ShaktimanOn and m_updateButtonState carry state
 * between these entry points and the per-frame loop.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;
using System;
using GreedyGames.Examples;

/// <summary>
/// Start publishes the live instance through the static _Instance, so that field stays null until
/// this component's Start has run.
/// </summary>
public class StartScreenHandler : MonoBehaviour {

    public static ButtonExperiment _OnButtonExperiment;

    public delegate void ButtonExperiment(GameObject BuyButton, PlayableCharacter character);

    /// <summary>
    /// When set, BuyClickForCharacter calls this before buying and starts the purchase inside the
    /// callback it passes, whatever bool that callback gets.
    /// </summary>
    public static ExpBuyClickHandler _OnBuyClickExp;
    public delegate void ExpBuyClickHandler(PlayableCharacter character, Action<bool> onFinish);

    public DailyRewardsHandler _DailyRewardsHandler;
    public GameObject _BobbleGirl;
    public GameObject _BobbleBoy;
    public GameObject _ApnaBheem;
    public GameObject _DefaultBheem;
    public GameObject _PlayerShaktiman;

    public GameObject _OnScreenButtons;
    public GameObject _DefaultParent;

    /// <summary>
    /// Parents for the copies that InstantiateDummyCharacters makes of the centred item's
    /// neighbours, so those neighbours stay visible after the slider content is hidden.
    /// </summary>
    public GameObject _OneLeftOfCenter;
    public GameObject _TwoLeftOfCenter;
    public GameObject _OneRightOfCenter;
    public GameObject _TwoRightOfCenter;

    public GameObject _Level;
    public GameObject _LockImg;

    public CarouselHandler _CarouselHandler;

    public GameObject _CarouselContent;
    public GameObject _Store;
    public GameObject _Slider;
    public GameObject _SliderContent;
    public RectTransform _SliderContentRect;
    public GameObject _Scrollbar;
    public Text _LevelDescriptionText;
    public Text _CharacterText;
    public Text _LevelText;
    public Text _Time;
    public string _UpdateText;
    public bool _ShowUpdateText;
    /// <summary>
    /// GetTextForRank searches these ranges in order, and the first one that holds the rank
    /// supplies a description picked at random.
    /// </summary>
    public RankToLevelDescriptions[] _RankToLevelDesc;
    public TransitionHandler _TransitionHandler;
    public CarouselCharacterHandler _CarouselCharacterHandler;
    public DBobbblePositionHandler _DBobbblePositionHandler;
    public NewStoreManager _NewStoreManager;
    public RankAndMissionsHandler _RankAndMissionsHandler;
    public ScrollBarScript _ScrollBarScript;
    public TryMe _TryMe;
    public Button _FB;
    public Button _Bobble;
    public Button _Try;
    public Button _Play;
    public Button _Buy;
    public Button _IAP;
    public Button _Mall;
    public Button _DailyRewards;
    public CharacterSwitcher _CharacterSwitcher;
    /// <summary>
    /// Distance, in anchored x units, from the nearest snap point beyond which Update makes the
    /// action buttons non-interactable.
    /// </summary>
    public float _Limit;

    /// <summary>
    /// Read from CarouselHandler in Start and read again after AddDBobbleToCarousel duplicates an
    /// item. Update indexes it with the computed centre index, so it has to match the carousel's
    /// current items.
    /// </summary>
    private CarouselItem[] _CarouselItems;
    private CarouselItem[] _DBobbleCarouselItems;
    private float _InitialX;
    private int _CurrentRank;
    private int _NumOfLevels;

    [HideInInspector]
    public bool _TrialFromMainScreen;
    public static Action _ShowModeSelector;

    /// <summary>
    /// Gates FirstTimeScroll so that the scroll-through runs once each time the flag is armed.
    /// Awake, the single-player activation event and SetMultiplayerScreen set it to true.
    /// </summary>
    private bool _FirstTimeScroll;
    /// <summary>
    /// Set in OnEnable and consumed by the next Update, which then clamps the carousel to the
    /// selected character.
    /// </summary>
    private bool _FakeOnEnable;
    /// <summary>
    /// While this is true and the selected character is SHAKTIMAN, Update calls
    /// HandleShaktiman(false) every frame. Play clears it before calling HandleShaktiman(true), and
    /// the deferred OnEnable clamp sets it again.
    /// </summary>
    private bool _ShaktimanOn;

    public FBPopUpController _FBPopUpController;
    public static Action _OnD7CharacterAvailability;
    public static StartScreenHandler _Instance;
    /// <summary>
    /// AddDBobbleToCarousel declares a local ind that shadows this field.
    /// </summary>
    public int ind;

    public GameObject _SettingsButton;
    public string _TutorialDescText;
    public Image _TitleImage;

    private PlayableCharacter _CharacterInCenter;
    /// <summary>
    /// Holds the duplicate made by the last non-reuse call to AddDBobbleToCarousel. A reuse call
    /// rebuilds this same object, so reuse needs an earlier non-reuse call.
    /// </summary>
    private GameObject lastD14;
    private GameObject animation;
    private PlayableCharacter _DBobblePlayableCharacter;
    /// <summary>
    /// When false, Update still swaps which buttons are shown but stops toggling whether they are
    /// interactable. Play and OnTryClick clear it, while OnHide, Start and OnEnable set it again.
    /// </summary>
    private bool m_updateButtonState;

    private void Awake()
    {
        // Removing each handler before adding it keeps at most one copy of this instance's handler
        // on each event.
        _FBPopUpController._SendStatusToFBNotification -= new FBPopUpController.FBLoginStatus(UpdateButtonsBool);
        _FBPopUpController._SendStatusToFBNotification += new FBPopUpController.FBLoginStatus(UpdateButtonsBool);

        _DailyRewardsHandler._ClickGetFree -= new DailyRewardsHandler.HomeFromGetFree(ClampToDBobble);
        _DailyRewardsHandler._ClickGetFree += new DailyRewardsHandler.HomeFromGetFree(ClampToDBobble);

        BuyButtonReplacerExperiment._UpdateButtonsInTheatre -= new Action(UpdateButtonsNoArg);
        BuyButtonReplacerExperiment._UpdateButtonsInTheatre += new Action(UpdateButtonsNoArg);

        _CarouselHandler._OnDragStartEvent -= new CarouselHandler.DragEvent(EnableButtonParent);
        _CarouselHandler._OnDragStartEvent += new CarouselHandler.DragEvent(EnableButtonParent);

        // This is a plain assignment rather than +=, so it replaces any handler already held in
        // the field, and the same holds for the transition callback below.
        _DailyRewardsHandler._AddCarouselItemToHome = new DailyRewardsHandler.AddNewItemToCarousel(AddDBobbleToCarousel);

        _TransitionHandler._OnTransitionFinishNowTry = new TransitionHandler.TransitionFinished(TransitionFinishStartTrial);

        _ApnaBheem.transform.localRotation = Quaternion.identity;

        // The mission count becomes the denominator of the level text.
        _NumOfLevels = _RankAndMissionsHandler._Missions.Length;
        _FirstTimeScroll = true;
        _ShaktimanOn = true;

        // Every single-player run's start (this screen's play, play again, the store's play, a
        // trial), from which GameOverEventsBuilder builds its game-over event.
        PlayLoop.OnPlayStarted(delegate ()
        {
            // Multiplayer runs send no single-player start event.
            if (GameManager.IsGameModeActive(GameMode.MULTI_PLAYER))
                return;
            SimpleEventManager.NotifyEvent(GameEvents.Amplitude_Singleplayer_Game_Start, new System.Collections.Generic.Dictionary<ANALYTICS_EVENT_PARAMETERS, object>
            {
                { ANALYTICS_EVENT_PARAMETERS.CHARACTER_CHOSEN, NewStoreManager.GetSelectedPlayableCharacter().ToString() },
                { ANALYTICS_EVENT_PARAMETERS.CHARACTER_TYPE, GameManager.IsTrialModeActive() ? "Trial" : "Owned" },
                { ANALYTICS_EVENT_PARAMETERS.MOUNT_CHOSEN, MountType.None.ToString() },
                { ANALYTICS_EVENT_PARAMETERS.PLAYER_LEVEL, RankAndMissionsHandler.GetCurrentRank() },
                { ANALYTICS_EVENT_PARAMETERS.WORD_COLLECTED, RankAndMissionsHandler.GetPresentMissionWord() },
            });
        });
        
        // Entering single player rebuilds the level text, shows the on-screen buttons, hides the
        // play row until the scroll-through ends, and re-arms and starts that scroll-through.
        SimpleEventManager.RegisterForEvent(GameEvents.Singleplayer_GameMode_Activated, delegate ()
                {
                    SetLevelTextAndDescription();
                    _OnScreenButtons.SetActive(true);
                    _Play.transform.parent.gameObject.SetActive(false);
                    _FirstTimeScroll = true;
                    FirstTimeScroll();
                }
        );
        
        // The flag makes only the first back press act. It is cleared here, by Play and by
        // TransitionFinishStartTrial, and OnEnable sets it again. A press opens the mode selector
        // if one is registered and otherwise runs the quit path.
        BackButtonHandler.forStartScreen = delegate ()
        {
            if (BackButtonHandler.IsStartScreenAcive)
            {
                BackButtonHandler.IsStartScreenAcive = false;
                if (_ShowModeSelector != null)
                {
                    _ShowModeSelector();
                }
                else
                {
                    BackButtonHandler.beforeGameQuit();
                }
            }
        };
        
        SimpleEventManager.RegisterForEvent(GameEvents.Tutorials_GameMode_Activated, delegate ()
        {
            SetLevelTextAndDescription();
            ToggleCharacterDescription(false);
            SetTitleImage(true);
        }
        );
    }

    private void Start()
    {

        // _InitialX is the slider's anchored x at the first item. Update and AddDBobbleToCarousel
        // read it again because the carousel may change.
        _InitialX = _CarouselHandler.InitialX;
        _Instance = this;
        _CarouselItems = _CarouselHandler.GetAllCarouselItems();
        _FakeOnEnable = false;
        // The tutorial shows only the Play button and one spawned character under _DefaultParent,
        // which Play destroys later.
        if (TutorialModeManager.IsTutorialEnabled())
        {
            _OnScreenButtons.SetActive(false);
            _Scrollbar.SetActive(false);
            _Slider.SetActive(false);

            HideAllButtons();
            ShowButton(_Play);
            UpdateCharacterDescription(PlayableCharacter.BARFILA_BHEEM);
            GameObject obj = (GameObject)Instantiate(_DefaultBheem);
            obj.transform.SetParent(_DefaultParent.transform);
            // The spawned character gets a fixed local offset and a uniform scale of 52.
            obj.transform.localPosition = new Vector3(0f, -72f, 0f);
            obj.transform.localScale = Vector3.one * 52f;
            _FirstTimeScroll = false;
            _SettingsButton.SetActive(false);
        }
        else
        {
            // This delegate is invoked without a null check, so a handler has to be attached
            // before Start runs. The items are read again right after it, picking up any change it
            // makes.
            _OnD7CharacterAvailability();
            _CarouselItems = _CarouselHandler.GetAllCarouselItems();
            _CharacterSwitcher.ToggleCharacterVisibility(false);
            _OnScreenButtons.SetActive(true);
            _Scrollbar.SetActive(true);
            _Slider.SetActive(false);
            _Play.transform.parent.gameObject.SetActive(false);
            _CharacterText.gameObject.SetActive(false);
            // With no daily reward due, the carousel scrolls through once. Otherwise it snaps
            // straight to the selected character, shows the play row at once and announces the
            // main menu.
            if (!_DailyRewardsHandler.ShouldShowDailyRewards())
            {
                FirstTimeScroll();
            }
            else
            {
                _Slider.SetActive(true);
                InstantClamp(NewStoreManager.GetSelectedPlayableCharacter());
                _Play.transform.parent.gameObject.SetActive(true);
                _FirstTimeScroll = false;
                SimpleEventManager.NotifyEvent(GameEvents.Main_Menu_Shown);
            }
            _SettingsButton.SetActive(true);
        }

        // The listeners are added in Start, not in OnEnable, so re-enabling the screen does not
        // stack duplicate listeners.
        m_updateButtonState = true;
        AddRemoveAdsOnAnyButtonClick();
    }

    /// <summary>
    /// Reuses the level and description texts to show challengeName and addaName, hides the
    /// on-screen buttons and the play row, then re-arms and runs the scroll-through.
    /// </summary>
    public void SetMultiplayerScreen(string challengeName, string addaName)
    {
        SetLevelText(challengeName);
        SetLevelDescriptionText(addaName);

        _OnScreenButtons.SetActive(false);
        _Play.transform.parent.gameObject.SetActive(false);
        _FirstTimeScroll = true;
        FirstTimeScroll();
    }
    
    /// <summary>
    /// Hides the home screen's carousel, its buttons and settings while the multiplayer screens are
    /// up; EnableCarouselElements brings back what single player shows before its first scroll.
    /// </summary>
    public void DisableCarouselElements()
    {
        _OnScreenButtons.SetActive(false);
        _Scrollbar.SetActive(false);
        _Slider.SetActive(false);
        _Play.transform.parent.gameObject.SetActive(false);
        _SettingsButton.SetActive(false);
    }

    /// <summary>
    /// The slider and the play row stay off here. FirstTimeScroll or EnableButtonParent turn them
    /// on again.
    /// </summary>
    public void EnableCarouselElements()
    {
        _OnScreenButtons.SetActive(true);
        _Scrollbar.SetActive(true);
        _SettingsButton.SetActive(true);
    }

    public void HandleGreedyAds()
    {
        // Both impression events are sent on every call, whether or not an ad unit is fetched.
        GameAnalytics.NewDesignEvent("AdEvents:TotalImp:Float:MainScreen", 1f);
        GameAnalytics.NewDesignEvent("AdEvents:TotalImpSum", 1f);
        if (CBHAGreedyGamesHandler.CanShowGreedyAds() && !DailyRewardsHandler.IsDailyRewardsScreenActive())
        {
            CBHAGreedyGamesHandler.FetchGreedyAdUnit(GreedyAds.MAIN_SCREEN);
        }
    }

    private void RemoveGreedyAds()
    {
        CBHAGreedyGamesHandler.RemoveAllGreedyAdHeads();
    }
    
    private void Update()
    {
        // The countdown text is only active while UpdateButtons is showing a D7 character.
        if (_Time.gameObject.activeSelf)
        {
            _Time.text = _DailyRewardsHandler.TimeLeft();
        }

        if (_FakeOnEnable)
        {
            InstantClamp(NewStoreManager.GetSelectedPlayableCharacter());
            _ShaktimanOn = true;
            _FakeOnEnable = false;
        }

        // This runs every frame for as long as the flag stays set.
        if ((NewStoreManager.GetSelectedPlayableCharacter() == PlayableCharacter.SHAKTIMAN) && _ShaktimanOn)
        {
            _CharacterSwitcher.HandleShaktiman(false);
        }

        if (_Slider.activeSelf)
        {
            _InitialX = _CarouselHandler.InitialX;
            // This computes the nearest item by rounding the slider's offset to whole item widths.
            // For example, with _InitialX = 0, _ItemWidth = 400 and an anchored x of -650, (0 +
            // 650 + 200) / 400 = 2.125 truncates to 2. _Destination is then -800 and the distance
            // is 150, so with _Limit = 100 the buttons are disabled.
            int _Index = (int)((_InitialX - _SliderContentRect.anchoredPosition.x + (_CarouselHandler._ItemWidth / 2)) / _CarouselHandler._ItemWidth);
            // The int cast truncates toward zero, and the clamp keeps overscroll past either end
            // on the first or last item.
            _Index = Mathf.Clamp(_Index, 0, _CarouselHandler._ItemCount - 1);
            float _Destination = _InitialX - _Index * _CarouselHandler._ItemWidth;
            _CharacterInCenter = _CarouselItems[_Index]._RepresentedPlayableCharacter;
            // D7 characters take their name from DailyRewardsHandler instead of the store.
            if (!DailyRewardsHandler.IsPlayableCharacterD7(_CharacterInCenter))
            {
                UpdateButtons(_CharacterInCenter);
                UpdateCharacterDescription(_CharacterInCenter);
                // Once a bobble is configured, its item is labelled "You" instead of with the
                // store name.
                if (_CharacterInCenter == PlayableCharacter.BOBBLE && BobbleHeadManager.IsBobbleConfigured())
                {
                    _CharacterText.text = "You";
                }
            }
            else
            {
                _CharacterText.text = DailyRewardsHandler.GetNameForD7Character(_CharacterInCenter);
                UpdateButtons(_CharacterInCenter);
            }

            // Returning here leaves interactability exactly as Play or OnTryClick set it.
            if (!m_updateButtonState)
            {
                return;
            }

            if (Mathf.Abs(_SliderContentRect.anchoredPosition.x - _Destination) > _Limit)
            {
                EnableButtons(false);
            }
            else
            {
                EnableButtons(true);
            }
        }
    }
    
    /// <summary>
    /// Runs when a drag starts and reveals the play row if it is still hidden, for example before
    /// the first scroll-through has finished.
    /// </summary>
    private void EnableButtonParent()
    {
        if (!_Play.transform.parent.gameObject.activeSelf)
        {
            _Play.transform.parent.gameObject.SetActive(true);
        }
    }

    private void OnEnable()
    {
        _FakeOnEnable = true;
        SetLevelTextAndDescription();
        _CharacterSwitcher.ToggleCharacterVisibility(false);
        UpdateBobble();
        // Children at indices 2 through _ItemCount inclusive are visited, so GetChild needs at
        // least _ItemCount + 1 children under the content. The first child of each non-D7 item
        // goes back to its stored CharacterPosition.
        for (int i = 2; i <= _CarouselHandler._ItemCount; i++)
        {
            Transform someChild = _CarouselContent.transform.GetChild(i).GetChild(0);
            if (!DailyRewardsHandler.IsPlayableCharacterD7(someChild.parent.GetComponent<CarouselItem>()._RepresentedPlayableCharacter))
            {
                someChild.localPosition = someChild.GetComponent<CharacterPosition>()._Position;
            }
        }
        _OnScreenButtons.SetActive(true);
        _Scrollbar.SetActive(true);
        _Slider.SetActive(true);
        _SliderContent.SetActive(true);

        // In tutorial mode the back-button flag is left untouched and the settings button stays
        // hidden.
        if (TutorialModeManager.IsTutorialEnabled())
        {
            _SettingsButton.SetActive(false);
        }
        else
        {
            BackButtonHandler.IsStartScreenAcive = true;
            _SettingsButton.SetActive(true);
            ToggleCharacterDescription(true);
            SetTitleImage(false);
        }
        m_updateButtonState = true;
    }

    /// <summary>
    /// Returns -1 when no item represents pc, and the callers here pass that value on as is.
    /// </summary>
    private int GetIndexInCarousel(PlayableCharacter pc)
    {
        int index = Array.FindIndex(_CarouselItems, x => { if (x._RepresentedPlayableCharacter == pc) return true; return false; });
        return index;
    }

    /// <summary>
    /// Every listed button except _DailyRewards removes the ad heads when clicked.
    /// </summary>
    private void AddRemoveAdsOnAnyButtonClick()
    {
        _Play.onClick.AddListener(() =>
        {
            RemoveGreedyAds();
        });
        _Try.onClick.AddListener(() =>
        {
            RemoveGreedyAds();
        });
        _IAP.onClick.AddListener(() =>
        {
            RemoveGreedyAds();
        });
        _Buy.onClick.AddListener(() =>
        {
            RemoveGreedyAds();
        });
        _FB.onClick.AddListener(() =>
        {
            RemoveGreedyAds();            
        });
        _Bobble.onClick.AddListener(() =>
        {
            RemoveGreedyAds();
        });
        _DailyRewards.onClick.AddListener(() =>
        {
        });
        _Mall.onClick.AddListener(() =>
        {
            RemoveGreedyAds();
        });
    }
    
    public void AddDBobbleToCarousel(int nextReward, bool reuse = false)
    {
        if (!reuse)
        {
            // Passes the "D14" label and 1, 2 to DuplicateObj, which returns the new item, and
            // keeps that item for later reuse calls.
            lastD14 = _CarouselHandler.DuplicateObj("D14", 1, 2);
        }

        GameObject duplicatedD14Object = lastD14;
        // The items are read again after the duplicate is made so that Update's indexing includes
        // the new item.
        _CarouselItems = _CarouselHandler.GetAllCarouselItems();
        _InitialX = _CarouselHandler.InitialX;
        PlayableCharacter npc = _DailyRewardsHandler.TodaysDBobbleCarouselItem(nextReward).GetComponent<DailyRewardInfo>()._Character;
        // This is stored before the lookup below, so ClampToDBobble targets this character even
        // when no switcher entry matches.
        _DBobblePlayableCharacter = npc;
        int ind = Array.FindIndex(_CharacterSwitcher._PlayableCharacters, x => { if (x._CharacterType == npc) return true; return false; });
        // If no switcher entry represents the character, the item keeps its previous children and
        // represented character.
        if (ind >= 0)
        {
            var go = _CharacterSwitcher._PlayableCharacters[ind]._Animator.gameObject;
            animation = (GameObject)Instantiate(go, Vector3.zero, Quaternion.identity);
            duplicatedD14Object.GetComponent<MainScreenScalerAndAnimator>()._Anim = animation.GetComponent<Animator>();
            duplicatedD14Object.GetComponent<CarouselItem>()._RepresentedPlayableCharacter = npc;
            // The old children are removed before the new animation is parented, so only the new
            // one remains under the item.
            duplicatedD14Object.RemoveAllChildren();
            animation.transform.SetParent(duplicatedD14Object.transform);
            animation.transform.localPosition = _DBobbblePositionHandler.GetPositionForCharacter(npc);
            animation.transform.localScale = _DBobbblePositionHandler.GetScaleForCharacter(npc);
            Puppet2DHelper.SetSortingLayer(animation.GetComponent<Puppet2D_GlobalControl>(), "parallax");
            animation.GetComponent<SkinnedMeshRenderer>().enabled = true;
            // Layer 5 is Unity's built-in UI layer, so the copy renders with the carousel's UI.
            animation.layer = 5;
            // The tag picks which of two fixed child paths gets the same layer and has its head
            // sprite turned on.
            if (animation.CompareTag("D7Female"))
            {
                animation.transform.FindChild("Katrina_Happy_Head").gameObject.layer = 5;
                animation.transform.FindChild("Katrina_Happy_Head").gameObject.GetComponent<SpriteRenderer>().enabled = true;
            }
            else
            {
                animation.transform.FindChild("bone_1/Salman_HappyHead").gameObject.layer = 5;
                animation.transform.FindChild("bone_1/Salman_HappyHead").gameObject.GetComponent<SpriteRenderer>().enabled = true;
            }

        }
    }

    /// <summary>
    /// Jumps instantly to the last item and then animates back to the selected character, which
    /// produces a scroll across the carousel. The instant jump has to come first, and
    /// OnEndOfScrollThrough runs when the animated scroll ends.
    /// </summary>
    private void FirstTimeScroll()
    {
        if (_FirstTimeScroll)
        {

            // The callback is held in a static field, so this replaces any handler set before.
            CarouselHandler._ScrollThroughEnds = OnEndOfScrollThrough;
            _Slider.SetActive(true);
            _CarouselHandler.InstantClampToItemIndex(_CarouselItems.Length - 1, false);
            _CarouselHandler.ClampToItemIndex(GetIndexInCarousel(NewStoreManager.GetSelectedPlayableCharacter()), true);
            _FirstTimeScroll = false;
        }
    }

    private void OnEndOfScrollThrough()
    {
        _CharacterText.gameObject.SetActive(true);
        _TransitionHandler.FadeInPlayButton(true);
    }

    public void InstantClamp(PlayableCharacter pc)
    {
        _CarouselHandler.InstantClampToItemIndex(GetIndexInCarousel(pc),true);
    }

    /// <summary>
    /// Any gender other than "male" shows the girl, and nothing changes while no bobble is
    /// configured.
    /// </summary>
    public void UpdateBobble()
    {
        if (BobbleHeadManager.IsBobbleConfigured())
        {
            if (BobbleHeadManager.GetGender() == "male")
            {
                _BobbleBoy.SetActive(true);
                _BobbleGirl.SetActive(false);
                _BobbleBoy.transform.localPosition = _BobbleBoy.GetComponent<CharacterPosition>()._Position;

            }
            else
            {
                _BobbleGirl.SetActive(true);
                _BobbleBoy.SetActive(false);
                _BobbleGirl.transform.localPosition = _BobbleGirl.GetComponent<CharacterPosition>()._Position;
            }
        }
    }

    /// <summary>
    /// Daily rewards' get-free action calls this to jump to the character set by the last
    /// AddDBobbleToCarousel call.
    /// </summary>
    private void ClampToDBobble()
    {
        _CharacterSwitcher.ToggleCharacterVisibility(false);
        InstantClamp(_DBobblePlayableCharacter);
    }

    public void OnBobbleClick()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("StartScreen", "BobbleButton");
        AnalyticsEvents("BobbleButton", _CarouselCharacterHandler._CurrentCharacterInCenter.ToString().TrimForGA(), GetIndexInCarousel(_CarouselCharacterHandler._CurrentCharacterInCenter), RankAndMissionsHandler.GetCurrentRank());
        StartBobbleFromMainScreen();
    }

    public void OnFBLoginclick()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("StartScreen", "FBButton");
        AnalyticsEvents("FBButton", _CarouselCharacterHandler._CurrentCharacterInCenter.ToString().TrimForGA(), GetIndexInCarousel(_CarouselCharacterHandler._CurrentCharacterInCenter), RankAndMissionsHandler.GetCurrentRank());
        _FBPopUpController.ShowFBPopUpFromMainScreen();
    }

    /// <summary>
    /// After the bobble flow finishes, the store opens on the BOBBLE character.
    /// </summary>
    public void StartBobbleFromMainScreen()
    {
        MainBobbleScript._Instance.StartBobbleFromStoreScreenOrMainScreen(() =>
        {
            StoreScreenController storeScreenController = _Store.GetComponent<StoreScreenController>();
            storeScreenController.LaunchStoreNextFalse(PlayableCharacter.BOBBLE);
        });
    }
    
    private void SetLevelTextAndDescription()
    {
        if (GameManager.IsGameModeActive(GameMode.TUTORIAL))
        {
            _LevelText.text = _TutorialDescText;
            _LevelDescriptionText.text = string.Empty;
        }
        else
        {
            // For example, rank 3 with 20 missions reads "Level 3/20".
            _CurrentRank = RankAndMissionsHandler.LoadCurrentRank();
            _LevelText.text = "Level " + _CurrentRank.ToString() + "/" + _NumOfLevels.ToString();
            _LevelDescriptionText.text = GetTextForRank(_CurrentRank);
        }
    }

    private void SetLevelText(string text)
    {
        _LevelText.text = text;
    }

    private void SetLevelDescriptionText(string text)
    {
        _LevelDescriptionText.text = text;
    } 

    private string GetTextForRank(int rank)
    {
        // The update text takes priority over rank descriptions while an update is ready and
        // _ShowUpdateText is set.
        if (VersionUpdateManager.IsUpdateAvailable && VersionUpdateManager.IsStatusReady && _ShowUpdateText)
        {
            return _UpdateText;
        }
        for(int i=0;i< _RankToLevelDesc.Length; i++)
        {
            // Both range ends are inclusive, overlapping ranges go to the first match, and null is
            // returned when no range holds the rank.
            if(rank >= _RankToLevelDesc[i]._FromRank && rank <= _RankToLevelDesc[i]._ToRank)
            {
                // Random.Range with ints excludes its upper bound, so every matching range needs
                // at least one description.
                int j = UnityEngine.Random.Range(0, _RankToLevelDesc[i]._LevelDesc.Length);
                return _RankToLevelDesc[i]._LevelDesc[j];
            }
        }
        return null;
    }

    private void SetTitleImage(bool state)
    {
        _TitleImage.enabled = state;
    }

    private void ToggleCharacterDescription(bool state)
    {
        _CharacterText.enabled = state;
    }

    private void UpdateCharacterDescription(PlayableCharacter pc)
    {
        _CharacterText.text = _NewStoreManager.GetNameForItem(pc);
    }

    /// <summary>
    /// The buttons are refreshed only after a successful social login.
    /// </summary>
    private void UpdateButtonsBool(bool success)
    {
        if (success)
        {
            UpdateButtonsNoArg();
        }
    }

    private void UpdateButtonsNoArg()
    {
        // This reads the centre from _CarouselCharacterHandler, not from the _CharacterInCenter
        // that Update computes.
        PlayableCharacter pc = _CarouselCharacterHandler._CurrentCharacterInCenter;
        UpdateButtons(pc);
    }
    
    /// <summary>
    /// _Mall and _DailyRewards are not covered here, and callers toggle them separately.
    /// </summary>
    private void EnableButtons(bool state)
    {
        _FB.interactable = state;
        _Bobble.interactable = state;
        _Try.interactable = state;
        _Play.interactable = state;
        _Buy.interactable = state;
        _IAP.interactable = state;
    }

    private void ShowButton(Button button)
    {
        button.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides every button and then shows one, with the first matching branch winning. _Time is only
    /// switched off in the last branch, so other branches keep it as it was.
    /// </summary>
    private void UpdateButtons(PlayableCharacter pc)
    {
        HideAllButtons();
        if (DailyRewardsHandler.IsPlayableCharacterD7(pc))
        {
            ShowButton(_Play);
            _Time.gameObject.SetActive(true);
        }
        else if (NewStoreManager.IsFBRewardCharacter(pc) && !NewStoreManager.IsPlayableCharacterPurchased(pc))
        {
            ShowButton(_FB);
        }
        else if (NewStoreManager.IsBobbleCharacter(pc) && !BobbleHeadManager.IsBobbleConfigured())
        {
            ShowButton(_Bobble);
        }
        else if (_NewStoreManager.IsPlayableCharacterPendingIAP(pc))
        {
            ShowButton(_IAP);
            float cost = _NewStoreManager.GetIAPCostOfItem(pc);
            SetCostForButton(_IAP,cost);
        }
        else if(NewStoreManager.IsPlayableCharacterPendingPurchase(pc))
        {
            float costForPC = NewStoreManager._Instance.GetCostOfItem(pc);
            int totalLaddoos = LaddooController.GetTotalLaddoos();
            // For example, a cost of 500 with 300 laddoos shows Try with the level badge and lock
            // hidden, while 500 or more laddoos shows Buy.
            if (totalLaddoos >= costForPC)
            {
                ShowButton(_Buy);
                float characterCost = _NewStoreManager.GetCostOfItem(pc);
                SetLaddoosForButton(_Buy,characterCost);
            }
            else
            {
                ShowButton(_Try);
                _Level.SetActive(false);
                _LockImg.SetActive(false);
            }

        }
        else if(NewStoreManager.IsPlayableCharacterLocked(pc))
        {
            ShowButton(_Try);
            _Level.SetActive(true);
            _LockImg.SetActive(true);
            float level = _NewStoreManager.GetUnlockRankFor(pc);
            SetLevelForButton(_Try, level);
        }
        else
        {
            ShowButton(_Play);
            _Time.gameObject.SetActive(false);
        }
    }

    private void SetCostForButton(Button button, float cost)
    {
        // Writes into the Text on the button's first child, so for example a cost of 49 reads "Rs.
        // 49".
        button.transform.GetChild(0).GetComponent<Text>().text = "Rs. " + cost;
    }

    private void SetLaddoosForButton(Button button, float laddoos)
    {
        button.transform.GetChild(0).GetComponent<Text>().text = laddoos.ToString();
    }

    private void SetLevelForButton(Button button, float level)
    {
        button.transform.GetChild(0).GetComponent<Text>().text = "Level " + level;
    }

    private void HideAllButtons()
    {
        _FB.gameObject.SetActive(false);
        _Bobble.gameObject.SetActive(false);
        _Try.gameObject.SetActive(false);
        _Play.gameObject.SetActive(false);
        _Buy.gameObject.SetActive(false);
        _IAP.gameObject.SetActive(false);
    }

    /// <summary>
    /// Locks every button and halts Update's interactability toggling until the ad reports back
    /// through OnVideoWatched or OnHide.
    /// </summary>
    public void OnTryClick()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("StartScreen", "TryButton");
        AnalyticsEvents("TryButton", _CarouselCharacterHandler._CurrentCharacterInCenter.ToString().TrimForGA(), GetIndexInCarousel(_CarouselCharacterHandler._CurrentCharacterInCenter), RankAndMissionsHandler.GetCurrentRank());
        EnableButtons(false);
        _Mall.interactable = false;
        _DailyRewards.interactable = false;
        m_updateButtonState = false;
        HeyZapHandler.ShowIncentivizedAd(HeyZapHandler.HEYZAP_CONTENT_AD, OnVideoWatched, OnHide);
        _TrialFromMainScreen = true;
    }

    private void OnVideoWatched(bool status)
    {
        // Only a finished video starts the trial, using the centred character. The slider content
        // is swapped for static copies before the title fades out.
        if (status)
        {
            _TryMe.SetOldReward(_CarouselCharacterHandler._CurrentCharacterInCenter);
            GameManager.StartTrialMode(_CarouselCharacterHandler._CurrentCharacterInCenter);
            _SliderContent.SetActive(false);
            InstantiateDummyCharacters();
            _TransitionHandler.TitleScreenFadeOut();
        }
    }

    private void OnHide(bool hide)
    {
        // Restores the buttons and clears the trial flag only when the callback reports the ad as
        // hidden.
        if (hide)
        {
            EnableButtons(true);
            m_updateButtonState = true;
            _TrialFromMainScreen = false;
            _Mall.interactable = true;
            _DailyRewards.interactable = true;
        }
    }

    /// <summary>
    /// TransitionHandler holds this as the _OnTransitionFinishNowTry callback assigned in Awake. It
    /// hides this screen, closes the store and brings up the in-game UI and mission panel.
    /// </summary>
    private void TransitionFinishStartTrial()
    {
        BackButtonHandler.IsStartScreenAcive = false;
        gameObject.SetActive(false);
        StoreScreenController._Instance.CloseStoreScreen();
        GameManager.Instance.UIElements.SetActive(true);
        _TransitionHandler._MissionPanel.SetActive(false);
        _TransitionHandler.MissionPanelInGameFadeIn();
    }

    public void BuyClickForCharacter()
    {
        // The character is captured at click time, so the purchase and the status change target it
        // even if the carousel moves, while the analytics call reads the centre again when the
        // callback runs.
        PlayableCharacter character = _CarouselCharacterHandler._CurrentCharacterInCenter;
        CBHAAnalyticsHandler.ReportUIButtonPress("StartScreen", "IAPButton");

        if (PaymentMethodExperiment._SetSourceScreenForPaymentMethod != null)
        {
            PaymentMethodExperiment._SetSourceScreenForPaymentMethod("StartScreen");
        }
        if (DropOffSurveyExperiment._SetSourceScreenForDropOffMethod != null)
        {
            DropOffSurveyExperiment._SetSourceScreenForDropOffMethod("StartScreen");
        }

        if (_OnBuyClickExp != null)
        {
            if (BuyButtonReplacerExperiment._SetSourceScreenForBuyButtonReplacer != null)
            {
                BuyButtonReplacerExperiment._SetSourceScreenForBuyButtonReplacer("StartScreen");
            }

            // On this path the purchase starts inside the experiment's callback, whatever bool
            // that callback receives.
            _OnBuyClickExp(character, delegate (bool onFinish)
            {
                _NewStoreManager.PurchasePlayableCharacter(character, delegate (bool success)
                {
                    if (success)
                    {
                        NewStoreManager.SetPlayableCharacterStatus(character, PlayableCharacterStatus.SELECTED);
                        UpdateButtons(character);
                    }

                    // The click is logged whether or not the purchase succeeded.
                    AnalyticsEvents("IAPButton", _CarouselCharacterHandler._CurrentCharacterInCenter.ToString().TrimForGA(), GetIndexInCarousel(_CarouselCharacterHandler._CurrentCharacterInCenter), RankAndMissionsHandler.GetCurrentRank());
                });

            });
        }
        else
        {
            _NewStoreManager.PurchasePlayableCharacter(character,delegate(bool success)
                {
                    if (success)
                    {
                        NewStoreManager.SetPlayableCharacterStatus(character, PlayableCharacterStatus.SELECTED);
                        UpdateButtons(character);
                    }

                    AnalyticsEvents("IAPButton", _CarouselCharacterHandler._CurrentCharacterInCenter.ToString().TrimForGA(), GetIndexInCarousel(_CarouselCharacterHandler._CurrentCharacterInCenter), RankAndMissionsHandler.GetCurrentRank());
                }
            );
        }
    }

    public void BuyWithLaddoos()
    {
        PlayableCharacter character = _CarouselCharacterHandler._CurrentCharacterInCenter;
        CBHAAnalyticsHandler.ReportUIButtonPress("StartScreen", "BuyWithLaddoosButton");
        _NewStoreManager.PurchasePlayableCharacter(character, delegate (bool success)
            {
                if (success)
                {
                    NewStoreManager.SetPlayableCharacterStatus(character, PlayableCharacterStatus.SELECTED);
                    UpdateButtons(character);
                    // Unlike the purchase paths above, this path logs the event only after a
                    // successful purchase.
                    AnalyticsEvents("BuyLaddoos", _CarouselCharacterHandler._CurrentCharacterInCenter.ToString().TrimForGA(), GetIndexInCarousel(_CarouselCharacterHandler._CurrentCharacterInCenter), RankAndMissionsHandler.GetCurrentRank());
                }
            }
        );
    }
    
    /// <summary>
    /// Copies up to two neighbours on each side of the centre. For example, with _ItemCount = 6 and
    /// the centre at 3, items 2, 1 and 4 are copied, but item 5 is not because 5 &lt; 5 fails, so
    /// the last item is never copied.
    /// </summary>
    private void InstantiateDummyCharacters()
    {
        int centerIndex = GetIndexInCarousel(_CarouselCharacterHandler._CurrentCharacterInCenter);

        if (centerIndex - 1 > -1)
        {
            GameObject tempobj = (GameObject)Instantiate(_CarouselItems[centerIndex - 1].gameObject);
            tempobj.transform.SetParent(_OneLeftOfCenter.transform);
            tempobj.transform.localPosition = Vector3.zero;
        }

        if (centerIndex - 2 > -1)
        {
            GameObject tempobj = (GameObject)Instantiate(_CarouselItems[centerIndex - 2].gameObject);
            tempobj.transform.SetParent(_TwoLeftOfCenter.transform);
            tempobj.transform.localPosition = Vector3.zero;
        }

        if (centerIndex + 1 < _CarouselHandler._ItemCount - 1)
        {
            GameObject tempobj = (GameObject)Instantiate(_CarouselItems[centerIndex + 1].gameObject);
            tempobj.transform.SetParent(_OneRightOfCenter.transform);
            tempobj.transform.localPosition = Vector3.zero;
        }

        if (centerIndex + 2 < _CarouselHandler._ItemCount - 1)
        {
            GameObject tempobj = (GameObject)Instantiate(_CarouselItems[centerIndex + 2].gameObject);
            tempobj.transform.SetParent(_TwoRightOfCenter.transform);
            tempobj.transform.localPosition = Vector3.zero;
        }
    }

    public void Play()
    {
        if (TutorialModeManager.IsTutorialEnabled())
        {
            // The tutorial always plays with a fixed character and records no carousel analytics.
            NewStoreManager.SetPlayableCharacterStatus(PlayableCharacter.BARFILA_BHEEM, PlayableCharacterStatus.SELECTED);
            GameAnalytics.NewDesignEvent("MSCarousel:Tut:PlayButon");
        }
        else if (_Slider.activeSelf)
        {
            NewStoreManager.SetPlayableCharacterStatus(_CarouselCharacterHandler._CurrentCharacterInCenter, PlayableCharacterStatus.SELECTED);
            _SliderContent.SetActive(false);
            InstantiateDummyCharacters();
            AnalyticsEvents("PlayButton", _CarouselCharacterHandler._CurrentCharacterInCenter.ToString().TrimForGA(), GetIndexInCarousel(_CarouselCharacterHandler._CurrentCharacterInCenter), RankAndMissionsHandler.GetCurrentRank());
        }

        // Removes the character that Start spawned for the tutorial, if it is there.
        if (_DefaultParent.transform.childCount > 0)
        {
            Destroy(_DefaultParent.transform.GetChild(0).gameObject);
        }
        _ShaktimanOn = false;
        _CharacterSwitcher.HandleShaktiman(true);
        // SelectCharacter reads the selected status written above, so the status has to be set
        // first.
        _CharacterSwitcher.SelectCharacter(NewStoreManager.GetSelectedPlayableCharacter(), true);
        // The transition's finish callback is chosen by mode before PlayGame runs, and multiplayer
        // also announces the challenge start.
        if (GameManager.IsGameModeActive(GameMode.MULTI_PLAYER))
        {
            _TransitionHandler._OnTransitionFinish = new TransitionHandler.TransitionFinished(GameManager.Instance.FinishTransitionNowPlayInMultiplayerMode);
            SimpleEventManager.NotifyEvent(GameEvents.Challenge_Started);
        }
        else
        {
            _TransitionHandler._OnTransitionFinish = new TransitionHandler.TransitionFinished(GameManager.Instance.FinishedTransitionNowPlayGame);
        }
        GameManager.Instance.PlayGame();
        EnableButtons(false);
        _Mall.interactable = false;
        _DailyRewards.interactable = false;
        m_updateButtonState = false;
        BackButtonHandler.IsStartScreenAcive = false;
        CBHAAnalyticsHandler.ReportUIButtonPress("StartScreen", "PlayButton");
    }
     
    private void AnalyticsEvents(string button, string character, int position, int Rank)
    {
        // Sends three events and then one rank bucket, with inclusive upper bounds. For example,
        // rank 5 goes to LessThan5, rank 10 to 5To10 and rank 151 to MoreThan150, while zero or
        // negative ranks fall in the first bucket.
        GameAnalytics.NewDesignEvent("MSCarousel:OnClick");             
        GameAnalytics.NewDesignEvent("MSCarousel:" + button.TrimForGA() + ":" + character.TrimForGA());          
        GameAnalytics.NewDesignEvent("MSCarousel:" + button.TrimForGA() + ":Position:At " + position);         
        if (Rank <= 5)
        {
            GameAnalytics.NewDesignEvent("MSCarousel:" + button.TrimForGA() + ":Rank:LessThan5");
        }
        else if (Rank <= 10)
        {
            GameAnalytics.NewDesignEvent("MSCarousel:" + button.TrimForGA() + ":Rank:5To10");
        }
        else if (Rank <= 20)
        {
            GameAnalytics.NewDesignEvent("MSCarousel:" + button.TrimForGA() + ":Rank:10To20");
        }
        else if (Rank <= 50)
        {
            GameAnalytics.NewDesignEvent("MSCarousel:" + button.TrimForGA() + ":Rank:20To50");
        }
        else if (Rank <= 100)
        {
            GameAnalytics.NewDesignEvent("MSCarousel:" + button.TrimForGA() + ":Rank:50To100");
        }
        else if (Rank <= 150)
        {
            GameAnalytics.NewDesignEvent("MSCarousel:" + button.TrimForGA() + ":Rank:100To150");
        }
        else
        {
           GameAnalytics.NewDesignEvent("MSCarousel:" + button.TrimForGA() + ":Rank:MoreThan150");
        }
    }
}
