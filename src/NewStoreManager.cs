/*
 * Keeps each playable character's store status in ZPlayerPrefs under ITEM_STATUS plus the enum's
 * integer, mirrors it in static caches, and runs purchases of characters and mounts. Awake sets
 * _Instance, allocates the status cache, runs the two migrations and seeds defaults from the
 * inspector's _StoreObjects, in that order, because the static status methods read _Instance and
 * the cache. Purchases pay in laddoos through LaddooController, falling back to a buy popup, or go
 * through CoinBank for in-app items. A bought character ends up AVAILABLE_UNSELECTED, and
 * _PurchaseSuccessHandler is called. Per-character getters look up the matching StoreObject.
 */
using UnityEngine;
using System.Collections.Generic;
using GameAnalyticsSDK;
using Fabric.Answers;

public partial class NewStoreManager : MonoBehaviour
{
#region Initializers

    /// <summary>
    /// Set in Awake. SetPlayableCharacterStatus (for SELECTED), IsPlayableCharacterOutsideRankUp,
    /// MigrateV12 and GetAllNonRankUpTrialObjects dereference it without a check, so they need an
    /// awakened instance; only IsCharacterInStore returns false when it is null.
    /// </summary>
    public static NewStoreManager _Instance;
    /// <summary>
    /// These references are found in Start, not Awake, so the purchase and popup methods only work
    /// after Start has run.
    /// </summary>
    CharacterSwitcher _CharacterSwitcher;
    CoinBank _CoinBank;
    Boostbank _BoostBank;
    MountsHandler _MountsHandler;
    public GameObject _CoinBankObject, _bheem, _StoreScreen;

    public FBHandler _FBHandler;
    public StoreObject[] _StoreObjects;
    public static string SELECTED_CHARACTER 			= "SELECTED_CHARACTER";
	/// <summary>
	/// Prefix for status keys; the suffix is the enum's integer, so character value 3 uses
	/// ITEM_PLAYABLE_CHARACTER_3.
	/// </summary>
	public static string ITEM_STATUS 					= "ITEM_PLAYABLE_CHARACTER_";
    /// <summary>
    /// A missing value or 0 means MigrateV01 still has to run, 1 means it has run, and MigrateV12
    /// moves 1 to 2.
    /// </summary>
    public static string MIGRATION_STATUS = "MIGRATION";

    /// <summary>
    /// Both caches are static and survive scene reloads. The status cache is read from prefs once
    /// per Awake, so every status write must go through SetPlayableCharacterStatus.
    /// </summary>
    static bool _IsSelectedPlayableCharacterInitialized;
    /// <summary>
    /// Filled on the first GetSelectedPlayableCharacter call and updated whenever a character is
    /// set to SELECTED.
    /// </summary>
    static PlayableCharacter _CachedSelectedPlayableCharacter;

    static bool _IsPlayableCharacterStatusInitialized;
    /// <summary>
    /// Indexed by the enum's integer and sized to NumberOfTypes in Awake; -1 marks a character with
    /// no stored status.
    /// </summary>
    static int[] _CachedPlayableCharacterStatus;

    #endregion

    #region Migration

