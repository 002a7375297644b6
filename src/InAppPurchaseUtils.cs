using System;
using UnityEngine;
using Billing;

/// <summary>
/// One purchase through the app store's billing. The three hooks are optional (null skips them):
/// onIAPStarted runs just before the store is asked, onPaymentFailure gets the store's response
/// code of a failed purchase, and paymentMethod may show a chooser first and calls its argument to
/// go on to the store.
/// </summary>
public class InAppPurchaseUtils
{
    public const int NO_INTERNET = -1;

    private Action _OnIAPStarted;
    private Action<int> _OnPaymentFailure;
    private Action<Action> _PaymentMethod;

    public InAppPurchaseUtils(Action onIAPStarted, Action<int> onPaymentFailure, Action<Action> paymentMethod)
    {
        _OnIAPStarted = onIAPStarted;
        _OnPaymentFailure = onPaymentFailure;
        _PaymentMethod = paymentMethod;
    }

    /// <summary>
    /// Buys skuID; onComplete gets whether the store says paid and the store's response code
    /// (NO_INTERNET when checkInternet is set and the store cannot be reached). Nothing is granted
    /// here: the caller grants the item on success.
    /// </summary>
    public void BuyClickedInternalWithInternetCheck(bool checkInternet, string skuID, Action<bool, int> onComplete)
    {
        if (checkInternet && !StoreBilling.IsConnected())
        {
            Debug.Log("IAP: no internet for " + skuID);
            Finish(false, NO_INTERNET, onComplete);
            return;
        }

        Action buy = () =>
        {
            if (_OnIAPStarted != null)
            {
                _OnIAPStarted();
            }
            StoreBilling.Purchase(skuID, (paid, responseCode) => Finish(paid, responseCode, onComplete));
        };

        if (_PaymentMethod != null)
        {
            _PaymentMethod(buy);
        }
        else
        {
            buy();
        }
    }

    private void Finish(bool paid, int responseCode, Action<bool, int> onComplete)
    {
        if (!paid && _OnPaymentFailure != null)
        {
            _OnPaymentFailure(responseCode);
        }
        if (onComplete != null)
        {
            onComplete(paid, responseCode);
        }
    }
}
