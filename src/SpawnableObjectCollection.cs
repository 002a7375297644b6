/*
 * Acts as a collectible: enabling it shows its renderers and collider. A 2D trigger from an object
 * tagged Player hides both and raises _OnCollectEvent through SimpleEventManager.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class SpawnableObjectCollection : MonoBehaviour
{
    public Renderer[] _Renderers;

    Collider2D _Collider;

    public GameEvents _OnCollectEvent;

    void Awake()
    {
        _Collider = GetComponent<Collider2D>();
    }

    void OnEnable()
    {
        ToggleRenderers(true);
        ToggleCollider(true);

    }

    void ToggleRenderers(bool state)
    {
        // _Renderers must be assigned, because a foreach over a null array throws.
        foreach (var r in _Renderers)
        {
            r.enabled = state;
        }
    }

    void ToggleCollider(bool state)
    {
        if(_Collider!=null)
            _Collider.enabled = state;
    }

    void OnTriggerEnter2D(Collider2D _coll)
    {
        if (_coll.tag == "Player")
        {
            // Turning off the collider stops later trigger contacts from collecting it again until
            // OnEnable turns it back on.
            ToggleCollider(false);
            ToggleRenderers(false);
            SimpleEventManager.NotifyEvent(_OnCollectEvent);
        }
    }

}
