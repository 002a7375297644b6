/*
 * Looks up a per-character position and scale from an inspector-filled array of helper entries.
 * Each lookup scans the array in order and returns the first entry whose _Character matches. When
 * nothing matches, including when the array is empty, it returns a zero position or a unit scale.
 */
using UnityEngine;

public class DBobbblePositionHandler : MonoBehaviour
{
    public PlayableCharacterMissionHelper[] _OffsetHolderForCharacter;

    public Vector3 GetPositionForCharacter(PlayableCharacter character)
    {
        for (int i = 0; i < _OffsetHolderForCharacter.Length; i++)
        {
            if (_OffsetHolderForCharacter[i]._Character == character)
            {
                return _OffsetHolderForCharacter[i]._Position;
            }
        }
        // No matching entry gives a zero offset, which leaves the object where it is.
        return Vector3.zero;
    }
    
    public Vector3 GetScaleForCharacter(PlayableCharacter character)
    {
        for (int i = 0; i < _OffsetHolderForCharacter.Length; i++)
        {
            if (_OffsetHolderForCharacter[i]._Character == character)
            {
                return _OffsetHolderForCharacter[i]._Scale;
            }
        }
        // A unit scale is the neutral fallback, so unmatched characters keep their size.
        return Vector3.one;
    }
}
