/*
 * Buys the item behind an unlock reward. If the store manager maps the reward to a playable
 * character, that character is bought; otherwise the mount named by the reward's rank info is
 * bought. After a successful character purchase the character is marked available and selected.
 * After a successful mount purchase the mount and its upgrade level are unlocked in game state and
 * in the store. A failed purchase, a NONE reward, or a rank info without a mount leads to nothing
 * further.
 */
using UnityEngine;

public class TryMeOverHandler : MonoBehaviour
{
    public GameObject _IAPNotificationPrefab;

    private CharacterSwitcher _CharacterSwitcher;
    private GameObject _PuppetAnimation;
    private NewStoreManager _NewStoreManager;
    private float _Cost;
    private TryMe _TryMe;

    void Awake()
    {
        _CharacterSwitcher = FindObjectOfType<CharacterSwitcher>();
        _NewStoreManager = FindObjectOfType<NewStoreManager>();
    }

    public void OnTryMeOverClick(UnlockReward reward)
    {
        Debug.LogWarning("Reward info : " + reward);
        // A NONE reward does nothing and logs nothing beyond the line above.
        if (reward != UnlockReward.NONE)
        {

            PlayableCharacter _PlayableCharacter = PlayableCharacter.NONE;
            RankInfo _RankInfo = null;

            // The assignment inside the condition stores the store's character in the local, which
            // the purchase callback then captures.
            if ((_PlayableCharacter = _NewStoreManager.GetPlayableCharacterForReward(reward)) != PlayableCharacter.NONE)
            {
                Debug.Log("In NewStoreManager");
                _NewStoreManager.PurchasePlayableCharacter(_PlayableCharacter, (success) =>
                {
                    if (success)
                    {
                        NewStoreManager.ReportSessB4Switch();
                        NewStoreManager.SetPlayableCharacterStatus(_PlayableCharacter, PlayableCharacterStatus.AVAILABLE_UNSELECTED);
                        _CharacterSwitcher.SelectCharacter(_PlayableCharacter, true);
                    }
                });
            }
            else
            {
                Debug.Log("Not in NewStoreManager");
                _RankInfo = RankAndMissionsHandler.GetRankInfoForReward(reward);
                if (_RankInfo._MountType != MountType.None)
                {
                    // Type and upgrade are copied into locals for the callback to capture.
                    MountType _MountType = _RankInfo._MountType;
                    MountUpgradeType _MountUpgrade = _RankInfo._MountUpgrade;
                    _NewStoreManager.PurchaseMount(_MountType, _MountUpgrade, (success) =>
                    {
                        if (success)
                        {
                            MountsHandler.UnlockMount(_MountType);
                            MountsHandler.UnlockMountInStore(_MountType);
                            MountsHandler.UnlockMountUpgradeLevel(_MountType, _MountUpgrade);
                            MountsHandler.UnlockMountUpgradeInStore(_MountType, _MountUpgrade);
                        }
                    });
                }
                else
                {
                    Debug.Log("RankInfo none");
                }

            }

        }

    }
}
