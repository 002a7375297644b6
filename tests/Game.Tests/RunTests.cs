/*
 * Plays single-player runs from the start screen through EngineLoop frames: a run's movement and
 * score, a tap's jump, revive, pause and resume by the back key, the store's way home, game over
 * and the saved high score. Runs are left alone until they end by themselves, and each wait is
 * bounded by a frame count worked out from game seconds. Restart keeps the data folder, so saved
 * prefs outlive it.
 */
using System;
using Object = UnityEngine.Object;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RunTests : Scene
{
    // A returning player: the tutorial is done and a language was picked.
    static PlayerController Play()
    {
        ReturningPlayer();
        MainScene.Load();
        RunFor(1f);
        Click("PlayButton");
        RunFor(1f);
        return Object.FindObjectOfType<PlayerController>();
    }

    [Fact]
    public void PlayStartsARunThatMovesDownTheSlope()
    {
        PlayerController player = Play();
        Vector3 start = player._VirtualSpacePosition;
        int score = ScoreManager.GetInstance().GetScore();
        RunFor(2f);
        Assert.Equal(GameState.IN_PLAY, GameManager.Instance._GameState);
        // In two seconds the player must move more than 10 units along x while y drops, that is
        // forward and down the slope.
        Assert.True(player._VirtualSpacePosition.x > start.x + 10);
        Assert.True(player._VirtualSpacePosition.y < start.y);
        Assert.True(ScoreManager.GetInstance().GetScore() > score);
    }

    [Fact]
    public void ATapLeavesTheGroundAndLandsAgain()
    {
        PlayerController player = Play();
        Assert.True(player.IsOnGround());
        // The pointer is held for exactly one frame, which the game takes as a tap.
        Input.HostPointer(true);
        EngineLoop.Frame();
        Input.HostPointer(false);
        RunFor(0.2f);
        Assert.True(player.IsInAir());
        // RunUntil asserts that the landing comes within three seconds of frames.
        RunUntil(player.IsOnGround, 3f);
    }

    [Fact]
    public void ReviveWithEnoughGangajalContinuesTheRunAndSpendsIt()
    {
        Play();
        // A run left alone reaches the revive popup within 60 seconds of frames.
        RunUntil(() => Active("RevivePopup"), 60f);
        int gangajal = GangajalManager.GetTotalGangajal();
        int score = ScoreManager.GetInstance().GetScore();
        Click("ReviveButton");
        // One revive costs one gangajal, already spent within the frame that Click runs.
        Assert.Equal(gangajal - 1, GangajalManager.GetTotalGangajal());
        RunFor(5f);
        Assert.False(Active("GameOverScreen"));
        Assert.Equal(GameState.IN_PLAY, GameManager.Instance._GameState);
        Assert.True(ScoreManager.GetInstance().GetScore() > score);
    }

    [Fact]
    public void ReviveWithTooLittleGangajalDoesNotContinue()
    {
        PlayerController player = Play();
        // Spending the whole total leaves zero, too little for a revive.
        GangajalManager.ConsumeGangajal(GangajalManager.GetTotalGangajal());
        RunUntil(() => Active("RevivePopup"), 60f);
        Vector3 position = player._VirtualSpacePosition;
        Click("ReviveButton");
        RunFor(1f);
        Assert.Equal(0, GangajalManager.GetTotalGangajal());
        // The player did not move, so the run did not continue.
        Assert.Equal(position, player._VirtualSpacePosition);
    }

    [Fact]
    public void APausedRunStandsStillBackResumesItAndHomeLeavesTheNext()
    {
        ReturningPlayer();
        MainScene.Load();
        RunFor(1f);
        // The mode selector may be up first; it is passed only when shown.
        if (Active("SingleplayerButton"))
            Click("SingleplayerButton");
        RunFor(1f);
        Click("PlayButton");
        RunFor(2f);
        Click("PauseButton");
        int score = ScoreManager.GetInstance().GetScore();
        EngineLoop.Frames(2400);
        Assert.Equal(score, ScoreManager.GetInstance().GetScore());
        Assert.False(Active("GameOverScreen"));

        Back();
        // Back on a pause resumes through a countdown, not at once.
        Assert.True(Active("CountDown"));
        RunUntil(() => Active("GameOverScreen"), 90f);
        Assert.True(ScoreManager.GetInstance().GetScore() > score);

        Click("PlayAgainButton");
        RunFor(2f);
        // Back during play opens the pause layer, the reverse of back while paused.
        Back();
        Assert.True(Active("PauseLayer"));
        Click("PauseHomeButton");
        Assert.True(Active("StartScreenCanvas"));
        Click("PlayButton");
        RunFor(2f);
        Assert.Equal(GameState.IN_PLAY, GameManager.Instance._GameState);
    }

    // The store opened from the game over or the title shows Home, and back does what Home does.
    [Fact]
    public void BackInTheStoreFromTheGameOverOrTheTitleGoesHomeWherePlayStartsARun()
    {
        RunToGameOver();
        Click("GameOverShopButton");
        Back();
        Assert.True(Active("StartScreenCanvas"));
        Click("Mall");
        Back();
        Assert.True(Active("StartScreenCanvas"));
        Click("PlayButton");
        RunFor(2f);
        Assert.Equal(GameState.IN_PLAY, GameManager.Instance._GameState);
    }

    static int RunToGameOver()
    {
        Play();
        // The revive popup is never clicked here; the wait is bounded by ninety seconds of frames.
        RunUntil(() => Active("GameOverScreen"), 90f);
        return ScoreManager.GetInstance().GetScore();
    }

    [Fact]
    public void ARunLeftAloneEndsOnTheGameOverScreenWithItsScore()
    {
        int score = RunToGameOver();
        Assert.True(score > 0);
        Assert.Equal(GameState.IN_END, GameManager.Instance._GameState);
        // The score text only has to contain the number, so a label around it is allowed.
        Assert.Contains(score.ToString(), GameObject.Find("ScoreText").GetComponent<Text>().text);
    }

    [Fact]
    public void PlayAgainStartsTheNextRunsScoreFromZero()
    {
        Assert.True(RunToGameOver() > 0);
        Click("PlayAgainButton");
        // Play again clears the score within the one frame that Click runs.
        Assert.Equal(0, ScoreManager.GetInstance().GetScore());
    }

    [Fact]
    public void ABetterScoreIsSavedAsTheHighScoreAndAWorseOneIsNot()
    {
        int score = RunToGameOver();
        // Restart keeps the data folder, so the high score read after it is the saved one.
        Restart();
        Assert.Equal(score, ScoreManager.GetHighScore());

        // The high score is raised far out of reach: a first run of 250 sets it to 25000, which
        // the next run must stay below.
        PlayerPrefs.SetInt(ScoreManager.HIGHSCORE_STRING, score * 100);
        Restart();
        RunToGameOver();
        Restart();
        Assert.Equal(score * 100, ScoreManager.GetHighScore());
    }

    [Fact]
    public void ARunEndedThroughTheLetterOfferIsSavedAsTheHighScore()
    {
        // Four of the rank's five letters are held: a fall offers the last letter instead of a revive.
        ZPlayerPrefs.SetInt("PLAYER_MISSION_PROGRESS", 4);
        PlayerController player = Play();
        RunFor(1f);
        // A rock is hit before the last letter comes.
        player.ResetInvulnerability();
        Assert.True(player.TransitionToStumbleOnHittingRock());
        RunUntil(() => Active("LCCloseButton"), 10f);
        // Declining the letter offer goes straight to the game over screen.
        Click("LCCloseButton");
        Assert.True(Active("GameOverScreen"));
        int score = ScoreManager.GetInstance().GetScore();
        // After Restart the high score read is the saved one, equal to this run's score.
        Restart();
        Assert.True(score > 0);
        Assert.Equal(score, ScoreManager.GetHighScore());
    }
}
