/*
 * Turns the game and background cameras upside down, holds them there, then turns them back, with
 * a taunt before and after. After the start taunt, RotateWorld rolls the cameras from 0 to 180
 * degrees. InvertCompleted then holds at 180 for _InvertWaitTime, shows the end taunt and rolls
 * from 180 to 360. RevertCompleted snaps to 0, hides the object and calls the stored callback.
 * Initialize must come first to cache the cameras and handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AddaInvertPoke : MonoBehaviour, AddaPoke 
{
	public AnimationCurve _InvertAnimCurve;
	public float _InvertTime;
	public AnimationCurve _RevertAnimCurve;
	public float _RevertTime;
	public float _InvertWaitTime;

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
			StartCoroutine(RotateWorld(_InvertTime, _InvertAnimCurve, 0, 180, InvertCompleted));
		});
	}
	
	void InvertCompleted()
	{
		// Start and end are both 180, so diffRot is 0 and the curve has no effect. This run only
		// waits while the cameras stay inverted.
		StartCoroutine(RotateWorld(_InvertWaitTime, _InvertAnimCurve, 180, 180, ()=> 
		{
			var taunt = new PokeConfigInfo(PokeType.Taunt, _EndTauntText);
			_pokeHandler.ShowPoke(taunt, ()=> 
			{
				// Ending at 360 rather than 0 keeps the roll going in the same direction,
				// completing a full turn.
				StartCoroutine(RotateWorld(_RevertTime, _RevertAnimCurve, 180, 360, RevertCompleted));
			});
		}));
	}
	
	void RevertCompleted()
	{
		SetWorldRotation(0);
		gameObject.SetActive(false);
		if (_OnPokeComplete != null)
		{
			_OnPokeComplete();
		}
	}
	
	private IEnumerator RotateWorld(float duration, AnimationCurve curve, float startRot, float endRot, Action onFinish)
	{
		float time = 0f;
		float diffRot = endRot-startRot;
		while (time < duration)
		{
			// Interpolates by the curve value: in the revert pass, a value of 0.5 gives 180 + 0.5
			// * 180 = 270 degrees.
			float val = (curve.Evaluate(time/duration) * diffRot) + startRot;
			SetWorldRotation(val);
			time += GameManager.DeltaTime;
			yield return null;
		}
		SetWorldRotation(endRot);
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
		return PokeType.Invert;
	}
}
