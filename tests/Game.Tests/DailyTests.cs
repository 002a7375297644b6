/*
 * Tests the start scene with saved player state seeded in PlayerPrefs and ZPlayerPrefs before
 * MainScene.Load. The tests drive the game with clicks, taps and back presses, then check panels,
 * saved keys and the notifications scheduled on Phone. Several tests call StartAgain to restart
 * with the same data folder and confirm what was kept. The event hub's listeners are forgotten in
 * the constructor and on every StartAgain, because they persist across scenes in one process.
 * Tests that need the game server start it through StartWithServer, and Dispose resets
 * DEVICE_ONLINE and GAME_SERVER and stops any server still running.
 */
using System;
using System.Globalization;
using System.Linq;
using Game.SimpleEventSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// From the start's scene: the tutorial, daily rewards, settings, language, the back key,
// the no-internet popup, the push token and the version check.
public class DailyTests : Scene, IDisposable
{
    public DailyTests()
    {
        ForgetListeners();
    }

    void IDisposable.Dispose()
    {
        Environment.SetEnvironmentVariable("DEVICE_ONLINE", null);
        Environment.SetEnvironmentVariable("GAME_SERVER", null);
        if (GameServer.Current != null)
            GameServer.Current.Stop();
        Dispose();
    }

    // The event hub's listeners outlive a scene within one process; a new start has none.
    static void ForgetListeners()
    {
        // Calls DeRegisterForEvent with a null handler for every GameEvents value.
        foreach (GameEvents e in Enum.GetValues(typeof(GameEvents)))
            SimpleEventManager.DeRegisterForEvent(e, null);
    }

    // The program stops and starts again with the same data folder.
    static void StartAgain()
    {
        // Listeners are cleared before the reload so that the old scene's handlers never receive
        // the new scene's events.
        ForgetListeners();
        Restart();
        MainScene.Load();
        RunFor(1f);
    }

    // A returning player whose tutorial is done and language picked; setUp writes more saved state.
    static void StartReturning(Action setUp = null)
    {
        // setUp runs after the returning player's state is written and before the scene loads, so
        // its values override that state and are what the start reads.
        ReturningPlayer();
        if (setUp != null)
            setUp();
        MainScene.Load();
        RunFor(1f);
        // A returning player who has played is asked for the mode first, and picks single player.
        if (Active("SingleplayerButton"))
            Click("SingleplayerButton");
        RunFor(1f);
    }

    // Today's reward was unlocked 'days' days ago, after 'unlocked' days had been unlocked.
    static void DailyState(int unlocked, int days)
    {
        // Unlocked and claimed are set equal, so no earlier reward is pending. The extra minute
        // puts the last unlock just past whole days. For example, DailyState(0, 1) dates it 24 h 1
        // min ago, and the next start unlocks reward 1.
        ZPlayerPrefs.SetInt("DR_KEY_SHOWD0", 1);
        ZPlayerPrefs.SetInt("DR_KEY_REWARD_UNLOCKED", unlocked);
        ZPlayerPrefs.SetInt("DR_KEY_REWARD_CLAIMED", unlocked);
        ZPlayerPrefs.SetString("DR_KEY_LAST_UNLOCKED_TIME", DateTime.Now.AddDays(-days).AddMinutes(-1).ToString(CultureInfo.InvariantCulture));
    }

    static void Tap()
    {
        // A press and a release on separate frames, so the game sees both edges.
        Input.HostPointer(true);
        EngineLoop.Frame();
        Input.HostPointer(false);
        EngineLoop.Frame();
    }

    static Text TextOf(string name)
    {
        // Searches inactive children too. First throws if no Text has that name.
        return GameObject.Find("Canvas").GetComponentsInChildren<Text>(true).First(t => t.name == name);
    }

    // pace: real milliseconds a frame, to give the game server's answers time to come.
    static void RunUntil(Func<bool> done, float seconds, int pace = 0)
    {
        // Unlike the base's version, this one asserts at the end, so a timeout fails the test
        // here. With pace 0, Thread.Sleep(0) only yields.
        for (int i = 0; i < seconds / EngineLoop.FixedDelta && !done(); i++)
        {
            EngineLoop.Frame();
            System.Threading.Thread.Sleep(pace);
        }
        Assert.True(done());
    }

