/*
 * Runs the poke store window. Show applies app-config prices, lays out one panel per configured
 * poke according to the notes passed in, logs an entry event and routes the back key to a cancel.
 * A selection either completes at once with the poke's cost, falls back to an incentivized ad when
 * notes are short and video is allowed, or shows a toast. Each choice that ends the store,
 * including a cancel and a finished or failed ad, passes through SetOnComplete. SetOnComplete
 * closes the window and hands success, type, currency and cost to the stored callback.
 * ShowForTutorial lays out a free, pulsing choice for one poke type.
 */
using AddaPokeConfigStructs;
using GameAnalyticsSDK;
using PelviVex.Core.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIWindow))]
public class AddaPokeStore : MonoBehaviour
{
    /// <summary>
    /// Panel i shows entry i, and panels past the end of this array stay hidden; OnPokeSelected
    /// indexes it with a 1-based panel number.
    /// </summary>
    [SerializeField]
    private PokeStoreConfigUtils.PokeStoreConfig[] _PokeConfig;

    [SerializeField]
    private AddaPokeStorePanel[] _PokeStorePanels;

    [SerializeField]
    private string _VideoNotAvailable;

    [SerializeField]
    private string _NotEnoughNotes;

    [SerializeField]
    private AddaNotesButton _NotesButton;

    private bool _PokeHighlightAnimationStatus = false;
    private Coroutine _PokeHighlightAnimation;

    /// <summary>
    /// Set by RefreshAllPanelsForTutorial and cleared by the next selection, which then completes
    /// at cost 0.
    /// </summary>
    private bool _TutorialMode = false;

    [SerializeField]
    private PokeType _PokeTutorialType;

    [SerializeField]
    private GameObject _BackButton;

    /// <summary>
    /// A copy of panel 0's highlight that pulses over the tutorial poke; its pulse is stopped when
    /// the tutorial choice is made.
    /// </summary>
    private GameObject _PokeHighlightClone;

    /// <summary>
    /// Receives success, poke type, currency and cost; each Show or ShowForTutorial call replaces
    /// it.
    /// </summary>
    private Action<bool, PokeType, ANALYTICS_STRINGS, int> _onComplete;
    private UIWindow _winRef;
    private PokeStoreConfigUtils.PokeStoreConfig _selectedPokeConfig;
    /// <summary>
    /// Fetches the UIWindow once and caches it; RequireComponent ensures the object has one.
    /// </summary>
    private UIWindow WindowRef
    {
        get
        {
            if (_winRef == null)
            {
                _winRef = GetComponent<UIWindow>();
            }
            return _winRef;
        }
    }

    /// <summary>
    /// The same pulse tuning as the player row, with a larger default maximum; being public,
    /// inspector values replace these defaults.
    /// </summary>
    public float _PokeHighlightMaxScale = 3.0f;
    public float _PokeHighlightMinScale = 0.7f;
    public float _PokeHighlightDelay = 0.031f;
    public float _PokeHighlightLerpFactor = 0.018f;

    public float _PokeHighlightMinAlpha = 0.01f;
    public float _PokeHighlightMaxAlpha = 0.4f;
    public float _PokeHighlightAlphaLerpFactor = 0.4f;

