/*
 * Runs rank-based word missions: each RankInfo in _Missions holds candidate words in _Letters and
 * a reward, one word is chosen per rank, and its letters are written one at a time onto word
 * collectables ahead of the player. Awake registers play hooks, and when a non-tutorial play
 * starts, StartMission loads the saved rank, word index and progress and turns on distance
 * checking. Update then places a letter each time the player has travelled the current interval,
 * and TextCollected advances progress when the right letter is picked up. SaveProgress runs the
 * completed rank's OnUnlock delegate, moves to the next rank and stores the state. Rank, word,
 * progress and the achieved flag are static and shared by every static member, which reaches
 * instance data through _instance and so needs Awake to have run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;


public class RankAndMissionsHandler : MonoBehaviour
{
    /// <summary>
    /// Distance, in the units of GetDistanceCovered, that must pass after StartDistanceChecking
    /// before the first letter is placed.
    /// </summary>
    public int _FirstLetterInterval = 1;
    /// <summary>
    /// Distance required after a correct letter is collected before the next letter is placed;
    /// TextCollected installs it.
    /// </summary>
    public int _NextLetterInterval = 1;
    /// <summary>
    /// Distance required after a Word_Missed event before the letter is placed again;
    /// OnLetterMissed installs it.
    /// </summary>
    public int _MissedLetterInterval = 1;
    public SpawnableObjectType _SpawnInProximity = SpawnableObjectType.Shop;
    /// <summary>
    /// Format string for GetMissionText; {0} receives the present mission word.
    /// </summary>
    public string _MissionText = "Collect all letters in '{0}'";

    /// <summary>
    /// Truncated distance from which the current interval is measured. It is reset on start, on
    /// collection and on a miss, and Update moves it forward when a letter is placed.
    /// </summary>
    private int _lastDistanceCheckPoint;
    /// <summary>
    /// Interval currently in force; it holds one of the three inspector intervals, depending on
    /// what last happened.
    /// </summary>
    private int _intervalCheck;
    /// <summary>
    /// Gates both Update and IsReadyForLetterSpawning; it is cleared when the word is completed or
    /// StopDistanceChecking runs.
    /// </summary>
    private bool _checkDistance;

    private static GameTerrainHandler _gameTerrainHandlerRef;
    private static SpawnableObjectHandler _spawnableObjectHandlerRef;
    /// <summary>
    /// The single live handler, set in Awake; every static member that reads it throws if it is
    /// called before Awake.
    /// </summary>
    private static RankAndMissionsHandler _instance;
    private static MissionUIHandler _missionUiHandler;

    /// <summary>
    /// Index into _Missions. Awake sets it to -1, meaning not loaded, until Initialize or
    /// GetCurrentRank reads the saved value. It can equal _Missions.Length once every rank is done.
    /// </summary>
    public static int _currentRank;
    /// <summary>
    /// Rank as it was when loaded; DidRankUp compares the current rank against it after
    /// SaveProgress increments the rank.
    /// </summary>
    private static int _lastRank;

    /// <summary>
    /// Count of characters of the present word already consumed. Spaces are included, because
    /// GetNextLetter steps over them by incrementing this value.
    /// </summary>
    private static int _missionProgress;
    /// <summary>
    /// Index into the current rank's _Letters array, chosen at random by SaveProgress on rank-up.
    /// </summary>
    private static int _missionWord;
    /// <summary>
    /// Word index captured in StartMission, so GetLastMissionWord can still name the finished word
    /// after SaveProgress has picked a new one.
    /// </summary>
    private static int _lastMissionWord;

    /// <summary>
    /// Ordered rank table: entry i is rank i, and that order is also the unlock priority returned
    /// by GetUnlockPriorityOfReward.
    /// </summary>
    public RankInfo[] _Missions;

    /// <summary>
    /// Set once progress reaches the word length; SaveProgress advances the rank only while it is
    /// true.
    /// </summary>
    public static bool _missionAchieved;

    /// <summary>
    /// Coin amounts handed to RankUpScene in place of a character reward whose character is no
    /// longer locked.
    /// </summary>
    public int _CompensationForChutki = 500;
    public int _CompensationForApnaBheem = 500;
    public int _CompensationForRajaBheem = 500;
    public int _CompensationForDancer = 500;

    /// <summary>
    /// Percent values read through the static Try...Probability properties.
    /// </summary>
    public int _TryNotBoughtProb = 70;
    public int _TryFirstLockedProb = 10;
    public int _TryFarLockedProb = 15;

    /// <summary>
    /// Integer amounts passed to RankUpScene by the matching COINS_n unlock delegates.
    /// </summary>
    public int _CoinUnlock1 = 500;
    public int _CoinUnlock2 = 500;
    public int _CoinUnlock3 = 500;
    public int _CoinUnlock4 = 500;
    public int _CoinUnlock5 = 500;
    public int _CoinUnlock6 = 500;
    public int _CoinUnlock7 = 500;
    public int _CoinUnlock8 = 500;
    public int _CoinUnlock9 = 500;
    public int _CoinUnlock10 = 500;
    public int _CoinUnlock11 = 500;
    /// <summary>
    /// Float amounts passed to RankUpScene by the matching BOOST_n unlock delegates.
    /// </summary>
    public float _BoostUnlock1 = 500;
    public float _BoostUnlock2 = 500;
    public float _BoostUnlock3 = 500;
    public float _BoostUnlock4 = 500;
    public float _BoostUnlock5 = 500;
    public float _BoostUnlock6 = 500;
    public float _BoostUnlock7 = 500;
    public float _BoostUnlock8 = 500;
    public float _BoostUnlock9 = 500;

    /// <summary>
    /// Returned in place of _UnlockedMountAfterCompletion when a rank's reward is MORE_BOOSTER or
    /// MORE_COINS.
    /// </summary>
    public Sprite _MoreBoostersImage;
    public Sprite _MoreLaddoosImage;
    public int _MoreLaddooRewardBase;
    public int _LaddooRewardDelta;
    public int _MoreBoosterRewardBase;
    public int _BoosterRewardDelta;

    /// <summary>
    /// Rank, progress and word index are stored under separate keys and are written together only
    /// by ResetPlayerRankForTutorial.
    /// </summary>
    private static string PLAYERPREF_RANK_KEY = "PLAYER_RANK";
    private static string PLAYERPREF_MISSION_KEY = "PLAYER_MISSION_PROGRESS";
    private static string PLAYERPREF_MISSION_WORD = "PLAYER_MISSION_WORD";

    /// <summary>
    /// Counts play sessions within the present rank. AddSessionNumber increments it, and
    /// SaveProgress reports it and then resets it on rank-up.
    /// </summary>
    private static string GAMEPLAY_PER_RANK = "GameplayPerRank";

    /// <summary>
    /// Writes zeros to storage only; the static rank, word and progress keep their values until
    /// Initialize reloads them.
    /// </summary>
    public static void ResetPlayerRankForTutorial()
    {
        ZPlayerPrefs.SetInt(PLAYERPREF_RANK_KEY, 0);
        ZPlayerPrefs.SetInt(PLAYERPREF_MISSION_WORD, 0);
        ZPlayerPrefs.SetInt(PLAYERPREF_MISSION_KEY, 0);
        ZPlayerPrefs.Save();
    }

    /// <summary>
    /// Changes memory only; nothing is stored until SavePlayerRank or SaveMissionState runs.
    /// </summary>
    public static void HardSetPlayerRank(int val)
    {
        _currentRank = val;
    }

    public static void HardSetMissionProgress(int val)
    {
        _missionProgress = val;
    }

    public static void HardSetMissionWord(int val)
    {
        _missionWord = val;
    }

    /// <summary>
    /// Throws if no handler has woken yet.
    /// </summary>
    public static int TryNotBoughtProbability
    {
        get
        {
            return _instance._TryNotBoughtProb;
        }
    }

    public static int TryFirstLockedProbability
    {
        get
        {
            return _instance._TryFirstLockedProb;
        }
    }

    public static int TryFarLockedProbability
    {
        get
        {
            return _instance._TryFarLockedProb;
        }
    }

    /// <summary>
    /// When the key is absent, it writes 0 whatever i is and does not call Save. Otherwise it
    /// writes i and saves. SaveProgress calls it with the default 0 to restart the count.
    /// </summary>
    public static void SetGameplaySession(int i = 0)
    {
        if (!ZPlayerPrefs.HasKey(GAMEPLAY_PER_RANK))
            ZPlayerPrefs.SetInt(GAMEPLAY_PER_RANK, 0);
        else
        {
            ZPlayerPrefs.SetInt(GAMEPLAY_PER_RANK, i);
            ZPlayerPrefs.Save();
        }
    }

    public static int GetGameplayPerRank()
    {
        return ZPlayerPrefs.GetInt(GAMEPLAY_PER_RANK);
    }

    /// <summary>
    /// Returns, in table order, the rewards of trial-flagged ranks that are not yet owned, or null
    /// without a handler. lockedIndex is the position in that list of the first reward whose rank
    /// lies beyond the current one, or -1 if there is none. Example: the current rank is 2 and
    /// unowned trial ranks are 1, 3 and 5. The list is [r1, r3, r5], curRank is 3, rank 1 is
    /// skipped for locking, and rank 3 sets lockedIndex to 1.
    /// </summary>
    public static UnlockReward[] GetRewardsAvailableForTrial(out int lockedIndex)
    {
        lockedIndex = -1;
        if (_instance == null)
            return null;

        List<UnlockReward> list = new List<UnlockReward>();
        RankInfo[] infos = _instance._Missions;
        // Adding 1 makes the current rank itself count as reached, so only later ranks can set
        // lockedIndex.
        int curRank = GetCurrentRank() + 1;

        RankInfo info;
        for (int i = 0; i < infos.Length; i++)
        {
            info = infos[i];
            if (!info._ForTrial)
                continue;

            // Owned rewards are left out of the list entirely, so they never shift lockedIndex.
            if (IsRewardOwned(info))
                continue;

            list.Add(info._Reward);

            if (i < curRank)
                continue;

            if (lockedIndex < 0)
                lockedIndex = list.Count - 1;
        }

        return list.ToArray();
    }

    /// <summary>
    /// Checks only one kind per entry, in priority order: character, else mount upgrade, else
    /// mount. The upgrade branch passes the entry's _MountType. Entries with none of these, such as
    /// coins or boosts, return false.
    /// </summary>
    public static bool IsRewardOwned(RankInfo info)
    {
        if (info._PlayableCharacter != PlayableCharacter.NONE)
        {
            if (NewStoreManager.IsPlayableCharacterPurchased(info._PlayableCharacter))
                return true;
        }
        else if (info._MountUpgrade != MountUpgradeType.None)
        {
            if (MountsHandler.IsMountUpgradePurchased(info._MountType))
                return true;
        }
        else if (info._MountType != MountType.None)
        {
            if (MountsHandler.IsMountPurchased(info._MountType))
                return true;
        }

        return false;
    }

    /// <summary>
    /// The first entry with that reward wins; None is returned if the reward is absent.
    /// </summary>
    public static MountType GetMountTypeForReward(UnlockReward reward)
    {
        RankInfo[] infos = _instance._Missions;

        for (int i = 0; i < infos.Length; i++)
        {
            if (infos[i]._Reward == reward)
                return infos[i]._MountType;
        }

        return MountType.None;
    }

    public static MountUpgradeType GetMountUpgradeTypeForReward(UnlockReward reward)
    {
        RankInfo[] infos = _instance._Missions;

        for (int i = 0; i < infos.Length; i++)
        {
            if (infos[i]._Reward == reward)
                return infos[i]._MountUpgrade;
        }

        return MountUpgradeType.None;
    }

    /// <summary>
    /// Priority is the index of the first entry with that reward, so an earlier rank means a higher
    /// priority; -1 means it is not in the table.
    /// </summary>
    public static int GetUnlockPriorityOfReward(UnlockReward reward)
    {
        RankInfo[] infos = _instance._Missions;
        for (int i = 0; i < infos.Length; i++)
        {
            if (infos[i]._Reward == reward)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Creating the key at 0 first means the first call stores 1.
    /// </summary>
    public static void AddSessionNumber()
    {
        if (!ZPlayerPrefs.HasKey(GAMEPLAY_PER_RANK))
        {
            ZPlayerPrefs.SetInt(GAMEPLAY_PER_RANK, 0);
            ZPlayerPrefs.Save();
        }
        int g = ZPlayerPrefs.GetInt(GAMEPLAY_PER_RANK);
        g++;
        ZPlayerPrefs.SetInt(GAMEPLAY_PER_RANK, g);
        ZPlayerPrefs.Save();
    }

    /// <summary>
    /// _instance must be set first, because TrimAllSpaces returns early without it and later static
    /// calls read it. A rank of -1 marks the rank as not yet loaded for GetCurrentRank.
    /// </summary>
    void Awake()
    {
        _instance = this;
        _missionUiHandler = GetComponent<MissionUIHandler>();
        _gameTerrainHandlerRef = FindObjectOfType<GameTerrainHandler>();
        _spawnableObjectHandlerRef = FindObjectOfType<SpawnableObjectHandler>();
        _currentRank = -1;

        TrimAllSpaces();
        ConfigureUnlocks();

        // The horizontal spawn distance is the full view width, and the vertical one is half the
        // height. Until the first play, _viewDist is zero, so CheckForSpawnDistance accepts any
        // object not behind the player.
        PlayLoop.OnFirstPlay(delegate {
            _viewDist.x = _gameTerrainHandlerRef._ViewFrameSize.x;
            _viewDist.y = (_gameTerrainHandlerRef._ViewFrameSize.y / 2);
        });

        PlayLoop.OnRepeatPlay(delegate {
            _missionUiHandler.enabled = true;
        });

        // Tutorial runs never call StartMission, so distance checking stays off and no letters are
        // placed.
        PlayLoop.OnPlayStarted(delegate {
            if (TutorialModeManager.IsTutorialEnabled())
                return;
            StartMission();
        });

        SimpleEventManager.RegisterForEvent(GameEvents.Word_Missed, OnLetterMissed);
    }

    /// <summary>
    /// Progress is left unchanged, so once _MissedLetterInterval has passed from the current
    /// distance, Update places the same letter again; clearing _LetterSpawned is what lets it.
    /// </summary>
    private void OnLetterMissed()
    {
        _intervalCheck = _MissedLetterInterval;
        _LetterSpawned = false;
        _CurLetterWordX = -1;
        _lastDistanceCheckPoint = (int)_gameTerrainHandlerRef.GetDistanceCovered();
    }

    /// <summary>
    /// Attaches an OnUnlock delegate to the rank entry for each reward; SaveProgress invokes it
    /// when that rank is completed. Every delegate ends by telling RankUpScene what to show, as a
    /// type plus a value. Mount rewards unlock the mount and an upgrade tier. Character rewards
    /// unlock the character if it is locked, and otherwise pay a coin compensation. Coin and boost
    /// rewards only pass an amount.
    /// </summary>
    private void ConfigureUnlocks()
    {
        AddUnlockForReward(UnlockReward.DOG_WITH_SWEATER, delegate {
            MountsHandler.UnlockMountInStore(MountType.Dog);
            // Unlocks the base tier, MountUpgradeType.None, alongside the mount.
            MountsHandler.UnlockMountUpgradeInStore(MountType.Dog, MountUpgradeType.None);
            RankUpScene._Instance.SetUnlockType(typeof(MountType), (int)MountType.Dog);
        });
        AddUnlockForReward(UnlockReward.SWEET_CHUTKI, delegate {
            if (NewStoreManager.IsPlayableCharacterLocked(PlayableCharacter.SWEET_CHUTKI))
            {
                NewStoreManager.SetPlayableCharacterStatus(PlayableCharacter.SWEET_CHUTKI, PlayableCharacterStatus.Unlocked);
                RankUpScene._Instance.SetUnlockType(typeof(PlayableCharacter), (int)PlayableCharacter.SWEET_CHUTKI);
            }
            else
            {
                RankUpScene._Instance.SetUnlockType(typeof(int), _CompensationForChutki);
            }
        });
        AddUnlockForReward(UnlockReward.AUTO_RICKSHAW, delegate {
            MountsHandler.UnlockMountInStore(MountType.Rickshaw);
            MountsHandler.UnlockMountUpgradeInStore(MountType.Rickshaw, MountUpgradeType.None);
            RankUpScene._Instance.SetUnlockType(typeof(MountType), (int)MountType.Rickshaw);
        });
        AddUnlockForReward(UnlockReward.DOG_WITH_MAGNET, delegate {
            MountsHandler.UnlockMountInStore(MountType.Dog);
            MountsHandler.UnlockMountUpgradeInStore(MountType.Dog, MountUpgradeType.Magnet);
            RankUpScene._Instance.SetUnlockType(typeof(MountType), (int)MountType.Dog);
        });
        // Unlocks only the magnet upgrade; the rickshaw itself is not unlocked here.
        AddUnlockForReward(UnlockReward.AUTO_WITH_MAGNET, delegate {
            MountsHandler.UnlockMountUpgradeInStore(MountType.Rickshaw, MountUpgradeType.Magnet);
            RankUpScene._Instance.SetUnlockType(typeof(MountType), (int)MountType.Rickshaw);
        });
        AddUnlockForReward(UnlockReward.RAJA_BHEEM, delegate {
            if (NewStoreManager.IsPlayableCharacterLocked(PlayableCharacter.RAJA_BHEEM))
            {
                NewStoreManager.SetPlayableCharacterStatus(PlayableCharacter.RAJA_BHEEM, PlayableCharacterStatus.Unlocked);
                RankUpScene._Instance.SetUnlockType(typeof(PlayableCharacter), (int)PlayableCharacter.RAJA_BHEEM);
            }
            else
            {
                RankUpScene._Instance.SetUnlockType(typeof(int), _CompensationForRajaBheem);
            }
        });
        AddUnlockForReward(UnlockReward.DANCER, delegate
        {
            if (NewStoreManager.IsPlayableCharacterLocked(PlayableCharacter.DANCER))
            {
                NewStoreManager.SetPlayableCharacterStatus(PlayableCharacter.DANCER, PlayableCharacterStatus.Unlocked);
                RankUpScene._Instance.SetUnlockType(typeof(PlayableCharacter), (int)PlayableCharacter.DANCER);
            }
            else
            {
                RankUpScene._Instance.SetUnlockType(typeof(int), _CompensationForDancer);
            }
        });
        AddUnlockForReward(UnlockReward.DOG_MAGNET_CAT, delegate {
            MountsHandler.UnlockMountInStore(MountType.Dog);
            MountsHandler.UnlockMountUpgradeInStore(MountType.Dog, MountUpgradeType.Magnet_Shield);
            RankUpScene._Instance.SetUnlockType(typeof(MountType), (int)MountType.Dog);
        });
        AddUnlockForReward(UnlockReward.AUTO_MAGNET_CAT, delegate {
            MountsHandler.UnlockMountInStore(MountType.Rickshaw);
            MountsHandler.UnlockMountUpgradeInStore(MountType.Rickshaw, MountUpgradeType.Magnet_Shield);
            RankUpScene._Instance.SetUnlockType(typeof(MountType), (int)MountType.Rickshaw);
        });
        AddUnlockForReward(UnlockReward.CLASSIC_BHEEM, delegate {
            if (NewStoreManager.IsPlayableCharacterLocked(PlayableCharacter.APNA_BHEEM))
            {
                NewStoreManager.SetPlayableCharacterStatus(PlayableCharacter.APNA_BHEEM, PlayableCharacterStatus.Unlocked);
                RankUpScene._Instance.SetUnlockType(typeof(PlayableCharacter), (int)PlayableCharacter.APNA_BHEEM);
            }
            else
            {
                RankUpScene._Instance.SetUnlockType(typeof(int), _CompensationForApnaBheem);
            }
        });
        AddUnlockForReward(UnlockReward.COINS_1, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(int), _CoinUnlock1);
        });
        AddUnlockForReward(UnlockReward.COINS_2, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(int), _CoinUnlock2);
        });
        AddUnlockForReward(UnlockReward.COINS_3, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(int), _CoinUnlock3);
        });
        AddUnlockForReward(UnlockReward.COINS_4, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(int), _CoinUnlock4);
        });
        AddUnlockForReward(UnlockReward.COINS_5, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(int), _CoinUnlock5);
        });
        AddUnlockForReward(UnlockReward.COINS_6, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(int), _CoinUnlock6);
        });
        AddUnlockForReward(UnlockReward.COINS_7, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(int), _CoinUnlock7);
        });
        AddUnlockForReward(UnlockReward.BOOST_1, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(float), _BoostUnlock1);
        });
        AddUnlockForReward(UnlockReward.BOOST_2, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(float), _BoostUnlock2);
        });
        AddUnlockForReward(UnlockReward.BOOST_3, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(float), _BoostUnlock3);
        });
        AddUnlockForReward(UnlockReward.BOOST_4, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(float), _BoostUnlock4);
        });
        AddUnlockForReward(UnlockReward.BOOST_5, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(float), _BoostUnlock5);
        });
        AddUnlockForReward(UnlockReward.BOOST_6, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(float), _BoostUnlock6);
        });
        AddUnlockForReward(UnlockReward.BOOST_7, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(float), _BoostUnlock7);
        });
        AddUnlockForReward(UnlockReward.BOOST_8, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(float), _BoostUnlock8);
        });
        AddUnlockForReward(UnlockReward.RAJU, delegate {
            if (NewStoreManager.IsPlayableCharacterLocked(PlayableCharacter.SHANDAAR_RAJU))
            {
                NewStoreManager.SetPlayableCharacterStatus(PlayableCharacter.SHANDAAR_RAJU, PlayableCharacterStatus.Unlocked);
                RankUpScene._Instance.SetUnlockType(typeof(PlayableCharacter), (int)PlayableCharacter.SHANDAAR_RAJU);
            }
            else
            {
                RankUpScene._Instance.SetUnlockType(typeof(int), _CompensationForChutki);
            }
        });
        AddUnlockForReward(UnlockReward.BUFFALO, delegate {
            MountsHandler.UnlockMountInStore(MountType.Buffalo);
            MountsHandler.UnlockMountUpgradeInStore(MountType.Buffalo, MountUpgradeType.None);
            RankUpScene._Instance.SetUnlockType(typeof(MountType), (int)MountType.Buffalo);
        });
        AddUnlockForReward(UnlockReward.BUFFALO_SHIELD, delegate {
            MountsHandler.UnlockMountInStore(MountType.Buffalo);
            MountsHandler.UnlockMountUpgradeInStore(MountType.Buffalo, MountUpgradeType.Shield);
            RankUpScene._Instance.SetUnlockType(typeof(MountType), (int)MountType.Buffalo);
        });
        AddUnlockForReward(UnlockReward.COINS_8, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(int), _CoinUnlock8);
        });
        AddUnlockForReward(UnlockReward.COINS_10, delegate
        {
            RankUpScene._Instance.SetUnlockType(typeof(int), _CoinUnlock10);
        });
        AddUnlockForReward(UnlockReward.COINS_9, delegate
        {
            RankUpScene._Instance.SetUnlockType(typeof(int), _CoinUnlock9);
        });
        AddUnlockForReward(UnlockReward.DOG_SHIELD, delegate {
            MountsHandler.UnlockMountInStore(MountType.Dog);
            MountsHandler.UnlockMountUpgradeInStore(MountType.Dog, MountUpgradeType.Shield);
            RankUpScene._Instance.SetUnlockType(typeof(MountType), (int)MountType.Dog);
        });
        AddUnlockForReward(UnlockReward.AUTO_SHIELD, delegate {
            MountsHandler.UnlockMountInStore(MountType.Rickshaw);
            MountsHandler.UnlockMountUpgradeInStore(MountType.Rickshaw, MountUpgradeType.Shield);
            RankUpScene._Instance.SetUnlockType(typeof(MountType), (int)MountType.Rickshaw);
        });
        AddUnlockForReward(UnlockReward.ELEPHANT, delegate {
            MountsHandler.UnlockMountInStore(MountType.Elephant);
            MountsHandler.UnlockMountUpgradeInStore(MountType.Elephant, MountUpgradeType.None);
            RankUpScene._Instance.SetUnlockType(typeof(MountType), (int)MountType.Elephant);
        });
        AddUnlockForReward(UnlockReward.ELEPHANT_SHIELD, delegate {
            MountsHandler.UnlockMountInStore(MountType.Elephant);
            MountsHandler.UnlockMountUpgradeInStore(MountType.Elephant, MountUpgradeType.Shield);
            RankUpScene._Instance.SetUnlockType(typeof(MountType), (int)MountType.Elephant);
        });
        AddUnlockForReward(UnlockReward.BOOST_9, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(float), _BoostUnlock9);
        });
        AddUnlockForReward(UnlockReward.COINS_11, delegate {
            RankUpScene._Instance.SetUnlockType(typeof(int), _CoinUnlock11);
        });
    }

    /// <summary>
    /// Array.Find returns the first match, so only that entry gets the delegate. Later entries with
    /// the same reward, and rewards absent from the table, keep a null OnUnlock. SaveProgress still
    /// advances past those ranks, but runs nothing for them.
    /// </summary>
    void AddUnlockForReward(UnlockReward reward, Action unlock)
    {
        if (_Missions == null || _Missions.Length <= 0)
            return;

        RankInfo info = Array.Find<RankInfo>(_Missions, delegate(RankInfo x)
        {
            if (x._Reward == reward) return true;
            return false;
        });

        if (info == null)
            return;

        info.OnUnlock = unlock;
    }

    public static void ShowMissionWord(bool state)
    {
        _missionUiHandler._WordsList.SetActive(state);
    }

    /// <summary>
    /// Loads the saved rank and sets _lastRank to the same value, so DidRankUp stays false until
    /// SaveProgress increments it. It returns false once every rank is done, and in that case it
    /// leaves progress, word and the achieved flag untouched.
    /// </summary>
    public static bool Initialize()
    {
        _lastRank = _currentRank = LoadCurrentRank();
        if (_currentRank >= _instance._Missions.Length)  //all missions over
            return false;
        _missionProgress = LoadActiveMissionProgress();
        _missionWord = LoadActiveMissionWord();
        _missionAchieved = false;
        return true;
    }

    public static int IntervalCheckDistance
    {
        get
        {
            return _instance._intervalCheck;
        }
    }

    /// <summary>
    /// -1 while no letter is placed; otherwise it is the x position of the first object that
    /// received the current letter.
    /// </summary>
    public static float SpawnedLetterPosX
    {
        get
        {
            return _instance._CurLetterWordX;
        }
    }

    public static int DistanceFromLastCheckpoint
    {
        get
        {
            return _instance.GetDistanceFromLastCheckPoint();
        }
    }

    /// <summary>
    /// Shows the word, the rank name and the next reward sprite, then starts distance checking. If
    /// the loaded progress already covers the whole word, the mission is marked achieved and
    /// checking is switched straight off again, so no letter spawns and the next SaveProgress
    /// advances the rank.
    /// </summary>
    public static void StartMission()
    {
        if (!Initialize())
        {
            return;
        }

        _lastMissionWord = _missionWord;
        _missionUiHandler.SetMissionText(GetMissionInfo()._Letters[_missionWord], GetCurrentRankName(), GetNextMissionUnlock());
        _missionUiHandler.SetWordForMission(GetMissionInfo()._Letters[_missionWord], _missionProgress);

        StartDistanceChecking();

        if (_missionProgress >= _instance._Missions[_currentRank]._Letters[_missionWord].Length)
        {
            _missionAchieved = true;
            _instance._checkDistance = false;
        }
    }

    /// <summary>
    /// Trim removes only leading and trailing whitespace. Inner spaces remain and are stepped over
    /// by GetNextLetter and RewindMission. A null _Letters array or word throws here.
    /// </summary>
    private static void TrimAllSpaces()
    {
        if (_instance == null)
            return;

        for (int i = 0; i < _instance._Missions.Length; i++)
        {
            for (int j = 0; j < _instance._Missions[i]._Letters.Length; j++)
            {
                _instance._Missions[i]._Letters[j] = _instance._Missions[i]._Letters[j].Trim();
            }
        }
    }

    public static bool GetCheckDistanceStatus()
    {
        return _instance._checkDistance;
    }

    /// <summary>
    /// Truncates the covered distance to int before subtracting, so fractions are dropped.
    /// </summary>
    private int GetDistanceFromLastCheckPoint()
    {
        return ((int)_gameTerrainHandlerRef.GetDistanceCovered() - _lastDistanceCheckPoint);
    }

    /// <summary>
    /// Applies the same three conditions as Update: no letter placed, checking on, and the interval
    /// reached.
    /// </summary>
    public static bool IsReadyForLetterSpawning()
    {
        if (_instance._LetterSpawned)
            return false;

        if (!_instance._checkDistance)
        {
            return false;
        }

        if (_instance.GetDistanceFromLastCheckPoint() < _instance._intervalCheck)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// After a letter is placed, _LetterSpawned blocks further spawns until it is collected or
    /// missed. If SpawnLetter fails, it retries on every frame. On success, the checkpoint is moved
    /// to the old checkpoint plus the interval rather than the current distance. Example: interval
    /// 50, checkpoint 100, distance 163 gives q = 63 and a new checkpoint of 163 - 13 = 150.
    /// </summary>
    private void Update()
    {
        if (!_checkDistance)
        {
            return;
        }

        int q = GetDistanceFromLastCheckPoint();
        if (q < _intervalCheck)
        {
            return;
        }

        if (_LetterSpawned)
            return;

        if (SpawnLetter())
        {
            _lastDistanceCheckPoint = (int)_gameTerrainHandlerRef.GetDistanceCovered() - (q - _intervalCheck);
            _LetterSpawned = true;
        }
    }

    /// <summary>
    /// Skips the view-distance check and does not set _LetterSpawned or move the checkpoint, so
    /// Update may still place a letter as well.
    /// </summary>
    public static void ForceSpawnLetter()
    {
        _instance.SpawnLetter(offScreen: false);
    }

    /// <summary>
    /// Accepts only objects with a WordCollectable child that is neither consumed nor already set.
    /// </summary>
    bool CheckWordCollectableValidity(SpawnableObject x)
    {
        WordCollectable word = x.gameObject.GetComponentInChildren<WordCollectable>();
        if (word == null || word.IsConsumed || word.IsSet)
            return false;

        return true;
    }

    /// <summary>
    /// x is the largest forward gap and y the smallest vertical gap that allow a second object to
    /// carry the same letter.
    /// </summary>
    public Vector2 _LetterDiffCutoff;
    public SpawnableObject _SpawnableWordPrefab;

    private bool _LetterSpawned;
    /// <summary>
    /// Fetches the next letter, which may advance progress past spaces, finds the closest eligible
    /// word object, requires it to be at least the view width ahead, and writes the letter into it.
    /// A second search may give a nearby object the same letter. It returns false when nothing is
    /// placed, which makes Update try again on the next frame.
    /// </summary>
    private bool SpawnLetter(bool offScreen = true)
    {
        string s = GetNextLetter();

        if (s == string.Empty)
            return false;

        SpawnableObject obj = _spawnableObjectHandlerRef.FindNextClosestObjectOfType(SpawnableObjectType.Word, CheckWordCollectableValidity);
        if(obj == null)
            return false;

        if (CheckForSpawnDistance(obj, offScreen) && InitializeLetter(obj, s))
        {
            //Check for collecting twin letters
            SpawnableObject nextObj = _spawnableObjectHandlerRef.FindNextClosestObjectOfType(SpawnableObjectType.Word, CheckWordCollectableValidity);
            if (nextObj != null && CheckForTwinSpawnDistance(obj, nextObj))
            {
                InitializeLetter(nextObj, s);
            }

            // Only the first object's x is recorded, and it is exposed through SpawnedLetterPosX.
            _CurLetterWordX = obj.RawVirtualPosition.x;

            SimpleEventManager.NotifyEvent(GameEvents.Word_Spawned);

            return true;
        }
        else
            return false;
    }

    private float _CurLetterWordX = -1;
    private Vector2 _viewDist;
    /// <summary>
    /// With offscreen true, the object must lie at least _viewDist.x ahead of the player in x.
    /// Passing false accepts any position.
    /// </summary>
    private bool CheckForSpawnDistance(SpawnableObject obj, bool offscreen = true)
    {
        if (offscreen)
        {
            float xDist = obj.RawVirtualPosition.x - PlayerUtil.ThePlayerController()._VirtualSpacePosition.x;
            if (xDist < _viewDist.x)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Example with a cutoff of (10, 2): an object 8 ahead and 3 above qualifies, while one 12
    /// ahead or 1 above does not. xDist is signed, so an object behind prevObj passes the x test.
    /// </summary>
    private bool CheckForTwinSpawnDistance(SpawnableObject prevObj, SpawnableObject obj)
    {
        //if difference in X distance is more than yadda & Y distance is less than yadda
        float xDist = obj.RawVirtualPosition.x - prevObj.RawVirtualPosition.x;
        float yDist = Mathf.Abs(obj.RawVirtualPosition.y - prevObj.RawVirtualPosition.y);

        if (xDist > _LetterDiffCutoff.x)
        {
            return false;
        }
        if (yDist < _LetterDiffCutoff.y)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Routes the collectable's pickup to the static TextCollected, which judges whether the letter
    /// is the right one.
    /// </summary>
    bool InitializeLetter(SpawnableObject obj, string s)
    {
        WordCollectable c = obj.gameObject.transform.GetComponentInChildren<WordCollectable>();

        if (c == null)
            return false;

        c.SetText(s);
        c.OnCollected = TextCollected;
        return true;
    }

    /// <summary>
    /// Recurses past spaces, incrementing _missionProgress for each, so calling it changes state.
    /// Example: for "AB CD" at progress 2, the space moves progress to 3 and "C" is returned. It
    /// returns empty once all ranks are done or the word is finished.
    /// </summary>
    string GetNextLetter()
    {
        if (_currentRank >= _Missions.Length)
            return string.Empty;
        if (_missionProgress >= _Missions[_currentRank]._Letters[_missionWord].Length)
            return string.Empty;

        string s = _Missions[_currentRank]._Letters[_missionWord].Substring(_missionProgress, 1);

        if (s == " ")
        {
            _missionProgress++;
            return GetNextLetter();
        }
        else
            return s;
    }

    /// <summary>
    /// Unlike GetNextLetter, it leaves progress unchanged and does not skip spaces, so it can
    /// return " ".
    /// </summary>
    public static string GetNextLetterToBeCollected()
    {
        if (_currentRank >= _instance._Missions.Length)
            return string.Empty;
        if (_missionProgress >= _instance._Missions[_currentRank]._Letters[_missionWord].Length)
            return string.Empty;

        return _instance._Missions[_currentRank]._Letters[_missionWord].Substring(_missionProgress, 1);
    }

    /// <summary>
    /// Redraws the UI word to match the current progress, for example after RewindMission.
    /// </summary>
    public static void ResetMissionWordProgress()
    {
        _missionUiHandler.SetWordForMission(GetMissionInfo()._Letters[_missionWord], _missionProgress);
    }

    /// <summary>
    /// Steps progress back one character per call. A space does not consume amt, and the recursion
    /// stops when progress reaches 0 or amt reaches 0. Example: for "AB CD" at progress 4 with amt
    /// 2, it goes to 3 ('C'), then 2 (space), then 1 ('B'), and ends at 1. It neither saves nor
    /// updates the UI.
    /// </summary>
    public static void RewindMission(int amt)
    {
        if (amt <= 0)
            return;

        _missionProgress--;

        if (_missionProgress <= 0)
            return;

        string s = _instance._Missions[_currentRank]._Letters[_missionWord].Substring(_missionProgress, 1);

        if (s == " ")
            RewindMission(amt);
        else
            RewindMission(amt -= 1);
    }

    /// <summary>
    /// Measures from PlayerUtil.DistanceCovered and re-arms the first-letter interval with no
    /// letter placed, then raises Word_Mission_Started.
    /// </summary>
    public static void StartDistanceChecking()
    {
        _instance._lastDistanceCheckPoint = (int)PlayerUtil.DistanceCovered();
        _instance._checkDistance = true;
        _instance._intervalCheck = _instance._FirstLetterInterval;
        _instance._LetterSpawned = false;
        _instance._CurLetterWordX = -1;
        
        SimpleEventManager.NotifyEvent(GameEvents.Word_Mission_Started);
    }

    public static void StopDistanceChecking()
    {
        _instance._checkDistance = false;
    }

    //ZPLAYER PREF
    public static int LoadCurrentRank()
    {
        // A missing key is written as 0 before 0 is returned; the two loaders below follow the
        // same pattern.
        if (ZPlayerPrefs.HasKey(PLAYERPREF_RANK_KEY))
            return ZPlayerPrefs.GetInt(PLAYERPREF_RANK_KEY);
        ZPlayerPrefs.SetInt(PLAYERPREF_RANK_KEY, 0);
        PlayerPrefs.Save();
        return 0;
    }

    public static int LoadActiveMissionProgress()
    {
        if (ZPlayerPrefs.HasKey(PLAYERPREF_MISSION_KEY))
            return ZPlayerPrefs.GetInt(PLAYERPREF_MISSION_KEY);
        ZPlayerPrefs.SetInt(PLAYERPREF_MISSION_KEY, 0);
        PlayerPrefs.Save();
        return 0;
    }

    public static int LoadActiveMissionWord()
    {
        if (ZPlayerPrefs.HasKey(PLAYERPREF_MISSION_WORD))
            return ZPlayerPrefs.GetInt(PLAYERPREF_MISSION_WORD);
        ZPlayerPrefs.SetInt(PLAYERPREF_MISSION_WORD, 0);
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>
    /// Stores the rank, and for ranks above 1 reports completion of that rank, the achievement, the
    /// rank-up and the start of the following rank.
    /// </summary>
    private static void SavePlayerRank(int rankIndex)
    {
        ZPlayerPrefs.SetInt(PLAYERPREF_RANK_KEY, rankIndex);
        PlayerPrefs.Save();
        if (rankIndex > 1)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "mission", "rank" + rankIndex.ToString());
            GooglePlayGamesController.UnlockAchievementForRank(rankIndex);
            CBHAAppsFlyerHelper.ReportRankUp(rankIndex);
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "mission", "rank" + (rankIndex + 1).ToString());
        }
    }

    private static void SaveMissionState(int progress, int word)
    {
        ZPlayerPrefs.SetInt(PLAYERPREF_MISSION_KEY, progress);
        ZPlayerPrefs.SetInt(PLAYERPREF_MISSION_WORD, word);
        PlayerPrefs.Save();
    }
    //ZPLAYER PREF

    // GETTERSSSSSSS
    public static RankInfo GetMissionInfo()
    {
        // Returns null once every rank is done.
        if (_currentRank >= _instance._Missions.Length)
            return null;
        return _instance._Missions[_currentRank];
    }

    public static string GetMissionText()
    {
        if (_currentRank >= _instance._Missions.Length)
            return string.Empty;
        return string.Format(_instance._MissionText, _instance._Missions[_currentRank]._Letters[_missionWord]);
    }

    /// <summary>
    /// Past the end, the last rank's name is returned, so the UI still has a name after completion.
    /// An empty table throws.
    /// </summary>
    public static string GetCurrentRankName()
    {
        if (_currentRank >= _instance._Missions.Length)
            return _instance._Missions[_instance._Missions.Length - 1]._RankName;
        return _instance._Missions[_currentRank]._RankName;
    }

    /// <summary>
    /// Loads the rank lazily while it is still at Awake's -1.
    /// </summary>
    public static int GetCurrentRank()
    {
        if (_currentRank < 0)
        {
            _lastRank = _currentRank = LoadCurrentRank();
        }

        return _currentRank;
    }

    /// <summary>
    /// Compares case-insensitively against GetNextLetter, which may first step progress past
    /// spaces; a wrong letter is ignored. On a match, progress, the UI, the checkpoint and the
    /// interval move on and spawning is re-armed. At the word's end, checking stops and
    /// Word_Mission_Complete is raised. _OnLetterCollected always runs last.
    /// </summary>
    public static void TextCollected(string text)
    {
        if (text.ToUpper() != _instance.GetNextLetter().ToUpper())
            return;

        SoundManager.PlayEffect(SoundEffects.LETTER_COLLECTION);

        _missionProgress++;

        _missionUiHandler.SetLetterCompleted(_missionProgress, true);

        _instance._lastDistanceCheckPoint = (int)_gameTerrainHandlerRef.GetDistanceCovered();

        _instance._intervalCheck = _instance._NextLetterInterval;
        _instance._LetterSpawned = false;
        _instance._CurLetterWordX = -1;

        if (_missionProgress >= _instance._Missions[_currentRank]._Letters[_missionWord].Length)
        {
            SoundManager.PlayEffect(SoundEffects.WORD_COLLECTION);
            _missionAchieved = true;
            _instance._checkDistance = false;

            SimpleEventManager.NotifyEvent(GameEvents.Word_Mission_Complete);
        }

        if (_OnLetterCollected != null)
            _OnLetterCollected();
    }

    /// <summary>
    /// True while the rank index is still inside the table, that is, until every rank is done.
    /// </summary>
    public static bool HasNextRank()
    {
        if (_currentRank < _instance._Missions.Length)
            return true;
        return false;
    }

    public static Action _OnLetterCollected;

    public static bool DidRankUp()
    {
        if (_currentRank > _lastRank)
            return true;
        return false;
    }

    /// <summary>
    /// Reads the previous rank with the word index captured in StartMission, so it refers to the
    /// word just finished once SaveProgress has moved the rank on.
    /// </summary>
    public string GetLastMissionWord()
    {
        return _instance._Missions[_currentRank - 1]._Letters[_lastMissionWord];
    }

    /// <summary>
    /// Returns empty when every rank is done or the rank has no words.
    /// </summary>
    public string GetNextMissionWord()
    {
        if (_currentRank < _instance._Missions.Length)
        {
            if (_instance._Missions[_currentRank]._Letters.Length > 0)
                return _instance._Missions[_currentRank]._Letters[_missionWord];
        }
        return string.Empty;
    }

    public static string GetPresentMissionWord()
    {
        if (GetRankInfo() != null)
        {
            return GetRankInfo()._Letters[_missionWord];
        }
        return null;
    }

    /// <summary>
    /// True when the current rank has a reward sprite set.
    /// </summary>
    public static bool HasNextRankUnlock()
    {
        if (_instance._Missions[_currentRank]._UnlockedMountAfterCompletion != null)
        {
            return true;
        }
        return false;
    }

    public static bool HasLastRankUnlock()
    {
        if (_instance._Missions[_currentRank - 1]._UnlockedMountAfterCompletion != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The rank just finished; MORE_COINS and MORE_BOOSTER map to the shared sprites instead of the
    /// entry's own.
    /// </summary>
    public Sprite GetLastMissionUnlock()
    {
        if (_instance._Missions[_currentRank - 1]._Reward == UnlockReward.MORE_COINS)
        {
            return _instance.GetMoreLaddoosImage();
        }
        if (_instance._Missions[_currentRank - 1]._Reward == UnlockReward.MORE_BOOSTER)
        {
            return _instance.GetMoreBoostersImage();
        }

        return _instance._Missions[_currentRank - 1]._UnlockedMountAfterCompletion;
    }

    public static Sprite GetNextMissionUnlock()
    {
        if (_instance._Missions[_currentRank]._Reward == UnlockReward.MORE_COINS)
        {
            return _instance.GetMoreLaddoosImage();
        }
        if (_instance._Missions[_currentRank]._Reward == UnlockReward.MORE_BOOSTER)
        {
            return _instance.GetMoreBoostersImage();
        }

        return _instance._Missions[_currentRank]._UnlockedMountAfterCompletion;
    }

    /// <summary>
    /// Returns null once every rank is done.
    /// </summary>
    public static RankInfo GetRankInfo()
    {
        if (_instance._Missions.Length <= _currentRank)
            return null;
        return _instance._Missions[_currentRank];
    }
    
    /// <summary>
    /// Returns the first entry with that reward, or null.
    /// </summary>
    public static RankInfo GetRankInfoForReward(UnlockReward reward)
    {
        for (int i = 0; i < _instance._Missions.Length; i++)
        {
            if (reward == _instance._Missions[i]._Reward)
            {
                return _instance._Missions[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Acts only when the word was completed. It runs the rank's unlock delegate, plus the trial
    /// upsell reset for trial ranks, then increments and stores the rank and resets progress.
    /// _missionAchieved is left set, and only Initialize clears it, which GetPercentOfWordCollected
    /// relies on to report 100. Progress and the word index are stored on every call.
    /// </summary>
    public static void SaveProgress()
    {
        if (_missionAchieved)
        {
            if (_currentRank < _instance._Missions.Length)
            {
                if (_instance._Missions[_currentRank].OnUnlock != null)
                {
                    _instance._Missions[_currentRank].OnUnlock();
                    if (_instance._Missions[_currentRank]._ForTrial)
                        GameManager.ResetUpsellPriorityForTrialMode();
                }
                
                _currentRank++;
                SavePlayerRank(_currentRank);

                // The integer Random.Range excludes its upper bound, so any index of the new
                // rank's word list can be drawn.
                if (_currentRank < _instance._Missions.Length)
                    _missionWord = UnityEngine.Random.Range(0, _instance._Missions[_currentRank]._Letters.Length);				
            }

            _missionProgress = 0;

            // The design events are tagged with the rank after the increment.
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("GameplaySession:Rank" + _currentRank, GetGameplayPerRank());
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Laddoos:Rank" + _currentRank, LaddooController.GetTotalLaddoos());

            // The default argument of 0 restarts the per-rank session count when the key exists.
            SetGameplaySession();
        }
        SaveMissionState(_missionProgress, _missionWord);
    }

    public static bool IsMissionAchieved()
    {
        return _missionAchieved;
    }

    /// <summary>
    /// Share of the present word collected, 0 to 100, spaces counted like letters. A word
    /// completed in this run gives 100, also after SaveProgress has moved on to the next rank.
    /// </summary>
    public static int GetPercentOfWordCollected()
    {
        if (_missionAchieved)
            return 100;

        // Loads the rank if it is still -1, so the word lookup uses the saved rank. Example: "AB
        // CD" has length 5, so progress 2 gives 40.
        GetCurrentRank();
        string word = GetPresentMissionWord();
        if (string.IsNullOrEmpty(word))
            return 0;

        return Mathf.Clamp(_missionProgress * 100 / word.Length, 0, 100);
    }

    /// <summary>
    /// Length of the present rank's word, spaces included; 0 once every rank is done.
    /// </summary>
    public static int GetPhraseLengthForAnalytics()
    {
        // Loads the rank if it is still -1, so the word lookup uses the saved rank.
        GetCurrentRank();
        string word = GetPresentMissionWord();
        if (word == null)
            return 0;

        return word.Length;
    }

    /// <summary>
    /// Saves, then reads progress back from storage, so the comparison uses the in-memory value.
    /// True when exactly one character remains; for example, length 5 with progress 4.
    /// </summary>
    public static bool IsLastButOneWord()
    {
        SaveMissionState(_missionProgress, _missionWord);

        string mW = GetPresentMissionWord();
        if (mW == null)
        {
            return false;
        }

        int length = mW.Length;
        int mP = LoadActiveMissionProgress();
        if (mP == length - 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Saves and reads back like IsLastButOneWord; true while two or more characters remain.
    /// </summary>
    bool IsMissionProgressInBetween()
    {
        SaveMissionState(_missionProgress, _missionWord);

        string mW = GetPresentMissionWord();
        if (mW == null)
        {
            return false;
        }

        int length = mW.Length;
        int mP = LoadActiveMissionProgress();
        if (mP < length - 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads the rank just completed, so it is meant for use after SaveProgress has advanced.
    /// </summary>
    public static int GetCostOfUnlock()
    {
        return _instance._Missions[_currentRank - 1]._Cost;
    }

    public static UnlockReward GetUnlockReward()
    {
        return _instance._Missions[_currentRank - 1]._Reward;
    }

    /// <summary>
    /// True when at least one character is collected and at least two remain.
    /// </summary>
    public static bool ShouldLCPopUpAppear()
    {
        if (_missionProgress > 0 && _instance.IsMissionProgressInBetween())
        {
            return true;
        }
        return false;
    }

    public static int GetTotalRanks()
    {
        return _instance._Missions.Length;
    }
    // GETTERSSSSSSS

    // SETTERSSSSSSS
    public void MissionProgress()
    {
        // Advances progress without sound, UI, checkpoint changes or saving. It sets achieved at
        // the word's end but leaves distance checking on.
        _missionProgress++;
        if (_missionProgress >= _instance._Missions[_currentRank]._Letters[_missionWord].Length)
        {
            _missionAchieved = true;
        }
    }

    Sprite GetMoreBoostersImage()
    {
        return _MoreBoostersImage;
    }

    Sprite GetMoreLaddoosImage()
    {
        return _MoreLaddoosImage;
    }

    /// <summary>
    /// Puts progress one character before the end and saves it; a length of 5 gives 4, which makes
    /// IsLastButOneWord true.
    /// </summary>
    public void ReachEndOfRank()
    {
        _missionProgress =  _instance._Missions[_currentRank]._Letters[_missionWord].Length - 1;
        SaveMissionState(_missionProgress, _missionWord);
    }

    /// <summary>
    /// Stores progress as exactly one collected character, keeping the current word index.
    /// </summary>
    public void SetOneLetterComplete()
    {
        _missionProgress = 1;
        SaveMissionState(_missionProgress, _missionWord);
    }
    // SETTERSSSSSSS
}
