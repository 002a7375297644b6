using UnityEngine;
using System;

/// <summary>
/// The objects that show one mount upgrade (magnet, shield, ...) on a mount or its pickup.
/// </summary>
[Serializable]
public class UpgradeSpriteInfo {

	public MountUpgradeType _Type;
	public GameObject[] _Holder;
}
