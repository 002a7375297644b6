/*
 * Puts a message into the UIWindow on this object and shows it. The OK handler closes the window
 * and runs the callback given to Show. A later Show replaces any pending callback.
 */
using System;
using PelviVex.Core.UI;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UIWindow))]
public class ErrorMessageWindow : MonoBehaviour
{

    [SerializeField]
    private Text _txtMsgRef;

    private UIWindow _winRef;

    /// <summary>
    /// Fetched lazily and cached.
    /// </summary>
    private UIWindow WindowRef
    {
        get
        {
            if (_winRef == null)
                _winRef = GetComponent<UIWindow>();
            return _winRef;
        }
    }

    private Action _onComplete;

    public void Show(string msg, Action onComplete = null)
    {
        _txtMsgRef.text = msg;
        WindowRef.Show();
        _onComplete = onComplete;
    }

    public void OnOkayClicked()
    {
        WindowRef.Close();
        if (_onComplete != null)
            _onComplete();
    }

}