    /// <summary>
    /// Follows the same cycle as the player row's pulse: grow to the midpoint at full alpha, grow
    /// to the maximum while fading, then rest for four delays. With defaults 0.7 and 3.0 the
    /// midpoint is 1.85, so tempmin steps by 0.018 × 1.85 × 2 = 0.0666 (about 18 steps), then by
    /// 0.054.
    /// </summary>
    System.Collections.IEnumerator PokeNudgeEffect(GameObject pokehighlight)
    {
        var tempmin = _PokeHighlightMinScale;
        var tempmax = _PokeHighlightMaxScale;
        var tempmaxalpha = _PokeHighlightMaxAlpha;
        var tempminalpha = _PokeHighlightMinAlpha;

        var toControlAlpha = pokehighlight.GetComponent<UnityEngine.UI.Image>();

        while (_PokeHighlightAnimationStatus)
        {
            tempmax = _PokeHighlightMinScale + (_PokeHighlightMaxScale - _PokeHighlightMinScale) * 0.5f;
            tempmaxalpha = _PokeHighlightMaxAlpha;

			toControlAlpha.color = new Color(toControlAlpha.color.r, toControlAlpha.color.g, toControlAlpha.color.b, tempmaxalpha);
            while (tempmin < tempmax)
            {
                pokehighlight.GetComponent<RectTransform>().localScale = Vector3.one * Mathf.Lerp(tempmin, tempmax, _PokeHighlightLerpFactor * 2.0f);
                tempmin += _PokeHighlightLerpFactor * tempmax * 2.0f;

                yield return new WaitForSeconds(_PokeHighlightDelay);
            }

            tempmax = _PokeHighlightMaxScale;
            while (tempmin < tempmax)
            {
                pokehighlight.GetComponent<RectTransform>().localScale = Vector3.one * Mathf.Lerp(tempmin, tempmax, _PokeHighlightLerpFactor);
                tempmin += _PokeHighlightLerpFactor * tempmax;
                // Alpha moves 40% toward the minimum as tempmaxalpha shrinks by 40% per step, so
                // the highlight fades well before it reaches its largest scale.
                toControlAlpha.color = new Color(toControlAlpha.color.r, toControlAlpha.color.g, toControlAlpha.color.b, Mathf.Lerp(tempmaxalpha, tempminalpha, _PokeHighlightAlphaLerpFactor));
                tempmaxalpha -= _PokeHighlightAlphaLerpFactor * tempmaxalpha;
                yield return new WaitForSeconds(_PokeHighlightDelay);
            }

            tempmin = _PokeHighlightMinScale;
            yield return new WaitForSeconds(_PokeHighlightDelay * 4);
        }
        yield return null;
    }

	public void StartPokeHighlightNudge(GameObject pokehighlight)
    {
        pokehighlight.SetActive(true);
        _PokeHighlightAnimationStatus = true;
		_PokeHighlightAnimation = StartCoroutine(PokeNudgeEffect(pokehighlight));
    }

