// The part of the main scene for daily rewards, tutorial, settings, back key.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PelviVex.Core.UI;
using PelviVex.Stock.UI;

public static partial class MainScene
{
    // The fourteen daily-reward characters, day 1 first, as DailyRewardsHandler counts them.
    static readonly PlayableCharacter[] DailyCharacters =
    {
        PlayableCharacter.AMITABH, PlayableCharacter.DEEPIKA, PlayableCharacter.KATRINA, PlayableCharacter.RAJNI,
        PlayableCharacter.SALMAN, PlayableCharacter.SRK, PlayableCharacter.SUNNY, PlayableCharacter.SACHIN,
        PlayableCharacter.SANIA, PlayableCharacter.MARY, PlayableCharacter.BOLT, PlayableCharacter.NEHWAL,
        PlayableCharacter.MESSI, PlayableCharacter.DHONI,
    };
    /// <summary>
    /// The daily characters that get the female tag and head placement below; each of them also
    /// appears in DailyCharacters.
    /// </summary>
    static readonly PlayableCharacter[] DailyWomen =
    {
        PlayableCharacter.DEEPIKA, PlayableCharacter.KATRINA, PlayableCharacter.SANIA, PlayableCharacter.MARY, PlayableCharacter.NEHWAL,
    };

    /// <summary>
    /// Seconds until the main screen's popups are offered; it takes the place of the end event of
    /// the title intro.
    /// </summary>
    const float TitleIntroSeconds = 3;

    static void BuildDailyRewardsTutorialSettings()
    {
        // The builders run in this order; the first one adds GetTextComponents to the Canvas
        // before the later ones create their texts.
        BuildBackKeyAndPopups();
        BuildSettings();
        BuildLanguageSelection();
        BuildDailyRewards();
        BuildTutorial();
        BuildVersionUpdate();
    }

    static T DailyService<T>() where T : Component
    {
        // Finds only an active loaded instance and returns null when there is none; every caller
        // uses the result straight away, so each of these services must already be in the scene.
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    static Text DailyText(string name, GameObject parent, string text = "")
    {
        // The RectTransform comes from Make and the Text is added afterwards; when no text is
        // given the label starts empty.
        Text label = Make(name, parent, typeof(RectTransform)).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button DailyCaptioned(string name, GameObject parent, Action onClick)
    {
        Button button = MakeButton(name, parent, onClick);
        // The caption child, named Text, starts empty.
        DailyText("Text", button.gameObject);
        return button;
    }

    // The quit question, the no-internet popup and beacon, the shared popup and the toast.
    static void BuildBackKeyAndPopups()
    {
        // The quit popup is built in full and then hidden, so its question and buttons appear
        // together.
        ClosePopUpHanlder quit = Make("QuitHandler", Canvas).AddComponent<ClosePopUpHanlder>();
        quit._ClosePopUp = Make("ClosePopUp", Canvas, typeof(RectTransform));
        DailyText("QuitQuestion", quit._ClosePopUp, "Do you want to quit?");
        MakeButton("QuitYesButton", quit._ClosePopUp, () => quit.QuitGame());
        MakeButton("QuitNoButton", quit._ClosePopUp, () => quit.DontQuitGame());
        quit._ClosePopUp.SetActive(false);

        InternetConnectionHandler internet = DailyService<InternetConnectionHandler>();
        internet._NoInternetPopup = Make("NoInternetPopUp", Canvas, typeof(RectTransform));
        MakeButton("NoInternetOkButton", internet._NoInternetPopup, () => internet.CloseNoInternetPopup());
        // The beacon is a bare image under the Canvas and is not hidden here.
        internet._NoInternetBeacon = Make("NoInternetBeacon", Canvas, typeof(Image));

        GenericPopup popup = DailyService<GenericPopup>();
        popup._PopupRef = Make("GenericPopUpWindow", Canvas, typeof(RectTransform));
        popup._TitleText = DailyText("Title", popup._PopupRef);
        popup._ContentText = DailyText("Content", popup._PopupRef);
        popup._ContentImage = Make("ContentImage", popup._PopupRef).AddComponent<Image>();
        // Each of the three buttons passes its own GenericPopupEvent, cast to int, into the same
        // OnBtnClicked.
        popup._BtnMain = DailyCaptioned("GenericPopupMainButton", popup._PopupRef, () => popup.OnBtnClicked((int)GenericPopupEvent.BtnClicked_Main));
        popup._BtnLeft = DailyCaptioned("GenericPopupLeftButton", popup._PopupRef, () => popup.OnBtnClicked((int)GenericPopupEvent.BtnClicked_Left));
        popup._BtnRight = DailyCaptioned("GenericPopupRightButton", popup._PopupRef, () => popup.OnBtnClicked((int)GenericPopupEvent.BtnClicked_Right));
        MakeButton("GenericPopupCloseButton", popup._PopupRef, () => popup.ClosePopup());
        popup._FreeAd = Make("FreeAdIcon", popup._PopupRef).AddComponent<Image>();

        // The toast: a window whose target fades in, waits and fades out, then closes.
        ToastHandler toast = DailyService<ToastHandler>();
        GameObject target = Make("Toast", toast.gameObject, typeof(RectTransform), typeof(Image));
        // Two fades are added to the same target: the start fade runs from 0 to 1 and the finish
        // fade from 1 to 0, each over 0.3, so both are at 0.5 halfway through.
        foreach (TransitionType type in new[] { TransitionType.Start, TransitionType.Finish })
        {
            TransitionFadeIn fade = target.AddComponent<TransitionFadeIn>();
            fade._transitionType = type;
            fade._transitionTime = 0.3f;
            fade._transitionCurve = type == TransitionType.Start ? new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)) : new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        }
        // The toast's target and text are private fields, so they are set by name through
        // DailySetPrivate.
        DailySetPrivate(toast, "_targetObject", target);
        DailySetPrivate(toast, "_ToastText", DailyText("ToastText", target));
        // The toast object stays off until it is shown; GlobalScreenHolder keeps the reference.
        toast.gameObject.SetActive(false);
        DailyService<GlobalScreenHolder>()._ToastHandler = toast;

        // The whole canvas's texts follow the picked language.
        Canvas.AddComponent<GetTextComponents>();
    }

