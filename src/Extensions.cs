using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Small helpers that the game calls as extension methods. The delayed ones run as coroutines on
/// the MonoBehaviour they are called on, so they stop if that object is destroyed or disabled.
/// </summary>
public static class Extensions
{
    #region Delayed actions

    /// <summary>
    /// Runs action after delay seconds of game time (scaled by Time.timeScale).
    /// </summary>
    public static void RunLater(this MonoBehaviour behaviour, float delay, Action action)
    {
        behaviour.StartCoroutine(RunLaterCR(delay, action));
    }

    private static IEnumerator RunLaterCR(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    /// <summary>
    /// Runs action once at least a second has passed since the app started; if that second has
    /// already passed, it runs at once.
    /// </summary>
    public static void RunASecondAfterLaunch(this MonoBehaviour behaviour, Action action)
    {
        behaviour.StartCoroutine(RunASecondAfterLaunchCR(action));
    }

    private static IEnumerator RunASecondAfterLaunchCR(Action action)
    {
        while (Time.realtimeSinceStartup < 1f)
        {
            yield return null;
        }
        action();
    }

    /// <summary>
    /// Runs action on the third frame after this call.
    /// </summary>
    public static void OnThirdUpdate(this MonoBehaviour behaviour, Action action)
    {
        behaviour.StartCoroutine(OnThirdUpdateCR(action));
    }

    private static IEnumerator OnThirdUpdateCR(Action action)
    {
        for (int i = 0; i < 3; i++)
        {
            yield return null;
        }
        action();
    }

    #endregion

    #region Strings

    /// <summary>
    /// Makes an id fit GameAnalytics' design event rules: each ':'-separated part keeps only
    /// letters, digits, spaces and - _ . ( ) ! ? and is cut to 32 characters.
    /// "Dog_None" stays as it is; "Mount+Upgrade" becomes "MountUpgrade".
    /// </summary>
    public static string TrimForGA(this string id)
    {
        if (id == null)
        {
            return string.Empty;
        }

        string[] parts = id.Split(':');
        for (int p = 0; p < parts.Length; p++)
        {
            System.Text.StringBuilder kept = new System.Text.StringBuilder();
            foreach (char c in parts[p])
            {
                if (kept.Length == 32)
                {
                    break;
                }
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')
                    || " -_.()!?".IndexOf(c) >= 0)
                {
                    kept.Append(c);
                }
            }
            parts[p] = kept.ToString();
        }
        return string.Join(":", parts);
    }

    #endregion

    #region UI

    /// <summary>
    /// Writes caption into the first Text under the button.
    /// </summary>
    public static void SetCaption(this Button button, string caption)
    {
        Text text = button.GetComponentInChildren<Text>();
        if (text != null)
        {
            text.text = caption;
        }
    }

    /// <summary>
    /// Makes the button clickable or not, and greys it out when it is not.
    /// </summary>
    public static void SetEnabled(this Button button, bool enabled)
    {
        button.interactable = enabled;
        button.SetEnabledLook(enabled);
    }

    /// <summary>
    /// Only the look changes: the button's image is greyed out when enabled is false, and the
    /// button stays clickable either way.
    /// </summary>
    public static void SetEnabledLook(this Button button, bool enabled)
    {
        Image image = button.GetComponent<Image>();
        if (image != null)
        {
            image.color = enabled ? Color.white : Color.gray;
        }
    }

    /// <summary>
    /// Adds a listener that runs action on the next click only, then removes itself.
    /// </summary>
    public static void AttachActionOnNextClick(this Button button, Action action)
    {
        UnityAction once = null;
        once = () =>
        {
            button.onClick.RemoveListener(once);
            action();
        };
        button.onClick.AddListener(once);
    }

    /// <summary>
    /// Destroys every child. The children are detached first, so the parent is empty at once even
    /// though Destroy only takes effect at the end of the frame.
    /// </summary>
    public static void RemoveAllChildren(this GameObject parent)
    {
        Transform t = parent.transform;
        for (int i = t.childCount - 1; i >= 0; i--)
        {
            Transform child = t.GetChild(i);
            child.SetParent(null);
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    #endregion

    #region Collections

    public static void Swap<T>(this T[] array, int i, int j)
    {
        T temp = array[i];
        array[i] = array[j];
        array[j] = temp;
    }

    /// <summary>
    /// Shuffles the array in place (Fisher-Yates), using UnityEngine.Random.
    /// </summary>
    public static void Shuffle<T>(this T[] array)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            array.Swap(i, j);
        }
    }

    public static void AddOrReplace<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
    {
        dictionary[key] = value;
    }

