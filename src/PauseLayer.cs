/*
 * Runs the in-game pause flow. Start finds the scene's game systems, and PauseGame opens a pause
 * panel that freezes play through GameManager.SetTimeScale(0). Play resumes only through a
 * three-step countdown coroutine that ends in ResumeGame. A static _ShowPauseMenu flag and the
 * instance captured in Awake let static callers, such as the enemy's kill event, block pausing.
 * The back button pauses on the game screen and resumes on the pause screen, and focus or
 * background changes also pause during live play.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class PauseLayer : MonoBehaviour {
	public GameObject _panel;
	private PlayLoop _PlayLoop;
	public GameObject _GameOverScreen;
	public GameObject _UIElements;
	public GameOverManager _GOManager;
	private GameManager _GameManager;
	public Text _PauseText;
	public Text _ScoreText;
	public Text _LaddooText;
	public Text _Rank;
	public GameObject _WordsList;
	private MissionUIHandler _MissionUIHandler;
	private Color _OriginalColor;
	private TextPromptController _TextPromptController;
	private TextPrompts _TextPrompts;
	/// <summary>
	/// Shared static flag; false stops PauseGame from opening the panel, and RestartGame and
	/// ReEnablePause set it back to true.
	/// </summary>
	public static bool _ShowPauseMenu;
	private EnemyController _EnemyController;
	public Button _PauseButton;
	/// <summary>
	/// Set in Awake so the static DisablePause and ReEnablePause can reach the pause button.
	/// </summary>
	private static PauseLayer _Instance;
	public Button _Music;
	public Button _SFX;
	public GameObject _CountDownLayer;
	public Text _CountDownText;
	private int _CountDown;
	private SettingsPanelHandler _SettingsScreen;
	public GameObject _GG_NoAdUnit;

	private void Awake()
	{
		_Instance=this;
	}

	// Use this for initialization
	void Start () {
		_panel.SetActive(false);
		_PlayLoop=FindObjectOfType(typeof(PlayLoop)) as PlayLoop;
		_GOManager=FindObjectOfType(typeof(GameOverManager)) as GameOverManager;
		_GameManager=FindObjectOfType(typeof(GameManager)) as GameManager;
		_TextPrompts=FindObjectOfType(typeof(TextPrompts)) as TextPrompts;
		// The enemy is looked up only when enabled, so DisablePause is hooked to its event only
		// then and _EnemyController otherwise stays null.
		if(!PlayerUtil.IsEnemyDisabled())
		{
			_EnemyController	= FindObjectOfType(typeof(EnemyController)) as EnemyController;
			_EnemyController._ReachedToKillPlayerHandlers += DisablePause;
		}
		_MissionUIHandler 	= FindObjectOfType(typeof(MissionUIHandler)) as MissionUIHandler;
		_TextPromptController = FindObjectOfType(typeof(TextPromptController)) as TextPromptController;
		// Saved so ResumeGame can restore the score and laddoo text colours that PauseGame
		// overrides.
		_OriginalColor		= _ScoreText.color;
		_ShowPauseMenu		= true;
		_CountDownLayer.SetActive(false);
		BackButtonHandler.forPauseScreen = ()=> { PerformResume();};
		// On the game screen the back button pauses unless a tutorial runs or a countdown is
		// already showing.
		BackButtonHandler.forGameScreen = ()=> {
			if(!TutorialModeManager.IsTutorialEnabled() && !_CountDownLayer.activeSelf)
				PauseGame();
		};
		_SettingsScreen=FindObjectOfType<SettingsPanelHandler>();
	}

	public static void DisablePause()
	{
		_ShowPauseMenu = false;
		_Instance._PauseButton.interactable = false;
	}

	public static void ReEnablePause()
	{
		_ShowPauseMenu = true;
		_Instance._PauseButton.interactable = true;
	}

	void OnApplicationFocus(bool hasFocus)
	{
		// Changes caused by an ad playing are ignored so the ad does not open the pause panel.
		if(VectorADHandler.IsADPlaying) return;
		if (!hasFocus && GameManager.TimeScale == 1 && _GameManager!=null && _GameManager.IsReadyToPlay() && !TutorialModeManager.IsTutorialEnabled())
		{
			this.PauseGame();
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if(VectorADHandler.IsADPlaying) return;
		// Fires when pauseStatus is false, when the app returns from the background, under the
		// same live-play checks as focus loss.
		if (!pauseStatus && GameManager.TimeScale == 1 && _GameManager!=null && _GameManager.IsReadyToPlay() && !TutorialModeManager.IsTutorialEnabled())
		{
			this.PauseGame();
		}
	}

	public void PauseFromUI()
	{
		CBHAAnalyticsHandler.ReportScreen("Pause");
		PauseGame();
	}

	public void PauseGame()
	{
		// Acts as a toggle: with pausing allowed and play running it opens the panel, and if play
		// is already frozen it starts the resume countdown instead.
		if(_ShowPauseMenu && GameManager.TimeScale == 1)
		{
			if(SoundManager.GetMusicState())
			{
				_Music.GetComponent<Image>().sprite=_SettingsScreen._MusicOn;
			}
			else
			{
				_Music.GetComponent<Image>().sprite=_SettingsScreen._MusicOff;
			}
			if(SoundManager.GetSFXState())
			{
				_SFX.GetComponent<Image>().sprite=_SettingsScreen._SFXOn;
			}
			else
			{
				_SFX.GetComponent<Image>().sprite=_SettingsScreen._SFXOff;
			}

			SoundManager.HandleUI();
			_PauseText.text = _TextPrompts.GetRandomText(TextMessageType.PauseMenu);
			GameManager.SetTimeScale(0);
			_TextPromptController.MakeTextPromptDisappear();
			_MissionUIHandler.MakeUIDisappear();
			Color pausedTextColor = new Color(255,255,255,255);
			_ScoreText.color = pausedTextColor;
			_LaddooText.color = pausedTextColor;
			_panel.SetActive(true);
			_GameManager.PauseGame(true);

			// The rank index is shown plus one, so an index of 0 displays as 1.
			_Rank.text = (RankAndMissionsHandler.GetCurrentRank()+1).ToString();
			BackButtonHandler.IsPauseScreenActive = true;
			TouchPosition.GameEnded();
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:TotalImp:Float:Pause",1f);
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AdEvents:TotalImpSum",1f);
			// When greedy ads can show, the pause ad unit is fetched and the no-ad placeholder is
			// hidden; otherwise the placeholder is shown.
			if(CBHAGreedyGamesHandler.CanShowGreedyAds())
			{
				CBHAGreedyGamesHandler.FetchGreedyAdUnit(GreedyAds.PAUSE);
				_GG_NoAdUnit.SetActive(false);
			}
			else
			{
				_GG_NoAdUnit.SetActive(true);
			}
		}
		else if(GameManager.TimeScale == 0)
		{
			PerformResume();
		}
	}

	public void GoHome()
	{
		// Trial modes are ended before leaving so they do not carry over to the home screen.
		if(GameManager.IsTrialModeActive())
		{
			GameManager.EndTrialMode();
			if(TryMe._CanShowTryMe)
			{
				TryMe._CanShowTryMe = false;
			}
		}
		if(DailyRewardsHandler.IsDailyRewardTrialActive())
		{
			DailyRewardsHandler.EndDailyRewardTrialMode();
		}
		CBHAGreedyGamesHandler.RemoveAllGreedyAdHeads();
		BackButtonHandler.IsPauseScreenActive = false;
		_PlayLoop.ShowHome();
		// Unfreezes directly, without the countdown.
		ResumeGame();
		SoundManager.HandleUI();
		TouchPosition.GameEnded();
		TouchPosition.SendAnalytics();
		SimpleEventManager.NotifyEvent(GameEvents.Start_Screen_From_GO_And_Pause);
	}

	public void PerformResume()
	{
		CBHAAnalyticsHandler.ReportScreen("GameUI");
		BackButtonHandler.IsPauseScreenActive = false;
		// Resume is deferred: the countdown coroutine calls ResumeGame when it reaches zero.
		StartCountDown();
		TouchPosition.GameStarted();
		CBHAGreedyGamesHandler.RemoveAllGreedyAdHeads();
	}

	public void StartCountDown()
	{
		_panel.SetActive(false);
		_CountDownLayer.SetActive(true);
		// Disabled during the countdown so the player cannot pause mid-count; CountDown re-enables
		// it.
		_PauseButton.interactable = false;
		_CountDown = 3;
		// Started by name; CountDown's StopAllCoroutines ends it along with any other coroutine on
		// this component.
		StartCoroutine("CountDown");
	}

	IEnumerator CountDown()
	{
		_CountDownText.text = _CountDown.ToString();
		// Trace: 3 is shown, then after each 0.75 second wait the value drops to 2 and then 1,
		// each shown; on reaching 0 the layer hides, the button re-enables and ResumeGame runs, so
		// three waits pass before play resumes.
		while(_CountDown >= 0)
		{
			yield return new WaitForSeconds(0.75f);
			_CountDown--;
			if(_CountDown <= 0)
			{
				StopAllCoroutines();
				_CountDownLayer.SetActive(false);
				_PauseButton.interactable = true;
				ResumeGame();
			}
			else
			{
				_CountDownText.text = _CountDown.ToString();
			}
		}
	}

	/// <summary>
	/// Undoes the visual and timing changes PauseGame made; called at the countdown's end and from
	/// GoHome.
	/// </summary>
	public void ResumeGame()
	{
		_TextPromptController.MakeTextReappear();
		_MissionUIHandler.MakeUIReappear();
		_ScoreText.color = _OriginalColor;
		_LaddooText.color = _OriginalColor;
		_panel.SetActive(false);
		_CountDownLayer.SetActive(false);
		_GameManager.PauseGame(false);
		GameManager.SetTimeScale(1);
		SoundManager.UnHandleUI();
	}

	public void RestartGame ()
	{
		_TextPromptController.MakeTextReappear();
		// Re-allows pausing, but leaves the pause button's interactable state unchanged.
		_ShowPauseMenu		= true;
	}

	/// <summary>
	/// Flips the stored music setting, swaps the sprite to match, stops or starts the UI music and
	/// reports the choice.
	/// </summary>
	public void ToggleMusic()
	{
		if(SoundManager.GetMusicState())
		{
			SoundManager.SetMusic(false);
			_Music.GetComponent<Image>().sprite=_SettingsScreen._MusicOff;
			SoundManager.StopEffect(SoundEffects.UI_MUSIC);
			CBHAAnalyticsHandler.ReportUIButtonPress("Pause", "MuteMusic");
		}
		else
		{
			SoundManager.SetMusic(true);
			_Music.GetComponent<Image>().sprite=_SettingsScreen._MusicOn;
			SoundManager.PlayEffect(SoundEffects.UI_MUSIC);
			CBHAAnalyticsHandler.ReportUIButtonPress("Pause", "UnMuteMusic");
		}
	}

	public void ToggleSFX()
	{
		if(SoundManager.GetSFXState())
		{
			SoundManager.SetSFX(false);
			_SFX.GetComponent<Image>().sprite=_SettingsScreen._SFXOff;
			CBHAAnalyticsHandler.ReportUIButtonPress("Pause", "MuteSFX");
		}
		else
		{
			SoundManager.SetSFX(true);
			_SFX.GetComponent<Image>().sprite=_SettingsScreen._SFXOn;
			CBHAAnalyticsHandler.ReportUIButtonPress("Pause", "UnMuteSFX");
		}
	}
}
