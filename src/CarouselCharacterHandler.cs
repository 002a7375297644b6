/*
 * Keeps a lookup from each PlayableCharacter to its item in the CarouselHandler on the same
 * object, so callers can snap the carousel to a character. It also relays the handler's
 * centre-item events as character events, after recording the centre character. A character on two
 * items makes Awake throw, and an unknown character makes either clamp throw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CarouselCharacterHandler : MonoBehaviour
{
    private CarouselHandler _Handler;
    private Dictionary<PlayableCharacter, CarouselItem> _MyDic;

    public PlayableCharacter _CurrentCharacterInCenter;
    public Action<PlayableCharacter> _OnNewPlayableCharacterInCenter;

    void Awake()
    {
        _Handler = GetComponent<CarouselHandler>();
        _Handler._OnNewItemInCenter += it =>
        {
            _CurrentCharacterInCenter = it._RepresentedPlayableCharacter;
            if (_OnNewPlayableCharacterInCenter != null)
                _OnNewPlayableCharacterInCenter(_CurrentCharacterInCenter);
        };
        _MyDic = new Dictionary<PlayableCharacter, CarouselItem>();

        foreach(var carouselItem in _Handler.GetAllCarouselItems())
        {
            _MyDic.Add(carouselItem._RepresentedPlayableCharacter, carouselItem);
        }
    }

    public void ClampToPlayableCharacter(PlayableCharacter pc)
    {
        CarouselItem pcItem = _MyDic[pc];
        _Handler.ClampToItem(pcItem);
    }

    public void InstantClampToPlayableCharacter(PlayableCharacter pc)
    {
        CarouselItem pcItem = _MyDic[pc];
        _Handler.InstantClampToItem(pcItem);

        // InstantClampToItem ends no clamp, so the handler's centre event fires only if the centre
        // item changed; the character event is raised here directly.
        if (_OnNewPlayableCharacterInCenter != null)
            _OnNewPlayableCharacterInCenter(pc);
    }
}