    /// <summary>
    /// The body runs only when MIGRATION_STATUS is missing or 0. At 1 it returns early, and at any
    /// other value neither branch applies, so nothing happens.
    /// </summary>
    static void MigrateV01()
    {
        if(!ZPlayerPrefs.HasKey(MIGRATION_STATUS))
        {
            ZPlayerPrefs.SetInt(MIGRATION_STATUS,0);
            ZPlayerPrefs.Save();

        }else if(ZPlayerPrefs.GetInt(MIGRATION_STATUS) == 1)
        {
            return;
        }

        if(ZPlayerPrefs.GetInt(MIGRATION_STATUS) == 0)
        {
            // Migration is marked done before copying; the flag and the copied values are saved
            // together by the Save at the end.
            ZPlayerPrefs.SetInt(MIGRATION_STATUS,1);//Prevention for redundant migration
            // Each name-keyed pref maps 0 to LOCKED and 1 to AVAILABLE_UNSELECTED; other values
            // and missing keys leave the numbered key untouched. Writing straight to prefs works
            // because Awake has just reset the status cache, so the first read loads these values.
            if(ZPlayerPrefs.HasKey("BARFILA BHEEM"))
            {
                int val = ZPlayerPrefs.GetInt("BARFILA BHEEM");
                if(val == 0)
                {
                    ZPlayerPrefs.SetInt("ITEM_PLAYABLE_CHARACTER_1",PlayableCharacterStatus.LOCKED);
                }
                else if(val == 1)
                {
                    ZPlayerPrefs.SetInt("ITEM_PLAYABLE_CHARACTER_1",PlayableCharacterStatus.AVAILABLE_UNSELECTED);
                }
            }

            if(ZPlayerPrefs.HasKey("SWEET CHUTKI"))
            {
                int val = ZPlayerPrefs.GetInt("SWEET CHUTKI");
                if(val == 0)
                {
                    ZPlayerPrefs.SetInt("ITEM_PLAYABLE_CHARACTER_2",PlayableCharacterStatus.LOCKED);
                }
                else if(val == 1)
                {
                    ZPlayerPrefs.SetInt("ITEM_PLAYABLE_CHARACTER_2",PlayableCharacterStatus.AVAILABLE_UNSELECTED);
                }
            }

            if(ZPlayerPrefs.HasKey("APNA BHEEM"))
            {
                int val = ZPlayerPrefs.GetInt("APNA BHEEM");
                if(val == 0)
                {
                    ZPlayerPrefs.SetInt("ITEM_PLAYABLE_CHARACTER_3",PlayableCharacterStatus.LOCKED);
                }
                else if(val == 1)
                {
                    ZPlayerPrefs.SetInt("ITEM_PLAYABLE_CHARACTER_3",PlayableCharacterStatus.AVAILABLE_UNSELECTED);
                }
            }

            if(ZPlayerPrefs.HasKey("RAJA BHEEM"))
            {
                int val = ZPlayerPrefs.GetInt("RAJA BHEEM");
                if(val == 0)
                {
                    ZPlayerPrefs.SetInt("ITEM_PLAYABLE_CHARACTER_4",PlayableCharacterStatus.LOCKED);
                }
                else if(val == 1)
                {
                    ZPlayerPrefs.SetInt("ITEM_PLAYABLE_CHARACTER_4",PlayableCharacterStatus.AVAILABLE_UNSELECTED);
                }
            }
            // The stored character name sets SELECTED_CHARACTER and marks that character SELECTED;
            // a name matching none of these branches selects nothing.
            string character = ZPlayerPrefs.GetString("Character");
            if(character == "BARFILA BHEEM")
            {
                ZPlayerPrefs.SetInt(SELECTED_CHARACTER,1);
                ZPlayerPrefs.SetInt("ITEM_PLAYABLE_CHARACTER_1",PlayableCharacterStatus.SELECTED);
            }
            else if(character == "SWEET CHUTKI")
            {
                ZPlayerPrefs.SetInt(SELECTED_CHARACTER,2);
                ZPlayerPrefs.SetInt("ITEM_PLAYABLE_CHARACTER_2",PlayableCharacterStatus.SELECTED);
            }
            else if(character == "APNA BHEEM")
            {
                ZPlayerPrefs.SetInt(SELECTED_CHARACTER,3);
                ZPlayerPrefs.SetInt("ITEM_PLAYABLE_CHARACTER_3",PlayableCharacterStatus.SELECTED);
            }
            else
            if(character == "RAJA BHEEM")
            {
                ZPlayerPrefs.SetInt(SELECTED_CHARACTER,4);
                ZPlayerPrefs.SetInt("ITEM_PLAYABLE_CHARACTER_4",PlayableCharacterStatus.SELECTED);
            }
            else
            if(character=="SWAMIJI"){
                ZPlayerPrefs.SetInt(SELECTED_CHARACTER,9);
                ZPlayerPrefs.SetInt("ITEM_PLAYABLE_CHARACTER_9",PlayableCharacterStatus.SELECTED);
            }

            ZPlayerPrefs.Save();// Make sure to save the migrated prefs!
        }
    }

    /// <summary>
    /// Moves MIGRATION_STATUS from 1 to 2 without saving it; the next Save persists it.
    /// </summary>
    static void MigrateV12()
    {
        if( ZPlayerPrefs.GetInt(MIGRATION_STATUS) == 1)
        {
            ZPlayerPrefs.SetInt(MIGRATION_STATUS, 2);
        }
        // This runs on every Awake, whatever the migration status. When FB is configured,
        // TRON_BHEEM's status is overwritten with AVAILABLE_UNSELECTED, whatever it was before.
        if (_Instance._FBHandler.IsFBConfigured())
        {
            SetPlayableCharacterStatus(PlayableCharacter.TRON_BHEEM, PlayableCharacterStatus.AVAILABLE_UNSELECTED);
        }
    }

    #endregion

    #region Public API

