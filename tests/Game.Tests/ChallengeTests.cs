using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Game.SimpleEventSystem;
using Xunit;
using Object = UnityEngine.Object;

// The challenge run of an adda, from the start, against the game-server stand-in: two players in
// one adda (RAVI created it, MEERA joined and plays), the laddoo-collection challenge the server
// starts first.
public class ChallengeTests : ServerScene
{
    string _code, _ravi, _meera, _raviFolder;

    static MultiplayerModeHandler Handler()
    {
        return Object.FindObjectOfType<MultiplayerModeHandler>();
    }

    static string CountDown()
    {
        return Handler()._MultiplayerUIElements.GetComponent<MultiplayerTimerScript>()._Timer.GetComponent<Text>().text;
    }

    static void Start(string folder)
    {
        StartAt(folder);
        OpenListing();
    }

    // RAVI creates the adda, MEERA joins it and her program stays up on the adda's screen.
    void TwoPlayers()
    {
        _raviFolder = NewFolder();
        Start(_raviFolder);
        _code = CreateAdda("RAVI", "GANG");
        _ravi = MultiplayerModeHandler.GetActivePlayerId();
        Click("AddaSummaryOkButton");

        Start(NewFolder());
        Click("AddaJoinButton");
        Type(_code);
        RunUntil(() => Active("AddaUserInputScreen"));
        _meera = MakeProfile("MEERA");
        Click("AddaSummaryOkButton");
        RunUntil(() => Active("AddaInfoScreen") && TextOf("AddaPlayerPanel0/Name").Length > 0);
    }

    // Back on the listing, a tap on the adda's row opens it again with the server's latest.
    void EnterAdda()
    {
        Click("AddaInfoBackButton");
        RunUntil(() => Active("AddaRow_" + _code));
        Click("AddaRow_" + _code);
        RunUntil(() => Active("AddaInfoScreen") && TextOf("AddaPlayerPanel0/Name").Length > 0);
    }

    // RAVI has played the running challenge with this score; MEERA's adda screen shows it.
    void RaviHasPlayed(long score)
    {
        Adda().Participants[_ravi]["score"] = score;
        Adda().Participants[_ravi]["last_challenge_iid_played"] = Adda().ChallengeIid;
        Adda().ParticipantVersions[_ravi]++;
        EnterAdda();
    }

    // MEERA taps RAVI's row and picks a poke of the store: the first is the fog for 30 notes
    // (or a video), the third the pitchkaari for 40.
    static void PokeRavi(int panelNum = 1)
    {
        int row = Enumerable.Range(0, MainScene.AddaPlayerPanels).First(i => TextOf("AddaPlayerPanel" + i + "/Name") == "RAVI");
        Click("AddaPlayerPanel" + row + "Button");
        Assert.True(Active("AddaPokeStore"));
        Click("PokeStorePanel" + panelNum);
    }

    static GameServer.Adda Adda()
    {
        return GameServer.Current.Addas.Single();
    }

