using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The selfie screen: runs the front camera into the preview, and the snap button takes the
/// frame that UnityBobbleAdapter turns into a head.
/// </summary>
public class SelfieHelper : MonoBehaviour
{
    public RawImage _CameraPreview;
    public Button _SnapButton;

    public Action onSnap;

    WebCamTexture _Camera;

    void Awake()
    {
        _SnapButton.onClick.AddListener(Snap);
    }

    void OnDisable()
    {
        StopAndClearCamera();
    }

    /// <summary>
    /// Only while the camera runs, so a second tap during head making does nothing.
    /// </summary>
    public void Snap()
    {
        if (_Camera != null && _Camera.isPlaying && onSnap != null)
        {
            onSnap();
        }
    }

    public bool CanTakeSelfie()
    {
        return FrontCameraIndex() >= 0;
    }

    public void SetupWithCamera()
    {
        int index = FrontCameraIndex();
        if (index < 0)
        {
            Debug.LogWarning("No front camera for the selfie");
            return;
        }
        if (_Camera == null)
        {
            _Camera = new WebCamTexture(WebCamTexture.devices[index].name);
        }
        _Camera.Play();
        _CameraPreview.texture = _Camera;
    }

    /// <summary>
    /// The camera is paused on the taken frame; onDone gets (didSucceed, bobbleID or error code,
    /// bobblePath, gender).
    /// </summary>
    public void ReallyTakePicture(Action<bool, string, string, string> onDone)
    {
        if (_Camera == null || !_Camera.isPlaying)
        {
            onDone(false, BobbleAI.BobbleSDK.ErrorInAPICall, null, null);
            return;
        }
        Texture2D photo = new Texture2D(_Camera.width, _Camera.height);
        photo.SetPixels(_Camera.GetPixels());
        photo.Apply();
        _Camera.Pause();
        UnityBobbleAdapter.MakeBobbleHead(photo, onDone);
    }

    public void StopAndClearCamera()
    {
        if (_Camera != null)
        {
            _Camera.Stop();
            _Camera = null;
        }
        if (_CameraPreview != null)
        {
            _CameraPreview.texture = null;
        }
    }

    int FrontCameraIndex()
    {
        WebCamDevice[] devices = WebCamTexture.devices;
        return Array.FindIndex(devices, d => d.isFrontFacing);
    }
}
