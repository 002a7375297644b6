using UnityEngine;

/// <summary>
/// Shows, hides and sorts a Puppet2D rig through the renderers under it. A missing control or
/// object is left alone.
/// </summary>
public static class Puppet2DHelper
{
    public static void ToggleVisibleObjects(Puppet2D_GlobalControl control, bool state)
    {
        if (control == null)
        {
            return;
        }
        ToggleObjectVisibility(control.gameObject, state);
    }

    public static void ToggleObjectVisibility(GameObject obj, bool state)
    {
        if (obj == null)
        {
            return;
        }
        foreach (Renderer r in obj.GetComponentsInChildren<Renderer>(true))
        {
            r.enabled = state;
        }
    }

    public static void SetSortingLayer(Puppet2D_GlobalControl control, string layerName)
    {
        if (control == null)
        {
            return;
        }
        foreach (Renderer r in control.GetComponentsInChildren<Renderer>(true))
        {
            r.sortingLayerName = layerName;
        }
    }
}
