/*
 * Splatters coloured splashes across the screen over a set time, with a taunt before and after.
 * Initialize caches the timer and the template child, and builds once a fixed-size array of random
 * positions and an empty object pool. Execute reshuffles the positions each run. SpawnSplashes has
 * the timer spawn one splash per interval and call SpawnComplete at _SpawnTime. SpawnComplete
 * shows the end taunt, then hides every splash and this object and calls the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TimerCallbacks))]
public class AddaPitchkaariPoke : MonoBehaviour, AddaPoke 
{
	public float _SpawnTime;
	public float _FadeOutTime;
	public int _NumberOfSpashes;
	public float _MaxSize;
	public float _MinSize;
	public Color[] _Colors;

	public string _StartTauntText = string.Empty;
	public string _EndTauntText = string.Empty;
	private AddaPokeHandler _pokeHandler;
	private GameObject _refObject;
	private GameObject[] _splashPool;
	private TimerCallbacks _timerRef;
	private Action _OnPokeComplete;
	private Vector3[] _positions;
	#region AddaPoke
	public void Initialize(PokeConfigInfo config, AddaPokeHandler pokeHandler)
	{
		_pokeHandler = pokeHandler;
		if (_timerRef == null)
		{
			_timerRef = GetComponent<TimerCallbacks>();
		}
		if (_refObject == null)
		{
			_refObject = transform.GetChild(0).gameObject;
		}
		// Because of the null checks, positions and pool are sized by _NumberOfSpashes only on the
		// first Initialize. Later changes to that count do not resize them.
		if (_positions == null)
		{
			_positions = new Vector3[_NumberOfSpashes];
			InitPositions(_positions, 0.1f, 0.9f);
		}
		if (_splashPool == null)
		{
			_splashPool = new GameObject[_NumberOfSpashes];
		}		
	}
	
	/// <summary>
	/// Creates splash objects lazily from the template child and reuses them across runs. An index
	/// past the pool falls back to slot 0.
	/// </summary>
	private GameObject GetNextSplashObject(int objId)
	{
		if (objId >= _splashPool.Length)
		{
			objId = 0;
		}
		if (_splashPool[objId] == null)
		{
			var obj = Instantiate(_refObject);
			obj.transform.SetParent(transform);
			_splashPool[objId] = obj;
		}
		return _splashPool[objId];
	}
	
	/// <summary>
	/// Fills four blocks, one per screen quadrant in normalized coordinates, with z holding a
	/// random scale between _MinSize and _MaxSize. With 10 entries, block is 2. Indices 0-1 get x
	/// and y up to 0.5, 2-3 get right x with lower y, and 4-5 get both above 0.5. Indices 6-9 get
	/// left x with upper y, since the last loop takes the remainder.
	/// </summary>
	private void InitPositions(Vector3[] positions, float min, float max)
	{
		int block = positions.Length/4;
		for(int i=0; i<block; i++)
		{
			positions[i] = new Vector3(UnityEngine.Random.Range(min,0.5f), UnityEngine.Random.Range(min,0.5f), UnityEngine.Random.Range(_MinSize,_MaxSize));
		}
		for(int i=block; i<2*block; i++)
		{
			positions[i] = new Vector3(UnityEngine.Random.Range(0.5f,max), UnityEngine.Random.Range(min,0.5f), UnityEngine.Random.Range(_MinSize,_MaxSize));
		}
		for(int i=2*block; i<3*block; i++)
		{
			positions[i] = new Vector3(UnityEngine.Random.Range(0.5f,max), UnityEngine.Random.Range(0.5f,max), UnityEngine.Random.Range(_MinSize,_MaxSize));
		}
		for(int i=3*block; i<positions.Length; i++)
		{
			positions[i] = new Vector3(UnityEngine.Random.Range(min,0.5f), UnityEngine.Random.Range(0.5f,max), UnityEngine.Random.Range(_MinSize,_MaxSize));
		}
	}
	
	private Vector3 GetNextSplashPos(int ind)
	{
		if (ind >= _positions.Length)
		{
			ind = 0;
		}
		return _positions[ind];
	}
	
	public void Execute(Action onComplete = null)
	{
		gameObject.SetActive(true);
		_OnPokeComplete = onComplete;
		_positions.Shuffle();
		// Shuffled once per run, so the colour order changes per run; each splash takes the next colour.
		_Colors.Shuffle();
		var taunt = new PokeConfigInfo(PokeType.Taunt, _StartTauntText);
		_pokeHandler.ShowPoke(taunt, () => 
		{
			SpawnSplashes();
		});
	}
	
	void SpawnSplashes()
	{
		_timerRef.InitializeTimeBasedCallbacks((int)_SpawnTime, new TimeBasedCallBackInfo[]
		{
			new TimeBasedCallBackInfo()
			{
				_Time = _SpawnTime, 
				_Callback = SpawnComplete
			}
		});
		var nextSplash = 0;
		// The interval spreads splashes evenly: a _SpawnTime of 5 with 10 splashes gives one every
		// 0.5 seconds. The closure captures nextSplash, so it counts ticks across calls.
		_timerRef.AddRecurrentCallback( _SpawnTime/_NumberOfSpashes, () =>
		{
			var pos = GetNextSplashPos(nextSplash);
			CreateSplash(nextSplash, pos.x, pos.y, pos.z);
			nextSplash++;
		});
		_timerRef.StartTimer();
	}
	
	void SpawnComplete()
	{
		var taunt = new PokeConfigInfo(PokeType.Taunt, _EndTauntText);
		_pokeHandler.ShowPoke(taunt, ()=> 
		{
			ClearSplashes();
			gameObject.SetActive(false);
			if (_OnPokeComplete != null)
			{
				_OnPokeComplete();
			}
		});
	}
	
	void ClearSplashes()
	{
		foreach(var obj in _splashPool)
		{
			if(obj != null)
			{
				obj.SetActive(false);
			}
		}
	}
	
	void CreateSplash(int splashNum, float x, float y, float s)
	{
		if(_refObject == null)
		{
			return;
		}
		var obj = GetNextSplashObject(splashNum);
		obj.SetActive(true);
		obj.transform.localScale = Vector3.one * s;
		var rTrans = obj.GetComponent<RectTransform>();
		// Maps normalized 0..1 to pixels around the midpoint. An x of 0.1 on a 1000-pixel-wide
		// screen gives -400.
		rTrans.anchoredPosition = new Vector2((x-0.5f) * Screen.width, (y-0.5f) * Screen.height);
		var child = obj.transform.GetChild(0);
		if (child == null)
		{
			throw new Exception("Splash Holder Object not present for Pitchkaari");
		}
		var image = child.GetComponent<Image>();
		if (image == null)
		{
			throw new Exception("Image Component not present for Pitchkaari Splash Holder");	
		}
		image.color = GetNextSplashColor(splashNum);
	}
	#endregion
	public PokeType GetTauntType()
	{ 
		return PokeType.Pitchkaari;
	}

	/// <summary>
	/// Indices past the end of the colour array fall back to 0. With 3 colours, splashes 3 and up
	/// all take the first colour.
	/// </summary>
	Color GetNextSplashColor(int ind)
	{
		if (ind >= _Colors.Length)
		{
			ind = 0;
		}
		return _Colors[ind];
	}
}
