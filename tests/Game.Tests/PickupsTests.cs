/*
 * Drives the game through its start scene as a player would, then checks what a run pays out and
 * saves: laddoos banked at a run's end, mission words and rank-up rewards, mounts and shields,
 * boosts, projectile mode, progress resets and the order in which spending draws on the wallet.
 * Each test seeds saved values with Load or Play, presses buttons by name with Click and advances
 * frames with RunFor or RunUntil until a visible state appears. The base Scene gives each test a
 * fresh data folder and game statics. This class declares its own Click and RunUntil in place of
 * Scene's, so its tests get the logging click and the auto-revive loop.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// What the player picks up and earns in a run, from the start's scene, played by hand.
public class PickupsTests : Scene
{
    /// <summary>
    /// Looked up on every read rather than cached, so after a scene reload or "play again" the
    /// current controller is found.
    /// </summary>
    static PlayerController Player { get { return Object.FindObjectOfType<PlayerController>(); } }
    static PlayerMountController Rider { get { return Object.FindObjectOfType<PlayerMountController>(); } }

    // As the start does: the button's listener runs, what it throws is logged, a frame follows.
    static void Click(string name)
    {
        // A listener's exception is logged and play goes on, as in the running game.
        // InvalidOperationException from First, meaning no active button has that name, is not
        // caught, so pressing a missing button still fails the test.
        try
        {
            Object.FindObjectsOfType<Button>().First(b => b.name == name && b.isActiveAndEnabled).onClick.Invoke();
        }
        catch (Exception e) when (!(e is InvalidOperationException))
        {
            Debug.LogException(e);
        }
        // The frame runs whether or not the listener threw, so the UI change it caused is visible
        // to the next check.
        EngineLoop.Frame();
    }

    // A returning player who has done the tutorial, with what earlier sessions saved.
    static void Load(params (string key, int value)[] saved)
    {
        // The tutorial and language prefs go in first and the saved values after. All of them are
        // written before MainScene.Load, so the scene reads them as it starts.
        ReturningPlayer();
        foreach (var (key, value) in saved)
            ZPlayerPrefs.SetInt(key, value);
        MainScene.Load();
        // One second of frames lets the start screen settle before a test presses anything.
        RunFor(1f);
    }

    static void Play(params (string key, int value)[] saved)
    {
        // Play is Load followed by the press that starts a run.
        Load(saved);
        Click("PlayButton");
    }

    // Runs frames until done; when the player falls, revive or play again is pressed as a player would.
    static void RunUntil(Func<bool> done, float seconds, bool playOn = true)
    {
        // The frame budget is seconds divided by the fixed step; with a 0.02 step, 60 seconds
        // allows 3000 loop passes. Clicks add frames of their own, so time can run past that
        // budget.
        for (int i = 0; i < seconds / EngineLoop.FixedDelta && !done(); i++)
        {
            // At most one button is pressed per pass, checked in this order: revive, rank-up next,
            // the LC close button, then play again. With playOn false, nothing is pressed, so a
            // test can stop at a popup and inspect it.
            if (playOn && Active("RevivePopup") && Active("ReviveButton"))
                Click("ReviveButton");
            else if (playOn && Active("RankUpNextButton"))
                Click("RankUpNextButton");
            else if (playOn && Active("LCCloseButton"))
                Click("LCCloseButton");
            else if (playOn && Active("GameOverScreen") && Active("PlayAgainButton"))
                Click("PlayAgainButton");
            // This frame runs even after a click, so each click pass advances two frames.
            EngineLoop.Frame();
        }
        // If the budget runs out first, this assert fails the test.
        Assert.True(done());
    }

    // As a player would, a tap just before a valley jumps it; true while the finger is down.
    static bool JumpValleys()
    {
        // Near means on the ground with some valley 30 to 36 units ahead of the player, both ends
        // excluded. A valley 33 units ahead sets near, and one 36 units ahead does not.
        bool near = Player.IsOnGround() && Object.FindObjectsOfType<ValleyScript>().Any(v => v.GetComponentInParent<SpawnableObject>().GetVirtualPosition().x - Player._VirtualSpacePosition.x is > 30 and < 36);
        // The pointer is held on every call, so it is released as soon as no valley is in the
        // window.
        Input.HostPointer(near);
        return near;
    }

    [Fact]
    public void LaddoosOnThePathAreBankedOnceWhenTheRunEnds()
    {
        // Load is called without Play so the title text can be captured before the run starts.
        Load();
        Text title = GameObject.Find("TotalLaddoosText").GetComponent<Text>();
        Click("PlayButton");
        // The total is taken after the press, so it holds only laddoos banked before this run.
        int before = LaddooController.GetTotalLaddoos();
        // playOn is false so the revive popup stays open; its appearance marks the end of the
        // first life.
        RunUntil(() => Active("RevivePopup"), 60, playOn: false);
        int firstLife = LaddooController.GetLaddoosCollected();
        Assert.True(firstLife > 0);
        Assert.Equal(before + firstLife, LaddooController.GetTotalLaddoos());
        Assert.Equal(before + firstLife, ZPlayerPrefs.GetInt("TotalLaddooCount"));
        // The total is checked in three places: the controller, the saved pref and the start
        // screen's title text.
        Assert.Equal((before + firstLife).ToString(), title.text);

        // Revived, the run goes on; its second end banks only what was collected since.
        Click("ReviveButton");
        // A second press is made only if the revive button is still shown after the first.
        if (Active("ReviveButton"))
            Click("ReviveButton");
        int afterRevive = LaddooController.GetTotalLaddoos();
        RunUntil(() => Active("RevivePopup"), 60, playOn: false);
        Assert.True(LaddooController.GetLaddoosCollected() > firstLife);
        // The collected count covers the whole run, so only the part past firstLife is new. If
        // firstLife is 12, afterRevive is 112 and collected reaches 30, the total must be 130.
        Assert.Equal(afterRevive + LaddooController.GetLaddoosCollected() - firstLife, LaddooController.GetTotalLaddoos());
    }

    [Fact]
    public void CollectingTheMissionWordRanksUpAndGrantsTheReward()
    {
        // "BHE" of "BHEEM" was collected in earlier runs: this run spawns "E", then "M".
        Play(("PLAYER_MISSION_PROGRESS", 3));
        // With "BHE" already saved, the word stays "BHEEM" and the run needs only the remaining
        // letters.
        Assert.Equal("BHEEM", RankAndMissionsHandler.GetPresentMissionWord());
        RunUntil(() => Active("MissionSuccessPanel"), 120);
        Assert.Equal(100, RankAndMissionsHandler.GetPercentOfWordCollected());
        // The success panel comes first and the rank-up screen follows within ten seconds.
        RunUntil(() => Active("RankUpScreen"), 10);

        Assert.Equal(1, RankAndMissionsHandler.GetCurrentRank());
        Assert.Equal("1", Object.FindObjectOfType<RankUpScene>()._Rank.text);
        Assert.Equal("+500 LADDOOS", Object.FindObjectOfType<RankUpScene>()._Word.text);
        int before = LaddooController.GetTotalLaddoos();
        Click("RankUpNextButton");
        Assert.False(Active("RankUpScreen"));
        Assert.Equal(before + 500, LaddooController.GetTotalLaddoos());

        // Saved: what the next session reads back.
        EngineLoop.Reset();
        Assert.Equal(1, ZPlayerPrefs.GetInt("PLAYER_RANK"));
        // Progress returns to zero once the word is complete and the rank goes up.
        Assert.Equal(0, ZPlayerPrefs.GetInt("PLAYER_MISSION_PROGRESS"));
        Assert.Equal(before + 500, ZPlayerPrefs.GetInt("TotalLaddooCount"));
    }

    [Fact]
    public void TheRunAfterARankUpMovesAndEnds()
    {
        Play(("PLAYER_MISSION_PROGRESS", 3));
        // RunUntil clicks revive and play-again on its own, but it stops before it would press
        // rank-up next.
        RunUntil(() => Active("RankUpNextButton"), 120);
        Click("RankUpNextButton");
        // After rank-up next is pressed, the game-over screen is expected within five seconds.
        RunUntil(() => Active("PlayAgainButton"), 5, playOn: false);
        Click("PlayAgainButton");
        RunFor(1f);
        float x = Player._VirtualSpacePosition.x;
        RunFor(1f);
        // More than 10 units in one second shows that the new run moves forward.
        Assert.True(Player._VirtualSpacePosition.x > x + 10);
        RunUntil(() => Active("RevivePopup"), 60, playOn: false);
    }

    [Fact]
    public void AMountRewardIsUnlockedAndTheRankUpLeadsToItInTheStore()
    {
        // Rank 2's word is "LADDOO"; "LADDO" was collected in earlier runs.
        Play(("PLAYER_RANK", 1), ("PLAYER_MISSION_PROGRESS", 5));
        // The dog is checked as locked before the run, so the unlock seen below comes from this
        // rank-up.
        Assert.False(MountsHandler.IsMountStoreUnlocked(MountType.Dog));
        RunUntil(() => Active("RankUpScreen"), 120);
        RankUpScene rankUp = Object.FindObjectOfType<RankUpScene>();
        Assert.Equal("Dog", rankUp._Word.text);
        Assert.True(MountsHandler.IsMountStoreUnlocked(MountType.Dog));
        // The rank-up screen shows exactly one animated puppet for the reward.
        Assert.Equal(1, rankUp._AnimatedPuppet.transform.childCount);

        Click("RankUpGetThisButton");
        Assert.False(Active("RankUpScreen"));
        Assert.True(Active("StoreScreen"));
    }

    [Fact]
    public void AMountCarriesThePlayerAndARockCostsTheMountNotTheRun()
    {
        Play();
        // The player's own collider size is kept so that boarding a mount and leaving it can be
        // told apart.
        Vector2 ownShape = Player.GetComponent<BoxCollider2D>().size;
        RunUntil(() => Rider.IsOnMount, 60);
        Assert.NotEqual(ownShape, Player.GetComponent<BoxCollider2D>().size);
        Assert.Contains(Rider._MountTypes, m => m._Controller.gameObject.activeSelf);

        // RunUntil stops only on a frame where JumpValleys has lifted the finger and the mount is
        // gone. Valleys are jumped on the way, so the mount is lost to a rock rather than to a
        // fall.
        RunUntil(() => !JumpValleys() && !Rider.IsOnMount, 60, playOn: false);
        // Within 10 units of the player there must be a rock whose collider is turned off, so it
        // cannot also hit the rider.
        Assert.Contains(Object.FindObjectsOfType<HitsRocksAndDies>(), r => !r.GetComponent<Collider2D>().enabled && Mathf.Abs(r.GetComponentInParent<SpawnableObject>().GetVirtualPosition().x - Player._VirtualSpacePosition.x) < 10);
        Assert.False(Player.HasPlayerStumbledOrFallen());
        Assert.True(Player.IsInvulnerable);
        Assert.Equal(ownShape, Player.GetComponent<BoxCollider2D>().size);
        float x = Player._VirtualSpacePosition.x;
        RunFor(0.5f);
        // More than 20 units in half a second shows the run goes on at speed after the mount is
        // lost.
        Assert.True(Player._VirtualSpacePosition.x > x + 20);
        Assert.False(Active("RevivePopup"));
    }

    [Fact]
    public void ARunLeftHomeOnAMountSeatsThePlayerBackOnTheGroundForTheNext()
    {
        Play();
        // The pivot's local position before mounting is the seat that the next run must restore.
        Transform pivot = Rider._playerPivot.transform;
        Vector3 seat = pivot.localPosition;
        RunUntil(() => Rider.IsOnMount, 60);
        Assert.NotEqual(seat, pivot.localPosition);

        Click("PauseButton");
        Click("PauseHomeButton");
        // Home and then Play start a new run inside the same session, without reloading the scene.
        Click("PlayButton");
        RunFor(1f);
        Assert.False(Rider.IsOnMount);
        Assert.Equal(seat, pivot.localPosition);
    }

    [Fact]
    public void ABackflipLandingBoostsTheSpeedForTheBoostsTimeAndAddsToTheScore()
    {
        Play();
        RunFor(1f);
        BoostController boost = Player.GetComponent<BoostController>();
        float cruising = Player._CurVelocity.x;

        // Jump and keep the finger down: a backflip, then the landing.
        Input.HostPointer(true);
        // Holding the pointer for 1.4 seconds keeps the finger down through the jump until the
        // backflip lands.
        RunFor(1.4f);
        Input.HostPointer(false);
        RunUntil(() => boost._BoostOn, 3, playOn: false);
        RunFor(0.3f);
        Assert.True(Player._CurVelocity.x > cruising + 20);
        // The distance alone scores one point every ten units.
        Assert.True(ScoreManager.GetInstance().GetScore() > Object.FindObjectOfType<GameTerrainHandler>().GetDistanceCovered() / 10 + 10);

        // Running for the boost's own duration must switch the boost off.
        RunFor(boost._BoostDuration);
        Assert.False(boost._BoostOn);
        RunFor(1f);
        // One second later the speed is back within 10 of cruising.
        Assert.True(Player._CurVelocity.x < cruising + 10);
    }

    [Fact]
    public void ResetPopUpWipesProgressAndPaysForTheRank()
    {
        // Load is used without Play, so the reset button is pressed on the start screen.
        Load(("PLAYER_RANK", 2), ("PLAYER_MISSION_PROGRESS", 3), ("PLAYER_MISSION_WORD", 1));
        int before = LaddooController.GetTotalLaddoos();
        Click("ResetProgressButton");
        Assert.True(Active("ResetPopUp"));
        Assert.False(Active("StartScreenCanvas"));
        // The body text must quote 1500, the payout for rank 2.
        Assert.Contains("1500", Object.FindObjectOfType<ResetPopUp>()._BodyText.text);

        Click("ResetConfirmButton");
        Assert.Equal(before + 1500, LaddooController.GetTotalLaddoos());
        // The tutorial key is deleted, not set to some other value.
        Assert.False(PlayerPrefs.HasKey(TutorialModeManager.PLAYERPREF_TUTORIAL_KEY));
        Assert.Equal(1, ResetPopUp.GetResetStatus());
        Assert.False(Active("ResetPopUp"));
        Assert.True(Active("StartScreenCanvas"));

        // The next run starts again from the first rank's first letter.
        Click("PlayButton");
        RunFor(1f);
        // The rank, word and percent are all read after the next run starts, so they come from the
        // reset state.
        Assert.Equal(0, RankAndMissionsHandler.GetCurrentRank());
        Assert.Equal("BHEEM", RankAndMissionsHandler.GetPresentMissionWord());
        Assert.Equal(0, RankAndMissionsHandler.GetPercentOfWordCollected());
    }

    [Fact]
    public void ProjectileModeBringsTheLauncherInBetweenItsMarkers()
    {
        Play();
        // The launcher is found under the Canvas by path because it starts inactive.
        ProjectileLauncher launcher = GameObject.Find("Canvas").transform.Find("ProjectileLauncher").GetComponent<ProjectileLauncher>();
        Assert.False(launcher.gameObject.activeSelf);
        // This waits up to three minutes for projectile mode to begin.
        RunUntil(() => GameManager.IsProjectileModeOn, 180);
        Assert.True(launcher.gameObject.activeSelf);
        RunUntil(() => ProjectileLauncher.IsReadyToFire(), 3);
        // It fires at a target on the path, which turns into fire where the shot comes down.
        RunUntil(() => Spawned(SpawnableObjectType.LauncherProjectile), 5);
        // Either fire type counts as a landing; a single RunUntil accepts both.
        RunUntil(() => Spawned(SpawnableObjectType.Launcher_fire1) || Spawned(SpawnableObjectType.Float_Launcher_fire_1), 5);
        RunUntil(() => !GameManager.IsProjectileModeOn, 60);
        RunUntil(() => !launcher.gameObject.activeSelf, 3);
    }

    static bool Spawned(SpawnableObjectType type)
    {
        // Only objects of the given type that are active in the hierarchy count as spawned.
        return Object.FindObjectsOfType<SpawnableObject>().Any(o => o._Type == type && o.gameObject.activeInHierarchy);
    }

    [Fact]
    public void AThaaliPaysItsLaddoosAndAMilestoneBoostsTheRun()
    {
        Play();
        TextPromptController prompts = Object.FindObjectOfType<TextPromptController>();
        // The thaali prompt says +50 while the laddoo counter shows +10; the test checks both
        // texts as they are.
        RunUntil(() => prompts._TextPrompt.text == "Laddoo thaali! +50", 10);
        Assert.Equal("+10", prompts._LaddooText.text);
        RunUntil(() => prompts._TextPrompt.text == "Milestone! +100", 60);
        Assert.True(Player.GetComponent<BoostController>()._BoostOn);
    }

    [Fact]
    public void RunningIntoAValleyEndsTheRunWithTheValleyReason()
    {
        Play();
        // This RunUntil can press revive and play again, so the valley need not end the first
        // life.
        RunUntil(() => GameManager.Instance.GetGameOverReason() == GameOverReason.VALLEY, 120);
        // playOn is false here, so the revive popup is left open once the valley has ended the
        // run.
        RunUntil(() => Active("RevivePopup"), 5, playOn: false);
    }

    [Fact]
    public void SpendingDrawsOnBoughtThenWatchedThenEarnedLaddoos()
    {
        Load();
        LaddooController.AddLaddoosToTotalOnIAP(20);
        LaddooController.AddLaddoosToTotalOnAd(10);
        int bought = ZPlayerPrefs.GetInt("TotalBoughtLaddooCount");
        int watched = ZPlayerPrefs.GetInt("TotalWatchedLaddooCount");
        // The asserts use ≥ because the bought and watched counts may already hold saved amounts.
        Assert.True(bought >= 20 && watched >= 10);
        // The earned top-up equals bought plus watched, so the total can cover every spend below.
        LaddooController.AddLaddoosToTotal(bought + watched, "test");
        int total = LaddooController.GetTotalLaddoos();

        // All the bought ones go first, then 5 of the watched ones.
        Assert.True(LaddooController.ConsumeFromTotalLaddoos(bought + 5, "store", "test"));
        // With 20 bought and 10 watched, spending 25 takes all 20 bought and 5 watched, leaving 5
        // watched.
        Assert.Equal(total - bought - 5, LaddooController.GetTotalLaddoos());
        Assert.Equal(0, ZPlayerPrefs.GetInt("TotalBoughtLaddooCount"));
        Assert.Equal(watched - 5, ZPlayerPrefs.GetInt("TotalWatchedLaddooCount"));

        // More than the wallet holds: refused, nothing taken.
        Assert.False(LaddooController.ConsumeFromTotalLaddoos(total, "store", "test"));
        Assert.Equal(total - bought - 5, LaddooController.GetTotalLaddoos());
        Assert.Equal(watched - 5, ZPlayerPrefs.GetInt("TotalWatchedLaddooCount"));
    }

    [Fact]
    public void OnlyTheNextLetterOfTheChosenWordCounts()
    {
        Load(("PLAYER_RANK", 2));
        // StartMission is called before the word is forced; HardSetMissionWord then picks word
        // index 1.
        RankAndMissionsHandler.StartMission();
        RankAndMissionsHandler.HardSetMissionWord(1);
        Assert.Equal("JAGGU", RankAndMissionsHandler.GetPresentMissionWord());
        Assert.Equal(5, RankAndMissionsHandler.GetPhraseLengthForAnalytics());

        // "A" is not the next letter of "JAGGU", so it is ignored and the percent stays at 0.
        RankAndMissionsHandler.TextCollected("A");
        Assert.Equal(0, RankAndMissionsHandler.GetPercentOfWordCollected());
        // Lowercase letters are accepted. After "j" and "a", two of five letters are collected: 40
        // percent.
        RankAndMissionsHandler.TextCollected("j");
        RankAndMissionsHandler.TextCollected("a");
        Assert.Equal(40, RankAndMissionsHandler.GetPercentOfWordCollected());
        Assert.False(RankAndMissionsHandler.IsMissionAchieved());
        foreach (string letter in new[] { "G", "G", "U" })
            RankAndMissionsHandler.TextCollected(letter);
        Assert.True(RankAndMissionsHandler.IsMissionAchieved());

        // The rank's reward is a character: unlocked, and the next rank's word comes up.
        RankAndMissionsHandler.SaveProgress();
        // SaveProgress moves the saved rank from 2 to 3.
        Assert.Equal(3, ZPlayerPrefs.GetInt("PLAYER_RANK"));
        Assert.False(NewStoreManager.IsPlayableCharacterLocked(PlayableCharacter.SWEET_CHUTKI));
        Assert.Equal("RAJU", RankAndMissionsHandler.GetPresentMissionWord());
    }

    [Fact]
    public void CollectingEveryRanksWordPutsEveryMountAndCharacterOnSale()
    {
        Load();
        MountType[] mounts = { MountType.Dog, MountType.Rickshaw, MountType.Elephant, MountType.Buffalo };
        // StartMission both sets up the first rank and moves to the next one after each save. The
        // loop ends when HasNextRank turns false.
        for (RankAndMissionsHandler.StartMission(); RankAndMissionsHandler.HasNextRank(); RankAndMissionsHandler.StartMission())
        {
            foreach (char letter in RankAndMissionsHandler.GetPresentMissionWord())
                RankAndMissionsHandler.TextCollected(letter.ToString());
            RankAndMissionsHandler.SaveProgress();
            // No rank puts on sale an upgrade that the store does not keep (it keeps none and the shield).
            Assert.All(mounts, mount => Assert.Contains((MountUpgradeType)MountsHandler.GetUnlockUpgradeInStore(mount), new[] { MountUpgradeType.None, MountUpgradeType.Shield }));
        }
        // After the last rank, the saved rank equals the rank count and no next letter is left.
        Assert.Equal(RankAndMissionsHandler.GetTotalRanks(), ZPlayerPrefs.GetInt("PLAYER_RANK"));
        Assert.Equal(string.Empty, RankAndMissionsHandler.GetNextLetterToBeCollected());
        foreach (MountType mount in mounts)
            Assert.True(MountsHandler.IsMountStoreUnlocked(mount) && MountsHandler.GetUnlockUpgradeInStore(mount) == (int)MountUpgradeType.Shield);
        foreach (PlayableCharacter character in new[] { PlayableCharacter.SWEET_CHUTKI, PlayableCharacter.RAJA_BHEEM, PlayableCharacter.DANCER, PlayableCharacter.APNA_BHEEM, PlayableCharacter.SHANDAAR_RAJU })
            Assert.False(NewStoreManager.IsPlayableCharacterLocked(character));
    }

    [Fact]
    public void AShieldTakesOneRockAndTheNextRockTheMount()
    {
        Play();
        RunFor(1f);
        PlayerController player = Player;
        // The shield is put on in code one second into the run, with no mount pickup needed.
        Rider.AddMount(MountType.Dog, MountUpgradeType.Shield);
        Assert.True(Rider.IsOnMount);

        // Invulnerability from the previous hit is cleared before each rock, so every rock is a
        // new hit.
        player.ResetInvulnerability();
        // A false result means no stumble; here the shield takes the hit and the mount stays.
        Assert.False(player.TransitionToStumbleOnHittingRock());
        Assert.True(Rider.IsOnMount);

        player.ResetInvulnerability();
        // The second rock costs the mount but still causes no stumble.
        Assert.False(player.TransitionToStumbleOnHittingRock());
        Assert.False(Rider.IsOnMount);

        player.ResetInvulnerability();
        // With no mount and no shield left, the third rock makes the player stumble.
        Assert.True(player.TransitionToStumbleOnHittingRock());
        Assert.True(player.HasPlayerStumbledOrFallen());
    }
}
