/*
 * Drives game components frame by frame through EngineLoop and checks what they do: a clock
 * needle's rotation, a rotation animation that locks a button while it runs, and Program.Main
 * reading frame commands from standard input.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FrameLoopTests : Scene
{
    [Fact]
    public void UpdateTurnsTheClockNeedleEachFrame()
    {
        ClockNeedleMover needle = new GameObject("needle").AddComponent<ClockNeedleMover>();
        RunFor(1f);
        // Precision 0 compares the angles rounded to whole degrees.
        Assert.Equal(270f, needle.transform.eulerAngles.z, 0);
    }

    [Fact]
    public void RotationAnimationWaitsThenSpinsBackAndUnlocksTheButton()
    {
        Button button = new GameObject("target").AddComponent<Button>();
        // handler is assigned inside the callback and used right after LoadScene returns, so the
        // test relies on the callback having run by then.
        RotationAnimationHandler handler = null;
        EngineLoop.LoadScene(() =>
        {
            handler = new GameObject("handler").AddComponent<RotationAnimationHandler>();
            handler.targets = new[] { button.transform };
            handler._Speed = 180f;
        });

        handler.InitiateRotationAnim();
        Assert.False(button.interactable);
        RunFor(0.05f);
        Assert.Equal(270f, button.transform.eulerAngles.z, 1);

        RunFor(1f);
        Assert.Equal(0f, button.transform.rotation.eulerAngles.z, 1);
        Assert.True(button.interactable);
    }

    [Fact]
    public void TheStartRunsFramesFromStandardInputAndQuits()
    {
        TextReader input = Console.In;
        Console.SetIn(new StringReader("frames 60\ntap\nback\nquit\n"));
        try
        {
            Assert.Equal(0, Program.Main(new string[0]));
        }
        finally
        {
            // Restored in finally so that later tests read the real standard input.
            Console.SetIn(input);
        }
        Assert.True(Time.frameCount >= 60);
    }
}
