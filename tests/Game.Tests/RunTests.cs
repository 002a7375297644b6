using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RunTests : Scene
{
    static void Click(string name)
    {
        Object.FindObjectsOfType<Button>().First(b => b.name == name && b.isActiveAndEnabled).onClick.Invoke();
        EngineLoop.Frame();
    }

    [Fact]
    public void PlayStartsARunThatMovesDownTheSlope()
    {
        MainScene.Load();
        RunFor(1f);
        Click("PlayButton");
        PlayerController player = Object.FindObjectOfType<PlayerController>();
        RunFor(2f);
        Vector3 start = player._VirtualSpacePosition;
        int score = ScoreManager.GetInstance().GetScore();
        RunFor(2f);
        Assert.True(player._VirtualSpacePosition.x > start.x + 10);
        Assert.True(player._VirtualSpacePosition.y < start.y);
        Assert.True(ScoreManager.GetInstance().GetScore() > score);
    }
}
