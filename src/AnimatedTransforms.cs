using UnityEngine;

/// <summary>
/// Moves the object's local x about its starting place by the value of _XVariation over time.
/// _XVariation.OnLoop fires each time its curve loops.
/// </summary>
public class AnimatedTransforms : MonoBehaviour
{
    public Variation _XVariation;

    private Vector3 _startPos;
    private float _time;

    void Awake()
    {
        if (_XVariation._Variation == null)
            _XVariation._Variation = new AnimationCurve();
        if (_XVariation._TimeScale == 0)
            _XVariation._TimeScale = 1f;
        _startPos = transform.localPosition;
    }

    void Update()
    {
        _time += Time.deltaTime;

        Vector3 pos = _startPos;
        pos.x += _XVariation.Evaluate(_time);
        transform.localPosition = pos;
    }
}
