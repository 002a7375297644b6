/*
 * Runs the end-of-challenge result window. Show hides every element, picks one of three layouts by
 * comparing the player's score with the top score, turns on the challenge icons and passes
 * onFinish to RunLater with _MinWaitTime. When score submission fails, the caller calls
 * OnScoreSubmitError. Each Try Again click then either spends an attempt and runs the stored retry
 * callback or, once the attempts are gone, runs the repeated-failure callback. Show has to run
 * before the error path, because Show is where the attempt count and both callbacks are set.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Duck.Tutorial;

[RequireComponent(typeof(PelviVex.Core.UI.UIWindow))]
public class AddaChallengeCompleteScreen : MonoBehaviour
{
    #region Components
    /// <summary>
    /// Gets the UIWindow required on this object on first use and keeps it in _winRef.
    /// </summary>
    PelviVex.Core.UI.UIWindow WindowRef
    {
        get
        {
            if (_winRef == null) _winRef = GetComponent<PelviVex.Core.UI.UIWindow>();
            return _winRef;
        }
    }
    #endregion

    #region data
    /// <summary>
    /// Title and body pairs for the three outcomes; each Show call uses one pair.
    /// </summary>
    [SerializeField]
    string _StringBeatScoreTitle = "CONGRATULATIONS";
    [SerializeField]
    string _StringBeatScoreBody = "You have beaten the top score";
    [SerializeField]
    string _StringEqualScoreTitle = "AWESOME";
    [SerializeField]
    string _StringEqualScoreBody = "You equalled the top score\nTry harder to beat the score next time";
    [SerializeField]
    string _StringFailScoreTitle = "KUDOS";
    [SerializeField]
    string _StringFailScoreBody = "You did great\nTry harder to beat the top score next time";
    #endregion
    #region References
    [SerializeField]
    Text _TxtCongrats;
    [SerializeField]
    Text _TxtChallengeCompleteRef;
    [SerializeField]
    Text _TxtScoreRef;
    [SerializeField]
    GameObject _LeftPanel;
    [SerializeField]
    GameObject _RightPanel;
    [SerializeField]
    Image _YourLeftImageHolder;
    [SerializeField]
    Image _TopRightImageHolder;
    [SerializeField]
    Image _CenterImageHolder;
    [SerializeField]
    Image _YourLeftImage;
    [SerializeField]
    Image _TopRightImage;
    [SerializeField]
    Image _CenterImage;
    [SerializeField]
    Text _YourLeftScore;
    [SerializeField]
    Text _TopRightScore;
    [SerializeField]
    Text _ErrorText;
    [SerializeField]
    GameObject _BtnTryAgain;
    [SerializeField]
    GameObject _GlowComponent;
    [SerializeField]
    Text _BtnTryAgainText;
    [SerializeField]
    float _MinWaitTime;
    [SerializeField]
    AddaChallengeIconDropper[] _dropObjects;
    /// <summary>
    /// Number of retries offered after a failed score submission. Show copies it into
    /// _currentAttempts, and each Try Again click uses one up.
    /// </summary>
    [SerializeField]
    int _retryAttempts = 1;
    #endregion

	#region local variables
	int _currentAttempts;
    Action _OnFailureRetry, _OnRepeatedFails;
    #endregion
    PelviVex.Core.UI.UIWindow _winRef;
    /// <summary>
    /// The layout depends on selfScore against topScore. For example, 120 against 100 takes the
    /// beaten branch, with one centred picture and the glow. 90 against 100 takes the fail branch
    /// and 100 against 100 the equal branch; both show the two side panels.
    /// </summary>
    public void Show(AddaChallengeType type, int selfScore, int selfOldScore, int topScore, string selfImage, string topImage, Action onRepeatedFails, Action onRetry, Action onFinish)
    {
        // The retry budget is reset on every Show, so attempts spent on an earlier result don't
        // lower this one's.
        _currentAttempts = _retryAttempts;
        WindowRef.Show();
        _OnFailureRetry = onRetry;
        _OnRepeatedFails = onRepeatedFails;
        InitialiseObjects();
        // An empty handler swallows the back button while the result is on screen.
        WindowRef.SetOnBackButtonInterceptHandler(() =>
        {
        });
        if (selfScore > topScore)
        {
            _TxtCongrats.gameObject.SetActive(true);
            _TxtChallengeCompleteRef.gameObject.SetActive(true);
            _TxtScoreRef.gameObject.SetActive(true);
            _CenterImageHolder.gameObject.SetActive(true);
            _GlowComponent.gameObject.SetActive(true);
            _TxtCongrats.text = _StringBeatScoreTitle;
            _TxtChallengeCompleteRef.text = _StringBeatScoreBody;
            // The picture is requested by URL and the callback assigns it; the default picture is
            // assigned for the wait.
            ChehraCache.CachedChehraWithURL(selfImage, (s) => { _CenterImage.sprite = s; });
            _CenterImage.sprite = ChehraCache.DefaultChehra;
            _TxtScoreRef.text = ("" + selfScore + "");
             _GlowComponent.GetComponent<GlowComponent>().SetGlowOn ();
        }
        else if (selfScore < topScore)
        {
            _TxtCongrats.gameObject.SetActive(true);
            _TxtChallengeCompleteRef.gameObject.SetActive(true);
            _LeftPanel.gameObject.SetActive(true);
            _RightPanel.gameObject.SetActive(true);
            _TxtCongrats.text = _StringFailScoreTitle;
            _TxtChallengeCompleteRef.text = _StringFailScoreBody;
            ChehraCache.CachedChehraWithURL(selfImage, (s) => { _YourLeftImage.sprite = s; });
            _YourLeftImage.sprite = ChehraCache.DefaultChehra;
            _YourLeftScore.text = ("" + selfScore + "");
            ChehraCache.CachedChehraWithURL(topImage, (s) => { _TopRightImage.sprite = s; });
            _TopRightImage.sprite = ChehraCache.DefaultChehra;
            _TopRightScore.text = ("" + topScore + "");
        }
        else
        {
            _TxtCongrats.gameObject.SetActive(true);
            _TxtChallengeCompleteRef.gameObject.SetActive(true);
            _LeftPanel.gameObject.SetActive(true);
            _RightPanel.gameObject.SetActive(true);
            _TxtCongrats.text = _StringEqualScoreTitle;
            _TxtChallengeCompleteRef.text = _StringEqualScoreBody;
            ChehraCache.CachedChehraWithURL(selfImage, (s) => { _YourLeftImage.sprite = s; });
            _YourLeftImage.sprite = ChehraCache.DefaultChehra;
            _YourLeftScore.text = ("" + selfScore + "");
            ChehraCache.CachedChehraWithURL(topImage, (s) => { _TopRightImage.sprite = s; });
            _TopRightImage.sprite = ChehraCache.DefaultChehra;
            _TopRightScore.text = ("" + topScore + "");
        }
        // InitialiseObjects hid the icon droppers, so they are turned back on here and each is
        // given the challenge type to display.
        Array.ForEach(_dropObjects, (d) =>
        {
            d.gameObject.SetActive(true);
            d.SetChallengeType(type);
        });
        this.RunLater(_MinWaitTime, onFinish);
    }
    /// <summary>
    /// Hides every optional element and switches the glow off. Show and ShowError both start from
    /// this state.
    /// </summary>
    void InitialiseObjects()
    {
        _TxtCongrats.gameObject.SetActive(false);
        _TxtChallengeCompleteRef.gameObject.SetActive(false);
        _TxtScoreRef.gameObject.SetActive(false);
        _LeftPanel.gameObject.SetActive(false);
        _RightPanel.gameObject.SetActive(false);
        _CenterImageHolder.gameObject.SetActive(false);
        _GlowComponent.GetComponent<GlowComponent>().SetGlowOff ();
        _GlowComponent.gameObject.SetActive(false);
        _BtnTryAgain.gameObject.SetActive(false);
        _ErrorText.gameObject.SetActive(false);
        Array.ForEach(_dropObjects, (d) => { d.gameObject.SetActive(false); });
    }
    public void ShowError(string text, string buttonText)
    {
        InitialiseObjects();
        _ErrorText.gameObject.SetActive (true);
        _ErrorText.text = text;
        _BtnTryAgain.gameObject.SetActive (true);
        _BtnTryAgainText.text = buttonText;
    }
    /// <summary>
    /// With _retryAttempts at 1, the first failure offers Try Again. After one retry the count is
    /// 0, so the next failure shows OK.
    /// </summary>
    public void OnScoreSubmitError()
    {
        if (_currentAttempts > 0)
            ShowError ("Score update was unsuccessful", "Try Again");
        else
            ShowError ("Sorry,Score update failed", "OK");
    }
    public void OnBtnTryAgainClick()
    {
        // While attempts remain, a click spends one, shows a progress message, hides the button
        // until the next error and runs the retry callback. At zero it runs the repeated-failure
        // callback instead.
        if (_currentAttempts > 0) {
            _currentAttempts--;
            _ErrorText.text = "Updating Scores...";
            _BtnTryAgain.gameObject.SetActive (false);
            _OnFailureRetry.Invoke ();
        } else {
            _OnRepeatedFails.Invoke ();
        }
    }
    public void Close()
    {
        WindowRef.Close();
    }
}
