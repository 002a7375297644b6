/*
 * Runs a buy-button art experiment: on enable it installs its handlers into static hooks on the
 * store, start screen, try-me, coin bank and boost bank screens, and picks one ButtonHolder at
 * random. Those screens then call back here to restyle their buy buttons and to route buy clicks;
 * a non-PLAY_STORE choice shows a failure canvas before the purchase finishes. Each finished buy
 * flow asks PaymentsExperimentController to turn the experiment off, and OnDisable nulls the hooks
 * again. The source screen name, pushed in through a static delegate, tags the click analytics
 * events.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

/// <summary>
/// Pairs a button style with its sprite; serializable so the _ButtonInfo array can be filled in the
/// Unity inspector.
/// </summary>
[System.Serializable]
public class ButtonHolder
{
    public ButtonType _Type;
    public Sprite _ButtonImage;
}

public class BuyButtonReplacerExperiment : MonoBehaviour
{
    #region Delegates
    /// <summary>
    /// Assigned in InitializeExperiment and nulled in OnDisable; other screens invoke it to record
    /// the screen name used in click analytics.
    /// </summary>
    public static Action<string> _SetSourceScreenForBuyButtonReplacer;
    /// <summary>
    /// Not assigned here; invoked at the end of OnDisable, after every hook is already null, so
    /// whatever is subscribed runs without the experiment's handlers.
    /// </summary>
    public static Action _UpdateButtonsInTheatre;
    #endregion

    #region Public variables
    /// <summary>
    /// Shown for the RunLater delay in ShowSorryScreen when a non-PLAY_STORE button is clicked.
    /// </summary>
    public GameObject _FailedMessageCanvas;
    /// <summary>
    /// Candidate styles; the default store path and the coin buy flow look up the PLAY_STORE entry
    /// here and receive null if there is none.
    /// </summary>
    public ButtonHolder[] _ButtonInfo;
    #endregion

    #region Private variables
    /// <summary>
    /// Picked once per enable, or forced by ForceTypeTo; decides the art and whether the failure
    /// canvas shows. The coin buy flow replaces it with the PLAY_STORE entry.
    /// </summary>
    private ButtonHolder _TheChosenOne;
    private string _ScreenName;
    /// <summary>
    /// Caches each label's font size the first time it gets the new art, so repeated styling
    /// shrinks from the original size rather than compounding, and the default path can restore it.
    /// </summary>
    private Dictionary<Text, int> _LabelFontSizes = new Dictionary<Text, int>();
    #endregion

    #region Singleton
    /// <summary>
    /// Holds the most recently enabled instance.
    /// </summary>
    public static BuyButtonReplacerExperiment _Instance;
    #endregion

    #region Unity callback
    void OnEnable()
    {
        InitializeExperiment();
    }

    void OnDisable()
    {
        // Clears each hook installed by InitializeExperiment, so the screens no longer call into
        // this component.
        StoreScreenCharacterCarouselController._OnButtonExperiment = null;
        StoreScreenCharacterCarouselController._OnBuyClickExp = null;
        StartScreenHandler._OnButtonExperiment = null;
        StartScreenHandler._OnBuyClickExp = null;
        TryMeOverIAP._OnBuyButtonNotificationOn = null;
        TryMeOverIAP._OnBuyClickedNotification = null;
        CoinBank._OnBuyButtonReplaceForCoinBank = null;
        CoinBank._OnBuyClicked = null;
        Boostbank._OnBuyButtonReplace = null;
        _SetSourceScreenForBuyButtonReplacer = null;

        if (_UpdateButtonsInTheatre != null)
        {
            _UpdateButtonsInTheatre();
        }
    }
    #endregion

    #region Initialization
    /// <summary>
    /// Initializes the experiment.
    /// </summary>
    private void InitializeExperiment()
    {
        // The instance is set before the hooks go live.
        _Instance = this;

        StoreScreenCharacterCarouselController._OnButtonExperiment = new StoreScreenCharacterCarouselController.ButtonExperiment(HandleButtonForStore);
        StoreScreenCharacterCarouselController._OnBuyClickExp = new StoreScreenCharacterCarouselController.ExpBuyClickHandler(HandleBuyFlow);
        StartScreenHandler._OnButtonExperiment = new StartScreenHandler.ButtonExperiment(HandleButtonForStore);
        StartScreenHandler._OnBuyClickExp = new StartScreenHandler.ExpBuyClickHandler(HandleBuyFlow);
        TryMeOverIAP._OnBuyButtonNotificationOn = new TryMeOverIAP.BuyButtonExpNotification(HandleButtonForStore);
        TryMeOverIAP._OnBuyClickedNotification = new TryMeOverIAP.BuyClickedNotification(HandleBuyFlow);
        CoinBank._OnBuyButtonReplaceForCoinBank = new CoinBank.BuyButtonExp(HandleButtonsForCoins);
        CoinBank._OnBuyClicked = new CoinBank.BuyClickedOnButtonExp(HandleBuyFlowForCoins);
        Boostbank._OnBuyButtonReplace = new Boostbank.BuyButtonReplaceInNotEnough(HandleButtonsForCoins);

        _SetSourceScreenForBuyButtonReplacer = delegate (string screenName)
        {
            Debug.Log("Screen Name = " + screenName);
            _ScreenName = screenName;
        };

        // Chosen once per enable; the Start event records which style this session got.
        _TheChosenOne = GetButtonToAdd();
        GameAnalytics.NewDesignEvent("BuyButtonExp:Start:" + _TheChosenOne._Type.ToString().TrimForGA());
    }

    /// <summary>
    /// Gets the button to add.
    /// </summary>
    /// <returns>The button to add.</returns>
    private ButtonHolder GetButtonToAdd()
    {
        // Random.Range with int arguments excludes the upper bound, so with 3 entries the index is
        // 0 to 2. An empty array gives index 0 and throws.
        return _ButtonInfo[UnityEngine.Random.Range(0, _ButtonInfo.Length)];
    }

    /// <summary>
    /// Gets the button image for play store IAP.
    /// </summary>
    /// <returns>The play store IAP button image.</returns>
    private Sprite GetPlayStoreIAPButtonImage()
    {
        // Returns the first PLAY_STORE sprite, or null if none, which leaves the button image with
        // no sprite.
        for (int i = 0; i < _ButtonInfo.Length; i++)
        {
            if (_ButtonInfo[i]._Type == ButtonType.PLAY_STORE)
            {
                return _ButtonInfo[i]._ButtonImage;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the button holder for.
    /// </summary>
    /// <returns>The button holder for.</returns>
    /// <param name="type">Type.</param>
    private ButtonHolder GetButtonHolderFor(ButtonType type)
    {
        for (int i = 0; i < _ButtonInfo.Length; i++)
        {
            if (_ButtonInfo[i]._Type == ButtonType.PLAY_STORE)
            {
                return _ButtonInfo[i];
            }
        }

        return null;
    }
    #endregion

    #region Button
    /// <summary>
    /// Handles the button for store default.
    /// </summary>
    /// <param name="buttonToEdit">Button To Edit.</param>
    private void HandleButtonForStore(GameObject buttonToEdit, PlayableCharacter character)
    {
        // Only a cost of exactly 11 gets the experiment's art.
        float priceInRS = NewStoreManager._Instance.GetIAPCostOfItem(character);

        // E.g. cost 11 with a non-PLAY_STORE choice: chosen sprite, label shifted and shrunk; cost
        // 11 with PLAY_STORE: chosen sprite, label reset; any other cost: PLAY_STORE sprite, label
        // reset.
        if (priceInRS == 11)
        {
            buttonToEdit.GetComponent<Image>().sprite = _TheChosenOne._ButtonImage;
            buttonToEdit.GetComponentInChildren<Text>().text = "RS. " + priceInRS.ToString();
            if (_TheChosenOne._Type == ButtonType.PLAY_STORE)
            {
                AdjustTextBox(buttonToEdit, false);
            }
            else
            {
                AdjustTextBox(buttonToEdit, true);
            }
        }
        else
        {
            Sprite playStoreImage = GetPlayStoreIAPButtonImage();
            buttonToEdit.GetComponent<Image>().sprite = playStoreImage;
            buttonToEdit.GetComponentInChildren<Text>().text = "RS. " + priceInRS.ToString();
            AdjustTextBox(buttonToEdit, false);
        }
    }

    /// <summary>
    /// Adjusts the text box.
    /// </summary>
    /// <param name="buttonToEdit">Button to edit.</param>
    /// <param name="isNewButton">If set to <c>true</c> is new button.</param>
    private void AdjustTextBox(GameObject buttonToEdit, bool isNewButton)
    {
        // The new art needs the label moved right and made 4 points smaller than its original
        // size; the default path restores the original size.
        if (isNewButton == true)
        {
            Text TextToEdit = buttonToEdit.GetComponentInChildren<Text>();
            TextToEdit.GetComponent<RectTransform>().localPosition = new Vector3(40, 0, 1);
            // Caches only on first sight, e.g. original size 30: the first call stores 30 and sets
            // 26; a later call still sets 26 instead of 22.
            if (!_LabelFontSizes.ContainsKey(TextToEdit))
            {
                _LabelFontSizes[TextToEdit] = TextToEdit.fontSize;
            }
            int fontSizeBeforeEdit = _LabelFontSizes[TextToEdit];
            TextToEdit.GetComponent<Text>().fontSize = fontSizeBeforeEdit - 4;
        }
        else
        {
            Text TextToEdit = buttonToEdit.GetComponentInChildren<Text>();
            TextToEdit.GetComponent<RectTransform>().localPosition = Vector3.zero;
            int originalFontSize;
            // A label never styled has no cached size and keeps its current font size; only its
            // position is reset.
            if (_LabelFontSizes.TryGetValue(TextToEdit, out originalFontSize))
            {
                TextToEdit.fontSize = originalFontSize;
            }
        }
    }
    #endregion

    #region Buy Clicked
    /// <summary>
    /// Handles the buy flow.
    /// </summary>
    /// <param name="character">Character.</param>
    private void HandleBuyFlow(PlayableCharacter character, Action<bool> onFinish)
    {
        // Uses the current _ScreenName, i.e. whatever the last screen reported through
        // _SetSourceScreenForBuyButtonReplacer.
        GameAnalytics.NewDesignEvent("BuyButtonMethodExp:" + _ScreenName.TrimForGA() + ":" + _TheChosenOne._Type.ToString().TrimForGA() + ":Click");
        // Non-PLAY_STORE styles show the failure canvas first, and onFinish(true) plus the
        // experiment shutdown run after its delay; PLAY_STORE finishes at once.
        if (_TheChosenOne._Type != ButtonType.PLAY_STORE)
        {
            ShowSorryScreen(delegate (bool onComplete)
            {
                if (onComplete)
                {
                    onFinish(true);
                    PaymentsExperimentController._Instance.TurnOffBuyButtonExperiment();
                }
            });
        }
        else
        {
            onFinish(true);
            PaymentsExperimentController._Instance.TurnOffBuyButtonExperiment();
        }
    }

    /// <summary>
    /// Shows the sorry screen.
    /// </summary>
    private void ShowSorryScreen(Action<bool> onComplete)
    {
        // The canvas is hidden before onComplete runs, and onComplete always receives true, so the
        // callers' checks pass.
        _FailedMessageCanvas.SetActive(true);
        this.RunLater(2, delegate ()
        {
            _FailedMessageCanvas.SetActive(false);
            onComplete(true);
        });
    }

    /// <summary>
    /// Handles the buttons for coins.
    /// </summary>
    /// <param name="button">Button.</param>
    /// <param name="cost">Cost.</param>
    private void HandleButtonsForCoins(GameObject button, float cost)
    {
        // Apply only to nonplaystore
        if (cost == 11 && _TheChosenOne._Type != ButtonType.PLAY_STORE)
        {
            // E.g. cost 11 with a non-PLAY_STORE choice: chosen sprite, button scaled to 1.3,
            // label offset and 2 points smaller; any other cost, or a PLAY_STORE choice, leaves
            // the button untouched.
            button.GetComponent<Image>().sprite = _TheChosenOne._ButtonImage;
            button.GetComponent<RectTransform>().localScale = new Vector3(1.3f, 1.3f, 1);
            button.GetComponentInChildren<Text>().GetComponent<RectTransform>().localPosition = new Vector3(40, -5, 1);
            int fontSizeBeforeEdit = button.GetComponentInChildren<Text>().fontSize;
            button.GetComponentInChildren<Text>().fontSize = fontSizeBeforeEdit - 2;
        }
    }

    /// <summary>
    /// Handles the buy flow for coins.
    /// </summary>
    /// <param name="image">Image.</param>
    private void HandleBuyFlowForCoins(GameObject button, Sprite image, Action<bool> onFinish)
    {
        GameAnalytics.NewDesignEvent("BuyButtonMethodExp:" +  _ScreenName.TrimForGA() + ":" + _TheChosenOne._Type.ToString().TrimForGA() + ":Click");
        if (_TheChosenOne._Type != ButtonType.PLAY_STORE)
        {
            // Switching to the PLAY_STORE entry before the delay means later coin buttons stay
            // untouched and later clicks take the immediate path.
            _TheChosenOne = GetButtonHolderFor(ButtonType.PLAY_STORE);
            ShowSorryScreen(delegate (bool onComplete)
            {
                if (onComplete)
                {
                    onFinish(true);
                    // The button may be destroyed during the delay, which Unity's null comparison
                    // catches; UpdateButton then puts back the caller's image and resets label
                    // position and scale.
                    if (button != null)
                    {
                        UpdateButton(button, image);
                    }
                    PaymentsExperimentController._Instance.TurnOffBuyButtonExperiment();
                }
            });
        }
        else
        {
            onFinish(true);
            PaymentsExperimentController._Instance.TurnOffBuyButtonExperiment();
        }
    }

    private void UpdateButton(GameObject button, Sprite image)
    {
        button.GetComponent<Image>().sprite = image;
        button.GetComponentInChildren<Text>().GetComponent<RectTransform>().localPosition = Vector3.zero;
        button.GetComponent<RectTransform>().localScale = Vector3.one;
    }
    #endregion

    #region Testing
    /// <summary>
    /// Picks the first entry of the given type; if none matches, the current choice stays. The
    /// Start event is not sent again.
    /// </summary>
    public void ForceTypeTo(ButtonType Type)
    {
        for (int i = 0; i < _ButtonInfo.Length; i++)
        {
            if (_ButtonInfo[i]._Type == Type)
            {
                _TheChosenOne = _ButtonInfo[i];
                return;
            }
        }
    }
    #endregion
}
