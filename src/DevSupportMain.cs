/*
 * Holds debug figures: a running mean of reported iteration counts and, each frame, the speed of
 * the controller on the object named bheem.
 */
using UnityEngine;

public class DevSupportMain : MonoBehaviour {

	static DevSupportMain _I;

	public float _AvergeIterationsPerCall;
	float _NumberOfIterationRegistrations;
	PlayerController _PC;
	public float _PlayerForwardSpeed;

	// Use this for initialization
	void Awake () {
		_I = this;
	}

	void Start()
	{
		_PC = GameObject.Find("bheem").GetComponent<PlayerController>();
	}

	public static void RegiterIterationsForOneCall(int iterations)
	{
		if (!_I)
			return;
		// Turns the mean back into a sum, adds the new value and divides by the new count: a mean
		// of 4 over 2 calls plus 7 gives 5.
		_I._AvergeIterationsPerCall *= _I._NumberOfIterationRegistrations;
		_I._NumberOfIterationRegistrations++;
		_I._AvergeIterationsPerCall += iterations;
		_I._AvergeIterationsPerCall /= _I._NumberOfIterationRegistrations;
	}

	void Update()
	{
		_PlayerForwardSpeed = _PC._CurVelocity.magnitude;
	}
}
