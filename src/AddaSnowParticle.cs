/*
 * Animates a fixed pool of snowflake copies in this object's local space. Initialize spawns the
 * pool once, giving each flake a random position, size and speeds. FixedUpdate moves each flake
 * down and sideways and wraps it back into the area between the origin and _TopRightPoint.
 * ReverseXDirection keeps flipping each flake's own sideways speed, while the wind term stays the
 * same.
 */
using System;
using PelviVex.Core.Utils;
using UnityEngine;

public class AddaSnowParticle : MonoBehaviour
{
    [SerializeField] private int _PoolSize = 15;
    [SerializeField] private GameObject GO;
    [SerializeField] private float _MinScale = 0.2f;
    [SerializeField] private float _MaxScale = 0.4f;
    [SerializeField] private int _MinSpeed = 30;
    [SerializeField] private int _MaxSpeed = 70;
    [SerializeField] private int _MinSpeedX = -10;
    [SerializeField] private int _MaxSpeedX = 10;
    [SerializeField] private int _WindSpeed = 10;
    [SerializeField] private int _Booster = 10;

    private GameObject[] _SnowPool;
    private float[] _SnowSpeed;
    private float[] _SnowSpeedX;
    private Vector3 _TopRightPoint = Vector3.zero;

    private void Start()
    {
        // The camera's top-right viewport corner, doubled, bounds the spawn and wrap area. It must
        // be set before Initialize, because the spawn positions read it.
        _TopRightPoint = CameraAssistant.UICamera().ViewportToWorldPoint(new Vector3(1, 1, 0)) * 2;
        Initialize();
        Extensions.RunLater(this, 3f, ReverseXDirection);
    }

    private void ReverseXDirection()
    {
        for (int i = 0; i < _SnowPool.Length; i++)
        {
            _SnowSpeedX[i] *= -1;
        }
        // The method hands itself back to RunLater, so the flips repeat for as long as RunLater
        // keeps calling it.
        Extensions.RunLater(this, 3f, ReverseXDirection);
    }

    private void FixedUpdate()
    {
        for (int i = 0; i < _SnowPool.Length; i++)
        {
            // The sideways part of the motion is the flake's own speed plus the constant wind.
            // Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
            Vector3 velocity = new Vector3(_SnowSpeedX[i] + _WindSpeed, -_SnowSpeed[i], 0);
            _SnowPool[i].transform.Translate(velocity * Time.deltaTime);

            // A flake that falls below zero is respawned on the top edge at a random x.
            if (_SnowPool[i].transform.localPosition.y < 0)
            {
                _SnowPool[i].transform.localPosition = new Vector3(UnityEngine.Random.Range(0, _TopRightPoint.x), _TopRightPoint.y, 0);
            }
            // The horizontal edges wrap around: leaving at the left puts a flake on the right edge
            // at the same height, and the next check handles the reverse.
            if (_SnowPool[i].transform.localPosition.x < 0)
            {
                _SnowPool[i].transform.localPosition = new Vector3(_TopRightPoint.x, _SnowPool[i].transform.localPosition.y, 0);
            }


            if (_SnowPool[i].transform.localPosition.x > _TopRightPoint.x)
            {
                _SnowPool[i].transform.localPosition = new Vector3(0, _SnowPool[i].transform.localPosition.y, 0);
            }


        }
    }

    private void Initialize()
    {
        // The guard keeps a second call from spawning another pool.
        if (_SnowPool != null) return;

        _SnowPool = new GameObject[_PoolSize];

        _SnowSpeed = new float[_PoolSize];
        _SnowSpeedX = new float[_PoolSize];

        for (int i = 0; i < _SnowPool.Length; i++)
        {
            _SnowPool[i] = Instantiate(GO, Vector3.zero, Quaternion.identity);
            _SnowPool[i].transform.SetParent(gameObject.transform);

            _SnowPool[i].transform.localPosition = new Vector3(UnityEngine.Random.Range(0, _TopRightPoint.x), UnityEngine.Random.Range(0, _TopRightPoint.y), 0);

            float scale = UnityEngine.Random.Range(_MinScale, _MaxScale);
            _SnowPool[i].transform.localScale = Vector3.one * scale;

            // The int overload of Random.Range excludes the maximum, so the base speed falls in
            // 30..69. For example, 50 × scale 0.3 × booster 10 gives 150 units per second, so
            // larger flakes fall faster.
            _SnowSpeed[i] = UnityEngine.Random.Range(_MinSpeed, _MaxSpeed) * scale * _Booster;
            _SnowSpeedX[i] = UnityEngine.Random.Range(_MinSpeedX, _MaxSpeedX) * scale * _Booster;
        }
    }
}
