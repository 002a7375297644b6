using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The adda's own screen, from the start, against the game-server stand-in: two players in one
// adda (RAVI created it, MEERA joined), the leaderboard, the boost and notes stores, the
// notifications and the winner's claim.
public class AddaTests : ServerScene
{
    string _code, _ravi, _meera, _raviFolder, _meeraFolder;

    // The program started on a player's data folder, with the mode selector up.
    static void Start(string folder)
    {
        StartAt(folder);
        Assert.True(Active("AddaModeSelectorScreen"));
    }

    // RAVI creates the adda and MEERA joins it; MEERA's program stays up.
    void TwoPlayers()
    {
        _raviFolder = NewFolder();
        _meeraFolder = NewFolder();
        Start(_raviFolder);
        OpenListing();
        _code = CreateAdda("RAVI", "GANG");
        _ravi = MultiplayerModeHandler.GetActivePlayerId();
        Click("AddaSummaryOkButton");

        Start(_meeraFolder);
        OpenListing();
        Click("AddaJoinButton");
        Type(_code);
        RunUntil(() => Active("AddaUserInputScreen"));
        _meera = MakeProfile("MEERA");
        Click("AddaSummaryOkButton");
        RunUntil(() => MultiplayerModeHandler.GetNumberOfAddas() == 1);
    }

    static GameServer.Adda Adda()
    {
        return GameServer.Current.Addas.Single();
    }

    // Both played the running challenge, as the server records a posted score.
    void Scores(long ravi, long meera)
    {
        foreach ((string id, long score) in new[] { (_ravi, ravi), (_meera, meera) })
        {
            Adda().Participants[id]["score"] = score;
            Adda().Participants[id]["scored_at_ts"] = 1L;
            Adda().Participants[id]["last_challenge_iid_played"] = Adda().ChallengeIid;
            Adda().ParticipantVersions[id]++;
        }
    }

    // Joining put MEERA in the adda's screen; back on the listing, a tap on the adda's row opens
    // it again with the server's latest.
    void EnterAdda()
    {
        Click("AddaInfoBackButton");
        RunUntil(() => Active("AddaRow_" + _code));
        Click("AddaRow_" + _code);
        RunUntil(() => Active("AddaInfoScreen") && TextOf("AddaPlayerPanel0/Name").Length > 0);
    }

