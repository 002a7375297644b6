/*
 * Shows a mission-complete panel when the Word_Mission_Complete event fires outside tutorial mode,
 * then closes it after a countdown. Awake registers the handler, translates the sentence keys and
 * sets the countdown from timerDuration. Two coroutines then run side by side. One hides the
 * gameplay UI, makes the player invulnerable, and after 2 s pauses the game and shows the panel
 * with a random sentence, vibration and confetti. The other waits the same 2 s, ticks the
 * countdown once per second, and calls Close at zero. Close stops both coroutines, resets the
 * countdown, hides the views, saves score and progress, and finally opens the rank-up scene.
 */
using UnityEngine;
using System.Collections;
using System;

using PelviVex.Stock;

public class MissionSuccess : MonoBehaviour
{
    #region Serialized Properties
    [SerializeField]
    private ConfettiEffect _ConfettiLeft;
    [SerializeField]
    private ConfettiEffect _ConfettiRight;
    [SerializeField]
    public int timerDuration;
    #endregion

    #region Member Variables
    public static MissionSuccess _Instance = null;
    private RankUpScene _RankUpScene;
    #endregion

    /// <summary>
    /// Seconds left on the panel; Awake and Close both reset it to timerDuration.
    /// </summary>
    private int _CountDownSeconds;

    #region Prepare sentences
    //language changes
    [SerializeField]
    public string[] levelCompleteSentences;

    private void PrepareLevelCompleteSentences()
    {
        for (int i = 0; i < levelCompleteSentences.Length; ++i)
        {
            // Entries are overwritten in place, so after Awake the array holds display text rather
            // than keys.
            levelCompleteSentences[i] = Localization.getInstance().GetString(levelCompleteSentences[i]);
        }
    }
    #endregion

    #region Monobehaviour 
    void Awake()
    {

        _Instance = this;

        // GetComponentsInChildren skips inactive objects, so only buttons active at this point are
        // enabled.
        SetAllButtons(true);

        _CountDownSeconds = timerDuration;

        SimpleEventManager.RegisterForEvent(GameEvents.Word_Mission_Complete, StartMissionSuccess);

        PrepareLevelCompleteSentences();

    }

    void Start()
    {
        // Read in Start, after every Awake has run.
        _RankUpScene = RankUpScene._Instance;
    }

    void Update()
    {
    }

    #endregion

    #region Public Interface
    public UnityEngine.UI.Text _CountDownText;
    public GameObject _Panel;
    public GameObject _UIElements;
    public GameObject _MissionSuccess;
    public GameObject _OverlayPanel;
    public GameObject _Text;

    public void HideView()
    {
        _Panel.SetActive(false);
    }

    public void ShowView()
    {
        _Panel.SetActive(true);
        SetAllButtons(true);
    }

    public void MissionSuccessHandler()
    {
        // Started by name so that Close can stop them with StopCoroutine(string).
        StartCoroutine("SuccessPanelCoroutine");
        StartCoroutine("SuccessPanelTimerCoroutine");
    }

    private IEnumerator SuccessPanelCoroutine()
    {
        _UIElements.SetActive(false);

        PlayerUtil.ThePlayerController().MakeInvulnerable(-1, MountType.None);

        yield return new WaitForSeconds(2);

        SoundManager.HandleUI();
       _OverlayPanel.SetActive(true);
        _OverlayPanel.GetComponent<UnityEngine.UI.Image>().color = new Color(0.2f, 0.2f, 0.2f, 0.7f);
        GameManager.Instance.PauseGame(true);
        GameManager.Instance.GetComponent<MissionSuccess>().ShowView();
        // Random.Range with ints excludes the maximum, so the index is 0 to 5 and the array needs
        // at least six entries.
        _Text.GetComponent<UnityEngine.UI.Text>().text = levelCompleteSentences[UnityEngine.Random.Range(0, 5 + 1)];
        AndroidVibrationController.Vibrate(250);

        ConfettiStart();

        yield return new WaitForSeconds(5);

        PlayerUtil.ThePlayerController().ResetInvulnerability();
    }

    private IEnumerator SuccessPanelTimerCoroutine()
    {
        yield return new WaitForSeconds(2);

        // With timerDuration 3, the label shows 2, 1 and 0 at 3, 4 and 5 s after the handler
        // starts, and then Close runs.
        while (_CountDownSeconds > 0)
        {
            yield return new WaitForSeconds(1);
            _CountDownSeconds--;

            if (_Panel.activeSelf)
            {
                _CountDownText.text = _CountDownSeconds.ToString();
            }
        }

        // If timerDuration is 0, the loop is skipped and the panel closes right after the 2 s
        // wait; a negative value skips the loop and never calls Close.
        if (_CountDownSeconds == 0)
        {
            Close();
        }
    }
    private void ConfettiStart()
    {
        _ConfettiLeft.StartSpawning();
        _ConfettiRight.StartSpawning();
    }

    public void Close()
    {
        StopCoroutine("CountDown");
        StopCoroutine("SuccessPanelCoroutine");
        StopCoroutine("SuccessPanelTimerCoroutine");

        _CountDownSeconds = timerDuration;
        _CountDownText.text = _CountDownSeconds.ToString();

        SimpleEventManager.NotifyEvent(GameEvents.StopTimerForGameRun);

        SetAllButtons(false);

        BackButtonHandler.IsReviveScreenActive = false;
        _OverlayPanel.SetActive(false);
        if (_Panel.activeSelf)
        {
            GameManager.Instance.GetComponent<MissionSuccess>().HideView();
        }
        _UIElements.SetActive(false);

        // The totals are saved before the rank-up scene is set up.
        ScoreManager.CheckForHighScore();
        LaddooController.AddLaddoosToTotal();
        SponsoredCollectableController.AddToTotalCount();
        RankAndMissionsHandler.SaveProgress();
        _RankUpScene.SetRankUpScene();
    }

    private void SetAllButtons(bool state)
    {
        UnityEngine.UI.Button[] arrButtons = _Panel.GetComponentsInChildren<UnityEngine.UI.Button>();
        Array.ForEach(arrButtons, (UnityEngine.UI.Button b) =>
        {
            b.interactable = state;
        });
    }
    
    #endregion

    private void StartMissionSuccess()
    {
        // In tutorial mode the event is ignored and no panel appears.
        if (!TutorialModeManager.IsTutorialEnabled())
        {
            MissionSuccessHandler();
        }
    }
}