    // Taps once the next object of this type on the path is between distance - 5 and distance ahead.
    static void JumpWhenNear(SpawnableObjectType type, float distance)
    {
        PlayerController player = Object.FindObjectOfType<PlayerController>();
        // |ahead − distance + 2.5| < 2.5 means distance − 5 < ahead < distance. For 35 the object
        // must be 30 to 35 units ahead. The wait gives up after 20 s.
        RunUntil(() => Object.FindObjectsOfType<SpawnableObject>().Any(o => o._Type == type && Mathf.Abs(o.GetVirtualPosition().x - player._VirtualSpacePosition.x - distance + 2.5f) < 2.5f), 20f);
        Tap();
    }

    [Fact]
    public void AFirstStartPlaysTheTutorialsMissionsToItsEndAndASecondStartDoesNot()
    {
        // No ReturningPlayer, so this is a first start with the language panel open.
        MainScene.Load();
        RunFor(1f);
        Click("LanguageOkButton");
        int laddoos = LaddooController.GetTotalLaddoos();
        Click("PlayButton");
        Assert.True(TutorialModeManager.IsTutorialEnabled());
        // Notification 5 is scheduled while the tutorial is on and withdrawn once it completes.
        Assert.Contains(Phone.Scheduled, n => n.Id == 5);

        // A crash during the jump mission shows the tutorial's own popup; a tap plays that part again.
        Text mission = TextOf("TutorialMissionText");
        // With no input, the player hits the first rock.
        RunUntil(() => Active("TutorialPlayerDiePopup"), 10f);
        Assert.Equal("Jump over 1 rock", mission.text);
        Assert.False(Active("RevivePopup"));
        Tap();
        Assert.False(Active("TutorialPlayerDiePopup"));
        JumpWhenNear(SpawnableObjectType.RockSmall, 35);
        RunUntil(() => mission.text == "Well jumped!", 3f);
        RunUntil(() => mission.text == "All thalis collected!", 10f);
        RunUntil(() => RankAndMissionsHandler._missionAchieved, 10f);
        // The fire mission needs two jumps, one over each burning platform.
        JumpWhenNear(SpawnableObjectType.PlatformFire, 52);
        JumpWhenNear(SpawnableObjectType.PlatformFire, 52);
        RunUntil(() => mission.text == "Fire beaten!", 3f);
        RunUntil(() => Active("TutorialCompletePopup"), 10f);
        Tap();
        RunUntil(() => !TutorialModeManager.IsTutorialEnabled(), 10f);
        Assert.Equal((int)TutorialPhaseTypes.COMPLETE, PlayerPrefs.GetInt(TutorialModeManager.PLAYERPREF_TUTORIAL_KEY));
        // Laddoos collected during the tutorial are not kept.
        Assert.Equal(laddoos, LaddooController.GetTotalLaddoos());
        Assert.DoesNotContain(Phone.Scheduled, n => n.Id == 5);
        // The run goes on after the tutorial, with no pause menu over it.
        Assert.False(Active("PauseLayer"));
        float x = Object.FindObjectOfType<PlayerController>()._VirtualSpacePosition.x;
        RunFor(1f);
        // Moving more than 10 units in one second shows the run is still going.
        Assert.True(Object.FindObjectOfType<PlayerController>()._VirtualSpacePosition.x > x + 10);

        StartAgain();
        Click("PlayButton");
        RunFor(1f);
        Assert.False(TutorialModeManager.IsTutorialEnabled());
        Assert.False(Active("TutorialUI"));
    }

