/*
 * Decides, from locally stored state and a server config, which of five experiments run on this
 * device. Start first restores saved states, switching experiments back on while they are within
 * their end date, then posts to the config endpoint. OnResponse passes each listed active
 * experiment to MaybeTurnOnExperiment, which starts only those not yet started and stores their
 * end date. Experiments 1 to 3 are scene objects found through _PaymentExperiments, while 4 and 5
 * are switched through other handlers. The TurnOff methods are called from outside, as the payment
 * method pop-up does after a submit; they hide the object after a delay and record the experiment
 * as finished.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using BestHTTP;
using System.Text;
using BestHTTP.JSON;


/// <summary>
/// Pairs an Experiment value with the scene object that presents it; Serializable so the
/// controller's array can be filled in the Inspector.
/// </summary>
[Serializable]
public class ExperimentHolder
{
    public Experiment _Experiment;
    public GameObject _ExperimentObject;
}


public class PaymentsExperimentController: MonoBehaviour
{
    /// <summary>
    /// Set in Start; the payment method pop-up reaches the controller through this to end its
    /// experiment.
    /// </summary>
    public static PaymentsExperimentController _Instance;
    public ExperimentHolder[] _PaymentExperiments;

    /// <summary>
    /// A linear search that returns the object of the first entry whose _Experiment matches, or
    /// null. The Set On methods call SetActive on the result directly, so each Experiment they ask
    /// for needs an entry.
    /// </summary>
    private GameObject GetExperimentObjectFor(Experiment exp)
    {
        for(int i = 0; i < _PaymentExperiments.Length; i++)
        {
            if(_PaymentExperiments[i]._Experiment == exp)
            {
                return _PaymentExperiments[i]._ExperimentObject;
            }
        }
        return null;
    }

	void Start()
    {
        _Instance = this;
        // Local state is restored before the request, so running experiments come back on every
        // launch even if the request fails; the reply can only start new ones.
        HandleExperimentStates();
        // Posts an empty JSON object; the result arrives in OnResponse through the callback given
        // here.
        HTTPRequest req = new HTTPRequest(new Uri(_URL_END_POINT), HTTPMethods.Post, OnResponse);

        req.SetHeader("Content-Type", "application/json");
        req.RawData = Encoding.UTF8.GetBytes("{}");
        req.Send();
    }

    //actual experiment state flags
    static string _URL_END_POINT = "https://experiments.example/game/experimentsConfig";
    
    /// <summary>
    /// Each experiment's state key holds 0 (not started), 1 (running until the date under its end
    /// date key) or 2 (finished, never started again); experiment n is the idx the server sends for
    /// it.
    /// </summary>
    static string _EXPERIMENT1_STATE_KEY = "ExperimentsControlleR_Experiment1State";
    static string _EXPERIMENT1_END_DATE_KEY = "ExperimentsControlleR_Experiment1EndDate";

    static string _EXPERIMENT2_STATE_KEY = "ExperimentsControlleR_Experiment2State";
    static string _EXPERIMENT2_END_DATE_KEY = "ExperimentsControlleR_Experiment2EndDate";

    static string _EXPERIMENT3_STATE_KEY = "ExperimentsControlleR_Experiment3State";
    static string _EXPERIMENT3_END_DATE_KEY = "ExperimentsControlleR_Experiment3EndDate";

    static string _EXPERIMENT4_STATE_KEY = "ExperimentsControlleR_Experiment4State";
    static string _EXPERIMENT4_END_DATE_KEY = "ExperimentsControlleR_Experiment4EndDate";

    static string _EXPERIMENT5_STATE_KEY = "ExperimentsControlleR_Experiment5State";
    static string _EXPERIMENT5_END_DATE_KEY = "ExperimentsControlleR_Experiment5EndDate";


    /// <summary>
    /// Goes through the five experiments in idx order. Missing state keys are written as 0. Each
    /// experiment in state 1 is either moved to 2 once its stored end date has passed or switched
    /// on again for this session.
    /// </summary>
    void HandleExperimentStates()
    {
        //check if experiment state keys exist or not
        if (!PlayerPrefs.HasKey(_EXPERIMENT1_STATE_KEY))
        {
            //notify experiment as not initialized yet
            PlayerPrefs.SetInt(_EXPERIMENT1_STATE_KEY, 0);
            PlayerPrefs.Save();
        }

        if(!PlayerPrefs.HasKey(_EXPERIMENT2_STATE_KEY))
        {
            PlayerPrefs.SetInt(_EXPERIMENT2_STATE_KEY, 0);
            PlayerPrefs.Save();
        }

        if(!PlayerPrefs.HasKey(_EXPERIMENT3_STATE_KEY))
        {
            PlayerPrefs.SetInt(_EXPERIMENT3_STATE_KEY, 0);
            PlayerPrefs.Save();
        }

        if(!PlayerPrefs.HasKey(_EXPERIMENT4_STATE_KEY))
        {
            PlayerPrefs.SetInt(_EXPERIMENT4_STATE_KEY, 0);
            PlayerPrefs.Save();
        }

        if(!PlayerPrefs.HasKey(_EXPERIMENT5_STATE_KEY))
        {
            PlayerPrefs.SetInt(_EXPERIMENT5_STATE_KEY, 0);
            PlayerPrefs.Save();
        }

        //check if experiment was active
        if(PlayerPrefs.GetInt(_EXPERIMENT1_STATE_KEY) == 1)
        {
            //check if experiment duration is over or not
            string dateStr = PlayerPrefs.GetString(_EXPERIMENT1_END_DATE_KEY);
            // End date is written and parsed in the invariant culture, so a change of device
            // culture between runs reads the same date.
            DateTime endDate = DateTime.Parse(dateStr, CultureInfo.InvariantCulture);

            // CompareTo is positive only when now is strictly later; if an experiment started with
            // days_run_for 7, it reactivates on every launch for seven days and is marked finished
            // on the first launch after that.
            if(DateTime.Now.CompareTo(endDate) > 0) //if current date is ahead of end date
            {
                //successfully completed this experiment
                PlayerPrefs.SetInt(_EXPERIMENT1_STATE_KEY, 2);
                PlayerPrefs.Save();
            }else{
                //continue running this experiment
                SetPaymentMethodExperimentOn();
            }

        }

        // Same check for experiment 2, which reactivates the drop-off object.
        if(PlayerPrefs.GetInt(_EXPERIMENT2_STATE_KEY) == 1)
        {
            //check if experiment duration is over or not
            string dateStr = PlayerPrefs.GetString(_EXPERIMENT2_END_DATE_KEY);
            DateTime endDate = DateTime.Parse(dateStr, CultureInfo.InvariantCulture);

            if(DateTime.Now.CompareTo(endDate) > 0) //if current date is ahead of end date
            {
                //successfully completed this experiment
                PlayerPrefs.SetInt(_EXPERIMENT2_STATE_KEY, 2);
                PlayerPrefs.Save();
            }else{
                //continue running this experiment
                SetPaymentVendorExperimentOn();
            }

        }

        // Same check for experiment 3, the payment button object.
        if(PlayerPrefs.GetInt(_EXPERIMENT3_STATE_KEY) == 1)
        {
            //check if experiment duration is over or not
            string dateStr = PlayerPrefs.GetString(_EXPERIMENT3_END_DATE_KEY);
            DateTime endDate = DateTime.Parse(dateStr, CultureInfo.InvariantCulture);

            if(DateTime.Now.CompareTo(endDate) > 0) //if current date is ahead of end date
            {
                //successfully completed this experiment
                PlayerPrefs.SetInt(_EXPERIMENT3_STATE_KEY, 2);
                PlayerPrefs.Save();
            }else{
                //continue running this experiment
                SetButtonReplaceExperimentOn();
            }

        }

        // Experiments 4 and 5 have no scene object; continuing them passes true to other handlers
        // instead.
        if(PlayerPrefs.GetInt(_EXPERIMENT4_STATE_KEY) == 1)
        {
            //check if experiment duration is over or not
            string dateStr = PlayerPrefs.GetString(_EXPERIMENT4_END_DATE_KEY);
            DateTime endDate = DateTime.Parse(dateStr, CultureInfo.InvariantCulture);

            if(DateTime.Now.CompareTo(endDate) > 0) //if current date is ahead of end date
            {
                //successfully completed this experiment
                PlayerPrefs.SetInt(_EXPERIMENT4_STATE_KEY, 2);
                PlayerPrefs.Save();
            }
            else
            {
                //continue running this experiment
                SetDailyRewardsCouponExpOn(true);
            }
        }

        if(PlayerPrefs.GetInt(_EXPERIMENT5_STATE_KEY) == 1)
        {
            //check if experiment duration is over or not
            string dateStr = PlayerPrefs.GetString(_EXPERIMENT5_END_DATE_KEY);
            DateTime endDate = DateTime.Parse(dateStr, CultureInfo.InvariantCulture);

            if(DateTime.Now.CompareTo(endDate) > 0) //if current date is ahead of end date
            {
                //successfully completed this experiment
                PlayerPrefs.SetInt(_EXPERIMENT5_STATE_KEY, 2);
                PlayerPrefs.Save();
            }
            else
            {
                //continue running this experiment
                SetVectorAdsExpOn(true);
            }
        }
    }

    /// <summary>
    /// Starts an experiment only from state 0: switches it on, marks it 1 and stores now plus
    /// daysRunFor days as its end date. A running or finished experiment is left untouched, so a
    /// later response, or the same idx listed twice, never extends or restarts it.
    /// </summary>
    void MaybeTurnOnExperiment(int experimentIdx, int daysRunFor)
    {
        switch(experimentIdx)
        {
            case 1:
                if(PlayerPrefs.GetInt(_EXPERIMENT1_STATE_KEY) == 0)
                {
                    //turn on this experiment
                    SetPaymentMethodExperimentOn();
                    PlayerPrefs.SetInt(_EXPERIMENT1_STATE_KEY, 1);

                    //set end date
                    DateTime currentDate = DateTime.Now;
                    // A daysRunFor of 0 or less gives an end date no later than now, so the
                    // experiment runs for this session only and is marked finished on the next
                    // launch.
                    DateTime endDate     = currentDate.AddDays(daysRunFor);

                    PlayerPrefs.SetString(_EXPERIMENT1_END_DATE_KEY, endDate.ToString(CultureInfo.InvariantCulture));
                    PlayerPrefs.Save();
                }

                break;

            case 2:
                if(PlayerPrefs.GetInt(_EXPERIMENT2_STATE_KEY) == 0)
                {
                    SetPaymentVendorExperimentOn();
                    PlayerPrefs.SetInt(_EXPERIMENT2_STATE_KEY, 1);

                    //set end date
                    DateTime currentDate = DateTime.Now;
                    DateTime endDate     = currentDate.AddDays(daysRunFor);

                    PlayerPrefs.SetString(_EXPERIMENT2_END_DATE_KEY, endDate.ToString(CultureInfo.InvariantCulture));
                    PlayerPrefs.Save();
                }
                
                break;

            case 3:
                if(PlayerPrefs.GetInt(_EXPERIMENT3_STATE_KEY) == 0)
                {
                    SetButtonReplaceExperimentOn();
                    PlayerPrefs.SetInt(_EXPERIMENT3_STATE_KEY, 1);

                    //set end date
                    DateTime currentDate = DateTime.Now;
                    DateTime endDate     = currentDate.AddDays(daysRunFor);

                    PlayerPrefs.SetString(_EXPERIMENT3_END_DATE_KEY, endDate.ToString(CultureInfo.InvariantCulture));
                    PlayerPrefs.Save();
                }

                break;

            case 4:
                if(PlayerPrefs.GetInt(_EXPERIMENT4_STATE_KEY) == 0)
                {
                    SetDailyRewardsCouponExpOn(true);
                    PlayerPrefs.SetInt(_EXPERIMENT4_STATE_KEY, 1);

                    //set end date
                    DateTime currentDate = DateTime.Now;
                    DateTime endDate     = currentDate.AddDays(daysRunFor);

                    PlayerPrefs.SetString(_EXPERIMENT4_END_DATE_KEY, endDate.ToString(CultureInfo.InvariantCulture));
                    PlayerPrefs.Save();
                }
                break;

            case 5:
                if(PlayerPrefs.GetInt(_EXPERIMENT5_STATE_KEY) == 0)
                {
                    SetVectorAdsExpOn(true);
                    PlayerPrefs.SetInt(_EXPERIMENT5_STATE_KEY, 1);

                    //set end date
                    DateTime currentDate = DateTime.Now;
                    DateTime endDate     = currentDate.AddDays(daysRunFor);

                    PlayerPrefs.SetString(_EXPERIMENT5_END_DATE_KEY, endDate.ToString(CultureInfo.InvariantCulture));
                    PlayerPrefs.Save();
                }
                break;

            default:
                // Any idx other than 1 to 5 is only logged; nothing is stored for it.
                Debug.LogWarning("Unknown experiment idx received from server!");
                break;
        }
    }

    /// <summary>
    /// Parses the reply only for a Finished request with status 200. Any other state or status
    /// leaves the state restored in Start unchanged, and only a request exception is logged.
    /// </summary>
    void OnResponse(HTTPRequest req, HTTPResponse res)
    {
        if(req.Exception != null){
            Debug.LogWarning(req.Exception);
        }
        switch(req.State)
        {
            case HTTPRequestStates.Finished:
                if(res != null && res.StatusCode == 200)
                {
                    try
                    {
                        // The casts follow Json.Decode's output: objects as dictionaries, arrays
                        // as lists, numbers as doubles. A missing key or wrong type throws into
                        // the catch, and entries handled before it stay applied.
                        Dictionary<string, object> response = (Dictionary<string, object>)Json.Decode(res.DataAsText);

                        List<object> experimentsList = (List<object>)response["experiments"];
                        foreach(var expObj in experimentsList)
                        {
                            Dictionary<string, object> experiment = (Dictionary<string, object>)expObj;
                            // The tiny offset guards the truncating cast against a value decoded
                            // just under a whole number: 2.9999999999 becomes 3.0000000009 and
                            // casts to 3, while 3.0 still gives 3.
                            int experimentIdx = (int)((double)experiment["experiment_idx"] + 0.000000001);
                            bool isActive     = (bool)experiment["is_active"];
                            int daysRunFor    = (int)((double)experiment["days_run_for"] + 0.000000001);
                            // An entry with is_active false is skipped, which does not stop an
                            // experiment that is already running.
                            if(isActive)
                            {
                                MaybeTurnOnExperiment(experimentIdx, daysRunFor);
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        Debug.LogError("Error in parsing experimentsConfig response: " + e.Message); 
                    }
                }
                break;
        }
    }

    //payment method changes
    public void SetPaymentMethodExperimentOn()
    {
        GameObject exp = GetExperimentObjectFor(Experiment.PAYMENT_METHOD);
        exp.SetActive(true);
    }

    /// <summary>
    /// Looks the object up now and lets the callback capture it; after RunLater(2) it hides the
    /// object and marks experiment 1 finished, and until then the stored state stays 1.
    /// </summary>
    public void TurnOffPaymentMethodExperiment()
    {
        GameObject expObj = GetExperimentObjectFor(Experiment.PAYMENT_METHOD);

        this.RunLater(2, () => {
            expObj.SetActive(false);
            PlayerPrefs.SetInt(_EXPERIMENT1_STATE_KEY, 2);
            PlayerPrefs.Save();
        });
    }

    //Button replace experiment
    public void SetButtonReplaceExperimentOn()
    {
        GameObject exp = GetExperimentObjectFor(Experiment.PAYMENT_BUTTON);
        exp.SetActive(true);
    }

    /// <summary>
    /// Same for experiment 3, with a delay of 1.
    /// </summary>
    public void TurnOffBuyButtonExperiment()
    {
        GameObject expObj = GetExperimentObjectFor(Experiment.PAYMENT_BUTTON);

        this.RunLater(1, () => {
            expObj.SetActive(false);
            PlayerPrefs.SetInt(_EXPERIMENT3_STATE_KEY, 2);
            PlayerPrefs.Save();
        });
    }

    //Drop-off experiment
    public void SetPaymentVendorExperimentOn()
    {
        GameObject exp = GetExperimentObjectFor(Experiment.DROP_OFF);
        exp.SetActive(true);

    }

    /// <summary>
    /// Same for experiment 2, with a delay of 2.
    /// </summary>
    public void TurnOffPaymentvendorExperiment()
    {
        GameObject expObj = GetExperimentObjectFor(Experiment.DROP_OFF);

        this.RunLater(2, () => {
            expObj.SetActive(false);
            PlayerPrefs.SetInt(_EXPERIMENT2_STATE_KEY, 2);
            PlayerPrefs.Save();
        });

    }

    /// <summary>
    /// Passes state straight to DailyRewardsHandler.EnableCouponMode; no object or stored state
    /// changes here.
    /// </summary>
    public void SetDailyRewardsCouponExpOn(bool state)
    {
        DailyRewardsHandler.EnableCouponMode(state);
    }

    /// <summary>
    /// Passes state straight to the handler's EnableVectorAds; no object or stored state changes
    /// here.
    /// </summary>
    public void SetVectorAdsExpOn(bool state)
    {
        HeyZapHandler.EnableVectorAds(state);
    }
}
