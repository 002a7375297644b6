/*
 * Slides a fog panel horizontally across the screen and back, with a taunt before and after.
 * Execute puts the panel at the position captured in Awake. The chain then runs start taunt,
 * ShowFog, WaitOnFog, end taunt and RemoveFog, each stage started from the previous stage's
 * completion callback. RemoveFog hides the object and calls the stored callback. All timed stages
 * go through RunUpdateFor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AddaFogPoke : MonoBehaviour, AddaPoke 
{
	public RectTransform _FogRectTrans;
	public AnimationCurve _MoveInAnimCurve;
	public float _MoveInDuration;
	public AnimationCurve _MoveOutAnimCurve;
	public float _MoveOutDuration;
	public float _WaitDuration;
	[Range(0,100)] public int _Coverage;

	public string _StartTauntText = string.Empty;
	public string _EndTauntText = string.Empty;
	private AddaPokeHandler _pokeHandler;
	private Action _OnPokeComplete;
	private Vector2 _initPosition;
	private Vector2 _finalPosition;
	void Awake()
	{
		_initPosition = _FogRectTrans.anchoredPosition;
	}
	#region AddaPoke
	public void Initialize(PokeConfigInfo config, AddaPokeHandler pokeHandler)
	{
		_pokeHandler = pokeHandler;
		// Coverage is a percentage that sets the target x. With 70 coverage on a 1080-pixel-wide
		// screen, diffX is 0.3 and the target x is 324, while y keeps its initial value.
		float diffX = (100 - _Coverage) / 100f;
		_finalPosition = new Vector2(diffX * Screen.width, _initPosition.y);
	}

	public void Execute(Action onComplete)
	{
		gameObject.SetActive(true);
		_OnPokeComplete = onComplete;
		_FogRectTrans.anchoredPosition = _initPosition;
		var taunt = new PokeConfigInfo(PokeType.Taunt, _StartTauntText);
			_pokeHandler.ShowPoke(taunt, ()=> 
			{
				ShowFog();
			});
	}

	void ShowFog()
	{
		var diffPosition = _finalPosition - _initPosition;
		StartCoroutine(RunUpdateFor(_MoveInDuration, (t)=> 
		{
			MoveFogObject(t/_MoveInDuration, _MoveInAnimCurve, diffPosition);
		}, ()=>
		{
			WaitOnFog();
		}));
	}

	void WaitOnFog()
	{
		// An empty update makes this a pure delay of _WaitDuration before the end taunt is shown.
		StartCoroutine(RunUpdateFor(_WaitDuration, (t)=> 
		{}, ()=>
		{
			var taunt = new PokeConfigInfo(PokeType.Taunt, _EndTauntText);
			_pokeHandler.ShowPoke(taunt, ()=> 
			{
				RemoveFog();
			});
		}));
	}

	void RemoveFog()
	{
		var diffPosition = _finalPosition - _initPosition;
		StartCoroutine(RunUpdateFor(_MoveOutDuration, (t)=> 
		{
			// Passing 1 minus the normalized time runs the curve backwards from 1 to 0, so the
			// panel returns toward its initial position.
			MoveFogObject(1-(t/_MoveOutDuration), _MoveOutAnimCurve, diffPosition);
		}, ()=>
		{
			gameObject.SetActive(false);
			if (_OnPokeComplete != null)
			{
				_OnPokeComplete();
			}
		}));
	}

	void MoveFogObject(float t, AnimationCurve curve, Vector2 diffPosition)
	{
		float val = (curve.Evaluate(t));
		_FogRectTrans.anchoredPosition = (_initPosition + ((diffPosition)*val));
	}

	/// <summary>
	/// Counts duration down by the frame delta and passes the elapsed time to onUpdate once per
	/// frame. A duration of zero or less calls onComplete at once, with no update.
	/// </summary>
	IEnumerator RunUpdateFor(float duration, Action<float> onUpdate, Action onComplete)
	{
		var t = duration;
		while (t > 0)
		{
			t -= GameManager.DeltaTime;
			onUpdate(duration-t);
			yield return null;
		}
		onComplete();
	}
	#endregion
	public PokeType GetTauntType()
	{ 
		return PokeType.FogOfWar;
	}
}
