/*
 * Keeps two persisted 0/1 flags so that the rate-app prompt shows at most once, in the bobble
 * context. InitializeBobblePrefs seeds both flags. CheckIfBobblePlayed sets the played flag the
 * first time the bobble character is selected. On that first call it also shows the prompt, but
 * only if the rate flag is still 0, and then sets that flag.
 */
using UnityEngine;

public class BobbleRateAppHelper : MonoBehaviour
{
    static string BOBBLE_PLAYED_STATUS = "BOBBLE_PLAYED_STATUS";
    static string BOBBLE_RATE_STATUS = "BOBBLE_RATE_STATUS";
    
    public static void InitializeBobblePrefs()
    {
        // Writes 0 only when a key is absent, so a stored 1 survives restarts.
        if (!ZPlayerPrefs.HasKey(BOBBLE_PLAYED_STATUS))
        {
            ZPlayerPrefs.SetInt(BOBBLE_PLAYED_STATUS, 0);
        }

        if(!ZPlayerPrefs.HasKey(BOBBLE_RATE_STATUS))
        {
            ZPlayerPrefs.SetInt(BOBBLE_RATE_STATUS,  0);
        }
        ZPlayerPrefs.Save();
    }

    private static void SetBobblePlayed()
    {
        ZPlayerPrefs.SetInt(BOBBLE_PLAYED_STATUS, 1);
        ZPlayerPrefs.Save();
        Debug.Log("Bobble played status = " + ZPlayerPrefs.GetInt(BOBBLE_PLAYED_STATUS));
    }

    private static bool IsBobblePlayed()
    {
        if(ZPlayerPrefs.GetInt(BOBBLE_PLAYED_STATUS) == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private static void SetBobbleRateDone()
    {
        ZPlayerPrefs.SetInt(BOBBLE_RATE_STATUS, 1);
        ZPlayerPrefs.Save();
    }
    private static bool IsBobbleRateSeen()
    {
        if(ZPlayerPrefs.GetInt(BOBBLE_RATE_STATUS) == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public static void CheckIfBobblePlayed()
    {
        // Passes only the first time the bobble character is found selected; after that the played
        // flag blocks every later call.
        if(NewStoreManager.GetSelectedPlayableCharacter() == PlayableCharacter.BOBBLE && IsBobblePlayed() == false)
        {
            SetBobblePlayed();
            ShowRatePopUpIfNeccessary();
        }
    }

    private static void ShowRatePopUpIfNeccessary()
    {
        if(IsBobbleRateSeen() == false)
        {
            RateAppController._Instance.ShowRateTheAppWithContext (ContextType.Bobble);
            SetBobbleRateDone();
        }
    }
}
