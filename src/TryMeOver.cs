/*
 * Shows the reward from the last try as a purchase offer and buys it when the notification is
 * clicked. Awake finds the scene managers and subscribes to the game-over button status. Start
 * resolves the reward, spawns its puppet animation under _PuppetAnimation and shows its cost. The
 * reward resolves either to a playable character or to a rank info's mount, and _PlayableCharacter
 * and _RankInfo keep that choice for the click. A click runs the matching purchase, unlocks the
 * item on success, and then refreshes the notification through the completion callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class TryMeOver : MonoBehaviour
{
    /// <summary>
    /// Set in SetPlayableCharacter. When it is NONE, OnTryMeOverClick buys the rank info's mount
    /// instead of a character.
    /// </summary>
    private PlayableCharacter _PlayableCharacter;
    private RankInfo _RankInfo;
    private TryMe _TryMe;
    private NewStoreManager _NewStoreManager;
    private MountsHandler _MountsHandler;
    private CharacterSwitcher _CharacterSwitcher;
    private NotificationHandler _NotificationHandler;

    /// <summary>
    /// Inspector tables of offsets for each item. The lookup methods take the first entry that
    /// matches and otherwise fall back to defaults.
    /// </summary>
    public PlayableCharacterMissionHelper[] _OffsetHolderForCharacter;
    public MountMissionHelper[] _OffsetHolderForMounts;
    public GameObject _PuppetAnimation;
    public Text _Text;

    void Awake()
    {
        _TryMe = FindObjectOfType<TryMe>();
        _NotificationHandler = FindObjectOfType<NotificationHandler>();
        _CharacterSwitcher = FindObjectOfType<CharacterSwitcher>();
        _NewStoreManager = FindObjectOfType<NewStoreManager>();
        _MountsHandler = FindObjectOfType<MountsHandler>();
        // Takes the first Text found anywhere in the scene only when no Text is assigned in
        // the inspector.
        if (_Text == null)
            _Text = FindObjectOfType<Text>();

        // Removing before adding leaves exactly one subscription for this instance.
        GameOverManager._Instance._NotifyButtonStatus -= UpdateButtons;
        GameOverManager._Instance._NotifyButtonStatus += UpdateButtons;
    }
    
    void Start()
    {
        // Start runs after this object's Awake, so the managers found there are set before the
        // offer is built.
        SetPlayableCharacter(_TryMe.GetLastTriedPlayer());
    }

    void OnEnable()
    {
        NotificationHandler.OnClicked += OnClickTryMeOverButton;
    }
    void OnDisable()
    {
        NotificationHandler.OnClicked -= OnClickTryMeOverButton;
    }

    public void OnClickTryMeOverButton()
    {
        Debug.LogWarning("TryMeOver Button Clicked");
        // The completion callback ignores the purchase result and refreshes the notification
        // either way. It runs only when a purchase was actually started.
        OnTryMeOverClick(_TryMe.GetLastTriedPlayer(), (PurchaseSuccessful) =>
        {
            _NotificationHandler.SetNotification();
        });

        //GA Business Events Analytics start
        CBHAAnalyticsHandler.ReportUIButtonPress("Notification:" + NotificationType.TRY_ME_OVER.ToString(), "Clicked");
        //GA Business Events Analytics end
    }

    /// <summary>
    /// Resolves the reward in two steps: first the store manager's character for it, then the
    /// character named by its rank info. If both give NONE but a rank info exists, a mount is
    /// shown. If neither source knows the reward, nothing is spawned but the Shown analytics event
    /// is still sent.
    /// </summary>
    private void SetPlayableCharacter(UnlockReward reward)
    {
        GameObject puppetAnimation = null;

        _PlayableCharacter = _NewStoreManager.GetPlayableCharacterForReward(reward);
        // The || short-circuits, so a character the store lists skips the rank lookup. Example: a
        // reward the store doesn't list, but whose rank info names a character, still shows as
        // that character.
        if (_PlayableCharacter != PlayableCharacter.NONE || RankAndMissionsHandler.GetRankInfoForReward(reward) != null)
        {
            _PlayableCharacter = (_PlayableCharacter != PlayableCharacter.NONE) ? _PlayableCharacter : RankAndMissionsHandler.GetRankInfoForReward(reward)._PlayableCharacter;

            if (_PlayableCharacter != PlayableCharacter.NONE)
            {
                Debug.Log("Playable Character : " + _PlayableCharacter);
                puppetAnimation = Instantiate(_NewStoreManager.GetPuppetAnimationForItem(_PlayableCharacter), Vector3.zero, Quaternion.identity) as GameObject;
                // Assigning parent keeps the world position, which is why local position and scale
                // are then overwritten with the inspector offsets.
                puppetAnimation.transform.parent = _PuppetAnimation.transform;
                puppetAnimation.transform.localPosition = GetPositionForCharacter(_PlayableCharacter);
                puppetAnimation.transform.localScale = GetScaleForCharacter(_PlayableCharacter);
                // Appending string.Empty turns the cost into the label text.
                _Text.text = _NewStoreManager.GetCostOfItem(_PlayableCharacter) + string.Empty;
            }
            else
            {
                _RankInfo = RankAndMissionsHandler.GetRankInfoForReward(reward);
                // The mount puppet is picked by type and upgrade level. The objects listed for
                // that upgrade are then switched on so the preview shows the upgrade.
                puppetAnimation = Instantiate(_MountsHandler.GetPuppetAnimationForItem(_RankInfo._MountType, _RankInfo._MountUpgrade)) as GameObject;
                MountUpgradeReferenceHandler mountUpgradeReferenceHandler = puppetAnimation.GetComponent<MountUpgradeReferenceHandler>();
                if (mountUpgradeReferenceHandler != null)
                {
                    GameObject[] mountUpgradeObjectReferences = mountUpgradeReferenceHandler.GetUpgradeReferencesFor(_RankInfo._MountUpgrade);
                    if (mountUpgradeObjectReferences != null && mountUpgradeObjectReferences.Length > 0)
                    {
                        foreach (GameObject go in mountUpgradeObjectReferences)
                        {
                            go.SetActive(true);
                        }
                    }
                }
                puppetAnimation.transform.parent = _PuppetAnimation.transform;
                puppetAnimation.transform.localPosition = GetPositionForMount(_RankInfo._MountType);
                puppetAnimation.transform.localScale = GetScaleForMount(_RankInfo._MountType);
                _Text.text = _MountsHandler.GetCostForMount(_RankInfo._MountType, _RankInfo._MountUpgrade) + string.Empty;
            }
        }

        //GA Business Events Analytics start
        GameAnalytics.NewDesignEvent("TryMe:TryMeOver:Shown:" + reward.ToString().TrimForGA());
        //GA Business Events Analytics end
    }

    /// <summary>
    /// Buys what SetPlayableCharacter resolved: a character when _PlayableCharacter is set,
    /// otherwise the mount of the reward's rank info. OnComplete is not called for a NONE reward or
    /// for a rank info without a mount.
    /// </summary>
    private void OnTryMeOverClick(UnlockReward reward, Action<bool> OnComplete)
    {
        //GA Business Events Analytics start
        GameAnalytics.NewDesignEvent("TryMe:TryMeOver:Clicked:" + reward.ToString().TrimForGA());
        //GA Business Events Analytics end
        Debug.LogWarning("Reward info : " + reward);
        if (reward != UnlockReward.NONE)
        {
            if (_PlayableCharacter != PlayableCharacter.NONE)
            {
                Debug.Log("In NewStoreManager");
                // On success the character is marked available but unselected, then selected
                // through the switcher, and a Purchase event is sent.
                _NewStoreManager.PurchasePlayableCharacter(_PlayableCharacter, delegate(bool success)
                {
                    if (success)
                    {
                        NewStoreManager.ReportSessB4Switch();
                        NewStoreManager.SetPlayableCharacterStatus(_PlayableCharacter, PlayableCharacterStatus.AVAILABLE_UNSELECTED);
                        _CharacterSwitcher.SelectCharacter(_PlayableCharacter, true);

                        //GA Business Events Analytics start
                        GameAnalytics.NewDesignEvent("TryMe:TryMeOver:Purchase:" + reward.ToString().TrimForGA());
                        //GA Business Events Analytics end
                    }
                    OnComplete.Invoke(success);
                });
            }
            else
            {
                Debug.Log("Not in NewStoreManager");
                // The rank info is fetched again here, because _RankInfo is only set when
                // SetPlayableCharacter took the mount branch.
                RankInfo rankInfo = RankAndMissionsHandler.GetRankInfoForReward(reward);
                if (rankInfo._MountType != MountType.None)
                {
                    // Type and upgrade are copied into locals, which the purchase callback
                    // captures.
                    MountType mountType = rankInfo._MountType;
                    MountUpgradeType _MountUpgrade = rankInfo._MountUpgrade;
                    _NewStoreManager.PurchaseMount(mountType, _MountUpgrade, delegate(bool success)
                    {
                        if (success)
                        {
                            // The mount and its upgrade level are each unlocked twice, once in
                            // game state and once in the store.
                            MountsHandler.UnlockMount(mountType);
                            MountsHandler.UnlockMountInStore(mountType);
                            MountsHandler.UnlockMountUpgradeLevel(mountType, _MountUpgrade);
                            MountsHandler.UnlockMountUpgradeInStore(mountType, _MountUpgrade);

                            //GA Business Events Analytics start
                            GameAnalytics.NewDesignEvent("TryMe:TryMeOver:Purchase:" + reward.ToString().TrimForGA());
                            //GA Business Events Analytics end
                        }

                        OnComplete.Invoke(success);
                    });
                }
                else
                {
                    Debug.Log("RankInfo none");
                }

            }

        }

    }

    /// <summary>
    /// Only direct children are visited, and each button's name is logged before its interactable
    /// state is set.
    /// </summary>
    private void UpdateButtons(bool status)
    {
        foreach (Transform t in transform)
        {
            if (t.GetComponent<Button>() != null)
            {
                Debug.Log(t.GetComponent<Button>().gameObject.name);
                t.GetComponent<Button>().interactable = status;
            }
        }
    }
    void OnDestroy()
    {
        GameOverManager._Instance._NotifyButtonStatus -= UpdateButtons;
    }

    /// <summary>
    /// Linear search of the character table. A character with no entry keeps unit scale.
    /// </summary>
    public Vector3 GetScaleForCharacter(PlayableCharacter character)
    {
        for (int i = 0; i < _OffsetHolderForCharacter.Length; i++)
        {
            if (_OffsetHolderForCharacter[i]._Character == character)
            {
                return _OffsetHolderForCharacter[i]._Scale;
            }
        }
        return Vector3.one;
    }

    /// <summary>
    /// Linear search of the mount table. A mount with no entry keeps unit scale.
    /// </summary>
    public Vector3 GetScaleForMount(MountType mount)
    {
        for (int i = 0; i < _OffsetHolderForMounts.Length; i++)
        {
            if (_OffsetHolderForMounts[i]._Mount == mount)
            {
                return _OffsetHolderForMounts[i]._Scale;
            }
        }
        return Vector3.one;
    }

    /// <summary>
    /// A character with no entry is placed at the parent's origin.
    /// </summary>
    public Vector3 GetPositionForCharacter(PlayableCharacter character)
    {
        for (int i = 0; i < _OffsetHolderForCharacter.Length; i++)
        {
            if (_OffsetHolderForCharacter[i]._Character == character)
            {
                return _OffsetHolderForCharacter[i]._Position;
            }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// A mount with no entry is placed at the parent's origin.
    /// </summary>
    public Vector3 GetPositionForMount(MountType mount)
    {
        for (int i = 0; i < _OffsetHolderForMounts.Length; i++)
        {
            if (_OffsetHolderForMounts[i]._Mount == mount)
            {
                return _OffsetHolderForMounts[i]._Position;
            }
        }
        return Vector3.zero;
    }
  }
