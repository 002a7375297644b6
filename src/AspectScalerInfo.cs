/*
 * Serializable per-aspect-ratio entry holding a scale, realign flag and position offset.
 */
using UnityEngine;

[System.Serializable]
public struct AspectScalerInfo
{
	public float	_AspectRatio;
	public Vector2	_Scale;
	public bool		_ShouldReAlign;
	public Vector3	_PositionOffset;
}
