using UnityEngine;
using System;

public class WordCollectable : MonoBehaviour 
{
	// Member vars.
	private BoxCollider2D 	_collider;
	private Renderer 		_renderer;
	private TextMesh 		_textMesh;

	public Action<string> OnCollected;
	public Transform	_RotationVFX;

	private bool 					_consumed;			// Was the collectable collected.
	private bool					_isSet;				// Was the collectable assigned a letter.
	private string 					_text 	= "V";		// The letter to display.
	private SpawnableObject			_spawnableObjectRef;


	private bool _letterMissedEventFired =	false;		// Used to prevent repeat calling

	void Awake () 
	{
		_renderer 		= GetComponent<Renderer>();
		_collider 		= GetComponent<BoxCollider2D>();
		_textMesh		= GetComponent<TextMesh>();

		_spawnableObjectRef = SpawnableObject.FindRootSpawnabaleObject(transform);
		
		// Any letter's Word_Missed sets this flag, so every letter stops checking for misses until
		// SetText clears it.
		SimpleEventManager.RegisterForEvent(GameEvents.Word_Missed, OnMissed);
	}

	void OnMissed ()
	{
		_letterMissedEventFired = true;
	}

	void OnEnable () 
	{
		EnableRenderers(false);

		// Clears any callback left from an earlier use of this object.
		OnCollected	= null;
	}

	void OnDisable () 
	{
		EnableRenderers(false);

		OnCollected	= null;
	}

	private void EnableRenderers (bool state)
	{
		_collider.enabled	= state;
		_renderer.enabled 	= state;

		// NOTE: Order of the below statements is important.
		GetComponent<TextMeshOutlineTest>().Show(state);

		if (_RotationVFX != null)
		{
			_RotationVFX.gameObject.SetActive(state);
		}

		_consumed = false;		// Well even if the state is true, I don't think it should be true here.
		// _isSet follows visibility, so it is true only between SetText and collection or
		// disabling.
		_isSet	  = state;
	}

	public void SetText (string text)
	{
		_text 			= text;
		_textMesh.text 	= _text;

		EnableRenderers(true);

		_letterMissedEventFired = false;
	}

	void Update () 
	{
		if (_RotationVFX != null)
		{
			_RotationVFX.Rotate(new Vector3(0,0,1));
		}

		if (_letterMissedEventFired == false)
		{
			CheckForLetterMissed();
		}
	}

	private void CheckForLetterMissed()
	{
		// If item is not set or is already consumed. Then there is no point in going further.
		if (_isSet == false || _consumed == true)
		{
			return;
		}

		// Get the player's virtual position.
		float playerVirtualDist 	= PlayerUtil.ThePlayerController()._VirtualSpacePosition.x;
		float letterDistFromPlayer 	= _spawnableObjectRef.RawVirtualPosition.x - playerVirtualDist;

		// A miss is reported once the letter is over 100 units behind. Letter 400 and player 520
		// give -120, which fires.
		if (letterDistFromPlayer < -100.0f)
		{
			_letterMissedEventFired = true;

			SimpleEventManager.NotifyEvent(GameEvents.Word_Missed);
		}
	}

	private void OnTriggerEnter2D (Collider2D _coll)
	{
		if (_coll.tag == "Player")
		{
			// EnableRenderers resets _consumed to false, so _consumed must be set after this call.
			EnableRenderers(false);

			_consumed = true;
		
			// Callback.
			if (OnCollected != null)
			{
				// Word_Collected is raised only when a callback was assigned. Clearing the
				// callback prevents a second report.
				OnCollected(_text);

				SimpleEventManager.NotifyEvent(GameEvents.Word_Collected);

				OnCollected	 = null;
			}
		}
	}

	public bool IsConsumed 
	{
		get 
		{
			return _consumed;
		}
	}
	
	public bool IsSet 
	{
		get 
		{
			return _isSet;
		}
	}	
}
