/*
 * Tests the start scene against a local game server that the test starts and whose address it puts
 * in the GAME_SERVER environment variable. Each test sets up the server's app config, routes,
 * experiments or certificate before StartGame loads the scene as a returning player. Because the
 * game answers HTTP on other threads, Wait pumps frames with short real sleeps until a condition
 * holds. State that must outlive a Restart is checked through files under persistentDataPath and
 * through PlayerPrefs keys. Dispose clears the variable and stops the current server before the
 * base cleanup, so no test sees another's server.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// From the start's scene with the game-server stand-in: the downloaded app config, the
// experiments, the analytics log and the pinned certificate.
public class ConfigTests : Scene, IDisposable
{
    /// <summary>
    /// PlayerPrefs keys for the experiments' state. The tests expect 1 while an experiment is on
    /// and 2 once it has ended, and GetInt returns 0 for a key never written.
    /// </summary>
    const string Experiment2State = "ExperimentsControlleR_Experiment2State";
    const string Experiment3State = "ExperimentsControlleR_Experiment3State";
    /// <summary>
    /// The revive costs the game ships with. A downloaded config is laid over them rather than
    /// replacing them: after the first test's download, key 0 keeps 20 while 1 and 5 become 7 and
    /// 9.
    /// </summary>
    static readonly Dictionary<int, int> BundledReviveCosts = new Dictionary<int, int> { { 0, 20 }, { 5, 40 } };

    static string DataFile(string name) => Path.Combine(Application.persistentDataPath, name);

    /// <summary>
    /// Held between calls because StartGame looks it up again after every scene load.
    /// transform.Find is used because it reaches the survey while it is inactive, which
    /// GameObject.Find does not.
    /// </summary>
    static GameObject Survey;

    void IDisposable.Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER", null);
        GameServer.Current?.Stop();
        Dispose();
    }

    static GameServer Serve(X509Certificate2 certificate = null)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Start(certificate));
        return GameServer.Current;
    }

    // Frames for up to 'seconds' of game time, or until 'done', with real time between them for
    // the HTTP worker and the background queue to answer.
    static void Wait(float seconds, Func<bool> done = null)
    {
        // Up to seconds / FixedDelta frames, with done checked before each one. If done is already
        // true, no frame runs. With a 0.02 fixed delta, Wait(5f) is at most 250 frames and about
        // 1.25 s of real sleep.
        for (int i = 0; i < seconds / EngineLoop.FixedDelta && (done == null || !done()); i++)
        {
            EngineLoop.Frame();
            Thread.Sleep(5);
        }
    }

    // A returning player's start: the title screen shows the main menu at once.
    static void StartGame()
    {
        ReturningPlayer();
        MainScene.Load();
        Survey = GameObject.Find("Canvas").transform.Find("DropOffSurvey").gameObject;
        RunFor(1f);
    }

    [Fact]
    public void TheDownloadedConfigIsPersistedAndInForceAfterTheNextStart()
    {
        GameServer server = Serve();
        // The keys are strings in the JSON, so the game has to read them as revive levels.
        server.AppConfig["laddooRevive"] = new Dictionary<string, object> { { "1", 7 }, { "5", 9 } };
        server.AppConfig["tutorial"] = new Dictionary<string, object> { { "showSkipSPTutorialButton", true } };
        StartGame();
        Wait(5f, () => File.Exists(DataFile("persisted-app-config.json")));
        Assert.True(AppConfigManager.showSkipSPTutorialButton);
        // A downloaded config is only saved during the session it arrives in and takes effect from
        // the next start.
        Assert.False(AppConfigManager.LaddooReviveAmount.ContainsKey(1));

        // With the server gone, the second start can only get 7 and 9 from the persisted file.
        server.Stop();
        Restart();
        StartGame();
        Assert.Equal(7, AppConfigManager.LaddooReviveAmount[1]);
        Assert.Equal(9, AppConfigManager.LaddooReviveAmount[5]);
        Assert.Equal(20, AppConfigManager.LaddooReviveAmount[0]);
    }

    [Fact]
    public void WithTheServerUnreachableTheBundledConfigIsUsedAndTheGameStarts()
    {
        // The address is set and then nothing listens on it, so every request from the game fails.
        Serve().Stop();
        StartGame();
        Wait(1f);
        Assert.Equal(BundledReviveCosts, AppConfigManager.LaddooReviveAmount);
        Click("PlayButton");
        RunFor(2f);
        Assert.Equal(GameState.IN_PLAY, GameManager.Instance._GameState);
    }

    [Fact]
    public void ABrokenAnswerOrPersistedFileLeavesTheBundledConfigInForce()
    {
        GameServer server = Serve();
        // This answer has JSON but none of the config's sections, and it must not be persisted.
        server.Route("GET", "/dwarpal/appConfig", request => GameServer.Response.Json(new Dictionary<string, object> { { "serverTime", 0 } }));
        StartGame();
        Wait(5f, () => server.Received.Any(r => r.Path == "/dwarpal/appConfig"));
        // The extra second gives the game time to handle the answer after the server has logged
        // the request.
        Wait(1f);
        Assert.False(File.Exists(DataFile("persisted-app-config.json")));

        // Malformed JSON, with an unclosed brace and a non-numeric level, must not displace the
        // bundled costs on the next start.
        File.WriteAllText(DataFile("persisted-app-config.json"), "{\"laddooRevive\": {\"one\": 3}");
        Restart();
        StartGame();
        Assert.Equal(BundledReviveCosts, AppConfigManager.LaddooReviveAmount);
    }

    [Fact]
    public void AnExperimentTheServerTurnsOnStaysOnForItsDaysUnderItsOwnKey()
    {
        GameServer server = Serve();
        server.AddExperiment(2, true, 3);
        StartGame();
        Wait(5f, () => Survey.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt(Experiment2State));
        Assert.Equal(0, PlayerPrefs.GetInt(Experiment3State));

        // The next start is on a device whose culture changed since the end date was saved.
        server.Experiments.Clear();
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes dates day-first with dots, so reading the saved end date must not depend on
        // the current culture. The finally restores the culture even if a start throws.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Restart();
            StartGame();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        Assert.True(Survey.activeSelf);

        // An end date one minute in the past, written in the invariant format, makes the next
        // start end the experiment and move its state to 2.
        PlayerPrefs.SetString("ExperimentsControlleR_Experiment2EndDate", DateTime.Now.AddMinutes(-1).ToString(CultureInfo.InvariantCulture));
        Restart();
        StartGame();
        Assert.False(Survey.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt(Experiment2State));
    }

    [Fact]
    public void AnsweringTheDropOffSurveyEndsItsExperimentOnlyAndForGood()
    {
        GameServer server = Serve();
        server.AddExperiment(2, true, 3);
        StartGame();
        Wait(5f, () => Survey.activeSelf);
        Click("Mall");
        Click("StoreCoinBankButton");
        Click("CoinBankPack0");
        Button submit = GameObject.Find("DropOffSubmitButton").GetComponent<Button>();
        // Submit stays disabled until an answer is picked.
        Assert.False(submit.interactable);
        Click("DropOffWalletButton");
        Assert.True(submit.interactable);
        Assert.Contains(":Wallet:Submit", Logged(() => Click("DropOffSubmitButton")));
        Assert.True(Active("DropOffThankYouScreen") && !Active("DropOffQuestionScreen"));
        // The thank-you screen shows for a while before the survey hides itself.
        RunFor(3f);
        Assert.False(Survey.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt(Experiment2State));
        Assert.Equal(0, PlayerPrefs.GetInt(Experiment3State));

        Restart();
        StartGame();
        // Each start asks for the experiments once, so a count of 2 means the second start has
        // heard from the server, which still has experiment 2 on, and the survey still stays
        // hidden.
        Wait(5f, () => server.Received.Count(r => r.Path == "/game/experimentsConfig") == 2);
        Wait(1f);
        Assert.False(Survey.activeSelf);
    }

    [Fact]
    public void ThePaymentExperimentsTheServerTurnsOnAreShownAlongAPurchase()
    {
        GameServer server = Serve();
        foreach (int experiment in new[] { 1, 2, 3, 4 })
            server.AddExperiment(experiment, true, 3);
        StartGame();
        // Experiment 4 is the last to be checked; the next line checks all four states.
        Wait(5f, () => PlayerPrefs.GetInt("ExperimentsControlleR_Experiment4State") == 1);
        Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { 1, 2, 3, 4 }.Select(i => PlayerPrefs.GetInt("ExperimentsControlleR_Experiment" + i + "State")));
        Click("Mall");
        Click("StoreCoinBankButton");
        Assert.True(Survey.activeSelf && Active("PaymentMethodExperiment") && Active("BuyButtonExperiment"));
        Click("CoinBankPack0");
        Wait(3f, () => Active("PaymentMethodPopUp"));
        Assert.True(Active("PaymentMethodPopUp"));
        Click("PaymentWalletButton");
        Click("PaymentSubmitButton");
        Assert.True(Active("PaymentPostSubmitScreen"));
        // The wallet's purchase goes to the store after the post-submit screen, fails, and the survey asks.
        Wait(3f, () => Active("DropOffQuestionScreen"));
        // Closing without an answer logs None as the answer.
        Assert.Contains(":None:Close", Logged(() => Click("DropOffCloseButton")));
    }

    [Fact]
    public void AnalyticsEventsReachTheServersLogAndWaitWhileItIsUnreachable()
    {
        Serve().Stop();
        StartGame();
        // Events raised while offline are kept in a log file on disk.
        Wait(20f);
        Assert.True(File.Exists(DataFile("custom_analytics.log")));

        // A new server at a new address, which the running game reaches without a restart.
        GameServer server = Serve();
        Wait(20f, () => server.AnalyticsEvents.Count > 0);
        // Single means the launch is the only event and it was delivered once.
        Dictionary<string, object> launch = server.AnalyticsEvents.Single();
        Assert.Equal("lifecycle", launch["cat"]);
        Assert.Equal("launch", launch["act"]);
        Wait(1f, () => !File.Exists(DataFile("custom_analytics.log")));
        Assert.False(File.Exists(DataFile("custom_analytics.log")));
    }

    [Fact]
    public void EachGameOverPostsItsRunsAnalyticsWithItsScoreAndReason()
    {
        GameServer server = Serve();
        StartGame();
        Click("PlayButton");
        // With no input, the run goes on until the player dies.
        Wait(90f, () => Active("GameOverScreen"));
        int score = ScoreManager.GetInstance()._scoreToDisplay;
        Wait(20f, () => server.AnalyticsEvents.Any(e => (string)e["act"] == "Analytics_On_SinglePlayer_GameOver"));
        Dictionary<string, object> gameOver = server.AnalyticsEvents.Single(e => (string)e["act"] == "Analytics_On_SinglePlayer_GameOver");
        Assert.True(score > 0);
        Assert.Equal(score, Convert.ToInt32(gameOver["Score"]));
        Assert.Equal("Die", gameOver["GameOver Reason"]);
        Assert.Equal(NewStoreManager.GetSelectedPlayableCharacter().ToString(), gameOver["Character Chosen"]);

        // The run that play again starts posts its own.
        Click("PlayAgainButton");
        // The base class's RunUntil, which waits on game time only.
        RunUntil(() => Active("GameOverScreen"), 90f);
        score = ScoreManager.GetInstance()._scoreToDisplay;
        // A count of 2 proves the second run posted its own event rather than the first being sent
        // again.
        Wait(20f, () => server.AnalyticsEvents.Count(e => (string)e["act"] == "Analytics_On_SinglePlayer_GameOver") == 2);
        Assert.Equal(score, Convert.ToInt32(server.AnalyticsEvents.Last(e => (string)e["act"] == "Analytics_On_SinglePlayer_GameOver")["Score"]));
    }

    [Fact]
    public void TheGameServiceIsRefusedWhenItsCertificateIsNotThePinnedOne()
    {
        using RSA key = RSA.Create(2048);
        // A self-signed certificate for the service's host name, valid from a day ago to a day
        // ahead. Only the pin can cause it to be refused.
        CertificateRequest request = new CertificateRequest("CN=service.game.example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        // Exported to PFX and loaded back so that the certificate carries its private key for the
        // server's TLS.
        GameServer server = Serve(X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null));
        string log = Logged(() =>
        {
            StartGame();
            Wait(3f);
        });
        Assert.Contains("The certificate chain of service.game.example was refused", log);
        // Refused during the handshake, so the server records no request and no config gets
        // persisted.
        Assert.Empty(server.Received);
        Assert.False(File.Exists(DataFile("persisted-app-config.json")));
    }
}