    // Play opens once the challenge clock has ticked, a real second after the screen shows; the
    // boosts are bought in the nitro store on the way.
    static void PlayChallenge(int boosts = 0)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < 1.5)
        {
            EngineLoop.Frame();
            System.Threading.Thread.Sleep(10);
        }
        Click("AddaPlayButton");
        RunUntil(() => Active("BoostPlayButton"));
        for (int i = 0; i < boosts; i++)
            Click("BoostGetButton");
        Click("BoostPlayButton");
        RunUntil(() => Active("PlayButton"));
        Click("PlayButton");
    }

    // The laddoo challenge from its 3-2-1-GO to the timer's game over (60 s of play after 3).
    static void RunToTheEnd()
    {
        RunUntil(() => Handler()._MultiplayerGameOverScreen.activeSelf, 70f);
    }

    [Fact]
    public void PlayInAnAddaCountsDownThenRunsTheChallengeOnItsTerrains()
    {
        TwoPlayers();
        PlayChallenge();
        Assert.Equal("3", CountDown());
        RunFor(1.6f);
        Assert.Equal("2", CountDown());
        RunFor(1f);
        Assert.Equal("1", CountDown());
        Assert.False(GameManager.Instance.IsGamePlaying());
        RunFor(0.5f);
        Assert.Equal("Go!", CountDown());
        Assert.True(GameManager.Instance.IsGamePlaying());
        Assert.Equal("Collect the most laddoos", TextOf("ChallengeObjective"));
        Assert.Equal(AddaChallengeType.Laddoo_Collection, AddaChallengeModeHandler.GetInstance().GetActiveChallengeType());
        RunFor(10f);
        Assert.StartsWith("adda_laddoo_", GameTerrainHandler.GetReference().CurrentTerrainName());
    }

    // MEERA joins through RAVI's invite link, plays the challenge, and her score is on RAVI's adda screen.
    [Fact]
    public void APlayerWhoJoinedThroughTheInviteLinkPlaysTheChallengeAndTheCreatorSeesTheScore()
    {
        _raviFolder = NewFolder();
        Start(_raviFolder);
        _code = CreateAdda("RAVI", "GANG");
        Click("AddaSummaryOkButton");
        RunUntil(() => Active("AddaInfoScreen"));
        Click("AddaPlayerPanel1Button");
        Environment.SetEnvironmentVariable("BRANCH_LINK", PhoneApps.Shares.Last().Text.Split(' ').Last());
        StartAt(NewFolder());
        Environment.SetEnvironmentVariable("BRANCH_LINK", null);
        Click("DeeplinkContinueButton");
        RunUntil(() => Active("AddaUserInputScreen"));
        _meera = MakeProfile("MEERA");
        Click("AddaSummaryOkButton");
        RunUntil(() => Active("AddaInfoScreen") && TextOf("AddaPlayerPanel0/Name").Length > 0);
        PlayChallenge();
        RunToTheEnd();
        int laddoos = LaddooController.GetLaddoosCollected();
        RunUntil(() => Convert.ToInt64(Adda().Participants[_meera]["score"]) == laddoos);

        Start(_raviFolder);
        RunUntil(() => Active("AddaRow_" + _code));
        Click("AddaRow_" + _code);
        RunUntil(() => Active("AddaInfoScreen") && TextOf("AddaPlayerPanel0/Name") == "MEERA");
        Assert.Equal("" + laddoos, TextOf("AddaPlayerPanel0/Score"));
    }

    [Fact]
    public void TheLaddoosCollectedAreTheScoreTheServerAndTheLeaderboardGetAndABetterOneLeads()
    {
        TwoPlayers();
        RaviHasPlayed(3L);
        Assert.Equal("RAVI", TextOf("AddaPlayerPanel0/Name"));
        PlayChallenge();
        RunUntil(() => LaddooController.GetLaddoosCollected() > 3, 20f);
        ChallengeTypeEvaluator evaluator = AddaChallengeModeHandler.GetInstance().GetActiveChallengeEvaluator();
        Assert.Equal(_meera, evaluator.GetCurrentLeader().ParticipantID);
        RunToTheEnd();
        int laddoos = evaluator.GetFinalScore();
        Assert.Equal(laddoos, LaddooController.GetLaddoosCollected());

        RunUntil(() => Convert.ToInt64(Adda().Participants[_meera]["score"]) == laddoos);
        EnterAdda();
        RunUntil(() => TextOf("AddaPlayerPanel0/Name") == "MEERA");
        Assert.Equal("" + laddoos, TextOf("AddaPlayerPanel0/Score"));
        Assert.Equal("3", TextOf("AddaPlayerPanel1/Score"));
        RunUntil(() => GameServer.Current.AddaPlayers[_ravi].Notifications.Any(n => (string)n["message"] == "MEERA has the highest score in GANG!"));
    }

    [Fact]
    public void AScoreTheServerFailsToTakeIsOfferedAgainAndTheScreenClosesOnceItIsIn()
    {
        TwoPlayers();
        GameServer.Current.Route("POST", "/adda/score/submit", request => GameServer.Response.Json(new System.Collections.Generic.Dictionary<string, object> { { "error", "Busy" } }, 503));
        PlayChallenge();
        RunToTheEnd();
        long laddoos = LaddooController.GetLaddoosCollected();
        RunUntil(() => Active("CompleteTryAgainButton"));
        Assert.Equal("Score update was unsuccessful", TextOf("CompleteError"));
        Assert.True(laddoos > 0);
        Assert.Equal(0L, Convert.ToInt64(Adda().Participants[_meera]["score"]));

        GameServer.Current.AddChallengeRoutes();
        Click("CompleteTryAgainButton");
        RunUntil(() => !Active("AddaChallengeCompleteScreen"));
        Assert.Equal(laddoos, Convert.ToInt64(Adda().Participants[_meera]["score"]));
    }

    [Fact]
    public void TheServerKeepsTheBestScoreAndRefusesOneForAnEndedChallenge()
    {
        TwoPlayers();
        AddaAPIManager api = MultiplayerModeHandler.GetAddaAPIManager();
        AddaAPIModel.Details details = null;
        api.GetAddaDetails(Adda().Id, (err, d) => details = d);
        RunUntil(() => details != null);
        string[] errors = new string[3];
        api.SubmitScore(details, 20, (err, d) => errors[0] = err ?? "ok");
        RunUntil(() => errors[0] != null);
        api.SubmitScore(details, 5, (err, d) => errors[1] = err ?? "ok");
        RunUntil(() => errors[1] != null);
        Assert.Equal(new[] { "ok", "ok" }, errors.Take(2));
        Assert.Equal(20L, Convert.ToInt64(Adda().Participants[_meera]["score"]));

        Adda().ChallengeEnd = 0;
        api.SubmitScore(details, 50, (err, d) => errors[2] = err ?? "ok");
        RunUntil(() => errors[2] != null);
        Assert.Equal(GameServer.ErrorChallengeOver, errors[2]);
        Assert.Equal(20L, Convert.ToInt64(Adda().Participants[_meera]["score"]));
    }

    // The adda screen plays queued pokes one after another; a poke it cannot animate (no type, or
    // a sender without a panel) must still let the queue go on.
    [Fact]
    public void APokeThatCannotBeAnimatedStillEndsItsTurn()
    {
        TwoPlayers();
        AddaInfoScreen info = MultiplayerModeHandler.GetAddaInfoScreenRef();
        System.Reflection.MethodInfo start = typeof(AddaInfoScreen).GetMethod("StartPokeAnimation", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        int done = 0;
        Action onComplete = () => done++;
        start.Invoke(info, new object[] { _ravi, _meera, PokeType.None, onComplete });
        start.Invoke(info, new object[] { "nobody", _meera, PokeType.FogOfWar, onComplete });
        Assert.Equal(2, done);
    }

    [Fact]
    public void APokeBoughtForNotesIsSentAndTheOtherPlayersNextRunShowsItThenEndsIt()
    {
        TwoPlayers();
        MultiplayerModeHandler.AddNotes(40);
        PokeRavi();
        RunUntil(() => MultiplayerModeHandler.GetNumberOfNotes() == 10);
        System.Collections.Generic.Dictionary<string, object> poke = (System.Collections.Generic.Dictionary<string, object>)Adda().Pokes[_ravi].Single();
        Assert.Equal((long)PokeType.FogOfWar, poke["type"]);
        Assert.Equal(_meera, poke["from_participant_id"]);

        Start(_raviFolder);
        RunUntil(() => Active("AddaRow_" + _code));
        Click("AddaRow_" + _code);
        RunUntil(() => Active("AddaInfoScreen") && TextOf("AddaPlayerPanel0/Name").Length > 0);
        PlayChallenge();
        RunUntil(() => Active("FogPoke"), 25f);
        Assert.True(Active("TauntPoke"));
        Assert.Equal("Fog! Can you see the road?", TextOf("TauntText"));
        RunUntil(() => Active("Fog") && !Active("TauntPoke"), 3f);
        RunUntil(() => !Active("FogPoke"), 10f);
    }

    [Fact]
    public void APokeWithTooFewNotesIsNotSent()
    {
        TwoPlayers();
        MultiplayerModeHandler.AddNotes(20);
        PokeRavi(3);
        RunFor(1f);
        Assert.True(Active("AddaPokeStore"));
        Assert.False(Adda().Pokes.ContainsKey(_ravi));
        Assert.Equal(20, MultiplayerModeHandler.GetNumberOfNotes());
    }

    [Fact]
    public void APokeOverTheServersLimitIsNotSentAndCostsNothing()
    {
        TwoPlayers();
        GameServer.Current.PokeLimit = 0;
        MultiplayerModeHandler.AddNotes(40);
        PokeRavi();
        RunUntil(() => GameServer.Current.Received.Any(r => r.Path == "/adda/poke"));
        RunFor(1f);
        Assert.Empty(Adda().Pokes[_ravi]);
        Assert.Equal(40, MultiplayerModeHandler.GetNumberOfNotes());
        Assert.False(Active("AddaLoadingScreen"));
    }

    [Fact]
    public void APokeTheServerFailsToTakeLeavesNoLoadingScreen()
    {
        TwoPlayers();
        GameServer.Current.Route("POST", "/adda/poke", request => GameServer.Response.Json(new System.Collections.Generic.Dictionary<string, object> { { "error", "Busy" } }, 503));
        MultiplayerModeHandler.AddNotes(40);
        PokeRavi();
        RunUntil(() => GameServer.Current.Received.Any(r => r.Path == "/adda/poke"));
        RunFor(1f);
        Assert.False(Active("AddaLoadingScreen"));
        Assert.Equal(40, MultiplayerModeHandler.GetNumberOfNotes());
    }

    // A rock in a challenge run: the player stumbles, flickers and runs on to the challenge's own
    // end, with no single-player game over and nothing added to the single-player laddoos or score.
    [Fact]
    public void AFallInAChallengeRunFlickersAndTheRunGoesOnToItsEnd()
    {
        TwoPlayers();
        RaviHasPlayed(1000L);
        int laddoos = LaddooController.GetTotalLaddoos();
        PlayChallenge();
        RunUntil(() => PlayerUtil.ThePlayerController().HasPlayerStumbledOrFallen(), 20f);
        RunFor(10f);
        Assert.True(GameManager.Instance.IsGamePlaying());
        RunToTheEnd();

        Assert.False(Active("GameOverScreen"));
        Assert.Equal(laddoos, LaddooController.GetTotalLaddoos());
        Assert.Equal(0, ScoreManager.GetHighScore());
        // Short of RAVI's top score, the result is not told as an equal one.
        RunUntil(() => Active("CompleteTitle"));
        Assert.Equal("KUDOS", TextOf("CompleteTitle"));
    }

    // The boosts bought for a run are offered again on a replay only until the challenge run ends.
    [Fact]
    public void ABoughtBoostIsNotOfferedFreeOnceTheChallengeRunHasEnded()
    {
        TwoPlayers();
        MultiplayerModeHandler.AddNotes(50);
        PlayChallenge(boosts: 1);
        Assert.Equal(1, MultiplayerModeHandler.GetDefaultNumberOfBoosts());
        RunToTheEnd();
        Assert.Equal(0, MultiplayerModeHandler.GetDefaultNumberOfBoosts());
    }

    [Fact]
    public void QuittingTheAppInAChallengeRunEndsTheChallengeAbruptly()
    {
        TwoPlayers();
        int abrupt = 0;
        SimpleEventManager.RegisterForEvent(GameEvents.Challenge_Ended_abruptly, () => abrupt++);
        PlayChallenge();
        RunFor(5f);
        Program.ReadCommands(new StringReader("frames 450\nquit\n"));
        Assert.Equal(1, abrupt);
    }
}
