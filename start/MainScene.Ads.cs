// The part of the main scene for ads and rewarded videos, native ads and campaigns.
using System;
using System.Linq;
using System.Reflection;
using GreedyGame.Runtime.Units;
using UnityEngine;
using UnityEngine.UI;

public static partial class MainScene
{
    static void BuildAds()
    {
        // AdController starts both ad networks.
        Make("AdController", Canvas, typeof(RectTransform), typeof(AdController));
        Make("MMCampaignManager", Canvas, typeof(RectTransform), typeof(MMCampaignManager));
        UnityEngine.Object.FindObjectOfType<GreedyGamesController>().gameObject.AddComponent<GreedyCampaignLoader>();
        CBHAGreedyGamesHandler greedy = Make("CBHAGreedyGamesHandler", Canvas, typeof(RectTransform)).AddComponent<CBHAGreedyGamesHandler>();
        greedy._FloatAdsHolderProdOnly = Enum.GetValues(typeof(GreedyAds)).Cast<GreedyAds>()
            .Select(screen => new GreedyFloatAdsHolder { _ScreenName = screen, _AdUnitId = "float-" + screen }).ToArray();
        greedy._NativeAdsHolderProdOnly = new[]
        {
            new GreedyNativeAdsHolder { _ObjectType = SpawnableObjectType.Platform, _ScreenName = GreedyAds.NONE, _AdUnitId = "native-platform" },
            new GreedyNativeAdsHolder { _ScreenName = GreedyAds.MYSTERY_BOX, _AdUnitId = "native-mysterybox" },
        };

        // The platform's native ad: a board among the run's background objects, beside the temple.
        SpawnableObject board = Prefab(Prefabs, SpawnableObjectType.GG_AdUnit_1);
        PlatformAdController boardAd = board.gameObject.AddComponent<PlatformAdController>();
        (boardAd._GG_AdUnit, boardAd._GG_NoAdUnit) = NativeAdUnits(board.gameObject);
        SpawnableObjectHandler spawner = Game.GetComponent<SpawnableObjectHandler>();
        spawner._SpawnableObjectPrefabs = spawner._SpawnableObjectPrefabs.Append(board).ToArray();
        GameTerrainHandler terrain = Game.GetComponent<GameTerrainHandler>();
        terrain._OtherObjectTypes = terrain._OtherObjectTypes.Append(SpawnableObjectType.GG_AdUnit_1).ToArray();

        // The sponsor's banner on the title screen: the app config's "titleBanner" campaign placement.
        MMCampaignController banner = Make("CampaignBanner", StartScreen, typeof(RectTransform), typeof(Image)).AddComponent<MMCampaignController>();
        banner._PlacementID = "titleBanner";
        typeof(MMCampaignController).GetField("_UIPlacement", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(banner, true);

        VectorADHandler vector = UnityEngine.Object.FindObjectOfType<VectorADHandler>();
        vector._VectorAD = Make("VectorAD", vector.gameObject, typeof(RectTransform), typeof(Animator), typeof(VectorADClickHandler), typeof(VectorADTimeoutFlag));
        vector._VectorAD.AddComponent<BoxCollider2D>().isTrigger = true;

        // The popup after a watched video; Continue hands out the reward.
        AdWatchedSuccessController adWatched = UnityEngine.Object.FindObjectOfType<AdWatchedSuccessController>();
        adWatched._PopUp = Make("AdWatchedSuccessPopUp", adWatched.gameObject, typeof(RectTransform));
        adWatched._PopUp.SetActive(false);
        MakeButton("AdWatchedContinueButton", adWatched._PopUp, () => adWatched.ContinueClickedFromGUI());

        // The mystery box: the game-over Free button opens it, each reward button plays the video.
        MysteryBoxHandler boxes = Make("MysteryBoxHandler", Canvas, typeof(RectTransform)).AddComponent<MysteryBoxHandler>();
        boxes._MysteryBoxObjects = new[]
        {
            MysteryBox(RewardType.LADDOO, 0.7f, new[] { 25, 50 }, new[] { 100, 150 }, new[] { 250, 500 }),
            MysteryBox(RewardType.BOOSTER, 0.3f, new[] { 1, 2 }, new[] { 3 }, new[] { 5 }),
        };
        boxes._CountBasedMysteryBox = new[]
        {
            new CountBasedMysteryBox { _FromSession = 1, _ToSession = 5, _ProbablityHolder = new ProbablityHolder { _RareReward = 0.05f, _MediumReward = 0.3f, _CommonReward = 1 } },
            new CountBasedMysteryBox { _FromSession = 6, _ToSession = -1, _ProbablityHolder = new ProbablityHolder { _RareReward = 0.1f, _MediumReward = 0.4f, _CommonReward = 1 } },
        };
        MysteryBoxUIHandler box = UnityEngine.Object.FindObjectOfType<MysteryBoxUIHandler>();
        box._MysteryBoxPopUp = SlidingPopUp("MysteryBoxPopUp", box.gameObject);
        GreedyGamesNativeAdsUiHandler boxAd = Make("MysteryBoxNativeAd", box._MysteryBoxPopUp, typeof(RectTransform)).AddComponent<GreedyGamesNativeAdsUiHandler>();
        boxAd._ScreenName = GreedyAds.MYSTERY_BOX;
        (boxAd._GG_AdUnit, boxAd._GG_NoAdUnit) = NativeAdUnits(boxAd.gameObject);
        MakeButton("CommonRewardButton", box._MysteryBoxPopUp, () => box.CommonRewardClicked());
        MakeButton("MediumRewardButton", box._MysteryBoxPopUp, () => box.MediumRewardClicked());
        MakeButton("RareRewardButton", box._MysteryBoxPopUp, () => box.RareRewardClicked());
        MakeButton("MysteryBoxCloseButton", box._MysteryBoxPopUp, () => box.CloseMysteryBoxButtonClick());
        box._FreeButton = MakeButton("FreeButton", GameOverScreen, () => box.ShowMysteryBoxPopUp()).gameObject;
        box._NoVideoPopUp = Make("NoVideoPopUp", box.gameObject, typeof(RectTransform));
        box._NoVideoPopUp.SetActive(false);
        MakeButton("NoVideoCloseButton", box._NoVideoPopUp, () => box.CloseNoVideoPopUp());

        // The reward card shown after the mystery box video; its Close and OK buttons are wired by the code.
        RewardPopUpUIHandler reward = UnityEngine.Object.FindObjectOfType<RewardPopUpUIHandler>();
        reward._RewardPopUp = SlidingPopUp("RewardPopUp", reward.gameObject);
        reward._RewardAnimation = Make("RewardAnimation", reward._RewardPopUp, typeof(RectTransform), typeof(Animator), typeof(Canvas));
        reward._Close = MakeButton("RewardCloseButton", reward._RewardPopUp, () => { });
        reward._OK = MakeButton("RewardOKButton", reward._RewardPopUp, () => { });
        reward._RewardText = "You won {0} {1}!";
        reward._RewardImages = (from RewardType type in Enum.GetValues(typeof(RewardType))
                                from RewardCategory category in Enum.GetValues(typeof(RewardCategory))
                                select new RewardImageHolder { _Type = type, _Category = category }).ToArray();

        // The next-mission-letter card: the video's Free button, then OK.
        LCNotificationController letters = UnityEngine.Object.FindObjectOfType<LCNotificationController>();
        letters._LCCanvas = Make("LCCanvas", letters.gameObject, typeof(RectTransform));
        letters._LCCanvas.SetActive(false);
        letters._BgImage = Make("LCBackground", letters._LCCanvas, typeof(RectTransform), typeof(Animator));
        letters._LCPanel = Make("LCPanel", letters._BgImage, typeof(RectTransform), typeof(Image));
        letters._Word = Make("LCWord", letters._LCPanel, typeof(RectTransform));
        letters._GlowHolder = Make("LCGlowHolder", letters._LCPanel, typeof(RectTransform), typeof(Animator));
        letters._GlowHolder.SetActive(false);
        letters._Glow = Make("LCGlow", letters._GlowHolder, typeof(RectTransform), typeof(GlowRotation)).AddComponent<Image>();
        letters._Free = MakeButton("LCFreeButton", letters._LCPanel, () => letters.OnSubmit());
        letters._Ok = MakeButton("LCOkButton", letters._LCPanel, () => letters.OnOk());
        MakeButton("LCCloseButton", letters._LCPanel, () => letters.OnClose());
        letters._WordLimit = 10;
        letters._FontSize = 40;
        letters._DiffInBetween = 40;
        letters._YOffset = -60;
        letters._ScaleFactor = 1.3f;
        letters._Collected = Color.yellow;
        letters._UnCollected = Color.white;

        // The game-over card: a tap on it is a notification click; the free-laddoo and letter cards
        // listen for it.
        NotificationHandler notifications = UnityEngine.Object.FindObjectOfType<NotificationHandler>();
        // Tried in this order: an app update, the letter-for-video card while the mission word is
        // part-way, then the free laddoos, which always qualify (trial runs swap in their own cards).
        NotificationType[] order = { NotificationType.APP_UPDATE, NotificationType.LETTER_COLLECT, NotificationType.FREE_BANK };
        foreach (Notification card in notifications._NotificationOnGO)
        {
            int place = Array.IndexOf(order, card._Type);
            card._Priority = place < 0 ? order.Length : place;
        }
        notifications._NotificationObject = Make("NotificationPanel", GameOverScreen, typeof(RectTransform), typeof(Image)).AddComponent<Button>().gameObject;
        notifications._NotificationObject.GetComponent<Button>().onClick.AddListener(() => notifications.HandleClick());
        GameObject freeCard = notifications.GetPrefabForNotificationType(NotificationType.FREE_BANK);
        freeCard.AddComponent<FreeLaddooNotification>();
        GameObject letterCard = notifications.GetPrefabForNotificationType(NotificationType.LETTER_COLLECT);
        letterCard.AddComponent<LCNotificationPanelScript>()._NextLetter = Make("NextLetter", letterCard).AddComponent<Text>();

        // The revive screen's video button.
        ReviveScreen revive = Game.GetComponent<ReviveScreen>();
        revive._VideoButton = MakeButton("ReviveVideoButton", revive._RevivePanel, () => revive.ShowUnityAd()).gameObject;
        // Both panels wait hidden; SetReviveScreen shows the one with the video while the revive
        // counter allows it.
        revive._RevivePanel.SetActive(false);
        revive._RevivePanelWithoutVideo.SetActive(false);
    }

    // A native ad's two faces, both hidden until its controller picks one: GreedyGame's unit on
    // its renderer, tapped through its collider, and the game's own art for when no ad may show.
    static (GameObject, GameObject) NativeAdUnits(GameObject holder)
    {
        GameObject ad = Make("GG_AdUnit", holder, typeof(SpriteRenderer), typeof(AdUnit));
        ad.AddComponent<BoxCollider2D>().isTrigger = true;
        ad.SetActive(false);
        GameObject noAd = Make("GG_NoAdUnit", holder, typeof(SpriteRenderer));
        noAd.SetActive(false);
        return (ad, noAd);
    }

    static GameObject SlidingPopUp(string name, GameObject parent)
    {
        GameObject popUp = Make(name, parent, typeof(RectTransform));
        Make("SlideIn", popUp, typeof(Animator));
        popUp.SetActive(false);
        return popUp;
    }

    // Each category's curve is the cumulative chance at any rank, so the last one always passes.
    static MysteryBoxObject MysteryBox(RewardType type, float probability, int[] common, int[] medium, int[] rare)
    {
        return new MysteryBoxObject
        {
            _RewardType = type,
            _ProbablityOfType = probability,
            _Categories = new[]
            {
                Category(RewardCategory.RARE, 0.05f, rare),
                Category(RewardCategory.MEDIUM, 0.3f, medium),
                Category(RewardCategory.COMMON, 1f, common),
            },
        };
    }

    static RewardCategoryObject Category(RewardCategory category, float chance, int[] amounts)
    {
        return new RewardCategoryObject
        {
            _Category = category,
            _Rewards = amounts.Select(amount => new RewardInfo { _RewardAmount = amount }).ToArray(),
            _Setting = new RewardSetting { _ProbablityCurve = new AnimationCurve(new Keyframe(0, chance), new Keyframe(1, chance)) },
        };
    }
}
