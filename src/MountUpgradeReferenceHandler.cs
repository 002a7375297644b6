/*
 * Returns the _Holder array of the first _UpgradeInfo entry whose _Type matches the requested
 * upgrade type, or null when none matches.
 */
using UnityEngine;

public class MountUpgradeReferenceHandler : MonoBehaviour {

	public UpgradeSpriteInfo[] _UpgradeInfo;

	public GameObject[] GetUpgradeReferencesFor(MountUpgradeType type)
	{
		foreach(UpgradeSpriteInfo info in _UpgradeInfo)
		{
			if(info._Type == type)
				return info._Holder;
		}

		return null;
	}
}
