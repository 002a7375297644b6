using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game loop driver, on the GameManager object. The game's parts give it their callbacks, and
/// it calls them when that happens:
/// - first play: once, when the game is first set up (the level data loaded);
/// - repeat play: every time a run is set up on the terrain's start, the first time right after the
///   first play (the title screen shows it), then on each restart and each return home;
/// - play started: when the run starts moving (GameManager's play and restart);
/// - game paused, game resumed, revive.
/// </summary>
public class PlayLoop : MonoBehaviour
{
    static List<Action> _FirstPlayCallbacks = new List<Action>();
    static List<Action> _RepeatPlayCallbacks = new List<Action>();
    static List<Action> _PlayStartedCallbacks = new List<Action>();
    static List<Action> _GamePausedCallbacks = new List<Action>();
    static List<Action> _GameResumedCallbacks = new List<Action>();
    static List<Action> _ReviveCallbacks = new List<Action>();

    bool _FirstPlayDone;

    public static void OnFirstPlay(Action callback)
    {
        _FirstPlayCallbacks.Add(callback);
    }

    public static void OnRepeatPlay(Action callback)
    {
        _RepeatPlayCallbacks.Add(callback);
    }

    public static void OnPlayStarted(Action callback)
    {
        _PlayStartedCallbacks.Add(callback);
    }

    public static void OnGamePaused(Action callback)
    {
        _GamePausedCallbacks.Add(callback);
    }

    public static void OnGameResumed(Action callback)
    {
        _GameResumedCallbacks.Add(callback);
    }

    public static void OnRevive(Action callback)
    {
        _ReviveCallbacks.Add(callback);
    }

    IEnumerator Start()
    {
        // Every part has registered in its Awake by now. The level data is read on ThreadingUtils'
        // background queue, and the first run waits for it.
        if (!TerrainLoader.AreGameTerrainsLoaded())
        {
            TerrainLoader.LoadGameTerrains();
        }
        while (!TerrainLoader.TerrainLoaded)
        {
            yield return null;
        }
        SetUpRun();
    }

    void SetUpRun()
    {
        if (!_FirstPlayDone)
        {
            _FirstPlayDone = true;
            Call(_FirstPlayCallbacks);
        }
        Call(_RepeatPlayCallbacks);
    }

    public void PlayStarted()
    {
        GameManager.Instance.PauseGame(false);
        Call(_PlayStartedCallbacks);
    }

    public void GamePaused()
    {
        Call(_GamePausedCallbacks);
    }

    public void GameResumed()
    {
        Call(_GameResumedCallbacks);
    }

    public void TriggerRevive()
    {
        Call(_ReviveCallbacks);
    }

    // Sets the run up again from the terrain's start and plays it at once (the game over's play
    // again).
    public void ResetGame()
    {
        SetUpRun();
        GameManager.Instance.RestartGame();
    }

    // Sets the run up again and goes back to the title screen.
    public void ShowHome()
    {
        SetUpRun();
        GameManager.Instance.ShowHome();
    }

    static void Call(List<Action> callbacks)
    {
        foreach (Action callback in callbacks.ToArray())
        {
            // The callbacks of parts destroyed since (an earlier scene's) are dropped.
            UnityEngine.Object owner = callback.Target as UnityEngine.Object;
            if (!ReferenceEquals(owner, null) && owner == null)
            {
                callbacks.Remove(callback);
                continue;
            }

            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