    /// <summary>
    /// Reads SELECTED_CHARACTER lazily, once; with no key it first stores and saves 1. Because the
    /// flag is static, later reads come from the cache, which SetPlayableCharacterStatus keeps
    /// current.
    /// </summary>
    public static PlayableCharacter GetSelectedPlayableCharacter()
    {
        if (_IsSelectedPlayableCharacterInitialized == false)
        {
            if (ZPlayerPrefs.HasKey(SELECTED_CHARACTER) == false)
            {
                ZPlayerPrefs.SetInt(SELECTED_CHARACTER, 1);
                ZPlayerPrefs.Save();
            }
            
            _CachedSelectedPlayableCharacter = (PlayableCharacter)ZPlayerPrefs.GetInt(SELECTED_CHARACTER);        
            _IsSelectedPlayableCharacterInitialized = true; 
        }
        return _CachedSelectedPlayableCharacter;
    }

    /// <summary>
    /// On first use after Awake, loads every status from prefs into the cache starting at index 1;
    /// index 0 is never loaded and keeps the array default 0. A value outside the array, such as
    /// NumberOfTypes, throws IndexOutOfRangeException. Calling before any Awake has allocated the
    /// array throws NullReferenceException.
    /// </summary>
    static int GetPlayableCharacterStatus(PlayableCharacter playableCharacter)
    {
        if (_IsPlayableCharacterStatusInitialized == false)
        {
            for(int lIdx = 1; lIdx < _CachedPlayableCharacterStatus.Length; ++lIdx)
            {
                string itemKey = ITEM_STATUS + lIdx;
                int itemStatus = -1;
                if (ZPlayerPrefs.HasKey(itemKey))
                {
                    itemStatus = ZPlayerPrefs.GetInt(itemKey);
                }
                _CachedPlayableCharacterStatus[lIdx] = itemStatus;
            }
            _IsPlayableCharacterStatusInitialized = true;
        }

        return _CachedPlayableCharacterStatus[(int)playableCharacter];
    }

    /// <summary>
    /// Selecting is exclusive. Before storing SELECTED, each store character currently SELECTED is
    /// demoted through a recursive call with AVAILABLE_UNSELECTED, which cannot recurse further.
    /// Only characters in _StoreObjects are demoted. For example, with A selected, selecting B
    /// makes A AVAILABLE_UNSELECTED, sets SELECTED_CHARACTER to B and makes B SELECTED.
    /// </summary>
    public static void SetPlayableCharacterStatus(PlayableCharacter playableCharacter, int status)
    {
        string itemKey = ITEM_STATUS + (int)playableCharacter;

        if (status == PlayableCharacterStatus.SELECTED)
        {
            for (int i = 0; i < _Instance._StoreObjects.Length; i++)
            {
                if (GetPlayableCharacterStatus(_Instance._StoreObjects[i]._Character) == PlayableCharacterStatus.SELECTED)
                {
                    SetPlayableCharacterStatus(_Instance._StoreObjects[i]._Character, PlayableCharacterStatus.AVAILABLE_UNSELECTED);
                }
            }
            ZPlayerPrefs.SetInt(SELECTED_CHARACTER, (int)playableCharacter);
            _CachedSelectedPlayableCharacter = playableCharacter;
        }
        ZPlayerPrefs.SetInt(itemKey, status);
        ZPlayerPrefs.Save();
        // The cache entry is updated after the write, so a lazy load triggered by the loop above
        // cannot leave the old value cached.
        _CachedPlayableCharacterStatus[(int)playableCharacter] = status;
    
    }

    /// <summary>
    /// Reads prefs directly, so it reports whether a key was ever written, independent of the
    /// cache.
    /// </summary>
    static bool IsPlayableCharacterStatusConfigured(PlayableCharacter playableCharacter)
    {
        string itemKey = ITEM_STATUS + (int)playableCharacter;
        return ZPlayerPrefs.HasKey(itemKey);
    }

    /// <summary>
    /// A character with no stored status reads -1 and matches none of these status predicates.
    /// </summary>
    public static bool IsPlayableCharacterLocked(PlayableCharacter playableCharacter)
    {
        return GetPlayableCharacterStatus(playableCharacter) == PlayableCharacterStatus.LOCKED;
    }

    /// <summary>
    /// Unlocked is a separate status from AVAILABLE_UNSELECTED. InitializePlayerStatusPref gives it
    /// to purchasable non-IAP characters outside rank-up, and IsPlayableCharacterPurchased does not
    /// count it as owned.
    /// </summary>
    public static bool IsPlayableCharacterPendingPurchase(PlayableCharacter playableCharacter)
    {       
        return GetPlayableCharacterStatus(playableCharacter) == PlayableCharacterStatus.Unlocked;
    }

