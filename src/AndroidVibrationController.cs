/*
 * Vibrates the device: the overload with no arguments uses Unity's Handheld.Vibrate, while the
 * duration and pattern overloads reach Android's "vibrator" system service through the current
 * activity.
 */
using UnityEngine;

public class AndroidVibrationController : MonoBehaviour
{
    public static void Vibrate()
    {
        Handheld.Vibrate();
    }

    public static void Vibrate(long ms)
    {
        // Each call looks up the current activity and the vibrator service again, so nothing is
        // cached between calls.
        AndroidJavaClass androidJava = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject androidContext = androidJava.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject vibrator = androidContext.Call<AndroidJavaObject>("getSystemService", "vibrator");
        vibrator.Call("vibrate", ms);
    }

    public static void Vibrate(long[] pattern, int repeat)
    {
        AndroidJavaClass androidJava = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject androidContext = androidJava.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject vibrator = androidContext.Call<AndroidJavaObject>("getSystemService", "vibrator");
        // The pattern and the repeat index go straight to the Java vibrate method and are not
        // checked here.
        vibrator.Call("vibrate", pattern, repeat);
    }


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
