/*
 * On Awake, caches its RectTransform and counts the items plus two stub slots.
 */
using UnityEngine;

public class StoreCarouselUtils : MonoBehaviour
{
    private RectTransform _MyRectTransform;
    public int _ItemCount;
    private int _ItemCountWithStubs;
    public float _ItemWidth;

    void Awake()
    {
        _MyRectTransform = GetComponent<RectTransform>();
        _ItemCountWithStubs = _ItemCount + 2;
    }
}
