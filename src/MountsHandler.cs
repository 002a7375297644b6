/*
 * Keeps each mount's unlock, purchase and upgrade progress in ZPlayerPrefs under per-type keys,
 * and runs the in-run timer that spawns mount pickups ahead of the player. Awake stores the single
 * scene instance in a static field, and the static accessors read tunables and the _MountConfig
 * table through it. Awake also migrates saved upgrade levels, then hooks PlayLoop so that a repeat
 * play rebuilds the spawn rotation, play start arms the first timer and revive re-arms it. Each
 * spawned pickup reports back when it is collected or missed. Either report re-arms the timer, and
 * a collection also counts down the extra appearances of the most recently unlocked mount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class MountsHandler : MonoBehaviour
{
    
    /// <summary>
    /// One slot per MountType name, allocated fresh on each Awake.
    /// </summary>
    public static int[] _CachedStoreStates;
	/// <summary>
	/// Set in Awake. Every static member that reads tunables or _MountConfig goes through it, so
	/// those calls need a MountsHandler to have awoken first.
	/// </summary>
	private static MountsHandler _instance;
    private static SpawnableObjectHandler _spawnableObjectHandlerRef;
    /// <summary>
    /// These are delays in seconds, counted down with GameManager.DeltaTime and loaded into the
    /// spawn timer. There is one per situation: run start, after a collect, after a miss, after a
    /// dismount, after a revive, and in mount trial mode.
    /// </summary>
    public float _FirstSpawnTime;
	public float _CollectedSpawnTime;
	public float _MissedSpawnTime;
	public float _DimountSpawnTime;
	public float _ReviveSpawnTime;
	public float _TrialModeSpawnTime;
	public float _MountInvulnerabilityTime = 0.5f;
	public float _DismountInvulnerabilityTime = 0.5f;
	/// <summary>
	/// CalculateMountSpeed makes mount speed this fraction of player speed, never below
	/// _MinMountSpeed.
	/// </summary>
	public float _MountSpeedRatio = 0.5f;
	public float _MinMountSpeed = 10;
	public float _DismountedMountSpeed = 10;
	public float _SpawnDistanceFromPlayer;

	public float _MagnetRadius = 50;
	public float _MagnetAttractionSpeed = 200;

	public int _MaxShieldHits = 1;
    /// <summary>
    /// The number of extra priority appearances a newly bought mount gets. UnlockMount saves it,
    /// falling back to 3 when no instance exists.
    /// </summary>
    public int _LastUnlockAppearanceCount = 3;
    
	/// <summary>
	/// The SpawnIntervalCheck setter arms this and Update clears it after one spawn, so each arming
	/// produces at most one timed spawn.
	/// </summary>
	private bool _spawnMounts;
	private float _lastSpawnTime;
	private float _intervalCheck;
	/// <summary>
	/// InitSpawns builds this rotation, and _nextMountInd walks through it and wraps around.
	/// </summary>
	private MountType[] _unlockedMounts;
	private MountType _lastUnlockedMount;
	/// <summary>
	/// The type the next timed spawn will use. If it is None, SpawnMount does nothing.
	/// </summary>
	private MountType _nextMountToSpawn;
    private int _lastUnlockedMountCount;
    
	public MountConfigInfo[] _MountConfig;
	private int _nextMountInd;

	/// <summary>
	/// The per-type prefixes get the MountType's integer value appended, so every mount has its own
	/// key.
	/// </summary>
	private static string   MOUNT_LAST_UNLOCKED_COUNT   = "MOUNT_LAST_UNLOCKED_COUNT";
	private static string	MOUNT_LAST_UNLOCKED_TYPE    = "MOUNT_LAST_UNLOCKED_TYPE";
	private static string   MOUNT_UPGRADE_LEVEL         = "MOUNT_UPGRADE_LEVEL_";
	private static string	MOUNT_LOCK_STATE			= "MOUNT_LOCK_STATE_";
    /// <summary>
    /// The store state per mount is 0 for locked, 1 for unlocked in the store by
    /// UnlockMountInStore, and 2 for purchased by UnlockMount.
    /// </summary>
    private static string   MOUNT_STORE_LOCK_STATE      = "MOUNT_STORE_LOCK_STATE_";
    private static string   MOUNT_UPGRADE_LEVEL_STORE_  = "MOUNT_UPGRADE_STORE_STATE_";
    /// <summary>
    /// Scans type values 1 through the name count minus one. A missing key is created as 0 and
    /// skipped, and any nonzero state, whether store-unlocked or purchased, is included.
    /// </summary>
    public static MountType[] GetMountsStoreUnlockedState()
	{
		int totalTypes = Enum.GetNames(typeof(MountType)).Length;
		List<MountType> unlockedMounts = new List<MountType>();
		for(int count = 1; count < totalTypes; count++)
			{
				string key = MOUNT_STORE_LOCK_STATE + count;
				if(!ZPlayerPrefs.HasKey(key))
				{
                    ZPlayerPrefs.SetInt(key, 0);
				}
				else
				{
					int val = ZPlayerPrefs.GetInt(key);
					if(val==0)
					{
						continue;
					}
					else
					{
						unlockedMounts.Add((MountType)count);
					}
				}
			}
			return unlockedMounts.ToArray();
	}

	/// <summary>
	/// Returns the raw 0/1/2 store state rather than a bool.
	/// </summary>
	public static int GetMountsStoreUnlockedState(MountType type)
	{
        string key = MOUNT_STORE_LOCK_STATE + (int)type;
        return ZPlayerPrefs.GetInt(key);
	}

	public static void UnlockMountInStore(MountType type)
	{
        // We should not be interested in Marking the purchased items as Unlocked in Store
        if (ZPlayerPrefs.GetInt(MOUNT_STORE_LOCK_STATE + (int)type) == 2)
            return;

        ZPlayerPrefs.SetInt(MOUNT_STORE_LOCK_STATE + (int)type, 1);
		ZPlayerPrefs.Save();
	}
	/// <summary>
	/// Clears the last-unlocked bookkeeping, the purchase flags and the upgrade levels for every
	/// mount. The store lock states are left as they are.
	/// </summary>
	public static void ResetAllMountData()
	{
        SetLastMountUnlocked(MountType.None);
        SetLastMountUnlockedCount(0);

        int totalTypes = Enum.GetNames(typeof(MountType)).Length;
        //mount starts from 1
        for (int count = 1; count < totalTypes; count++)
		{
            ZPlayerPrefs.SetInt(MOUNT_LOCK_STATE + count, 0);
            SetUnlockedUpgradeLevel((MountType)count, 0);
        }
    }

	/// <summary>
	/// Reading a missing key writes None, so later HasKey checks find it.
	/// </summary>
	public static MountType GetLastMountUnlocked()
	{
		if(ZPlayerPrefs.HasKey(MOUNT_LAST_UNLOCKED_TYPE))
		{
			return (MountType) ZPlayerPrefs.GetInt(MOUNT_LAST_UNLOCKED_TYPE);
		}
		SetLastMountUnlocked(MountType.None);
		return MountType.None;
	}
	
	private static void SetLastMountUnlocked(MountType type)
	{
        ZPlayerPrefs.SetInt(MOUNT_LAST_UNLOCKED_TYPE, (int)type);
	}

	/// <summary>
	/// Like GetLastMountUnlocked, a missing count is written as 0 when it is read.
	/// </summary>
	private static int GetLastMountUnlockedCount()
	{
		if(ZPlayerPrefs.HasKey(MOUNT_LAST_UNLOCKED_COUNT))
		{
			return ZPlayerPrefs.GetInt(MOUNT_LAST_UNLOCKED_COUNT);
		}
		SetLastMountUnlockedCount(0);
		return 0;
	}
	
	private static void SetLastMountUnlockedCount(int val)
	{
        ZPlayerPrefs.SetInt(MOUNT_LAST_UNLOCKED_COUNT, val);
	}
	
	/// <summary>
	/// Marks the mount purchased in both the store state (2) and the lock state (1). It then makes
	/// the mount the priority spawn for the next _LastUnlockAppearanceCount collections, which
	/// MountCollected counts down.
	/// </summary>
	public static void UnlockMount(MountType type)
	{
        ZPlayerPrefs.SetInt(MOUNT_STORE_LOCK_STATE + (int)type, 2);
        ZPlayerPrefs.SetInt(MOUNT_LOCK_STATE + (int)type, 1);
		SetLastMountUnlocked(type);
        int lastUnlockedCount = 3;
        // Last appearance count is derived from the mounthandler prefab
        if(_instance != null)
        {
            lastUnlockedCount = _instance._LastUnlockAppearanceCount;
        }
		SetLastMountUnlockedCount(lastUnlockedCount);
		ZPlayerPrefs.Save();
	}
	
	/// <summary>
	/// Purchased means the lock-state key exists and is positive. A missing key gives false and is
	/// not created.
	/// </summary>
	public static bool IsMountPurchased(MountType type)
	{
		string key = MOUNT_LOCK_STATE + (int)type;
		if(ZPlayerPrefs.HasKey(key))
		{
			int val = ZPlayerPrefs.GetInt(key);
			if(val >0)
			{
				return true;
			}
		}
		return false;
		
	}
	
	public static bool IsMountStoreUnlocked(MountType type)
	{
		string key = MOUNT_STORE_LOCK_STATE + (int)type;
		if(ZPlayerPrefs.HasKey(key))
		{
			int val = ZPlayerPrefs.GetInt(key);
			if(val >0)
			{
				return true;
			}
		}
		return false;
	}
	public static bool IsMountUpgradePurchased(MountUpgradeType type)
	{
		string key =  MOUNT_UPGRADE_LEVEL + (int)type;
		if(ZPlayerPrefs.HasKey(key))
		{
			int val  = ZPlayerPrefs.GetInt(key);
            if (val > 0)
                return true;
		}
		return false;
	}


        /// <summary>
        /// Any positive saved upgrade level counts as purchased.
        /// </summary>
        public static bool IsMountUpgradePurchased(MountType type)
    {
        string key = MOUNT_UPGRADE_LEVEL + (int)type;
        if (ZPlayerPrefs.HasKey(key))
        {
            int val = ZPlayerPrefs.GetInt(key);
            if (val > 0)
                return true;
        }
        return false;
    }

    public static bool IsMountUpgradeStoreUnlocked(MountUpgradeType type)
	{
		string key =  MOUNT_UPGRADE_LEVEL_STORE_ + (int)type;
		if(ZPlayerPrefs.HasKey(key))
		{
			int val  = ZPlayerPrefs.GetInt(key);
			if(val >0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same scan as GetMountsStoreUnlockedState, but over the purchase flags. This is the set
	/// InitSpawns draws from.
	/// </summary>
	private static MountType[] GetMountsUnlocked()
	{
		int totalTypes = Enum.GetNames(typeof(MountType)).Length;
		List<MountType> unlockedMounts = new List<MountType>();
		for(int count = 1; count < totalTypes; count++)
			{
				string key = MOUNT_LOCK_STATE + count;
				if(!ZPlayerPrefs.HasKey(key))
				{
					ZPlayerPrefs.SetInt(key, 0);
				}
				else
				{
					int val = ZPlayerPrefs.GetInt(key);
					if(val==0)
					{
						continue;
					}
					else
					{
						unlockedMounts.Add((MountType)count);
					}
				}
			}
		return unlockedMounts.ToArray();
	}

    /// <summary>
    /// The stored value is a MountUpgradeType cast to int, which SpawnMount casts back. A missing
    /// key is written as 0 and saved.
    /// </summary>
    public static int GetUnlockedUpgradeLevel(MountType type)
    {
        string key = MOUNT_UPGRADE_LEVEL + (int)type;
        if (ZPlayerPrefs.HasKey(key))
        {
            return ZPlayerPrefs.GetInt(key);
        }
        SetUnlockedUpgradeLevel(type, 0);
        return 0;
    }

	/// <summary>
	/// Saves on every call, unlike SetUnlockUpgradeStore, which leaves saving to a later
	/// ZPlayerPrefs.Save.
	/// </summary>
	private static void SetUnlockedUpgradeLevel(MountType type, int val)
	{
		string key = MOUNT_UPGRADE_LEVEL+ (int)type;
        ZPlayerPrefs.SetInt(key, val);
        ZPlayerPrefs.Save();
    }

	private static void SetUnlockUpgradeStore(MountType type, int value)
	{
		string key = MOUNT_UPGRADE_LEVEL_STORE_ + (int)type;
		ZPlayerPrefs.SetInt(key, value);
	}
	
	public static int GetUnlockUpgradeInStore(MountType type)
	{
		string key = MOUNT_UPGRADE_LEVEL_STORE_ + (int)type;
		if(ZPlayerPrefs.HasKey(key))
		{
			return ZPlayerPrefs.GetInt(key);
		}
		SetUnlockUpgradeStore(type, 0);
		return 0;
	}
	
	/// <summary>
	/// Treats the stored store level as an index into the matching config entry's _Upgrades and
	/// returns the upgrade one position after it. Returns None when the type has no config entry.
	/// </summary>
	public static MountUpgradeType GetNextUnlockUpgradeInStore(MountType type) 
	{
		int currentType = GetUnlockUpgradeInStore(type);
        Debug.Log("Present Unlock is " + currentType);
        for (int i = 0; i < _instance._MountConfig.Length; i++)
		{
			if(_instance._MountConfig[i]._Type == type)
			{
                Debug.Log("Next upgrade is " + _instance._MountConfig[i]._Upgrades[currentType+1]._PowerUp.name);
                return _instance._MountConfig[i]._Upgrades[currentType+1]._UpgradeType;
			}
		}
		return MountUpgradeType.None;
	}
	
	public static void UnlockMountUpgradeLevel(MountType type, MountUpgradeType upgrade)
	{
		SetUnlockedUpgradeLevel(type, (int)upgrade);
	}

    public static void UnlockMountUpgradeInStore(MountType type, MountUpgradeType upgrade)
    {
        SetUnlockUpgradeStore(type, (int)upgrade);
    }

    /// <summary>
    /// This property is write-only. Assigning a delay both loads the countdown and arms Update, and
    /// every re-arm path (start, revive, dismount, collect, miss) goes through it.
    /// </summary>
    private float SpawnIntervalCheck
    {
        set
        {
            _intervalCheck = value;
            _spawnMounts = true;
        }
    }

    private void Awake()
    {
        _instance = this;
        // The migration runs before anything in a play reads saved upgrade levels.
        HandleMigrations();
        _spawnableObjectHandlerRef = FindObjectOfType<SpawnableObjectHandler>();
        _CachedStoreStates = new int[Enum.GetNames(typeof(MountType)).Length];

        // The prompt handlers are registered once, on the first play.
        PlayLoop.OnFirstPlay(() =>
        {
            RegisterForTextGratificationEvents();
        });

        // Each repeat play rebuilds the spawn rotation and the priority mount from saved state.
        PlayLoop.OnRepeatPlay(() =>
        {
            InitSpawns();
        });
		
		// Tutorial runs get no timed mount spawns.
		PlayLoop.OnPlayStarted(()=>
		{
			if(TutorialModeManager.IsTutorialEnabled())
			{
				return;
			}
			StartSpawnChecking();
		});
		
		PlayLoop.OnRevive(() =>
		{
			_instance.SpawnIntervalCheck = _instance._ReviveSpawnTime;
		});
	}

	/// <summary>
	/// In trial mode the setter runs twice, and the trial delay, written second, wins.
	/// </summary>
	public static void StartSpawnChecking()
	{
		_instance.SpawnIntervalCheck = _instance._FirstSpawnTime;
        if (GameManager.IsMountTrialModeActive())
        {
            _instance.SpawnIntervalCheck = _instance._TrialModeSpawnTime;
        }
    }
	public static void SpawnAfterDismount()
	{
		_instance.SpawnIntervalCheck = _instance._DimountSpawnTime;
	}
	
	/// <summary>
	/// Rebuilds the rotation, then spawns at dist immediately without waiting for the timer. The
	/// pickup still gets the collect and miss callbacks, which re-arm the timer.
	/// </summary>
	public static void ForceMountSpawn(float dist)
	{
		_instance.InitSpawns();
		_instance.SpawnMount(dist);
	}
	
	/// <summary>
	/// Drops the mount the player just left as a pickup at the player's position.
	/// </summary>
	public static void AddDismountedMount(MountType type, MountUpgradeType upgradeType)
	{
		_instance.SpawnDisMount(type,upgradeType);
	}

	
	
	public static float GetMountInvulnerabilityTime()
	{
		return _instance._MountInvulnerabilityTime;
	}
	
	public static float GetDismountInvulnerabilityTime()
	{
		return _instance._DismountInvulnerabilityTime;
	}
	
	/// <summary>
	/// For example, a ratio of 0.5 turns a player speed of 30 into 15. A player speed of 12 gives
	/// 6, which is raised to a minimum of 10.
	/// </summary>
	public static float CalculateMountSpeed(float playerSpeed)
	{
		float spd = playerSpeed * _instance._MountSpeedRatio;
		if(spd< _instance._MinMountSpeed)
		{
			spd = _instance._MinMountSpeed;
		}
		return spd;
	}
	
	public static float GetDismountedMountSpeed()
	{
		return _instance._DismountedMountSpeed;
	}

	/// <summary>
	/// Returns null when _MountConfig has no entry for the type.
	/// </summary>
	public static PlayerParamsSet GetPlayerParamsForMount(MountType type)
	{
		for (int i = 0; i < _instance._MountConfig.Length; i++)
		{
			if (_instance._MountConfig[i]._Type == type)
			{
				return _instance._MountConfig[i]._playerParams;
			}
		}
		return null;
    }

	public static float GetMagnetRadius()
	{
		return _instance._MagnetRadius;
	}
	
	public static float GetMagnetAttractionSpeed()
	{
		return _instance._MagnetAttractionSpeed;
	}
	
	public static int GetMaxShieldHits()
	{
		return _instance._MaxShieldHits;
	}

	/// <summary>
	/// The prompt controller is looked up once, and all three handlers capture it.
	/// </summary>
	private void RegisterForTextGratificationEvents()
	{
		TextPromptController promptController =	FindObjectOfType<TextPromptController>();
		
		SimpleEventManager.RegisterForEvent(GameEvents.Mount_Added, () =>
		{
			promptController.SetRandomTextMessageTypePrompt(TextMessageType.MountingMount);
		});
		
		SimpleEventManager.RegisterForEvent(GameEvents.Mount_Transferred, () =>
		{
			promptController.SetRandomTextMessageTypePrompt(TextMessageType.TransferMount);
		});
		
		SimpleEventManager.RegisterForEvent(GameEvents.Mount_Shield_Lost, () =>
        {
            promptController.SetRandomTextMessageTypePrompt(TextMessageType.MountShieldLost);
        });
	}

    /// <summary>
    /// Builds the rotation from the purchased mounts plus one Sheep, then shuffles it, so Sheep is
    /// always present and the array is never empty. The last-unlocked type is read from storage
    /// only while saved appearances remain. A set type goes first; otherwise the first rotation
    /// entry does.
    /// </summary>
    private void InitSpawns()
    {
        _unlockedMounts = GetMountsUnlocked();

        // Add a sheep into the _unlockedMounts array
        Array.Resize(ref _unlockedMounts, _unlockedMounts.Length + 1);
        _unlockedMounts[_unlockedMounts.Length - 1] = MountType.Sheep;
        _unlockedMounts.Shuffle();

        _nextMountInd = 0;
        _lastUnlockedMountCount = GetLastMountUnlockedCount();
        
        if (_lastUnlockedMountCount > 0)
        {
            _lastUnlockedMount = GetLastMountUnlocked();
        }

        //This Mount Type will only appear viral count of times from NOW
        if (_lastUnlockedMount != MountType.None)
        {
            _nextMountToSpawn = _lastUnlockedMount;
        }
        else
        {
            _nextMountToSpawn = GetNextAvailableMount();
        }
    }

	/// <summary>
	/// Returns the entry at _nextMountInd and advances it, wrapping to 0 past the end, so with
	/// three entries the indices run 0, 1, 2, 0. It returns None only before InitSpawns has filled
	/// the array.
	/// </summary>
	private MountType GetNextAvailableMount()
	{
		if (_unlockedMounts == null || _unlockedMounts.Length <= 0)
		{
			return MountType.None; 
		}
		
		if (_nextMountInd >= _unlockedMounts.Length)
		{
			_nextMountInd = 0;
		}

        return _unlockedMounts[_nextMountInd++];
	}

	/// <summary>
	/// Counts down only while armed and not paused. Once the delay reaches zero or below, it spawns
	/// one pickup and disarms until a callback or PlayLoop event re-arms it.
	/// </summary>
	void Update()
	{
		if(!_spawnMounts || GameManager.Instance.IsGamePaused())
		{
			return;
		}
		_intervalCheck -= GameManager.DeltaTime;
		if(_intervalCheck>0)
		{
			return;
		}
		SpawnMount(_SpawnDistanceFromPlayer);
		_spawnMounts = false;
	}
	
	/// <summary>
	/// Places the pickup ahead on x by dist scaled by the camera aspect. For example, dist 20 with
	/// aspect 1.5 puts it 30 units ahead of the player's virtual-space position. It returns false
	/// when there is nothing to spawn, when spawning fails, or when the object has no Mount.
	/// </summary>
	private bool SpawnMount(float dist)
	{
		if(_nextMountToSpawn == MountType.None)
			{
				return false;
			}
	
		Vector3 location = PlayerUtil.ThePlayerController()._VirtualSpacePosition;
		location.x += dist * CameraAssistant.GameCamera().aspect;
		
		SpawnableObject go = _spawnableObjectHandlerRef.AddSpawnableObject(SpawnableObjectType.Mount_Pickup,location);
		if(go == null)
		{
			return false;
		}
		
		Mount mount = go.gameObject.transform.GetComponentInChildren<Mount>();
		if(mount == null)
		{
			return false;
		}
        // The pickup spawns at the mount's saved upgrade level.
        MountUpgradeType upgradeType = (MountUpgradeType)GetUnlockedUpgradeLevel(_nextMountToSpawn);
		mount.SetMountType(_nextMountToSpawn, upgradeType, true);
		mount.OnCollected	= MountCollected;
		mount.OnMissed		= MountMissed;
		
		return true;
	}
	
	/// <summary>
	/// Unlike SpawnMount, it sets no callbacks, so collecting or missing a dismounted mount neither
	/// re-arms the timer nor spends an appearance. It also passes false where SpawnMount passes
	/// true.
	/// </summary>
	private bool SpawnDisMount(MountType type, MountUpgradeType upgradeType)
	{
		if(type == MountType.None)
			{
				return false;
			}
		
		Vector3 location = PlayerUtil.ThePlayerController()._VirtualSpacePosition;
		
		SpawnableObject go = _spawnableObjectHandlerRef.AddSpawnableObject(SpawnableObjectType.Mount_Pickup,location);
		if(go == null)
		{
			return false;
		}
		
		Mount mount = go.gameObject.transform.GetComponentInChildren<Mount>();
		if(mount == null)
		{
			return false;
		}
		
		mount.SetMountType(type, upgradeType, false);
		mount.OnCollected = null;
		mount.OnMissed = null;

        return true;
	}
	
	/// <summary>
	/// A miss only re-arms the timer. The same mount stays queued, and no appearance is spent.
	/// </summary>
	private void MountMissed()
	{
		SpawnIntervalCheck = _MissedSpawnTime;
	}
	
	/// <summary>
	/// Trace with a saved count of 3, where the first spawn is already the priority mount.
	/// Collections take the count 3→2, 2→1 and 1→0, and each keeps it queued. The next collection
	/// makes it −1, which is clamped to 0 and switches to the rotation. The count is saved after
	/// every collection.
	/// </summary>
	private void MountCollected()
	{
		SpawnIntervalCheck = _CollectedSpawnTime;
		
		_nextMountToSpawn	= _lastUnlockedMount;
		_lastUnlockedMountCount --;
		if(_lastUnlockedMountCount<0)
		{
			_lastUnlockedMountCount = 0;
			_nextMountToSpawn = GetNextAvailableMount();
		}
        SetLastMountUnlockedCount(_lastUnlockedMountCount);
    }
	
	/// <summary>
	/// Returns 0 when the type or upgrade has no config entry.
	/// </summary>
	public int GetCostForMount(MountType mt, MountUpgradeType mut)
	{
		for (int i = 0; i < _MountConfig.Length; i++)
		{
			if(_MountConfig[i]._Type == mt)
			{
				for (int j = 0; j < _MountConfig[i]._Upgrades.Length; j++)
				{
					if(_MountConfig[i]._Upgrades[j]._UpgradeType == mut)
					{
						return _MountConfig[i]._Upgrades[j]._Cost;
					}
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// With the default upgradeType of None, this matches the entry whose upgrade type is None. It
	/// returns an empty string when nothing matches.
	/// </summary>
	public string GetNameForMountType(MountType Type, MountUpgradeType upgradeType = MountUpgradeType.None)
	{
		for (int i = 0; i < _MountConfig.Length; i++)
		{
			if(_MountConfig[i]._Type == Type)
			{
				if(_MountConfig[i]._Upgrades!=null && _MountConfig[i]._Upgrades.Length>0)
				{
					foreach (UpgradeInfo element in _MountConfig[i]._Upgrades)
					{
						if(element._UpgradeType == upgradeType)
						{
                            return element._MountName;
						}
					}
				}
			}
		}
		return string.Empty;
	}

    public MountConfigInfo GetMountConfig(MountType type)
    {
        for (int i = 0; i < _MountConfig.Length; i++)
        {
            if (_MountConfig[i]._Type == type)
            {
                return _MountConfig[i];
            }
        }
        // A caller cannot tell a missing type from a real match on the first entry.
        return _MountConfig[0]; // Fallback
    }
	
	public string GetAttributeForItem(MountType mt, MountUpgradeType mut)
	{
		for (int i = 0; i < _MountConfig.Length; i++)
		{
			if(_MountConfig[i]._Type == mt)
			{
				for (int j = 0; j < _MountConfig[i]._Upgrades.Length; j++)
				{
					if(_MountConfig[i]._Upgrades[j]._UpgradeType == mut)
					{
						return _MountConfig[i]._Upgrades[j]._UpgradeAttribute;
					}
				}
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// A mount is purchasable exactly when the first config entry for its type has a store
	/// animator.
	/// </summary>
	public static bool IsMountAvailableForPurchase(MountType type)
	{
		for(int  i= 0; i<_instance._MountConfig.Length; i++)
		{
			if(_instance._MountConfig[i]._Type == type)
			{
				if(_instance._MountConfig[i]._MountAnimatorForStore!=null)
				{
                    return true;
				}
				else
				{
					return false;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Finds the upgrade at index j whose type equals the stored store level and returns the unlock
	/// rank of the entry at j+1. It returns 0 when that level is the last entry or matches nothing.
	/// </summary>
	public int GetUnlockRankFor(MountType type)
	{
		for(int  i= 0; i<_MountConfig.Length; i++)
		{
			
			if(_MountConfig[i]._Type == type)
			{
				int level = GetUnlockUpgradeInStore(type);
				for(int j  = 0; j < _MountConfig[i]._Upgrades.Length; j++)
				{
					
					if((int)_MountConfig[i]._Upgrades[j]._UpgradeType == level )
					{
						if((j+1)<_MountConfig[i]._Upgrades.Length)
						{
							if(_MountConfig[i]._Upgrades[j+1]!=null)
								return _MountConfig[i]._Upgrades[j+1]._UnlockAtRank;
						}
					}
				}
			}
		}
		return 0;
	}

	public int GetUnlockRankFor(MountType type, MountUpgradeType upgrade)
	{
		for(int  i= 0; i<_MountConfig.Length; i++)
		{
			if(_MountConfig[i]._Type == type)
			{
				for(int j  = 0; j < _MountConfig[i]._Upgrades.Length; j++)
				{
					if(_MountConfig[i]._Upgrades[j]._UpgradeType == upgrade)
					{
						return _MountConfig[i]._Upgrades[j]._UnlockAtRank;
					}
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Returns 1 only when the mount is store-unlocked and its stored store upgrade equals upgrade;
	/// otherwise it returns 0.
	/// </summary>
	public static int GetStoreUnlockStatusFor(MountType type, MountUpgradeType upgrade)
	{
		if(IsMountStoreUnlocked(type))
		{
			int finalUpgrade = ZPlayerPrefs.GetInt(MOUNT_UPGRADE_LEVEL_STORE_ + (int)type);
			if(finalUpgrade == (int)upgrade)
			{
				return 1;
			}
            return 0;
        }
        return 0;

	}
	
	
	/// <summary>
	/// Uses the unlock rank of the type's first upgrade entry.
	/// </summary>
	public int GetUnlockRankForUnPurchasedItem(MountType type )
	{
		
		for(int  i= 0; i<_MountConfig.Length; i++)
		{
			
			if(_MountConfig[i]._Type == type)
			{
				return _MountConfig[i]._Upgrades[0]._UnlockAtRank;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// The upgrade only has to exist in the config. The returned animator belongs to the mount, not
	/// to the upgrade.
	/// </summary>
	public GameObject GetPuppetAnimationForItem(MountType mt, MountUpgradeType mut)
	{
		for (int i = 0; i < _MountConfig.Length; i++)
		{
			if(_MountConfig[i]._Type == mt)
			{
				for (int j = 0; j < _MountConfig[i]._Upgrades.Length; j++)
				{
					if(_MountConfig[i]._Upgrades[j]._UpgradeType == mut)
					{
							return _MountConfig[i]._MountAnimatorForStore;
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns scale 1 when the type or upgrade has no config entry.
	/// </summary>
	public float GetMaxScaleFor(MountType mt, MountUpgradeType mut)
	{
		for (int i = 0; i < _MountConfig.Length; i++)
		{
			if(_MountConfig[i]._Type == mt)
			{
				for (int j = 0; j < _MountConfig[i]._Upgrades.Length; j++)
				{
					if(_MountConfig[i]._Upgrades[j]._UpgradeType == mut)
					{
						return _MountConfig[i]._Upgrades[j]._MaxScale;
					}
				}
			}
		}
		return 1;
	}

	/// <summary>
	/// Returns Vector3.one when the type or upgrade has no config entry.
	/// </summary>
	public Vector3 GetOffsetFor(MountType mt, MountUpgradeType mut)
	{
		for (int i = 0; i < _MountConfig.Length; i++)
		{
			if(_MountConfig[i]._Type == mt)
			{
				for (int j = 0; j < _MountConfig[i]._Upgrades.Length; j++)
				{
					if(_MountConfig[i]._Upgrades[j]._UpgradeType == mut)
					{
						return _MountConfig[i]._Upgrades[j]._xyzOffset;
					}
				}
			}
		}
		return Vector3.one;
	}
	
	private void HandleMigrations()
	{
		Migrate_01();
	}

	/// <summary>
	/// Any positive saved upgrade level is collapsed to Shield, the upgrade the store and the
	/// rank-ups now give (older magnet levels become it), while missing or zero levels are left
	/// alone. It runs on every Awake and changes nothing the second time.
	/// </summary>
	private void Migrate_01()
	{
		int totalTypes = Enum.GetNames(typeof(MountType)).Length;
		for(int count = 1; count < totalTypes; count++)
		{
			string key = MOUNT_UPGRADE_LEVEL + count;
			if(!ZPlayerPrefs.HasKey(key))
			{
				continue;
			}
			else
			{
				int level = ZPlayerPrefs.GetInt(key);
				if(level <= 0)
				{
					continue;
				}
				if(level != (int)MountUpgradeType.Shield)
				{
                    ZPlayerPrefs.SetInt(key, (int)MountUpgradeType.Shield);
                }
			}
		}
	}
}
