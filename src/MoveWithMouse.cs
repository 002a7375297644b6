using UnityEngine;

/// <summary>
/// Lets the player drag the picked gallery photo under the crop frame. Dragging is on only while
/// _ShouldMouseMove is set; GalleryHelper turns it off once the crop is taken.
/// </summary>
public class MoveWithMouse : MonoBehaviour
{
    public bool _ShouldMouseMove;

    private bool _Dragging;
    private Vector3 _LastPointer;

    void Update()
    {
        if (!_ShouldMouseMove)
        {
            _Dragging = false;
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            _Dragging = true;
            _LastPointer = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            _Dragging = false;
        }
        else if (_Dragging && Input.GetMouseButton(0))
        {
            Vector3 pointer = Input.mousePosition;
            transform.localPosition += pointer - _LastPointer;
            _LastPointer = pointer;
        }
    }
}
