using UnityEngine;

/// <summary>
/// A box collider's bounds kept for a cheap overlap test in the xy plane. The bounds are read
/// only by UpdateBounds, so the owner refreshes them each frame before checking.
/// </summary>
public class ColliderObject
{
    BoxCollider2D _Collider;
    Bounds _Bounds;
    bool _Enabled = true;

    public ColliderObject(BoxCollider2D collider)
    {
        _Collider = collider;
        UpdateBounds();
    }

    public void UpdateBounds()
    {
        if (_Collider != null)
        {
            _Bounds = _Collider.bounds;
        }
    }

    public void Enable(bool state)
    {
        _Enabled = state;
    }

    /// <summary>
    /// True when both are enabled, both have a collider and their boxes overlap in x and y.
    /// </summary>
    public bool Check(ColliderObject other)
    {
        if (other == null || !_Enabled || !other._Enabled || _Collider == null || other._Collider == null)
        {
            return false;
        }
        Vector3 min = _Bounds.min;
        Vector3 max = _Bounds.max;
        Vector3 otherMin = other._Bounds.min;
        Vector3 otherMax = other._Bounds.max;
        return min.x <= otherMax.x && max.x >= otherMin.x && min.y <= otherMax.y && max.y >= otherMin.y;
    }
}
