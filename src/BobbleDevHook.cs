/*
 * A developer panel for the bobble flow, driven through static calls on the one instance that
 * Awake stores. HandlePicToBobble shows the panel with the input picture, resets both statuses to
 * pending and keeps a callback that the send button fires. HandleWarning then reports a failed
 * local check. HandleError or HandleBobblified reports the server result, keeps a second callback
 * and enables the back button. OnBack2App hides the panel and fires that second callback. Both
 * callbacks are cleared after use.
 */
using UnityEngine;
using UnityEngine.UI;

public class BobbleDevHook : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and used by every static method, so an awoken instance must be in the scene
    /// first; a later instance replaces an earlier one.
    /// </summary>
    private static BobbleDevHook _I = null;
    public RawImage _pic2bobble;
    public RawImage _bobblified;
    public Button   _send2bobble;
    public Button   _back2app;
    public Text     _localStatus;
    public Text     _serverStatus;
    
    public GameObject _devHookRoot;
    
    private static System.Action _NotifySend2Bobble;
    private static System.Action _NotifyBack2App;
    
    private void Awake()
    {
        _I = this;
    }
    
    public static void HandlePicToBobble(Texture2D pic2bobble, System.Action onDone)
    {
        _I._devHookRoot.SetActive(true);
        
        _I._pic2bobble.texture = pic2bobble;
        // Fits the picture to a height of 200 and keeps its aspect ratio: a 300x400 texture gives
        // a scale of 0.5 and a size of 150x200.
        float scale = 200f / pic2bobble.height;
        _I._pic2bobble.rectTransform.sizeDelta = new Vector2(pic2bobble.width * scale, 200);
        
        _I._bobblified.texture = null;
        _I._bobblified.rectTransform.sizeDelta = new Vector2(200, 200);
        
        _I._send2bobble.interactable = true;
        _I._back2app.interactable = false;
        
        _I._localStatus.text  = "Pending local check";
        _I._localStatus.color = Color.yellow;
        
        _I._serverStatus.text  = "Pending server check";
        _I._serverStatus.color = Color.yellow;
        
        // Kept until the send button is pressed; OnSend2Bobble invokes it once and then clears it.
        _NotifySend2Bobble = onDone;
    }
    
    public void OnSend2Bobble()
    {
        _NotifySend2Bobble();
        _NotifySend2Bobble = null;
        
        // prevent anyone from clicking it twice
        _send2bobble.interactable = false;
    }
    
    public static void HandleWarning()
    {
        _I._localStatus.text  = "Local check failed";
        _I._localStatus.color = Color.red;
    }
    
    public static void HandleError(System.Action onDone)
    {
        _NotifyBack2App = onDone;
        _I._back2app.interactable = true;
        
        _I._serverStatus.text  = "Server check failed";
        _I._serverStatus.color = Color.red;
    }
    
    public static void HandleBobblified(Texture2D bobblified, System.Action onDone)
    {
        _I._bobblified.texture = bobblified;
        float scale = 200f / bobblified.height;
        _I._bobblified.rectTransform.sizeDelta = new Vector2(bobblified.width * scale, 200);
        
        _NotifyBack2App = onDone;
        _I._back2app.interactable = true;
        
        _I._serverStatus.text  = "Server check passed";
        _I._serverStatus.color = Color.green;
        
    }
    
    public void OnBack2App()
    {
        // The panel is hidden before the callback runs, so a callback that calls HandlePicToBobble
        // leaves the panel open.
        _devHookRoot.SetActive(false);
        _NotifyBack2App();
        _NotifyBack2App = null;
        
        // prevent anyone from clicking it twice
        _back2app.interactable = false;
    }
}
