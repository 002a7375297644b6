/*
 * Shows or hides a quit confirmation panel when the back button asks before quitting, and gives
 * the panel's buttons actions to quit or dismiss it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClosePopUpHanlder : MonoBehaviour
{
    public GameObject _ClosePopUp;

    void Awake()
    {
        // Assignment replaces any earlier handler on the static hook.
        BackButtonHandler.beforeGameQuit = ToggleClosePopUpPanel;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void ToggleClosePopUpPanel()
    {
        if (!_ClosePopUp.activeSelf)
        {
            _ClosePopUp.SetActive(true);
        }
        else
        {
            _ClosePopUp.SetActive(false);
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void DontQuitGame()
    {
        _ClosePopUp.SetActive(false);
    }
}
