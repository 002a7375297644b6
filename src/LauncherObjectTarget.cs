/*
 * Marks itself for registration whenever it is enabled or reactivated, then offers itself to
 * ProjectileLauncher.SetTarget on each frame until that call accepts it. Awake sets the float flag
 * from the parent SpawnableObject's _SnapToTerrain.
 */
using UnityEngine;

public class LauncherObjectTarget : MonoBehaviour
{
    public SpawnableObjectType _MorphObjectType;

    int activeState = 0; // 0 - Inactive, 1 - set as target, 2 - already target
    SpawnableObject _spawnableObjectRef;
    bool _shouldFloat = false;

    void OnEnable()
    {
        activeState = 1;
    }

    public bool ShouldFloat()
    {
        return _shouldFloat;
    }

    void Awake()
    {
        _spawnableObjectRef = GetComponentInParent<SpawnableObject>();
        if (!_spawnableObjectRef._SnapToTerrain)
        {
            _shouldFloat = true;
        }
    }

    public Vector3 GetVirtualPosition()
    {
        return _spawnableObjectRef.RawVirtualPosition;
    }

    void Update()
    {
        if (activeState != 1) return;
        // A false result leaves the state at 1, so the offer is repeated next frame. A true result
        // moves to 2, which stops further offers until Reactivate or OnEnable.
        if (ProjectileLauncher.SetTarget(this))
        {
            activeState = 2;
        }
    }

    public void Reactivate()
    {
        activeState = 1;
    }

    public void Remove()
    {
        _spawnableObjectRef.Remove();
    }

}
