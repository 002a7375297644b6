/*
 * Holds one position vector, set in the inspector; it has no behaviour.
 */
using UnityEngine;

public class CharacterPosition : MonoBehaviour
{
    public Vector3 _Position;
    
}
