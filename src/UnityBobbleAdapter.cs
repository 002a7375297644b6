using System;
using System.IO;
using BobbleAI;
using UnityEngine;

/// <summary>
/// The game's adapter to the Bobble head-making SDK: sets it up, hands it the photo and saves the
/// head it makes as a PNG under persistentDataPath, and passes on the SDK's warnings.
/// </summary>
public static class UnityBobbleAdapter
{
    const string BOBBLE_APP_KEY = "cbha-bobble-app-key";

    public static event Action<string> _OnWarning;

    public static bool IsSetup()
    {
        return BobbleSDK.IsConfigured;
    }

    public static void SetupSDK()
    {
        // Removed before added, so setting up again keeps a single forwarding subscription.
        BobbleSDK.OnWarning -= ForwardWarning;
        BobbleSDK.OnWarning += ForwardWarning;
        BobbleSDK.Configure(BOBBLE_APP_KEY, didSetup => Debug.Log("Bobble SDK setup => " + didSetup));
    }

    static void ForwardWarning(string warning)
    {
        if (_OnWarning != null)
        {
            _OnWarning(warning);
        }
    }

    /// <summary>
    /// onDone gets (didSucceed, bobbleID, bobblePath, gender); on failure bobbleID carries the
    /// SDK's error code and the path and gender are null.
    /// </summary>
    public static void MakeBobbleHead(Texture2D photo, Action<bool, string, string, string> onDone)
    {
        BobbleSDK.CreateHead(photo, head =>
        {
            if (!head.Success)
            {
                onDone(false, head.ErrorCode, null, null);
                return;
            }
            string path = Path.Combine(Application.persistentDataPath, "bobble_" + head.BobbleID + ".png");
            File.WriteAllBytes(path, head.Head.EncodeToPNG());
            onDone(true, head.BobbleID, path, head.Gender);
        });
    }
}
