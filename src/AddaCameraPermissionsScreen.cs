/*
 * Shows a camera permission prompt and passes the player's yes or no answer to the caller's
 * callback after sending an analytics event with the same value. Answering does not close the
 * window; the caller must call Close.
 */
using UnityEngine;
using System;
using PelviVex.Core.UI;

[RequireComponent(typeof(UIWindow))]
public class AddaCameraPermissionsScreen : MonoBehaviour
{
    UIWindow _windowRef;

    Action<bool> _onComplete;

    UIWindow GetWindowRef()
    {
        if (_windowRef == null)
        {
            _windowRef = GetComponent<UIWindow>();
        }

        return _windowRef;
    }

    public void Show(Action<bool> onComplete)
    {
        _onComplete = onComplete;
        GetWindowRef().Show();
    }

    public void OnYesClicked()
    {
        SimpleEventManager.NotifyEvent(GameEvents.MP_Profile_Camera_Permission_Popup_Analytics, true);
        if (_onComplete != null)
            _onComplete(true);
    }

    public void OnNoClicked()
    {
        SimpleEventManager.NotifyEvent(GameEvents.MP_Profile_Camera_Permission_Popup_Analytics, false);
        if (_onComplete != null)
            _onComplete(false);
    }

    public void Close()
    {
        GetWindowRef().Close();
    }
}
