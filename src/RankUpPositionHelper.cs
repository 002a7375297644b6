/*
 * Holds hand-set position and scale offsets for rank-up display, per playable character and per
 * mount plus upgrade. The lookup methods scan the arrays linearly and return the first match, or a
 * default when none matches. TestCharacter previews the rank-up scene in debug builds using the
 * RankUpScene reference found in Start, so it relies on Start having run.
 */
using UnityEngine;

[System.Serializable]
public class PlayableCharacterOffsetHelper {
	public PlayableCharacter _Character;
	public Vector3 _Position;
	public Vector3 _Scale;
}

[System.Serializable]
public class MountsOffsetHelper {
	public MountType _Mount;
	public MountUpgradeType _Upgrade;
	public Vector3 _Position;
	public Vector3 _Scale;
}

public class RankUpPositionHelper : MonoBehaviour {

	public PlayableCharacter _TestCharacter; 
	public MountType _TestMount;

	RankUpScene _RankUpScene;

	public PlayableCharacterOffsetHelper[] _OffsetHolderForCharacter;

	public MountsOffsetHelper[] _OffsetHolderForMounts;

	// Use this for initialization
	void Start () {
		// TestCharacter uses this reference and assumes a RankUpScene exists in the scene.
		_RankUpScene = GameObject.FindObjectOfType<RankUpScene> ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public bool IsCharacterConfigured(PlayableCharacter character) {
		for(int i = 0; i < _OffsetHolderForCharacter.Length; i++) {
			if(_OffsetHolderForCharacter[i]._Character == character) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Matches on the mount only, while the position and scale getters also need a matching
	/// upgrade. A configured mount can therefore still get the default values for an upgrade with
	/// no entry.
	/// </summary>
	public bool IsMountsConfigured(MountType mount) {
		for(int i = 0; i < _OffsetHolderForMounts.Length; i++) {
			if(_OffsetHolderForMounts[i]._Mount == mount) {
				return true;
			}
		}
		return false;
	}

	public Vector3 GetScaleForCharacter(PlayableCharacter character) {
		for(int i = 0; i < _OffsetHolderForCharacter.Length; i++) {
			if(_OffsetHolderForCharacter[i]._Character == character) {
				return _OffsetHolderForCharacter[i]._Scale;
			}
		}
		// Unconfigured characters keep unit scale. For example, a missing entry gives (1,1,1), so
		// the model is left unchanged.
		return Vector3.one;
	}

	public Vector3 GetScaleForMount(MountType mount, MountUpgradeType upgrade) {
		for(int i = 0; i < _OffsetHolderForMounts.Length; i++) {
			if(_OffsetHolderForMounts[i]._Mount == mount && _OffsetHolderForMounts[i]._Upgrade == upgrade) {
				return _OffsetHolderForMounts[i]._Scale;
			}
		}
		return Vector3.one;
	}

	public Vector3 GetPositionForCharacter(PlayableCharacter character) {
		for(int i = 0; i < _OffsetHolderForCharacter.Length; i++) {
			if(_OffsetHolderForCharacter[i]._Character == character) {
				return _OffsetHolderForCharacter[i]._Position;
			}
		}
		// Position falls back to zero offset, unlike scale, which falls back to one.
		return Vector3.zero;
	}

	public Vector3 GetPositionForMount(MountType mount, MountUpgradeType upgrade) {
		for(int i = 0; i < _OffsetHolderForMounts.Length; i++) {
			if(_OffsetHolderForMounts[i]._Mount == mount && _OffsetHolderForMounts[i]._Upgrade == upgrade) {
				return _OffsetHolderForMounts[i]._Position;
			}
		}
		return Vector3.zero;
	}

	/// <summary>
	/// The test character takes precedence over the test mount. If both are NONE/None, or the build
	/// is not a debug build, nothing happens. The enum value is passed as an int, together with its
	/// type.
	/// </summary>
	public void TestCharacter() {
		if(Debug.isDebugBuild) {
			if(_TestCharacter != PlayableCharacter.NONE) {
				_RankUpScene.SetUnlockType(typeof(PlayableCharacter), (int)_TestCharacter);
				_RankUpScene.SetRankUpScene ();
			} else if(_TestMount != MountType.None) {
				_RankUpScene.SetUnlockType(typeof(MountType), (int)_TestMount);
				_RankUpScene.SetRankUpScene ();
			}
		}
	}
}
