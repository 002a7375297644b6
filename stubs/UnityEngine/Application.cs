// Stand-in for UnityEngine's Application, Screen, SystemInfo and Handheld (Unity engine): a fixed 1280x720 Android-like device with no vibrator; data folder from GAME_DATA_DIR.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3
    }

    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }

        public UnityException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // Unlike Unity, whose folder depends on the platform and player settings, this
                // stub takes the folder from the GAME_DATA_DIR environment variable, or a gamedata
                // folder under the working directory, and creates it on each read.
                string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "gamedata");
                }
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(persistentDataPath, "cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        public static string identifier
        {
            get { return "com.pelvivex.cbhaalpha"; }
        }

        [Obsolete("bundleIdentifier is deprecated. Please use identifier instead (UnityUpgradable) -> identifier", false)]
        public static string bundleIdentifier
        {
            get { return identifier; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isMobilePlatform
        {
            get { return true; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static void OpenURL(string url)
        {
            // This stub only logs the URL, where Unity would open it in the browser or the app
            // that handles it.
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            // Unity would close the player here, but this stub only logs and sets
            // EngineLoop.QuitRequested.
            Debug.Log("Application.Quit");
            EngineLoop.QuitRequested = true;
        }

        [Obsolete("Application.CaptureScreenshot is obsolete. Use ScreenCapture.CaptureScreenshot instead (UnityUpgradable) -> ScreenCapture.CaptureScreenshot(*)", false)]
        public static void CaptureScreenshot(string filename)
        {
            // This stub writes an empty file under persistentDataPath, where Unity would write a
            // PNG of the screen.
            File.WriteAllBytes(Path.Combine(persistentDataPath, filename), new byte[0]);
        }

        [Obsolete("Application.CaptureScreenshot is obsolete. Use ScreenCapture.CaptureScreenshot instead (UnityUpgradable) -> ScreenCapture.CaptureScreenshot(*)", false)]
        public static void CaptureScreenshot(string filename, int superSize)
        {
            CaptureScreenshot(filename);
        }

        [Obsolete("Use SceneManager.LoadSceneAsync")]
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            Debug.Log("Application.LoadLevelAsync: " + levelName);
            return new AsyncOperation();
        }

        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(string levelName)
        {
            Debug.Log("Application.LoadLevel: " + levelName);
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }

        public static float dpi
        {
            get { return 320f; }
        }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        public static bool fullScreen { get; set; } = true;

        public static int sleepTimeout { get; set; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return "0123456789abcdef0123456789abcdef"; }
        }

        public static string deviceModel
        {
            get { return "StandIn Device"; }
        }

        public static string deviceName
        {
            get { return "StandIn"; }
        }

        public static string operatingSystem
        {
            get { return "Android OS 8.0.0 / API-26"; }
        }

        public static int systemMemorySize
        {
            get { return 2048; }
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
        }
    }
}
