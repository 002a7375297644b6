using UnityEngine;
using GameAnalyticsSDK;

/// <summary>
/// Pooled rock or fireball that breaks once per activation when a Player or Enemy touches it.
/// </summary>
public class HitsRocksAndDies : MonoBehaviour {

	public GameObject _rockAnimObject;		// The rock animation
	private Collider2D _collider;			// A reference to our collider
	public GameObject _burstObject;			// A reference to Burst object
	private Animator _burstAnimRef;			// Animator reference of the Burst anim
	private ParticleSystem[] _particleSystem;	
	private SpawnableObject _spawnableObjectRef;	// A reference to our root spawnableObject

	void Awake(){
		_collider=GetComponent<Collider2D>();		// Get a ref of our collider
		_particleSystem=GetComponentsInChildren<ParticleSystem> ();		// Assign all particle system components to _particleSytem
		_spawnableObjectRef=GetSpawnableObjectRef ();					// Assign _spawnableObjectRef
	}

	// When the game object gets enabled by the spawnable object pooling system
	void OnEnable(){
		// Pool reuse resets everything here. This runs before Start on the first enable, so only
		// Awake's references are ready.
		_collider.enabled=true;

		// Reset all states here
		if(_rockAnimObject!=null){
			_rockAnimObject.SetActive (true);	// Our actual rock animation
		}

		if (_burstObject != null) {
			_burstObject.SetActive (false);	// The burst animation which has been turned off
		}

		for (int i = 0; i < _particleSystem.Length; i++) {
			_particleSystem [i].Play ();	// All the particle system effects will be playing
		}
	}

	// When the game object get disabled by the spawnable object pooling system
	void OnDisable(){
		
	}

	void Start(){
		if (_burstObject != null) {
			_burstAnimRef = _burstObject.GetComponent<Animator> ();	// Assign _burstAnimRef the animator attached to _burstObject
			_burstObject.SetActive (false);	// Initially, our burst object will be false
		}
	}

	void Update(){
		// if the animator is not at the end of the burst animation we won't do anything
		if (_burstAnimRef == null)
			return;

		// normalizedTime of 1 or more means layer 0's current state has finished at least one full
		// pass.
		if (_burstAnimRef.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) {
			_burstObject.SetActive (false);	// After the burst animation is complete we will de-activate the game object
		}
	}

	// To get our root spawnable object reference
	SpawnableObject GetSpawnableObjectRef(){
		Transform rootTransform = transform;
		// Climbs to the scene root, so the SpawnableObject must sit on the topmost transform.
		while (rootTransform.parent != null) {	// Climb all the way up to the root spawnableObject
			rootTransform = rootTransform.parent;
		}

		SpawnableObject spawnableObject = rootTransform.GetComponent<SpawnableObject> ();	// Get the spawnableObject component

		return spawnableObject;
	}

	// When we collide with either a player or an enemy
	void OnTriggerEnter2D(Collider2D c){
		if (c.CompareTag ("Player") || c.CompareTag ("Enemy")) {
			if (c.tag == "Player") {
				// The stumble result only decides whether a death event is sent. Fire types always
				// send Player_Hit_Enemy_Fire. Other spawnable types send no analytics. NormalFire
				// is sent only when there is no root SpawnableObject.
				bool playerStumble = c.GetComponent<PlayerController> ().TransitionToStumbleOnHittingRock ();
			
				if (_spawnableObjectRef != null) {
					switch (_spawnableObjectRef._Type) {
					  
					case SpawnableObjectType.Float_Launcher_fire_1:
					case SpawnableObjectType.Float_Launcher_fire_2:
					case SpawnableObjectType.Launcher_fire1:
					case SpawnableObjectType.Launcher_fire2:
							SimpleEventManager.NotifyEvent (GameEvents.Player_Hit_Enemy_Fire);
							if (playerStumble) {
								 GameAnalytics.NewDesignEvent("Gameplay:DidDie:EnemyFire");
							}
							break;
					}
				}else if(playerStumble)
                {
					GameAnalytics.NewDesignEvent("Gameplay:DidDie:NormalFire");
				}
			}

			// Reached by both players and enemies. _rockAnimObject and _burstObject must be
			// assigned.
			SoundManager.PlayEffect (SoundEffects.HIT_ROCK);	// When we collide, we will play a hit sound
			_rockAnimObject.SetActive (false);		// We want to make the rock animation invisible

			// Disabled so the rock breaks only once; OnEnable turns it back on.
			_collider.enabled = false;	

			_burstObject.SetActive (true);	// Burst after a rock breaks apart

			for (int i = 0; i < _particleSystem.Length; i++) {
				_particleSystem [i].Stop ();		// Turn off the currently running Burst
			}
		}
	}
}
