/*
 * Runs the Facebook login flow from a button and reports the outcome in a popup. LoginToFBFromUI
 * shows a loading panel and disables the game-over layer, then after a short delay asks the
 * required FBHandler to log in. Its callback hides the loading panel, opens the popup and fills it
 * for one of three outcomes. The layer stays disabled until ClosePopUp runs, from the popup button
 * or from the back-button delegate registered in Start; ClosePopUp also clears BackButtonHandler's
 * popup flag that was set when the popup opened.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Guarantees the FBHandler that Awake fetches with GetComponent.
/// </summary>
[RequireComponent(typeof(FBHandler))]
public class FBLoginPopupController : MonoBehaviour
{
    #region Variables

    private FBHandler _FBHandler;

    private GameOverManager _GameOverManager;

    public GameObject _LoadingPanel;

    public GameObject _FBLoginPopUp;
    public Text _PopUpTitle;
    public Text _PopUpBody;
    public Text _PopUpButtonText;
    public Text _PopUpMiddleText;
    public string _LoginSuccessTitleText;
    public string _LoginSuccessBodyText;
    public string _LoginSuccessButtonText;
    public string _LoginFailTitleText;
    public string _LoginFailBodyText;
    public string _LoginFailButtonText;

    #endregion

    #region Init

    void Awake()
    {
        _FBHandler = GetComponent<FBHandler>();
        // Takes the first GameOverManager found in the scene; LoginToFBFromUI and ClosePopUp use
        // it to switch its layer off and on.
        _GameOverManager = FindObjectOfType<GameOverManager>();
    }

    void Start()
    {
        // Routes the back button to ClosePopUp, which does nothing unless the popup is showing.
        BackButtonHandler.forFBLoginPopUp = delegate ()
           {
               ClosePopUp();
           };
    }

    void Update()
    {

    }


    #endregion

    #region Button Callbacks

    public void LoginToFBFromUI()
    {
        if (!_LoadingPanel.activeSelf)
        {
            _LoadingPanel.SetActive(true);
            _GameOverManager.EnableWholeLayer(false);
            //Since It takes some time to login and access profile picture , user might think game is frozen, so disable layer to disable any clicks registered for buttons on the layer
        }
        // The handler is called 0.5 seconds later, and the callback below runs when FBHandler
        // reports, so the loading panel covers that whole wait.
        this.RunLater(0.5f, () =>
        {
            _FBHandler.LoginToFBFromUI((didLogin, didGet1000Laddoo) =>
        {
            if (_LoadingPanel.activeSelf)
            {
                _LoadingPanel.SetActive(false);
            }
            if (!_FBLoginPopUp.activeSelf)
            {
                _FBLoginPopUp.SetActive(true);
                BackButtonHandler.IsFBLoginPopUpActive = true;
            }
            // Only a login that also granted the reward shows the body text, pays the 1000 Laddoos and
            // announces them on the notification card.
            if (didLogin && didGet1000Laddoo)
            {
                _PopUpTitle.gameObject.SetActive(true);
                _PopUpBody.gameObject.SetActive(true);
                _PopUpMiddleText.gameObject.SetActive(false);
                SoundManager.PlayEffect(SoundEffects.RANK_UP);
                _PopUpTitle.text = _LoginSuccessTitleText;
                _PopUpBody.text = _LoginSuccessBodyText;
                _PopUpButtonText.text = _LoginSuccessButtonText;
                LaddooController.AddLaddoosOnFBLogin(1000);
                FindObjectOfType<NotificationHandler>().SetNotificationForType(NotificationType.VIDEO_WATCHED, 1000, "Laddoos");
            }
            else if (didLogin && !didGet1000Laddoo)
            {
                _PopUpTitle.gameObject.SetActive(false);
                _PopUpBody.gameObject.SetActive(false);
                _PopUpMiddleText.gameObject.SetActive(true);
                SoundManager.PlayEffect(SoundEffects.RANK_UP);
                _PopUpMiddleText.text = _LoginSuccessTitleText;
                _PopUpButtonText.text = _LoginSuccessButtonText;
                FindObjectOfType<NotificationHandler>().SetNotification();
            }
            else if (!didLogin)
            {
                _PopUpTitle.gameObject.SetActive(true);
                _PopUpBody.gameObject.SetActive(true);
                _PopUpMiddleText.gameObject.SetActive(false);
                _PopUpTitle.text = _LoginFailTitleText;
                _PopUpBody.text = _LoginFailBodyText;
                _PopUpButtonText.text = _LoginFailButtonText;
            }
        });
        });
    }

    public void ClosePopUp()
    {
        if (_FBLoginPopUp.activeSelf)
        {
            _FBLoginPopUp.SetActive(false);
            BackButtonHandler.IsFBLoginPopUpActive = false;
            _GameOverManager.EnableWholeLayer(true);
        }

    }


    #endregion
}
