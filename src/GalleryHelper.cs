using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The gallery screen: shows the picked photo behind a fixed crop frame (the player drags it with
/// MoveWithMouse, which sits on the photo), and the crop button hands the part under the frame to
/// UnityBobbleAdapter.
/// </summary>
public class GalleryHelper : MonoBehaviour
{
    public RawImage _Photo;
    public Button _CropButton;
    public Vector2 _FrameSize = new Vector2(360, 500);

    public Action onSnap;

    Texture2D _Texture;
    float _Scale = 1f;

    void Awake()
    {
        _CropButton.onClick.AddListener(() =>
        {
            if (_Texture != null && onSnap != null)
            {
                onSnap();
            }
        });
    }

    /// <summary>
    /// onSelected gets (didSelect, photo); backing out of the phone's picker gives (false, null).
    /// </summary>
    public void SelectImageFromGallery(Action<bool, Texture2D> onSelected)
    {
        PhoneApps.PickGalleryPhoto(photo => onSelected(photo != null, photo));
    }

    /// <summary>
    /// Scales the photo so it covers the frame, and centres it.
    /// </summary>
    public void SetupWithTexture(Texture2D photo)
    {
        _Texture = photo;
        _Scale = Mathf.Max(_FrameSize.x / photo.width, _FrameSize.y / photo.height);
        _Photo.texture = photo;
        _Photo.rectTransform.sizeDelta = new Vector2(photo.width * _Scale, photo.height * _Scale);
        _Photo.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Stops the drag and cuts out the photo's pixels under the frame; onDone gets (didSucceed,
    /// bobbleID or error code, bobblePath, gender).
    /// </summary>
    public void CropPicture(Action<bool, string, string, string> onDone)
    {
        MoveWithMouse mover = _Photo.GetComponent<MoveWithMouse>();
        if (mover != null)
        {
            mover._ShouldMouseMove = false;
        }
        if (_Texture == null)
        {
            onDone(false, BobbleAI.BobbleSDK.ErrorInAPICall, null, null);
            return;
        }

        int w = Mathf.Min(_Texture.width, Mathf.RoundToInt(_FrameSize.x / _Scale));
        int h = Mathf.Min(_Texture.height, Mathf.RoundToInt(_FrameSize.y / _Scale));
        // The frame's centre, in photo pixels, moves opposite to the dragged photo.
        Vector3 offset = _Photo.transform.localPosition;
        float centreX = _Texture.width / 2f - offset.x / _Scale;
        float centreY = _Texture.height / 2f - offset.y / _Scale;
        int x = Mathf.Clamp(Mathf.RoundToInt(centreX - w / 2f), 0, _Texture.width - w);
        int y = Mathf.Clamp(Mathf.RoundToInt(centreY - h / 2f), 0, _Texture.height - h);

        Texture2D crop = new Texture2D(w, h);
        crop.SetPixels(_Texture.GetPixels(x, y, w, h));
        crop.Apply();
        UnityBobbleAdapter.MakeBobbleHead(crop, onDone);
    }
}
