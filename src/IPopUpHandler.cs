/*
 * Popup contract: a show check taking a probability, and a show call reporting a boolean on
 * completion.
 */
using UnityEngine;

public interface IPopUpHandler 
{
    bool CanShowPopUp(float prob);
    void ShowPopUp(System.Action<bool> onComplete);
}
