using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts as a new start of the program: an empty scene, a fresh program data folder and
// the game's static state as it is before anything runs.
public abstract class Scene : IDisposable
{
    protected Scene()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
        EngineLoop.Reset();
        ResetGameStatics();
        UnityEngine.Random.InitState(1);
    }

    // The game's static fields as they are before any of its code runs, taken once.
    // An empty collection is noted as such then, since the same object fills up later.
    static readonly List<(FieldInfo Field, object Value, bool Empty)> InitialStatics = typeof(GameManager).Assembly.GetTypes()
        .Where(type => !type.IsGenericTypeDefinition)
        .SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(field => !field.IsLiteral)
        .Select(field => (field, field.GetValue(null)))
        .Select(pair => (pair.Item1, pair.Item2, pair.Item2 is ICollection collection && collection.Count == 0 && !(pair.Item2 is Array))).ToList();

    // The program stops and starts again with the same data folder.
    protected static void Restart()
    {
        EngineLoop.Reset();
        ResetGameStatics();
    }

    static void ResetGameStatics()
    {
        StopBackgroundWork();
        foreach ((FieldInfo field, object value, bool emptyCollection) in InitialStatics)
        {
            if (field.IsInitOnly)
            {
                if (emptyCollection)
                    value.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(value, null);
            }
            else
                field.SetValue(null, emptyCollection ? Activator.CreateInstance(value.GetType()) : value);
        }
    }

    // A program that ends takes its background thread with it. Here the last start's thread lives
    // on, so its queued tasks are dropped and the task it is running ends before the statics go back.
    static void StopBackgroundWork()
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        object utils = typeof(ThreadingUtils).GetField("_I", Private).GetValue(null);
        if (utils == null)
            return;
        Queue queue = (Queue)typeof(ThreadingUtils).GetField("_BGTaskQueue", Private).GetValue(utils);
        ManualResetEventSlim ran = new ManualResetEventSlim();
        lock (queue.SyncRoot)
        {
            queue.Clear();
            queue.Enqueue(new ThreadingUtils.ThreadedTask(ran.Set));
        }
        ((AutoResetEvent)typeof(ThreadingUtils).GetField("_ARE", Private).GetValue(utils)).Set();
        ran.Wait(TimeSpan.FromSeconds(30));
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    protected static void Click(string name)
    {
        UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == name && b.isActiveAndEnabled).onClick.Invoke();
        EngineLoop.Frame();
    }

    // The device's back key.
    protected static void Back()
    {
        Input.HostKeyDown(KeyCode.Escape);
        EngineLoop.Frame();
    }

    protected static bool Active(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name && t.gameObject.activeInHierarchy);
    }

    protected static void RunUntil(Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds / EngineLoop.FixedDelta && !done(); i++)
            EngineLoop.Frame();
        Assert.True(done());
    }

    // A returning player: the tutorial is done and a language was picked.
    protected static void ReturningPlayer()
    {
        PlayerPrefs.SetInt(TutorialModeManager.PLAYERPREF_TUTORIAL_KEY, (int)TutorialPhaseTypes.COMPLETE);
        PlayerPrefs.SetInt("Language_Selected", (int)Language.ENGLISH);
    }

    // What the program writes to standard output (its log) while the action runs.
    protected static string Logged(Action action)
    {
        StringWriter log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(stdout);
        }
        return log.ToString();
    }

    protected static void RunFor(float seconds)
    {
        EngineLoop.Frames(Mathf.CeilToInt(seconds / EngineLoop.FixedDelta));
    }
}
