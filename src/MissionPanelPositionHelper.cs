/*
 * Inspector-filled tables of position and scale for each playable character and each mount, looked
 * up by linear search. A lookup returns the first matching entry, so a later duplicate in an array
 * has no effect. Keys that are not listed fall back to Vector3.one for scale and Vector3.zero for
 * position. The IsConfigured methods let callers tell a real entry from these fallbacks.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PlayableCharacterMissionHelper {
    public PlayableCharacter _Character;
    public Vector3 _Position;
    public Vector3 _Scale;
}

[System.Serializable]
public class MountMissionHelper {
    public MountType _Mount;
    public Vector3 _Position;
    public Vector3 _Scale;
}

public class MissionPanelPositionHelper : MonoBehaviour {
    public PlayableCharacterMissionHelper[] _OffsetHolderForCharacter;
    public MountMissionHelper[] _OffsetHolderForMounts;

    void Start() {

    }

    void Update() {

    }

    /// <summary>
    /// Returns true when at least one entry has this character.
    /// </summary>
    public bool IsCharacterConfigured(PlayableCharacter character) {
        for (int i = 0; i < _OffsetHolderForCharacter.Length; i++) {
            if (_OffsetHolderForCharacter[i]._Character == character) {
                return true;
            }
        }
        return false;
    }

    public bool IsMountsConfigured(MountType mount) {
        for (int i = 0; i < _OffsetHolderForMounts.Length; i++) {
            if (_OffsetHolderForMounts[i]._Mount == mount) {
                return true;
            }
        }
        return false;
    }

    public Vector3 GetScaleForCharacter(PlayableCharacter character) {
        for (int i = 0; i < _OffsetHolderForCharacter.Length; i++) {
            if (_OffsetHolderForCharacter[i]._Character == character) {
                return _OffsetHolderForCharacter[i]._Scale;
            }
        }
        // Unit scale for an unlisted character leaves the object at its own size.
        return Vector3.one;
    }

    public Vector3 GetScaleForMount(MountType mount) {
        for (int i = 0; i < _OffsetHolderForMounts.Length; i++) {
            if (_OffsetHolderForMounts[i]._Mount == mount) {
                return _OffsetHolderForMounts[i]._Scale;
            }
        }
        return Vector3.one;
    }

    public Vector3 GetPositionForCharacter(PlayableCharacter character) {
        for (int i = 0; i < _OffsetHolderForCharacter.Length; i++) {
            if (_OffsetHolderForCharacter[i]._Character == character) {
                return _OffsetHolderForCharacter[i]._Position;
            }
        }
        // Zero for an unlisted character means no offset is applied.
        return Vector3.zero;
    }

    public Vector3 GetPositionForMount(MountType mount) {
        for (int i = 0; i < _OffsetHolderForMounts.Length; i++) {
            if (_OffsetHolderForMounts[i]._Mount == mount) {
                return _OffsetHolderForMounts[i]._Position;
            }
        }
        return Vector3.zero;
    }
}
