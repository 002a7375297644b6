/*
 * Runs the language picker: on first launch it shows the selection panel, and once a choice is
 * stored it applies that language straight away. Each tap swaps sprites between the old and new
 * choice and applies the new language at once. Closing the popup saves the choice, raises the
 * Language_Selected event and runs the close callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelection : MonoBehaviour {

    /// <summary>
    /// The ZPlayerPrefs key whose presence marks that a language has already been chosen.
    /// </summary>
    private static string LANGUAGE_SELECTED_KEY = "Language_Selected";
    public Sprite selectedSprite;
    public Sprite unselctedSprite;
    public GameObject languagePanel;
    public GameObject languageSelectionPanel;
    private Image[] images;
    /// <summary>
    /// Index 7 (English) is the default and maps to the first image in the panel.
    /// </summary>
    private int selected = (int)Language.ENGLISH;
    private System.Action _onClose;

    void Start () {
        // GetComponentsInChildren also returns an Image on languagePanel itself, if it has one, as
        // well as those on its children.
        images = languagePanel.GetComponentsInChildren<Image>();
        // Nothing else opens the picker: the first start shows it, later starts apply the stored
        // choice.
        Show(null);
    }
	
    public void Show(System.Action onClose)
    {
        // With a stored choice, onClose runs at once and the panel is never shown; without one,
        // onClose waits for ClosePopUp.
        if (ZPlayerPrefs.HasKey (LANGUAGE_SELECTED_KEY)) {
            Debug.LogWarning ("Language Selected previously => " + ZPlayerPrefs.GetInt (LANGUAGE_SELECTED_KEY));
            Localization obj = Localization.getInstance ();
            obj.SetLanguage (ZPlayerPrefs.GetInt (LANGUAGE_SELECTED_KEY));
            if (onClose != null) onClose ();
        } else {
            languageSelectionPanel.SetActive (true); 
        }
        _onClose = onClose;
    }

    void LanguageSelected(int index)
    {
        images = languagePanel.GetComponentsInChildren<Image>();
        // English always uses the first image; any other index is used directly as an image
        // position, so it must be below the Image count.
        if(index == (int)Language.ENGLISH)
        {
            images[0].sprite = selectedSprite;
        }
        else
        {
            images[index].sprite = selectedSprite;
        }
        Localization obj = Localization.getInstance();
        obj.SetLanguage(index);
    }

    void LanguageUnselected(int index)
    {
        images = languagePanel.GetComponentsInChildren<Image>();
        if(index == (int)Language.ENGLISH)
        {
            images[0].sprite = unselctedSprite;
        }
        else
        {
            images[index].sprite = unselctedSprite;
        }
    }


   /// <summary>
   /// Unselects the previous choice before selecting the new one, so at most one image has the
   /// selected sprite; the first call unselects the English default.
   /// </summary>
   public void XSlected(int x)
    {  LanguageUnselected(selected);
        LanguageSelected(x);
        selected = x;
        
    }

    public void ClosePopUp()
    {
        languageSelectionPanel.SetActive(false);
        // The choice is saved only here, so closing is what makes later starts skip the panel.
        ZPlayerPrefs.SetInt (LANGUAGE_SELECTED_KEY, selected);
        ZPlayerPrefs.Save ();
        SimpleEventManager.NotifyEvent (GameEvents.Language_Selected);
        if (_onClose != null) _onClose();
        // Cleared after running so the callback fires once per Show.
        _onClose = null;
    }
}