    /// <summary>
    /// Owned means AVAILABLE_UNSELECTED or SELECTED.
    /// </summary>
    public static bool IsPlayableCharacterPurchased(PlayableCharacter playableCharacter)
    {       
        int itemStatus = GetPlayableCharacterStatus(playableCharacter);
        return itemStatus == PlayableCharacterStatus.AVAILABLE_UNSELECTED || itemStatus == PlayableCharacterStatus.SELECTED;
    }

    public static bool IsSelectedPlayableCharacter(PlayableCharacter playableCharacter)
    {     
        return GetSelectedPlayableCharacter() == playableCharacter;
    }
     public static bool IsPlayableCharacterComingSoon(PlayableCharacter playableCharacter)
    {     
        return GetPlayableCharacterStatus(playableCharacter) == PlayableCharacterStatus.COMING_SOON;
    }
    /// <summary>
    /// Returns false both for rank-up characters and for characters not in _StoreObjects.
    /// </summary>
    public static bool IsPlayableCharacterOutsideRankUp(PlayableCharacter playableCharacter){
        for (int i = 0; i < _Instance._StoreObjects.Length; i++)
            {
                if (_Instance._StoreObjects[i]._Character == playableCharacter)
                {
                    return !_Instance._StoreObjects[i]._IsPartOfRankUp;
                }
            }
            return false;      
    }

    /// <summary>
    /// The store object is looked up only when the status is LOCKED; a locked character missing
    /// from _StoreObjects then throws NullReferenceException.
    /// </summary>
    public bool IsPlayableCharacterPendingIAP(PlayableCharacter playableCharacter)
    {
        return ((GetPlayableCharacterStatus(playableCharacter) == PlayableCharacterStatus.LOCKED) && (StoreObjectForCharacter(playableCharacter)._IAPObject._IsIAP == true));
    }

    /// <summary>
    /// Counter that ReportSessB4Switch reads and resets; a missing key is first created as 0.
    /// </summary>
    public static int GetCharacterChangeSession()
    {
        if (ZPlayerPrefs.HasKey(CHARACTER_CHANGE_AFTER) == false)
        {
            ZPlayerPrefs.SetInt(CHARACTER_CHANGE_AFTER, 0);
            PlayerPrefs.Save();           
        }
        return ZPlayerPrefs.GetInt(CHARACTER_CHANGE_AFTER);
    }
    public static string CHARACTER_CHANGE_AFTER 		= "CHARACTER_CHANGE_SESSION_COUNT";


