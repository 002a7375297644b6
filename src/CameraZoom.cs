using UnityEngine;

/// <summary>
/// Moves and zooms the game camera: its resting place (set by the terrain for the start screen),
/// a focus that zooms in on an object for a moment (a milestone, a death) and back out, and a
/// short shake when the player lands badly or stumbles.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraZoom : MonoBehaviour
{
    public float _ShakeDuration = 0.3f;
    public float _ShakeAmplitude = 1.0f;

    static CameraZoom _instance;

    Camera _camera;
    Vector3 _defaultPos;
    float _defaultSize;

    // Where the camera is now (before shake) and its size; each frame they move this share of the
    // way to the goal (1 jumps there).
    Vector3 _pos;
    float _size;
    float _moveSpeed = 1.0f;

    bool _focusActive;
    GameObject _focusTarget;
    float _focusSize;
    bool _lockToTarget;
    Vector2 _lockOffset;
    Vector3 _focusPos;

    float _shakeTimeRemaining;

    public static CameraZoom GetInstance()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType<CameraZoom>();
        }
        return _instance;
    }

    public static void ShakeCamera()
    {
        CameraZoom zoom = GetInstance();
        if (zoom != null)
        {
            zoom._shakeTimeRemaining = zoom._ShakeDuration;
        }
    }

    /// <summary>
    /// How far the camera is zoomed from its resting size: 0 at rest, -0.25 when the view is a
    /// quarter smaller.
    /// </summary>
    public float ZoomFactor
    {
        get { return _camera.orthographicSize / _defaultSize - 1.0f; }
    }

    void Awake()
    {
        _instance = this;
        _camera = GetComponent<Camera>();
        _defaultPos = _pos = transform.position;
        _defaultSize = _size = _camera.orthographicSize;
    }

    public void SetDefaultCamPos(Vector2 pos)
    {
        _defaultPos.x = pos.x;
        _defaultPos.y = pos.y;
        if (!_focusActive)
        {
            _pos = _defaultPos;
            transform.position = _pos;
        }
    }

    /// <summary>
    /// Zooms to size, closing that fraction (speed) of the gap each frame; a locked focus follows
    /// the target at the offset, else the camera goes to where the target was.
    /// </summary>
    public void StartCameraFocus(GameObject target, float size, float speed, bool lockToTarget, Vector2 lockOffset)
    {
        _focusActive = true;
        _focusTarget = target;
        _focusSize = size;
        _moveSpeed = Mathf.Clamp01(speed);
        _lockToTarget = lockToTarget;
        _lockOffset = lockOffset;
        _focusPos = target.transform.position + (Vector3)lockOffset;
    }

    // Back to the resting place and size at the focus' speed.
    public void EndCameraFocus()
    {
        _focusActive = false;
        _focusTarget = null;
    }

    public void ResetCameraForValley()
    {
        _focusActive = false;
        _focusTarget = null;
        _shakeTimeRemaining = 0.0f;
        _moveSpeed = 1.0f;
        _pos = _defaultPos;
        _size = _defaultSize;
        transform.position = _pos;
        _camera.orthographicSize = _size;
    }

    void LateUpdate()
    {
        Vector3 goalPos = _defaultPos;
        float goalSize = _defaultSize;
        if (_focusActive)
        {
            goalSize = _focusSize;
            goalPos = _focusPos;
            if (_lockToTarget && _focusTarget != null)
            {
                goalPos = _focusTarget.transform.position + (Vector3)_lockOffset;
            }
            goalPos.z = _defaultPos.z;
        }

        _pos += (goalPos - _pos) * _moveSpeed;
        _size += (goalSize - _size) * _moveSpeed;
        if (!_focusActive && (goalPos - _pos).sqrMagnitude < 0.0001f && Mathf.Abs(goalSize - _size) < 0.01f)
        {
            _pos = goalPos;
            _size = goalSize;
            _moveSpeed = 1.0f;
        }

        // The shake fades out over its duration; it counts real time, as a focus may slow the game.
        Vector3 shake = Vector3.zero;
        if (_shakeTimeRemaining > 0.0f)
        {
            shake = (Vector3)(Random.insideUnitCircle * _ShakeAmplitude * (_shakeTimeRemaining / _ShakeDuration));
            _shakeTimeRemaining -= Time.unscaledDeltaTime;
        }

        transform.position = _pos + shake;
        _camera.orthographicSize = _size;
    }
}
