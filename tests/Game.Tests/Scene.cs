using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene and a fresh program data folder.
public abstract class Scene : IDisposable
{
    protected Scene()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    protected static void RunFor(float seconds)
    {
        EngineLoop.Frames(Mathf.CeilToInt(seconds / EngineLoop.FixedDelta));
    }
}
