/*
 * Switches projectile mode on or off once, when the player's virtual x reaches this spawned
 * object's x, with the direction chosen by the object's spawn type.
 */
using UnityEngine;

public class ProjectileModeSwitcher : MonoBehaviour
{
	bool _activated;
	
	PlayerController _playerControllerRef;
	SpawnableObject _spawnableObjectRef;

	protected void Awake()
	{
		_spawnableObjectRef = GetComponent<SpawnableObject>();
	}

	protected void OnEnable()
	{
		_playerControllerRef = PlayerUtil.ThePlayerController();
		// Rearmed each time the object is enabled, so a reused object can trigger again.
		_activated = false;
	}

	protected void Update()
	{
		if(_activated)
			return;

		if(_playerControllerRef._VirtualSpacePosition.x < _spawnableObjectRef.RawVirtualPosition.x)
			return;

		if(_spawnableObjectRef._Type == SpawnableObjectType.StartProjectileMode)
		{
			GameManager.StartProjectileMode();
		}
		else if(_spawnableObjectRef._Type == SpawnableObjectType.EndProjectileMode)
		{
			GameManager.EndProjectileMode();
		}

		_activated = true;
	}
}
