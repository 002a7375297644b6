using System;
using UnityEngine;
using UnityEngine.UI;
using Fabric.Answers;

/// <summary>
/// A laddoo pack sold for money: _Laddoo laddoos for _cost rupees under the store SKU _skuID.
/// </summary>
[Serializable]
public class CoinBankPack
{
    public int _Laddoo;
    public float _cost;
    public string _skuID;

    public CoinBankPack()
    {
    }

    public CoinBankPack(int laddoo, float cost, string skuID)
    {
        _Laddoo = laddoo;
        _cost = cost;
        _skuID = skuID;
    }
}

/// <summary>
/// The laddoo-pack bank. Packs and characters sold for money go through the app store's billing;
/// laddoos are added only when the store says paid. The static and instance hooks let the payment
/// experiments change the buy buttons, step into a click, choose the payment method, and hear of
/// a started or failed payment.
/// </summary>
public class CoinBank : MonoBehaviour
{
    #region Delegates
    public delegate void BuyButtonExp(GameObject buyButton, float cost);
    public delegate void BuyClickedOnButtonExp(GameObject buyButton, Sprite buttonImage, Action<bool> onFinish);

    public static BuyButtonExp _OnBuyButtonReplaceForCoinBank;
    public static BuyClickedOnButtonExp _OnBuyClicked;
    public static Action<Action> _OnPaymentMethod;

    public Action<int> _HandlePaymentFailure;
    public Action _IAPStarted;
    #endregion

    #region Singleton
    public static CoinBank _Instance;
    #endregion

    #region Public variables
    // The packs on sale, cheapest first. The scene's own table is not shipped; these are its
    // stand-in values.
    public CoinBankPack[] _Packs = new CoinBankPack[]
    {
        new CoinBankPack(1000, 11, "laddoo_pack_11"),
        new CoinBankPack(5000, 49, "laddoo_pack_49"),
        new CoinBankPack(12000, 99, "laddoo_pack_99"),
        new CoinBankPack(30000, 199, "laddoo_pack_199"),
    };

    // One entry per pack, in the order of _Packs; any of them may be left out.
    public GameObject[] _BuyButtons;
    public Text[] _LaddooTexts;
    public Text[] _CostTexts;
    public Text _TotalLaddoos;
    #endregion

    #region Private variables
    private Sprite[] _ButtonSprites;
    #endregion

    #region Unity callback
    void Awake()
    {
        _Instance = this;
    }
    #endregion

    #region Panel
    /// <summary>
    /// Fills the panel: the laddoo total, each pack's laddoos and price, and lets the buy-button
    /// experiment redraw the buttons.
    /// </summary>
    public void Initialize()
    {
        if (_TotalLaddoos != null)
        {
            _TotalLaddoos.text = LaddooController.GetTotalLaddoos().ToString();
        }
        if (_ButtonSprites == null)
        {
            _ButtonSprites = new Sprite[_Packs.Length];
        }
        for (int i = 0; i < _Packs.Length; i++)
        {
            if (_LaddooTexts != null && i < _LaddooTexts.Length && _LaddooTexts[i] != null)
            {
                _LaddooTexts[i].text = _Packs[i]._Laddoo.ToString();
            }
            if (_CostTexts != null && i < _CostTexts.Length && _CostTexts[i] != null)
            {
                _CostTexts[i].text = "Rs. " + _Packs[i]._cost.ToString();
            }
            GameObject button = GetBuyButton(i);
            if (button != null)
            {
                // The button's own art is kept so an experiment can put it back after a click.
                Image image = button.GetComponent<Image>();
                if (image != null && _ButtonSprites[i] == null)
                {
                    _ButtonSprites[i] = image.sprite;
                }
                if (_OnBuyButtonReplaceForCoinBank != null)
                {
                    _OnBuyButtonReplaceForCoinBank(button, _Packs[i]._cost);
                }
            }
        }
        if (PaymentMethodExperiment._SetSourceScreenForPaymentMethod != null)
        {
            PaymentMethodExperiment._SetSourceScreenForPaymentMethod("CoinBank");
        }
        if (DropOffSurveyExperiment._SetSourceScreenForDropOffMethod != null)
        {
            DropOffSurveyExperiment._SetSourceScreenForDropOffMethod("CoinBank");
        }
        if (BuyButtonReplacerExperiment._SetSourceScreenForBuyButtonReplacer != null)
        {
            BuyButtonReplacerExperiment._SetSourceScreenForBuyButtonReplacer("CoinBank");
        }
    }

