/*
 * Runs the pre-challenge window. Show fills in the objective, the score and the player's high
 * score, then shows either the own-high-score message or the top scorer's picture with a taunt. It
 * also sets up a TimerCallbacks component to count down and call onFinish. The timer starts only
 * once the window's controls finish transitioning in, and Close stops it before closing. Each
 * recurring tick starts a coroutine that shows one countdown label until CountDownTimerInfo
 * reports it done.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using Duck.Tutorial;

[RequireComponent(typeof(PelviVex.Core.UI.UIWindow))]
public class AddaChallengeStartScreen : MonoBehaviour
{
    #region COMPONENT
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
    [SerializeField]
    string _StringBeatOwnHighScore = "Beat your own high score!";
    [SerializeField]
    string _StringBeatAddaHighScore = "Beat the adda high score!";
    #endregion
    #region REFERENCES
    [SerializeField]
    Text _TxtChallengeObjectiveRef;
    [SerializeField]
    Text _TxtScoreRef;
    [SerializeField]
    Text _YourHighScore;
    [SerializeField]
    Text _TxtHighScore;
    [SerializeField]
    Text _Taunt;
    [SerializeField]
    CountDownTimerInfo _CountDownTimer;
    [SerializeField]
    float _CountDownDuration = 5;
    [SerializeField]
    AddaChallengeIconDropper[] _dropObjects;
    #endregion
    #region local Variables
    TimerCallbacks _timerCallback;
    string _ImgUrl;
    #endregion
    #region UI Elements
    [SerializeField]
    Image _ImgPlayerPicHolder;
    [SerializeField]
    Image _ImgPlayerPic;
    #endregion
    PelviVex.Core.UI.UIWindow _winRef;
    public void ShowCountDown(bool state, string value)
    {
        _CountDownTimer._TxtCountDown.gameObject.SetActive(state);
        if (state == true) {
            _CountDownTimer.InitCountDown (value);
        }

    }

    /// <summary>
    /// Elapsed time is summed from the system clock on each frame rather than from frame time. The
    /// label is hidden once UpdateCountDown returns true.
    /// </summary>
    IEnumerator ModifyCountDownText(string txtTime)
    {
        ShowCountDown(true, txtTime);
        float time = 0;
		DateTime lastDateTime = System.DateTime.Now;
		float elapsedSeconds = 0f;
        while (!_CountDownTimer.UpdateCountDown(time))
        {
			elapsedSeconds = (float) (System.DateTime.Now - lastDateTime).TotalMilliseconds/1000f;
			lastDateTime = System.DateTime.Now;
			time += elapsedSeconds;
            yield return null;
        }
		ShowCountDown(false, string.Empty);
    }
    public void Show(AddaChallengeType type, int score, string highestScorerImage, bool isCurrentPlayerHighestScorer, int currentChallengePlayerHighestScore, Action onFinish)
    {
		_timerCallback = GetComponent<TimerCallbacks>();

		// The recurring lambda below captures and decrements this local, so it holds the countdown
		// state shared across ticks.
		int duration = (int)(_CountDownDuration);

        ShowCountDown(false, string.Empty);
	
		// onFinish is registered at the full _CountDownDuration, while the recurring callback
		// drives the visible labels.
		_timerCallback.InitializeTimeBasedCallbacks(duration,new TimeBasedCallBackInfo[]{
			new TimeBasedCallBackInfo(){_Time = _CountDownDuration, _Callback = ()=>{onFinish.Invoke();}},
		});

		// With the default duration of 5, successive ticks leave duration at 4, 3, 2 and 1 and
		// show 3, 2, 1 and GO!. At 0 nothing more is shown.
		_timerCallback.AddRecurrentCallback(1f, ()=>{
			duration--;
			if(duration>0){
				string str = (duration-1).ToString();
				if(duration == 1){
					str = "GO!";
				}
				StartCoroutine(ModifyCountDownText(str));
			}
		},0f);

 
        _TxtChallengeObjectiveRef.text = MultiplayerModeHandler.GetChallengeObjectiveForType(type);
        _TxtScoreRef.text = string.Empty+score;
        _YourHighScore.text = string.Empty+currentChallengePlayerHighestScore;
		if (isCurrentPlayerHighestScorer) {
			_TxtHighScore.text = (_StringBeatOwnHighScore);
			_Taunt.gameObject.SetActive (false);
			_ImgPlayerPicHolder.gameObject.SetActive (false);
		} else {
			_TxtHighScore.text = (_StringBeatAddaHighScore);
            _ImgUrl = highestScorerImage;
            // The callback applies the sprite only if the URL still matches _ImgUrl, so a late
            // reply for an earlier Show can't replace the current picture.
            ChehraCache.CachedChehraWithURL(highestScorerImage, (s) => { if(highestScorerImage == _ImgUrl) _ImgPlayerPic.sprite = s; });
            _ImgPlayerPic.sprite = ChehraCache.DefaultChehra;
            _ImgPlayerPic.gameObject.SetActive(true);
            _Taunt.gameObject.SetActive(true);
            _ImgPlayerPicHolder.gameObject.SetActive(true);
		} 
		Array.ForEach(_dropObjects, (d)=>{
			d.SetChallengeType(type);
		});
        // Starting the timer waits for the transition-in, so the countdown doesn't run while the
        // window animates in.
        WindowRef.SetOnAllControlsTransitionInCompleteCallback(() =>
        {
			_timerCallback.StartTimer();
        });
		WindowRef.Show ();
        WindowRef.SetOnBackButtonInterceptHandler(() => {
            //Dont allow back button
        });
    }
    public void Close()
    {
		_timerCallback.StopTimer();
        WindowRef.Close();
    }
}