	/// <summary>
	/// Clears the flag, stops the coroutine if one was started, and hides the object when it is not
	/// null.
	/// </summary>
	public void StopPokeHighlightNudge(GameObject pokehighlight)
    {
        _PokeHighlightAnimationStatus = false;

        if (_PokeHighlightAnimation != null)
        {
            StopCoroutine(_PokeHighlightAnimation);
        }

        if (pokehighlight != null)
        {
            pokehighlight.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Overwrites each entry's _Cost with the app-config price whose key equals the name of its
    /// type. Entries without a matching key keep their serialized cost, as do all entries when the
    /// table is null. Because the cost is written into _PokeConfig, RefreshAllPanels and
    /// OnPokeSelected see the new price, so Show calls this first.
    /// </summary>
    private void SetPokePricesFromAppConfig()
    {
        if (AppConfigManager._PokePrices != null)
        {
            for (int i = 0; i < _PokeConfig.Length; i++)
            {
                if (AppConfigManager._PokePrices.ContainsKey(_PokeConfig[i]._Type.ToString()))
                {
                    _PokeConfig[i]._Cost = AppConfigManager._PokePrices[_PokeConfig[i]._Type.ToString()];
                }
            }
        }
    }

    /// <summary>
    /// The notes argument only decides the panel layout and the notes display; OnPokeSelected
    /// checks affordability against MultiplayerModeHandler's count at the moment of the tap. The
    /// entry event carries the listed Adda parameters, filled from addaDetails.
    /// </summary>
    public void Show(int notes, AddaAPIModel.Details addaDetails, Action<bool, PokeType, ANALYTICS_STRINGS, int> onComplete)
    {
        SetPokePricesFromAppConfig();
        RefreshAllPanels(notes);
        _BackButton.SetActive(true);
        _NotesButton.SetNotes(notes, false);

        Dictionary<ANALYTICS_EVENT_PARAMETERS, object> eventParams = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();
        List<ANALYTICS_EVENT_PARAMETERS> parameters = new List<ANALYTICS_EVENT_PARAMETERS>() {
                        ANALYTICS_EVENT_PARAMETERS.ADDA_CODE,
                        ANALYTICS_EVENT_PARAMETERS.ADDA_NAME,
                        ANALYTICS_EVENT_PARAMETERS.CHALLENGE_TYPE,
                        ANALYTICS_EVENT_PARAMETERS.CHALLENGE_ACTIVE,
                        ANALYTICS_EVENT_PARAMETERS.CHALLENGE_REMAINING_TIME,
                        ANALYTICS_EVENT_PARAMETERS.MP_RANK,
                        ANALYTICS_EVENT_PARAMETERS.NUMBER_OF_PLAYERS
                    };
        BraleLiaAnalyticsHandler.AddCommonAddaParameters(parameters, ref eventParams, addaDetails);
        SimpleEventManager.NotifyEvent(GameEvents.MP_Poke_Store_Enter_Analytics, eventParams);
        WindowRef.Show();
        // The back key cancels through OnCloseClicked, which reports failure with no currency.
        WindowRef.SetOnBackButtonInterceptHandler(() =>
        {
            OnCloseClicked();
        });
        _onComplete = onComplete;
    }

    /// <summary>
    /// Unlike Show, this skips app-config prices and analytics, hides the back and notes buttons,
    /// and gives the back key an empty handler.
    /// </summary>
    public void ShowForTutorial(System.Action<bool,  PokeType, ANALYTICS_STRINGS, int> onComplete)
    {
        WindowRef.Show();
        RefreshAllPanelsForTutorial();
        _BackButton.SetActive(false);   
        _NotesButton.gameObject.SetActive(false);
        WindowRef.SetOnBackButtonInterceptHandler(() =>
        {
            //Do Nothing
        });
        _onComplete = onComplete;
    }

    /// <summary>
    /// Reports the press, then completes with success false, currency NONE and cost 0.
    /// </summary>
    public void OnCloseClicked()
    {
        CBHAAnalyticsHandler.ReportUIButtonPress("PokeStore", "Back");
        SetOnComplete(false, ANALYTICS_STRINGS.NONE);
    }

    /// <summary>
    /// panelNum is 1-based, so panel 1 selects _PokeConfig[0]. In tutorial mode, any panel
    /// completes successfully at cost 0 and the mode ends. Otherwise, a cost above the current
    /// notes leads to an ad when video is enabled (or a toast if no ad is available), and to a
    /// not-enough-notes toast when video is off. An affordable entry of a real type completes with
    /// its cost, while an affordable None entry does nothing.
    /// </summary>
    public void OnPokeSelected(int panelNum)
    {
        _selectedPokeConfig = _PokeConfig[panelNum - 1];
        if (_TutorialMode)
        {
            if (_PokeHighlightClone != null)
            {
                StopPokeHighlightNudge(_PokeHighlightClone);
            }
            SetOnComplete(true, ANALYTICS_STRINGS.NOTES, _selectedPokeConfig._Type);
            _TutorialMode = false;
        }
        else if (_selectedPokeConfig._Cost > MultiplayerModeHandler.GetNumberOfNotes())
        {
            if (_selectedPokeConfig._VideoEnabled)
            {
                CBHAAnalyticsHandler.ReportUIButtonPress("PokeStore", _selectedPokeConfig._Type.ToString() + ":Video");
                GameAnalytics.NewDesignEvent("Adda:AdWatch:Request:Poke");
                if (AdController.IsAdAvailable(HeyZapHandler.HEYZAP_CONTENT_AD))
                {
                    AdController.ShowIncentivizedAd(HeyZapHandler.HEYZAP_CONTENT_AD, OnVideoWatched, OnHide, OnInitiatedAdWatchAnalytics);
                }
                else
                {
                    GlobalScreenHolder.ShowToast(_VideoNotAvailable);
                }
            }
            else
            {
                GlobalScreenHolder.ShowToast(_NotEnoughNotes);
            }
        }
        else if (_selectedPokeConfig._Type != PokeType.None)
        {
            SetOnComplete(true, ANALYTICS_STRINGS.NOTES, _selectedPokeConfig._Type, _selectedPokeConfig._Cost);
        }
    }

    /// <summary>
    /// Ends the store either way: a finished ad completes with VIDEO currency, cost 0 and the
    /// selected type, and a failed one completes with success false.
    /// </summary>
    private void OnVideoWatched(bool watchStatus)
    {
        if(watchStatus)
        {
            OnCompletedAdWatchAnalytics();
            GameAnalytics.NewDesignEvent("Adda:AdWatch:Complete:Poke");
        }
        else
        {
            GameAnalytics.NewDesignEvent("Adda:AdWatch:Error:Poke");
        }
        SetOnComplete(watchStatus, ANALYTICS_STRINGS.VIDEO, _selectedPokeConfig._Type);
    }

    /// <summary>
    /// On failure it only reports the error and shows the unavailable toast; unlike OnVideoWatched,
    /// it does not close the window.
    /// </summary>
    private void OnHide(bool videoStatus)
    {
        if (!videoStatus)
        {
            GameAnalytics.NewDesignEvent("Adda:AdWatch:Error:Poke");
            GlobalScreenHolder.ShowToast(_VideoNotAvailable);
        }
    }

    /// <summary>
    /// FAILED is set to NO when the ad was shown and YES when it was not.
    /// </summary>
    private void OnInitiatedAdWatchAnalytics(bool shown)
    {
        Dictionary<ANALYTICS_EVENT_PARAMETERS, object> eventParams = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();
        eventParams.Add(ANALYTICS_EVENT_PARAMETERS.SOURCE_SCREEN, ANALYTICS_SCREEN_NAMES.ADDA_INFO_SCREEN.ToCustomStr());
        eventParams.Add(ANALYTICS_EVENT_PARAMETERS.TRIGGER, ANALYTICS_STRINGS.TRIGGER_POKE.ToCustomStr());
        if(shown)
        {
            eventParams.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO.ToCustomStr());
        }
        else
        {
            eventParams.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.YES.ToCustomStr());
        }
        SimpleEventManager.NotifyEvent(GameEvents.Initiated_Ad_Watch_Analytics, eventParams);
    }