    [Fact]
    public void AReturningPlayersTutorialPutsBackTheRankAndDropsItsLaddoos()
    {
        StartReturning(() =>
        {
            // Tutorial key 1 with a saved rank of 2 is a returning player whose tutorial is not
            // complete.
            PlayerPrefs.SetInt(TutorialModeManager.PLAYERPREF_TUTORIAL_KEY, 1);
            ZPlayerPrefs.SetInt("PLAYER_RANK", 2);
        });
        int laddoos = LaddooController.GetTotalLaddoos();
        Click("PlayButton");
        RunFor(1f);
        Assert.True(TutorialModeManager.IsTutorialEnabled());
        // While the tutorial runs, the saved rank reads 0 and the tutorial reports a rank of 3.
        Assert.Equal(0, RankAndMissionsHandler.GetCurrentRank());
        Assert.Equal(3, TutorialModeManager.GetPlayerRank());

        // Laddoos earned in the tutorial are taken back when it exits, and the rank of 2 comes
        // back.
        LaddooController.AddLaddoosToTotal(10, "tutorial");
        TutorialModeManager.TriggerEvent(TutorialEvent.Exit_Tutorial, 0);
        Assert.False(TutorialModeManager.IsTutorialEnabled());
        Assert.Equal(2, RankAndMissionsHandler.GetCurrentRank());
        Assert.Equal(laddoos, LaddooController.GetTotalLaddoos());
        Assert.Equal((int)TutorialPhaseTypes.COMPLETE, PlayerPrefs.GetInt(TutorialModeManager.PLAYERPREF_TUTORIAL_KEY));
    }

    [Fact]
    public void ANewDayShowsTheNextCharacterGrantsItOnceAndSchedulesItsReminders()
    {
        // The last unlock was a day ago, so this start unlocks reward 1 and shows its character.
        StartReturning(() => DailyState(0, 1));
        Assert.True(Active("DailyRewardsPanel"));
        Assert.Equal(PlayableCharacter.DEEPIKA, NewStoreManager.GetSelectedPlayableCharacter());
        Assert.Equal(1, ZPlayerPrefs.GetInt("DR_KEY_REWARD_UNLOCKED"));
        Assert.Equal("Play as DEEPIKA", TextOf("DescriptionText").text);
        // The three reminders name the day after: day 3.
        Assert.Equal(new[] { 1, 2, 3 }, Phone.Scheduled.Where(n => n.Id <= 3).Select(n => n.Id).OrderBy(id => id));
        Assert.All(Phone.Scheduled.Where(n => n.Id <= 3), n => Assert.Contains("KATRINA", n.Title + n.Body));
        // 25 hours in milliseconds: 90,000,000.
        Assert.Equal(25 * 3600 * 1000, Phone.Scheduled.Single(n => n.Id == 1).DelayMs);

        Click("DailyPlayButton");
        Assert.False(Active("DailyRewardsPanel"));

        // A restart on the same day neither shows the panel again nor unlocks another reward.
        StartAgain();
        Assert.False(Active("DailyRewardsPanel"));
        Assert.Equal(1, ZPlayerPrefs.GetInt("DR_KEY_REWARD_UNLOCKED"));
    }

    [Theory]
    [InlineData(13, true, 14)]
    [InlineData(14, false, 14)]
    public void TheDayAfterTheLastCardGivesBheemBackAndThenTheScreenStops(int unlocked, bool shown, int unlockedAfter)
    {
        // With 13 unlocked, the start unlocks the 14th card, which grants BARFILA_BHEEM. With 14,
        // nothing more is unlocked and the panel stays hidden, yet BHEEM is still the selected
        // character.
        StartReturning(() => DailyState(unlocked, 1));
        Assert.Equal(shown, Active("DailyRewardsPanel"));
        Assert.Equal(unlockedAfter, ZPlayerPrefs.GetInt("DR_KEY_REWARD_UNLOCKED"));
        Assert.Equal(PlayableCharacter.BARFILA_BHEEM, NewStoreManager.GetSelectedPlayableCharacter());
    }

    [Fact]
    public void TheLastDaysCardIsShownAndGranted()
    {
        // With 12 unlocked, the start shows and grants the 13th card, DHONI.
        StartReturning(() => DailyState(12, 1));
        Assert.True(Active("DailyRewardsPanel"));
        Assert.Equal(PlayableCharacter.DHONI, NewStoreManager.GetSelectedPlayableCharacter());
    }

    [Fact]
    public void TurningMusicOffSurvivesARestart()
    {
        StartReturning();
        Click("SettingsButton");
        Click("MusicButton");
        Assert.False(SoundManager.GetMusicState());

        StartAgain();
        Assert.False(SoundManager.GetMusicState());
        Click("SettingsButton");
        SettingsPanelHandler settings = Object.FindObjectOfType<SettingsPanelHandler>();
        // The settings button's sprite is read back after the restart, so the shown icon must
        // match the kept state.
        Assert.Same(settings._MusicOff, settings._MusicButton.GetComponent<Image>().sprite);
    }

