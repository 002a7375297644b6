using UnityEngine;
using UnityEngine.UI;
public enum AddaChallengeType
{
	MillionZap,
	DodgeZap,
	CollectCoinZap,
	PotZap,
	CaptureFlag,
	CollectFlag,
	/// <summary>
	/// The panel's lookup uses _Challenge, so one entry per type; None normally has no entry.
	/// </summary>
	None
}
[CreateAssetMenu(fileName = "AddaMissionPanelConfiguration", menuName = "ScriptableObject/AddaMissionPanel", order = 1)]
public class AddaMissionPanelConfig : ScriptableObject {
	[System.Serializable]
	public class AddaChallengeMissionPanelConfig
    {
        public AddaChallengeType _Challenge;
        public string _MissionText;
        public Image _MissionImage;        
    }
}