    static void DailySetPrivate(object target, string field, object value)
    {
        // The lookup uses the runtime type with Instance and NonPublic, so a private field
        // declared on a base class is not found. A name that matches nothing gives null, and
        // SetValue then throws NullReferenceException. A value of the wrong type makes SetValue
        // throw ArgumentException.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }

    // The gear on the title slides out music and sound toggles and the button to the settings popup.
    static void BuildSettings()
    {
        GameManager manager = Game.GetComponent<GameManager>();
        SettingsPanelHandler settings = Game.GetComponent<SettingsPanelHandler>();
        // The gear is an object the GameManager already holds; adding an Image and a Button here
        // makes it tappable, and the same object also becomes StartScreenHandler's settings
        // button.
        GameObject gear = manager._SettingsButtonForAnimation;
        gear.AddComponent<Image>();
        manager._SettingsButton = gear.AddComponent<Button>();
        manager._SettingsButton.onClick.AddListener(() => manager.ShowSettingsAnimation());
        StartScreen.GetComponent<StartScreenHandler>()._SettingsButton = gear;
        // The music and sound buttons are children of the gear, so they move and hide with it.
        settings._MusicButton = MakeButton("MusicButton", gear, () => settings.ToggleMusic());
        settings._SFXButton = MakeButton("SFXButton", gear, () => settings.ToggleSFX());
        MakeButton("MoreSettingsButton", gear, () => settings.ShowSettingsPopUp());

        GameObject popup = Make("SettingsPopUp", Canvas, typeof(RectTransform));
        settings._SettingsPopUp = popup;
        settings._Version = DailyText("Version", popup);
        settings._RateButton = MakeButton("RateButton", popup, () => settings.RateTheApp()).gameObject;
        settings._FBLogOutButton = MakeButton("FBLoginButton", popup, () => settings.HandleFB()).gameObject;
        settings._FBText = DailyText("FBText", settings._FBLogOutButton);
        settings._GPGButton = MakeButton("GPGButton", popup, () => settings.ToggleGPG()).gameObject;
        settings._GPGText = DailyText("GPGText", settings._GPGButton);
        settings._AchievementsButton = MakeButton("AchievementsButton", popup, () => settings.ShowAchievements()).gameObject;
        settings._CreditsButton = MakeButton("CreditsButton", popup, () => settings.ShowCredits()).gameObject;
        MakeButton("SettingsCloseButton", popup, () => settings.CloseSettingsPopUp());
        // The credits panel sits inside the settings popup and is hidden on its own, so opening
        // the popup does not show the credits.
        settings._CreditsPanel = Make("CreditsPanel", popup, typeof(RectTransform));
        settings._CreditsScroll = settings._CreditsPanel.AddComponent<ScrollRect>();
        DailyText("CreditsText", settings._CreditsPanel, "The runner game");
        MakeButton("CreditsBackButton", settings._CreditsPanel, () => settings.HideCredits());
        settings._CreditsPanel.SetActive(false);
        popup.SetActive(false);
    }

    // The first start's language picker: one button per language, English first and then in the
    // order of the Language values 1 to 6, which is how LanguageSelection indexes the panel's images.
    static void BuildLanguageSelection()
    {
        LanguageSelection language = Make("LanguageSelection", Canvas).AddComponent<LanguageSelection>();
        language.languageSelectionPanel = Make("LanguageSelectionPanel", Canvas, typeof(RectTransform));
        language.languagePanel = Make("Languages", language.languageSelectionPanel, typeof(RectTransform));
        foreach (Language l in new[] { Language.ENGLISH, Language.TELUGU, Language.HINGLISH, Language.MALAYALAM, Language.MARATHI, Language.TAMIL, Language.KANNADA })
        {
            // The first letter of the enum name is kept and the rest is lowercased: TELUGU becomes
            // LanguageTelugu.
            string name = "Language" + l.ToString().Substring(0, 1) + l.ToString().Substring(1).ToLowerInvariant();
            // Each foreach pass has its own l, so every button passes the int value of its own
            // language.
            MakeButton(name, language.languagePanel, () => language.XSlected((int)l));
        }
        MakeButton("LanguageOkButton", language.languageSelectionPanel, () => language.ClosePopUp());
        language.languageSelectionPanel.SetActive(false);
    }

    // The daily-reward screen: a carousel of one card a day between two paddings, and its buttons.
    static void BuildDailyRewards()
    {
        DailyRewardsHandler daily = DailyService<DailyRewardsHandler>();
        GameObject panel = Make("DailyRewardsPanel", Canvas, typeof(RectTransform));
        daily._PanelRef = panel;
        // Fourteen, the length of the character list.
        daily._TotalRewards = DailyCharacters.Length;
        daily._Overlay = Make("Overlay", panel, typeof(Animator));
        daily._DescTextRef = DailyText("DescriptionText", Make("Description", panel, typeof(RectTransform)));
        daily._BtnHome = MakeButton("DailyHomeButton", panel, () => daily.ShowHomeScreen());
        daily._BtnPlay = MakeButton("DailyPlayButton", panel, () => daily.OnPlayClicked());
        daily._BtnTry = MakeButton("DailyTryButton", panel, () => daily.OnTryClicked());
        daily._BtnTryLater = MakeButton("DailyTryLaterButton", panel, () => daily.ShowHomeScreen());
        daily._BtnUnlock = DailyCaptioned("DailyUnlockButton", panel, () => daily.AnalyticeForLockedButton());
        daily._BtnClaimCoupon = MakeButton("DailyCouponButton", panel, () => daily.OnCouponClicked());
        // The coupon button and its no-internet twin both call OnCouponClicked.
        daily._BtnClaimCouponNoInternet = MakeButton("DailyCouponNoInternetButton", panel, () => daily.OnCouponClicked());
        daily._TxtEnableInternet = DailyText("EnableInternetText", panel, "Turn on the internet to claim");
        daily._PanelD0 = Make("SidePanel", panel, typeof(RectTransform));
        daily._PanelD0Text = DailyText("FirstDayText", daily._PanelD0, "Come back tomorrow for your first reward");
        daily._PanelDEText = DailyText("LastDayText", daily._PanelD0, "You have got every reward");

        const float width = 100;
        GameObject carousel = Make("DailyCarousel", panel, typeof(RectTransform), typeof(ScrollRect));
        GameObject content = Make("Content", carousel, typeof(RectTransform));
        // Room for every card plus the two pads: 100 × (14 + 2) = 1600 wide and 100 high.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(width * (DailyCharacters.Length + 2), width);
        // The left pad comes first and the right pad last, each the size of a card, so the content
        // holds sixteen equal-width children with the days in between.
        Make("LeftPad", content, typeof(RectTransform)).GetComponent<RectTransform>().sizeDelta = new Vector2(width, width);
        for (int i = 0; i < DailyCharacters.Length; i++)
        {
            PlayableCharacter character = DailyCharacters[i];
            GameObject card = Make("Day" + (i + 1), content, typeof(RectTransform));
            card.GetComponent<RectTransform>().sizeDelta = new Vector2(width, width);
            card.AddComponent<CarouselItem>()._RepresentedPlayableCharacter = character;
            DailyRewardInfo info = card.AddComponent<DailyRewardInfo>();
            info._Character = character;
            // UnlockReward must have a member spelled exactly like the character's name; otherwise
            // Enum.Parse throws ArgumentException and the build stops here.
            info._UnlockReward = (UnlockReward)Enum.Parse(typeof(UnlockReward), character.ToString());
            info._TextDescription = "Play as " + character;
            info._CharacterName = DailyText("Name", card, character.ToString());
            info._Coupon = MakeButton("CouponDay" + (i + 1), card, () => daily.OnCouponClicked());
            info._CouponURL = "https://example.com/coupons/day" + (i + 1);
            foreach (string image in new[] { "_BgFrame", "_BgFrameGreen", "_BgGlow", "_Lock", "_Check", "_Pic" })
                typeof(DailyRewardInfo).GetField(image).SetValue(info, Make(image.Substring(1), card).AddComponent<Image>());
        }
        Make("RightPad", content, typeof(RectTransform)).GetComponent<RectTransform>().sizeDelta = new Vector2(width, width);
        CarouselHandler handler = carousel.AddComponent<CarouselHandler>();
        handler._MyContent = content;
        // The item count leaves out the two pads: fourteen, not sixteen.
        handler._ItemCount = DailyCharacters.Length;
        handler._ItemWidth = width;
        handler._LerpFactor = 0.3f;
        handler._ScrollSpeed = 4000;
        handler._VelocityThreshold = 10;
        // The arrow buttons sit on the panel, outside the scrolling content, so they stay put
        // while the cards move.
        handler._LeftClampingButton = MakeButton("DailyLeftButton", panel, () => handler.ClampTowardsLeft());
        handler._RightClampingButton = MakeButton("DailyRightButton", panel, () => handler.ClampTowardsRight());
        daily._CarouselHandler = handler;

        // One set of three reminders for each day, read for the day after the one unlocked.
        daily._NotificationProps = Enumerable.Range(0, DailyCharacters.Length).Select(day =>
        {
            // The day index starts at 0, and the texts show day + 1: index 0 becomes "Day 1 reward
            // is ready".
            string who = DailyCharacters[day].ToString();
            return new DailyRewardsHandler.DailyNotificationProps
            {
                _First = new DailyRewardsHandler.LocalNotificationProps { _Title = "Day " + (day + 1) + " reward is ready", _Body = "Play as " + who + " today", _ImageName = "" },
                _Second = new DailyRewardsHandler.LocalNotificationProps { _Title = who + " is waiting", _Body = "Your daily reward is still there", _ImageName = "" },
                _Third = new DailyRewardsHandler.LocalNotificationProps { _Title = "Last call for " + who, _Body = "Come back before the reward is gone", _ImageName = "" },
            };
        }).ToArray();
        // The panel is hidden only after the carousel and the reminders are in place.
        panel.SetActive(false);

        // The day's character joins the title carousel as a copy of its rig, shown with its happy head.
        foreach (PlayableCharacterInfo rig in Player.GetComponent<CharacterSwitcher>()._PlayableCharacters.Where(c => DailyCharacters.Contains(c._CharacterType)))
        {
            GameObject puppet = rig._Animator.gameObject;
            puppet.AddComponent<SkinnedMeshRenderer>();
            bool female = DailyWomen.Contains(rig._CharacterType);
            // Assigning a tag that the project's tag list does not define throws a UnityException,
            // so both tag names must exist there.
            puppet.tag = female ? "D7Female" : "D7Male";
            // A female rig gets its head sprite directly on the puppet; any other rig first gets a
            // new bone_1 child and the head goes under that.
            Make(female ? "Katrina_Happy_Head" : "Salman_HappyHead", female ? puppet : Make("bone_1", puppet), typeof(SpriteRenderer));
        }
        // The title carousel's figures play and scale by their distance from its centre; the day's
        // character joins it as a copy of one of them (StartScreenHandler.AddDBobbleToCarousel).
        StartScreenHandler start = StartScreen.GetComponent<StartScreenHandler>();
        // Without a title carousel there is nothing to scale, and this step is skipped.
        if (start._CarouselHandler != null)
        {
            // Passing true includes inactive items, so hidden figures get a scaler as well.
            foreach (CarouselItem item in start._CarouselHandler._MyContent.GetComponentsInChildren<CarouselItem>(true))
            {
                // Items that already have a scaler are skipped, which stops a second pass from
                // adding another. Items with no children are skipped too, because GetChild(0)
                // below would throw.
                if (item.GetComponent<MainScreenScalerAndAnimator>() != null || item.transform.childCount == 0)
                    continue;
                MainScreenScalerAndAnimator scaler = item.gameObject.AddComponent<MainScreenScalerAndAnimator>();
                // The spread is one item width, the carousel's own spacing.
                scaler._Spread = start._CarouselHandler._ItemWidth;
                scaler._MinScale = 0.8f;
                scaler._MaxScale = 1;
                Transform figure = item.transform.GetChild(0);
                // The first child is taken as the figure; its Animator is reused when it has one,
                // and one is added when it does not.
                scaler._Anim = figure.GetComponent<Animator>() ?? figure.gameObject.AddComponent<Animator>();
            }
        }
        start._DailyRewardsHandler = daily;
        // A day's character tried from this screen runs on the level data's trial start, as the
        // store's try does.
        TryMe tryMe = Game.GetComponent<TryMe>();
        // A start name already set on TryMe is kept; only an empty one falls back to start_trial.
        if (string.IsNullOrEmpty(tryMe._TrialModeStartTerrain))
            tryMe._TrialModeStartTerrain = "start_trial";
        // AddListener adds to any listeners the button already has; it does not replace them.
        Game.GetComponent<TransitionHandler>()._DailyReward.GetComponent<Button>().onClick.AddListener(() => daily.ShowDailyRewards());
    }

    // The tutorial's overlay, its HUD hooks and the reminder it schedules.
    static void BuildTutorial()
    {
        TutorialModeManager tutorial = DailyService<TutorialModeManager>();
        // There are two tutorial text lines.
        tutorial._TutorialText = new[] { "Tap to jump over the rock", "Tap again in the air to jump twice" };
        // The level data's tutorial pieces in play order: the run-in, then one piece a mission (jump,
        // thalis, letters, fire), the fire piece once for each of its two fires, and the closing piece.
        tutorial._TutorialTerrainName = new[] { "tutorial_0", "tutorial_1", "tutorial_2", "tutorial_3", "tutorial_4", "tutorial_4", "tutorial_5" };
        tutorial._ReturningUsersTerrainStart = 2;
        tutorial._PlayerSpawnPosition = Player.GetComponent<PlayerController>()._InitialVirtualSpacePosition;
        // Four missions with counts of 1, 3, 5 and 2; the letters mission has no completion text
        // set here.
        tutorial._Missions = new[]
        {
            new TutorialMissionInfo { _Type = TutorialMissionEvent.Perform_Jump, _Count = 1, _MissionText = "Jump over $C rock", _MissionCompleteText = "Well jumped!" },
            new TutorialMissionInfo { _Type = TutorialMissionEvent.Collect_Thalis, _Count = 3, _MissionText = "Collect $C thalis", _MissionCompleteText = "All thalis collected!" },
            new TutorialMissionInfo { _Type = TutorialMissionEvent.Collect_Word, _Count = 5, _MissionText = "Collect the letters" },
            new TutorialMissionInfo { _Type = TutorialMissionEvent.Flaming_Thalis, _Count = 2, _MissionText = "Jump the fire and take $C thalis", _MissionCompleteText = "Fire beaten!" },
        };

        // The HUD helper lives on the HUD, whose children the tutorial hides and restores; the
        // tutorial finds the HUD's MissionsPanel, WordsList and JumpButton as its direct children.
        Transform words = Hud.transform.Find("MissionsPanel/WordsList");
        // When that path does not exist, Find returns null and the move is skipped. SetParent with
        // false keeps the list's local position, rotation and scale under the HUD.
        if (words != null)
            words.SetParent(Hud.transform, false);
        GameHUDHelper hudHelper = Hud.AddComponent<GameHUDHelper>();
        GameObject jump = Make("JumpButton", Hud, typeof(RectTransform), typeof(Image), typeof(Animator));
        hudHelper._ButtonHandlerRef = jump.AddComponent<JumpButtonHandler>();
        // The jump button's handler drives one image, the button's own.
        hudHelper._ButtonHandlerRef._Image = new[] { jump.GetComponent<Image>() };

        GameObject ui = Make("TutorialUI", Canvas, typeof(RectTransform));
        tutorial._TutorialUI = ui;
        TutorialUIReferenceHandler refs = ui.AddComponent<TutorialUIReferenceHandler>();
        refs._TutorialTextPanel = Make("TutorialTextPanel", ui, typeof(RectTransform));
        DailyText("TutorialText", refs._TutorialTextPanel);
        refs._TutorialTextPanel.SetActive(false);
        // The mission text field holds the Text's own object, which sits inside a holder, not the
        // holder itself.
        refs._TutorialMissionTextPanel = DailyText("TutorialMissionText", Make("TutorialMissionHolder", ui, typeof(RectTransform))).gameObject;
        refs._TutorialPlayerDiePopup = Make("TutorialPlayerDiePopup", ui, typeof(RectTransform));
        refs._TutorialPlayerDiePopup.SetActive(false);
        refs._JumpTutorialPopupPanel = Make("JumpTutorialPopup", ui, typeof(RectTransform));
        refs._JumpTutorialTitleText = DailyText("JumpTutorialTitle", refs._JumpTutorialPopupPanel);
        refs._JumpTutorialPopupUIButton = MakeButton("JumpTutorialOkButton", refs._JumpTutorialPopupPanel, () => refs.OnJumpPopupOkayClicked());
        refs._JumpTutorialPopupPanel.SetActive(false);
        refs._TutorialCompletePopup = Make("TutorialCompletePopup", ui, typeof(RectTransform));
        refs._TutorialCompletePopup.SetActive(false);
        refs._TheFinger = Make("TutorialFinger", ui, typeof(RectTransform), typeof(Image));
        // The finger is shared: its animation looks to the HUD helper, and the jump button handler
        // holds the same finger.
        refs._TheFinger.AddComponent<TutorialButtonFingerAnimHandler>()._GameHUDHelper = hudHelper;
        refs._TheFinger.SetActive(false);
        hudHelper._ButtonHandlerRef._Finger = refs._TheFinger;
        // The tutorial UI is hidden only after every part of it exists.
        ui.SetActive(false);

        // The level data's tutorial triggers: a tall strip across the slope that the player runs through.
        GameObject trigger = Prefabs.transform.Find(SpawnableObjectType.TutorialTrigger.ToString()).gameObject;
        // The trigger box is 2 wide and 60 tall.
        BoxCollider2D strip = trigger.AddComponent<BoxCollider2D>();
        strip.isTrigger = true;
        strip.size = new Vector2(2, 60);
        trigger.AddComponent<TutorialTrigger>();

        // The reminder scheduler sits on the tutorial manager's own object.
        TutorialNotificationScheduler reminder = tutorial.gameObject.AddComponent<TutorialNotificationScheduler>();
        reminder._TutorialNotificationTitle = "Bheem is waiting for you";
        reminder._TutorialNotificationBody = "Finish the tutorial and start your adventure";
        reminder._TutorialNotificationButtonCopy = "Play now";
    }

    // The version check, its reminder, and the update popup the main screen may show.
    static void BuildVersionUpdate()
    {
        // Only the reminder's title, body and button text are set on the version manager.
        VersionUpdateManager version = DailyService<VersionUpdateManager>();
        version._UpdateNotificationTitle = "A new version is out";
        version._UpdateNotificationBody = "Update the game for new adventures";
        version._UpdateNotificationButtonCopy = "Update";

        GameObject holder = Make("UpdatePrompt", Canvas);
        UpdatePopUpController update = holder.AddComponent<UpdatePopUpController>();
        // The popup is a separate object under the Canvas, beside the holder, not inside it; it
        // starts hidden.
        update._UpdatePopUpCanvas = Make("UpdatePopUp", Canvas, typeof(RectTransform));
        update._PopUpImage = Make("Banner", update._UpdatePopUpCanvas).AddComponent<Image>();
        MakeButton("UpdateAppButton", update._UpdatePopUpCanvas, () => update.UpdateApp());
        MakeButton("UpdateCloseButton", update._UpdatePopUpCanvas, () => update.CloseUpdatePopUp());
        update._UpdatePopUpCanvas.SetActive(false);
        MainScreenPopUpHandler popups = holder.AddComponent<MainScreenPopUpHandler>();
        // The only main-screen popup is the holder itself, with priority 1 and probability 1. The
        // call below uses Invoke to run MaybeShowPopUp once, TitleIntroSeconds (3) after the
        // build.
        popups._PopUpOnMainScreen = new[] { new PopUpHandler { _PopUp = holder, _Priority = 1, _Probablity = 1 } };
        // The title's intro animation ends with an event that offers the main screen's popups; no
        // animation plays here, so the scene sends it when the intro would end.
        popups.Invoke("MaybeShowPopUp", TitleIntroSeconds);
    }
}
