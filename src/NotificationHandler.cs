/*
 * Picks and shows one notification panel on the game-over screen. When the game-over scene is set,
 * SetNotification destroys the old children under _NotificationObject, sorts the configured
 * entries by priority and draws one random number. It then walks the sorted entries, asking
 * NotificationTypeChecker whether each eligible type may show now, and instantiates the prefab of
 * the first accepted type, or FREE_BANK if none is accepted. SetNotificationForType skips the
 * random choice and stores a count and currency label for the VIDEO_WATCHED text.
 * _PreviousNotification carries the last choice into the next round.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[System.Serializable]
public class Notification
{
	public NotificationType _Type;
	public GameObject _NotificationPrefab;
	public Vector3 _PositionOffset;
	/// <summary>
	/// Sort key: lower values are tried first in GetNotification.
	/// </summary>
	public int _Priority;
	/// <summary>
	/// Threshold in the 0–1 range: the entry is considered only when the roll in GetNotification is
	/// at or below it, so 1 makes it always eligible.
	/// </summary>
	public float _Probablity;
}
public class NotificationHandler : MonoBehaviour 
{
	public delegate void ClickAction();
	public static event ClickAction OnClicked;
	
	public GameObject _NotificationObject;
	public Notification[] _NotificationOnGO;
	private TryMe _TryMe;
	private int count;
	private string _TypeOfCurrency;
	NotificationType _PreviousNotification;
	
	/// <summary>
	/// Assigned in Awake, so it refers to whichever instance woke last.
	/// </summary>
	public static NotificationHandler _Instance = null;

	private void Awake()
	{
		_Instance = this;
	}
	
	void Start () 
	{
		_TryMe = GetComponent<TryMe>();
		// Removing before adding keeps this handler from being subscribed twice.
		GameOverManager._Instance._OnGameOverSceneSet -= new GameOverManager.GameOverSceneSet(SetNotification);
		GameOverManager._Instance._OnGameOverSceneSet += new GameOverManager.GameOverSceneSet(SetNotification);
		
		_PreviousNotification = NotificationType.NONE;
	}

	public void HandleClick () 
	{
		// When no listener is subscribed, no analytics event is reported either.
		if(OnClicked != null)
		{
			CBHAAnalyticsHandler.ReportUIButtonPress("GameOver", "NotificationPanel");
			OnClicked();
		}
		else
			Debug.LogWarning("Event delegate empty");
	}

	/// <summary>
	/// Returns the prefab of the first entry with a matching type, or null when none matches.
	/// </summary>
	public GameObject GetPrefabForNotificationType(NotificationType _type)
	{
		for(int i=0; i<_NotificationOnGO.Length; i++)
		{
			if(_type == _NotificationOnGO[i]._Type)
			{
				return _NotificationOnGO[i]._NotificationPrefab;
			}
		}
		return null;
	}

	public NotificationType GetNotificationTypeForPrefab(GameObject _obj)
	{
		for(int i=0; i<_NotificationOnGO.Length; i++)
		{
			if(_obj == _NotificationOnGO[i]._NotificationPrefab)
			{
				return _NotificationOnGO[i]._Type;
			}
		}
		
		return NotificationType.NONE;
	}

	public Vector3 GetPositionOffsetForType(NotificationType _type)
	{
		for(int i=0; i<_NotificationOnGO.Length; i++)
		{
			if(_type == _NotificationOnGO[i]._Type)
			{
				return _NotificationOnGO[i]._PositionOffset;
			}
		}
		return new Vector3(0,0,0);
	}


	private bool _CachedBobbleSetup = false;
	private bool BobbleSetUp()
	{
		//Doing this to prevent polling unless setup has completed
		if(!_CachedBobbleSetup)
		{
			// Once IsSetup returns true the result is kept and the adapter is no longer queried;
			// while it is false, it is queried on every call.
			_CachedBobbleSetup = UnityBobbleAdapter.IsSetup();
		}
		
		return _CachedBobbleSetup;
	}

	private void RearrangeNotificationObjects()
	{
		// Sorts the serialized array in place; Array.Sort is not stable, so entries with equal
		// priority can come out in any order.
		System.Array.Sort(_NotificationOnGO, delegate(Notification x, Notification y) { return x._Priority.CompareTo(y._Priority); });
	}
	
	/// <summary>
	/// Returns the requested type only if it may show now, otherwise NONE, except that trial mode
	/// can substitute its own type. For example, BOBBLE requested during trial with a purchasable
	/// reward yields TRY_ME_OVER. FREE_BANK and FACEBOOK pass whenever trial mode does not
	/// intervene.
	/// </summary>
	private NotificationType NotificationTypeChecker(NotificationType type)
	{
		NewStoreManager _store = NewStoreManager._Instance;

		//Handle App Update. Takes priority over everything.
		if (type == NotificationType.APP_UPDATE)
		{
			if (VersionUpdateManager.IsUpdateAvailable && VersionUpdateManager.IsStatusReady)
			{
				return NotificationType.APP_UPDATE;
			}
		}

		if(GameManager.IsTrialModeActive())
		{
			UnlockReward reward = _TryMe.GetLastTriedPlayer();

			if(reward == UnlockReward.TRON_BHEEM)
			{
				return NotificationType.FACEBOOK;
			}

			if (_TryMe.IsRewardAvailableForPurchase())
			{
				return NotificationType.TRY_ME_OVER;
			}
			
			if(_store.GetPlayableCharactersPendingIAP().Count != 0)
			{
				return NotificationType.TRY_ME_OVER_IAP;
			}
		}
		
		if(type == NotificationType.LETTER_COLLECT)
		{
			//Not shown twice in a row
			if(RankAndMissionsHandler.ShouldLCPopUpAppear() && _PreviousNotification != NotificationType.LETTER_COLLECT)	
			{
				return NotificationType.LETTER_COLLECT;
			} 
		}
		
		if(type == NotificationType.FREE_BANK)
		{
			return NotificationType.FREE_BANK;
		}
		
		if (type == NotificationType.BOBBLE)
		{
			if (BobbleSetUp() && !BobbleHeadManager.IsBobbleConfigured() )
			{
				return NotificationType.BOBBLE;
			}
		}

		if (type == NotificationType.FACEBOOK)
		{
			return NotificationType.FACEBOOK;
		}

		return NotificationType.NONE;
	}
	
	private NotificationType GetNotification()
	{
		RearrangeNotificationObjects();
		
		// One roll is shared by all entries: with a roll of 0.4, entries at 0.3 are skipped and
		// those at 0.5 are checked in priority order.
		float randomFact = UnityEngine.Random.Range(0.0f, 1.0f);
		for(int i = 0; i < _NotificationOnGO.Length; i++)
		{
			if(randomFact <= _NotificationOnGO[i]._Probablity)
			{
				NotificationType fact = NotificationTypeChecker(_NotificationOnGO[i]._Type);
				if(fact != NotificationType.NONE)
				{
					_PreviousNotification = fact;
					return fact;
				}
			}
		}

		// Also recorded as the previous type, so LETTER_COLLECT is not blocked next round.
		_PreviousNotification = NotificationType.FREE_BANK;
		return NotificationType.FREE_BANK;
	}
	
	public void RemoveOldNotification()
	{
		// Destroy takes effect at the end of the frame, so the old children still exist while the
		// new one is added.
		foreach(Transform child in _NotificationObject.transform)
		{
			GameObject.Destroy(child.gameObject);
		}
	}
	
	void SetScale(Transform _object,Vector3 scale)
	{
		_object.localScale = scale;
	}
	
	void SetNotificationFor(NotificationType notificationType)
	{
		GameObject notification = GetPrefabForNotificationType(notificationType);
		// SetParent keeps the world transform, so the position is set again afterwards and the
		// local scale is forced to one under the container.
		Transform instantiatedObject = Instantiate(notification.transform,_NotificationObject.transform.position,Quaternion.identity) as Transform;
		instantiatedObject.transform.SetParent(_NotificationObject.transform);
		
		instantiatedObject.transform.position = _NotificationObject.transform.position;	
		
		SetScale(instantiatedObject, Vector3.one);
		
		if(notificationType == NotificationType.VIDEO_WATCHED)
		{
			SetPrefabForVideoWatched(instantiatedObject);
		}

		CBHAAnalyticsHandler.ReportScreen("Notification:" + notificationType.ToString());
	}
	
	public void SetNotificationForType(NotificationType notificationType,int number,string type)
	{
		RemoveOldNotification();
		// Stored before SetNotificationFor, because SetPrefabForVideoWatched reads both values.
		count = number;
		_TypeOfCurrency = type;
		SetNotificationFor(notificationType);
	}
	
	void SetPrefabForVideoWatched(Transform prefabObject)
	{
		Text textObject = prefabObject.FindChild("Text").GetComponent<Text>();
		
		string tempText = textObject.text;
		// The prefab text acts as a format string. For example, "{0} {1}" with count 50 and
		// "Coins" becomes "50 Coins".
		tempText = string.Format(tempText, count, _TypeOfCurrency);
		prefabObject.FindChild("Text").GetComponent<Text>().text = tempText;
	}

	public void SetNotification()
	{
		ResetNotification();

		RemoveOldNotification();
		
		NotificationType _type = GetNotification();
		
		SetNotificationFor(_type);


	}

	private void ResetNotification()
	{
		// Clears any rotation left on the container before the new child is built.
		_NotificationObject.transform.localRotation = Quaternion.identity;
	}
	
	
}