    [Fact]
    public void PickingALanguageChangesAShownStringAndIsKept()
    {
        MainScene.Load();
        RunFor(1f);
        Assert.True(Active("LanguageSelectionPanel"));
        // The default language before a pick.
        Assert.Equal("Do you want to quit?", TextOf("QuitQuestion").text);

        Click("LanguageHinglish");
        Click("LanguageOkButton");
        Assert.False(Active("LanguageSelectionPanel"));
        Assert.Equal("Kya aap game band karna chahte hain?", TextOf("QuitQuestion").text);

        StartAgain();
        Assert.False(Active("LanguageSelectionPanel"));
        Assert.Equal("Kya aap game band karna chahte hain?", TextOf("QuitQuestion").text);
    }

    [Fact]
    public void BackClosesTheTopPopupAndOnTheTitleAsksToQuit()
    {
        // A first day: the daily-reward screen greets the player.
        StartReturning();
        Assert.True(Active("DailyRewardsPanel"));
        // Back on the daily panel closes it only and does not ask to quit.
        Back();
        Assert.False(Active("DailyRewardsPanel"));
        Assert.False(Active("ClosePopUp"));

        Click("SettingsButton");
        Click("MoreSettingsButton");
        Assert.True(Active("SettingsPopUp"));
        Back();
        Assert.False(Active("SettingsPopUp"));
        Assert.False(Active("ClosePopUp"));

        // On the title, back goes to the mode selector, and from there it asks to quit.
        Back();
        Assert.True(Active("AddaModeSelectorScreen"));
        Back();
        Assert.True(Active("ClosePopUp"));
        Back();
        Assert.False(Active("ClosePopUp"));
        // Back opens the quit question again, and Yes asks the engine to quit.
        Back();
        Click("QuitYesButton");
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void OverTheModeSelectorBackClosesTheDailyPanelAndTheSettingsBeforeAskingToQuit()
    {
        // Without StartReturning's single-player click, the mode selector stays under the daily
        // panel.
        ReturningPlayer();
        MainScene.Load();
        RunFor(1f);
        Assert.True(Active("AddaModeSelectorScreen") && Active("DailyRewardsPanel"));
        Back();
        Assert.False(Active("DailyRewardsPanel"));
        Assert.False(Active("ClosePopUp"));

        Click("SettingsButton");
        Click("MoreSettingsButton");
        Back();
        Assert.False(Active("SettingsPopUp"));
        Assert.False(Active("ClosePopUp"));
        Back();
        Assert.True(Active("ClosePopUp"));
    }

    [Fact]
    public void BackGoesToTheHighestScreenOnlyAndAnAdOnScreenSwallowsIt()
    {
        StartReturning(() => DailyState(0, 0));
        int notifications = 0, modeSelector = 0;
        // Each hook clears its own flag, so it can fire at most once. The counts show which screen
        // each Back reached.
        BackButtonHandler.forNotificationPanelPopup = () => { notifications++; BackButtonHandler.IsNotificationPanelActive = false; };
        BackButtonHandler.forModeSelectorScreen = () => { modeSelector++; BackButtonHandler.IsModeSelectorAvailable = false; };
        BackButtonHandler.IsNotificationPanelActive = true;
        BackButtonHandler.IsModeSelectorAvailable = true;
        // With an ad on screen, Back reaches neither screen.
        BackButtonHandler.IsVectorAdActive = true;
        Back();
        Assert.Equal((0, 0), (notifications, modeSelector));

        BackButtonHandler.IsVectorAdActive = false;
        Back();
        // The notification panel is handled before the mode selector, and only one screen per
        // press.
        Assert.Equal((1, 0), (notifications, modeSelector));
        Back();
        Assert.Equal((1, 1), (notifications, modeSelector));
        // Once both are handled, the last Back still does not ask to quit.
        Assert.False(Active("ClosePopUp"));
    }

    [Fact]
    public void OfflineTheTryButtonOpensTheNoInternetPopupThatBackCloses()
    {
        StartReturning(() => DailyState(1, 0));
        // Set after the start, so the game only finds out it is offline when the try button
        // checks.
        Environment.SetEnvironmentVariable("DEVICE_ONLINE", "0");
        Click("DailyReward");
        RunFor(1f);
        Assert.True(Active("DailyRewardsPanel"));
        Click("DailyLeftButton");
        RunFor(1f);
        Click("DailyTryButton");
        Assert.True(Active("NoInternetPopUp"));

        Back();
        Assert.False(Active("NoInternetPopUp"));
        // Back closes the popup only; the daily panel under it stays open.
        Assert.True(Active("DailyRewardsPanel"));
        Back();
        Assert.False(Active("DailyRewardsPanel"));
        Assert.False(Active("ClosePopUp"));
    }

    [Fact]
    public void OnlineTheTryButtonPlaysARunWithThatDaysCharacter()
    {
        StartReturning(() => DailyState(1, 0));
        PlayableCharacter selected = NewStoreManager.GetSelectedPlayableCharacter();
        Click("DailyReward");
        RunFor(1f);
        Click("DailyLeftButton");
        RunFor(1f);
        Click("DailyTryButton");
        RunFor(2f);
        Assert.True(DailyRewardsHandler.IsDailyRewardTrialActive());
        Assert.Equal(GameState.IN_PLAY, GameManager.Instance._GameState);
        Assert.Equal("AMITABH", CharacterSwitcher.Instance.GetCharacterAnimator().name);
        // The trial plays as AMITABH without changing the saved character selection.
        Assert.Equal(selected, NewStoreManager.GetSelectedPlayableCharacter());
    }

    static void StartWithServer(Action<GameServer> configure, Action setUp = null)
    {
        // The server is up and configured before StartReturning loads the scene, so the first
        // start's requests reach it.
        Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Start());
        configure(GameServer.Current);
        StartReturning(setUp);
    }

