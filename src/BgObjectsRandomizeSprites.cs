/*
 * Cycles a background object's sprite each time its animated X variation loops. In Start the
 * sprite array goes through Shuffle, and the renderer's current sprite is appended as the last
 * entry. Each loop then shows the next entry, wrapping to index 0 after the original sprite.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(AnimatedTransforms))]
public class BgObjectsRandomizeSprites : MonoBehaviour
{
    public Sprite[] _Sprites;
    private SpriteRenderer _spriteRendererRef;
    private AnimatedTransforms _animTransRef;

    private int _nextSprite;

    private void Awake()
    {
        _spriteRendererRef = GetComponent<SpriteRenderer>();
        _animTransRef = GetComponent<AnimatedTransforms>();
    }

    void Start()
    {
        _Sprites.Shuffle();

        Array.Resize(ref _Sprites, _Sprites.Length + 1);
        _Sprites[_Sprites.Length - 1] = _spriteRendererRef.sprite;

        _nextSprite = 0;

        _animTransRef._XVariation.OnLoop += () =>
        {
            _spriteRendererRef.sprite = _Sprites[_nextSprite++];

            if (_nextSprite >= _Sprites.Length)
                _nextSprite = 0;
        };
    }

    // Update is called once per frame
    void Update()
    {

    }
}
