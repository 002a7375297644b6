/*
 * Serializable data for one rank: name, letters, reward, costs, trial display, and linked mount,
 * upgrade and character.
 */
using UnityEngine;

[System.Serializable]
public class RankInfo 
{
	public string _RankName;
	public string[] _Letters;
	public UnlockReward _Reward;
	public Sprite _UnlockedMountAfterCompletion;
	public int _Cost;
	public bool _ForTrial;
	public Sprite _SpriteForTrial;
	public string _TextForTrial;
	/// <summary>
	/// Defaults to 100 unless set in the Inspector.
	/// </summary>
	public int _CostforTrial = 100;

	/// <summary>
	/// Unity does not serialize delegates, so this is assigned from code.
	/// </summary>
	public System.Action OnUnlock;

	public MountType _MountType;
	public MountUpgradeType _MountUpgrade;
	public PlayableCharacter _PlayableCharacter;
}
