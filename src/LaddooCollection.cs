/*
 * Collects a laddoo pickup when the player overlaps it, using a radius check in FixedUpdate
 * instead of the collider. Once the pickup is magnetised, it moves toward the player each frame.
 * On collection it hides its sprite, reports the hit to LaddooController and plays one of three
 * sounds. It also attaches a burst object from a pool shared by every instance. Update waits for
 * the burst's animation to finish, then returns the burst to the pool and deactivates the pickup.
 * OnEnable resets it for reuse.
 */
using UnityEngine;

public class LaddooCollection : MonoBehaviour
{
	/// <summary>
	/// Shared by all instances and built only once, from the _burstObjectRef of the first instance
	/// to wake.
	/// </summary>
	private static GameObjectPool _burstObjectPool;

	// Member vars.
	private LaddooController 	_LaddooController;
	private SpriteRenderer 		_renderer;
	public GameObject			_burstObjectRef;
	private GameObject			_burstObject;
	private Animator			_animatorRef;

	private PlayerMountController _playerMountControllerRef = null;
	private bool _lockedToMagnet = false;

	private float				_ColliderRadius;
	private Vector2				_ColliderOffset;
	private CircleCollider2D	_MyCollider;
	private LayerMask			_PlayerLayer;

	private static void InitializeBurstObjectPool (GameObject objRef)
	{
		if (_burstObjectPool != null)
		{
			return;
		}

		_burstObjectPool = new GameObjectPool(objRef, 1);		
	}

	void Awake () 
	{		
		_renderer = GetComponent<SpriteRenderer>();
		InitializeBurstObjectPool(_burstObjectRef);

		_MyCollider = GetComponent<CircleCollider2D>();
		// Only the x scale is applied, so a radius of 0.5 under a lossy scale of 2 gives a check
		// radius of 1.
		_ColliderRadius = _MyCollider.radius * transform.lossyScale.x;
		_ColliderOffset = _MyCollider.offset * transform.lossyScale.x;
		
		// Collider for now is DISABLED. Simple radius checking enabled in FixedUpdate to optimize CPU usage.
		_MyCollider.enabled = false;
		// Turns the layer index into a mask bit, so layer 8 gives a mask of 256.
		_PlayerLayer = 1 << LayerMask.NameToLayer("player");
	}

	private void OnEnable() 
	{
		_pendingConsume	 =	true;

		_renderer.enabled = true;

		_lockedToMagnet =	false;
		
		// A burst left over from an earlier collection is hidden here but stays referenced.
		if (_burstObject != null)
		{
			_burstObject.SetActive(false);
		}
	}

	private void OnDisable() 
	{
		
	}

	void Start () 
	{
		_LaddooController = LaddooController._Instance;
		_playerMountControllerRef = PlayerUtil.ThePlayer().GetComponent<PlayerMountController>();
	}

