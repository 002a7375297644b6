/*
 * Shows an invitation popup built from the inviter's name, adda code and picture held by
 * DeeplinkController. Players whose stored tutorial progress has reached COMPLETE get a join
 * prompt, and others get a continue prompt. The close callback reports whether the popup was in
 * join mode. Only the continue button in join mode marks the code as consumed.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[RequireComponent(typeof(PelviVex.Core.UI.UIWindow))]
public class AddaDeeplinkPopup : MonoBehaviour {

    PelviVex.Core.UI.UIWindow _winRef;
    PelviVex.Core.UI.UIWindow WindowRef
    {
        get
        {
            if (_winRef == null) _winRef = GetComponent<PelviVex.Core.UI.UIWindow>();
            return _winRef;
        }
    }
    #region data
    [SerializeField]
    string _continueButtonString = "OK";
    [SerializeField]
    string _joinButtonString = "Join Now!";
    #endregion

    #region References
    [SerializeField]
    Text _deeplinkMainText;
    [SerializeField]
    Text _buttonText;
    [SerializeField]
    string _initalText;
    [SerializeField]
    string _joinText;
    [SerializeField]
    Image _inviterImage;

    #endregion

    /// <summary>
    /// The close callback reads this field when it runs. Close clears it first, so closing through
    /// Close reports false.
    /// </summary>
    bool _joinMode = false;
    public void Show(Action<bool> onClose)
    {
        // Tutorial progress is read from PlayerPrefs as an int defaulting to 0, so when nothing is
        // stored it counts as not completed.
        bool gameCompleted = PlayerPrefs.GetInt(TutorialModeManager.PLAYERPREF_TUTORIAL_KEY, 0) >= ((int)(TutorialPhaseTypes.COMPLETE));
        if (gameCompleted) {
            SetForJoin ();
        } else {
            SetToContinue ();
        }
        WindowRef.Show();
        WindowRef.SetOnBackButtonInterceptHandler(() => {
            //Dont allow back button
        });

        WindowRef.SetOnCloseCallback(()=>{
            onClose(_joinMode);
        });
    }
    private void SetForJoin()
    {
        _buttonText.text = _joinButtonString;
        _deeplinkMainText.text = ComposeText (_joinText);
        SetImage ();
        _joinMode = true;
    }
    private void SetToContinue()
    {
        _buttonText.text = _continueButtonString;
        _deeplinkMainText.text = ComposeText (_initalText);
        SetImage ();
        _joinMode = false;
    }
    public void Close()
    {
        _joinMode = false;
        WindowRef.Close();
    }

    public void OnContinueClicked(){
        if (_joinMode == true) {
            DeeplinkController.Instance.SetAddaCodeConsumed ();
        }
        WindowRef.Close ();
    }

    /// <summary>
    /// Every '*' becomes the inviter's name and every '#' the adda code, so '* invited you to #'
    /// names both.
    /// </summary>
    string ComposeText(string text)
    {
        text = text.Replace ("*", DeeplinkController.Instance.GetPlayerName ());
        text = text.Replace("#", DeeplinkController.Instance.GetAddaCode ());
        return text;
    }

    /// <summary>
    /// Downloads and caches the picture first, then reads it back from the cache to set the sprite.
    /// </summary>
    private void SetImage()
    {
        string profileLink = DeeplinkController.Instance.GetPlayerPicURL ();
        ChehraCache.DownloadAndCacheChehraWithURL (profileLink, () => {
            ChehraCache.CachedChehraWithURL (profileLink, (sprite) => {
                _inviterImage.sprite = sprite;
            });
        });
    }
}
