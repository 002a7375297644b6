/*
 * Looks up scale and position offsets for characters and mounts in arrays filled in the inspector.
 * Each lookup is a linear search where the first matching entry wins. When nothing matches, scale
 * defaults to one and position to zero.
 */
using UnityEngine;

public class TryMePositionScaleHandler: MonoBehaviour {

    public PlayableCharacterMissionHelper[] _OffsetHolderForCharacter;
    public MountMissionHelper[] _OffsetHolderForMounts;

    public Vector3 GetScaleForCharacter(PlayableCharacter character){
        for(int i = 0 ; i < _OffsetHolderForCharacter.Length ; ++i){
            if(_OffsetHolderForCharacter[i]._Character == character){
                return _OffsetHolderForCharacter[i]._Scale;
            }
        }
        // Vector3.one leaves an unlisted character at its natural size.
        return Vector3.one ;
    }

    public Vector3 GetScaleForMount(MountType mount){
        for(int i = 0 ; i < _OffsetHolderForMounts.Length ; ++i){
            if(_OffsetHolderForMounts[i]._Mount == mount){
                return _OffsetHolderForMounts[i]._Scale;
            }
        }
        // An unlisted mount also keeps its natural size.
        return Vector3.one ;
    }

    public Vector3 GetPositionForCharacter(PlayableCharacter character){
        for(int i = 0 ; i < _OffsetHolderForCharacter.Length ; ++i){
            if(_OffsetHolderForCharacter[i]._Character == character){
                return _OffsetHolderForCharacter[i]._Position;
            }
        }
        // Vector3.zero applies no position offset to an unlisted character.
        return Vector3.zero ;
    }

    public Vector3 GetPositionForMount(MountType mount){
        for(int i = 0 ; i < _OffsetHolderForMounts.Length ; ++i){
            if(_OffsetHolderForMounts[i]._Mount == mount){
                return _OffsetHolderForMounts[i]._Position;
            }
        }
        return Vector3.zero ;
    }
}
