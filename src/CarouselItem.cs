/*
 * Tags a carousel slot with the character, mount and upgrade it stands for, and reports pointer
 * clicks through _OnClickedByUser, which CarouselHandler wires to ClampToItem.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class CarouselItem : MonoBehaviour, IPointerClickHandler {

    public PlayableCharacter _RepresentedPlayableCharacter;
	public MountType _RepresentedMountType;
	public MountUpgradeType _RepresentedMountUpgradeType;

    public Action<CarouselItem> _OnClickedByUser;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_OnClickedByUser != null) _OnClickedByUser(this);
    }
}
