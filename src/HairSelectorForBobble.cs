/*
 * Switches between two hair images and disables the button of the one shown, so each button can
 * only switch to the other choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class HairSelectorForBobble : MonoBehaviour {
    public Image AdmiKeBaal;
    public Image AuratKeBaal;
    public Button MaleButton;
    public Button FemaleButton;

	void Awake () {
	   
	}
	
	/// <summary>
	/// Gives the same button state as SelectMale but leaves both images as the scene set them.
	/// </summary>
	void Start () {
        FemaleButton.interactable = true;
        MaleButton.interactable = false;
	}

    public void SelectMale()
    {
        AdmiKeBaal.gameObject.SetActive(true);
        AuratKeBaal.gameObject.SetActive(false);
        MaleButton.interactable = false;
        FemaleButton.interactable = true;

    }

    public void SelectFemale()
    {
        AdmiKeBaal.gameObject.SetActive(false);
        AuratKeBaal.gameObject.SetActive(true);
        FemaleButton.interactable = false;
        MaleButton.interactable = true;

    }
}
