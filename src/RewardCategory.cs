/*
 * Reward rarity tiers from COMMON at zero up to RARE at two.
 */
using UnityEngine;

public enum RewardCategory
{
	COMMON = 0,
	MEDIUM,
	RARE
}
