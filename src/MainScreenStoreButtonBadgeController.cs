/*
 * Shows a count badge on the store button, made up of characters pending purchase plus mount
 * unlock values. The badge is hidden when the count is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainScreenStoreButtonBadgeController : MonoBehaviour {
    public GameObject _BadgeRoot;

    /// <summary>
    /// OnEnable runs before Start on the first activation, so the badge is first set up in Start
    /// and then refreshed on every later enable.
    /// </summary>
    bool isReady = false;

    void SetupBadge() {
        int count = MyCount();

        if (count == 0) {
            _BadgeRoot.SetActive(false);
        } else {
            _BadgeRoot.SetActive(true);
            _BadgeRoot.GetComponentInChildren<Text>().text = count.ToString();
        }
    }

    void OnEnable() {
        if (!isReady) return;

        SetupBadge();
    }

    void Start() {
        isReady = true;
        SetupBadge();
    }

    int MyCount() {
        int count = 0;

        // The loop starts at 1, so the character with enum value 0 is never counted; NumberOfTypes
        // itself is excluded.
        for (int i = 1;
            i < (int)PlayableCharacter.NumberOfTypes;
            i++) {
            if (NewStoreManager.IsPlayableCharacterPendingPurchase((PlayableCharacter)i)) {
                count++;
            }
        }

        // The unlock statuses of eight mount and upgrade pairs are added as numbers. For example,
        // two pending characters plus a 1 from one pair gives a badge of 3.
        count += MountsHandler.GetStoreUnlockStatusFor(MountType.Dog, MountUpgradeType.None);
        count += MountsHandler.GetStoreUnlockStatusFor(MountType.Dog, MountUpgradeType.Shield);
        count += MountsHandler.GetStoreUnlockStatusFor(MountType.Rickshaw, MountUpgradeType.None);
        count += MountsHandler.GetStoreUnlockStatusFor(MountType.Rickshaw, MountUpgradeType.Shield);
        count += MountsHandler.GetStoreUnlockStatusFor(MountType.Buffalo, MountUpgradeType.None);
        count += MountsHandler.GetStoreUnlockStatusFor(MountType.Buffalo, MountUpgradeType.Shield);
        count += MountsHandler.GetStoreUnlockStatusFor(MountType.Elephant, MountUpgradeType.None);
        count += MountsHandler.GetStoreUnlockStatusFor(MountType.Elephant, MountUpgradeType.Shield);

        return count;
    }
}
