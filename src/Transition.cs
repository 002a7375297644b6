/*
 * Eases a value between two endpoints along an AnimationCurve as Update advances its clock,
 * reporting each step.
 */
using UnityEngine;
using System;

public class Transition 
{
	
	public Action<float> OnUpdate;
	public Action OnComplete;

	float _startTime;
	float _endTime;
	float _startValue;
	float _endValue;
	float _time;
	AnimationCurve _Curve;

	public Transition(AnimationCurve curve, float startTime, float endTime, float startValue, float endValue)
	{
		_Curve = curve;
		_startTime = startTime;
		_endTime = endTime;
		_startValue = startValue;
		_endValue = endValue;
	
	}

	/// <summary>
	/// The value uses _time before deltaTime is added: times 0 to 1, values 0 to 10, a linear curve
	/// and steps of 0.5 report 0, 5, 10, completing on the third call. Callbacks are cleared only
	/// when OnComplete was set.
	/// </summary>
	public void Update(float deltaTime)
	{
		var factor = (_time - _startTime) / (_endTime - _startTime);
		var updateValue = _startValue + (_endValue - _startValue) * _Curve.Evaluate(factor);

		_time += deltaTime;

		if(OnUpdate != null)
		{
			OnUpdate(updateValue);
		}

		if(factor >= 1)
		{
			if(OnComplete != null)
			{
				OnComplete();
				OnComplete = null;
				OnUpdate = null;
			}
		}

	}

}
