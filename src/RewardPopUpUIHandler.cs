/*
 * Shows a reward pop-up for a RewardObject. It first looks up the sprite whose type and category
 * both match in an inspector-set table, then slides the pop-up in and waits one animation length
 * before playing particles and the reward animation. Close, OK and the back-button hook all close
 * the pop-up and then call the caller's onFinish. Closing stops the particles, slides the pop-up
 * out and deactivates it after the current animation length. The static _Instance is only set in
 * Start, so callers reaching it earlier get null.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// Reward type holder made to be used with custom rewards (Not IAP).
/// </summary>
[Serializable]
public class RewardImageHolder {
    public RewardType   _Type;
    public RewardCategory   _Category;
    public Sprite   _RewardImage;
}

/// <summary>
/// Shows the reward pop-up with its image, description and animation.
/// </summary>
public class RewardPopUpUIHandler : MonoBehaviour {

    public static RewardPopUpUIHandler  _Instance = null;
	public RewardImageHolder[]	_RewardImages;
	public GameObject	_RewardPopUp;
	public GameObject	_RewardAnimation;
	public Button   _Close;
	public Button   _OK;
	public Image	_RewardImage;
	public Text		_RewardDescription;
	public string	_RewardText;
	public ParticleSystem	_Particles;
	
	public void ShowRewardPopUp(RewardObject reward, Action onFinish)
	{
		// If no table entry matches, this callback never runs and the pop-up stays hidden. The
		// device still vibrates, and the Close and OK listeners below are still replaced.
		SetUpReward(reward, delegate {
			// If the pop-up is already open, only the image and text change. The slide-in,
			// analytics and back-button hook are not repeated.
			if (_RewardPopUp.activeSelf == false) {
				_RewardPopUp.SetActive(true);
                CBHAAnalyticsHandler.ReportScreen("MysteryBoxReward");
				_RewardPopUp.GetComponentInChildren<Animator>().SetBool("SlideIn", true);
				StartCoroutine("StartRewardAnimation");
                BackButtonHandler.IsRewardPopUpActive = true;
                BackButtonHandler.forRewardPopUp = () =>{
                    CloseRewardPopUp();
                    onFinish();
                    AudioHandler.Instance.PlayButtonClick();
                    CBHAAnalyticsHandler.ReportUIButtonPress("MysteryBoxReward", "OK");
                };
			}
		});
		
        AndroidVibrationController.Vibrate(150);
		
		// Clearing first leaves only this call's onFinish attached; otherwise an earlier reward's
		// callback would also fire on the next click.
		_Close.onClick.RemoveAllListeners();
		_Close.onClick.AddListener(delegate {
			CloseRewardPopUp();
			onFinish();
			AudioHandler.Instance.PlayButtonClick();
		});
		
		_OK.onClick.RemoveAllListeners();
		_OK.onClick.AddListener(delegate {
			CloseRewardPopUp();
			onFinish();
			AudioHandler.Instance.PlayButtonClick();
            CBHAAnalyticsHandler.ReportUIButtonPress("MysteryBoxReward", "OK");
		});
	}
	
	void SetUpReward(RewardObject reward, Action onMatchFound)
	{
		for (int i = 0; i < _RewardImages.Length; i++) 
		{
			if (_RewardImages[i]._Type == reward._Type && _RewardImages[i]._Category == reward._Category)
			{
				_RewardImage.sprite = _RewardImages[i]._RewardImage;
				onMatchFound();
				// _RewardText is a format string: {0} receives the amount and {1} the reward
				// type's name.
				_RewardDescription.text = string.Format(_RewardText, reward._RewardAmount, reward._Type);
				return;
			}
		}
	}
	
	IEnumerator StartRewardAnimation()
	{
		// Uses the length of whatever state layer 0 is in when the coroutine starts, so the wait
		// matches the clip playing at that moment.
		float length = _RewardPopUp.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).length;
		yield return new WaitForSeconds(length);
		
		_Particles.Play(); 
		_RewardAnimation.GetComponent<Animator>().SetBool("start", true);
		_RewardAnimation.GetComponent<Canvas>().overrideSorting = true;
	}
	
	void CloseRewardPopUp()
	{
		_Particles.Stop();
		_Particles.Clear();
		_RewardPopUp.GetComponentInChildren<Animator>().SetBool("SlideIn", false);
		StartCoroutine("CloseOnEnd");
        BackButtonHandler.IsRewardPopUpActive = false;
	}
	
	IEnumerator CloseOnEnd()
	{
		float length = _RewardPopUp.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).length;
		yield return new WaitForSeconds(length);
		
		_RewardPopUp.SetActive(false);
	}
	
	void Start()
	{
		_Instance = this;
	}
}
