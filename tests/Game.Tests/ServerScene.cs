using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A test against the game-server stand-in, started for the test and stopped after it; the
// multiplayer tests' shared steps.
public abstract class ServerScene : Scene, IDisposable
{
    protected ServerScene()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Start());
    }

    void IDisposable.Dispose()
    {
        GameServer.Current.Stop();
        Environment.SetEnvironmentVariable("GAME_SERVER", null);
        Environment.SetEnvironmentVariable("DEVICE_ONLINE", null);
        Dispose();
    }

    // Frames with a short real pause each, so the server's answers arrive; as many real seconds
    // at least, since an answer whose code runs for the first time in the process can be slow.
    protected static new void RunUntil(Func<bool> done, float seconds = 10f)
    {
        System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
        for (int i = 0; (i < seconds / EngineLoop.FixedDelta || watch.Elapsed.TotalSeconds < seconds) && !done(); i++)
        {
            EngineLoop.Frame();
            System.Threading.Thread.Sleep(1);
        }
        Assert.True(done());
    }

    protected static string TextOf(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    // Types on the virtual keyboard and accepts.
    protected static void Type(string text)
    {
        foreach (char c in text)
            Click("Key" + c);
        Click("KeyAccept");
    }

    // The program started on a player's data folder by a returning player of this rank.
    protected static void StartAt(string folder, int rank = 2)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
        Restart();
        ReturningPlayer();
        PlayerPrefs.SetInt("PLAYER_RANK", rank);
        MainScene.Load();
        RunFor(1.5f);
    }

    // Multiplayer, then past the gateway that a player new to addas sees.
    protected static void OpenListing()
    {
        Click("MultiplayerButton");
        if (Active("AddaGatewayPopup"))
            Click("GatewayCloseButton");
        Assert.True(Active("AddaListingScreen"));
    }

    // Name, then a selfie; the profile is registered on the server, and its id is given.
    protected static string MakeProfile(string name)
    {
        Assert.True(Active("AddaUserInputScreen"));
        Type(name);
        Click("PicTakeButton");
        RunFor(1f);
        Click("PicConfirmButton");
        RunUntil(() => MultiplayerModeHandler.GetActivePlayerId() != null);
        return MultiplayerModeHandler.GetActivePlayerId();
    }

    // From the listing: profile first when there is none, then the adda's name; gives its code.
    protected static string CreateAdda(string player, string adda)
    {
        Click("AddaCreateButton");
        if (MultiplayerModeHandler.GetActivePlayerId() == null)
        {
            MakeProfile(player);
            Click("AddaSummaryOkButton");
        }
        Type(adda);
        RunUntil(() => Active("AddaSummaryScreen"));
        return TextOf("AddaCode");
    }

    protected static string NewFolder()
    {
        return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    }
}
