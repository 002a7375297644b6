using UnityEngine;
using UnityEngine.UI;
#if DUPLICATE_TYPE // built once, from AddaChallengeType.cs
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
#endif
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
