// The part of the main scene for the store (characters, mounts, laddoo packs, boosts), the
// title screen's character carousel and its buy buttons, the try-me offer and the purchase pop-ups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class MainScene
{
    // The store's characters: type, name, laddoo cost, unlock rank, rank-up reward, on sale, trial reward and pseudo-rank.
    // Barfila Bheem is the default; Sweet Chutki waits for her rank; Jaggu is on sale for laddoos and Shandaar Raju for
    // money; the login and bobble characters are granted elsewhere, so they are kept off the trial offers like rank-ups.
    static readonly (PlayableCharacter, string, int, int, bool, bool, UnlockReward, int)[] StoreCharacters =
    {
        (PlayableCharacter.BARFILA_BHEEM, "Barfila Bheem", 0, 1, true, true, UnlockReward.NONE, 0),
        (PlayableCharacter.SWEET_CHUTKI, "Sweet Chutki", 3000, 3, true, true, UnlockReward.SWEET_CHUTKI, 3),
        (PlayableCharacter.JAGGU, "Jaggu", 1500, 0, false, true, UnlockReward.JAGGU, 2),
        (PlayableCharacter.SHANDAAR_RAJU, "Shandaar Raju", 0, 0, false, true, UnlockReward.RAJU, 4),
        (PlayableCharacter.TRON_BHEEM, "Tron Bheem", 0, 0, true, false, UnlockReward.TRON_BHEEM, 5),
        (PlayableCharacter.BOBBLE, "You", 0, 0, true, false, UnlockReward.NONE, 6),
    };

    // The store's mounts with their base laddoo cost and unlock rank; the upgrades follow MountUpgradeType's order.
    static readonly (MountType, int, int)[] StoreMounts =
    {
        (MountType.Dog, 500, 2), (MountType.Rickshaw, 1000, 4), (MountType.Elephant, 1500, 6), (MountType.Buffalo, 2000, 8),
    };

    /// <summary>
    /// Wires the store from the components on Game and from controllers found by type. It builds
    /// the store screen, purchase popups, banks and notices. It then hands the store manager and
    /// store root to BuildTryMe and BuildTitleCarousel.
    /// </summary>
    static void BuildStore()
    {
        // As in the game's scene, TryMe and the game-over notices find these on their own object.
        NewStoreManager store = Game.GetComponent<NewStoreManager>();
        // The mounts handler, notification handler and game-over manager are read from Game, so
        // they must be components there.
        MountsHandler mounts = Game.GetComponent<MountsHandler>();
        NotificationHandler notices = Game.GetComponent<NotificationHandler>();
        // The store screen's own object becomes storeRoot. It is the parent of the panel, and it
        // also gets the purchase popup's Canvas.
        StoreScreenController storeScreen = UnityEngine.Object.FindObjectOfType<StoreScreenController>();
        GameObject storeRoot = storeScreen.gameObject;
        GameOverManager gameOver = Game.GetComponent<GameOverManager>();

        // _bheem gets the player's object.
        store._bheem = Player;
        store._StoreScreen = storeRoot;
        // Makes one StoreObject per StoreCharacters row, in table order. Item1 to Item8 become
        // type, name (also used as the attribute), cost, unlock rank, rank-up flag, on-sale flag,
        // trial reward and pseudo-rank. The second row gives cost 3000, unlock rank 3 and trial
        // pseudo-rank 3. Only SHANDAAR_RAJU gets a paid IAPObject, and every other row gets an
        // empty one.
        store._StoreObjects = StoreCharacters.Select(c => new StoreObject
        {
            _Character = c.Item1, _Name = c.Item2, _Attribute = c.Item2, _Cost = c.Item3, _UnlockAtRank = c.Item4,
            _IsPartOfRankUp = c.Item5, _AvailableForPurchase = c.Item6, _DefaultCharacter = c.Item1 == PlayableCharacter.BARFILA_BHEEM,
            _IAPObject = c.Item1 == PlayableCharacter.SHANDAAR_RAJU ? new IAPObject { _IsIAP = true, _IAPCost = 49, _skuID = "character_shandaar_raju" } : new IAPObject(),
            _TrialInfo = new NonRankRewardInfo { _Reward = c.Item7, _PseudoRank = c.Item8 },
            _PuppetAnimation = StorePuppet(c.Item1 + "StorePuppet"),
            _BodyTextForTrialOptional = "Try " + c.Item2 + " for one run!",
            _IsFBReward = c.Item1 == PlayableCharacter.TRON_BHEEM, _IsBobbleCharacter = c.Item1 == PlayableCharacter.BOBBLE,
            _MaxScale = 1,
        }).ToArray();
        // Adds any missing mount configs, costs and upgrades before the mounts carousel and its
        // controller are built.
        MountConfig(mounts);

        // The store screen: tabs, footer and the two carousels with their theatres.
        GameObject panel = Make("StoreScreen", storeRoot, typeof(RectTransform));
        // The panel starts inactive, and the store screen controller is given it as its main
        // panel.
        panel.SetActive(false);
        storeScreen._MainPanel = panel;
        storeScreen._RankText = Label("StoreRankText", panel);
        // The two tabs pass method groups as MakeButton's click action.
        storeScreen._ShowCharacters = MakeButton("StoreCharactersTab", panel, storeScreen.ShowCharacterCarouselFromUI);
        storeScreen._ShowMounts = MakeButton("StoreMountsTab", panel, storeScreen.ShowMountsCarouselFromUI);
        storeScreen._ShowCharacters.gameObject.AddComponent<RectTransform>();
        storeScreen._ShowMounts.gameObject.AddComponent<RectTransform>();
        // The controller keeps these buttons' GameObjects, not their Button components.
        storeScreen._NextButton = MakeButton("StoreNextButton", panel, storeScreen.NextButtonClicked).gameObject;
        storeScreen._PlayButton = MakeButton("StorePlayButton", panel, storeScreen.PlayAgainButtonClicked).gameObject;
        storeScreen._HomeButton = MakeButton("StoreHomeButton", panel, storeScreen.HomeButtonClicked).gameObject;
        storeScreen._GetSwamiButton = MakeButton("StoreGetSwamiButton", panel, storeScreen.GetSwamiOnFbFromStore).gameObject;
        // The coin-bank button calls the store manager, not the screen controller, and no field
        // keeps it.
        MakeButton("StoreCoinBankButton", panel, store.ShowCoinBank);

        // Items follow the StoreCharacters order. Carousel item i therefore shows the same
        // character as _StoreObjects[i].
        CarouselHandler characters = Carousel("CharacterCarousel", panel, StoreCharacters.Length, (item, i) =>
            item.GetComponent<CarouselItem>()._RepresentedPlayableCharacter = StoreCharacters[i].Item1);
        storeScreen._CharacterCarousel = characters.gameObject;
        // The same CarouselCharacterHandler instance goes to the screen controller and to the
        // carousel's controller.
        storeScreen._CarouselCharacterHandler = characters.gameObject.AddComponent<CarouselCharacterHandler>();
        StoreScreenCharacterCarouselController theatre = characters.gameObject.AddComponent<StoreScreenCharacterCarouselController>();
        theatre._StoreManager = store;
        theatre._CarouselCharacterHandler = storeScreen._CarouselCharacterHandler;
        theatre._TVGameObject = Make("CharacterTV", panel);
        // The boy and girl bobble puppets are separate StorePuppet objects under Prefabs.
        theatre._BobbleMalePuppetAnimation = StorePuppet("BobbleBoyStorePuppet");
        theatre._BobbleFemalePuppetAnimation = StorePuppet("BobbleGirlStorePuppet");
        theatre._AttributeGameObject = Label("CharacterAttributeText", panel);
        theatre._CharacterNameGameObject = Label("CharacterNameText", panel);
        // Both buy buttons call BuyClickForCharacter. They are labelled buttons so each has a text
        // child for its price.
        theatre._BuyButton = LabeledButton("StoreBuyButton", panel, theatre.BuyClickForCharacter);
        theatre._IAPBuyMeButton = LabeledButton("StoreIAPBuyButton", panel, theatre.BuyClickForCharacter);
        theatre._TryButton = MakeButton("StoreTryButton", panel, theatre.TryMeFromStore);
        theatre._SelectButton = MakeButton("StoreSelectButton", panel, theatre.SelectClickForCharacter);
        // The selected and locked buttons get empty actions, so a click on them does nothing.
        theatre._SelectedButton = MakeButton("StoreSelectedButton", panel, () => { });
        theatre._LockedButton = LabeledButton("StoreLockedButton", panel, () => { });
        theatre._FBLoginButton = MakeButton("StoreFBLoginButton", panel, theatre.FBLoginClicked);
        theatre._FBInviteButton = MakeButton("StoreFBInviteButton", panel, theatre.FBInviteClicked);
        theatre._BobbleButton = MakeButton("StoreBobbleButton", panel, theatre.BobbleClicked);

        // Each mount with the upgrades the store keeps: none and the shield.
        (MountType, MountUpgradeType)[] mountItems = StoreMounts.SelectMany(m => new[] { MountUpgradeType.None, MountUpgradeType.Shield }.Select(u => (m.Item1, u))).ToArray();
        // Item i gets both the mount and the upgrade of mountItems[i].
        CarouselHandler mountCarousel = Carousel("MountsCarousel", panel, mountItems.Length, (item, i) =>
        {
            item.GetComponent<CarouselItem>()._RepresentedMountType = mountItems[i].Item1;
            item.GetComponent<CarouselItem>()._RepresentedMountUpgradeType = mountItems[i].Item2;
        });
        // The mounts carousel starts inactive, so the character carousel is the one shown first.
        mountCarousel.gameObject.SetActive(false);
        storeScreen._MountsCarousel = mountCarousel.gameObject;
        storeScreen._CarouselMountsHandler = mountCarousel.gameObject.AddComponent<CarouselMountsHandler>();
        StoreScreenMountsCarouselController mountTheatre = mountCarousel.gameObject.AddComponent<StoreScreenMountsCarouselController>();
        mountTheatre._StoreManager = store;
        mountTheatre._MountsHandler = mounts;
        mountTheatre._CarouselMountsHandler = storeScreen._CarouselMountsHandler;
        // The mount TV, labels and buttons are children of the mounts carousel, so they show and
        // hide with it.
        mountTheatre._TVGameObject = Make("MountTV", mountCarousel.gameObject);
        mountTheatre._AttributeGameObject = Label("MountAttributeText", mountCarousel.gameObject);
        mountTheatre._MountNameGameObject = Label("MountNameText", mountCarousel.gameObject);
        mountTheatre._BuyButton = LabeledButton("StoreBuyMountButton", mountCarousel.gameObject, mountTheatre.BuyClickedForMount);
        mountTheatre._TryButton = MakeButton("StoreTryMountButton", mountCarousel.gameObject, mountTheatre.TryMeFromStore);
        mountTheatre._LockedButton = LabeledButton("StoreMountLockedButton", mountCarousel.gameObject, () => { });
        mountTheatre._UnlockedButton = MakeButton("StoreMountUnlockedButton", mountCarousel.gameObject, () => { });
        mountTheatre._UpgradedButton = MakeButton("StoreMountUpgradedButton", mountCarousel.gameObject, () => { });

        // Every successful purchase shows this pop-up.
        PurchaseSuccessful success = storeRoot.AddComponent<PurchaseSuccessful>();
        // The Canvas is added to the store root itself.
        success._ShoppingCanvas = storeRoot.AddComponent<Canvas>();
        // The purchase popup starts hidden. It has two child slots, one for a completed purchase
        // and one for no connection.
        success._PurchaseSuccessfulPopUp = Make("PurchaseSuccessfulPopup", storeRoot, typeof(RectTransform));
        success._PurchaseSuccessfulPopUp.SetActive(false);
        success._PurchasePopUp = Make("PurchaseDone", success._PurchaseSuccessfulPopUp);
        success._NoInternet = Make("NoInternet", success._PurchaseSuccessfulPopUp);
        MakeButton("PurchaseSuccessfulOkButton", success._PurchaseSuccessfulPopUp, success.ClosePopUp);

        // The not-enough-laddoos pop-up and the boost bank.
        Boostbank boostBank = UnityEngine.Object.FindObjectOfType<Boostbank>();
        // The not-enough popup is a hidden child of the boost bank's object.
        GameObject notEnough = Make("NotEnoughLaddoosPopup", boostBank.gameObject, typeof(RectTransform));
        notEnough.SetActive(false);
        boostBank._NotEnoughPopUp = notEnough;
        boostBank._PackLaddoos = Label("NotEnoughPackLaddoos", notEnough);
        boostBank._PackCost = Label("NotEnoughPackCost", notEnough);
        // The bank keeps the buy button's GameObject, not the Button.
        boostBank._BuyButton = LabeledButton("NotEnoughBuyButton", notEnough, boostBank.BuyClicked).gameObject;
        MakeButton("NotEnoughCloseButton", notEnough, boostBank.CloseBuyPopUp);
        GameObject boostScreen = Make("BoostBankScreen", boostBank.gameObject, typeof(RectTransform));
        boostScreen.SetActive(false);
        boostBank._TotalLaddoos = Label("BoostBankLaddoos", boostScreen);
        boostBank._TotalGangajal = Label("BoostBankGangajal", boostScreen);
        // Makes one button per existing _Offers entry, so _Offers must not be null.
        for (int i = 0; i < boostBank._Offers.Length; i++)
        {
            // A C# for loop has one shared i, so every lambda capturing i directly would call
            // BuyBoost with _Offers.Length. The copy gives each button its own index.
            int offer = i;
            LabeledButton("BoostOffer" + i, boostScreen, () => boostBank.BuyBoost(offer));
        }
        MakeButton("BoostBankCloseButton", boostScreen, gameOver.CloseBoostBank);

        // The coin bank: laddoo packs sold for money.
        CoinBank coinBank = UnityEngine.Object.FindObjectOfType<CoinBank>();
        GameObject coinScreen = Make("CoinBankScreen", coinBank.gameObject, typeof(RectTransform));
        coinScreen.SetActive(false);
        coinBank._TotalLaddoos = Label("CoinBankLaddoos", coinScreen);
        // The three arrays are sized to the packs, so index i in each refers to pack i.
        coinBank._BuyButtons = new GameObject[coinBank._Packs.Length];
        coinBank._LaddooTexts = new Text[coinBank._Packs.Length];
        coinBank._CostTexts = new Text[coinBank._Packs.Length];
        for (int i = 0; i < coinBank._Packs.Length; i++)
        {
            // The index is copied for the same reason as with the boost offers.
            int pack = i;
            Button buy = LabeledButton("CoinBankPack" + i, coinScreen, () => coinBank.BuyClicked(pack));
            coinBank._BuyButtons[i] = buy.gameObject;
            // The cost text is the buy button's label, and the laddoo count is a separate label
            // beside it.
            coinBank._CostTexts[i] = buy.GetComponentInChildren<Text>();
            coinBank._LaddooTexts[i] = Label("CoinBankPack" + i + "Laddoos", coinScreen);
        }
        MakeButton("CoinBankCloseButton", coinScreen, gameOver.CloseCoinBank);
        // The store manager and the game-over manager both get the same coin-bank screen.
        store._CoinBankObject = coinScreen;

        // The game-over screen's store, coin bank and boost bank buttons.
        gameOver._CoinBankPanel = coinScreen;
        // The game-over manager keeps both bank screens. Its three buttons open the shop, the coin
        // bank and the boost bank.
        gameOver._BoostPanel = boostScreen;
        gameOver._Shop = MakeButton("GameOverShopButton", GameOverScreen, gameOver.OpenShoppingPanel);
        gameOver._Laddoo = MakeButton("GameOverLaddooButton", GameOverScreen, gameOver.ShowCoinBank);
        gameOver._Gangajal = MakeButton("GameOverGangajalButton", GameOverScreen, gameOver.ShowBoostBank);

        // The revive screen's buy-more pop-up, offered when the laddoos are too few to revive.
        ReviveScreen revive = Game.GetComponent<ReviveScreen>();
        // The buy-more popup is made under the overlay panel only when none is set. Either way,
        // the labels and button below go under whichever popup is in place.
        if (revive._PopUp == null)
        {
            revive._PopUp = Make("BuyMorePopup", revive._OverlayPanel, typeof(RectTransform));
            revive._PopUp.SetActive(false);
        }
        // The cost label goes into _BuyMorePopUp and the laddoo count into _NumLaddoosPopUp. The
        // button's GameObject is kept as well.
        revive._BuyMorePopUp = Label("ReviveBuyMoreCost", revive._PopUp);
        revive._NumLaddoosPopUp = Label("ReviveBuyMoreLaddoos", revive._PopUp);
        revive._BuyButtonInPopUp = LabeledButton("ReviveBuyMoreButton", revive._PopUp, revive.BuyMoreClicked).gameObject;

        // The game-over notices that offer the tried character or mount for laddoos, or a character for money.
        GameObject tryMeOver = notices.GetPrefabForNotificationType(NotificationType.TRY_ME_OVER);
        // Each try-me-over card gets its controller and a puppet child. The IAP card also gets a
        // cost label.
        tryMeOver.AddComponent<TryMeOver>()._PuppetAnimation = Make("TryMeOverPuppet", tryMeOver);
        GameObject tryMeOverIAP = notices.GetPrefabForNotificationType(NotificationType.TRY_ME_OVER_IAP);
        TryMeOverIAP iap = tryMeOverIAP.AddComponent<TryMeOverIAP>();
        iap._PuppetAnimation = Make("TryMeOverIAPPuppet", tryMeOverIAP);
        iap._Text = Label("TryMeOverIAPCost", tryMeOverIAP);

        // BuildTryMe runs before the title carousel, whose handler reads the TryMe component from
        // Game.
        BuildTryMe(store);
        BuildTitleCarousel(store, storeRoot);
    }

    // The try-me offer shown on the game-over screen.
    static void BuildTryMe(NewStoreManager store)
    {
        // The try-me popup is a hidden child of the game-over screen. Its SlideIn Animator child
        // is kept by no field.
        TryMe tryMe = Game.GetComponent<TryMe>();
        GameObject popup = Make("TryMePopup", GameOverScreen, typeof(RectTransform));
        popup.SetActive(false);
        Make("SlideIn", popup, typeof(Animator));
        tryMe._TrialPopUp = popup;
        tryMe._GameOverScreen = GameOverScreen;
        // The try-me delay is set to 1.
        tryMe._DelayForTryMe = 1;
        tryMe._Puppet = Make("TryMePuppet", popup);
        tryMe._Body = Label("TryMeBody", popup);
        // Each button's Text is its LabeledButton label, found with GetComponentInChildren.
        tryMe._PlayTrailerButton = LabeledButton("TryMePlayTrailerButton", popup, tryMe.OnPopUpHeyzap);
        tryMe._PlayTrailerText = tryMe._PlayTrailerButton.GetComponentInChildren<Text>();
        tryMe._LaddoosButton = LabeledButton("TryMeLaddoosButton", popup, tryMe.OnPopUp);
        tryMe._LaddoosText = tryMe._LaddoosButton.GetComponentInChildren<Text>();
        // Both offer buttons start inactive, so neither shows until the controller turns one on.
        tryMe._PlayTrailerButton.gameObject.SetActive(false);
        tryMe._LaddoosButton.gameObject.SetActive(false);
        MakeButton("TryMeCloseButton", popup, tryMe.ClosePopUpClick);
    }

    // The title screen: a carousel of the store's characters with buy, try and login buttons under it.
    static void BuildTitleCarousel(NewStoreManager store, GameObject storeRoot)
    {
        // The new buttons go under the parent of the existing play button, so _Play must already
        // be set.
        StartScreenHandler start = StartScreen.GetComponent<StartScreenHandler>();
        GameObject holder = start._Play.transform.parent.gameObject;
        // The title carousel uses the same row order as the store. Every item gets a Figure child.
        // Only the single BOBBLE row also gets the boy and girl figures, so those two fields are
        // written once.
        CarouselHandler carousel = Carousel("TitleCarousel", StartScreen, StoreCharacters.Length, (item, i) =>
        {
            item.GetComponent<CarouselItem>()._RepresentedPlayableCharacter = StoreCharacters[i].Item1;
            Make("Figure", item, typeof(CharacterPosition), typeof(Puppet2D_GlobalControl));
            if (StoreCharacters[i].Item1 == PlayableCharacter.BOBBLE)
            {
                start._BobbleBoy = Make("BobbleBoy", item, typeof(CharacterPosition));
                start._BobbleGirl = Make("BobbleGirl", item, typeof(CharacterPosition));
            }
        });
        // The carousel's content object fills the content and slider fields, and its RectTransform
        // fills the slider rect field.
        GameObject content = carousel._MyContent;
        start._CarouselHandler = carousel;
        start._CarouselCharacterHandler = carousel.gameObject.AddComponent<CarouselCharacterHandler>();
        start._CarouselContent = content;
        start._Slider = carousel.gameObject;
        start._SliderContent = content;
        start._SliderContentRect = content.GetComponent<RectTransform>();
        // The start screen's limit is set to 5.
        start._Limit = 5;
        start._Store = storeRoot;
        start._NewStoreManager = store;
        start._TryMe = Game.GetComponent<TryMe>();
        start._CharacterSwitcher = Player.GetComponent<CharacterSwitcher>();
        // PlayButtonHolder holds buttons only: the title's slide-out turns each of its children off and on.
        start._Time = Label("DailyRewardTimeLeft", StartScreen);
        // The time-left label starts hidden on the start screen, outside the button holder.
        start._Time.gameObject.SetActive(false);
        start._Buy = LabeledButton("TitleBuyButton", holder, start.BuyWithLaddoos);
        start._IAP = LabeledButton("TitleIAPButton", holder, start.BuyClickForCharacter);
        start._Try = LabeledButton("TitleTryButton", holder, start.OnTryClick);
        start._FB = LabeledButton("TitleFBButton", holder, start.OnFBLoginclick);
        start._Bobble = LabeledButton("TitleBobbleButton", holder, start.OnBobbleClick);
        // The level and lock objects are bare children of the start screen.
        start._Level = Make("TitleLevel", StartScreen);
        start._LockImg = Make("TitleLock", StartScreen);

        // The title screen's store button, with a badge counting what can be bought.
        GameManager manager = Game.GetComponent<GameManager>();
        TransitionHandler transition = Game.GetComponent<TransitionHandler>();
        // Mall and DailyReward must already carry a Button. Otherwise GetComponent returns null,
        // and adding the listener throws.
        start._Mall = transition._Mall.GetComponent<Button>();
        // AddListener adds to any listeners the button already has; it does not replace them.
        start._Mall.onClick.AddListener(manager.OpenShopButtonClick);
        start._DailyRewards = transition._DailyReward.GetComponent<Button>();
        // The badge and its count label are children of the Mall button. The badge controller on
        // Mall gets the badge as its root.
        GameObject badge = Make("StoreBadge", transition._Mall);
        Label("StoreBadgeCount", badge);
        transition._Mall.AddComponent<MainScreenStoreButtonBadgeController>()._BadgeRoot = badge;
    }

    // Store costs, ranks and previews for the mounts on sale that the mounts' own part of the scene left out.
    static void MountConfig(MountsHandler mounts)
    {
        // Copies the existing configs into a list, or starts an empty list when there are none, so
        // missing mounts can be appended.
        List<MountConfigInfo> configs = (mounts._MountConfig ?? new MountConfigInfo[0]).ToList();
        foreach ((MountType type, int cost, int rank) in StoreMounts)
        {
            // Find returns the first config of this mount type, or null. A null result gets a new
            // config with default names, such as "Ride the Dog" for its attribute.
            MountConfigInfo config = configs.Find(c => c._Type == type);
            if (config == null)
            {
                config = new MountConfigInfo { _Type = type, _MountName = type.ToString(), _MountAttribute = "Ride the " + type, _playerParams = new PlayerParamsSet() };
                configs.Add(config);
            }
            // An existing store animator is kept, and only a missing one gets a new StorePuppet.
            config._MountAnimatorForStore = config._MountAnimatorForStore ?? StorePuppet(type + "StorePuppet");
            // Rebuilds the upgrades in Enum.GetValues order. Each found upgrade is reused, and
            // each missing one is created with cost = base + 500 × value and rank = base + value.
            // For an upgrade worth 1, a Rickshaw gets cost 1000 + 500 = 1500 and rank 4 + 1 = 5.
            // Power-up objects are made only for the new upgrades.
            UpgradeInfo[] upgrades = config._Upgrades ?? new UpgradeInfo[0];
            // Indexed by the upgrade's value, as MountsHandler reads them.
            config._Upgrades = Enum.GetValues(typeof(MountUpgradeType)).Cast<MountUpgradeType>().Select(upgrade =>
                upgrades.FirstOrDefault(u => u != null && u._UpgradeType == upgrade) ?? new UpgradeInfo
                {
                    _UpgradeType = upgrade, _MountName = type.ToString(), _UpgradeTitle = upgrade.ToString(), _UpgradeAttribute = type + " with " + upgrade,
                    _Cost = cost + 500 * (int)upgrade, _UnlockAtRank = rank + (int)upgrade, _MaxScale = 1, _PowerUp = Make(type + "_" + upgrade, Prefabs),
                }).ToArray();
        }
        // Configs for mounts not in StoreMounts stay in the array unchanged.
        mounts._MountConfig = configs.ToArray();
    }

    // A horizontal carousel: a ScrollRect whose content holds a left pad, count items and a right pad, with arrow buttons.
    static CarouselHandler Carousel(string name, GameObject parent, int count, Action<GameObject, int> fillItem)
    {
        // One width sets the item size, the pads and the handler's _ItemWidth, so the handler's
        // paging matches the layout.
        const float width = 400;
        GameObject go = Make(name, parent, typeof(RectTransform), typeof(ScrollRect));
        GameObject content = Make(name + "Content", go, typeof(RectTransform));
        RectTransform rect = content.GetComponent<RectTransform>();
        rect.pivot = new Vector2(0, 0.5f);
        // The content is two half-width pads plus count items. Six characters give 400 × 7 = 2800
        // wide. With the pivot's x at 0, the content extends to the right of its left edge.
        rect.sizeDelta = new Vector2(width * (count + 1), width);
        go.GetComponent<ScrollRect>().content = rect;
        Make("LeftPad", content, typeof(RectTransform)).GetComponent<RectTransform>().sizeDelta = new Vector2(width / 2, width);
        // Each item is named by its index, sized, and then passed to fillItem with that index.
        for (int i = 0; i < count; i++)
        {
            GameObject item = Make(name + "Item" + i, content, typeof(RectTransform), typeof(CarouselItem));
            item.GetComponent<RectTransform>().sizeDelta = new Vector2(width, width);
            fillItem(item, i);
        }
        Make("RightPad", content, typeof(RectTransform)).GetComponent<RectTransform>().sizeDelta = new Vector2(width / 2, width);
        CarouselHandler carousel = go.AddComponent<CarouselHandler>();
        carousel._MyContent = content;
        carousel._ItemCount = count;
        carousel._ItemWidth = width;
        carousel._LerpFactor = 0.3f;
        carousel._ScrollSpeed = 4000;
        carousel._VelocityThreshold = 1;
        // The left and right buttons call the handler's clamping methods. They are children of the
        // carousel, not of its content.
        carousel._LeftClampingButton = MakeButton(name + "Left", go, carousel.ClampTowardsLeft);
        carousel._RightClampingButton = MakeButton(name + "Right", go, carousel.ClampTowardsRight);
        return carousel;
    }

    /// <summary>
    /// Every store puppet is a child of Prefabs with a Puppet2D_GlobalControl.
    /// </summary>
    static GameObject StorePuppet(string name)
    {
        return Make(name, Prefabs, typeof(Puppet2D_GlobalControl));
    }

    static Text Label(string name, GameObject parent)
    {
        // Adds a RectTransform before the Text, so the label gets UI layout.
        return Make(name, parent, typeof(RectTransform)).AddComponent<Text>();
    }

    // A button whose first child holds its text, as the code that writes prices and levels on buttons reads it.
    static Button LabeledButton(string name, GameObject parent, Action onClick)
    {
        // The label is named after the button plus "Text" and made as the button's child.
        Button button = MakeButton(name, parent, onClick);
        Label(name + "Text", button.gameObject);
        return button;
    }
}
