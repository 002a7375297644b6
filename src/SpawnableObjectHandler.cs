/*
 * Spawns pooled gameplay objects from terrain placeholders, tracks the live ones, and answers
 * position queries about them relative to the player. ReInitialize must run before any spawn,
 * because it creates the per-type pools that every add and release indexes. Each add path takes an
 * instance from its type's pool, links it to this handler, registers it with the terrain handler
 * and appends it to _objects. Removal and clearing undo those steps in reverse. The queries scan
 * _objects in insertion order and compare virtual x positions against the player's.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SpawnableObjectHandler : MonoBehaviour
{
	public SpawnableObject[] _SpawnableObjectPrefabs;
	
	Dictionary<SpawnableObjectType, GameObjectPool> _typePool = new Dictionary<SpawnableObjectType, GameObjectPool>();
	List<SpawnableObject> _objects = new List<SpawnableObject>();
	
	GameTerrainHandler _terrainHandler;
	
	/// <summary>
	/// The first two batches passed to AddSpawnableObjects are spawned at once. Every later batch
	/// goes through the one-per-frame coroutine.
	/// </summary>
	int _CannotDeferCnt = 2;
	
	public void Awake()
	{
		_terrainHandler = GetComponent<GameTerrainHandler>();
	}
	
	/// <summary>
	/// If two prefabs share a type, the second finds the pool the first just made and only resets
	/// it. The first prefab's object and pool size win.
	/// </summary>
	public void ReInitialize()
	{
		foreach(var sop in _SpawnableObjectPrefabs)
		{
			if(_typePool.ContainsKey(sop._Type))
			{
				_typePool[sop._Type].ResetPool();
			}
			else
			{
				_typePool[sop._Type] = new GameObjectPool(sop.gameObject, sop._PoolSize);
			}
		}
	}
	
	/// <summary>
	/// Returns startInd, less the prefab count when startInd is at least that count. For example, 5
	/// with 3 prefabs gives 2. With no prefabs the loop never runs and -1 comes back.
	/// </summary>
	public int GetObjectForShadowTerrain(int startInd)
	{
		int ind = startInd;
		int end = ind + _SpawnableObjectPrefabs.Length;
		while(ind < end)
		{
			int i = ind >= _SpawnableObjectPrefabs.Length ? ind - _SpawnableObjectPrefabs.Length : ind;
			ind++;
			return i;
		}
		return -1;
	}
	
	void AddSpawnableObjectFromBatch(PlaceHolderInfo phi)
	{
		// _probability is a percentage. With 30, the roll spawns roughly 30% of the time. An empty
		// type list never spawns.
		if(UnityEngine.Random.Range(0f,100f) > phi._probability || phi._types.Length <= 0)
		{
			return;
		}
		
		SpawnableObjectType sotype = ResolveTypeOnProbability(phi._types);
		int posAnchorInd = Array.FindIndex(phi._types, x=>{
			if(x == (int)SpawnableObjectType.MilestonePosAnchor)
			{
				return true;
			}
			return false;
		});
		
		var so = AddSpawnableObject(sotype, phi._position);
		if(so == null)
			return;
		
		// The milestone flag depends only on whether the anchor type appears in the list, not on
		// which type was picked.
		if(posAnchorInd < 0)
		{
			so.IsPossibleMilestone = false;
		}
		else
		{
			so.IsPossibleMilestone = true;
		}
		// Extra settings are assigned after Initialized has already run, so components must read
		// them later.
		so._ExtraSettings = phi._settings;
	}
	
	IEnumerator AddSpawnableObjectsCR(PlaceHolderInfo[] placeHolders)
	{
		int ind = 0;
		while(ind < placeHolders.Length)
		{
			// Yields before each placeholder, so one object spawns per frame, starting on the next
			// frame.
			yield return null;
			AddSpawnableObjectFromBatch(placeHolders[ind]);
			ind++;
		}
		yield break;
	}
	
	public void AddSpawnableObjects(PlaceHolderInfo[] placeHolders)
	{
		if(_CannotDeferCnt > 0)
		{
			for(int ind = 0; ind < placeHolders.Length; ind++)
			{
				AddSpawnableObjectFromBatch(placeHolders[ind]);
			}
			_CannotDeferCnt--;
		}
		else
		{
			StartCoroutine(AddSpawnableObjectsCR(placeHolders));
		}
	}
	
	public SpawnableObject AddSpawnableObject(SpawnableObjectType type, Vector3 pos)
	{
		if(!_typePool.ContainsKey(type))
		{
			// Logs the numeric value and name of a type that has no pool.
			Debug.Log((int)type + " - " + type.ToString());
		}
		GameObject go = _typePool[type].GetGameObject();
		// A null from the pool means nothing is spawned, registered or tracked, and the caller
		// gets null.
		if(go != null)
		{
			SpawnableObject so = go.GetComponent<SpawnableObject>();
			so.SetHandler(this);
			so.SetPosition(pos);
			_terrainHandler.RegisterMovableObject(so);
			_objects.Add(so);
			so.Initialized();
			return so;
		}
		return null;
	}
	
	public SpawnableObject AddSpawnableObject(SpawnableObjectType type, Vector3 pos, System.Action<SpawnableObject> preSetup)
	{
		if(!_typePool.ContainsKey(type))
		{
			Debug.Log((int)type + " - " + type.ToString());
		}
		GameObject go = _typePool[type].GetGameObject();
		if(go != null)
		{
			SpawnableObject so = go.GetComponent<SpawnableObject>();
			if(preSetup != null)
			{
				// preSetup runs before the handler and position are set, and before Initialized.
				preSetup(so);
			}
			so.SetHandler(this);
			so.SetPosition(pos);
			_terrainHandler.RegisterMovableObject(so);
			_objects.Add(so);
			so.Initialized();
			return so;
		}
		return null;
	}
	
	public SpawnableObject AddSpawnableObjectForShadow(SpawnableObjectType type, Vector3 pos)
	{
		if(!_typePool.ContainsKey(type))
		{
			Debug.Log((int)type + " - " + type.ToString());
		}
		GameObject go = _typePool[type].GetGameObject();
		if(go != null)
		{
			SpawnableObject so = go.GetComponent<SpawnableObject>();
			// Positions by virtual coordinates and restores orientation before linking the
			// handler, unlike the normal add paths.
			so.SetVirtualPosition(pos);
			so.RestoreOrientation();
			so.SetHandler(this);
			_terrainHandler.RegisterMovableObject(so);
			_objects.Add(so);
			so.Initialized();
			return so;
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first match in list order. With outsideView, the match must also lie ahead of
	/// the player on x and outside the view.
	/// </summary>
	public SpawnableObject FindObjectofType(SpawnableObjectType type, bool outsideView = false)
	{
		int i = 0;
		for(; i < _objects.Count; i++)
		{
			if(_objects[i]._Type == type)
			{
				if(!outsideView)
					break;
				
				var pos = _objects[i].GetVirtualPosition();
				if(PlayerUtil.VirtualPosition().x < pos.x && !_terrainHandler.IsInView(pos))
				{
					break;
				}
			}
		}
		if(i < _objects.Count)
		{
			return _objects[i];
		}
		return null;
	}
	
	public SpawnableObject FindFirstObjectofTypeInXRange(SpawnableObjectType type, float innerX, float outerX)
	{
		int i = 0;
		for(; i < _objects.Count; i++)
		{
			if(_objects[i]._Type == type)
			{				
				var pos = _objects[i].GetVirtualPosition();
				// Both bounds are exclusive.
				if(pos.x < outerX && pos.x > innerX)
				{
					break;
				}
			}
		}
		if(i < _objects.Count)
		{
			return _objects[i];
		}
		return null;
	}
	
	public SpawnableObject FindNextClosestObject()
	{
		int i = 0;
		Vector3 playerPos = PlayerUtil.VirtualPosition();
		float minX = Mathf.Infinity;
		// Count acts as the "none found" sentinel. Example: player at x 10 and objects at 5, 12
		// and 20 give offsets -5, 2 and 10, so the object at 12 wins. On ties the earlier object
		// is kept.
		int index = _objects.Count;
		for(; i < _objects.Count; i++)
		{
			if(_objects[i]._onShadowTerrain)
				continue;
			
			var pos = _objects[i].GetVirtualPosition() - playerPos;
			if(pos.x <= 0)
			{
				continue;
			}
			if(pos.x < minX)
			{
				minX = pos.x;
				index = i;
			}
		}
		if(index < _objects.Count)
		{
			return _objects[index];
		}
		return null;
	}
	
	public SpawnableObject FindNextClosestObjectOfType(SpawnableObjectType type, Func<SpawnableObject, bool> check)
	{
		int i = -1;
		Vector3 playerPos = PlayerUtil.VirtualPosition();
		float minX = Mathf.Infinity;
		int index = _objects.Count;
		while(++i < _objects.Count)
		{
			if(_objects[i]._onShadowTerrain)
				continue;
			
			if(_objects[i]._Type != type)
				continue;
			
			// check is called only for non-shadow objects of the requested type.
			if(!check(_objects[i]))
				continue;
			
			var pos = _objects[i].GetVirtualPosition() - playerPos;
			if(pos.x <= 0)
			{
				continue;
			}
			if(pos.x < minX)
			{
				minX = pos.x;
				index = i;
			}
		}
		if(index < _objects.Count)
		{
			return _objects[index];
		}
		return null;
	}
	
	public SpawnableObject FindNextMilestoneMarker()
	{
		int i = 0;
		for(; i < _objects.Count; i++)
		{
			if(!_objects[i].IsPossibleMilestone)
				continue;
			
			var pos = _objects[i].GetVirtualPosition();
			if(PlayerUtil.VirtualPosition().x >= pos.x || _terrainHandler.IsInView(pos))
			{
				continue;
			}
			break;
		}
		if(i < _objects.Count)
		{
			return _objects[i];
		}
		return null;
	}
	
	public void RemoveSpawnableObject(SpawnableObject obj)
	{
		// The object is released to its pool even if it is not found in _objects. Only the first
		// occurrence is removed.
		DeregisterSpawnableObject(obj);
		
		int i = 0;
		for(; i < _objects.Count; i++)
		{
			if(_objects[i] == obj)
			{
				break;
			}
		}
		if(i < _objects.Count)
		{
			_objects.RemoveAt(i);
		}
	}
	
	void DeregisterSpawnableObject(SpawnableObject obj)
	{
		// The flag is cleared because the pool will hand this same instance out again.
		obj.IsPossibleMilestone = false;
		_terrainHandler.DeRegisterMovableObject(obj);
		_typePool[obj._Type].ReleaseGameObject(obj.gameObject);
	}
	
	public void ClearSpawnableObjects(Vector3 clearPos)
	{
		for(int i = 0; i < _objects.Count; i++)
		{
			if(_objects[i].GetVirtualPosition().x < clearPos.x)
			{
				DeregisterSpawnableObject(_objects[i]);
				// Decrementing i re-checks the slot that the next element shifts into. Without it,
				// after removing index 2, the old index 3 would be skipped.
				_objects.RemoveAt(i--);
			}
		}
	}
	
	public GameTerrainHandler GetTerrainHandler()
	{
		return _terrainHandler;
	}
	
	SpawnableObjectType ResolveTypeOnProbability(int[] types)
	{
		int rand = UnityEngine.Random.Range(0, types.Length);
		SpawnableObjectType type = (SpawnableObjectType)types[rand];
		
		// A picked Milestone is replaced by the following entry, wrapping to index 0. Example: [A,
		// Milestone] with a roll of 1 gives A. Milestone is returned only when it is the sole
		// entry.
		if(type == SpawnableObjectType.Milestone)
		{
			if(types.Length == 1)
			{
				return SpawnableObjectType.Milestone;
			}
			else
			{
				rand++;
				if(rand >= types.Length)
				{
					rand = 0;
				}
				type = (SpawnableObjectType)types[rand];
			}			
		}
		
		return type;
	}
}
