/*
 * Rolls the game and background cameras around Z as a shaking effect, with a taunt before and
 * after. Execute stores the caller's callback and asks the handler to show the start taunt. When
 * that taunt finishes, the ShakeWorld coroutine runs. ShakeCompleted then shows the end taunt, and
 * only after that does it hide this object and invoke the stored callback. Initialize must run
 * before Execute, because it supplies the handler and caches both cameras that SetWorldRotation
 * writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AddaEarthShakerPoke : MonoBehaviour, AddaPoke 
{
	public AnimationCurve _ShakeAnimCurve;
	public float _ShakeAmplitude;
	public float _ShakeTime;

	public string _StartTauntText = string.Empty;
	public string _EndTauntText = string.Empty;
	private AddaPokeHandler _pokeHandler;
	private Camera _gameCameraRef;
	private Camera _bgCameraRef;
	private Action _OnPokeComplete;

	public void Initialize(PokeConfigInfo config, AddaPokeHandler pokeHandler)
	{
		_pokeHandler = pokeHandler;
		if (_gameCameraRef == null)
		{
			_gameCameraRef = CameraAssistant.GameCamera();
		}
		if (_bgCameraRef == null)
		{
			_bgCameraRef = CameraAssistant.BGCamera();
		}
	}
	
	public void Execute(Action onComplete = null)
	{
		_OnPokeComplete = onComplete;
		gameObject.SetActive(true);
		var taunt = new PokeConfigInfo(PokeType.Taunt, _StartTauntText);
		_pokeHandler.ShowPoke(taunt, ()=> 
		{
			StartCoroutine(ShakeWorld(_ShakeTime, _ShakeAnimCurve, _ShakeAmplitude, ShakeCompleted));
		});
	}
	
	void ShakeCompleted()
	{
		var taunt = new PokeConfigInfo(PokeType.Taunt, _EndTauntText);
		_pokeHandler.ShowPoke(taunt, () => 
		{
			gameObject.SetActive(false);
			if (_OnPokeComplete != null)
			{
				_OnPokeComplete();
			}
		});
	}

	/// <summary>
	/// Each frame samples the curve at normalized time time/duration and scales it by amplitude to
	/// get degrees. With amplitude 5 and a curve value of 0.5 mid-shake, both cameras roll 2.5
	/// degrees. A duration of zero or less skips the loop entirely.
	/// </summary>
	private IEnumerator ShakeWorld(float duration, AnimationCurve curve, float amplitude, Action onFinish)
	{
		float time = 0;
		while (time < duration)
		{
			float val = curve.Evaluate(time/duration) * amplitude;
			SetWorldRotation(val);
			time += GameManager.DeltaTime;
			yield return null;
		}
		// Resetting to 0 after the loop leaves the cameras upright, whatever the last sampled
		// value was.
		SetWorldRotation(0);
		if (onFinish != null)
		{
			onFinish();
		}
	}
	
	void SetWorldRotation(float val)
	{
		var q = Quaternion.Euler(0, 0, val);
		_gameCameraRef.transform.localRotation = q;
		_bgCameraRef.transform.localRotation = q;
	}
	
	public PokeType GetTauntType()
	{ 
		return PokeType.EarthShaker;
	}
}
