/*
 * Popup outcomes; None is zero and the rest follow as one to four.
 */
using UnityEngine;

public enum GenericPopupEvent
{
    None = 0,
    BtnClicked_Main,
    BtnClicked_Left,
    BtnClicked_Right,
    Closed
}
