/*
 * Moves a horizontal scrollbar handle and its fill bar in world space and reports the handle
 * position as a 0..1 fraction of the parent's width. Pointer down starts a drag, Update advances
 * it each frame from the mouse, and pointer up ends it and fires the drag-end delegate. A press
 * anywhere inside the scrollable area fires the click delegate and jumps the handle there.
 * MoveScrollBar places the handle from a fraction supplied from outside, for example by the
 * carousel.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollBarScript : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    public GameObject _Fill;

    RectTransform _FillRect;

    /// <summary>
    /// The fill's starting right offset, used as the base that MoveScrollBar adds to.
    /// </summary>
    Vector2 _FillOffset;

    float _ScrollbarWidth;

    public Camera _UICamera;

    public RectTransform _ScrollableArea;

    //check for drag
    float _CurrrentPos;
    float _NewPos;

    float _Min;
    float _MinScreen;
    float _Max;

    bool _Drag;
    bool _MouseDown;

    public delegate void ScrollBarMove(float value);
    public ScrollBarMove _NotifyScrollBarDrag;

    public delegate void ScrollBarDragEnd();
    public ScrollBarDragEnd _NotifyScrollBarDragEnd;

    public delegate void ScrollBarClick(float value);
    public ScrollBarClick _NotifyScrollBarClick;

    void Awake()
    {
        _Drag = false;
        _MouseDown = false;
        _FillRect = _Fill.GetComponent<RectTransform>();
        _FillOffset = _FillRect.offsetMax;
    }

    void Start()
    {
        Vector3[] _WorldCorners = new Vector3[4];
        transform.parent.GetComponent<RectTransform>().GetWorldCorners(_WorldCorners);
        // World corners 0 and 2 are opposite corners. Ordering them keeps _Min below _Max even
        // when the parent is mirrored.
        if (_WorldCorners[0].x > _WorldCorners[2].x)
        {
            _Max = _WorldCorners[0].x;
            _Min = _WorldCorners[2].x;
        }
        else
        {
            _Max = _WorldCorners[2].x;
            _Min = _WorldCorners[0].x;
        }
        _ScrollbarWidth = (_Max - _Min);
    }

    void Update()
    {
        if (_Drag)
        {
            OnDrag();
        }
        if(RectTransformUtility.RectangleContainsScreenPoint(_ScrollableArea, Input.mousePosition, _UICamera))
        {
            if(Input.GetMouseButtonDown(0))
            {
                // Depth 100 is the distance passed to ScreenToWorldPoint in every conversion in
                // this class.
                float pointX = _UICamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 100f)).x;
                // With _Min -2 and width 4, a click at x 1 gives 0.75. Points outside the bar give
                // values outside 0..1.
                float value = (pointX - _Min) / _ScrollbarWidth;
                if(_NotifyScrollBarClick != null)
                {
                    // The handle jumps only when a click listener is attached.
                    _NotifyScrollBarClick(value);
                    MoveScrollBar(value);
                }
                // _MouseDown limits the analytics event to one per press.
                if (_MouseDown == false)
                {
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent("StartScreen:ScrollBar:ScrollBarClicked");
                    _MouseDown = true;
                }
            }
            else if(Input.GetMouseButtonUp(0))
            {
                _MouseDown = false;
            }
        }
    }

    #region DRAG

    public void OnPointerDown(PointerEventData eventData)
    {
        _Drag = true;
        _CurrrentPos = _UICamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 100f)).x;
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("StartScreen:ScrollBar:HandleClicked");
        _MouseDown = true;
    }

    public void OnPointerUp(PointerEventData data)
    {
        _Drag = false;
        _MouseDown = false;
        if (_NotifyScrollBarDragEnd !=null)
           _NotifyScrollBarDragEnd();
    }

    void OnDrag()
    {
        _NewPos = _UICamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 100f)).x;
        // Movement is measured from the previous frame's x. Overshoot past an edge is discarded by
        // the clamp instead of being stored.
        float move = _NewPos - _CurrrentPos;

        Vector3 newPos = transform.position;
        newPos += Vector3.right * move;
        newPos.x = Mathf.Clamp(newPos.x, _Min, _Max);

        // The distance actually moved after clamping, so the fill grows or shrinks by exactly the
        // handle's motion.
        float moveDif = newPos.x - transform.position.x;

        transform.position = newPos;
        _FillRect.offsetMax += Vector2.right * moveDif;

        _CurrrentPos = _NewPos;

        if (_NotifyScrollBarDrag != null)
        {
            // Uses the same fraction formula as a click, so drag and click values match.
            float value = (newPos.x - _Min)/_ScrollbarWidth;
            _NotifyScrollBarDrag(value);
        }
    }

    #endregion

    #region SNAP TO INDEX

    public void MoveScrollBar(float value)
    {
        Vector3 newPos = transform.position;
        // The inverse of the click mapping: 0.75 with _Min -2 and width 4 gives x 1.
        newPos.x = _Min + value * _ScrollbarWidth;
        newPos.x = Mathf.Clamp(newPos.x, _Min, _Max);
        transform.position = newPos;

        // The fill is rebuilt from its initial offset each time rather than accumulated, and it
        // uses the unclamped value.
        _FillRect.offsetMax = _FillOffset + Vector2.right * (value * _ScrollbarWidth);
    }

    #endregion
}
