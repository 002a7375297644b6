/*
 * Drives an enemy launcher that slides in from the right edge of the screen, aims at one
 * registered target and fires projectiles that fall under gravity while drifting with the player's
 * speed. A single instance is stored in a static field, and static methods let other code activate
 * it, register targets and read projectile speeds. Each frame Update calls the current state
 * delegate, and SwitchState swaps that delegate and runs it once with init true, moving through
 * appear, fire and leave. Positions are kept in virtual space, derived each frame from a fixed
 * screen anchor through the camera, then converted back to world space for the transform.
 */
using UnityEngine;

public class ProjectileLauncher : MonoBehaviour
{
	public GameObject _ProjectileRef;
	public Transform _MuzzleRef;
	public SpawnableObjectType _ProjectileTargetType;

	public float _Gravity = 5.0f;
	public float _DefaultXSpeed = -5.0f;
	public float _DistFromPlayer = 140.0f;
	public float _DistFromGround = 60.0f;
	public float _ScreenOffsetFromRight = 80.0f;
	public float _OffScreenXDistance = 60.0f;
	public float _MoveInOutSpeed = 10.0f;
	public float _CameraScaleFactor = 1.0f;
	
	public Animator _AnimatorRef;

	private SpawnableObjectType _projectileType;
	private SpawnableObjectHandler _handler;
	private bool _readyToFire;
	private Vector3 _initPos;
	private Vector3 _initScreenPos;
	private Vector3 _virtualPosition;
	private Vector3 _virtualDestinationPosition;

	private CameraZoom _CameraZoomRef;

	private float _XSpeed;
	/// <summary>
	/// Shared by the whole class: SetTarget keeps the closest candidate, and it is cleared after a
	/// shot, when the target falls behind the muzzle, or on reset.
	/// </summary>
	private static LauncherObjectTarget _curTarget;
	/// <summary>
	/// Set in Awake; the static methods that read it without a null check need Awake to have run
	/// first.
	/// </summary>
	static ProjectileLauncher _instance = null;
    private System.Action<bool> _curState;
    private Vector3 _initScale;

    public ShooterDifficultyLevel[] _Levels;

    public Camera _GameCamera;

    float _dispX;

    Vector3 _targetPosition;

    /// <summary>
    /// The muzzle's world offset from the launcher is added to the virtual position of the fixed
    /// screen anchor, not to _virtualPosition, so the slide-in offset _dispX is not part of the
    /// result.
    /// </summary>
    public static Vector3 GetLauncherMuzzlePos()
	{
		Vector3 actualPos = _instance._MuzzleRef.position - _instance.transform.position;	// clean the position
		actualPos.x += _instance.GetVirtualXPosition();
		actualPos.y += _instance.GetVirtualYPosition();		// convert to virtual space pos
		
		actualPos.z = 0;
		return actualPos;
	}

	/// <summary>
	/// Readiness stays false until the appear slide ends and StateFire starts. SwitchState runs the
	/// first appear step before the object is enabled, so the launcher is already placed off screen
	/// when it shows.
	/// </summary>
	public static void Activate()
	{
		_instance._readyToFire = false;
		_instance.SwitchState(_instance.StateAppear);
		
		_instance.gameObject.SetActive(true);

        CBHAAnalyticsHandler.CurrentGS.ReportEnemyShown();
	}
	
	/// <summary>
	/// Starts the leave slide; the object disables itself once the slide reaches the off-screen
	/// distance.
	/// </summary>
	public static void DeActivate()
	{
		_instance.SwitchState(_instance.StateLeave);
		_instance._readyToFire = false;
	}

	public static float GetProjectileXSpeed()
	{
		if(_instance == null)
			return 0.0f;

		// Horizontal speed is the player's current x velocity plus the rank-based _XSpeed, e.g. a
		// player at 20 with _XSpeed -5 gives 15.
		return PlayerUtil.ThePlayerController()._CurVelocity.x + _instance._XSpeed;
	}

	public static float GetProjectileYSpeed()
	{
		if(_instance == null)
			return 0.0f;

		// Vertical speed is negative gravity, so _Gravity 5 gives -5.
		return -_instance._Gravity;
	}

	public static float GetCheckThreshold(float yPos)
	{
		return 0;
	}

	public static bool IsReadyToFire()
	{
		if(_instance == null)
			return false;

		return _instance._readyToFire;
	}
	
