/*
 * Collects a thali pickup on a trigger hit from the player. On collection it hides the sprite,
 * collider and rotating effect, notifies LaddooController and the event manager, and shows its
 * burst object. Update deactivates the whole object once the burst animation has played through.
 */
using UnityEngine;

public class ThaliCollection : MonoBehaviour 
{
	// Member vars.
	private SpriteRenderer 	_SpriteRenderer;
	private Collider2D 		_Collider;
	
	private LaddooController _LaddooController;
	
	public GameObject _ThaliBurstRef;
	public Transform _RotationVFX;
	private Animator _AnimatorRef;
	
	void Awake () 
	{
		_SpriteRenderer = GetComponent<SpriteRenderer>();
		_Collider = GetComponent<Collider2D>();

		_LaddooController = LaddooController._Instance;

		// Initialize the ThaliBurst object.
		if (_ThaliBurstRef != null)
		{
			// Replaces the prefab reference with the spawned child clone, so every later use acts
			// on the clone.
			_ThaliBurstRef = Instantiate(_ThaliBurstRef, transform.position, transform.rotation) as GameObject;
			_ThaliBurstRef.transform.parent = transform;
			_ThaliBurstRef.SetActive(false);
			
			_AnimatorRef = _ThaliBurstRef.GetComponent<Animator>();
		}
	}

	private void OnEnable ()
	{
		_SpriteRenderer.enabled = true;
		_Collider.enabled 		= true;

		_RotationVFX.gameObject.SetActive(true);

		if (_ThaliBurstRef != null)
		{
			_ThaliBurstRef.SetActive(false);
		}
	}

	void Update () 
	{
		if (_AnimatorRef != null)
		{
			if (_AnimatorRef.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
			{
				// Remove this object as the burst has finished.
				gameObject.SetActive(false);
			}
		}

		// Turns one degree about z per frame, so the spin speed depends on frame rate.
		_RotationVFX.Rotate(new Vector3(0,0,1));
	}

	void OnTriggerEnter2D (Collider2D _coll)
	{
		if (_coll.tag == "Player")
		{
			_SpriteRenderer.enabled = false;
			_Collider.enabled 		= false;

			_RotationVFX.gameObject.SetActive(false);

			_LaddooController.LaddooThaliHit();

			_ThaliBurstRef.SetActive(true);

			SimpleEventManager.NotifyEvent(GameEvents.Thali_Collected);
		}
	}
}