    // With the server's coupon experiment on, the next start's daily panel opens the day's coupon.
    [Fact]
    public void TheDailyCouponOpensTheDaysCouponAddress()
    {
        StartWithServer(server => server.AddExperiment(4, true, 3));
        // A 5 ms pace gives real time for the server's answer. The first start only records
        // experiment 4 as on.
        RunUntil(() => PlayerPrefs.GetInt("ExperimentsControlleR_Experiment4State") == 1, 10f, 5);
        // Written after the first start, so the next start opens the daily panel with the
        // experiment already on.
        DailyState(0, 1);
        StartAgain();
        Assert.Contains("Application.OpenURL: https://example.com/coupons/day2", Logged(() => Click("DailyCouponButton")));
    }

    [Fact]
    public void ThePushTokenIsSentToTheGameServerOnce()
    {
        StartWithServer(server => { });
        // The digest key appears once the token has been sent.
        RunUntil(() => ZPlayerPrefs.HasKey("gcm_token_digest_player_prefs"), 10f, 5);
        // The token names the device's AndroidId and was sent exactly once.
        Assert.Equal(new[] { "standin-push-token-" + Phone.AndroidId }, GameServer.Current.PushTokens);
        Assert.Equal("tok1", ZPlayerPrefs.GetString("gcm_token_id_player_prefs"));

        StartAgain();
        RunFor(3f);
        // The saved digest stops the second start from sending the token again.
        Assert.Single(GameServer.Current.PushTokens);
    }

    [Fact]
    public void ANewerVersionOnTheServerShowsTheUpdatePopupAndBackClosesIt()
    {
        // The server reports version 200 and a 3-day prompt. DailyState(0, 0) means no new day, so
        // the start has no daily reward to show.
        StartWithServer(server => { server.CurrentVersion = 200; server.PromptAfterDays = 3; }, () => DailyState(0, 0));
        RunUntil(() => Active("UpdatePopUp"), 10f, 5);
        Assert.True(VersionUpdateManager.IsUpdateAvailable);
        // 3 days in milliseconds: 259,200,000.
        Assert.Equal(3 * 24 * 3600 * 1000, Phone.Scheduled.Single(n => n.Id == 4).DelayMs);

        Back();
        Assert.False(Active("UpdatePopUp"));
        Assert.False(Active("ClosePopUp"));
    }
}