    /// <summary>
    /// Replaces each element with modify(element), in place.
    /// </summary>
    public static void ModifyEach<T>(this T[] array, Func<T, T> modify)
    {
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = modify(array[i]);
        }
    }

    #endregion

    #region Timers kept in an analytics parameter dictionary

    /// <summary>
    /// Stores the current local time under key; EndTimerAndSaveTimeSpanInSeconds turns it into a
    /// duration.
    /// </summary>
    public static void StartTimer<TKey>(this Dictionary<TKey, object> parameters, TKey key)
    {
        parameters[key] = DateTime.Now;
    }

    /// <summary>
    /// Replaces the start time that StartTimer stored under key with the whole seconds since then.
    /// Does nothing if key holds no start time (never started, or already ended).
    /// </summary>
    public static void EndTimerAndSaveTimeSpanInSeconds<TKey>(this Dictionary<TKey, object> parameters, TKey key)
    {
        object start;
        if (parameters.TryGetValue(key, out start) && start is DateTime)
        {
            parameters[key] = (int)(DateTime.Now - (DateTime)start).TotalSeconds;
        }
    }

    /// <summary>
    /// Stores the whole minutes from since (local time) to now under key.
    /// </summary>
    public static void SetTimeSinceDateTimeInMinutes<TKey>(this Dictionary<TKey, object> parameters, TKey key, DateTime since)
    {
        parameters[key] = (int)(DateTime.Now - since).TotalMinutes;
    }

    #endregion

    #region Vectors (the game's 2D plane is x right, y up; angles in degrees)

    /// <summary>
    /// v turned 90 degrees counterclockwise, (x, y) to (-y, x) (the right-hand rule perpendicular):
    /// for a terrain segment running rightwards it is the upward normal, which is how
    /// GameTerrainHandler uses it.
    /// </summary>
    public static Vector2 RightPerpendicular(this Vector2 v)
    {
        return new Vector2(-v.y, v.x);
    }

    /// <summary>
    /// The direction 90 degrees clockwise from up, in the xy plane: up (0, 1) gives right (1, 0).
    /// </summary>
    public static Vector3 HardRight(this Vector3 up)
    {
        return new Vector3(up.y, -up.x, 0f);
    }

    /// <summary>
    /// Signed angle from (1, 0) to v, counterclockwise positive, in (-180, 180].
    /// </summary>
    public static float DirectedAngleFromRight(this Vector3 v)
    {
        return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Signed angle from (0, 1) to v, counterclockwise positive, in (-180, 180]: left (-1, 0)
    /// gives 90, right (1, 0) gives -90.
    /// </summary>
    public static float DirectedAngleFromUp(this Vector3 v)
    {
        return Mathf.Atan2(-v.x, v.y) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// v turned counterclockwise about the z axis by degrees; z is kept.
    /// </summary>
    public static Vector3 RotatedCounterClockwise(this Vector3 v, float degrees)
    {
        float rad = degrees * Mathf.Deg2Rad;
        float cos = Mathf.Cos(rad);
        float sin = Mathf.Sin(rad);
        return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
    }

    /// <summary>
    /// Puts four corners of an axis-aligned rectangle in GetWorldCorners order whatever order they
    /// came in (e.g. after a mirror): bottom-left, top-left, top-right, bottom-right. Returns a new
    /// array.
    /// </summary>
    public static Vector3[] RearrangeCornersPredictably(this Vector3[] corners)
    {
        int bottomLeft = 0;
        int topRight = 0;
        for (int i = 1; i < corners.Length; i++)
        {
            if (corners[i].x + corners[i].y < corners[bottomLeft].x + corners[bottomLeft].y)
            {
                bottomLeft = i;
            }
            if (corners[i].x + corners[i].y > corners[topRight].x + corners[topRight].y)
            {
                topRight = i;
            }
        }

        int topLeft = -1;
        int bottomRight = -1;
        for (int i = 0; i < corners.Length; i++)
        {
            if (i == bottomLeft || i == topRight)
            {
                continue;
            }
            if (topLeft < 0)
            {
                topLeft = i;
            }
            else
            {
                bottomRight = i;
            }
        }
        if (corners[bottomRight].y > corners[topLeft].y)
        {
            int swap = topLeft;
            topLeft = bottomRight;
            bottomRight = swap;
        }

        return new Vector3[] { corners[bottomLeft], corners[topLeft], corners[topRight], corners[bottomRight] };
    }

    #endregion

    #region Textures and renderers

    /// <summary>
    /// Mirrors the texture's pixels left to right, in place. The caller still calls Apply.
    /// </summary>
    public static void FlipHorizontal(this Texture2D texture)
    {
        int width = texture.width;
        int height = texture.height;
        Color[] pixels = texture.GetPixels();
        Color[] flipped = new Color[pixels.Length];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                flipped[y * width + x] = pixels[y * width + (width - 1 - x)];
            }
        }
        texture.SetPixels(flipped);
    }

    /// <summary>
    /// Freezes a skinned mesh in its current pose: the skinned renderer is replaced on the same
    /// object by a MeshFilter holding the baked mesh and a MeshRenderer with the same material
    /// and sorting.
    /// </summary>
    public static MeshRenderer CreateStaticMeshRenderer(this SkinnedMeshRenderer skinned)
    {
        GameObject owner = skinned.gameObject;
        Mesh baked = new Mesh();
        skinned.BakeMesh(baked);
        Material material = skinned.sharedMaterial;
        string sortingLayerName = skinned.sortingLayerName;
        int sortingOrder = skinned.sortingOrder;
        UnityEngine.Object.DestroyImmediate(skinned);

        MeshFilter filter = owner.AddComponent<MeshFilter>();
        filter.sharedMesh = baked;
        MeshRenderer renderer = owner.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = material;
        renderer.sortingLayerName = sortingLayerName;
        renderer.sortingOrder = sortingOrder;
        return renderer;
    }

    #endregion
}

// AddaSnowParticle imports this namespace but takes nothing from it (its Extensions calls go to the
// global class above); declaring the namespace is all its using line needs.
namespace PelviVex.Core.Utils { }
