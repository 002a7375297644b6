/*
 * Moves its parent SpawnableObject each frame by fixed x and y speeds scaled by
 * GameManager.DeltaTime. Once the y position falls below the stored target's y, it asks the
 * object's handler to spawn the stored type at the target position. On the following Update it
 * removes itself and any linked target object. The speeds default to zero, so SetSpeed must run
 * before the object moves.
 */
using UnityEngine;

public class LauncherProjectileObject : MonoBehaviour
{
    SpawnableObjectType _MorphObjectType;
    SpawnableObject _spawnableObjectRef;
    float _xSpeed;
    float _ySpeed;
    bool _shouldFloat = false;
    bool _remove;

    Vector3 _targetPosition;
    LauncherObjectTarget _targObjRef;


    void Awake()
    {
        _spawnableObjectRef = GetComponentInParent<SpawnableObject>();
    }

    public void SetTarget(Vector3 pos)
    {
        _targetPosition = pos;
    }

    public void SetTargetSpawn(SpawnableObjectType type, bool shouldFloat = false)
    {
        _MorphObjectType = type;
        _shouldFloat = shouldFloat;
    }

    public void SetSpeed(float xspeed, float yspeed, float gravity)
    {
        _xSpeed = xspeed;
        _ySpeed = yspeed;
    }

    void OnEnable()
    {
        _remove = false;
    }

    public void SetTargetObjectRef(LauncherObjectTarget targRef)
    {
        _targObjRef = targRef;
    }

    void Update()
    {
        // Removal waits until the frame after the spawn. OnEnable clears the flag so that a
        // re-enabled object flies again.
        if (_remove)
        {
            _spawnableObjectRef.Remove();
            if (_targObjRef != null)
                _targObjRef.Remove();
            return;
        }
        var pos = _spawnableObjectRef.RawVirtualPosition;
        var deltaTime = GameManager.DeltaTime;
        pos.y += _ySpeed * deltaTime;
        pos.x += _xSpeed * deltaTime;

        _spawnableObjectRef.RawVirtualPosition = pos;

        // The test runs after the move, so the spawn happens on the first frame that ends below
        // the target. For example, with y=5, ySpeed=-10 and deltaTime=0.1, the position goes 4, 3,
        // and so on. If ySpeed is zero or positive and the object starts above the target, the
        // spawn never happens.
        if (pos.y < _targetPosition.y)
        {
            _spawnableObjectRef.GetHandler().AddSpawnableObject(_MorphObjectType, _targetPosition, x =>
            {
                // With the float option, this clears all four terrain flags on the new object and
                // restores its orientation.
                if (_shouldFloat)
                {
                    x._SpawnOnTerrain = false;
                    x._SnapToTerrain = false;
                    x._OrientToTerrain = false;
                    x._Conform = false;
                    x.RestoreOrientation();
                }
            });
            _remove = true;
        }
    }

}
