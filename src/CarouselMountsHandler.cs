/*
 * Indexes the carousel items by mount type, then by upgrade type, and turns the handler's
 * centre-item events into the current mount and upgrade pair plus a _OnNewMountInCenter event.
 * Clamp requests look the pair up and pass the item to CarouselHandler. The instant version raises
 * the event itself, because an instant jump triggers the handler's event only when the centre item
 * changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CarouselMountsHandler : MonoBehaviour
{
    private CarouselHandler _Handler;
    private Dictionary<MountType, Dictionary<MountUpgradeType, CarouselItem>> _MyDic;

    public MountType _CurrentMountTypeInCenter;
    public MountUpgradeType _CurrentMountUpgradeTypeInCenter;
    public Action<MountType, MountUpgradeType> _OnNewMountInCenter;

    void Awake()
    {
        _Handler = GetComponent<CarouselHandler>();
        _Handler._OnNewItemInCenter += ci =>
        {
            _CurrentMountTypeInCenter = ci._RepresentedMountType;
            _CurrentMountUpgradeTypeInCenter = ci._RepresentedMountUpgradeType;

            if (_OnNewMountInCenter != null)
                _OnNewMountInCenter(_CurrentMountTypeInCenter, _CurrentMountUpgradeTypeInCenter);
        };
        _MyDic = new Dictionary<MountType, Dictionary<MountUpgradeType, CarouselItem>>();

        foreach (var carouselItem in _Handler.GetAllCarouselItems())
        {
            if (!_MyDic.ContainsKey(carouselItem._RepresentedMountType))
                _MyDic.Add(carouselItem._RepresentedMountType, new Dictionary<MountUpgradeType, CarouselItem>());
            
            // Two items with the same type and upgrade make Add throw.
            _MyDic[carouselItem._RepresentedMountType].Add(carouselItem._RepresentedMountUpgradeType, carouselItem);
        }
    }

    public void ClampToMount(MountType mt, MountUpgradeType mut)
    {
        CarouselItem pcItem = _MyDic[mt][mut];
        _Handler.ClampToItem(pcItem);
    }

    public void InstantClampToMount(MountType mt, MountUpgradeType mut)
    {
        // An unknown mount type falls back to Dog with no upgrade; an unknown upgrade under a
        // known type still throws.
        if (!_MyDic.ContainsKey(mt))
        {
            mt = MountType.Dog;
            mut = MountUpgradeType.None;
        }

        CarouselItem pcItem = _MyDic[mt][mut];
        _Handler.InstantClampToItem(pcItem);

        if (_OnNewMountInCenter != null)
            _OnNewMountInCenter(mt, mut);
    }
}
