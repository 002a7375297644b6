/*
 * Spreads scaled splash objects over the screen during _SpawnTime, with a taunt before and after.
 * Initialize caches the timer and the first child as a template, and builds once a set of random
 * positions and an empty pool, both sized by _NumberOfSpashes. Execute reshuffles the positions
 * each run. SpawnSplashes schedules one splash per interval and SpawnComplete at _SpawnTime.
 * SpawnComplete shows the end taunt, then deactivates the splashes and this object and invokes the
 * stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TimerCallbacks))]
public class AddaTarPoke : MonoBehaviour, AddaPoke {
	public float _SpawnTime;
	public float _FadeOutTime;
	public int _NumberOfSpashes;
	public float _MaxSize;
	public float _MinSize;
	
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
		// These null checks mean the arrays are built only on the first Initialize. Later changes
		// to _NumberOfSpashes leave their size unchanged.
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
	/// Instantiates a slot's object only when it is first needed, parents it under this object, and
	/// reuses it in later runs. An index past the pool falls back to slot 0.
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
	/// Splits the entries into four quadrant blocks, with z holding the scale. With 7 entries,
	/// block is 1: index 0 is lower-left, 1 lower-right, 2 upper-right, and 3 to 6 upper-left,
	/// because the last loop takes the remainder.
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
		// With a _SpawnTime of 4 and 8 splashes, one splash appears every 0.5 seconds. The
		// nextSplash counter lives in the closure and advances each tick.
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
	
	/// <summary>
	/// Skips slots that were never created; the objects stay in the pool for the next run.
	/// </summary>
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
		// Centres normalized coordinates on the screen: a y of 0.9 on an 800-pixel-high screen
		// gives 320.
		rTrans.anchoredPosition = new Vector2((x-0.5f) * Screen.width, (y-0.5f) * Screen.height);
	}
	#endregion
	public PokeType GetTauntType()
	{ 
		return PokeType.Tar;
	}
}
