/*
 * Wraps Unity input into per-frame queries: Escape for back, and left-button or first-touch
 * presses for gameplay. The gameplay queries return false while GameManager.DisableInputs is set
 * or a UI Button is under the first touch. This keeps taps on buttons from also moving the player.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InputManager : MonoBehaviour {

	
	
	#region -- BASE FUNCTIONS --
	
	private void Awake()
	{
		// With multi-touch off, touch index 0 read below is the only touch tracked.
		Input.multiTouchEnabled = false;
	}

	public bool DidPressBack()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Jump and IsScreenTouched fire only on the frame the button goes down. Backflip and float
	/// below use GetMouseButton instead and stay true every frame the button is held.
	/// </summary>
	public bool ShouldPlayerJump()
	{
		if(GameManager.DisableInputs)
		{			
			return false;
		}
		if(!IsGUIElementTouched())
		{
			if(Input.GetMouseButtonDown(0))
			{
				return true;
			}
			return false;
		}
		return false;
	}

	public bool IsScreenTouched()
	{
		if(GameManager.DisableInputs)
		{			
			return false;
		}
		if(!IsGUIElementTouched())
		{
			if(Input.GetMouseButtonDown(0))
			{
				return true;
			}
			return false;
		}
		return false;
	}

	public bool ShouldPlayerBackflip()
	{
		if(GameManager.DisableInputs)
		{
			return false;
		}
		if(!IsGUIElementTouched())
		{
			if(Input.GetMouseButton(0))
			{
				return true;
			}
			return false;
		}
		return false;
	}
	public bool ShouldPlayerFloat()
	{
		if(GameManager.DisableInputs)
		{
			return false;
		}
		if(!IsGUIElementTouched())
		{
			if(Input.GetMouseButton(0))
			{
				return true;
			}
			return false;
		}
		return false;
	}
	
	public bool IsGUIElementTouched()
	{
		// Only the first touch is inspected. With no touches, such as a plain mouse click, this
		// reports false, so mouse input is never filtered out as UI.
		if (Input.touches.Length > 0) {
			int fingerID = Input.touches [0].fingerId;
			try {
				if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject (fingerID)) {
					// Returns true only when the touch is over UI and the selected object carries
					// a Button; being over UI without a selected Button counts as not touched.
					if (EventSystem.current.currentSelectedGameObject != null) {
						if (EventSystem.current.currentSelectedGameObject.GetComponent<Button> () == null) {
							return false;
						}
						else {
							return true;
						}
					} else {
						return false;
					}
				}
			} catch (ExitGUIException e) {
				Debug.Log (e);
				return false;
			}
		}
		return false;
	}

	public bool StartOfTouch()
	{
		if (Input.touchCount > 0) {
			if (Input.GetTouch (0).phase == TouchPhase.Began) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Static, so it can be called without an instance; it forwards only the x coordinate of a
	/// touch that began this frame.
	/// </summary>
	public static void CheckForTouch()
	{
		if (Input.touchCount > 0) {
			if (Input.GetTouch (0).phase == TouchPhase.Began) {
				TouchPosition.TouchedAt (Input.GetTouch (0).position.x);
			} 
		}
	}
}
#endregion -- CLASS INPUT MANAGER --
