using System;
using UnityEngine;
using UnityEngine.UI;
using Fabric.Answers;

/// <summary>
/// A boost on sale in the boost bank: _Gangajal gangajal for _LaddooCost laddoos.
/// </summary>
[Serializable]
public class BoostOffer
{
    public int _Gangajal;
    public int _LaddooCost;

    public BoostOffer()
    {
    }

    public BoostOffer(int gangajal, int laddooCost)
    {
        _Gangajal = gangajal;
        _LaddooCost = laddooCost;
    }
}

/// <summary>
/// The boost bank (gangajal bought with laddoos) and the not-enough-laddoos pop-up that offers a
/// laddoo pack from the CoinBank. The pop-up reports to its caller whether the pack was bought.
/// </summary>
public class Boostbank : MonoBehaviour
{
    #region Delegates
    public delegate void BuyButtonReplaceInNotEnough(GameObject buyButton, float cost);
    public static BuyButtonReplaceInNotEnough _OnBuyButtonReplace;
    #endregion

    #region Public variables
    // The boosts on sale. The scene's own table is not shipped; these are its stand-in values.
    public BoostOffer[] _Offers = new BoostOffer[]
    {
        new BoostOffer(5, 500),
        new BoostOffer(15, 1300),
        new BoostOffer(40, 3000),
    };

    public Text _TotalLaddoos;
    public Text _TotalGangajal;

    // The not-enough-laddoos pop-up.
    public GameObject _NotEnoughPopUp;
    public GameObject _BuyButton;
    public Text _PackLaddoos;
    public Text _PackCost;
    #endregion

    #region Private variables
    private CoinBankPack _Pack;
    private Action<bool> _OnComplete;
    private Sprite _BuyButtonSprite;
    #endregion

    #region Unity callback
    void Awake()
    {
        BackButtonHandler.forBoostBankPopUp = CloseBuyPopUp;
        Image image = _BuyButton != null ? _BuyButton.GetComponent<Image>() : null;
        if (image != null)
        {
            _BuyButtonSprite = image.sprite;
        }
    }
    #endregion

    #region Boost bank
    /// <summary>
    /// Shows the laddoo and gangajal totals.
    /// </summary>
    public void Initialize()
    {
        if (_TotalLaddoos != null)
        {
            _TotalLaddoos.text = LaddooController.GetTotalLaddoos().ToString();
        }
        if (_TotalGangajal != null)
        {
            _TotalGangajal.text = GangajalManager.GetTotalGangajal().ToString();
        }
    }

    /// <summary>
    /// The buy button of boost offerIndex: spends its laddoos and adds its gangajal, or offers a
    /// laddoo pack when the laddoos are too few, and buys the boost once the pack is bought.
    /// </summary>
    public void BuyBoost(int offerIndex)
    {
        BoostOffer offer = _Offers[offerIndex];
        CBHAAnalyticsHandler.ReportUIButtonPress("BoostBank", offer._Gangajal + " Gangajal");
        if (LaddooController.ConsumeFromTotalLaddoos(offer._LaddooCost, "boost", "gangajal" + offer._Gangajal))
        {
            GangajalManager.AddGangajal(offer._Gangajal);
            Initialize();
            return;
        }
        int shortfall = offer._LaddooCost - LaddooController.GetTotalLaddoos();
        SetupAndShowBuyPopUp(CoinBank._Instance.GetPackDetails(shortfall), (success) =>
        {
            if (success)
            {
                BuyBoost(offerIndex);
            }
        });
    }
    #endregion

    #region Not enough pop-up
    /// <summary>
    /// Shows the pop-up offering pack; onComplete gets true once the pack is bought, false when the
    /// purchase fails or the pop-up is closed.
    /// </summary>
    public void SetupAndShowBuyPopUp(CoinBankPack pack, Action<bool> onComplete)
    {
        CBHAAnalyticsHandler.ReportScreen("NotEnoughLaddoos");
        _Pack = pack;
        _OnComplete = onComplete;
        if (_PackLaddoos != null)
        {
            _PackLaddoos.text = pack._Laddoo.ToString();
        }
        if (_PackCost != null)
        {
            _PackCost.text = "Rs. " + pack._cost.ToString();
        }
        _NotEnoughPopUp.SetActive(true);
        BackButtonHandler.IsBoostBankPopUpActive = true;
        if (_OnBuyButtonReplace != null)
        {
            _OnBuyButtonReplace(_BuyButton, pack._cost);
        }
        if (PaymentMethodExperiment._SetSourceScreenForPaymentMethod != null)
        {
            PaymentMethodExperiment._SetSourceScreenForPaymentMethod("NotEnoughInStore");
        }
        if (DropOffSurveyExperiment._SetSourceScreenForDropOffMethod != null)
        {
            DropOffSurveyExperiment._SetSourceScreenForDropOffMethod("NotEnoughInStore");
        }
        if (BuyButtonReplacerExperiment._SetSourceScreenForBuyButtonReplacer != null)
        {
            BuyButtonReplacerExperiment._SetSourceScreenForBuyButtonReplacer("NotEnoughInStore");
        }
    }

    /// <summary>
    /// The pop-up's buy button.
    /// </summary>
    public void BuyClicked()
    {
        if (_Pack == null)
        {
            return;
        }
        CoinBankPack pack = _Pack;
        CBHAAnalyticsHandler.ReportUIButtonPress("NotEnoughLaddoos", "ReallyBuy");
        Answers.LogStartCheckout((decimal)pack._cost, "INR", 1);
        HidePopUp();
        if (CoinBank._OnBuyClicked != null)
        {
            CoinBank._OnBuyClicked(_BuyButton, _BuyButtonSprite, (goOn) =>
            {
                if (goOn)
                {
                    CoinBank._Instance.BuyClickedWithCallBack(pack, Finish);
                }
            });
            return;
        }
        CoinBank._Instance.BuyClickedWithCallBack(pack, Finish);
    }

    /// <summary>
    /// The pop-up's close button (and the back key while it shows).
    /// </summary>
    public void CloseBuyPopUp()
    {
        HidePopUp();
        Finish(false);
    }

    private void HidePopUp()
    {
        _NotEnoughPopUp.SetActive(false);
        BackButtonHandler.IsBoostBankPopUpActive = false;
    }

    private void Finish(bool success)
    {
        Action<bool> onComplete = _OnComplete;
        _OnComplete = null;
        _Pack = null;
        if (onComplete != null)
        {
            onComplete(success);
        }
    }
    #endregion
}
