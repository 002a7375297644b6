/*
 * Pins a muffler to the character's neck. Start turns an Inspector table of sprite names and
 * offsets into a dictionary, and each LateUpdate looks up the current sprite to place and orient
 * the muffler. Sprites without an entry hide it.
 */
using UnityEngine;
using System.Collections.Generic;

public class NeckPositionHelper : MonoBehaviour
{
	public SpriteRenderer _BheemSpriteRenderer;
	[System.Serializable]
	public struct BheemSpriteNameToNeckPositionMapT
	{
		public string _SpriteName;
		public Vector3 _NeckPosition;
	};
	
	public BheemSpriteNameToNeckPositionMapT[] _SpriteNameToNeckPositionMap;
	
	IDictionary<string, Vector3> _NeckPositions;
	
	public PlayerController _PlayerController;
	
	public Transform _Muffler;
	public Transform _MufflerPivot;
	
	void Start()
	{
		_NeckPositions = new Dictionary<string, Vector3>(_SpriteNameToNeckPositionMap.Length);
		for(int k = 0; k < _SpriteNameToNeckPositionMap.Length; ++k)
		{
			// When a sprite name appears twice, the last entry's offset wins.
			_NeckPositions[_SpriteNameToNeckPositionMap[k]._SpriteName] = _SpriteNameToNeckPositionMap[k]._NeckPosition;
		}
	}
	
	void LateUpdate()
	{
		_Muffler.gameObject.SetActive(true);;
		if(!_NeckPositions.ContainsKey(_BheemSpriteRenderer.sprite.name))
		{
			_Muffler.gameObject.SetActive(false);;
			return;
		}
		// Orientation is set first because the position below subtracts the pivot along the
		// muffler's new right and up axes.
		_Muffler.right = _PlayerController._CurVelocity.normalized;
		Vector3 NeckPosition = _NeckPositions[_BheemSpriteRenderer.sprite.name];
		Transform t = _BheemSpriteRenderer.transform;
		// The neck offset is in the sprite's local axes, and subtracting the pivot offset puts the
		// pivot on the neck. For example, neck (2,1) and pivot (0.5,0) give sprite position + 2
		// right + 1 up - 0.5 muffler right.
		_Muffler.position =  t.position + NeckPosition.x * t.right + NeckPosition.y *t.up 
				       - _MufflerPivot.localPosition.x * _Muffler.right
				       - _MufflerPivot.localPosition.y * _Muffler.up;
		_Muffler.localPosition = new Vector3(_Muffler.localPosition.x,_Muffler.localPosition.y,0.5f);
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		// The dictionary is built only in Start, so no sphere is drawn before Start runs.
		if(_NeckPositions != null)
		{
			if(!_NeckPositions.ContainsKey(_BheemSpriteRenderer.sprite.name))
			{
				return;
			}
			Vector3 NeckPosition = _NeckPositions[_BheemSpriteRenderer.sprite.name];
			Transform t = _BheemSpriteRenderer.transform;
			Vector3 NeckWorldPosition = t.position + NeckPosition.x * t.right + NeckPosition.y *t.up;
			Gizmos.DrawSphere(NeckWorldPosition,1.0f);
		}
	}
}
