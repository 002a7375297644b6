/*
 * Screen that, when shown, fires ForceCreateAddaDone, installs an empty back-button intercept
 * handler and starts both confetti emitters. Close returns to home and switches the multiplayer
 * screens to the Adda view. The create button closes the screen and starts Adda creation. Its
 * callback then sends success or failure analytics with the source screen, whether a profile was
 * created during the flow, and either the Adda details or a reason.
 */
using GameAnalyticsSDK;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelviVex.Core.UI;
using PelviVex.Core;

[RequireComponent(typeof(UIWindow))]
public class ForceCreateAddaScreen : MonoBehaviour
{
    private UIWindow _winRef;

    [SerializeField]
    private ConfettiEffect _ConfettiLeft;

    [SerializeField]
    private ConfettiEffect _ConfettiRight;

    private UIWindow WindowRef
    {
        get
        {
            if (_winRef == null)
                _winRef = GetComponent<UIWindow>();
            return _winRef;
        }
    }

    public void Show()
    {
        SimpleEventManager.NotifyEvent(GameEvents.ForceCreateAddaDone);

        WindowRef.Show();
        // With an empty delegate, an intercepted back press runs no action on this screen.
        WindowRef.SetOnBackButtonInterceptHandler(delegate ()
        {
        });

        HandleConfetti();
    }

    void HandleConfetti()
    {
        _ConfettiLeft.StartSpawning();
        _ConfettiRight.StartSpawning();
    }

    public void Close()
    {
        GameManager.Instance.GetComponent<PlayLoop>().ShowHome();
        WindowRef.Close();
        MultiplayerModeHandler.ShowChallengeScreens(false);
        MultiplayerModeHandler.ShowAddaScreens(true, false);
        MultiplayerModeHandler.GetAddaInfoScreenRef().OnBackButtonClicked();
    }

    public void OnCreateButtonClicked()
    {
        Close();

        SimpleEventManager.NotifyEvent(GameEvents.MP_adda_created_tutorial, MultiplayerModeHandler.GetNumberOfAddas());

        // Captured before creation starts so the callback can tell whether a profile appeared
        // during it.
        bool profileAlreadyExists = !string.IsNullOrEmpty(MultiplayerModeHandler.GetActivePlayerId());

        MultiplayerModeHandler.StartAddaCreationProcess(delegate (bool done, AddaAPIModel.Details details)
        {
            Dictionary<ANALYTICS_EVENT_PARAMETERS, object> analyticsParams = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();
            analyticsParams.Add(ANALYTICS_EVENT_PARAMETERS.SOURCE_SCREEN, ANALYTICS_SCREEN_NAMES.FORCE_CREATE_ADDA.ToCustomStr());

            bool profileExistsNow = !string.IsNullOrEmpty(MultiplayerModeHandler.GetActivePlayerId());

            // Example: no player id before and one after gives YES. An id that already existed
            // gives NO, and no id at either point also gives NO.
            if (profileAlreadyExists)
            {
                analyticsParams.Add(ANALYTICS_EVENT_PARAMETERS.PROFILE_CREATED, ANALYTICS_STRINGS.NO.ToCustomStr());
            }
            else if (profileExistsNow)
            {
                analyticsParams.Add(ANALYTICS_EVENT_PARAMETERS.PROFILE_CREATED, ANALYTICS_STRINGS.YES.ToCustomStr());
            }
            else
            {
                analyticsParams.Add(ANALYTICS_EVENT_PARAMETERS.PROFILE_CREATED, ANALYTICS_STRINGS.NO.ToCustomStr());
            }

            if (done)
            {
                // The details are read only on success; the failure branch never touches them.
                analyticsParams.Add(ANALYTICS_EVENT_PARAMETERS.ADDA_CODE, details.AddaCode);
                analyticsParams.Add(ANALYTICS_EVENT_PARAMETERS.ADDA_NAME, details.AddaName);
                analyticsParams.Add(ANALYTICS_EVENT_PARAMETERS.CHALLENGE_TYPE, details.CurrentChallenge.Type.ToString());
                SimpleEventManager.NotifyEvent(GameEvents.MP_Create_Adda_Success_Analytics, analyticsParams);

                MultiplayerModeHandler.ShowNewAddaSummary(details);
            }
            else
            {
                // The reason depends on connectivity when the callback runs, not when the request
                // started.
                if (!InternetConnectionHandler.HasInternetConnection())
                {
                    analyticsParams.Add(ANALYTICS_EVENT_PARAMETERS.REASON, ANALYTICS_STRINGS.NO_INTERNET_CONNECTION.ToCustomStr());
                }
                else
                {
                    analyticsParams.Add(ANALYTICS_EVENT_PARAMETERS.REASON, ANALYTICS_STRINGS.REQUEST_FAILED.ToCustomStr());
                }
                SimpleEventManager.NotifyEvent(GameEvents.MP_Create_Adda_Failure_Analytics, analyticsParams);
            }
        });
    }
}