    private void OnCompletedAdWatchAnalytics()
    {
        Dictionary<ANALYTICS_EVENT_PARAMETERS, object> eventParams = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();
        eventParams.Add(ANALYTICS_EVENT_PARAMETERS.SOURCE_SCREEN, ANALYTICS_SCREEN_NAMES.ADDA_INFO_SCREEN.ToCustomStr());
        eventParams.Add(ANALYTICS_EVENT_PARAMETERS.TRIGGER, ANALYTICS_STRINGS.TRIGGER_POKE.ToCustomStr());
        SimpleEventManager.NotifyEvent(GameEvents.Completed_Ad_Watch_Analytics, eventParams);
    }

    /// <summary>
    /// Builds the notes purchase event with price and description; success decides whether FAILED
    /// is NO or YES.
    /// </summary>
    public void OnPokeBoughtWithNotesAnalytics(bool success, ANALYTICS_STRINGS pokeType, int cost)
    {
        Dictionary<ANALYTICS_EVENT_PARAMETERS, object> eventParams = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();
        eventParams.Add(ANALYTICS_EVENT_PARAMETERS.ITEM_BOUGHT, ANALYTICS_STRINGS.TRIGGER_POKE.ToCustomStr());
        eventParams.Add(ANALYTICS_EVENT_PARAMETERS.ITEM_DESCRIPTION, pokeType.ToCustomStr());
        eventParams.Add(ANALYTICS_EVENT_PARAMETERS.ITEM_PRICE, cost);
        eventParams.Add(ANALYTICS_EVENT_PARAMETERS.CURRENCY_USED, ANALYTICS_STRINGS.NOTES.ToCustomStr());
        eventParams.Add(ANALYTICS_EVENT_PARAMETERS.SOURCE_SCREEN, ANALYTICS_SCREEN_NAMES.ADDA_INFO_SCREEN.ToCustomStr());
        if(success)
        {
            eventParams.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.NO.ToCustomStr());    
        }
        else
        {
            eventParams.Add(ANALYTICS_EVENT_PARAMETERS.FAILED, ANALYTICS_STRINGS.YES.ToCustomStr());    
        }
        SimpleEventManager.NotifyEvent(GameEvents.Purchase_with_Ingame_Currency_Analytics, eventParams);
    }

    /// <summary>
    /// The window closes before the callback runs, and a null callback just leaves it closed; type
    /// and cost default to None and 0.
    /// </summary>
    private void SetOnComplete(bool success, ANALYTICS_STRINGS currency, PokeType type = PokeType.None, int cost = 0)
    {
        WindowRef.Close();
        if (_onComplete != null)
        {
            _onComplete(success, type, currency, cost);
        }
    }

    /// <summary>
    /// Lays panels out like RefreshAllPanels but without affordability checks: None entries show as
    /// coming soon, other types show their price, and the entry matching _PokeTutorialType shows at
    /// cost 0. Its highlight is a new copy of panel 0's _ImgHighlight, whatever index the tutorial
    /// entry has. The copy's scale is set and its pulse started before the panel receives it.
    /// </summary>
    private void RefreshAllPanelsForTutorial()
    {
        _TutorialMode = true;
        for (int i = 0; i < _PokeStorePanels.Length; i++)
        {
            _PokeStorePanels[i].gameObject.SetActive(false);
            if (i < _PokeConfig.Length)
            {
                _PokeStorePanels[i].gameObject.SetActive(true);
                var config = _PokeConfig[i];
                if (config._Type == PokeType.None)
                {
                    _PokeStorePanels[i].InitializeForComingSoonTutorial(config._Icon);
                }
                else if (config._Type != _PokeTutorialType)
                {
                    _PokeStorePanels[i].InitializeRestForTutorial(config._Icon, config._Name, config._Cost);
                }
                else
                {
                    _PokeHighlightClone = UnityEngine.Object.Instantiate(_PokeStorePanels[0]._ImgHighlight);
                    _PokeHighlightClone.transform.localScale = _PokeStorePanels[0]._ImgHighlight.transform.localScale;
                    StartPokeHighlightNudge(_PokeHighlightClone);

                    _PokeStorePanels[i].InitializeForTutorial(config._Icon, config._Name, 0, _PokeHighlightClone);
                }
            }
        }
    }

    /// <summary>
    /// Every panel is hidden first, and only those with a config entry are shown again. None
    /// entries show as coming soon. An entry costing more than notes shows a video offer when video
    /// is enabled, and otherwise its price with true passed. An affordable entry passes false.
    /// </summary>
    private void RefreshAllPanels(int notes)
    {
        for (int i = 0; i < _PokeStorePanels.Length; i++)
        {
            _PokeStorePanels[i].gameObject.SetActive(false);
            if (i < _PokeConfig.Length)
            {
                _PokeStorePanels[i].gameObject.SetActive(true);
                var config = _PokeConfig[i];
                if (config._Type == PokeType.None)
                {
                    _PokeStorePanels[i].InitializeForComingSoon(config._Icon);
                }
                else if (config._Cost > notes)
                {
                    if (config._VideoEnabled)
                    {
                        _PokeStorePanels[i].InitializeForVideo(config._Icon, config._Name);
                    }
                    else
                    {
                        _PokeStorePanels[i].Initialize(config._Icon, config._Name, config._Cost, true);
                    }
                }
                else
                {
                    _PokeStorePanels[i].Initialize(config._Icon, config._Name, config._Cost, false);
                }
            }
        }
    }
}
