using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Rewarded videos from the start's scene: the ad network's stand-in has a video ready and plays it
// to the end on the next frame.
public class AdsTests : Scene
{
    static void Tap(string name)
    {
        Object.FindObjectsOfType<Button>().First(b => b.name == name && b.isActiveAndEnabled).onClick.Invoke();
    }

    static void Click(string name)
    {
        Tap(name);
        EngineLoop.Frame();
    }

    static string Card()
    {
        return GameObject.Find("NotificationPanel").transform.Cast<Transform>().Single().name;
    }

    // A returning player, at this rank and with this many letters of the mission word, plays a run.
    static void Play(int rank = 0, int letters = 0)
    {
        ReturningPlayer();
        PlayerPrefs.SetInt("PLAYER_RANK", rank);
        PlayerPrefs.SetInt("PLAYER_MISSION_PROGRESS", letters);
        MainScene.Load();
        RunFor(1f);
        Click("PlayButton");
    }

    static void PlayToGameOver(int rank = 0, int letters = 0)
    {
        Play(rank, letters);
        RunUntil(() => Active("GameOverScreen"), 90f);
    }

    // Past the last rank (Rank_Info.json has 33) there is no letter to offer, so the game-over
    // card is the free laddoos.
    [Fact]
    public void TheFreeLaddooCardAddsItsLaddoosOnceAfterTheVideo()
    {
        PlayToGameOver(rank: 33);
        Assert.Equal("FREE_BANKCard(Clone)", Card());
        int laddoos = LaddooController.GetTotalLaddoos();
        Click("NotificationPanel");
        RunFor(0.1f);
        Assert.Equal(laddoos, LaddooController.GetTotalLaddoos());
        Click("AdWatchedContinueButton");
        RunFor(1f);
        Assert.Equal(laddoos + 100, LaddooController.GetTotalLaddoos());
        Assert.False(Active("AdWatchedContinueButton"));
    }

    [Fact]
    public void TheMysteryBoxGrantsItsRolledRewardOnlyAfterTheVideo()
    {
        PlayToGameOver();
        int laddoos = LaddooController.GetTotalLaddoos(), gangajal = GangajalManager.GetTotalGangajal();
        Click("FreeButton");
        Tap("CommonRewardButton");
        Assert.Equal((laddoos, gangajal), (LaddooController.GetTotalLaddoos(), GangajalManager.GetTotalGangajal()));
        RunFor(0.1f);
        int wonLaddoos = LaddooController.GetTotalLaddoos() - laddoos, wonGangajal = GangajalManager.GetTotalGangajal() - gangajal;
        Assert.True(wonLaddoos > 0 ^ wonGangajal > 0);
        string won = wonLaddoos > 0 ? wonLaddoos + " LADDOO" : wonGangajal + " BOOSTER";
        Assert.Equal("You won " + won + "!", RewardPopUpUIHandler._Instance._RewardDescription.text);
        Click("RewardOKButton");
        RunFor(1f);
        Assert.False(Active("RewardPopUp"));
    }

    // The app config shows the game-over interstitial from its third game over on.
    [Fact]
    public void TheGameOverInterstitialWaitsForTheConfiguredGameOverCount()
    {
        Play(rank: 33);
        bool[] shown = Enumerable.Range(0, 3).Select(run => Logged(() =>
        {
            if (run > 0)
                Click("PlayAgainButton");
            RunUntil(() => Active("GameOverScreen"), 90f);
        }).Contains("Heyzap: interstitial shown")).ToArray();
        Assert.Equal(new[] { false, false, true }, shown);
    }

    [Fact]
    public void BackClosesTheMysteryBox()
    {
        PlayToGameOver();
        Click("FreeButton");
        Back();
        RunFor(2f);
        Assert.False(Active("MysteryBoxPopUp"));
        Assert.True(Active("GameOverScreen"));
    }

