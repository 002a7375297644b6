/*
 * Holds references to the tutorial's UI pieces and provides helpers to toggle them. These cover
 * masked panels shown one at a time, the guiding finger, the completion popup, and a jump popup
 * whose OK button runs a callback set from outside. There is also a mock store screen filled from
 * MountsHandler, with a cost of FREE and a cloned mount animation. The MountsHandler and
 * RankUpScene references are found in Awake, so the store and rank-up helpers depend on Awake
 * having run.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class TutorialUIReferenceHandler : MonoBehaviour
{

    public GameObject _TutorialTextPanel;
    public GameObject _TutorialMissionTextPanel;
    public GameObject _TutorialFlipProgressbar;
    public GameObject _TutorialPlayerDiePopup;

    /// <summary>
    /// Indexed by ShowMaskedPanel, so the order in the inspector sets which step shows which panel.
    /// </summary>
    public GameObject[] _MaskedPanels; // sequential

    //track mission check panels
    public ItemCheckPanel _LaddooCheckPanel;
    public ItemCheckPanel _FlamesCheckPanel;

    // Jump tutorial popup and things

    public GameObject _JumpTutorialPopupPanel;
    public Button _JumpTutorialPopupUIButton;
    /// <summary>
    /// Set by outside code; while it is null, the OK button does nothing.
    /// </summary>
    public Action _OnJumpPopupOkayCallback;
    public Text _JumpTutorialTitleText ;


    public GameObject _TheFinger; //for touch , jump and reborn


    // tutorial complete 
    public GameObject _TutorialCompletePopup;


    // Replication of store screen

    public GameObject _GetThisOnTutorial;
    public GameObject _ShoppingScreenTV;
    public Text _ShoppingScreenTitle;
    public Text _ShoppingScreenDescription;
    public Text _ShoppingScreenCostText;

    MountsHandler _mountsHandlerRef ;
    RankUpScene _RankUp ;


    void Awake()
    {
        // FindObjectOfType returns the first active instance found, or null if there is none in
        // the scene.
        _mountsHandlerRef = FindObjectOfType<MountsHandler>();
        _RankUp = FindObjectOfType<RankUpScene>();
    }

    void Update() {
    }

    #region Button Event Calls

    public void OnJumpPopupOkayClicked() {
        if (_OnJumpPopupOkayCallback != null) {
            _OnJumpPopupOkayCallback();
        }
    }

    #endregion

    #region Mask Helpers

    public void ShowMaskedPanel(int val) {
        // An out-of-range index returns early and leaves the current panels untouched; with three
        // panels, 3 or -1 does nothing.
        if (val < 0 || val >= _MaskedPanels.Length) return;

        // Hiding every panel first leaves only the requested one visible.
        HideMaskedPanels();
        _MaskedPanels[val].SetActive(true);
    }

    public void HideMaskedPanels() {
        // Guards against an empty or unassigned array before looping.
        if (_MaskedPanels == null || _MaskedPanels.Length <= 0) return;

        foreach (var panel in _MaskedPanels) {
            panel.SetActive(false);
        }
    }

    #endregion
    #region Finger Helpers

    public void ShowFinger(bool state) {
        if (_TheFinger != null) {
            _TheFinger.SetActive(state);
        }
    }

    #endregion

    #region Tutuorial Complete Popup

    public void ShowTutorialCompletePopup(bool state) {
        if (_TutorialCompletePopup != null) {
            _TutorialCompletePopup.SetActive(state);
        }
    }

    #endregion

    #region Shop Screen Masking

    public void IntializeStoreScreenMask(MountType mount, MountUpgradeType mountUpgrade) {
        _ShoppingScreenTitle.text       = _mountsHandlerRef.GetNameForMountType(mount, mountUpgrade);
        _ShoppingScreenDescription.text = _mountsHandlerRef.GetAttributeForItem(mount, mountUpgrade);
        // The tutorial store always shows the cost as FREE, whatever the mount.
        _ShoppingScreenCostText.text    = "FREE" ;
    }

    public void AddMountAnimationToTV(MountType mt, MountUpgradeType mut) {
        GameObject g = _mountsHandlerRef.GetPuppetAnimationForItem(mt, mut);

        // Removes earlier clones; Unity's Destroy acts at the end of the frame, so old and new
        // clones share the TV until then.
        foreach (Transform child in _ShoppingScreenTV.transform) {
            GameObject.Destroy(child.gameObject);
        }

        // The clone is created at the origin and then reparented, so the localPosition and
        // localScale set afterwards are relative to the TV: one unit down, at 0.8 size.
        Transform clonedAnim         = GameObject.Instantiate(g.transform, Vector3.zero, Quaternion.identity) as Transform;
        clonedAnim.parent            = _ShoppingScreenTV.transform;
        clonedAnim.localPosition     = Vector3.down;
        clonedAnim.localScale        = 0.8f * Vector3.one;

        Puppet2D_GlobalControl gCtrl = clonedAnim.GetComponent<Puppet2D_GlobalControl>();
        if (gCtrl != null) {
            // Moves the puppet onto the bobbleUI sorting layer so it draws with the UI.
            Puppet2DHelper.SetSortingLayer(gCtrl, "bobbleUI");
        }

        // With no upgrade, the base mount animation is left as it is.
        if (mut == MountUpgradeType.None) return ;

        MountUpgradeReferenceHandler upgradeRefHandler = clonedAnim.GetComponent<MountUpgradeReferenceHandler>();
        if (upgradeRefHandler != null) {
            // Turns on every object listed for the chosen upgrade; a null or empty list changes
            // nothing.
            GameObject[] upgrades = upgradeRefHandler.GetUpgradeReferencesFor(mut);
            if (upgrades != null && upgrades.Length > 0) {
                foreach (var u in upgrades) {
                    u.SetActive(true);
                }
            }
        }

    }

    /// <summary>
    /// Copies the anchors and anchored position of the rank-up scene's button, so the tutorial's
    /// copy sits in the same place.
    /// </summary>
    public void UpdateRankUpGetThisButton() {
        RectTransform tutRank = _GetThisOnTutorial.GetComponent<RectTransform>();
        RectTransform rank = _RankUp._GetThis.GetComponent<RectTransform>();

        tutRank.anchorMax = rank.anchorMax;
        tutRank.anchorMin = rank.anchorMin;
        tutRank.anchoredPosition = rank.anchoredPosition;
    }

    #endregion
    
}
