/*
 * Drives a tutorial finger image. OnButtonPressed raises a press event for a positive value and a
 * release event for zero or below, and each time the image is enabled it fades to full alpha over
 * the jump button's transition time.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialButtonFingerAnimHandler : MonoBehaviour
{
    Image _imgRef;
    JumpButtonHandler _jumpButtonHandlerRef;
    public GameHUDHelper _GameHUDHelper;

    void Awake()
    {
        _imgRef = GetComponent<Image>();
        // _GameHUDHelper must be assigned in the inspector, because its button handler is read
        // during Awake.
        _jumpButtonHandlerRef = _GameHUDHelper._ButtonHandlerRef;
    }

    public void OnButtonPressed(int val)
    {
        if (val > 0)
        {
            SimpleEventManager.NotifyEvent(GameEvents.TutorialFingerPressButtonFrame);
        }
        else
        {
            SimpleEventManager.NotifyEvent(GameEvents.TutorialFingerReleaseButtonFrame);
        }
    }

    void OnEnable()
    {
        // The true argument makes the fade ignore time scale, so it still runs while the game is
        // paused with a zero time scale.
        _imgRef.CrossFadeAlpha(1, _jumpButtonHandlerRef._transitionTime, true);
    }
}
