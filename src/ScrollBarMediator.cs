/*
 * Keeps a carousel and a scrollbar in step by feeding each one's drag notifications into the
 * other's move method. Scrollbar releases and clicks become carousel snapping. A callback
 * registered in Awake turns scrollbar input off while daily rewards are shown and back on when
 * they are not.
 */
using UnityEngine;

public class ScrollBarMediator : MonoBehaviour {

    public CarouselHandler _CarouselHandler;

    public ScrollBarScript _ScrollBarScript;

    public float _DeltaTimeCheck;

    void Awake()
    {
        DailyRewardsHandler.SetDailyRewardsShownCallback((x) =>
        {
            if (x)
            {
                _ScrollBarScript.enabled = false;
            }
            else
            {
                _ScrollBarScript.enabled = true;
            }
        });
    }

    /// <summary>
    /// Each += is preceded by -= so repeated enables never subscribe the same handler twice.
    /// Drag-end and click are assigned with =, which replaces any other listener.
    /// </summary>
    void OnEnable()
    {
        //carousel actions
        _CarouselHandler._NotifyCarouselDrag -= SyncCarouselToScrollBar;
        _CarouselHandler._NotifyCarouselDrag += SyncCarouselToScrollBar;

        //scrollbar actions
        _ScrollBarScript._NotifyScrollBarDrag -= SyncScrollBarToCarousel;
        _ScrollBarScript._NotifyScrollBarDrag += SyncScrollBarToCarousel;

        _ScrollBarScript._NotifyScrollBarDragEnd = ClampToCenter;
        _ScrollBarScript._NotifyScrollBarClick = ClampToItem;
    }

    void OnDisable()
    {
        // Assigning null drops every subscriber on these delegates, not just this mediator's
        // handlers.
        _CarouselHandler._NotifyCarouselDrag = null;
        _ScrollBarScript._NotifyScrollBarDrag = null;
        _ScrollBarScript._NotifyScrollBarDragEnd = null;
        _ScrollBarScript._NotifyScrollBarClick = null;
    }

    void OnDestroy()
    {
        _CarouselHandler._NotifyCarouselDrag = null;
        _ScrollBarScript._NotifyScrollBarDrag = null;
        _ScrollBarScript._NotifyScrollBarDragEnd = null;
        _ScrollBarScript._NotifyScrollBarClick = null;
    }

    public void SyncCarouselToScrollBar(float value)
    {
        _ScrollBarScript.MoveScrollBar(value);
    }

    public void ClampToItem(float value)
    {
        // Maps a 0..1 bar fraction to an item index by flooring. With 10 items, 0.37 gives item 3,
        // and exactly 1.0 gives 10.
        var item = (int)Mathf.Floor(value * _CarouselHandler.TotalItems);
        _CarouselHandler.ClampToItemIndex(item, false);
    }

    public void SyncScrollBarToCarousel(float value)
    {
        _CarouselHandler.MoveCarousel(value);
    }

    public void ClampToCenter()
    {
        // Called when a handle drag ends, so the carousel settles after free scrolling.
        _CarouselHandler.Clamp(false);
    }
}
