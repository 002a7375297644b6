/*
 * Exposes the most recently awakened instance through a static accessor and plays the button-click
 * effect through SoundManager.
 */
using UnityEngine;

public class AudioHandler : MonoBehaviour
{

    static AudioHandler _instanceRef = null;
    public static AudioHandler Instance { get { return _instanceRef; } }




    void Awake () {
        _instanceRef = this;
    }

    public void PlayButtonClick () {
        SoundManager.PlayEffect(SoundEffects.BUTTON_CLICK);
    }

}