    public static void SetCharacterChangeSession(int i = 0)
    {
        if (ZPlayerPrefs.HasKey(CHARACTER_CHANGE_AFTER) == false)
        {
            ZPlayerPrefs.SetInt(CHARACTER_CHANGE_AFTER, 0);
            PlayerPrefs.Save();           
        }
        ZPlayerPrefs.SetInt(CHARACTER_CHANGE_AFTER,i);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Adds one session, so 4 becomes 5; a stored -1 is left as it is.
    /// </summary>
    public static void AddSessionNumToCharacter()
    {
        int count = GetCharacterChangeSession();
        if (count != -1)
        {
            count ++;
            SetCharacterChangeSession(count);
        }
    }

    /// <summary>
    /// Scans keys 0 to the number of enum names minus one, straight from prefs rather than the
    /// cache, and returns characters whose status is Unlocked. A missing key is written as LOCKED
    /// but skipped in this call, so it only shows up in GetLockedCharacterInStore from the next
    /// call on.
    /// </summary>
    public static PlayableCharacter[] GetUnlockedCharacterInStore()
    {
        int num_of_playable_characters = System.Enum.GetNames(typeof(PlayableCharacter)).Length;

        List<PlayableCharacter> characterList = new List<PlayableCharacter>();

        for (int i = 0; i < num_of_playable_characters; i++)
        {
            string kItemKey = ITEM_STATUS + i.ToString();

            if (ZPlayerPrefs.HasKey(kItemKey) == false)
            {
                ZPlayerPrefs.SetInt(kItemKey, PlayableCharacterStatus.LOCKED);
                continue;
            }

            int itemStatus = ZPlayerPrefs.GetInt(kItemKey);

            if (itemStatus == PlayableCharacterStatus.Unlocked)
            {
                characterList.Add((PlayableCharacter)i);
            }
        }

        return characterList.ToArray();
    }

    /// <summary>
    /// Same scan as above, returning LOCKED characters.
    /// </summary>
    public static PlayableCharacter[] GetLockedCharacterInStore()
    {
        int num_of_playable_characters = System.Enum.GetNames(typeof(PlayableCharacter)).Length;

        List<PlayableCharacter> characterList = new List<PlayableCharacter>();

        for (int i = 0; i < num_of_playable_characters; i++)
        {
            string kItemKey = ITEM_STATUS + i.ToString();

            if (ZPlayerPrefs.HasKey(kItemKey) == false)
            {
                ZPlayerPrefs.SetInt(kItemKey, PlayableCharacterStatus.LOCKED);
                continue;
            }

            int itemStatus = ZPlayerPrefs.GetInt(kItemKey);

            if (itemStatus == PlayableCharacterStatus.LOCKED)
            {
                characterList.Add((PlayableCharacter)i);
            }
        }

        return characterList.ToArray();
    }

    public static bool IsCharacterInStore(PlayableCharacter p)
    {
        if(_Instance == null)
        {
            return false;
        }

        for(int i = 0; i < _Instance._StoreObjects.Length; i++)
        {
            if(_Instance._StoreObjects[i]._Character == p)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Linear search returning the first match, or null. The getters below dereference the result,
    /// so asking about a character missing from _StoreObjects throws NullReferenceException.
    /// </summary>
    StoreObject StoreObjectForCharacter(PlayableCharacter pc)
    {
        for(int i = 0; i < _StoreObjects.Length; i++)
        {
            if(_StoreObjects[i]._Character == pc)
            {
                return _StoreObjects[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Checks every enum value from 1 to NumberOfTypes - 1, skipping characters that
    /// DailyRewardsHandler reports as D7.
    /// </summary>
    public List<PlayableCharacter> GetPlayableCharactersPendingIAP()
    {
        List<PlayableCharacter> pendingIapList = new List<PlayableCharacter>();

        for(int i = 1; i < (int)PlayableCharacter.NumberOfTypes; i++)
        {
            PlayableCharacter pc = (PlayableCharacter)i;
            
            if (DailyRewardsHandler.IsPlayableCharacterD7(pc) == true)
            {
                continue;
            }

            if(IsPlayableCharacterPendingIAP(pc))
            {
                pendingIapList.Add(pc);
            }

        }

        return pendingIapList;
    }
    #endregion


    #region MonoBehaviour API

	/// <summary>
	/// Order matters. _Instance comes first because MigrateV12 and selecting a character read it,
	/// and the cache is allocated before any status access. Defaults come last, so keys written by
	/// the migrations count as configured and keep their values.
	/// </summary>
	void Awake()
	{
		_Instance = this;
        
        _CachedPlayableCharacterStatus = new int[(int)PlayableCharacter.NumberOfTypes];
        // The new cache is empty, so it is read from prefs again on first use.
        _IsPlayableCharacterStatusInitialized = false;
        MigrateV01();
        MigrateV12();
        InitializePlayerStatusPref();
	}

    void Start()
    {
        _CharacterSwitcher = FindObjectOfType<CharacterSwitcher>();
        _CoinBank = FindObjectOfType<CoinBank>();
        _BoostBank = FindObjectOfType<Boostbank>();
        _MountsHandler = FindObjectOfType<MountsHandler>();
    }

    /// <summary>
    /// Seeds or refreshes one status per store object. Rank-up characters without a key get
    /// SELECTED if default, LOCKED if purchasable, else COMING_SOON, and a stored COMING_SOON
    /// becomes LOCKED once the object is purchasable. Characters outside rank-up are only seeded:
    /// purchasable non-IAP becomes Unlocked, purchasable IAP becomes LOCKED, otherwise COMING_SOON,
    /// and their _IAPObject must be set for this. Existing values outside rank-up, COMING_SOON
    /// included, are kept.
    /// </summary>
    void InitializePlayerStatusPref()
    {
        for (int lItemIdx = 0; lItemIdx < _StoreObjects.Length; ++lItemIdx)
        {
            int statusValue = -1;
            if(_StoreObjects[lItemIdx]._IsPartOfRankUp){
                if (IsPlayableCharacterStatusConfigured(_StoreObjects[lItemIdx]._Character) == false)
                {
                    //First time! Compute the status value and save it
                    if (_StoreObjects[lItemIdx]._DefaultCharacter == true)
                    {
                        // Because SELECTED demotes the current selection, if several characters
                        // are marked default, the last one in the array ends up selected.
                        statusValue = PlayableCharacterStatus.SELECTED;
                    }
                    else if (_StoreObjects[lItemIdx]._AvailableForPurchase == true)
                    {
                        statusValue = PlayableCharacterStatus.LOCKED;
                    }
                    else
                    {
                        statusValue = PlayableCharacterStatus.COMING_SOON;
                    }

                    SetPlayableCharacterStatus(_StoreObjects[lItemIdx]._Character, statusValue);

                }
                else if(GetPlayableCharacterStatus(_StoreObjects[lItemIdx]._Character) == PlayableCharacterStatus.COMING_SOON)
                {
                        if (_StoreObjects[lItemIdx]._AvailableForPurchase == true)
                        {
                            statusValue = PlayableCharacterStatus.LOCKED;
                        }
                        else
                        {
                            statusValue = PlayableCharacterStatus.COMING_SOON;
                        }
                        SetPlayableCharacterStatus(_StoreObjects[lItemIdx]._Character, statusValue);
                }
            }
            else if (IsPlayableCharacterStatusConfigured(_StoreObjects[lItemIdx]._Character) == false)
            {
                //First time! Compute the status value and save it
                    if ((_StoreObjects[lItemIdx]._AvailableForPurchase == true) && (_StoreObjects[lItemIdx]._IAPObject._IsIAP == false))
                    {
                        statusValue = PlayableCharacterStatus.Unlocked;
                    }
                    else if ((_StoreObjects[lItemIdx]._AvailableForPurchase == true) && (_StoreObjects[lItemIdx]._IAPObject._IsIAP == true))
                    {
                        statusValue = PlayableCharacterStatus.LOCKED;
                    }
                    else
                    {
                        statusValue = PlayableCharacterStatus.COMING_SOON;
                    }
                
                SetPlayableCharacterStatus(_StoreObjects[lItemIdx]._Character, statusValue);

            }
            else if(GetPlayableCharacterStatus(_StoreObjects[lItemIdx]._Character) == PlayableCharacterStatus.COMING_SOON)
            {
                //leave it Coming Soon
            }
            
        }
    }

    #endregion

    #region Delegates

    public delegate void PurchaseSuccess();
	/// <summary>
	/// Invoked without a null check on every successful character or mount purchase, so it must be
	/// assigned before a purchase completes.
	/// </summary>
	public PurchaseSuccess _PurchaseSuccessHandler;

    #endregion

    #region Characters and Cost

    public float GetIAPCostOfItem(PlayableCharacter character)
    {
        return StoreObjectForCharacter(character)._IAPObject._IAPCost;
    }

    public string GetIAPSkuIDOfItem(PlayableCharacter character)
    {
        return StoreObjectForCharacter(character)._IAPObject._skuID;
    }

    public float GetCostOfItem(PlayableCharacter character)
    {
        return StoreObjectForCharacter(character)._Cost;
    }

	/// <summary>
	/// Returns the first store object whose trial reward matches, or NONE when none does.
	/// </summary>
	public PlayableCharacter GetPlayableCharacterForReward(UnlockReward reward)
	{
		for (int i = 0; i < _StoreObjects.Length; i++)
		{
			if (_StoreObjects[i]._TrialInfo._Reward == reward)
			{
				return _StoreObjects[i]._Character;
			}
		}
		return PlayableCharacter.NONE;
	}

    public string GetAttributeForItem(PlayableCharacter character)
    {
        return StoreObjectForCharacter(character)._Attribute;
    }

    public string GetNameForItem(PlayableCharacter character)
    {
        return StoreObjectForCharacter(character)._Name;
    }

    public RuntimeAnimatorController GetAnimatorForItem(PlayableCharacter character)
    {
        return StoreObjectForCharacter(character)._Animator;
    }

    public GameObject GetPuppetAnimationForItem(PlayableCharacter character)
    {
        return StoreObjectForCharacter(character)._PuppetAnimation;
    }

    public int GetUnlockRankFor(PlayableCharacter character)
    {
        return StoreObjectForCharacter(character)._UnlockAtRank;
    }

    public Vector3 GetPositionOffset(PlayableCharacter character)
    {
        return StoreObjectForCharacter(character)._PositionOffset;
    }

    public Sprite GetSpriteForNonRewards(PlayableCharacter character)
    {
        return StoreObjectForCharacter(character)._SpriteForTrialOptional;
    }

    public float GetMaxScaleForItem(PlayableCharacter character)
    {
        return StoreObjectForCharacter(character)._MaxScale;
    }
    #endregion

    #region Buy Items

    /// <summary>
    /// Buys the Dog mount at upgrade level None with laddoos when the balance covers its cost;
    /// otherwise nothing happens.
    /// </summary>
    public void BuyClickedFromTutorial(System.Action<bool> onComplete = null)
    {
        int cost = _MountsHandler.GetCostForMount(MountType.Dog, MountUpgradeType.None);
        if (LaddooController.GetTotalLaddoos() >= cost)
        {
            var iname = MountType.Dog.ToString () + "_" + MountUpgradeType.None.ToString ();
            // The analytics item name is the mount and upgrade joined by an underscore, passed
            // through Extensions.TrimForGA.
            iname = Extensions.TrimForGA (iname);
            LaddooController.ConsumeFromTotalLaddoos(cost, "store",iname);
            MountsHandler.UnlockMount(MountType.Dog);
            MountsHandler.UnlockMountUpgradeLevel(MountType.Dog,MountUpgradeType.None);
        }
    }


    /// <summary>
    /// Sends the number of sessions since the last switch as the value of a design event named
    /// after the currently selected character, then resets the counter to 0. Each purchase path
    /// calls this before changing any status, so the event names the character held before the
    /// change.
    /// </summary>
    public static void ReportSessB4Switch()
    {
        int sessionToReport = NewStoreManager.GetCharacterChangeSession();            

        PlayableCharacter currentCharacter = NewStoreManager.GetSelectedPlayableCharacter();

        GameAnalytics.NewDesignEvent("Character:" + currentCharacter+":SessB4Switch",(float)sessionToReport);

        SetCharacterChangeSession(0);
    }

    /// <summary>
    /// Uses the in-app path when the character is LOCKED and flagged IAP; otherwise pays in
    /// laddoos. Either way, success leaves the character owned but AVAILABLE_UNSELECTED, not
    /// selected.
    /// </summary>
    public void PurchasePlayableCharacter(PlayableCharacter character, System.Action<bool> onComplete)
    {
        if (IsPlayableCharacterPendingIAP(character))
        {
            System.Action doPurchaseIdem = () => 
                {
                    ReportSessB4Switch();

                    SetPlayableCharacterStatus(character, PlayableCharacterStatus.AVAILABLE_UNSELECTED);

                    _PurchaseSuccessHandler();
                };
            
            _CoinBank.BuyClickedForIAPCharacter (GetIAPCostOfItem(character),GetIAPSkuIDOfItem(character),(bool Success)=> {
                
                // Logged in the CoinBank callback for success and failure alike, with the IAP
                // cost.
                Answers.LogStartCheckout((decimal)GetIAPCostOfItem(character), "INR", 1, null);
                
                if (Success ==true) 
                {
                    Debug.Log ("Character purchased!");
                    doPurchaseIdem();
                    onComplete(true);
                }
                else
                {
                    Debug.Log("Purchase Failed");
                    onComplete(false);
                }
            });
        }
        else
        {
            
            System.Action doPurchase = () =>
            {
                float itemCost = GetCostOfItem(character);
                var iname = character.ToString ();
                iname = Extensions.TrimForGA (iname);                
                LaddooController.ConsumeFromTotalLaddoos((int)itemCost,"store",iname);
                ReportSessB4Switch();
                
                SetPlayableCharacterStatus(character, PlayableCharacterStatus.AVAILABLE_UNSELECTED);
                
                _PurchaseSuccessHandler();
            };
            
            // The float cost is truncated, so a cost of 150.7 is charged as 150 laddoos.
            int cost = (int)GetCostOfItem(character);
            if (LaddooController.GetTotalLaddoos() >= cost)
            {
                doPurchase();
                onComplete(true);
            }
            else
            {
                // When the balance is short, the buy popup decides; on success doPurchase spends
                // the cost without checking the balance again.
                ShowPopUpPanelToBuyLaddoos(cost, (bool success) =>
                                           {
                    if (success) //Brought laddoos
                    {
                        doPurchase();
                        onComplete(true);
                    }
                    else
                    {
                        onComplete(false);
                    }
                });
            }
        }
    }
    #endregion
    
/// <summary>
/// Follows the same flow as the laddoo path of PurchasePlayableCharacter, for a mount and upgrade
/// level. The closure rereads the cost when it runs, after any popup, then unlocks both the mount
/// and the upgrade level.
/// </summary>
public void PurchaseMount(MountType item, MountUpgradeType upgrade, System.Action<bool> onComplete)
	{
		System.Action doPurchaseIdem = () =>
		{
			int mountCost = _MountsHandler.GetCostForMount(item, upgrade);
			var iname = item.ToString () + "_" + upgrade.ToString ();
			iname = Extensions.TrimForGA (iname);
			LaddooController.ConsumeFromTotalLaddoos(mountCost, "store",iname);
			MountsHandler.UnlockMount(item);
			MountsHandler.UnlockMountUpgradeLevel(item, upgrade);

			_PurchaseSuccessHandler();
		};

		int cost = _MountsHandler.GetCostForMount(item, upgrade);
		if (LaddooController.GetTotalLaddoos() >= cost)
		{
			doPurchaseIdem();
			onComplete(true);
		}
		else
		{
			ShowPopUpPanelToBuyLaddoos(cost, (bool success) => 
			{
				if (success) //Brought laddoos
				{
					doPurchaseIdem();
					onComplete(true);
				}
				else
				{
					onComplete(false);
				}
			});
		}
	}

	/// <summary>
	/// Shows the pack that CoinBank picks for the cost and passes onComplete to the popup; the
	/// design event records that pack's laddoo amount.
	/// </summary>
	void ShowPopUpPanelToBuyLaddoos(float cost, System.Action<bool> onComplete)
	{
		_BoostBank.SetupAndShowBuyPopUp(_CoinBank.GetPackDetails((int)cost), onComplete);

		int laddoo = _CoinBank.GetPackDetails((int)cost)._Laddoo;
		GameAnalytics.NewDesignEvent("BuyMoreLaddoos:" + Extensions.TrimForGA(laddoo.ToString()));
	}

    /// <summary>
    /// Activates the coin bank object before initializing it, and sets the back-button flag for the
    /// coin bank screen.
    /// </summary>
    public void ShowCoinBank()
    {
        _CoinBankObject.SetActive(true);
        _CoinBank.Initialize ();
        BackButtonHandler.IsCoinBankScreenActive = true;
    }

	/// <summary>
	/// Overload keyed by trial reward instead of character; returns null when no store object has
	/// that reward.
	/// </summary>
	public Sprite GetSpriteForNonRewards(UnlockReward reward)
	{
		for (int i = 0; i < _StoreObjects.Length; i++)
		{
			if (_StoreObjects[i]._TrialInfo._Reward == reward)
			{
				return _StoreObjects[i]._SpriteForTrialOptional;
			}
		}
		return null;
	}

	public string GetBodyTextForNonRewards(UnlockReward reward)
	{
		for (int i = 0; i < _StoreObjects.Length; i++)
		{
			if (_StoreObjects[i]._TrialInfo._Reward == reward)
			{
				return _StoreObjects[i]._BodyTextForTrialOptional;
			}
		}
		return null;
	}

    /// <summary>
    /// Collects the trial info of store characters that are neither part of rank-up nor owned, in
    /// _StoreObjects order; a character with no stored status counts as not owned.
    /// </summary>
    public static NonRankRewardInfo[] GetAllNonRankUpTrialObjects()
	{
		List<NonRankRewardInfo> nonRankUpTrialObjectsList = new List<NonRankRewardInfo>();
		for (int i = 0; i < _Instance._StoreObjects.Length; i++)
		{
            if(_Instance._StoreObjects[i]._IsPartOfRankUp == true)
            {
                continue;
            }
            if (IsPlayableCharacterPurchased(_Instance._StoreObjects[i]._Character))
            {
                continue;
            }
            nonRankUpTrialObjectsList.Add(_Instance._StoreObjects[i]._TrialInfo);
		}
		return nonRankUpTrialObjectsList.ToArray();
	}

    #region Other Character purchase: FB

    public static bool IsFBRewardCharacter(PlayableCharacter pc)
    {
        return pc == PlayableCharacter.TRON_BHEEM;
    }

    /// <summary>
    /// Selects the FB reward character directly, demoting the previous selection. It then switches
    /// the active character and calls LaunchStoreNextFalse on the store screen for it.
    /// </summary>
    public void PurchaseCharacterOnFBLoginSuccess()
    {        
        ReportSessB4Switch();     
        SetPlayableCharacterStatus(PlayableCharacter.TRON_BHEEM, PlayableCharacterStatus.SELECTED);        
        _CharacterSwitcher.SelectCharacter(PlayableCharacter.TRON_BHEEM, true);
        StoreScreenController storeScreenController = _StoreScreen.GetComponent<StoreScreenController>();

        storeScreenController.LaunchStoreNextFalse(PlayableCharacter.TRON_BHEEM);
    }
    #endregion

    #region Other Character Bobble

    public static bool IsBobbleCharacter(PlayableCharacter pc)
    {
        return pc == PlayableCharacter.BOBBLE;
    }

    /// <summary>
    /// Same as the FB reward flow, without the store screen step.
    /// </summary>
    public void PurchaseBobbleCharacter()
    {
        ReportSessB4Switch();
        SetPlayableCharacterStatus(PlayableCharacter.BOBBLE, PlayableCharacterStatus.SELECTED);
        _CharacterSwitcher.SelectCharacter(PlayableCharacter.BOBBLE, true);
    }
    #endregion

    /// <summary>
    /// True once the FB reward character is AVAILABLE_UNSELECTED or SELECTED.
    /// </summary>
    public bool IsFBRewardUnlocked()
    {
        return IsPlayableCharacterPurchased(PlayableCharacter.TRON_BHEEM);
    }

}
