using UnityEngine;
using UnityEngine.Events;

public class StumblesOnObstacles : MonoBehaviour
{
	public float _IncorrectLandingForwardSpeed;
	public float _IncorrectLandingDuration;
	private float _IncorrectLandingDurationRemaining;
	public float _RockHitStumbleForwardSpeed;
	public float _RockHitStumbleImpulse;
	public float _RockHitStumbleGravity;
	public float _StumbleRotationSpeed;

	private delegate void ContinueStumblingType(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV);
	private ContinueStumblingType _ContinueStumblingInternal;
	public DoneStumbling _DoneStumblingHandler = null; // What to do when we're done stumbling. 

	public delegate void DoneStumbling(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV, Vector3 hitPos, Vector3 hitNorm);

    private ITerrainMoverHelper _Helper;
	private UnityEngine.Events.UnityAction _OnDone;

	/**
	* We need to get the GameObject _BheemSpriteGO, which is Bheem's graphic. Because
	* we need to rotate Bheem when he stumbles on an obstacle, but we do not want to 
	* mix the two rotations (the rotations for climbing terrain, and for stumbling
	* on obstacles) together.
	* We also need to get the CharacterSwitcher, because we'll need to rotate one of its
	* children.
	*
	*/
	public GameObject _BheemSpriteGO;
	public CharacterSwitcher _CharacterSwitcherRef;

	/**
	* Need reference to the FliesInAir script so we can call the GetInAirRotateAroundPoint()
	* function.
	*/
	public FliesInAir _FliesInAirRef;

    void Awake()
    {
		_CharacterSwitcherRef = GetComponent<CharacterSwitcher>();
		_FliesInAirRef = GetComponent<FliesInAir>();
    }

    void Start()
    {
		_Helper = FindObjectOfType<GameTerrainHandler>();
    }

    void Update ()
    {
	}

	private void ContinueStumblingForRockHit(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV)
	{
		// Gravity is added before moving, so this step already uses the updated velocity.
		curV += _RockHitStumbleGravity * dT * Vector3.down;

		var nextPos = pos + dT * curV;

		RotatePlayerForStumble(-_StumbleRotationSpeed * dT);

		Vector3 hitPos = Vector3.zero, hitNorm = Vector3.zero;
		// Casting upward from the next position finds ground only once the character has dropped
		// to or below the surface, which ends the fall.
		var hitUp = _Helper.RaycastForMover  (nextPos, Vector3.up, ref hitPos, ref hitNorm);

		/* if we hit the ground */
		if (hitUp)
		{
			RestorePlayerAfterStumble();

			/* inform the Exit that called us */
			_OnDone();
			// Cleared after the call so the next stumble must supply its own callback.
			_OnDone = null;

			// pos is still the pre-step position, and the hit data is passed on so the next
			// handler can settle the character on the ground.
			_DoneStumblingHandler(dT, ref pos, ref upDir, ref curV, hitPos, hitNorm);
			return;
		}

		pos = nextPos;
		upDir = hitNorm;
	}

	private void RotatePlayerForStumble(float angle)
	{
		/** if not a puppet, then exit this method */
		if (!_CharacterSwitcherRef.IsPuppetAnimation())
		{
		    return;
		}

		/**
		* Get a reference to the currently selected Character's Holder parent.
		* Rotate this object (the Holder parent) instead of the the puppet (original)
		* character object, because when we rotate the character directly, it's
		* pivot position becomes inaccurate after rotation.
		*/
		var holder = _CharacterSwitcherRef.GetCurrentCharacterHolder();
		if (holder == null)
		{
		    return;
		}

		/** this point is already relative to the Holder object */
		var p = _FliesInAirRef.GetInAirRotateAroundPoint();

		/** Simulate Rotation around the ready-stance position of Bheem's feet */
		holder.localPosition += holder.up * p.y;
		// Order matters. Shifting along the old up, turning, then shifting back along the new up
		// turns the holder about the point p.y up from its origin. With p.y = 0.5 and a 90° turn,
		// the holder moves 0.5 up and 0.5 sideways, so that point stays put.
		holder.up = Quaternion.AngleAxis(angle, Vector3.forward) * holder.up;
		holder.localPosition -= holder.up * p.y;
	}

	/**
	* This method will be used to simply reset the rotation done to position when
	* hitting a rock.
	*/
	private void RestorePlayerAfterStumble()
	{
		/** if not a puppet, then exit this method */
		if (!_CharacterSwitcherRef.IsPuppetAnimation())
		{
		    return;
		}

		/**
		* Get a reference to the currently selected Character's Holder parent.
		* Rotate this object (the Holder parent) instead of the the puppet (original)
		* character object, because when we rotate the character directly, it's
		* pivot position becomes inaccurate after rotation.
		*/
		var holder = _CharacterSwitcherRef.GetCurrentCharacterHolder();
		if (holder == null)
		{
		    return;
		}

		// Only the offset is undone here. The holder keeps its tilt until
		// RestorePlayerRotationAfterStumble sets its up back.
		holder.localPosition = Vector3.zero;
	}

	/** Resets the holder's tilt when the game-over screen shows (GameOverManager.ShowGameOverScreen, through PlayerController.ResetPlayerOrientationAfterFall). */
	public void RestorePlayerRotationAfterStumble()
	{
		if (!_CharacterSwitcherRef.IsPuppetAnimation())
		{
		    return;
		}

		var holder = _CharacterSwitcherRef.GetCurrentCharacterHolder();
		if (holder == null)
		{
		    return;
		}

		holder.up = Vector3.up;
	}



	private void ContinueStumblingForIncorrectLanding(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV)
	{
		var nextPos = pos + dT * curV;

		Vector3 hitPos  = Vector3.zero, 
		        hitNorm = Vector3.zero;
		var hit = _Helper.RaycastForMover(nextPos, upDir, ref hitPos, ref hitNorm);
		if (!hit)
		{
			// Casting both ways along upDir finds the ground whether the next position lies above
			// or below it.
			hit = _Helper.RaycastForMover(nextPos, -upDir, ref hitPos, ref hitNorm);
		}

		_IncorrectLandingDurationRemaining -= dT;
		// The stumble ends only once the remainder goes negative. With duration 0.5 and dT 0.25
		// that happens on the third step, since 0 still continues.
		if (_IncorrectLandingDurationRemaining >= 0)
		{
		    // continuing resting
		} 
		else
		{
			/* reset */
			_BheemSpriteGO.transform.localRotation = Quaternion.identity;

			/* inform the Exit that called us */
			_OnDone();
			_OnDone = null;

			_DoneStumblingHandler(dT, ref pos, ref upDir, ref curV, hitPos, hitNorm);
			return;
		}
		pos = hitPos;
		upDir = hitNorm;
	}

	/** A rock knocks the player up and slows him down; onDone runs once he is back on the ground. */
	public void PrepForStumbleOnRockHit(ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV, UnityAction onDone)
	{
		_OnDone = onDone;
		_ContinueStumblingInternal = ContinueStumblingForRockHit;
		curV = _RockHitStumbleForwardSpeed * upDir.HardRight() + _RockHitStumbleImpulse * upDir;
	}

	public void ContinueStumbling (float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV)
	{
		_ContinueStumblingInternal(dT, ref pos, ref upDir, ref curV);
	}
}
