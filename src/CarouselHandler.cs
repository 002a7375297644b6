/*
 * Runs a horizontal ScrollRect carousel whose content holds a left padding at child 0, the items
 * at children 1 to _ItemCount and a trailing child after them. A drag cancels any running snap,
 * and releasing it starts ClampToCenter, which waits out inertia and then eases to the nearest
 * item. Clicks and the step buttons move at constant speed, and the instant variants jump at once.
 * Update records the centre item every frame, and a coroutine started in OnEnable turns changes of
 * it into _OnNewItemInCenter events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CarouselHandler : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public GameObject _MyContent;
    private RectTransform _MyContentRectTransform;
    private ScrollRect _MyScrollRect;
    public delegate void CarouselMove(float value);
    public CarouselMove _NotifyCarouselDrag;
	public System.Action<CarouselItem> _OnNewItemInCenter;
	private RectTransform _leftPadding;
	private RectTransform _rightPadding;
    public float _LerpFactor;
    public delegate void DragEvent();
    public DragEvent _OnDragStartEvent;
    /// <summary>
    /// Content x at Awake, the position ClampToCenter treats as item 0; the progress fraction and
    /// MoveCarousel also measure from it.
    /// </summary>
    private float _InitialXMyContent;
    private float _CarouselSize;
    /// <summary>
    /// The progress denominator is _CarouselSize minus this, which is twice the left padding plus
    /// one item. With a right padding as wide as the left, it equals (_ItemCount - 1) * _ItemWidth:
    /// padding 100, width 200 and 5 items give 1200 - 400 = 800.
    /// </summary>
    private float _CarouselOffset;
    /// <summary>
    /// When false, moves send nothing to _NotifyCarouselDrag; callers with a status argument set
    /// it, and drag release and item clicks set it to true.
    /// </summary>
    private bool _NotifyDragListeners;
    /// <summary>
    /// Static, so shared by all carousels; ClampToIndex calls it once when a move ends and then
    /// clears it.
    /// </summary>
    public static Action _ScrollThroughEnds;
    private Action<bool> _OnDragCallback;

    public int _ItemCount;
    public float _ItemWidth;

    /// <summary>
    /// When true, centre-item events wait until ScrollRect velocity is zero, then announce the
    /// centre item even if it was announced before.
    /// </summary>
    public bool _ThrottleStrongly = true;
	private CarouselItem _LastCarouselItemInCenter = null;

    public float _ScrollSpeed;
    public float _VelocityThreshold;

    private Coroutine _StartedClampToCenter;
    private Action<bool> _OnClampStartedCallback;
    private Coroutine _StartedClampToIndex;


    public Button _LeftClampingButton;
    public Button _RightClampingButton;


    void Awake()
    {
        _MyContentRectTransform = _MyContent.GetComponent<RectTransform>();
        _InitialXMyContent = _MyContentRectTransform.anchoredPosition.x;
        _CarouselSize = _MyContentRectTransform.sizeDelta.x;
        _CarouselOffset = 2 * _MyContent.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x + _ItemWidth;
        _NotifyDragListeners = true;
        _MyScrollRect = GetComponent<ScrollRect>();

		_leftPadding = _MyContent.transform.GetChild(0).GetComponent<RectTransform>();
		float startOffset = _leftPadding.rect.width;

        // Lays items side by side from the right edge of the left padding; setting offsetMin alone
        // would stretch the rect, so sizeDelta is put back. Example: padding 100 and width 200
        // give left edges 100, 300, 500.
        for (int i = 1; i <= _ItemCount; ++i)
        {
            GameObject newButton = _MyContent.transform.GetChild(i).gameObject;
            newButton.GetComponent<CarouselItem>()._OnClickedByUser += ClampToItem;
            RectTransform rect = newButton.GetComponent<RectTransform>();

            Vector2 temp = rect.sizeDelta;
            rect.offsetMin = new Vector2(startOffset, 0);
            rect.sizeDelta = temp;
			startOffset += rect.rect.width;
        }
    }

    public int TotalItems
    {
        get
        {
            return _ItemCount;
        }
    }
    public float InitialX
    {
        get
        {
            return _InitialXMyContent;
        }
    }		

	void OnEnable ()
	{
		StopAllCoroutines();
		StartCoroutine(OnNewItemInCenterThrottleCR());
	}
		
    public void SetOnDragCallback(Action<bool> onDrag)
    {
        _OnDragCallback = onDrag;
    }

	// begin
    public void OnBeginDrag(PointerEventData data)
	{
        StopPreviousClamp();

        if (_OnDragCallback != null)
            _OnDragCallback(true);

        if (_OnDragStartEvent != null)
            _OnDragStartEvent();
    }

    private void StopPreviousClamp()
    {
        //Stop previous clamping or scrolling
        if (_StartedClampToCenter != null)
        {
            StopCoroutine(_StartedClampToCenter);
            _StartedClampToCenter = null;
        }
        if (_StartedClampToIndex != null)
        {
            StopCoroutine(_StartedClampToIndex);
            _StartedClampToIndex = null;
        }
    }

    public float GetScrollDirection()
    {
        if (_MyScrollRect.velocity.x > 0)
            return 1;
        else if (_MyScrollRect.velocity.x < 0)
            return -1;
        else
            return 0;
    }

    /// <summary>
    /// The local copy holds the last item announced; setting it to null makes the next check
    /// announce the centre item again even when it is unchanged.
    /// </summary>
    IEnumerator OnNewItemInCenterThrottleCR()
    {
        CarouselItem knownLastCaroucelItemInCenter = _LastCarouselItemInCenter;

        // Adds to the clamp delegate: when ClampToIndex reports its end with false, the centre
        // item is announced again, because that move uses no ScrollRect velocity for the wait
        // below to catch. A later SetOnClampStartedCallback call replaces the delegate and drops
        // this handler.
        _OnClampStartedCallback += (isClamping) =>
        {
            if (!isClamping) // force items to change when clamped only
                knownLastCaroucelItemInCenter = null;
        };

        yield return null;

        while (true)
        {
            // Example with throttling on: a fling past three items sends nothing until velocity is
            // zero, then one event for the item now centred. With it off, each frame's change of
            // centre item is announced.
            if (_ThrottleStrongly)
                while (_MyScrollRect.velocity.magnitude > 0.000001f)
                {
                    knownLastCaroucelItemInCenter = null; // force items to change when stopped
                    yield return null;
                }

            bool foundNew = (knownLastCaroucelItemInCenter != _LastCarouselItemInCenter);
            if (foundNew)
            {
                knownLastCaroucelItemInCenter = _LastCarouselItemInCenter;
                if (_OnNewItemInCenter != null)
                    _OnNewItemInCenter(knownLastCaroucelItemInCenter);
            }

            yield return null;
        }
    }


    void Update()
    {
        // Distance the content's left edge has moved left; 0 maps to the first item here and is
        // the target of ClampToIndex(0).
        float currentOffset = -_MyContentRectTransform.offsetMin.x;

        // Rounds to the nearest item as a child index from 1, which skips the padding at child 0.
        // Example: width 200 and offset 250 give ceil(350 / 200) = 2, the second item; exactly
        // half-way at 300 also gives 2, not 3. The clamp holds overscroll on the first or last
        // item.
        int estimatedIndexInCenter = (int)Mathf.Ceil((currentOffset + _ItemWidth / 2) / _ItemWidth);
        estimatedIndexInCenter = Mathf.Clamp(estimatedIndexInCenter, 1, _ItemCount);

        CarouselItem charaInCenter = _MyContent.transform.GetChild(estimatedIndexInCenter).GetComponent<CarouselItem>();

        _LastCarouselItemInCenter = charaInCenter;
    }

	// end
    public void OnEndDrag(PointerEventData data)
	{
        // Release turns progress reports back on, tells the drag listener the drag ended and
        // starts snapping.
        _NotifyDragListeners = true;

        if (_OnDragCallback != null)
            _OnDragCallback(false);

        _StartedClampToCenter = StartCoroutine(ClampToCenter());
    }

    /// <summary>
    /// Clones the child at sibling index refer and inserts the copy at sibling index at, in that
    /// child's place. Each item after it moves one item width right, and the trailing child moves
    /// half an item plus half its own width. The content width, item count, carousel size, rest x
    /// and left padding all grow to match.
    /// </summary>
    public GameObject DuplicateObj(string name, int at, int refer)
    {
        GameObject refObj = _MyContentRectTransform.transform.GetChild(refer).gameObject;

        GameObject temp = Instantiate(refObj) as GameObject;
        temp.name = name;
        // The clone is still the last child here, so GetChild(at) below returns the child it
        // replaces.
        temp.transform.SetParent(_MyContentRectTransform.transform);

        temp.GetComponent<RectTransform>().anchoredPosition = _MyContentRectTransform.transform.GetChild(at).GetComponent<RectTransform>().anchoredPosition;

        temp.transform.SetSiblingIndex(at);

        Vector3 tempPos = temp.transform.localPosition;
        tempPos.z = 0.0f;
        temp.transform.localPosition = tempPos;

        // Uses the count before the increment below: after the insert, children at + 1 to
        // _ItemCount + 1 are the displaced items, and the trailing child is at _ItemCount + 2.
        for (int i = at + 1; i <= _ItemCount + 1; ++i)
        {
            Vector2 positionTemp = _MyContentRectTransform.transform.GetChild(i).GetComponent<RectTransform>().anchoredPosition;
            positionTemp.x += _ItemWidth;
            _MyContentRectTransform.transform.GetChild(i).GetComponent<RectTransform>().anchoredPosition = positionTemp;
        }
        Vector2 positionToset = _MyContentRectTransform.transform.GetChild(_ItemCount + 2).GetComponent<RectTransform>().anchoredPosition;

        positionToset.x += _ItemWidth / 2 + _MyContentRectTransform.transform.GetChild(_ItemCount + 2).GetComponent<RectTransform>().sizeDelta.x / 2;
        _MyContentRectTransform.transform.GetChild(_ItemCount + 2).GetComponent<RectTransform>().anchoredPosition = positionToset;

        Vector2 contentSize = _MyContentRectTransform.sizeDelta;
        contentSize.x += _ItemWidth;
        _MyContentRectTransform.sizeDelta = contentSize;
        ++_ItemCount;
        _CarouselSize += _ItemWidth;
        temp.GetComponent<CarouselItem>()._OnClickedByUser += ClampToItem;

        _InitialXMyContent += _ItemWidth / 2;

        Vector2 temp3 = _MyContentRectTransform.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition;
        temp3.x += _ItemWidth / 2;
        _MyContentRectTransform.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = temp3;

        return temp;
    }

    /// <summary>
    /// Snaps to the nearest item: reports progress while inertia stays above _VelocityThreshold,
    /// then kills the velocity, eases to the target and updates the end buttons.
    /// </summary>
    IEnumerator ClampToCenter()
    {
        yield return null;

		while(Mathf.Abs(_MyScrollRect.velocity.x) > _VelocityThreshold)
        {
            if (_NotifyCarouselDrag != null && _NotifyDragListeners)
            {
                // Progress fraction: 0 at the rest x and rising as the content moves left.
                // Example: rest x 0, x -400 and denominator 800 give 0.5.
                float val = (_InitialXMyContent - _MyContentRectTransform.anchoredPosition.x) / (_CarouselSize - _CarouselOffset);
                _NotifyCarouselDrag(val);
            }

			yield return null;
        }

        _MyScrollRect.velocity = Vector2.zero;

        float currX = _MyContentRectTransform.anchoredPosition.x;
        int nearestIndex = 0;
        float nearestPosition = 0.0f;
        
        // Adding half a width before truncating rounds to the nearest item. Example: rest x 0,
        // width 200 and x -350 give (350 + 100) / 200 = 2.25, so index 2 and target -400. The
        // clamp keeps overscroll on the first or last item.
        nearestIndex = (int)((_InitialXMyContent - currX + _ItemWidth / 2) / _ItemWidth);
        nearestIndex = Mathf.Clamp(nearestIndex, 0, _ItemCount - 1);
        nearestPosition = _InitialXMyContent - nearestIndex * _ItemWidth;

		// Each frame covers _LerpFactor of the remaining gap, so the approach slows down. The loop
		// ends only for a factor above 0, and the exact target is set after the 0.001 cutoff.
		while(Mathf.Abs(_MyContentRectTransform.anchoredPosition.x - nearestPosition) > 0.001f)
        {
            float newX = Mathf.Lerp(_MyContentRectTransform.anchoredPosition.x, nearestPosition, _LerpFactor);
            Vector2 newVector = new Vector2(newX, _MyContentRectTransform.anchoredPosition.y);

            _MyContentRectTransform.anchoredPosition = newVector;

            if (_NotifyCarouselDrag != null && _NotifyDragListeners)
            {
                float val = (_InitialXMyContent - _MyContentRectTransform.anchoredPosition.x) / (_CarouselSize - _CarouselOffset);
                _NotifyCarouselDrag(val);
            }

            yield return null;
        }

        Vector2 temp = _MyContentRectTransform.anchoredPosition;
        temp.x = nearestPosition;
        _MyContentRectTransform.anchoredPosition = temp;

        if (nearestIndex == 0)
            _LeftClampingButton.interactable = false;
        else
            _LeftClampingButton.interactable = true;

        if (nearestIndex == _ItemCount - 1)
            _RightClampingButton.interactable = false;
        else
            _RightClampingButton.interactable = true;
    }

    public void SetOnClampStartedCallback(Action<bool> callback)
    {
        _OnClampStartedCallback = callback;
    }

    /// <summary>
    /// Moves at constant speed until the 0-based item idx is at the centre. It tracks the offset in
    /// myOffset and shifts localPosition by each step, which moves offsetMin by the same amount.
    /// </summary>
    IEnumerator ClampToIndex(int idx)
    {
        yield return null;

        float myOffset = _MyContentRectTransform.offsetMin.x;
        float targetOffset = -_ItemWidth * idx;

        // True goes out only when there is distance to cover, but the false at the end is sent
        // even when nothing moved.
        if (Mathf.Abs(targetOffset - myOffset) > 0.001f && _OnClampStartedCallback != null)
            _OnClampStartedCallback(true);
        
        while(Mathf.Abs(targetOffset - myOffset) > 0.001f)
        {
            // Min and Max stop the last step from overshooting. Example: speed 2000 and a 0.016 s
            // smoothed frame give 32 units a frame.
            float scrollDelta = _ScrollSpeed * Time.smoothDeltaTime;
            if (myOffset < targetOffset)
            {
                float newOffset = Mathf.Min (targetOffset, myOffset + scrollDelta);

                Vector3 newLocalpos = _MyContentRectTransform.localPosition + new Vector3(newOffset - myOffset, 0, 0);
                _MyContentRectTransform.localPosition = newLocalpos;
                
                myOffset = newOffset;
            }
            else
            {
                float newOffset = Mathf.Max (targetOffset, myOffset - scrollDelta);

                Vector3 newLocalpos = _MyContentRectTransform.localPosition - new Vector3(myOffset - newOffset, 0, 0);
                _MyContentRectTransform.localPosition = newLocalpos;

                myOffset = newOffset;
            }

            if (_NotifyCarouselDrag != null && _NotifyDragListeners)
            {
                float val = (_InitialXMyContent - _MyContentRectTransform.anchoredPosition.x) / (_CarouselSize - _CarouselOffset);
                _NotifyCarouselDrag(val);
            }

            yield return null;
        }

        if (_OnClampStartedCallback != null)
            _OnClampStartedCallback(false);

        if (_ScrollThroughEnds != null)
        {
            _ScrollThroughEnds();
            _ScrollThroughEnds = null;
        }
            
        if (idx == 0)
            _LeftClampingButton.interactable = false;
        else
            _LeftClampingButton.interactable = true;

        if (idx == _ItemCount - 1)
            _RightClampingButton.interactable = false;
        else
            _RightClampingButton.interactable = true;
    }

    public void ClampToItemIndex(int itemIndex, bool status)
    {
        StopPreviousClamp();
        _NotifyDragListeners = status;
        _StartedClampToIndex = StartCoroutine(ClampToIndex(itemIndex));
    }

    public void InstantClampToItemIndex(int itemIndex, bool status = false)
    {
        StopPreviousClamp();
        _NotifyDragListeners = status;
        InstantClampToIndex(itemIndex);
    }

    /// <summary>
    /// Jumps in one step; both branches shift localPosition by targetOffset - myOffset. No clamp
    /// callback fires, so the throttle coroutine announces the item only if it differs from the
    /// last one announced.
    /// </summary>
    void InstantClampToIndex(int idx)
    {
        float myOffset = _MyContentRectTransform.offsetMin.x;
        float targetOffset = -_ItemWidth * idx;

        if (myOffset < targetOffset)
        {
            Vector3 newLocalpos = _MyContentRectTransform.localPosition + new Vector3(targetOffset - myOffset, 0, 0);
            _MyContentRectTransform.localPosition = newLocalpos;
        }
        else
        {
            Vector3 newLocalpos = _MyContentRectTransform.localPosition - new Vector3(myOffset - targetOffset, 0, 0);
            _MyContentRectTransform.localPosition = newLocalpos;
        }

        if (_NotifyCarouselDrag != null && _NotifyDragListeners)
        {
            float val = (_InitialXMyContent - _MyContentRectTransform.anchoredPosition.x) / (_CarouselSize - _CarouselOffset);
            _NotifyCarouselDrag(val);
        }

        if (idx == 0)
            _LeftClampingButton.interactable = false;
        else
            _LeftClampingButton.interactable = true;

        if (idx == _ItemCount - 1)
            _RightClampingButton.interactable = false;
        else
            _RightClampingButton.interactable = true;
    }

    /// <summary>
    /// Maps ci's child index to the 0-based item index; a ci that is not among the items does
    /// nothing.
    /// </summary>
    public void ClampToItem(CarouselItem ci)
    {
        for (int i = 1; i <= _ItemCount; i++)
        {
            if (_MyContent.transform.GetChild(i).GetComponent<CarouselItem>() == ci)
            {
                StopPreviousClamp();
                _NotifyDragListeners = true;
                _StartedClampToIndex = StartCoroutine(ClampToIndex(i - 1));
            }
        }
    }

    /// <summary>
    /// Unlike ClampToItem, leaves _NotifyDragListeners at whatever the last caller set.
    /// </summary>
    public void InstantClampToItem(CarouselItem ci)
    {
        for (int i = 1; i <= _ItemCount; i++)
        {
            if (_MyContent.transform.GetChild(i).GetComponent<CarouselItem>() == ci)
            {
                StopPreviousClamp();
                InstantClampToIndex(i - 1);
            }
        }
    }

    public CarouselItem[] GetAllCarouselItems()
    {
        var ret = new CarouselItem[_ItemCount];

        for (var i = 1; i <= _ItemCount; ++i)
        {
            ret[i - 1] = _MyContent.transform.GetChild(i).GetComponent<CarouselItem>();
        }

        return ret;
    }

    /// <summary>
    /// idx ends at the centre item's index. If that item is not found, for instance before the
    /// first Update, the loop runs out at the last index. Nothing happens on the first item.
    /// </summary>
    public void ClampTowardsLeft()
    {
        var idx = -1;

        foreach (var item in GetAllCarouselItems())
        {
            idx++;
            if (item == _LastCarouselItemInCenter)
                break;
        }

        if (idx > 0)
        {
            StopPreviousClamp();
            _NotifyDragListeners = true;
            _StartedClampToIndex = StartCoroutine(ClampToIndex(idx - 1));
        }
    }

    public void ClampTowardsRight()
    {
        var idx = -1;

        foreach (var item in GetAllCarouselItems())
        {
            idx++;
            if (item == _LastCarouselItemInCenter)
                break;
        }

        if (idx < _ItemCount - 1)
        {
            StopPreviousClamp();
            _NotifyDragListeners = true;
            _StartedClampToIndex = StartCoroutine(ClampToIndex(idx + 1));
        }
    }

    /// <summary>
    /// Places the content at a progress fraction, the inverse of the values sent to
    /// _NotifyCarouselDrag, without stopping a running snap. Example: rest x 0, denominator 800 and
    /// value 0.25 give x -200.
    /// </summary>
    public void MoveCarousel(float value)
    {
        Vector2 tempAnchoredPos = _MyContentRectTransform.anchoredPosition;
        tempAnchoredPos.x = _InitialXMyContent - value*(_CarouselSize - _CarouselOffset);
        _MyContentRectTransform.anchoredPosition = tempAnchoredPos;
    }

    public void Clamp(bool status)
    {
        StopPreviousClamp();
        _NotifyDragListeners = status;
        _StartedClampToCenter = StartCoroutine(ClampToCenter());
    }
}
