// The part of the main scene for social and the selfie head.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class MainScene
{
    /// <summary>
    /// Runs the five social builders. Each builder reads its controllers from the scene with
    /// FindObjectOfType, which returns null when none exists. So every controller named below must
    /// already be in the scene, or the builder throws on its first field write.
    /// </summary>
    static void BuildSocial()
    {
        BuildFacebook();
        BuildLeaderboardAndBeatFriend();
        BuildSharing();
        BuildRateApp();
        BuildBobble();
    }

    /// <summary>
    /// Builds the object through Make and deactivates it before returning. Every popup and screen
    /// made this way starts hidden, and its controller decides when to show it.
    /// </summary>
    static GameObject SocialHidden(string name, GameObject parent, params Type[] components)
    {
        GameObject go = Make(name, parent, components);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Puts a UI Text on a new child and returns the Text, not the object. The text itself is set
    /// by the caller or left to the controller that receives it.
    /// </summary>
    static Text SocialLabel(string name, GameObject parent)
    {
        return Make(name, parent).AddComponent<Text>();
    }

    /// <summary>
    /// Fills in the Facebook handler and popup controller that are already in the scene. Both
    /// lookups must find an object, or the first field write throws.
    /// </summary>
    static void BuildFacebook()
    {
        FBHandler fb = Object.FindObjectOfType<FBHandler>();
        FBPopUpController popups = Object.FindObjectOfType<FBPopUpController>();
        // The handler is given the popup controller's GameObject, not the component.
        fb._FBPopUpController = popups.gameObject;
        // Ten matches the ten leaderboard rows built in BuildLeaderboardAndBeatFriend.
        fb._RosterSize = 10;
        fb._LeaderboardUpdateInterval = 10;
        // Turns six (name, score) tuples into score entries. Each userID is "default-" plus the
        // name in lower case, so a name "Abc" with score 60 gives userID "default-abc". The IDs
        // stay distinct only while no two names differ just by case.
        fb._DefaultScoreEntries = new[] { ("Kalia", 2500), ("Raju", 1200), ("Chutki", 800), ("Jaggu", 400), ("Dholu", 150), ("Bholu", 60) }
            .Select(e => new FBHandler.ScoreEntry { name = e.Item1, score = e.Item2, userID = "default-" + e.Item1.ToLowerInvariant() }).ToArray();

        // The login popup, and what follows a login: success (with the character it grants), failure, invites.
        GameObject login = SocialHidden("FBLoginPopUp", popups.gameObject);
        // The controller keeps this reference to show and hide the login popup. The popup's
        // children are made after this assignment.
        popups._LoginPopUp = login;
        // The animated puppet is an empty child here; nothing is added to it.
        popups._AnimatedPuppet = Make("AnimatedPuppet", login);
        // The buttons call the popup controller through lambdas that capture it. A click runs
        // whatever method the controller has at that moment.
        MakeButton("FBLoginPopUpLoginButton", login, () => popups.LogInToFB());
        MakeButton("FBLoginPopUpCloseButton", login, () => popups.CloseLoginPopUp());
        // The loading overlay is a sibling of the popups, not a child of one, so it can show
        // whichever popup is open.
        popups._LoadingOverlay = SocialHidden("FBLoadingOverlay", popups.gameObject);
        GameObject success = SocialHidden("FBLoginSuccessPopUp", popups.gameObject);
        popups._LoginSuccessPopUp = success;
        // The success popup's image slot is a new child carrying an Image. The controller gets the
        // GameObject, not the Image.
        popups._SwamijiImage = Make("SwamijiImage", success, typeof(Image));
        // The OK button's label is a Text child named "Text" under the button's object. The
        // controller gets that Text, so it can change the button's wording.
        popups._ButtonText = SocialLabel("Text", MakeButton("FBLoginSuccessOKButton", success, () => popups.CloseLoginSuccessPopUp()).gameObject);
        GameObject failed = SocialHidden("FBLoginFailedPopUp", popups.gameObject);
        popups._LoginFailedPopUp = failed;
        MakeButton("FBLoginFailedCloseButton", failed, () => popups.CloseLoginFailedPopUp());
        // The invite popup holds two buttons: one starts the invite and one closes the popup.
        GameObject invite = SocialHidden("FBInvitePopUp", popups.gameObject);
        popups._InvitePopUp = invite;
        MakeButton("FBInviteFriendsButton", invite, () => popups.InviteFriends());
        MakeButton("FBInvitePopUpCloseButton", invite, () => popups.CloseInvitePopUp());
        // The invite message sits on the invites handler, a separate object found by type, not on
        // the popup controller.
        Object.FindObjectOfType<FBInvitesHandler>()._InviteMessage = "Come and run with me!";

        // The older login popup, on the handler's own object: its login button is on the game-over screen (whose buttons wait
        // meanwhile), and it opens over that screen with the result.
        FBLoginPopupController result = fb.gameObject.AddComponent<FBLoginPopupController>();
        // This button sits on the game-over screen, but its click goes to the controller added to
        // the Facebook handler's object.
        MakeButton("GameOverFBLoginButton", GameOverScreen, () => result.LoginToFBFromUI());
        // The loading panel and the result popup are both hidden children of the game-over screen.
        result._LoadingPanel = SocialHidden("FBLoginLoadingPanel", GameOverScreen);
        result._FBLoginPopUp = SocialHidden("FBLoginResultPopup", GameOverScreen);
        // The title, body, middle text and button label are separate Texts. The controller fills
        // them from the success or failure strings set just below.
        result._PopUpTitle = SocialLabel("Title", result._FBLoginPopUp);
        result._PopUpBody = SocialLabel("Body", result._FBLoginPopUp);
        result._PopUpMiddleText = SocialLabel("Middle", result._FBLoginPopUp);
        result._PopUpButtonText = SocialLabel("Text", MakeButton("FBLoginResultCloseButton", result._FBLoginPopUp, () => result.ClosePopUp()).gameObject);
        (result._LoginSuccessTitleText, result._LoginSuccessBodyText, result._LoginSuccessButtonText) = ("LOGGED IN!", "1000 laddoos are yours.", "OK");
        (result._LoginFailTitleText, result._LoginFailBodyText, result._LoginFailButtonText) = ("OOPS!", "Could not log in to Facebook.", "OK");

        // The game-over cards (a tap on the card is a notification click): Facebook's asks to log in,
        // or to invite once logged in; the bobble's starts the selfie head; the update's opens the store.
        // The card's handler listens to every card's click, so it lives on its card only.
        NotificationHandler notifications = Object.FindObjectOfType<NotificationHandler>();
        // Components added here go on the object the notification handler returns for this type,
        // so they travel with that card.
        GameObject fbCard = notifications.GetPrefabForNotificationType(NotificationType.FACEBOOK);
        FBNotificationHandler card = fbCard.AddComponent<FBNotificationHandler>();
        // These are two empty children the card's handler switches between.
        card._FBLogin = Make("FBCardLogin", fbCard);
        card._FBInvite = Make("FBCardInvite", fbCard);
        // The card that announces a reward: its text takes the amount and what it is.
        SocialLabel("Text", notifications.GetPrefabForNotificationType(NotificationType.VIDEO_WATCHED)).text = "You got {0} {1}!";
        // The bobble and app-update cards each get just one component. Their launch behaviour
        // comes from that component alone.
        notifications.GetPrefabForNotificationType(NotificationType.BOBBLE).AddComponent<BobbleLauncher>();
        notifications.GetPrefabForNotificationType(NotificationType.APP_UPDATE).AddComponent<JumpToAppStore>();
    }

    /// <summary>
    /// Builds the leaderboard's rows and login buttons, then the beat-a-friend screen and its share
    /// buttons.
    /// </summary>
    static void BuildLeaderboardAndBeatFriend()
    {
        // The friends' leaderboard on the game-over screen: ten rows, "ForMe" first in each.
        LeaderBoardUIController board = Object.FindObjectOfType<LeaderBoardUIController>();
        // The loop below reads _RosterSize, so changing this number changes how many rows are
        // built. The Facebook handler's roster size is set separately.
        board._RosterSize = 10;
        GameObject holder = Make("Leaderboard", GameOverScreen, typeof(RectTransform));
        // The ScrollRect goes on the holder, and the rows are built under a separate content
        // child.
        board._RosterScrollParent = holder.AddComponent<ScrollRect>();
        board._RosterContentParent = Make("RosterContent", holder, typeof(RectTransform));
        // Each row is named by its index, Item0 to Item9 for ten. Its children keep the names the
        // rows use: ForMe with MyPic, naam, photumask with photu, and escore.
        for (int i = 0; i < board._RosterSize; i++)
        {
            GameObject row = Make("Item" + i, board._RosterContentParent, typeof(RectTransform));
            Make("MyPic", Make("ForMe", row), typeof(Image));
            SocialLabel("naam", row);
            Make("photu", Make("photumask", row), typeof(Image));
            SocialLabel("escore", row);
        }
        // Each chained assignment returns the button, so the leaderboard and the game-over manager
        // hold the same Button instance for login and for invite.
        GameOverManager gameOver = Object.FindObjectOfType<GameOverManager>();
        board._FBLoginButton = gameOver._FBLoginButton = MakeButton("LeaderboardLoginButton", holder, () => board.OnClickFBLogin());
        board._FBInviteButton = gameOver._FBInviteButton = MakeButton("LeaderboardInviteButton", holder, () => board.OnClickFBInvite());

        // The beat-a-friend screen, between the run and the game-over screen.
        BeatFriendController beat = Object.FindObjectOfType<BeatFriendController>();
        // The detector is added on the beat-friend controller's own object, next to it.
        beat.gameObject.AddComponent<BeatFriendDetector>();
        // The screen is a hidden child of the controller's object, and every label and picture
        // below goes under it.
        GameObject screen = SocialHidden("BeatFriendScreen", beat.gameObject);
        beat._BeatFriendScreen = screen;
        // The title holds one placeholder and the description holds two, {0} and {1}.
        beat._ContentTitle = "I just beat {0}!";
        beat._ContentDescription = "I beat {0} with a score of {1}. Can you beat me?";
        (beat._MyName, beat._MyScore, beat._MyFriendsName, beat._MyFriendsScore) = (SocialLabel("MyName", screen), SocialLabel("MyScore", screen), SocialLabel("FriendsName", screen), SocialLabel("FriendsScore", screen));
        // Both pictures are bare children with an Image, and the controller gets the Image
        // components.
        beat._MyPic = Make("MyPic", screen).AddComponent<Image>();
        beat._MyFriendsPic = Make("FriendsPic", screen).AddComponent<Image>();
        // The share handler is a separate object. Its two buttons are built on the beat-friend
        // screen but call the beat-friend controller.
        FBShareHandler share = Object.FindObjectOfType<FBShareHandler>();
        // Application.identifier is the app's package identifier at runtime, so the link follows
        // whatever build it runs in.
        share.shareURL = "https://play.google.com/store/apps/details?id=" + Application.identifier;
        share._ShareButton = MakeButton("BeatFriendShareButton", screen, () => beat.Share()).gameObject;
        share._ContinueButton = MakeButton("BeatFriendContinueButton", screen, () => beat.ContinueToGameOver()).gameObject;
    }

    /// <summary>
    /// Sets the WhatsApp share texts and rank-up buttons. It then builds the two share-picture
    /// generators and the table of rank-up pictures.
    /// </summary>
    static void BuildSharing()
    {
        SocialSharingManager sharing = Object.FindObjectOfType<SocialSharingManager>();
        // The WhatsApp sharer is added to the sharing manager's object.
        WhatsappShare whatsapp = sharing.gameObject.AddComponent<WhatsappShare>();
        // Both texts end with the same store link, and the rank-up text keeps a {0} placeholder.
        whatsapp._ShareTextForBobble = "Look at me! Make your own bobble head: https://play.google.com/store/apps/details?id=" + Application.identifier;
        whatsapp._ShareTextForRankUp = "I reached rank {0}! https://play.google.com/store/apps/details?id=" + Application.identifier;

        // The rank-up screen's buttons (the screen and its share button are the run's part).
        RankUpScene rankUp = Object.FindObjectOfType<RankUpScene>();
        // These buttons belong to the rank-up screen. Each one is linked only when it exists, so a
        // missing one leaves its share field unset instead of throwing.
        if (rankUp._Share != null)
            whatsapp._ShareRankUp = rankUp._Share.gameObject;
        if (rankUp._GetThis != null)
            whatsapp._GetThisRankUp = rankUp._GetThis.gameObject;

        // The share pictures, each drawn by a camera of its own: the bobble head, and a rank-up's reward.
        ShareImageGenerator bobbleImage = Object.FindObjectOfType<ShareImageGenerator>();
        // The bobble boy and girl are sibling SpriteRenderers under a single Avatar child.
        GameObject avatar = Make("Avatar", bobbleImage.gameObject);
        bobbleImage._BobbleBoy = Make("BobbleBoy", avatar, typeof(SpriteRenderer));
        bobbleImage._BobbleGirl = Make("BobbleGirl", avatar, typeof(SpriteRenderer));
        // The share camera sits on an inactive object, so Unity does not draw with it every frame.
        // The generator gets the Camera component.
        bobbleImage._CamRef = SocialHidden("ShareCamera", bobbleImage.gameObject, typeof(Camera)).GetComponent<Camera>();
        // The chained assignment makes the picture square, 512 by 512.
        bobbleImage._ImgWidth = bobbleImage._ImgHeight = 512;
        ShareImageGeneratorForRankUp rankUpImage = Object.FindObjectOfType<ShareImageGeneratorForRankUp>();
        // The background is handed over as a GameObject, and the unlocked picture as its Image.
        rankUpImage._BG = Make("BG", rankUpImage.gameObject, typeof(Image));
        rankUpImage._UnlockedImage = Make("UnlockedImage", rankUpImage.gameObject).AddComponent<Image>();
        rankUpImage._CamRef = SocialHidden("ShareCamera", rankUpImage.gameObject, typeof(Camera)).GetComponent<Camera>();
        rankUpImage._ImgWidth = rankUpImage._ImgHeight = 512;
        // One sprite from a new 64 by 64 texture is shared by every entry below.
        Sprite picture = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), Vector2.zero);
        // Builds one entry per character except NONE, with no mount. It then adds one entry per
        // mount except None for each MountUpgradeType value, with no character. With four mounts
        // besides None and two upgrade values, there would be eight mount entries. Character
        // entries leave _Upgrade at its default.
        rankUpImage._RankUpImages = Enum.GetValues(typeof(PlayableCharacter)).Cast<PlayableCharacter>().Where(c => c != PlayableCharacter.NONE)
            .Select(c => new RankUpImagesForWhatsapp { _Character = c, _Mount = MountType.None, _Image = picture })
            .Concat(Enum.GetValues(typeof(MountType)).Cast<MountType>().Where(m => m != MountType.None).SelectMany(m => Enum.GetValues(typeof(MountUpgradeType)).Cast<MountUpgradeType>()
                .Select(u => new RankUpImagesForWhatsapp { _Character = PlayableCharacter.NONE, _Mount = m, _Upgrade = u, _Image = picture })))
            .ToArray();
    }

    /// <summary>
    /// Builds the rate-app popup: a no-star panel, a five-star panel with animated stars, and two
    /// buttons.
    /// </summary>
    static void BuildRateApp()
    {
        RateAppController rate = Object.FindObjectOfType<RateAppController>();
        // These are the controller's rank and count thresholds.
        rate._MinRankForRate = 1;
        rate._MinCountForNoStar = 2;
        // The popup is hidden, and both star panels and both buttons are its children.
        GameObject popup = SocialHidden("RateAppPopup", rate.gameObject);
        rate._RatePopUp = popup;
        // SlideIn is an Animator child that no field keeps.
        Make("SlideIn", popup, typeof(Animator));
        rate._Photo = Make("Photo", popup).AddComponent<Image>();
        // The no-star and five-star panels each carry an Animator and get their own two images and
        // ContextText label.
        GameObject noStar = Make("RateAppNoStar", popup, typeof(Animator));
        rate._RateAppNoStar = noStar;
        (rate._SRK, rate._Bhai) = (Make("SRK", noStar, typeof(Image)), Make("Bhai", noStar, typeof(Image)));
        rate._ContextText = SocialLabel("ContextText", noStar);
        GameObject fiveStar = Make("RateAppFiveStar", popup, typeof(Animator));
        rate._RateAppFiveStar = fiveStar;
        (rate._SRK5Star, rate._Bhai5Star) = (Make("SRK", fiveStar, typeof(Image)), Make("Bhai", fiveStar, typeof(Image)));
        rate._ContextText5Star = SocialLabel("ContextText", fiveStar);
        // The seven star images are children of Stars, which holds the animator. Only the animator
        // is handed to the controller.
        GameObject stars = Make("Stars", fiveStar);
        rate._StarAnimator = stars.AddComponent<Animator>();
        foreach (string star in new[] { "Star1", "Star2", "Star3", "Star4", "Star5", "Sad", "Happy" })
            Make(star, stars, typeof(Image));
        // The controller keeps the buttons' GameObjects, not the Button components.
        rate._CloseButton = MakeButton("RateCloseButton", popup, () => rate.CloseRatePopUp()).gameObject;
        rate._RateMeButton = MakeButton("RateMeButton", popup, () => rate.RateMeOnClick()).gameObject;
    }

    /// <summary>
    /// Builds the selfie-head flow under the bobble script's object. It covers the guide, selfie,
    /// gallery, loading, retry, end and permission screens, each hidden at first. It then adds the
    /// bobble rigs to the player.
    /// </summary>
    static void BuildBobble()
    {
        MainBobbleScript bobble = Object.FindObjectOfType<MainBobbleScript>();
        GameObject root = bobble.gameObject;

        // The guide, with the ways to a photo.
        GameObject guide = SocialHidden("BobbleDosAndDontsScreen", root);
        bobble._DosAndDontsScreen = guide;
        // Only the selfie button is kept by the script. The gallery and back buttons are reached
        // just through their click lambdas.
        bobble._SelfieButton = MakeButton("BobbleSelfieButton", guide, () => bobble.SwitchToTakeSelfie());
        MakeButton("BobbleGalleryButton", guide, () => bobble.SwitchToChooseFromGallery());
        MakeButton("BobbleGuideBackButton", guide, () => bobble.BackButtonPessed());

        // The selfie screen: the camera's preview and the snap button (its helper listens to it).
        GameObject selfie = SocialHidden("BobbleSelfieScreen", root);
        bobble._TakeSelfie = selfie;
        // The snap button is built from an Image and a Button, not through MakeButton, so no click
        // listener is wired here.
        SelfieHelper selfieHelper = selfie.AddComponent<SelfieHelper>();
        selfieHelper._CameraPreview = Make("CameraPreview", selfie).AddComponent<RawImage>();
        selfieHelper._SnapButton = Make("BobbleSnapButton", selfie, typeof(Image)).AddComponent<Button>();
        // The rotation handler turns only the snap button's transform, at a speed of 360.
        RotationAnimationHandler rotation = selfie.AddComponent<RotationAnimationHandler>();
        rotation.targets = new[] { selfieHelper._SnapButton.transform };
        rotation._Speed = 360;
        MakeButton("BobbleSelfieGalleryButton", selfie, () => bobble.SwitchToChooseFromGallery());

        // The gallery screen: the picked photo, dragged under the crop frame, and the crop button (its helper listens to it).
        GameObject gallery = SocialHidden("BobbleGalleryScreen", root);
        bobble._ChooseFromGallery = gallery;
        // The photo's RawImage goes to the gallery helper. The drag component on the same object
        // goes to the bobble script.
        GalleryHelper galleryHelper = gallery.AddComponent<GalleryHelper>();
        galleryHelper._Photo = Make("Photo", gallery, typeof(RectTransform)).AddComponent<RawImage>();
        bobble._MoveWithMouse = galleryHelper._Photo.gameObject.AddComponent<MoveWithMouse>();
        galleryHelper._CropButton = Make("BobbleCropButton", gallery, typeof(Image)).AddComponent<Button>();

        // The loading screen is hidden and has no children here.
        bobble._LoadingScreen = SocialHidden("BobbleLoadingScreen", root);
        GameObject tryAgain = SocialHidden("BobbleTryAgainScreen", root);
        bobble._TryAgainScreen = tryAgain;
        // The try-again screen holds the error text the script writes into, and one retry button.
        bobble._ErrorText = SocialLabel("ErrorText", tryAgain);
        MakeButton("BobbleTryAgainButton", tryAgain, () => bobble.TryAgainButtonClick());

        // The end screen: the new head, continue with it, share it, or take another.
        GameObject end = SocialHidden("BobbleEndScreen", root);
        bobble._TheEnd = end;
        // The chooser's male and female Images are children of the chooser's own object.
        bobble._EndScreenBobble1 = Make("EndScreenBobble", end).AddComponent<BobblePrefabChooser>();
        bobble._EndScreenBobble1._Male = Make("Male", bobble._EndScreenBobble1.gameObject, typeof(Image));
        bobble._EndScreenBobble1._Female = Make("Female", bobble._EndScreenBobble1.gameObject, typeof(Image));
        // The end screen's three buttons continue with the new head, share it, or change the
        // picture.
        MakeButton("BobbleContinueButton", end, () => bobble.SetCurrentCharacterToBobble());
        MakeButton("BobbleShareButton", end, () => bobble.ShareBobble());
        MakeButton("BobbleChangePictureButton", end, () => bobble.ChangePicture());

        // The camera permission's popups: why it is needed, and the way to the phone's settings.
        GameObject explanation = SocialHidden("BobbleExplanationPopup", root);
        // Both permission popups are hidden children of the bobble object, each with two buttons.
        bobble._ExplanationPopUp = explanation;
        MakeButton("BobbleExplanationRetryButton", explanation, () => bobble.TryAgainOnExplanation());
        MakeButton("BobbleExplanationCloseButton", explanation, () => bobble.CloseExplanationPopUp());
        GameObject noPermission = SocialHidden("BobbleNoPermissionPopup", root);
        bobble._NoPermissionPopUp = noPermission;
        MakeButton("BobbleOpenSettingsButton", noPermission, () => bobble.OpenSettingsFromNoPermissionPopUp());
        MakeButton("BobbleNoPermissionCloseButton", noPermission, () => bobble.CloseNoPermissionPopUp());

        // The bobble character's two rigs, a boy's and a girl's, each with the saved head on it; shown when chosen.
        CharacterSwitcher characters = Player.GetComponent<CharacterSwitcher>();
        (characters._BobbleBoyCharacter, characters._BobbleGirlCharacter) = (BobbleRig("BobbleBoy"), BobbleRig("BobbleGirl"));
    }

    /// <summary>
    /// Builds a bobble rig under the player's Characters child. It returns the character info that
    /// points at the rig's Animator and SpriteRenderer.
    /// </summary>
    static PlayableCharacterInfo BobbleRig(string name)
    {
        // Characters must be a direct child of Player, or Find returns null and reading its
        // gameObject throws. The new holder is made inactive, so the rig stays hidden until it is
        // shown.
        GameObject holder = Make(name + "Rig", Player.transform.Find("Characters").gameObject);
        holder.SetActive(false);
        // The rig is named after the enum member, so BOBBLE.ToString() gives "BOBBLE". It is
        // nested as holder, then Holder, then BOBBLE.
        GameObject rig = Make(PlayableCharacter.BOBBLE.ToString(), Make("Holder", holder), typeof(Animator), typeof(Puppet2D_GlobalControl), typeof(ShaktimaanPPHack), typeof(SpriteRenderer));
        // The head is a child of the rig, with its own SpriteRenderer and a BobbleHeadReplacer.
        Make("BobbleHead", rig, typeof(SpriteRenderer), typeof(BobbleHeadReplacer));
        // _ExtraProps is an empty array, not null, and the rotate point is a new empty child of
        // the rig.
        return new PlayableCharacterInfo
        {
            _CharacterType = PlayableCharacter.BOBBLE, _CharacterName = name, _Animator = rig.GetComponent<Animator>(), _SpriteRenderer = rig.GetComponent<SpriteRenderer>(),
            _RotatePoint = Make("RotatePoint", rig), _ExtraProps = new GameObject[0], _IsPuppetAnimation = true,
        };
    }
}
