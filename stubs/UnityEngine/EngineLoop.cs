// Stand-in-only host API for the Unity engine's player loop (no Unity counterpart): start/ and the tests build the scene, run frames with a fixed delta and send a message to every component (OnApplicationQuit).
using System;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static float s_FixedDelta = 1f / 30f;

        public static float FixedDelta
        {
            get { return s_FixedDelta; }
            set
            {
                s_FixedDelta = value;
                Time.fixedDeltaTime = value;
            }
        }

        public static bool QuitRequested { get; set; }

        // The thread that runs the frames: the only one that may touch the scene.
        internal static int MainThread { get; private set; } = -1;

        public static void LoadScene(Action build)
        {
            MainThread = Environment.CurrentManagedThreadId;
            Time.s_LevelLoadTime = Time.s_Time;
            EngineScene.BeginLoad();
            try
            {
                build();
            }
            finally
            {
                EngineScene.EndLoad();
            }
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            MainThread = Environment.CurrentManagedThreadId;
            Time.BeginFrame(s_FixedDelta);
            EngineScene.RunStarts();
            int steps = 0;
            while (Time.s_FixedAccumulator + 1e-6 >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                Time.s_FixedAccumulator -= Time.fixedDeltaTime;
                if (++steps > 10)
                {
                    Time.s_FixedAccumulator = 0;
                    break;
                }
                Time.s_InFixedStep = true;
                Time.s_FixedTime += Time.fixedDeltaTime;
                try
                {
                    EngineScene.RunPhase("FixedUpdate");
                    Physics2D.Simulate(Time.fixedDeltaTime);
                    EngineScene.ResumeCoroutines(false);
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
            }
            EngineScene.RunStarts();
            EngineScene.RunPhase("Update");
            EngineScene.ResumeCoroutines();
            EngineScene.RunInvokes();
            EngineScene.RunPhase("LateUpdate");
            EngineScene.ResumeCoroutines(true);
            EngineScene.ProcessDestroys();
            Input.EndFrame();
        }

        // A message to every component of the scene's active objects, as Unity sends OnApplicationQuit before it quits.
        public static void SendToAll(string message)
        {
            foreach (GameObject go in EngineScene.Objects.ToArray())
            {
                if (!go.m_Destroyed && go.activeInHierarchy)
                {
                    EngineScene.SendMessageTo(go, message, null);
                }
            }
        }

        public static void Reset()
        {
            EngineScene.Reset();
            Time.Reset(s_FixedDelta);
            Input.Reset();
            PlayerPrefs.Unload();
            Resources.Unload();
            QuitRequested = false;
        }
    }
}
