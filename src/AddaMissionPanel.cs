/*
 * Shows a mission banner for a challenge type. It fills the text and image from the matching
 * config entry, slides the panel in, waits _StayTime, slides it out and deactivates it. Awake
 * picks the Start and Finish transitions from this object's UITransition components, and Show
 * relies on both.
 */
using System;
using PelviVex.Core.UI;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UITransition))]
public class AddaMissionPanel : MonoBehaviour
{
    #region Serialized Fields
    [SerializeField] AddaMissionPanelConfig.AddaChallengeMissionPanelConfig[] _ChallengeConfig;

    [SerializeField] Text _MissionPanelText;
    [SerializeField] float _StayTime;
    #endregion
    #region Variables
    private UITransition _SlideIn;
    private UITransition _SlideOut;
    #endregion

    #region Unity Callbacks
    void Awake()
    {
        var transitions = GetComponents<UITransition>();
        _SlideIn = UITransition.FindTransitionOfType(TransitionType.Start, transitions);
        _SlideOut = UITransition.FindTransitionOfType(TransitionType.Finish, transitions);
    }
    #endregion 

    public void Show(AddaChallengeType type)
    {
        ResetAll();
        // Takes the first entry whose _Challenge matches. With no match the index is -1, so the
        // text stays "Unknown Mission Type" and every image stays disabled.
        int index = Array.FindIndex(_ChallengeConfig, x => { if (x._Challenge == type) return true; else return false;});
        if (index >= 0)
        {
            var config = _ChallengeConfig[index];
            _MissionPanelText.text = config._MissionText;
            config._MissionImage.enabled = true;
        }
        _SlideIn.StartTransition(() => {
            this.RunLater(_StayTime, ()=>
            {
                _SlideOut.StartTransition(()=>{ gameObject.SetActive(false); });
            });
        });
    }

    #region Private Methods
    /// <summary>
    /// Clears whatever the previous show set, so only the matching image ends up enabled.
    /// </summary>
    void ResetAll()
    {
        _MissionPanelText.text = "Unknown Mission Type";
        foreach (var c in _ChallengeConfig)
        {
            c._MissionImage.enabled = false;
        }
    }
    #endregion
}
