/*
 * Places a pooled spawn on the terrain wave and resets it when it is reused. SetHandler links it
 * to the handler whose terrain wave answers snap queries, so snapping and conforming need a
 * handler first. Awake records the children's local positions, the scale and the up vector, and
 * OnEnable restores the children and the scale. Update pins the world z every frame to the value
 * that SetPosition or SetVirtualPosition last chose.
 */
using UnityEngine;

public class SpawnableObject : MonoBehaviour, IMovabaleObject {

	public SpawnableObjectType _Type;						// The type of this Spawnable Object
    public int _PoolSize = 8;
    public bool _SnapToTerrain = true;
    public bool _SpawnOnTerrain = true;
    public bool _OrientToTerrain = true;
    public bool _SpawnOnStraights = true;
    public bool _Conform;
    public bool _OrientOnConform;
    public bool _SpawnOnSlopes;
    public float _ShadowScale = 1f;
	public string _ExtraSettings = string.Empty;
    public bool IsPossibleMilestone { get; set; }


    public System.Action _OnInitialized; // Subscribed by PlatformObject. Will notify when the object is properlly positioned and oriented on the terrain

    /// <summary>
    /// Reapplied as world z in every Update. SetPosition resets it to 5, and SetVirtualPosition
    /// copies the z it is given.
    /// </summary>
    private float _zValue = 5f;	// The z-position(b/w 0 and 15)that each game object is supposed to be at
	private Vector3 _virtualPosition;		// Virtual position
    private SpawnableObjectHandler _handler;	// A reference back to our handler
    /// <summary>
    /// Indexed by child order, so it lines up only while the children's count and order match those
    /// seen in Awake.
    /// </summary>
    private Vector3[] _inititalChildPositions;  // Initial child positions to be used if the object is off the terrain
    Vector3 _initialUp;
    Vector3 _initialScale = Vector3.one;

    public bool _onShadowTerrain;
    
    /// <summary>
    /// Climbs to the topmost transform and returns its SpawnableObject, or null when the root has
    /// none; a component on an intermediate parent is not found.
    /// </summary>
    public static SpawnableObject FindRootSpawnabaleObject(Transform t)
    {
        Transform rootTransform = t;
        while (rootTransform.parent != null)
        {	// Climb all the way up to the root spawnableObject
            rootTransform = rootTransform.parent;
        }

        SpawnableObject spawnableObject = rootTransform.GetComponent<SpawnableObject>();

        return spawnableObject;

    }
    void Awake()
    {
        _zValue = 5f;
        GetInitialChildPositions();
        _initialScale = transform.localScale;
        _initialUp = transform.up;
    }

    void GetInitialChildPositions()
    {
        if (transform.childCount <= 0)
            return;

        _inititalChildPositions = new Vector3[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            _inititalChildPositions[i] = transform.GetChild(i).localPosition;
        }
    }

    void RestoreInitialChildPositions()
    {
        if (transform.childCount <= 0 || _inititalChildPositions==null)
            return;

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).localPosition = _inititalChildPositions[i];
        }
    }
    void OnEnable()
	{
        // Objects without children return here, so they also skip the shadow-flag and scale reset
        // below.
        if (transform.childCount <= 0)
            return;
        foreach (Transform child in transform )
        {
            child.gameObject.SetActive(true);
        }

        RestoreInitialChildPositions();
        _onShadowTerrain = false;
        transform.localScale = _initialScale;
	}

	void Update()
	{
		Vector3 pos = transform.position;
		pos.z = _zValue;
		this.transform.position = pos;
	}

    public void Remove()
    {
        if(_handler != null)
        {
            _handler.RemoveSpawnableObject(this);
        }
    }

    // Set the position
    public void SetPosition(Vector3 pos)
    {
        _zValue = 5F;
        transform.position = pos;
        _virtualPosition = pos;
        // Without a handler, the object stays at the raw position with no snapping. A failed wave
        // lookup also keeps the raw position, but children still conform when _Conform is set.
        if (_handler != null)
        {
            Vector3 snapPos;
            Vector3 snapNorm;
            if (_handler.GetTerrainHandler().GetWave().GetPosAndNormal(pos, out snapPos, out snapNorm))
            {
                if (_SnapToTerrain)
                {
                    transform.position = _virtualPosition = snapPos;
                }
                if (_OrientToTerrain)
                {
                    transform.up = snapNorm;
                }
            }

            if (_Conform)
            {
                ConformToTerrain();
            }
        }
    }

    public void RestoreOrientation()
    {
        transform.up = _initialUp;
    }

    /// <summary>
    /// Dereferences the handler without a check, so SetHandler must come first.
    /// </summary>
    public bool GetSnapPosAndNormal(Vector3 pos, out Vector3 snapPos, out Vector3 snapNorm)
    {
        if (_handler.GetTerrainHandler().GetWave().GetPosAndNormal(pos, out snapPos, out snapNorm))
        {
            return true;
        }
        return false;
    }

    public void SetVirtualPosition( Vector3 pos)
	{
		_virtualPosition = pos;
        transform.position = _virtualPosition;
        _zValue = pos.z;
    }

    public void ForceSetOrientation(Vector3 up)
    {
        transform.up = up;
    }

    public Vector3 RawVirtualPosition
    {
        get { return _virtualPosition; }
        set { _virtualPosition = value; }
    }

    void ConformToTerrain()
    {
        // Starting from the saved layout keeps repeated calls from compounding earlier offsets.
        RestoreInitialChildPositions();
        
        Vector3 lastSnappedChildPos = Vector3.zero;
        Vector3 lastSnappedChildUp = Vector3.up;
        foreach (Transform child in transform)
        {
            Vector3 childPos = child.position;
            Vector3 childSnapPos;
            Vector3 childSnapNorm;

           
            if (_handler.GetTerrainHandler().GetWave().GetPosAndNormal(childPos, out childSnapPos, out childSnapNorm))
            {

                Vector3 snappedWorldPos;
                if (_OrientOnConform)
                {
                    var newUp = childSnapNorm;
                    child.up = newUp;
                    lastSnappedChildUp = newUp;
                }
                else
                {
                    child.up = Vector3.up;
                }

                // Keeps the child's height above the surface along the normal; snapPos (3, 2, 0),
                // normal (0, 1, 0) and local y 0.5 give (3, 2.5, 0).
                snappedWorldPos = childSnapPos + childSnapNorm * child.localPosition.y;
                child.position = snappedWorldPos;
                lastSnappedChildPos = snappedWorldPos;

            }
            else
            {
                // A child off the wave copies the last snapped child. Before any child has
                // snapped, that fallback is the world origin, pointing straight up.
                child.position = lastSnappedChildPos;
                if (_OrientOnConform)
                {
                    child.up = lastSnappedChildUp;
                }
                else
                {
                    child.up = Vector3.up;
                }

            }
               
        }
    }

    /// <summary>
    /// Called once positioning is done, so subscribers run after the object is placed and oriented.
    /// </summary>
    public void Initialized()
    {
        if (_OnInitialized != null)
        {
            _OnInitialized();
        }
    }

	public Vector3 GetVirtualPosition()
	{
		return _virtualPosition;
	}

    public Transform GetTransform()
    {
        return transform;
    }

	public void SetHandler(SpawnableObjectHandler handler)
	{
		_handler = handler;
	}

    public SpawnableObjectHandler GetHandler()
	{
		return _handler;
	}

    //do not appear
    public void SetOnShadowTerrain(bool val)
    {
        _onShadowTerrain = val;
    }

    public bool IsOnShadowTerrain()
    {
        return _onShadowTerrain;
    }
    
}
