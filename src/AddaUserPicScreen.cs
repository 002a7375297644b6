/*
 * Takes a selfie from the front webcam and returns it as a cropped Texture2D. Show opens the live
 * camera view. The capture button flashes, crops the current frame to the crop rect and switches
 * to a preview with a confirm button. Confirm stores the sprite as the active player picture and
 * passes the texture, possibly null, to the caller. Back from the preview resumes the camera. Back
 * from the camera view cancels and closes the window. As on the input screen, this class's static
 * fields save and restore BackButtonHandler state when an onBackButton is supplied.
 */
using System;
using PelviVex.Core.UI;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(UIWindow))]
public class AddaUserPicScreen : MonoBehaviour {

	static bool oldModeSelectorEnabled = false;

	[SerializeField] private RawImage _CameraPreview;
	[SerializeField] private RectTransform _CropRectRef;
	[SerializeField] private Image _FlashRef;
	[SerializeField] private float _FlashDuration = 1f;
	[SerializeField] private Image _PreviewRef;
	[SerializeField] private Button _ButtonClickRef;
	[SerializeField] private Button _ButtonConfirmRef;
	[SerializeField] private Text _TextRefTakeSelfie;
	[SerializeField] private Text _TextRefCantChange;

	private Action _OnBackButton;//if backbutton is pressed

	private UIWindow _winRef;

	private Action<Texture2D> _onCompleteCallback;
	private WebCamTexture _wctRef;
	private AspectRatioFitter _arf;
	private Texture2D _picTexture;

	//reset backbutton from this screen to default(homescreen screen)
	public static void ResetBackButtonToOld()
	{
		BackButtonHandler.IsModeSelectorAvailable = oldModeSelectorEnabled;
		BackButtonHandler.forModeSelectorScreen = oldOnModeSelectorEnabled;
	}

	//disable backbutton from here
	static Action oldOnModeSelectorEnabled;
	/// <summary>
	/// Saves the current mode-selector flag and a clone of its handler. It then sets the flag true
	/// and the handler to a no-op until ResetBackButtonToOld runs.
	/// </summary>
	public static void DisableBackButtonHandler()
	{
		
		oldModeSelectorEnabled = BackButtonHandler.IsModeSelectorAvailable;
		oldOnModeSelectorEnabled = (Action) BackButtonHandler.forModeSelectorScreen.Clone();
		
		BackButtonHandler.IsModeSelectorAvailable = true;
		BackButtonHandler.forModeSelectorScreen = () => {};
	}

	private UIWindow WindowRef {
		get {
			if (this._winRef == null) {
				this._winRef = GetComponent<UIWindow>();
			}
			return _winRef;
		}
	}

	public void Show(Action<Texture2D> onComplete, Action onBackButton = null) {
		if(onBackButton != null){
			_OnBackButton = onBackButton;
			DisableBackButtonHandler();
		}
		this._onCompleteCallback = onComplete;

		_FlashRef.gameObject.SetActive(false);
		ShowPicCaptureScreen();

		this.WindowRef.Show();
		this.WindowRef.SetOnBackButtonInterceptHandler(() => {
			OnBackButtonPressed();
		});
	}

	private void ShowPicCaptureScreen() {
		// The camera is only rebuilt when the window is opening from closed. Any previous
		// WebCamTexture is destroyed first. The close callback stops the camera and clears the
		// preview texture.
		if (this.WindowRef.IsClosed) {
			if (this._wctRef != null) {
				GameObject.Destroy(this._wctRef);
			}

			this._wctRef = GetWebCamTexture();
			// GetWebCamTexture returns null when there are no devices. The preview then shows the
			// default image, and a capture yields a null texture.
			if (this._wctRef == null) {                
				Debug.LogError("Processing user with default image in absense of camera!");				
				this._CameraPreview.texture = ChehraCache.DefaultChehra.texture;
			} else {
    			this._wctRef.Play();

				// When the feed is not vertically mirrored, the preview is flipped with an x scale
				// of -1. GetCroppedTexture reads that sign and applies a matching flip in the same
				// case.
				if (this._wctRef.videoVerticallyMirrored) {
					this._CameraPreview.rectTransform.localScale = new Vector3(1,1,1);
				} else {
					this._CameraPreview.rectTransform.localScale = new Vector3(-1,1,1);					
				}

				this._arf = _CameraPreview.gameObject.GetComponent<AspectRatioFitter>();
			}

			this.WindowRef.SetOnCloseCallback(() => {
				if (this._wctRef != null) {
					this._wctRef.Stop();
				}
				this._CameraPreview.texture = null;
			});
		}
		ShowUserPicScreen();
	}

