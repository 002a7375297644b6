using UnityEngine;

/// <summary>
/// Sits on the game camera and hands out the scene's three cameras: the game camera (its own),
/// the background camera and the UI camera.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraAssistant : MonoBehaviour
{
    public Camera _BGCamera;
    public Camera _UICamera;

    static CameraAssistant _instance;

    void Awake()
    {
        _instance = this;
    }

    // Found on first use too, so objects that wake before the camera still get it.
    static CameraAssistant Instance()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType<CameraAssistant>();
        }
        return _instance;
    }

    public static Camera GameCamera()
    {
        return Instance().GetComponent<Camera>();
    }

    public static Camera BGCamera()
    {
        return Instance()._BGCamera;
    }

    public static Camera UICamera()
    {
        return Instance()._UICamera;
    }
}