    /// <summary>
    /// The smallest pack that holds at least laddoosNeeded laddoos, or the biggest pack when none
    /// does.
    /// </summary>
    public CoinBankPack GetPackDetails(int laddoosNeeded)
    {
        CoinBankPack chosen = null;
        CoinBankPack biggest = null;
        for (int i = 0; i < _Packs.Length; i++)
        {
            CoinBankPack pack = _Packs[i];
            if (biggest == null || pack._Laddoo > biggest._Laddoo)
            {
                biggest = pack;
            }
            if (pack._Laddoo >= laddoosNeeded && (chosen == null || pack._Laddoo < chosen._Laddoo))
            {
                chosen = pack;
            }
        }
        return chosen != null ? chosen : biggest;
    }

    /// <summary>
    /// The buy button of pack packIndex on the panel.
    /// </summary>
    public void BuyClicked(int packIndex)
    {
        CoinBankPack pack = _Packs[packIndex];
        CBHAAnalyticsHandler.ReportUIButtonPress("CoinBank", pack._Laddoo + " Laddoos");
        Answers.LogStartCheckout((decimal)pack._cost, "INR", 1);
        GameObject button = GetBuyButton(packIndex);
        if (_OnBuyClicked != null)
        {
            Sprite image = _ButtonSprites != null && packIndex < _ButtonSprites.Length ? _ButtonSprites[packIndex] : null;
            _OnBuyClicked(button, image, (goOn) =>
            {
                if (goOn)
                {
                    BuyClickedWithCallBack(pack, null);
                }
            });
            return;
        }
        BuyClickedWithCallBack(pack, null);
    }
    #endregion

    #region Purchase
    /// <summary>
    /// Buys pack from the store; its laddoos are added once the store says paid. onComplete (may
    /// be null) gets the outcome.
    /// </summary>
    public void BuyClickedWithCallBack(CoinBankPack pack, Action<bool> onComplete)
    {
        Purchase(pack._cost, pack._skuID, pack._Laddoo + " Laddoos", "Laddoo", (success) =>
        {
            if (success)
            {
                LaddooController.AddLaddoosToTotalOnIAP(pack._Laddoo);
                if (_TotalLaddoos != null)
                {
                    _TotalLaddoos.text = LaddooController.GetTotalLaddoos().ToString();
                }
            }
            if (onComplete != null)
            {
                onComplete(success);
            }
        });
    }

    /// <summary>
    /// Buys a character sold for money; the caller grants it when onComplete gets true.
    /// </summary>
    public void BuyClickedForIAPCharacter(float price, string skuID, Action<bool> onComplete)
    {
        Purchase(price, skuID, skuID, "Character", onComplete);
    }

    private void Purchase(float price, string skuID, string itemName, string itemType, Action<bool> onComplete)
    {
        InAppPurchaseUtils inAppHandler = new InAppPurchaseUtils(_IAPStarted, _HandlePaymentFailure, _OnPaymentMethod);
        inAppHandler.BuyClickedInternalWithInternetCheck(true, skuID, (didSucceed, responseCode) =>
        {
            Answers.LogPurchase((decimal)price, "INR", didSucceed, itemName, itemType, skuID, null);
            if (didSucceed)
            {
                CBHAAppsFlyerHelper.ReportPurchaseCompleted(price, skuID);
            }
            else
            {
                Debug.Log("Purchase of " + skuID + " failed: " + responseCode);
            }
            if (onComplete != null)
            {
                onComplete(didSucceed);
            }
        });
    }
    #endregion

    private GameObject GetBuyButton(int packIndex)
    {
        if (_BuyButtons != null && packIndex < _BuyButtons.Length)
        {
            return _BuyButtons[packIndex];
        }
        return null;
    }
}
