/*
 * Scales a UI element once at wake-up according to the screen's width-to-height ratio, and can
 * also move its anchored position.
 */
using UnityEngine;

[RequireComponent (typeof (RectTransform))]

public class RectTransformAspectScaler : MonoBehaviour
{
    public AspectScalerInfo[] _Settings;

    public Vector2 _DefaultScale = Vector2.one;

    void Awake()
    {
        float width = Screen.width;
        float height = Screen.height;
        float ratio = width/height;
        int scalerIdx = -1;

        // Scanning stops at the first entry whose ratio is below the screen's, and the entry
        // before it is used, e.g. ratios 2.0 and 1.5 with a 1.78 screen pick 2.0. If the first
        // entry is already below, nothing is changed.
        for (int i = 0; i < _Settings.Length; i++)
        {
            if (ratio > _Settings[i]._AspectRatio)
                break;

            scalerIdx = i;
        }

        RectTransform tr = GetComponent<RectTransform>();

        if (scalerIdx >= 0)
        {
            tr.localScale = new Vector3(_Settings[scalerIdx]._Scale.x, _Settings[scalerIdx]._Scale.y, 1.0f);
            if (_Settings[scalerIdx]._ShouldReAlign)
            {
                tr.anchoredPosition = _Settings[scalerIdx]._PositionOffset;
            }
        }
    }
}
