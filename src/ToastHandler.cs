/*
 * Shows a timed toast through the UIWindow on the same object. ShowToast registers a focus
 * callback and then shows the window. The callback localizes the text, plays the target object's
 * Start transition, waits durationInSec, plays the Finish transition and closes the window.
 */
using UnityEngine;
using PelviVex.Core.UI;
using UnityEngine.UI;

[RequireComponent(typeof(PelviVex.Core.UI.UIWindow))]
public class ToastHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject _targetObject;

    [SerializeField]
    private Text _ToastText;

    private PelviVex.Core.UI.UIWindow _winRef;
    /// <summary>
    /// Looked up once and cached; RequireComponent makes sure the component is there.
    /// </summary>
    private PelviVex.Core.UI.UIWindow WindowRef
    {
        get
        {
            if (_winRef == null)
            {
                _winRef = GetComponent<PelviVex.Core.UI.UIWindow>();
            }
            return _winRef;
        }
    }

    public void ShowToast(string message ,float durationInSec = 2f)
    {
        // Transitions are read from _targetObject, not from this object, each time a toast is
        // shown.
        var transitions = _targetObject.GetComponents<UITransition>();
        var startTrans = UITransition.FindTransitionOfType(TransitionType.Start, transitions);
        var finishTrans = UITransition.FindTransitionOfType(TransitionType.Finish, transitions);

        WindowRef.SetOnFocusCallback (() => {
            _ToastText.text = Localization.getInstance().GetString(message);

            //start transition
            startTrans.StartTransition(() => {
                // The wait starts only when the Start transition completes, so the toast stays
                // fully shown for the whole duration, 2 seconds by default.
                this.RunLater (durationInSec, () => {
                    //end transition
                    finishTrans.StartTransition(() => {
                        WindowRef.Close();
                    });
                }); 
            });
        });

        WindowRef.Show();
    }
    
}
