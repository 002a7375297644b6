/*
 * Keeps the multiplayer tutorial flags in static fields, and the persistent ones are mirrored to
 * PlayerPrefs by their setters. Initialize must run before the flags are read. On the first run it
 * derives the flags from whether a multiplayer player exists and from the current rank; on later
 * runs it loads them back. It then registers event handlers that set flags when a rank-up, the
 * mode-selector unlock or the forced adda creation happens.
 */
using UnityEngine;

public static class AddaTutorialStateManager
{
    #region Key Value Pairs

    private static string KEY_CanPlayMultiplayer = "ADDA_FTUE_CAN_PLAY_MULTIPLAYER";
    private static string KEY_ModeSelectorUnlocked = "ADDA_FTUE_MODE_SELECTOR_UNLOCKED";
    private static string KEY_ForceCreateAdda = "ADDA_FTUE_FORCE_CREATE_ADDA";
    private static string KEY_PokeTutorialState = "ADDA_FTUE_POKE_TUTORIAL_STATE";

    #endregion

    #region Private Data

    private static int _CanPlayMultiplayer = 0;
    private static int _ModeSelectorUnlocked = 0;
    private static int _ForceCreateAdda = 0;
    private static int _PokeTutorialState = 0;
    /// <summary>
    /// This flag has no PlayerPrefs key and is recomputed on every Initialize call.
    /// </summary>
    private static int _ForceShowMultiplayerPopup = 0;

    #endregion

    #region Public Properties

    /// <summary>
    /// Each persistent setter stores the flag as 1 or 0 and writes it to PlayerPrefs at once.
    /// </summary>
    public static bool CanPlayMultiplayer
    {
        get
        {
            return (_CanPlayMultiplayer > 0) ? true : false;
        }
        set
        {
            _CanPlayMultiplayer = value ? 1 : 0;
            PlayerPrefs.SetInt(KEY_CanPlayMultiplayer, _CanPlayMultiplayer);
        }
    }

    public static bool ForceShowMultiplayerPopup
    {
        get
        {
            return (_ForceShowMultiplayerPopup > 0) ? true : false;
        }
        set
        {
            _ForceShowMultiplayerPopup = value ? 1 : 0;
        }
    }

    public static bool ModeSelectorUnlocked
    {
        get
        {
            return (_ModeSelectorUnlocked > 0) ? true : false;
        }
        set
        {
            _ModeSelectorUnlocked = value ? 1 : 0;
            PlayerPrefs.SetInt(KEY_ModeSelectorUnlocked, _ModeSelectorUnlocked);
        }
    }

    public static bool ForceCreateAdda
    {
        get
        {
            return (_ForceCreateAdda > 0) ? true : false;
        }
        set
        {
            _ForceCreateAdda = value ? 1 : 0;
            PlayerPrefs.SetInt(KEY_ForceCreateAdda, _ForceCreateAdda);
        }
    }

    public static PokeTutorialStates PokeTutorialState
    {
        get
        {
            return (PokeTutorialStates) _PokeTutorialState;
        }
        set
        {
            _PokeTutorialState = (int) value;

            PlayerPrefs.SetInt(KEY_PokeTutorialState, _PokeTutorialState);
        }
    }

    #endregion

    public static void Initialize()
    {
		// First time Run
		if (!RetrieveKeyValue (KEY_CanPlayMultiplayer, ref _CanPlayMultiplayer)) 
		{
			// Multiplayer account already exists.
			if (MultiplayerModeHandler.GetActivePlayerId () != null) 
			{
				// An existing multiplayer player skips the whole tutorial, and every flag is set
				// to its finished value.
				CanPlayMultiplayer = true;
				ModeSelectorUnlocked = true;
				ForceCreateAdda = false;
				ForceShowMultiplayerPopup = false;
				PokeTutorialState = PokeTutorialStates.Complete;
			}
			else
			{
				// A new player can play multiplayer only from rank 2 upward; for example, rank 1
				// leaves it false until a rank-up.
				int l_Rank = RankAndMissionsHandler.LoadCurrentRank ();
				if (l_Rank < 2)
					CanPlayMultiplayer = false;
				else
					CanPlayMultiplayer = true;
				
				ModeSelectorUnlocked = false;
				ForceCreateAdda = true;
				PokeTutorialState = PokeTutorialStates.NotShown;
				ForceShowMultiplayerPopup = true;
			}
		}
		else // Not a first time run
		{
            // The CanPlayMultiplayer value was already loaded by the RetrieveKeyValue call in the
            // if condition. Keys missing here leave the static default of 0 in place.
            RetrieveKeyValue(KEY_ModeSelectorUnlocked, ref _ModeSelectorUnlocked);
            RetrieveKeyValue(KEY_ForceCreateAdda, ref _ForceCreateAdda);
            RetrieveKeyValue(KEY_PokeTutorialState, ref _PokeTutorialState);

            // Nothing announces a rank-up, so a rank reached since the last launch unlocks
            // multiplayer here.
            if (!CanPlayMultiplayer && RankAndMissionsHandler.LoadCurrentRank() >= 2)
                CanPlayMultiplayer = true;

            // A stored state strictly between NotShown and Complete is set back to NotShown, so a
            // partly done poke tutorial starts over on this launch.
            if(PokeTutorialState>PokeTutorialStates.NotShown && PokeTutorialState<PokeTutorialStates.Complete)
                PokeTutorialState = PokeTutorialStates.NotShown;

			if (!ModeSelectorUnlocked)
				ForceShowMultiplayerPopup = true;
			else
				ForceShowMultiplayerPopup = false;
		}

		if (!CanPlayMultiplayer) {
			SimpleEventManager.RegisterForEvent (GameEvents.Player_Rank_Up, (r) => {
				int rank = (int)r;
				// Only a rank-up to exactly 2 flips the flag here; any higher rank is caught by
				// the >= 2 check on the next launch.
				if(rank == 2) {
					CanPlayMultiplayer = true;
					SimpleEventManager.NotifyEvent (GameEvents.Can_Play_Multiplayer_Changed);
				}
			});
		}

		if (!ModeSelectorUnlocked) {
			// Unlocking the mode selector also grants multiplayer and drops the forced popup,
			// whatever the rank.
			SimpleEventManager.RegisterForEvent (GameEvents.ModeSelectorUnlocked, () => {
				ModeSelectorUnlocked = true;
                CanPlayMultiplayer = true;
				ForceShowMultiplayerPopup = false;
			});
		}

		if (ForceCreateAdda) {
			SimpleEventManager.RegisterForEvent (GameEvents.ForceCreateAddaDone, () => {
				ForceCreateAdda = false;
			});
		}
    }

    #region Private Functions

    /// <summary>
    /// Returns false and leaves val unchanged when the key is absent, so callers can tell a first
    /// run apart from a stored 0.
    /// </summary>
    private static bool RetrieveKeyValue(string key, ref int val)
    {
        bool key_exists = PlayerPrefs.HasKey(key);

        if (key_exists == false)
            return false;

        val = PlayerPrefs.GetInt(key);
        return true;
    }

    #endregion
}
