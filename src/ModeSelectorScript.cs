/*
 * Handles the mode buttons. Single player sets the start-screen flag, sends the single-player
 * event, sets the mode and hides the selector. Multiplayer first runs the internet check and does
 * the equivalent steps only on success.
 */
using UnityEngine;
using SA.iOS.GameKit;
using UnityEngine.Events;

public class ModeSelectorScript : MonoBehaviour 
{
	public ModeSelectorScript() 
	{

	}

	public void SetSinglePlayerModeActive() 
	{
		BackButtonHandler.IsStartScreenAcive = true;

		SimpleEventManager.NotifyEvent(GameEvents.Singleplayer_GameMode_Activated);
		GameManager.SetGameMode(GameMode.SINGLE_PLAYER);
		gameObject.SetActive(false);
	}

	public void SetMultiplayerModeActive() 
	{
		// If the check fails, nothing changes and the selector stays visible.
		InternetConnectionHandler.MaybeShowNoInternetPopup((success) => {
			if (success) 
			{
				GameManager.SetGameMode(GameMode.MULTI_PLAYER);
				SimpleEventManager.NotifyEvent(GameEvents.Multiplayer_GameMode_Activated);

				BackButtonHandler.IsChallengeScreenActive = true;
				gameObject.SetActive(false);
			}
		});
	}
}
