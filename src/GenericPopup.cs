/*
 * A single shared pop-up with a title, body text, an image and either one or two buttons, driven
 * through the static Show method. Awake registers the instance and hides it. Show fills the
 * content, picks the button layout and stores the callbacks. A button press closes the pop-up and
 * then reports which button was pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GenericPopup : MonoBehaviour {
    private System.Action<GenericPopupEvent> _BtnClickedCallBack;
    private System.Action _OnCloseCallback;

    public GameObject _PopupRef;
    [SerializeField]
    public Text _TitleText;
    [SerializeField]
    public Text _ContentText;
    [SerializeField]
    public Image _ContentImage;
    [SerializeField]
    public Button _BtnMain;
    [SerializeField]
    public Button _BtnLeft;
    [SerializeField]
    public Button _BtnRight;
    [SerializeField]
    public Image _FreeAd;

    private static GenericPopup _instanceRef = null;
    public static bool Show(string title, string body, Sprite image,
        string btnLeftCaption, string btnRightCaption,
        System.Action<GenericPopupEvent> onBtnClicked,
        System.Action onClose = null)
    {
        // Returns false when no instance has woken yet, so callers can tell the pop-up was not
        // shown.
        if (_instanceRef == null) {
            return false;
        }

        _instanceRef._TitleText.text = title;
        _instanceRef._ContentText.text = body;
        _instanceRef._ContentImage.sprite = image;

        // Remove all buttons
        _instanceRef._BtnMain.gameObject.SetActive(false);
        _instanceRef._BtnLeft.gameObject.SetActive(false);
        _instanceRef._BtnRight.gameObject.SetActive(false);

        // Add buttons
        if (btnRightCaption != null) {
            _instanceRef._BtnLeft.gameObject.SetActive(true);
            _instanceRef._BtnRight.gameObject.SetActive(true);

            _instanceRef._BtnLeft.SetCaption(btnLeftCaption);
            _instanceRef._BtnRight.SetCaption(btnRightCaption);
        } else {
            _instanceRef._BtnMain.gameObject.SetActive(true);
            _instanceRef._BtnMain.SetCaption(btnLeftCaption);
        }

        // Set callbacks
        _instanceRef._BtnClickedCallBack = onBtnClicked;
        _instanceRef._OnCloseCallback = onClose;

        _instanceRef._PopupRef.SetActive(true);

        return true;
    }

    void Awake() {
        _instanceRef = this;
        _PopupRef.SetActive(false);
    }

    public void ClosePopup() {
        _PopupRef.SetActive(false);
        if (_OnCloseCallback != null) {
            _OnCloseCallback();
        }
        TryMe._CanShowTryMe = false;
    }

    public void OnBtnClicked(int evt) {
        // The close callback is dropped so a button press fires only the button callback. That
        // callback runs after the pop-up is hidden, so it may call Show again. evt is cast
        // straight to GenericPopupEvent.
        System.Action<GenericPopupEvent> btnClicked = _BtnClickedCallBack;
		_OnCloseCallback = null;
        ClosePopup();
        if (btnClicked != null) btnClicked((GenericPopupEvent)evt);
    }

    /// <summary>
    /// This needs an instance that has already run Awake.
    /// </summary>
    public static void ShowFreeAdIcon(bool status) {
        _instanceRef._FreeAd.gameObject.SetActive(status);
    }
}