	/// <summary>
	/// Takes the new target only if it is no farther from the player than the current one, compared
	/// by squared distance to the player's position with z set to 0; a tie replaces the current
	/// target. The replaced target gets Reactivate. Returns whether targ was taken.
	/// </summary>
	public static bool SetTarget(LauncherObjectTarget targ)
	{
		if(_curTarget != null)
		{
			// return false is current target is closer
            Vector3 playerPos = PlayerUtil.ThePlayerController()._VirtualSpacePosition;
            playerPos.z = 0.0f;

			float a = (_curTarget.GetVirtualPosition() - playerPos).sqrMagnitude;
			float b = (targ.GetVirtualPosition() - playerPos).sqrMagnitude;
			
			if(b > a)
				return false;
			
			_curTarget.Reactivate();
		}
		_curTarget = targ;
		return true;
	}

	protected void Awake()
	{
		_instance = this;
		// The projectile prefab's spawn type is cached here for FireAt.
		_projectileType = _ProjectileRef.GetComponent<SpawnableObject>()._Type;
		_handler = FindObjectOfType<SpawnableObjectHandler>();
		_initPos = transform.position;
        _initScale = transform.localScale;

        ResetLauncher();

        // On each repeat play the launcher is reset and its x speed is read again from the current
        // rank.
        PlayLoop.OnRepeatPlay(()=>
        {
            ResetLauncher();

            _XSpeed = GetXSpeedFromRank();
        });
	}

    void AdjustScreenPosition()
    {
        // Only x is overridden, pinning the anchor a fixed number of pixels left of the right
        // edge, e.g. width 1920 and offset 80 give 1840; y and depth stay from the projected start
        // position.
        _initScreenPos.x = Screen.width - _ScreenOffsetFromRight;
    }

    protected void Start()
    {
        // The anchor is projected from the camera only when this callback runs; until then
        // _initScreenPos holds its zero default.
        this.OnThirdUpdate(()=>
            {
                _initScreenPos = _GameCamera.WorldToScreenPoint(_initPos);

                AdjustScreenPosition();
            });
    }

    /// <summary>
    /// The new state runs at once with init true; later frames call it from Update with init false.
    /// </summary>
    void SwitchState(System.Action<bool> nextState)
    {
        _curState = nextState;
        _curState(true);
    }

    #region States

    void StateAppear(bool init)
    {
        float x = GetVirtualXPosition();
        if (init)
        {
            // Starts _OffScreenXDistance to the right of the anchor, and each frame the offset
            // shrinks by the fraction _MoveInOutSpeed × DeltaTime, an exponential ease: with 60,
            // 10 and 0.016 the first step gives 50.4.
            _dispX = _OffScreenXDistance;
            _virtualPosition.x = x + _dispX;
            _virtualPosition.y = GetVirtualYPosition();
        }

        _dispX -= _dispX * _MoveInOutSpeed * GameManager.DeltaTime;

        // Within one unit counts as arrived: the arm flag is set and StateFire starts, and the
        // rest of this call still applies the position.
        if (Mathf.Abs(_dispX) <= 1f)   //arrived
        {
            _AnimatorRef.SetBool("Arm", true);
            SwitchState(StateFire);
        }
            
        _virtualPosition.x = x + _dispX;
        _virtualPosition.y = GetVirtualYPosition();

        UpdatePosition();
        UpdateScale();
    }
    void StateFire(bool init)
    {
        if (init)
        {
            // Only this state lets IsReadyToFire report true.
            _readyToFire = true;
        }
        _virtualPosition.x = GetVirtualXPosition();
        _virtualPosition.y = GetVirtualYPosition();

        if(_curTarget != null)
        {
            _targetPosition = _curTarget.GetVirtualPosition();

            Vector3 posDiff = _targetPosition - GetLauncherMuzzlePos();

            // A target at or left of the muzzle can no longer be reached and is dropped.
            if (posDiff.x <= 0)
            {
                _curTarget = null;
            }
            else if(posDiff.y < 0)
            {
                // Only targets below the muzzle are tested. Time is the vertical gap over the y
                // speed, and since that speed is negative the time is negative, e.g. gap 10 and
                // gravity 5 give -2; Mathf.Abs below drops the sign. With x speed 15 the drift is
                // 30, so a target 25 units ahead fires now.
                float time = (-posDiff.y) * 1f / GetProjectileYSpeed();
                float predictedDisplacmentX = GetProjectileXSpeed() * time;

                if (Mathf.Abs(predictedDisplacmentX) > Mathf.Abs(posDiff.x))
                {
                    // FireAt reads _curTarget, so it must run before the target is cleared on the
                    // next line.
                    FireAt(_targetPosition, _curTarget._MorphObjectType, _curTarget.ShouldFloat());

                    _curTarget = null;
                }
            }
        }

        UpdatePosition();
        UpdateScale();
    }
    void StateLeave(bool init)
    {
        float x = GetVirtualXPosition();
        if (init)
        {
            // Leaving starts from a small offset of 5 that grows by the same fraction each frame,
            // e.g. 5 becomes 5.8 with a factor of 0.16; the init call returns before any movement.
            _dispX = 5;
            _virtualPosition.x = x + _dispX;
            _virtualPosition.y = GetVirtualYPosition();
            
            _AnimatorRef.SetBool("Arm", false);

            return;
        }

        _dispX += _dispX * _MoveInOutSpeed * GameManager.DeltaTime;
        
        // Once the offset reaches the off-screen distance it is clamped and the object is
        // disabled, which stops Update.
        if (Mathf.Abs(_dispX) >= _OffScreenXDistance)
        {
            _dispX = _OffScreenXDistance;

            _instance.gameObject.SetActive(false);
        }

        _virtualPosition.x = x + _dispX;
        _virtualPosition.y = GetVirtualYPosition();

        UpdatePosition();
        UpdateScale();
    }
    #endregion

