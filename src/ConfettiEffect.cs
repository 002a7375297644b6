/*
 * Pooled UI confetti emitter. Initialize instantiates a fixed pool of random templates as
 * children, each with a random rotation and colour. Live particles are kept packed below
 * _NextAvailableParticle: a spawn activates the next slot, and a disposal swaps the expired slot
 * with the last live one, so slots are reused. One coroutine spawns at _SpawnRate per second.
 * Another moves particles each frame and ends once spawning has stopped and no particle is live.
 * Disabling destroys the pool, so the next start builds a new one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ConfettiEffect : MonoBehaviour
{
    [SerializeField]
    private int _PoolSize = 15;
    [SerializeField]
    private float _MinScale = 0.2f;
    [SerializeField]
    private float _MaxScale = 0.4f;
    [SerializeField]
    private int _MinSpeedY = 30;
    [SerializeField]
    private int _MaxSpeedY = 70;
    [SerializeField]
    private int _MinSpeedX = -10;
    [SerializeField]
    private int _MaxSpeedX = 10;
    [SerializeField]
    private float _MinLifetime = 0.5f;
    [SerializeField]
    private float _MaxLifetime = 2f;
    /// <summary>
    /// Particles per second; zero makes the interval infinite, so only the particle spawned
    /// directly by StartSpawning appears.
    /// </summary>
    [SerializeField]
    private int _SpawnRate = 1;
    [SerializeField]
    private GameObject[] _Templates;
    [SerializeField]
    private Color[] _Colors;

    [SerializeField]
    private Vector3 _Gravity;
    [SerializeField]
    private Vector3 _AngularVelocity;
    [SerializeField]
    private Vector3 _InitialAngleMin;
    [SerializeField]
    private Vector3 _InitialAngleMax;
    [SerializeField]
    private bool _StartSpawningOnEnable;

    /// <summary>
    /// The three arrays are parallel and must always be reordered together; entries at indices
    /// below _NextAvailableParticle are live.
    /// </summary>
    private GameObject[] _ParticlePool;
    private Vector3[] _ParticleSpeed;
    private float[] _ParticleLifetime;

    private float _LastSpawnTime;
    private float _SpawnTimeForOneParticle;
    private Coroutine _UpdateCR;
    private Coroutine _SpawnCR;

    private int _NextAvailableParticle;
    private bool _IsInitialised;
    private bool _Spawning;

    public bool IsSpawning
    {
        get { return _Spawning; }
    }

    void OnEnable()
    {
        // Example: rate 4 gives 0.25 s per particle.
        _SpawnTimeForOneParticle = 1f / _SpawnRate;

        if(_StartSpawningOnEnable)
            StartSpawning();
    }

    private void Initialize()
    {
        if (_IsInitialised)
            return;

        _ParticlePool = new GameObject[_PoolSize];
        _ParticleSpeed = new Vector3[_PoolSize];
        _ParticleLifetime = new float[_PoolSize];
        for (int i = 0; i < _PoolSize; i++)
        {
            // The int overload of Random.Range excludes its maximum, so every template index can
            // be picked.
            _ParticlePool[i] = Instantiate(_Templates[Random.Range(0, _Templates.Length)], Vector3.zero, Quaternion.identity);
            _ParticlePool[i].transform.SetParent(gameObject.transform);

            float angleX = Random.Range(_InitialAngleMin.x, _InitialAngleMax.x);
            float angleY = Random.Range(_InitialAngleMin.y, _InitialAngleMax.y);
            float angleZ = Random.Range(_InitialAngleMin.z, _InitialAngleMax.z);
            _ParticlePool[i].transform.Rotate(new Vector3(angleX, angleY, angleZ));

            _ParticlePool[i].GetComponent<Image>().color = _Colors[Random.Range(0, _Colors.Length)];
        }

        _NextAvailableParticle = 0;
        _IsInitialised = true;
    }

    public void StartSpawning()
    {
        if (_Spawning)
        {
            Debug.LogWarning("One spawn coroutine already running!");
            return;
        }

        if (!_IsInitialised)
            Initialize();

        _LastSpawnTime = Time.time;
        // One particle appears at once instead of after the first interval.
        SpawnParticle();
        _SpawnCR = StartCoroutine(SpawnCR());

        _Spawning = true;

        if (_UpdateCR != null)
            StopCoroutine(_UpdateCR);
        _UpdateCR = StartCoroutine(UpdateParticles());
    }

    IEnumerator SpawnCR()
    {
        while (true)
        {
            if (Time.time - _LastSpawnTime >= _SpawnTimeForOneParticle)
            {
                // ToInt32 rounds to nearest, with halves going to even. Example: 0.1 s interval
                // and 0.25 s elapsed gives 2.5, which rounds to 2. A full pool leaves
                // _LastSpawnTime unchanged, so elapsed time keeps growing and a burst fills the
                // slots as they free.
                int particles = System.Convert.ToInt32((Time.time - _LastSpawnTime) / _SpawnTimeForOneParticle);
                for (int i = 0; i < particles; i++)
                    SpawnParticle();
            }

            yield return null;
        }
    }

    void SpawnParticle()
    {
        if (_NextAvailableParticle < _PoolSize)
        {
            _LastSpawnTime = Time.time;
            _ParticlePool[_NextAvailableParticle].SetActive(true);
            _ParticlePool[_NextAvailableParticle].transform.localPosition = Vector3.zero;
            _ParticlePool[_NextAvailableParticle].transform.localScale = Vector3.one * Random.Range(_MinScale, _MaxScale);
            // Integer Range excludes the max, so with the defaults X falls in -10..9 and Y in
            // 30..69; Z stays 0.
            _ParticleSpeed[_NextAvailableParticle] = new Vector3(Random.Range(_MinSpeedX, _MaxSpeedX), Random.Range(_MinSpeedY, _MaxSpeedY));
            _ParticleLifetime[_NextAvailableParticle] = Random.Range(_MinLifetime, _MaxLifetime);

            _NextAvailableParticle++;
        }
    }

    public void StopSpawning()
    {
        if (_SpawnCR != null)
            StopCoroutine(_SpawnCR);

        // The update coroutine is left running so live particles can finish falling and expire.
        _Spawning = false;
    }

    IEnumerator UpdateParticles()
    {
        while (_Spawning || _NextAvailableParticle > 0)
        {
            int i = 0;
            while (i < _NextAvailableParticle)
            {
                // Every frame advances by Time.fixedDeltaTime, and the angular velocity is added
                // as a per-frame rotation.
                _ParticlePool[i].transform.localPosition += _ParticleSpeed[i] * Time.fixedDeltaTime;
                _ParticlePool[i].transform.localEulerAngles += _AngularVelocity;
                _ParticleSpeed[i] += _Gravity * Time.fixedDeltaTime;

                _ParticleLifetime[i] -= Time.fixedDeltaTime;
                if (_ParticleLifetime[i] <= 0)
                    DisposeParticle(i);
                else
                    i++;   // Move to next particle
            }

            yield return null;
        }
    }

    /// <summary>
    /// Example: live slots 0..4, dispose 1, count becomes 4, and slots 1 and 4 are swapped, so live
    /// slots 0..3 stay contiguous. The disposed object sits just past them, ready for reuse.
    /// </summary>
    private void DisposeParticle(int index)
    {
        _ParticlePool[index].SetActive(false);
        _NextAvailableParticle--;
        if (index != _NextAvailableParticle)
        {
            _ParticlePool.Swap(index, _NextAvailableParticle);
            _ParticleSpeed.Swap(index, _NextAvailableParticle);
            _ParticleLifetime.Swap(index, _NextAvailableParticle);
        }
    }

    void OnDisable()
    {
        StopImmediately();
    }

    private void StopImmediately()
    {
        StopSpawning();
        if(_UpdateCR != null)
            StopCoroutine(_UpdateCR);
        if (_ParticlePool != null)
            for (int i = 0; i < _ParticlePool.Length; i++)
                Destroy(_ParticlePool[i]);
        // Clearing the pool and the flag forces StartSpawning to build a fresh pool next time.
        _ParticlePool = null;
        _NextAvailableParticle = 0;
        _IsInitialised = false;
    }
}
