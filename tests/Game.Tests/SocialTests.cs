/*
 * Exercises the game's social features from the start scene with its services replaced: FBStandIn
 * for Facebook login and scores, PhoneApps for shares and opened apps, BobbleSDK for the selfie
 * head, PlayGamesPlatform, and Phone for the camera. The constructor and Dispose reset these and a
 * few private statics through reflection, so flags one test sets do not carry into the next. Tests
 * set flags, scores or files before Start, then drive the screens with a Click that also requires
 * the button to be interactable. The friends' leaderboard is read from its first ten roster rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BobbleAI;
using Facebook.Unity;
using Game.SimpleEventSystem;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Facebook, friends' leaderboard, beat-a-friend, sharing, Google Play Games, rate the app and the
// selfie head, from the start's scene.
public class SocialTests : Scene, IDisposable
{
    public SocialTests()
    {
        ResetStandIns();
        // Statics that outlive a scene: the review flag, cached once per process as in one install of
        // the game, and the live head displays, which a scene's unload would deregister.
        typeof(RateAppController).GetField("_ReviewInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(BobbleHeadReplacer).GetField("_InstanceCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        ForgetSelectedCharacter();
        foreach (GameEvents e in Enum.GetValues(typeof(GameEvents)))
            SimpleEventManager.DeRegisterForEvent(e, null);
    }

    public new void Dispose()
    {
        ResetStandIns();
        ForgetSelectedCharacter();
        base.Dispose();
    }

    static void ResetStandIns()
    {
        FBStandIn.Reset();
        PhoneApps.Reset();
        BobbleSDK.Reset();
        PlayGamesPlatform.Reset();
        Phone.RefusesCamera = false;
        Phone.CameraPermissionGranted = false;
    }

    // The store's cached choice of character, which its Awake does not clear.
    static void ForgetSelectedCharacter()
    {
        typeof(NewStoreManager).GetField("_IsSelectedPlayableCharacterInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    static void Click(string name)
    {
        // Unlike Scene.Click this also requires interactable, so a locked button is never clicked;
        // First throws when no button matches, which fails the test.
        Object.FindObjectsOfType<Button>().First(b => b.name == name && b.isActiveAndEnabled && b.interactable).onClick.Invoke();
        EngineLoop.Frame();
    }

    // A returning player: the tutorial is done and a language was picked.
    static void Start()
    {
        ReturningPlayer();
        MainScene.Load();
        RunFor(1f);
    }

    // Settings, then its Facebook button; the login popup asks first while the login character is still to be had.
    static void FacebookFromSettings()
    {
        Click("SettingsButton");
        RunFor(0.5f);
        Click("MoreSettingsButton");
        Click("FBLoginButton");
        if (Active("FBLoginPopUp"))
            Click("FBLoginPopUpLoginButton");
        RunFor(1f);
    }

    // Plays a run to its game over; with revive, every revive that the gangajal pays for is taken.
    // The last letter's video offer is declined.
    static int PlayToGameOver(string playButton, bool revive = false)
    {
        Click(playButton);
        // The loop is bounded by 240 seconds of frames; on each frame it takes a revive only when
        // asked and paid for, and always closes the letter offer.
        for (int i = 0; i < 240 / EngineLoop.FixedDelta && !Active("GameOverScreen"); i++)
        {
            EngineLoop.Frame();
            if (revive && Active("ReviveButton") && GangajalManager.GetTotalGangajal() > 0)
                Click("ReviveButton");
            if (Active("LCCloseButton"))
                Click("LCCloseButton");
        }
        Assert.True(Active("GameOverScreen"));
        // The score returned is the one standing when the game over screen shows.
        return ScoreManager.GetInstance().GetScore();
    }

    static string[] Rows(Func<Transform, string> column)
    {
        Transform roster = Object.FindObjectOfType<LeaderBoardUIController>()._RosterContentParent.transform;
        // Rows are the children Item0 to Item9, kept in that order and only when active, so empty
        // rows are left out; column maps each row to a string.
        return Enumerable.Range(0, 10).Select(i => roster.Find("Item" + i)).Where(row => row.gameObject.activeSelf).Select(column).ToArray();
    }

    static string RowText(Transform row, string child)
    {
        return row.Find(child).GetComponent<Text>().text;
    }

    [Fact]
    public void FacebookLoginFromSettingsGrantsTheLoginCharacterOnce()
    {
        Start();
        FacebookFromSettings();
        Assert.True(FB.IsLoggedIn);
        Assert.True(Active("FBLoginSuccessPopUp") && Active("SwamijiImage"));
        // The grant both buys TRON_BHEEM and selects it.
        Assert.True(NewStoreManager.IsPlayableCharacterPurchased(PlayableCharacter.TRON_BHEEM));
        Assert.Equal(PlayableCharacter.TRON_BHEEM, NewStoreManager.GetSelectedPlayableCharacter());
        Click("FBLoginSuccessOKButton");

        // Log out, pick another character, log in again: no second grant.
        Click("MoreSettingsButton");
        // Clicking the same button while logged in logs out.
        Click("FBLoginButton");
        Assert.False(FB.IsLoggedIn);
        // BARFILA_BHEEM is given status 3 and selected, so the check can see whether a second
        // login switches the choice back.
        NewStoreManager.SetPlayableCharacterStatus(PlayableCharacter.BARFILA_BHEEM, 3);
        CharacterSwitcher.Instance.SelectCharacter(PlayableCharacter.BARFILA_BHEEM, true);
        FacebookFromSettings();
        Assert.True(FB.IsLoggedIn && Active("FBLoginSuccessPopUp"));
        // No SwamijiImage on the second success popup: the character is granted only once, and the
        // selection stays BARFILA_BHEEM.
        Assert.False(Active("SwamijiImage"));
        Assert.Equal(PlayableCharacter.BARFILA_BHEEM, NewStoreManager.GetSelectedPlayableCharacter());
    }

    [Fact]
    public void ARefusedFacebookLoginShowsTheFailureAndGrantsNothing()
    {
        // Set before Start so that the login fails; ResetStandIns clears it afterwards.
        FBStandIn.DeclinesPublish = true;
        Start();
        FacebookFromSettings();
        Assert.True(Active("FBLoginFailedPopUp"));
        Assert.False(Active("FBLoginSuccessPopUp"));
        Assert.False(NewStoreManager.IsPlayableCharacterPurchased(PlayableCharacter.TRON_BHEEM));
    }

    [Fact]
    public void TheLeaderboardListsFriendsAndDefaultsHighestFirst()
    {
        // Two friends come from FBStandIn; Kalia, Raju, Chutki, Jaggu, Dholu and Bholu are the
        // scene's own.
        FBStandIn.SetScore("2001", "Indumati Devi", 3000);
        FBStandIn.SetScore("2002", "Kirmada Raja", 100);
        Start();
        FacebookFromSettings();
        // The friends' scores come in on the background queue.
        RunUntil(() => Rows(row => RowText(row, "naam"))[0] == "Indumati", 5f);
        string[] names = Rows(row => RowText(row, "naam"));
        long[] scores = Rows(row => RowText(row, "escore")).Select(long.Parse).ToArray();
        // Indumati at 3000 tops the list and Kirmada at 100 sits seventh, nine rows in all.
        Assert.Equal(new[] { "Indumati", "Kalia", "Raju", "Chutki", "Jaggu", "Dholu", "Kirmada", "Bholu", "Local" }, names);
        // Comparing the scores with their own descending sort checks the order without fixing the
        // values.
        Assert.Equal(scores.OrderByDescending(s => s), scores);
        // My own row, the last here, is the only one marked as mine; the tenth row stays empty.
        Assert.Equal(new[] { false, false, false, false, false, false, false, false, true }, Rows(row => row.Find("ForMe").gameObject.activeSelf.ToString()).Select(bool.Parse));
    }

    [Fact]
    public void WithMoreFriendsThanRowsThePlayerKeepsTheLastRow()
    {
        // Twelve friends score 5000 to 5011, with ids 300 to 3011.
        for (int i = 0; i < 12; i++)
            FBStandIn.SetScore("30" + i, "Friend" + i, 5000 + i);
        Start();
        FacebookFromSettings();
        // Friend11, at 5011, is the highest and lands in the first row.
        RunUntil(() => Rows(row => RowText(row, "naam"))[0] == "Friend11", 5f);
        string[] names = Rows(row => RowText(row, "naam"));
        Assert.Equal(10, names.Length);
        // Ten rows are shown: nine friends above, and the player's own row in the last one instead
        // of being pushed off.
        Assert.Equal("Me", names[9]);
        Assert.True(Object.FindObjectOfType<LeaderBoardUIController>()._RosterContentParent.transform.Find("Item9/ForMe").gameObject.activeSelf);
    }

    [Fact]
    public void ARunThatBeatsAFriendShowsTheBeatFriendScreen()
    {
        Start();
        int first = PlayToGameOver("PlayButton");
        Assert.False(Active("BeatFriendScreen"));
        // A friend just above the first run, 501 after a run of 500, so the second run must pass
        // it to show the screen.
        FBStandIn.SetScore("4001", "Kirmada Raja", first + 1);
        // The leaderboard's login button on the game over screen logs in and lists the friends.
        Click("LeaderboardLoginButton");
        if (Active("FBLoginPopUp"))
            Click("FBLoginPopUpLoginButton");
        RunUntil(() => Rows(row => RowText(row, "naam")).Contains("Kirmada"), 5f);
        Click("FBLoginSuccessOKButton");

        // Revives are taken this time so the second run can outscore the friend; the message
        // reports both scores if it does not.
        int second = PlayToGameOver("PlayAgainButton", revive: true);
        Assert.True(second > first + 1, "the second run scores " + second + " after " + first);
        // The friend shown is the best one passed: above the old high score, below the new one.
        Assert.True(Active("BeatFriendScreen"));
        Assert.Equal(second.ToString(), GameObject.Find("MyScore").GetComponent<Text>().text);
        int friend = int.Parse(GameObject.Find("FriendsScore").GetComponent<Text>().text);
        // InRange is inclusive: with runs of 500 and 900, any friend from 501 to 899 passes.
        Assert.InRange(friend, first + 1, second - 1);
        Click("BeatFriendShareButton");
        // Single asserts that exactly one share was made; its text names the friend shown.
        Assert.Contains("I just beat " + GameObject.Find("FriendsName").GetComponent<Text>().text, Assert.Single(FBStandIn.Shares));
        Click("BeatFriendContinueButton");
        Assert.False(Active("BeatFriendScreen"));
        Assert.True(Active("GameOverScreen"));
    }

    // The game-over login popup's reward, and the friends the data folder's file gives.
    [Fact]
    public void TheGameOverLoginPaysItsLaddoosOnceThroughTheRewardCard()
    {
        Start();
        PlayToGameOver("PlayButton");
        // The laddoo total is read after the run, so only the login's reward is counted.
        int laddoos = LaddooController.GetTotalLaddoos();
        Click("GameOverFBLoginButton");
        RunUntil(() => Active("FBLoginResultPopup"), 5f);
        // The reward shows as a VIDEO_WATCHEDCard clone under NotificationPanel.
        Assert.Equal("You got 1000 Laddoos!", GameObject.Find("NotificationPanel/VIDEO_WATCHEDCard(Clone)/Text").GetComponent<Text>().text);
        Assert.Equal(laddoos + 1000, LaddooController.GetTotalLaddoos());
        Click("FBLoginResultCloseButton");

        // A second login from the same button shows the result popup but no card and no more
        // laddoos.
        Click("GameOverFBLoginButton");
        RunUntil(() => Active("FBLoginResultPopup"), 5f);
        Assert.False(Active("VIDEO_WATCHEDCard(Clone)"));
        Assert.Equal(laddoos + 1000, LaddooController.GetTotalLaddoos());
    }

    [Fact]
    public void TheFriendsInTheDataFolderAreListedBeatenAndInvited()
    {
        // Indumati just above the scene's default Jaggu (400), whom the second run passes too.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "facebook-friends.json"), "{\"friends\": [{\"id\": \"2001\", \"name\": \"Indumati Devi\", \"score\": 401},"
            + " {\"id\": \"2002\", \"name\": \"Kirmada Raja\", \"score\": 9000}], \"invitable_friends\": [{\"id\": \"3001\", \"name\": \"Tuntun Mausi\"}]}");
        Start();
        PlayToGameOver("PlayButton");
        Click("LeaderboardLoginButton");
        if (Active("FBLoginPopUp"))
            Click("FBLoginPopUpLoginButton");
        RunUntil(() => Rows(row => RowText(row, "naam")).Contains("Indumati"), 5f);
        string[] rows = Rows(row => RowText(row, "naam") + " " + RowText(row, "escore"));
        Assert.Equal("Kirmada 9000", rows[0]);
        Assert.Contains("Indumati 401", rows);
        Click("FBLoginSuccessOKButton");

        PlayToGameOver("PlayAgainButton", revive: true);
        // Kirmada's 9000 is not passed, so the friend named is Indumati, the best one the run did
        // pass.
        Assert.Equal("Indumati", GameObject.Find("FriendsName").GetComponent<Text>().text);
        Click("BeatFriendContinueButton");
        Click("LeaderboardInviteButton");
        // Logged captures standard output while the invite is sent; the log reports one invite,
        // matching the file's one invitable friend.
        Assert.Contains("FB:InvitesSent = 1", Logged(() => Click("FBInviteFriendsButton")));
    }

    [Fact]
    public void SharingARankUpWritesThePictureAndHandsItToWhatsApp()
    {
        Start();
        RankUpScene rankUp = Object.FindObjectOfType<RankUpScene>();
        rankUp.SetUnlockType(typeof(PlayableCharacter), (int)PlayableCharacter.SWEET_CHUTKI);
        rankUp.ShareImageForRankUp();
        // A second and a half of frames lets the picture be written before the share is checked.
        RunFor(1.5f);
        PhoneApps.Share share = Assert.Single(PhoneApps.Shares);
        Assert.Equal("com.whatsapp", share.App);
        // The share text names the next rank, one above _currentRank.
        Assert.Contains("rank " + (RankAndMissionsHandler._currentRank + 1), share.Text);
        Assert.EndsWith(".jpg", share.ImagePath);
        // The file must exist and hold bytes, not just be named.
        Assert.True(new FileInfo(share.ImagePath).Length > 0);
    }

    [Fact]
    public void GooglePlayGamesSignsInFromSettingsAndUnlocksTheRanksUpToTheNewOne()
    {
        Start();
        Click("SettingsButton");
        RunFor(0.5f);
        Click("MoreSettingsButton");
        Click("GPGButton");
        // Clicking GPGButton signs in within the frame that Click runs.
        Assert.True(GooglePlayGamesController.GetLoginStatus());
        GooglePlayGamesController.UnlockAchievementForRank(3);
        // Rank 3's unlock also fills ranks 1 and 2 to 100, while rank 4 stays at 0.
        Assert.Equal(new[] { 100.0, 100.0, 100.0, 0 }, new[] { 1, 2, 3, 4 }.Select(r => PlayGamesPlatform.Instance.ProgressOf("ACHIEVEMENT_ID_RANK_" + r)));
    }

    [Fact]
    public void TheRatePopupWaitsForItsRankAndItsButtonOpensTheStore()
    {
        Start();
        RateAppController rate = Object.FindObjectOfType<RateAppController>();
        rate.ShowRateTheAppWithContext(ContextType.RankUp);
        Assert.False(Active("RateAppPopup"));

        // Raising the rank to exactly _MinRankForRate is enough for the popup to show.
        RankAndMissionsHandler.HardSetPlayerRank(rate._MinRankForRate);
        rate.ShowRateTheAppWithContext(ContextType.RankUp);
        Assert.True(Active("RateAppPopup") && Active("RateAppNoStar"));
        // Logged captures the OpenURL line printed on the click; the store link is built from
        // Application.identifier.
        Assert.Contains("Application.OpenURL: market://details?id=" + Application.identifier, Logged(() => Click("RateMeButton")));
        RunFor(2f);
        // The popup closes by itself within two seconds after the click.
        Assert.False(Active("RateAppPopup"));

        // Rated: not asked again in this version.
        rate.ShowRateTheAppWithContext(ContextType.RankUp);
        Assert.False(Active("RateAppPopup"));
    }

    // The selfie head.

    // The store, turned to the bobble character, and its bobble button.
    static void StartBobbleFromTheStore()
    {
        Click("Mall");
        RunFor(0.5f);
        CarouselCharacterHandler carousel = Object.FindObjectOfType<StoreScreenCharacterCarouselController>()._CarouselCharacterHandler;
        // At most twenty turns to the right, half a second each, until BOBBLE is in the centre.
        for (int i = 0; i < 20 && carousel._CurrentCharacterInCenter != PlayableCharacter.BOBBLE; i++)
        {
            Click("CharacterCarouselRight");
            RunFor(0.5f);
        }
        Click("StoreBobbleButton");
        Assert.True(Active("BobbleDosAndDontsScreen"));
    }

    static Sprite HeadOnTheRig()
    {
        // Find sees only active objects, so the head must be shown on the rig.
        return GameObject.Find("BobbleHead").GetComponent<SpriteRenderer>().sprite;
    }

    [Fact]
    public void ASelfieFromTheStoreMakesTheHeadAndGrantsTheBobbleCharacter()
    {
        Start();
        StartBobbleFromTheStore();
        Click("BobbleSelfieButton");
        RunFor(0.5f);
        Assert.True(Active("BobbleSelfieScreen"));
        Click("BobbleSnapButton");
        // The snap goes straight to the end screen within the one frame that Click runs.
        Assert.True(Active("BobbleEndScreen"));
        Assert.False(Active("BobbleSelfieScreen") || Active("BobbleDosAndDontsScreen"));
        Assert.True(File.Exists(BobbleHeadManager.GetBobblePath()));
        Assert.True(NewStoreManager.IsPlayableCharacterPurchased(PlayableCharacter.BOBBLE));
        Assert.Equal(PlayableCharacter.BOBBLE, NewStoreManager.GetSelectedPlayableCharacter());
        RunFor(0.5f);
        // After half a second the rig's head sprite uses a texture of BobbleSDK.HeadHeight.
        Assert.Equal(BobbleSDK.HeadHeight, HeadOnTheRig().texture.height);

        // Continue runs the store's exit: its buttons now show the bobble character as chosen.
        Assert.True(Active("StoreBobbleButton"));
        Click("BobbleContinueButton");
        Assert.False(Active("BobbleEndScreen"));
        Assert.True(Active("StoreSelectedButton"));
        Assert.False(Active("StoreBobbleButton"));
    }

    [Fact]
    public void AfterARestartTheSavedHeadIsOnTheRig()
    {
        Start();
        StartBobbleFromTheStore();
        Click("BobbleSelfieButton");
        RunFor(0.5f);
        Click("BobbleSnapButton");
        Click("BobbleContinueButton");

        // EngineLoop.Reset alone, unlike Restart, leaves GAME_DATA_DIR and the game's statics as
        // they were; the next Start loads on the same saved state.
        EngineLoop.Reset();
        Start();
        Assert.Equal(PlayableCharacter.BOBBLE, NewStoreManager.GetSelectedPlayableCharacter());
        Assert.Equal(BobbleSDK.HeadHeight, HeadOnTheRig().texture.height);
    }

    [Fact]
    public void WithTheCameraRefusedTheNoPermissionPopupShowsAndNothingIsGranted()
    {
        // Set before Start; ResetStandIns puts it back to false.
        Phone.RefusesCamera = true;
        Start();
        StartBobbleFromTheStore();
        Click("BobbleSelfieButton");
        // The first refusal explains; asked again and refused, the way to the phone's settings.
        Assert.True(Active("BobbleExplanationPopup"));
        Click("BobbleExplanationRetryButton");
        Assert.True(Active("BobbleNoPermissionPopup"));
        Assert.False(Active("BobbleSelfieScreen"));
        Click("BobbleOpenSettingsButton");
        // Opening the settings records this app's identifier, once, in PhoneApps.OpenedAppInfo.
        Assert.Equal(new[] { Application.identifier }, PhoneApps.OpenedAppInfo);
        Assert.False(BobbleHeadManager.IsBobbleConfigured());
        Assert.False(NewStoreManager.IsPlayableCharacterPurchased(PlayableCharacter.BOBBLE));
    }

    [Fact]
    public void AGalleryPhotoMakesTheHeadAndSharingItGoesToWhatsApp()
    {
        Start();
        StartBobbleFromTheStore();
        Click("BobbleGalleryButton");
        Assert.True(Active("BobbleGalleryScreen"));
        // The gallery path needs no camera: the crop alone makes the head.
        Click("BobbleCropButton");
        Assert.True(Active("BobbleEndScreen"));
        Assert.True(BobbleHeadManager.IsBobbleConfigured());

        Click("BobbleShareButton");
        RunFor(1.5f);
        PhoneApps.Share share = Assert.Single(PhoneApps.Shares);
        Assert.Equal("com.whatsapp", share.App);
        Assert.True(new FileInfo(share.ImagePath).Length > 0);
        // Sharing also closes the end screen.
        Assert.False(Active("BobbleEndScreen"));
    }

    [Fact]
    public void WhenTheHeadCannotBeMadeTryAgainWorksOnceTheMakerIsSetUp()
    {
        // Set before Start so the maker's setup fails from its first attempt.
        BobbleSDK.SetupFails = true;
        Start();
        StartBobbleFromTheStore();
        // With no maker the selfie button is locked, but the gallery button still works.
        Assert.False(GameObject.Find("BobbleSelfieButton").GetComponent<Button>().interactable);
        Click("BobbleGalleryButton");
        Click("BobbleCropButton");
        Assert.True(Active("BobbleTryAgainScreen"));
        Assert.Equal("THERE SEEMS TO BE SOME PROBLEM", GameObject.Find("ErrorText").GetComponent<Text>().text);
        Assert.False(BobbleHeadManager.IsBobbleConfigured());

        // The maker is asked again every 30 seconds.
        BobbleSDK.SetupFails = false;
        // Thirty seconds of frames reach the maker's next attempt, which now succeeds.
        RunFor(30f);
        Click("BobbleTryAgainButton");
        Click("BobbleCropButton");
        Assert.True(Active("BobbleEndScreen"));
    }
}
