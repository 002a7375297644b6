/*
 * Sets a flag once per enable when the player's virtual x passes the parent spawnable object's,
 * unless that object is on shadow terrain.
 */
using UnityEngine;

public class TempleEffect : MonoBehaviour 
{
    SpawnableObject _Self;
    bool _Played = false;
    void Awake () 
    {
        _Self = transform.GetComponentInParent<SpawnableObject>();
    }
    void OnEnable()
    {
        _Played = false;
    }
    void Start ()
    {
        
    }
    void Update()
    {
        if(PlayerUtil.VirtualPosition().x > _Self.GetVirtualPosition().x && !_Self._onShadowTerrain && !_Played)
        {
            _Played = true;
        }
    }
}