    // The counter doubles with each video revive (1, 2, 4) and the video is offered up to 2.
    [Fact]
    public void ReviveByVideoContinuesTheRunUntilTheCounterPassesItsLimit()
    {
        Play();
        for (int revive = 1; revive <= 2; revive++)
        {
            RunUntil(() => Active("RevivePopup"), 60f);
            int score = ScoreManager.GetInstance().GetScore();
            Click("ReviveVideoButton");
            RunFor(0.5f);
            Assert.False(Active("RevivePopup"));
            Assert.Equal(GameState.IN_PLAY, GameManager.Instance._GameState);
            Assert.True(ScoreManager.GetInstance().GetScore() > score);
            Assert.Equal(revive * 2, ReviveScreen.GetReviveAmount());
        }
        RunUntil(() => Active("RevivePopup"), 60f);
        Assert.False(Active("ReviveVideoButton"));
        Assert.True(Active("RevivePanelWithoutVideo"));
    }

    [Fact]
    public void TheLetterCardGivesTheNextMissionLetterAfterTheVideo()
    {
        PlayToGameOver(letters: 1);
        Assert.Equal("LETTER_COLLECTCard(Clone)", Card());
        int letters = RankAndMissionsHandler.LoadActiveMissionProgress();
        Click("NotificationPanel");
        Click("LCFreeButton");
        RunFor(0.1f);
        Assert.Equal(letters, RankAndMissionsHandler.LoadActiveMissionProgress());
        Click("LCOkButton");
        Assert.Equal(letters + 1, RankAndMissionsHandler.LoadActiveMissionProgress());
        Assert.Equal("FREE_BANKCard(Clone)", Card());
    }

    // Offline no video is offered or played: not for the revive, the letter or the mystery box.
    [Fact]
    public void WithoutAWatchedVideoNothingIsGiven()
    {
        Environment.SetEnvironmentVariable("DEVICE_ONLINE", "0");
        try
        {
            Play(letters: 1);
            RunUntil(() => Active("RevivePopup"), 60f);
            Assert.False(Active("ReviveVideoButton"));
            RunUntil(() => Active("GameOverScreen"), 10f);
            Assert.Equal("LETTER_COLLECTCard(Clone)", Card());
            int letters = RankAndMissionsHandler.LoadActiveMissionProgress();
            Click("NotificationPanel");
            Assert.False(Active("LCFreeButton"));
            Assert.False(Active("FreeButton"));
            RunFor(1f);
            Assert.Equal(letters, RankAndMissionsHandler.LoadActiveMissionProgress());
        }
        finally
        {
            Environment.SetEnvironmentVariable("DEVICE_ONLINE", null);
        }
    }
}

// Sponsored ads from a start with the game server: its campaign on the title banner, GreedyGame's
// native ads on the run's boards and the mystery box, and the vector ad of the server's experiment 5.
public class SponsoredAdsTests : ServerScene
{
    // A tap on an object with a collider, as the start's click gives it.
    static void Tap(GameObject touched)
    {
        touched.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
        touched.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
        EngineLoop.Frame();
    }

    [Fact]
    public void TheCampaignAndNativeAdsShowAndTheirTapsAreReported()
    {
        string folder = NewFolder();
        GameServer.Current.AddExperiment(5, true, 7);
        StartAt(folder);
        RunUntil(() => File.Exists(Path.Combine(folder, "persisted-app-config.json")));
        string log = Logged(() =>
        {
            // The downloaded config takes effect on the next start; after two game overs the
            // next one shows the interstitial, here the vector ad.
            PlayerPrefs.SetInt("gameover_count", 2);
            StartAt(folder);
            Assert.Equal("monsoon-banner", GameObject.Find("CampaignBanner").GetComponent<Image>().sprite.name);
            Click("PlayButton");
            RunUntil(() => Active("GameOverScreen"), 90f);
            Tap(GameObject.Find("VectorAD"));
            Click("FreeButton");
            Tap(GameObject.Find("MysteryBoxNativeAd/GG_AdUnit"));
        });
        Assert.Contains("AdEvents:mmc-monsoon:AdViewed:UI = 1", log);
        Assert.Contains("GreedyGame: impression reported for native-platform", log);
        Assert.DoesNotContain("AdEvents:AdView:Native:InGame = 0", log);
        Assert.Contains("Application.OpenURL: http://www.google.com", log);
        Assert.Contains("AdEvents:AdView:Native:UI = 1", log);
        Assert.Contains("GreedyGame: click reported for native-mysterybox", log);
        Assert.True(File.Exists(Path.Combine(folder, "monsoon-banner.png")));
    }
}
