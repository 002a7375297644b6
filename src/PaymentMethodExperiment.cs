/*
 * Runs a pop-up that asks the player to choose between wallet and Play Store payment, and sends
 * analytics events around it. OnEnable hooks HandlePaymentFlow into CoinBank._OnPaymentMethod,
 * points the back button at CloseButtonClicked and installs a static setter for the source screen;
 * OnDisable clears the hook and the setter. When the hook is invoked, ShowPopUp randomly swaps the
 * two options, records their left-to-right order and stores the exit callback. Submit or
 * CloseButtonClicked then close the pop-up and report (isPlayStore, wasClosed), which
 * HandlePaymentFlow turns into the caller's onFinish.
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class PaymentMethodExperiment : MonoBehaviour
{
    public GameObject _Canvas;
    public GameObject _BuyLaddoosScenarioPopUp;
    public GameObject _PostSubmitScreen;
    public Sprite _SelectedImage;
    public Sprite _UnSelectedImage;
    public GameObject _Wallet;
    public GameObject _PlayStore;
    public Image _WalletSelect;
    public Image _PlayStoreSelect;
    public GameObject _SubmitButton;
    public GameObject _CloseButton;
    private GameObject _SelectedOption;

    private string _SourceScreen;
    private string _OrderOfOptions = string.Empty;

    //events
    private Action<bool, bool> _onFinish;

    /// <summary>
    /// Other scripts call this with a screen name, which goes into every analytics event sent here;
    /// it is null whenever this component is disabled.
    /// </summary>
    public static Action<string> _SetSourceScreenForPaymentMethod; 
    /// <summary>
    /// Holds "Wallet", "PlayStore" or "None", and is sent as the current choice in submit and close
    /// events.
    /// </summary>
    private string trimmedOption = "None";

    private void OnEnable()
    {
        InitializeExperiment();
    }

    private void OnDisable()
    {
        CoinBank._OnPaymentMethod = null;
        _SetSourceScreenForPaymentMethod = null;
    }

    private void InitializeExperiment()
    {
        SwapPosition();
        ResetAllButtons();
        
        //set up events 
        CoinBank._OnPaymentMethod = HandlePaymentFlow;
        BackButtonHandler.forPaymentMethodsPopUp = CloseButtonClicked;

        trimmedOption = "None";

        _SetSourceScreenForPaymentMethod = (screenName) => {

            Debug.Log("Source screen = " + screenName);
            
            _SourceScreen = screenName;
        };
        
        GameAnalytics.NewDesignEvent("PaymentMethodExp:Start".TrimForGA());
    }

    /// <summary>
    /// Exchanges the two options' current positions with probability one half; since this runs on
    /// every enable and every show, the order seen is random each time.
    /// </summary>
    void SwapPosition()
    {
        float randomNumber = UnityEngine.Random.Range(0f, 1f);

        if(randomNumber < 0.5f)
        {
            Vector3 tempPosition = _Wallet.GetComponent<RectTransform>().localPosition;
            Vector3 tempPosition_1 = _PlayStore.GetComponent<RectTransform>().localPosition;
            _Wallet.GetComponent<RectTransform>().localPosition = tempPosition_1;
            _PlayStore.GetComponent<RectTransform>().localPosition = tempPosition;
        }
    }

    /// <summary>
    /// Submit stays non-interactable until one of the Mark methods runs, so it can only be pressed
    /// after a choice.
    /// </summary>
    void ResetAllButtons()
    {
        DeselectWallet();
        DeselectPlayStore();
        InitializeOtherButtons();
    }

    public void MarkWalletSelected()
    {
        DeselectPlayStore();
        _WalletSelect.sprite = _SelectedImage;
        _SelectedOption = _Wallet;
        SetSubmitButton();

        trimmedOption = "Wallet";
    }

    public void MarkPlayStoreSelected()
    {
        DeselectWallet();
        _PlayStoreSelect.sprite = _SelectedImage;
        _SelectedOption = _PlayStore;
        SetSubmitButton();

        trimmedOption = "PlayStore";

    }

    void DeselectWallet()
    {
        _WalletSelect.sprite = _UnSelectedImage;
    }

    void DeselectPlayStore()
    {
        _PlayStoreSelect.sprite = _UnSelectedImage;
    }


    void InitializeOtherButtons()
    {
        _SubmitButton.GetComponent<Button>().interactable = false;
        _CloseButton.GetComponent<Button>().interactable = true;
    }

    void SetSubmitButton()
    {
        _SubmitButton.GetComponent<Button>().interactable = true;
        _CloseButton.GetComponent<Button>().interactable = true;
    }

    public void Submit()
    {
        // The event goes out before ClosePopUp, because that call resets _OrderOfOptions to empty
        // and trimmedOption to "None".
        GameAnalytics.NewDesignEvent("PaymentMethodExp:" + _SourceScreen.TrimForGA() + ":" + _OrderOfOptions.TrimForGA()+ ":" + trimmedOption.TrimForGA() + ":Submit");
        ClosePopUp();
        
        // Any selection other than the wallet, including none, is reported as Play Store with
        // (true, false); the wallet path also shows the post-submit screen and reports (false,
        // false).
        if (_SelectedOption == _Wallet)
        {
            trimmedOption = "Wallet";
            ShowPostSubmitScreen();
            _onFinish(false, false);
        }
        else
        {
            trimmedOption = "PlayStore";
            _onFinish(true, false);
        }
    }

    void ClosePopUp()
    {
        _BuyLaddoosScenarioPopUp.SetActive(false);
        BackButtonHandler.IsPaymentMethodActive = false;
        _OrderOfOptions = string.Empty;
        trimmedOption = "None";
    }

    void ShowPostSubmitScreen()
    {
        _PostSubmitScreen.SetActive(true);

        // HandlePaymentFlow waits the same RunLater(2) before finishing the wallet path, so both
        // end together.
        this.RunLater(2, () => {
            _PostSubmitScreen.SetActive(false);
        });
    }

    public void ShowPopUp(Action<bool,bool> onExit)
    {
        SwapPosition();
        ResetAllButtons();
        _Canvas.SetActive(true);
        _BuyLaddoosScenarioPopUp.SetActive(true);
        OrderForAnalytics();
        BackButtonHandler.IsPaymentMethodActive = true;
        _onFinish = onExit;
        GameAnalytics.NewDesignEvent("PaymentMethodExp:" + _SourceScreen.TrimForGA() + ":" + _OrderOfOptions.TrimForGA() + ":Show");
    }

    public void CloseButtonClicked()
    {
        GameAnalytics.NewDesignEvent("PaymentMethodExp:" + _SourceScreen.TrimForGA() + ":" + _OrderOfOptions.TrimForGA()+ ":" + trimmedOption.TrimForGA() + ":Close");
        ClosePopUp();
        _onFinish(false, true);
    }

    void HandlePaymentFlow(Action onFinish)
    {
        // A close finishes at once and leaves the experiment on; a wallet submit finishes after
        // RunLater(2) and a Play Store submit at once, and both then turn the experiment off.
        ShowPopUp((isPlayStore, wasClosed) => {
            if (wasClosed)
            {
                onFinish();
                return;
            }

            if (!isPlayStore)
            {
                this.RunLater(2, () => 
                {
                    onFinish();
                    PaymentsExperimentController._Instance.TurnOffPaymentMethodExperiment();
                });
            }
            else
            {
                onFinish();
                PaymentsExperimentController._Instance.TurnOffPaymentMethodExperiment();
            }
        });
    }

    void OrderForAnalytics()
    {
        Vector3 tempPosition = _Wallet.GetComponent<RectTransform>().localPosition;
        Vector3 tempPosition_1 = _PlayStore.GetComponent<RectTransform>().localPosition;

        // Greater x is further right: wallet at x 120 and Play Store at x -120 gives
        // "PlayStore-Wallet", and equal x gives "Wallet-PlayStore".
        if(tempPosition.x > tempPosition_1.x)
        {
            _OrderOfOptions = "PlayStore-Wallet";
        }
        else
        {
            _OrderOfOptions = "Wallet-PlayStore";
        }
    }
}
