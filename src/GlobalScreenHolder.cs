/*
 * Static toast helpers that localize the message and pass it to the ToastHandler of the last
 * instance to run Awake, so an instance must have run Awake first.
 */
using UnityEngine;
using PelviVex;

public class GlobalScreenHolder : MonoBehaviour {

    private static GlobalScreenHolder _instance;

    public ToastHandler _ToastHandler;

    private void Awake()
    {
        _instance = this;
    }

    public static void ShowToast(string msg)
    {
        _instance._ToastHandler.ShowToast(Localization.getInstance().GetString(msg));
    }

    public static void ShowToastForVideoFailure()
    {
        _instance._ToastHandler.ShowToast(Localization.getInstance().GetString("Video not available"));
    }
}
