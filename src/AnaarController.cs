/*
 * Starts the attached confetti effect whenever the object is enabled and, unless it is set to burn
 * continuously, stops it after _BurnDuration seconds; TryToFireAnaar repeats that timed burst only
 * while nothing is spawning.
 */
using UnityEngine;

public class AnaarController : MonoBehaviour
{
	private ConfettiEffect _ParticleEmitter;

	[SerializeField]
	private bool _ContinuousBurn;

	[SerializeField]
	private float _BurnDuration = 2.0f;

	void Awake()
	{
		_ParticleEmitter = GetComponent<ConfettiEffect>();
	}

	void OnEnable()
	{
		_ParticleEmitter.StartSpawning();

		if(!_ContinuousBurn)
		{
			this.RunLater(_BurnDuration, () => {
				_ParticleEmitter.StopSpawning();
			});
		}
	}

	public void TryToFireAnaar()
	{
		if(!_ContinuousBurn && !_ParticleEmitter.IsSpawning)
		{
			_ParticleEmitter.StartSpawning();

			this.RunLater(_BurnDuration, () => {
				_ParticleEmitter.StopSpawning();
			});
		}
	}
}
