/*
 * A serializable record pairing a mount type with its scene objects and upgrade sprite info.
 */
using UnityEngine;
using System;

[Serializable]
public class MountPickupInfo {

	public MountType _Type;
	public GameObject _GameObject;
	public GameObject _LoseMountObject;
	public UpgradeSpriteInfo[] _Upgrades;
}
