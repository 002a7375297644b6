/*
 * Drives the start screen where the player picks single-player or multiplayer. Awake binds both
 * mode buttons and a window focus callback. Each mode click sends a mode-select analytics event,
 * switches the carousel and MultiplayerModeHandler into the chosen mode, and fires a game event;
 * multiplayer first has to pass an internet check. On every focus the screen fetches Adda
 * notifications again, writes their count into a text field and rebinds the notifications button
 * to open AddaNotificationScreen with that array. The count text also serves as state, since
 * AnalyticsForModeSelect parses it back into a number.
 */
using UnityEngine;
using System.Collections.Generic;
using PelviVex.Core.UI;
using GameAnalyticsSDK;
using AddaAPIModel;
using Fabric.Answers;
using PelviVex.Stock.UI;

[RequireComponent(typeof(UIWindow))]
public class AddaModeSelectorScreen : MonoBehaviour
{
	private UIWindow _winRef;
	[SerializeField] private AddaNotificationScreen _addaNotificationScreenRef;
	[SerializeField] private UnityEngine.UI.Text _TxtNotificationCount;
	[SerializeField] private TapButton _BtnShowNotifications;
	public GameObject _SnowParticles;
	public GameObject _BheemImage;
	public GameObject _Logo;


	[SerializeField] private MultiplayerModeHandler _multiplayerModeHandlerRef;
	[SerializeField] private TapButton _BtnMultiplayerMode;
	[SerializeField] private TapButton _BtnSingleplayerMode;

	/// <summary>
	/// Public and static, so it is shared across instances; it is reported as SOURCE_SCREEN in
	/// mode-select analytics and starts as APP_LAUNCH.
	/// </summary>
	public static ANALYTICS_SCREEN_NAMES _SourceScreen = ANALYTICS_SCREEN_NAMES.APP_LAUNCH;
	/// <summary>
	/// Caches the UIWindow on first use; RequireComponent ensures this object has one.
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

	private static string ADDA_MULTIPLAYER_ENTERED = "ADDA_MULTIPLAYER_ENTERED";
	public static void SetSeenMultiplayer()
	{
		ZPlayerPrefs.SetString(ADDA_MULTIPLAYER_ENTERED, "SEEN_MP");
	}
	/// <summary>
	/// Returns "SEEN_MP" once SetSeenMultiplayer has stored it, otherwise the default
	/// "NOT_SEEN_MP". The singleplayer click appends it to its report, giving for example
	/// "Singleplayer:NOT_SEEN_MP".
	/// </summary>
	private static string HasSeenMultiplayer()
	{
		return ZPlayerPrefs.GetString(ADDA_MULTIPLAYER_ENTERED, "NOT_SEEN_MP");
	}

	public void DisableElements()
	{
		_SnowParticles.SetActive(false);
		_BheemImage.SetActive(false);
		_BtnMultiplayerMode.gameObject.SetActive(false);
		_BtnSingleplayerMode.gameObject.SetActive(false);
		_Logo.gameObject.SetActive(false);
		_BtnShowNotifications.gameObject.SetActive(false);
	}

	public void EnableElements()
	{
		_SnowParticles.SetActive(true);
		_BheemImage.SetActive(true);
		_BtnMultiplayerMode.gameObject.SetActive(true);
		_BtnSingleplayerMode.gameObject.SetActive(true);
		_Logo.gameObject.SetActive(true);
		_BtnShowNotifications.gameObject.SetActive(true);
	}

	private void Awake()
	{
		_BtnMultiplayerMode.SetOnClickListener(
			delegate (string v)
			{
				AnalyticsForModeSelect(ANALYTICS_STRINGS.GAMEMODE_MULTIPLAYER);
				CBHAAnalyticsHandler.ReportUIButtonPress("ModeSelector", "Multiplayer");
				// The carousel is disabled before the internet check and whatever its outcome; the
				// mode switch and the listing event follow only when the check reports success.
				StartScreenHandler._Instance.DisableCarouselElements();
				InternetConnectionHandler.MaybeShowNoInternetPopup(
					(bool success) =>
					{
						if (success)
						{
							_multiplayerModeHandlerRef.SetMultiPlayerMode();
							SimpleEventManager.NotifyEvent(GameEvents.AddaListingScreenShown);
						}
					});
			});

		_BtnSingleplayerMode.SetOnClickListener(
			delegate (string v)
			{
				AnalyticsForModeSelect(ANALYTICS_STRINGS.GAMEMODE_SINGLEPLAYER);
				CBHAAnalyticsHandler.ReportUIButtonPress("ModeSelector", "Singleplayer:" + HasSeenMultiplayer());
				StartScreenHandler._Instance.EnableCarouselElements();
				_multiplayerModeHandlerRef.SetSinglePlayerMode();
				SimpleEventManager.NotifyEvent(GameEvents.Main_Menu_Shown);
			});

		WindowRef.SetOnFocusCallback(
			delegate ()
			{
				_multiplayerModeHandlerRef.RefreshBackButtonHandler();

				// The fetch runs through RunASecondAfterLaunch on every focus, so the count text
				// and the array bound to the button reflect the latest fetch. Until the first
				// fetch returns, this class sets no listener on the notifications button.
				this.RunASecondAfterLaunch(delegate ()
				{
					MultiplayerModeHandler.GetAddaNotifications(
						delegate (AddaAPIModel.Notification[] notifications)
						{
							_TxtNotificationCount.text = "" + notifications.Length;
							_BtnShowNotifications.SetOnClickListener(
								delegate (string v)
								{
									CBHAAnalyticsHandler.ReportUIButtonPress("ModeSelector", "NotificationsButton");

									// The flag marks the panel as open for BackButtonHandler, and
									// the callback stored beside it clears the flag again;
									// AddaNotificationScreen.OnCloseClicked also clears it.
									BackButtonHandler.IsNotificationPanelActive = true;
									BackButtonHandler.forNotificationPanelPopup = delegate ()
									{
										BackButtonHandler.IsNotificationPanelActive = false;
									};

									_addaNotificationScreenRef.Show(notifications);
								});
						});

					DeeplinkController.Instance.ShowPopupForDeepLink();
				});
			});
	}

	public void Show()
	{
		// Elements are re-enabled before the window shows, which undoes any earlier
		// DisableElements.
		EnableElements();
		WindowRef.Show();
		WindowRef.SetOnBackButtonInterceptHandler(delegate ()
		{

		});

		CBHAAnalyticsHandler.ReportScreen("ModeSelector");
	}

	public void Close()
	{
		WindowRef.Close();
	}

	private void AnalyticsForModeSelect(ANALYTICS_STRINGS gameMode)
	{
		Dictionary<ANALYTICS_EVENT_PARAMETERS, object> eventParameters = new Dictionary<ANALYTICS_EVENT_PARAMETERS, object>();
		eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.GAME_MODE, gameMode.ToCustomStr());
		eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.SOURCE_SCREEN, _SourceScreen.ToCustomStr());

		// TryParse leaves 0 when the text is not a number, so an unfetched count such as ""
		// reports 0, while "3" reports 3.
		int totalNotifications = 0;
		int.TryParse(_TxtNotificationCount.text, out totalNotifications);
		eventParameters.Add(ANALYTICS_EVENT_PARAMETERS.NOTIFICATION_COUNT, totalNotifications);


		SimpleEventManager.NotifyEvent(GameEvents.MP_Mode_Select_Analytics, eventParameters);
	}
}