	private void Update() {
		// Frames are skipped until the texture reports a width of at least 100. After that the
		// preview texture is set and the fitter gets width/height, for example 1280/720 ≈ 1.78.
		if (this._wctRef == null || this._wctRef.width < 100) {
      		return;
    	}
		this._CameraPreview.texture = this._wctRef;

		float ratio = (float)this._wctRef.width/(float)this._wctRef.height;
		if (this._arf != null) {
			this._arf.aspectRatio = ratio;
		}
	}	

	public void Close() {
		this.WindowRef.Close();
	}

	public void OnClickButtonPressed() {
		CBHAAnalyticsHandler.ReportUIButtonPress("UserPicScreen", "Click");
		// The button stays disabled until the flash ends. The crop below runs at once, so the
		// preview sprite is ready before ShowPreviewScreen shows it.
		_ButtonClickRef.interactable = false;
		Flash(() => {
			_ButtonClickRef.interactable = true;
			ShowPreviewScreen();
		});

		Texture2D tex = null;
		if (_CameraPreview.texture != null && _wctRef != null) {
			tex = GetCroppedTexture(_CameraPreview.texture, _CameraPreview.rectTransform, _CropRectRef);
		}
		SetPreviewPic(tex);
	}

	public void OnGoButtonPressed() {
		CBHAAnalyticsHandler.ReportUIButtonPress("UserPreviewScreen", "Confirm");
		MultiplayerModeHandler.ActivePlayerPic = _PreviewRef.sprite;

		if(this._OnBackButton != null){ 
				ResetBackButtonToOld();
				this._OnBackButton = null;
		}
		this._onCompleteCallback(this._picTexture);			
	}

	/// <summary>
	/// Pauses the camera so the cropped frame stays frozen; a Back from the preview calls Play
	/// again. Both rects' corners have x multiplied by the scale sign. The crop is offset by the
	/// source's corner 0 and clamped into 0..1 of the source size. Corners 0 and 2 are treated as
	/// opposite corners. Example: source 400 wide, crop x from 100 to 300, camera 1280 wide gives a
	/// start of 0.25 × 1280 = 320 and a width of 0.5 × 1280 = 640 pixels.
	/// </summary>
	private Texture2D GetCroppedTexture(Texture sourceTex, RectTransform sourceRect, RectTransform cropRect) {
		_wctRef.Pause();
		float flip = Mathf.Sign(sourceRect.localScale.x);
		Vector3[] sourceCorners = new Vector3[4];
		sourceRect.GetWorldCorners(sourceCorners);
		sourceCorners.ModifyEach(v => { v.x = v.x * flip; return v; });
		sourceCorners = sourceCorners.RearrangeCornersPredictably();

		float sWidth = Mathf.Abs(sourceCorners[2].x - sourceCorners[0].x);
		float sHeight = Mathf.Abs(sourceCorners[2].y - sourceCorners[0].y);


		Vector3[] c = new Vector3[4];
		cropRect.GetWorldCorners(c);

		c.ModifyEach(v => { v.x = v.x * flip; return v; });
		c = c.RearrangeCornersPredictably();
		c.ModifyEach(v => v - sourceCorners[0]); //Subtracting crop corners by source corners instead of normalizing.

		c.ModifyEach(v => {
			v.x = Mathf.Clamp(v.x, 0f, sWidth) / sWidth;
			v.y = Mathf.Clamp(v.y, 0f, sHeight) / sHeight;
			return v;
		});

		int width = (int)(Mathf.Abs(c[2].x - c[0].x) * _wctRef.width);
		int height = (int)(Mathf.Abs(c[2].y - c[0].y) * _wctRef.height);

		Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
		tex.SetPixels(_wctRef.GetPixels((int)(c[0].x * _wctRef.width), (int)(c[0].y * _wctRef.height), width, height));

		// Applies the same flip as the -1 preview scale, so the saved image matches the mirrored
		// view the user saw.
		if (!_wctRef.videoVerticallyMirrored) {
			Extensions.FlipHorizontal(tex);
		}
		tex.Apply();

		return tex;
	}