	void Update ()
	{
		if (_animatorRef != null)
		{
			// A normalizedTime of 1 means the burst animation has played once through, so the
			// burst is released before this object deactivates.
			if (_animatorRef.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
			{
				RemoveBurstObject();

				gameObject.SetActive(false);
			}
		}

		if (_playerMountControllerRef != null)
		{
			if (_pendingConsume)
			{
				Vector3 currPos = transform.position;

				// Should be locked to the player if affected by magnet?
				if (_lockedToMagnet == false)
				{
					if (_playerMountControllerRef.IsAffectedByMagnet(currPos))
					{
						// Once set, the lock stays on until OnEnable clears it, even if the player
						// leaves the magnet range.
						_lockedToMagnet = true;
					}
				}
				
				// If currently being attracted to the player.
				if (_lockedToMagnet)
				{
					// Steps along the unit direction to the player, so a speed of 10 and a delta
					// of 0.02 move the pickup 0.2 units this frame.
					transform.position = transform.position + (PlayerUtil.ThePlayer().transform.position - currPos).normalized * GameManager.DeltaTime  * MountsHandler.GetMagnetAttractionSpeed();
				}
			}
		}
	}

	/// <summary>
	/// Static, so the sound cycle advances across all pickups, not per instance.
	/// </summary>
	private static int _soundCycleIndex = 1;
	private bool _pendingConsume;

	void FixedUpdate()
	{
		// Cleared on collection, so a pickup is counted only once per enable.
		if (_pendingConsume)
		{
			Collider2D coll = Physics2D.OverlapCircle((Vector2)transform.position + _ColliderOffset, _ColliderRadius, _PlayerLayer);
	
			if (coll != null)
			{
			 	OnCollidedWith(coll);
			}
		}
	}

	private void OnCollidedWith(Collider2D collidedWith)
	{
		if (collidedWith.tag == "Player")
		{
			bool wasExtraLife = _LaddooController.LaddooHit(Time.time);
			
			// Deactivate the renderer.
			_pendingConsume = false;
			_renderer.enabled 		= false;
			
			// Start the animation (quickly).
			AddBurstObject();

			if (wasExtraLife == false)
			{
				if (_animatorRef != null)
				{
					_animatorRef.Play("Laddoo_Collection");
				}
			}

			PlaySoundEffect();
			
			_soundCycleIndex++;
			// Wraps after 9, so the index cycles through 1 to 9.
			if (_soundCycleIndex == 10)
			{
				_soundCycleIndex = 1;
			}
		}
	}

	// Used to add and remove burst objects (for edge cases).
	private void AddBurstObject()
	{
		_burstObject = _burstObjectPool.GetGameObject();
		_burstObject.transform.parent = transform;
		_animatorRef = _burstObject.GetComponent<Animator>();

		Vector3 newPos =_burstObject.transform.localPosition;
		// Shifts the burst 5 to 10 units left and 5 to 15 units up from its pooled local position.
		newPos.x += Random.Range(-10f, -5);
		newPos.y += Random.Range(5f, 15f);

		// Divides by this object's scale so the offset stays the same size in world space, e.g. -8
		// under scale 2 becomes -4.
		newPos = newPos/transform.localScale.x;
		newPos.z = -5;		// Keep it in front of as much as possible.

		_burstObject.transform.localPosition = newPos;
		_burstObject.transform.localScale = Vector3.one * Random.Range(0.6f, 1f);
		SpriteRenderer renderer = _burstObject.GetComponent<SpriteRenderer>();
		if (renderer != null)
		{
			Color clr = renderer.color;
			clr.a = Random.Range(0.3f, 1f);

			renderer.color = clr;
		}

		ParticleSystem[] allParticleSystems = _burstObject.GetComponentsInChildren<ParticleSystem>();
		if (allParticleSystems != null && allParticleSystems.Length > 0)
		{
			foreach(ParticleSystem ps in allParticleSystems)
			{
				ps.Play();
			}
		}
	}

	private void RemoveBurstObject()
	{
		_animatorRef = null;
		// Detaching the burst means it is not deactivated along with this pickup before the pool
		// takes it back.
		_burstObject.transform.parent = null;
		_burstObjectPool.ReleaseGameObject(_burstObject);
		
		_burstObject = null;
	}

	private void PlaySoundEffect() 
	{	
		// _soundCycleIndex is raised after the call, so the first play uses _soundCycleIndex = 1.
		// For _soundCycleIndex from 1 to 9 the remainders are 1,2,3,2,1,2,3,2,1.
		float remainder = ( Mathf.Pow(_soundCycleIndex, 3) + 2 * Mathf.Pow(_soundCycleIndex, 2) + 2 ) % 4;

		if (remainder == 1)
		{	
			SoundManager.PlayEffect(SoundEffects.COIN_COLLECTION_1);
		}
		else if (remainder == 2)
		{
			SoundManager.PlayEffect(SoundEffects.COIN_COLLECTION_2);
		}
		else
		{
			SoundManager.PlayEffect(SoundEffects.COIN_COLLECTION_3);
		}
	}
}
