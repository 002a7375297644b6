/*
 * Offers a playable character for real-money purchase. Start picks the character and shows its
 * puppet and price, and a notification click buys it. If the last-tried reward is XMAS_BHEEM or
 * BHAKTIMAAN, that reward's character is offered; otherwise a random character is taken from the
 * store manager's list of characters pending IAP. Two static delegates let other code hook in: one
 * receives the buy button and the character when an offer is shown, the other, if set, takes the
 * click and gets a continuation that starts the purchase. Each finished purchase attempt refreshes
 * the notification.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class TryMeOverIAP : MonoBehaviour
{
    NewStoreManager _NewStoreManager;
    
    /// <summary>
    /// Every access calls the store manager again; the list is not cached here.
    /// </summary>
    public List<PlayableCharacter> _PlayableCharacter
    {
        get
        {
            return _NewStoreManager.GetPlayableCharactersPendingIAP();
        }
    }

    /// <summary>
    /// Chosen by ChooseRandomly and bought on click. It keeps its default value if no offer was
    /// chosen.
    /// </summary>
    private PlayableCharacter _offeredCharacter;
    public GameObject _PuppetAnimation;
    public Text _Text;

    private NotificationHandler _NotificationHandler;

    public GameObject _BuyButton;

    /// <summary>
    /// If set, it is called with the buy button and the offered character each time an offer is
    /// shown.
    /// </summary>
    public static BuyButtonExpNotification _OnBuyButtonNotificationOn;
    public delegate void BuyButtonExpNotification(GameObject buyButton, PlayableCharacter character);

    /// <summary>
    /// If set, it takes over the click. It receives the offered character and a callback that
    /// starts the purchase, and the bool passed to that callback is ignored.
    /// </summary>
    public static BuyClickedNotification _OnBuyClickedNotification;
    public delegate void BuyClickedNotification(PlayableCharacter character, Action<bool> onFinish);

    private TryMe _TryMe;

    void Awake()
    {
        _NewStoreManager = FindObjectOfType<NewStoreManager>();
        _NotificationHandler = FindObjectOfType<NotificationHandler>();
        _TryMe = FindObjectOfType<TryMe>();

        // Removing before adding leaves exactly one subscription for this instance.
        GameOverManager._Instance._NotifyButtonStatus -= UpdateButtons;
        GameOverManager._Instance._NotifyButtonStatus += UpdateButtons;
    }
    void Start()
    {
        ChooseRandomly(_TryMe.GetLastTriedPlayer());
    }
    void OnEnable()
    {
        NotificationHandler.OnClicked += OnClickTryMeOverIAPButton;
    }

    void OnDisable()
    {
        NotificationHandler.OnClicked -= OnClickTryMeOverIAPButton;
    }

    public void OnClickTryMeOverIAPButton()
    {
        GameAnalytics.NewDesignEvent("TryMe:TryMeOver:Clicked:" + _offeredCharacter.ToString().TrimForGA());

        // On the hook path, the purchase starts only when the hook calls back. The payment-method
        // and drop-off source screens are not set on this path, and the method returns before the
        // direct purchase below.
        if (_OnBuyClickedNotification != null)
        {
            if (BuyButtonReplacerExperiment._SetSourceScreenForBuyButtonReplacer != null)
            {
                BuyButtonReplacerExperiment._SetSourceScreenForBuyButtonReplacer("TryMeOverIAP");
            }
            _OnBuyClickedNotification(_offeredCharacter, (onFinish) => 
            {
                _NewStoreManager.PurchasePlayableCharacter(_offeredCharacter, delegate(bool success)
                {
                    if (success)
                    {
                        NewStoreManager.ReportSessB4Switch();
                        NewStoreManager.SetPlayableCharacterStatus(_offeredCharacter, PlayableCharacterStatus.AVAILABLE_UNSELECTED);
                        FindObjectOfType<CharacterSwitcher>().SelectCharacter(_offeredCharacter, true);

                        //GA Business Events Analytics start
                        GameAnalytics.NewDesignEvent("TryMe:TryMeOver:Purchase:" + _offeredCharacter.ToString().TrimForGA());
                        //GA Business Events Analytics end
                    }

                    _NotificationHandler.SetNotification();
                });
            });

            //GA Business Events Analytics start
            CBHAAnalyticsHandler.ReportUIButtonPress("Notification:" + NotificationType.TRY_ME_OVER_IAP.ToString(), "Clicked");
            //GA Business Events Analytics end

            return;
        }

        // Without a hook the purchase starts at once. The payment-method and drop-off source
        // screens are set after the purchase call has been made.
        _NewStoreManager.PurchasePlayableCharacter(_offeredCharacter, delegate(bool success)
        {
            if (success)
            {
                NewStoreManager.ReportSessB4Switch();
                NewStoreManager.SetPlayableCharacterStatus(_offeredCharacter, PlayableCharacterStatus.AVAILABLE_UNSELECTED);
                FindObjectOfType<CharacterSwitcher>().SelectCharacter(_offeredCharacter, true);

                //GA Business Events Analytics start
                GameAnalytics.NewDesignEvent("TryMe:TryMeOver:Purchase:" + _offeredCharacter.ToString().TrimForGA());
                //GA Business Events Analytics end
            }

            _NotificationHandler.SetNotification();
        });

        if (PaymentMethodExperiment._SetSourceScreenForPaymentMethod != null)
        {
            PaymentMethodExperiment._SetSourceScreenForPaymentMethod("TryMeOverIAP");
        }

        if (DropOffSurveyExperiment._SetSourceScreenForDropOffMethod != null)
        {
            DropOffSurveyExperiment._SetSourceScreenForDropOffMethod("TryMeOverIAP");
        }

        //GA Business Events Analytics start
        CBHAAnalyticsHandler.ReportUIButtonPress("Notification:" + NotificationType.TRY_ME_OVER_IAP.ToString(), "Clicked");
        //GA Business Events Analytics end
    }

    /// <summary>
    /// Example: with three pending characters, the random index is 0, 1 or 2, and that entry is
    /// offered. For XMAS_BHEEM or BHAKTIMAAN, the store's character for that reward is offered
    /// instead, even if it is not in the pending list.
    /// </summary>
    void ChooseRandomly(UnlockReward lastTried)
    {
        if (lastTried != UnlockReward.XMAS_BHEEM && lastTried != UnlockReward.BHAKTIMAAN)
        {
            int size = _PlayableCharacter.Count;
            // Returning here leaves _offeredCharacter at its default, the price text unchanged,
            // the hook uncalled and no Shown event sent.
            if (size == 0)
            {
                return;
            }
            // The integer Range excludes its maximum, so rand is already below size; an empty
            // list offers nothing.
            int rand = UnityEngine.Random.Range(0, size);

            rand = rand < size ? rand : size - 1;

            _offeredCharacter = _PlayableCharacter[rand];
            GameObject puppetAnimation = Instantiate(_NewStoreManager.GetPuppetAnimationForItem(_offeredCharacter)) as GameObject;
            puppetAnimation.transform.parent = _PuppetAnimation.transform;
            // Uses a fixed offset and a 60x scale for every character rather than offsets per
            // item.
            puppetAnimation.transform.localPosition = new Vector3(-10.0f, 20.0f, 0.0f);
            puppetAnimation.transform.localScale = 60 * Vector3.one;
            // Shows the IAP price prefixed with "Rs. ", not the in-game cost.
            _Text.text = "Rs. " + _NewStoreManager.GetIAPCostOfItem(_offeredCharacter);



            if (_OnBuyButtonNotificationOn != null)
            {
                _OnBuyButtonNotificationOn(_BuyButton, _offeredCharacter);
            }

            GameAnalytics.NewDesignEvent("TryMe:TryMeOver:Shown:" + _offeredCharacter.ToString().TrimForGA());
        }
        else
        {
            // This branch repeats the display, hook and analytics steps of the random branch,
            // using the reward's own character.
            _offeredCharacter = _NewStoreManager.GetPlayableCharacterForReward(lastTried);
            GameObject puppetAnimation = Instantiate(_NewStoreManager.GetPuppetAnimationForItem(_offeredCharacter)) as GameObject;
            puppetAnimation.transform.parent = _PuppetAnimation.transform;
            puppetAnimation.transform.localPosition = new Vector3(-10.0f, 20.0f, 0.0f);
            puppetAnimation.transform.localScale = 60 * Vector3.one;
            _Text.text = "Rs. " + _NewStoreManager.GetIAPCostOfItem(_offeredCharacter);

            if (_OnBuyButtonNotificationOn != null)
            {
                _OnBuyButtonNotificationOn(_BuyButton, _offeredCharacter);
            }

            GameAnalytics.NewDesignEvent("TryMe:TryMeOver:Shown:" + _offeredCharacter.ToString().TrimForGA());
        }
    }

    /// <summary>
    /// Only direct children are visited, so buttons deeper in the hierarchy keep their state.
    /// </summary>
    private void UpdateButtons(bool status)
    {
        foreach (Transform t in transform)
        {
            if (t.GetComponent<Button>() != null)
            {
                t.GetComponent<Button>().interactable = status;
            }
        }
    }
    void OnDestroy()
    {
        GameOverManager._Instance._NotifyButtonStatus -= UpdateButtons;
    }
}
