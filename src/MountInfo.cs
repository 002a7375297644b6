/*
 * Lists mount kinds and mount upgrades; in both enums, None is the zero default.
 */
using UnityEngine;

public enum MountType
{
	None,
	Dog,
	Rickshaw,
	Elephant,
	Sheep,
	Buffalo,
}

public enum MountUpgradeType
{
	None,
	Magnet,
	Magnet_Shield,
	Shield,
}