	public void OnBackButtonPressed() {
		// An enabled preview image means the user is on the confirm step. Back there returns to
		// the live camera instead of leaving the screen.
		if (_PreviewRef.enabled) {
			CBHAAnalyticsHandler.ReportUIButtonPress("UserPreviewScreen", "Back");
			if (_wctRef != null) {
				_wctRef.Play();
			}
			ShowUserPicScreen();
		} else {
			if(this._OnBackButton != null){ 
				this._OnBackButton();
				ResetBackButtonToOld();
				this._OnBackButton = null;
			}
			_ButtonClickRef.interactable = true;
			CBHAAnalyticsHandler.ReportUIButtonPress("UserPicScreen", "Back");
			CBHAAnalyticsHandler.ReportScreen("CreateUserScreen");
			this.Close();
		}
	}

	/// <summary>
	/// Shows the flash overlay and fades its alpha to 0 over _FlashDuration seconds. After that
	/// same delay it hides the overlay and runs onComplete.
	/// </summary>
	private void Flash(Action onComplete) {		
		_FlashRef.gameObject.SetActive(true);
		_FlashRef.CrossFadeAlpha(0, this._FlashDuration, true);
		this.RunLater(_FlashDuration, () => {
			_FlashRef.color = Color.white;
			_FlashRef.gameObject.SetActive(false);
			onComplete();
		});
	}

	private WebCamTexture GetWebCamTexture() {
		// Picks the first front-facing device and falls back to index 0. It returns null only when
		// the device list is empty.
		int frontFacingIndex = Array.FindIndex(WebCamTexture.devices, x => {
			if (x.isFrontFacing) {
				return true;
			}
			return false;
		});
		if (frontFacingIndex < 0) {
			Debug.LogError("No front facing camera found");
			frontFacingIndex = 0;
		}
		if(WebCamTexture.devices.Length <= frontFacingIndex)
		{
			return null;
		}
		return new WebCamTexture(WebCamTexture.devices[frontFacingIndex].name);
	}

	private void SetPreviewPic(Texture2D tex)
	{
		_picTexture = tex;
		_PreviewRef.gameObject.SetActive(true);

		if(_picTexture == null)
		{
			_PreviewRef.sprite = ChehraCache.DefaultChehra;
		}
		else
		{
			// The sprite covers the whole texture with its pivot at the centre.
			Sprite newSprite = Sprite.Create(
				tex,
				new Rect(0, 0, tex.width, tex.height),
				new Vector2(0.5f, 0.5f)
			);

			_PreviewRef.sprite = newSprite;
		}
	}

	private void ShowPreviewScreen() {
		CBHAAnalyticsHandler.ReportScreen("UserPreviewScreen");
		_CameraPreview.enabled = false;
		_ButtonClickRef.gameObject.SetActive(false);
		_PreviewRef.enabled = true;
		_ButtonConfirmRef.gameObject.SetActive(true);
		_TextRefCantChange.gameObject.SetActive(true);
		_TextRefTakeSelfie.gameObject.SetActive(false);
	}

	private void ShowUserPicScreen() {
		CBHAAnalyticsHandler.ReportScreen("UserPicScreen");
		_CameraPreview.enabled = true;
		_PreviewRef.enabled = false;
		_ButtonClickRef.gameObject.SetActive(true);
		_ButtonConfirmRef.gameObject.SetActive(false);
		_TextRefCantChange.gameObject.SetActive(false);
		_TextRefTakeSelfie.gameObject.SetActive(true);
	}
}