    /// <summary>
    /// Recomputed from the camera on each call, so the launcher follows camera movement.
    /// </summary>
    float GetVirtualYPosition()
    {
        Vector3 realPos = _GameCamera.ScreenToWorldPoint(_initScreenPos);	// get the inital pos from where the launcher will start

        return GameTerrainHandler.GetPositionInVirtualSpace(realPos).y;
    }

    float GetVirtualXPosition()
    {
        Vector3 realPos = _GameCamera.ScreenToWorldPoint(_initScreenPos);	// get the inital pos from where the launcher will start
        
        return GameTerrainHandler.GetPositionInVirtualSpace( realPos ).x;
    }

    void InitStates()
    {
        _curState = null;
    }

    void ResetLauncher()
    {
        transform.position = _initPos;
        gameObject.SetActive(false);
        
        _readyToFire = false;
        // Clearing the static target also drops any target left from the previous play.
        _curTarget = null;
    }

	public void FireProjectile()	// called in an animation
	{
		// Fires at the last aimed position without floating; it reads the morph type from
		// _curTarget.
		FireAt(_targetPosition, _curTarget._MorphObjectType, false);
		_curTarget = null;
	}

    float GetXSpeedFromRank()
    {
        int rank = RankAndMissionsHandler.GetCurrentRank();

        // Levels are scanned in order and the first whose _ValidTillRank is at least the current
        // rank wins, e.g. thresholds 5 and 10 with rank 7 pick the second. Above all thresholds,
        // or with no levels, _DefaultXSpeed is used. i starts at -1 and is pre-incremented, so the
        // loop visits 0 to Length-1.
        for (int i = -1; ++i < _Levels.Length; )
        {
            if (rank > _Levels[i]._ValidTillRank)
                continue;

            return _Levels[i]._XSpeed;
        }

        return _DefaultXSpeed;
    }

    void FireAt(Vector3 pos, SpawnableObjectType type, bool shouldFloat = false)
	{
		Vector3 muzzlePos = GetLauncherMuzzlePos();

        // The projectile is spawned through the shared handler at the muzzle's virtual position
        // and then set up with the current speeds and the target's morph data.
        SpawnableObject projectile = _handler.AddSpawnableObject(_projectileType, muzzlePos);
		LauncherProjectileObject projectileRef = projectile.GetComponentInChildren<LauncherProjectileObject>();
		
		projectileRef.SetSpeed(GetProjectileXSpeed(), GetProjectileYSpeed(), -_Gravity);
        
        projectileRef.SetTarget(pos);
        projectileRef.SetTargetSpawn(type, shouldFloat);
        // Callers clear _curTarget only after this returns, so the projectile receives the live
        // target.
        projectileRef.SetTargetObjectRef(_curTarget);

		_AnimatorRef.SetTrigger("Fire");
	}
	
	protected void Update()
	{
		// No state runs until Activate or DeActivate has switched one in.
		if (_curState == null)
			return;

        _curState(false);
    }

	void UpdatePosition()
	{
        Vector3 realPos = GameTerrainHandler.GetPositionInViewSpace(_virtualPosition);
        realPos.z = 0;
		transform.position = realPos;
	}

    void UpdateScale()
    {
        float multipier = _CameraScaleFactor;
        
        // The zoom instance is fetched lazily; on the frame it is fetched the plain
        // _CameraScaleFactor is used, and after that the multiplier is 1 + ZoomFactor × factor.
        if (_CameraZoomRef == null)
        {
            _CameraZoomRef = CameraZoom.GetInstance();
        }
        else
        {
            multipier = 1.0f + _CameraZoomRef.ZoomFactor * _CameraScaleFactor;
        }
        // Scale moves halfway to its target each frame, e.g. 1 toward 1.2 gives 1.1 and then 1.15.
        transform.localScale += (_initScale * multipier - transform.localScale) * 0.5f;
    }

    /// <summary>
    /// Hides the launcher and puts it back at its start position.
    /// </summary>
    public void MoveoutAnimationComplete()
    {
        gameObject.SetActive(false);
        transform.position = _initPos;
    }
}