    // Play opens once the challenge clock has ticked, a real second after the screen shows.
    static void WaitForTheChallengeClock()
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < 1.5)
        {
            EngineLoop.Frame();
            System.Threading.Thread.Sleep(10);
        }
    }

    [Fact]
    public void TheLeaderboardListsThePlayersHighestScoreFirst()
    {
        TwoPlayers();
        Scores(ravi: 300, meera: 500);
        EnterAdda();

        Assert.Equal(new[] { "MEERA", "RAVI" }, new[] { TextOf("AddaPlayerPanel0/Name"), TextOf("AddaPlayerPanel1/Name") });
        Assert.Equal(new[] { "500", "300" }, new[] { TextOf("AddaPlayerPanel0/Score"), TextOf("AddaPlayerPanel1/Score") });
        Assert.False(Active("AddaPlayerPanel2/Name"));
    }

    [Fact]
    public void ABoostSpendsItsNotesAndWithTooFewNotesNothingIsSpent()
    {
        TwoPlayers();
        MultiplayerModeHandler.AddNotes(60);
        EnterAdda();
        WaitForTheChallengeClock();
        Click("AddaPlayButton");
        RunUntil(() => Active("AddaBoostStore"));

        Click("BoostGetButton");
        Assert.Equal(10, MultiplayerModeHandler.GetNumberOfNotes());
        Assert.Equal(1, Object.FindObjectOfType<AddaBoostStore>().Boosts);
        Click("BoostGetButton");
        Assert.Equal(10, MultiplayerModeHandler.GetNumberOfNotes());
        Assert.False(MultiplayerModeHandler.SpendNotes(11));
        Assert.Equal(10, MultiplayerModeHandler.GetNumberOfNotes());
    }

    [Fact]
    public void ClosingTheBoostStoreWithoutPlayingKeepsTheFreePlay()
    {
        TwoPlayers();
        EnterAdda();
        WaitForTheChallengeClock();
        Click("AddaPlayButton");
        RunUntil(() => Active("AddaBoostStore"));
        Assert.True(Active("BoostPlayButton"));
        Click("BoostStoreCloseButton");
        WaitForTheChallengeClock();
        Click("AddaPlayButton");
        RunUntil(() => Active("AddaBoostStore"));

        Assert.True(Active("BoostPlayButton"));
        Assert.False(Active("BoostReplayVideoButton"));
    }

    [Fact]
    public void ANotesPackRefusedByBillingGrantsNothing()
    {
        TwoPlayers();
        EnterAdda();
        Click("AddaInfoNotesButton");
        Assert.True(Active("AddaNotesStore"));
        Click("NotesPackButton1");
        RunFor(1f);

        Assert.Equal(0, MultiplayerModeHandler.GetNumberOfNotes());
        Assert.True(Active("AddaNotesStore"));
    }

    [Fact]
    public void TheOtherPlayersHighestScoreNotificationIsListed()
    {
        const string message = "MEERA has the highest score in GANG!";
        TwoPlayers();
        Scores(ravi: 300, meera: 500);
        MultiplayerModeHandler.SetCheckHighestScore(true);
        EnterAdda();
        RunUntil(() => GameServer.Current.AddaPlayers[_ravi].Notifications.Any(n => (string)n["message"] == message));
        Assert.False(MultiplayerModeHandler.ShouldCheckHighestScore());

        Start(_raviFolder);
        RunUntil(() => TextOf("NotificationCount") == "" + GameServer.Current.AddaPlayers[_ravi].Notifications.Count);
        Click("NotificationsButton");
        RunFor(0.5f);

        Assert.Contains(message, Object.FindObjectsOfType<AddaNotificationListPanel>().Where(p => p.gameObject.activeInHierarchy)
            .Select(p => p.GetComponentInChildren<Text>().text));
    }

    [Fact]
    public void PassingAPlayerSeenAheadBeforeNotifiesOnlyThatPlayer()
    {
        TwoPlayers();
        Scores(ravi: 300, meera: 100);
        EnterAdda();
        Scores(ravi: 300, meera: 500);
        MultiplayerModeHandler.SetCheckBeatScore(true);
        EnterAdda();
        RunUntil(() => GameServer.Current.AddaPlayers[_ravi].Notifications.Any(n => (string)n["message"] == "MEERA beat your score in GANG!"));

        Assert.False(MultiplayerModeHandler.ShouldCheckBeatScore());
        Assert.DoesNotContain(GameServer.Current.AddaPlayers[_meera].Notifications, n => ((string)n["message"]).Contains("beat"));
    }

    // The refresh button reads the challenge's new end, and from then on only that end is counted down.
    [Fact]
    public void ARefreshCountsDownToTheChallengesNewEndOnly()
    {
        TwoPlayers();
        EnterAdda();
        WaitForTheChallengeClock();
        Text timer = (Text)typeof(AddaInfoScreen).GetField("_TxtAddaTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Object.FindObjectOfType<AddaInfoScreen>());
        Assert.StartsWith("23:59:", timer.text);

        Adda().ChallengeEnd = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 30;
        Click("AddaRefreshInfoButton");
        RunUntil(() => timer.text.StartsWith("00:00:"));
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < 2.5)
        {
            EngineLoop.Frame();
            System.Threading.Thread.Sleep(10);
            Assert.StartsWith("00:00:", timer.text);
        }
    }

    [Fact]
    public void TheWinnerClaimsTheRewardOnce()
    {
        TwoPlayers();
        Scores(ravi: 300, meera: 500);
        // MEERA played the challenge, which has now ended.
        PlayerPrefs.SetString("ADDA_LAST_CHALLENGE_PLAYED_" + Adda().Id, Adda().ChallengeIid);
        Adda().ChallengeEnd = 0;
        EnterAdda();
        RunUntil(() => Active("AddaWinnerScreen"));

        Click("WinnerClaimButton");
        Assert.Equal(MultiplayerModeHandler.GetRewardForRank(1), MultiplayerModeHandler.GetNumberOfNotes());
        Assert.False(Active("WinnerClaimButton"));
        Click("AddaRefreshInfoButton");
        RunFor(1f);
        Assert.Equal(100, MultiplayerModeHandler.GetNumberOfNotes());
        Assert.Null(MultiplayerModeHandler.GetLastChallengePlayedIID(Adda().Id));
    }

    // A new player opens Bheem's adda from the listing: Bheem's poke plays, then the player's poke
    // on the bot the tutorial points at is sent and played, and the tutorial asks for a play.
    [Fact]
    public void ANewPlayersTutorialPokeInBheemsAddaIsSentAndLeadsToPlay()
    {
        StartAt(NewFolder());
        OpenListing();
        // Bheem's adda answers "timeout" half the time (by its own design); the player waits for
        // the toast to go and tries again.
        Click("AddaRow_BHEEM");
        RunUntil(() => !Active("AddaLoadingScreen"));
        while (!Active("AddaInfoScreen"))
        {
            RunFor(3f);
            Click("AddaRefreshButton");
            RunFor(0.1f);
            Click("AddaRow_BHEEM");
            RunUntil(() => !Active("AddaLoadingScreen"));
        }
        RunUntil(() => Active("PokeIcon(Clone)"), 20f);
        Click("PokeIcon(Clone)");
        // The refresh after the poke goes through the same timeout: a seed under which it answers.
        UnityEngine.Random.InitState(1);
        Click("PokeStorePanel1");
        RunUntil(() => AddaTutorialStateManager.PokeTutorialState == PokeTutorialStates.PlayerSentPoke, 20f);

        Assert.True(Active("TutorialOverlayScreen"));
        Assert.False(Active("AddaLoadingScreen"));
    }
}
