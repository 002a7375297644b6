/*
 * Routes each back press to one handler, chosen by a fixed priority. A press arrives either as the
 * Escape key polled every frame or as a BackButtonPressed event raised through SimpleEventManager.
 * Screens and pop-ups elsewhere report whether they are showing through the static Is...Active
 * flags and register their back behavior in the matching static for... actions. Because these
 * fields are static, they are shared by all instances and survive scene loads. The handler walks
 * the flags in order and invokes only the action of the first flag that is set, falling back to
 * beforeGameQuit when none is.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class BackButtonHandler : MonoBehaviour
{
	#region -- VARIABLES --

	/// <summary>
	/// Invoked only when no flag in the chain is set. It has no initial value, so it must be
	/// assigned before a back press can reach that final branch.
	/// </summary>
	public static Action beforeGameQuit;
	/// <summary>
	/// Each flag marks whether its screen or pop-up is showing, and its owner must clear it on
	/// close. A stale true flag keeps capturing every back press ahead of any flag checked later in
	/// the chain.
	/// </summary>
	public static bool IsGameScreenActive;
	public static bool IsPauseScreenActive;
	public static bool IsShoppingScreenActive;
	public static bool IsIAPScreenActive;
	public static bool IsCoinBankScreenActive;
	public static bool IsGameOverScreenActive;
	public static bool IsSettingsScreenActive;
	public static bool IsReviveScreenActive;
	public static bool IsRateScreenActive;
	public static bool IsBoostBankActive;
	/// <summary>
	/// Checked before IsBoostBankActive, so a pop-up shown over the boost bank closes first.
	/// </summary>
	public static bool IsBoostBankPopUpActive;
	public static bool IsPurchaseSuccessfulPopUpActive;
	public static bool IsRankUpFinishPopUpActive;
	public static bool IsMysteryBoxActive;
	public static bool IsFBLoginPopUpActive;
	public static bool IsAdActive;
	public static bool IsBobbleDosAndDontsScreenActive;
	public static bool IsBobbleFromSelfieScreenActive;
	public static bool IsBobbleFromGalleryScreenActive;
	public static bool IsBobblifyingScreenActive;
	public static bool IsBobbleTryAgainScreenActive;
	public static bool IsBobbleTheEndScreenActive;
	public static bool IsTryMePopUpActive;
	public static bool IsFBInvitePopUpActive;
	public static bool IsFBSuccessPopUpActive;
	public static bool IsFBFailedPopUpActive;
	public static bool IsNoInternetPopUpActive;
	public static bool IsAdWatchSuccessPopUpActive;
	public static bool IsRankUpSceneActive;
	public static bool IsBeatFriendsScreenActive;
	public static bool IsUpdateAvailablePopUpActive;
	public static bool IsBobbleNudgeActive;
	public static bool IsPaymentMethodActive;
	public static bool IsPayementExperimentScreenActive;
	public static bool IsDailyRewardsScreenActive;
	public static bool IsLetterCollectPopUpActive;
	public static bool IsNoPermissionPopUpActive;
	public static bool IsNoVideoPopUpActive;
	public static bool IsRewardPopUpActive;
	public static bool IsVectorAdActive;
	public static bool IsStartScreenAcive;
	public static bool IsChallengeScreenActive;
	public static bool IsNotificationPanelActive;
	public static bool IsModeSelectorAvailable;

	/// <summary>
	/// Each action is what back does on its screen and is invoked with no arguments. Apart from
	/// forModeSelectorScreen they start unassigned, so a screen must set its action before it
	/// raises its flag.
	/// </summary>
	public static Action forGameScreen;
	public static Action forPauseScreen;
	public static Action forShoppingScreen;
	public static Action forIAPScreen;
	public static Action forCoinBankScreen;
	public static Action forGameOverScreen;
	public static Action forSettingsScreen;
	public static Action forReviveScreen;
	public static Action forRateScreen;
	public static Action forBoostBankScreen;
	public static Action forBoostBankPopUp;
	public static Action forPurchaseSuccessfulPopUp;
	public static Action forRankUpFinishPopUp;
	public static Action forMysteryBox;
	public static Action forFBLoginPopUp;
	public static Action forAd;
	public static Action forBobbleDosAndDontsScreen;
	public static Action forBobbleFromSelfieScreen;
	public static Action forBobbleFromGalleryScreen;
	public static Action forBobblifyingScreen;
	public static Action forBobbleTryAgainScreen;
	public static Action forBobbleTheEndScreen;
	public static Action forTryMePopUp;
	public static Action forFBInvitePopUp;
	public static Action forFBSuccessPopUp;
	public static Action forFBFailedPopUp;
	public static Action forNoInternetPopUp;
	public static Action forAdWatchSuccessPopUp;
	public static Action forRankUpScene;
	public static Action forBeatFriendsScreen;
	public static Action forUpdatePopUp;
	public static Action forBobbleNudge;
	public static Action forPaymentMethodsPopUp;
	public static Action forPaymentExperimentPopUp;
	public static Action forDailyRewardsScreen;
	public static Action forLetterCollectPopUp;
	public static Action forNoPermissionPopUp;
	public static Action forNoVideoPopUp;
	public static Action forRewardPopUp;
	public static Action forStartScreen;
	public static Action forChallengeScreen;
	public static Action forNotificationPanelPopup;
	/// <summary>
	/// Starts as an empty lambda, so setting IsModeSelectorAvailable alone consumes back presses
	/// without doing anything until a real action is assigned.
	/// </summary>
	public static Action forModeSelectorScreen = () => { };
	/// <summary>
	/// Input source polled in Update and found once in Awake.
	/// </summary>
	InputManager _IM;

	#endregion -- VARIABLES --
	#region -- BASE FUNCTIONS --

	private void Awake()
	{
		// Looks up the first InputManager in the loaded scene; Update calls into it every frame.
		_IM = FindObjectOfType (typeof(InputManager)) as InputManager;
		// Lets any code that raises BackButtonPressed trigger the same routing as the Escape key.
		SimpleEventManager.RegisterForEvent (GameEvents.BackButtonPressed, HandleBackButtonPressed);
	}

	private void Update()
	{
		// DidPressBack is true only on the frame Escape goes down, so holding the key routes a
		// single press.
		if (_IM.DidPressBack ()) {
			HandleBackButtonPressed ();
		}
			
	}

	/// <summary>
	/// Check order sets priority, with pop-ups that can overlay a screen tested before that screen.
	/// For example, with IsPauseScreenActive and IsGameScreenActive both true, only forPauseScreen
	/// runs; with no flag set, beforeGameQuit runs. Moving a check changes which layer closes
	/// first.
	/// </summary>
	private void HandleBackButtonPressed()
	{
		// First check with no matching action, so while this flag is true every back press is
		// swallowed.
		if (IsVectorAdActive)
			return;
		else if (IsUpdateAvailablePopUpActive)
			forUpdatePopUp ();
		else if (IsBobbleNudgeActive)
			forBobbleNudge ();
		else if (IsPaymentMethodActive)
			forPaymentMethodsPopUp ();
		else if (IsPayementExperimentScreenActive)
			forPaymentExperimentPopUp ();
		else if (IsAdActive)
			forAd ();
		else if (IsNoInternetPopUpActive)
			forNoInternetPopUp ();
		else if (IsNotificationPanelActive)
			forNotificationPanelPopup ();
		else if (IsRateScreenActive)
			forRateScreen ();
		else if (IsRankUpFinishPopUpActive)
			forRankUpFinishPopUp ();
		else if (IsNoVideoPopUpActive)
			forNoVideoPopUp ();
		else if (IsMysteryBoxActive)
			forMysteryBox ();
		else if (IsRewardPopUpActive)
			forRewardPopUp ();
		else if (IsPurchaseSuccessfulPopUpActive)
			forPurchaseSuccessfulPopUp ();
		else if (IsCoinBankScreenActive)
			forCoinBankScreen ();
		else if (IsIAPScreenActive)
			forIAPScreen ();
		else if (IsBoostBankPopUpActive)
			forBoostBankPopUp ();
		else if (IsBoostBankActive)
			forBoostBankScreen ();
		else if (IsFBLoginPopUpActive)
			forFBLoginPopUp ();
		else if (IsFBSuccessPopUpActive)
			forFBSuccessPopUp ();
		else if (IsFBFailedPopUpActive)
			forFBFailedPopUp ();
		else if (IsFBInvitePopUpActive)
			forFBInvitePopUp ();
		else if (IsNoPermissionPopUpActive)
			forNoPermissionPopUp ();
		else if (IsBobbleTheEndScreenActive)
			forBobbleTheEndScreen ();
		else if (IsBobbleTryAgainScreenActive)
			forBobbleTryAgainScreen ();
		else if (IsBobblifyingScreenActive)
			forBobblifyingScreen ();
		else if (IsBobbleFromGalleryScreenActive)
			forBobbleFromGalleryScreen ();
		else if (IsBobbleFromSelfieScreenActive)
			forBobbleFromSelfieScreen ();
		else if (IsBobbleDosAndDontsScreenActive)
			forBobbleDosAndDontsScreen ();
		else if (IsRankUpSceneActive)
			forRankUpScene ();
		else if (IsShoppingScreenActive)
			forShoppingScreen ();
		else if (IsLetterCollectPopUpActive)
			forLetterCollectPopUp ();
		else if (IsTryMePopUpActive)
			forTryMePopUp ();
		else if (IsAdWatchSuccessPopUpActive)
			forAdWatchSuccessPopUp ();
		else if (IsBeatFriendsScreenActive)
			forBeatFriendsScreen ();
		else if (IsGameOverScreenActive)
			forGameOverScreen ();
		else if (IsReviveScreenActive)
			forReviveScreen ();
		else if (IsPauseScreenActive)
			forPauseScreen ();
		else if (IsGameScreenActive)
			forGameScreen ();
		else if (IsSettingsScreenActive)
			forSettingsScreen ();
		else if (IsDailyRewardsScreenActive)
			forDailyRewardsScreen ();
		else if (IsModeSelectorAvailable)
			forModeSelectorScreen ();
		else if (IsStartScreenAcive)
			forStartScreen ();
		else if (IsChallengeScreenActive)
			forChallengeScreen ();
		else
			beforeGameQuit ();
	}

	#endregion -- BASE FUNCTIONS --
}
