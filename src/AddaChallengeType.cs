/*
 * Serializable set of challenge kinds an adda can run, including None.
 */
using UnityEngine;

[System.Serializable]
public enum AddaChallengeType
{
	None,
	Laddoo_Collection,
	High_Score,
	Object_Collection
}
