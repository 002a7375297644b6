/*
 * Reward kinds: laddoo at zero or booster at one.
 */
using UnityEngine;

public enum RewardType
{
	LADDOO = 0,
	BOOSTER
}
