using UnityEngine;

/// <summary>
/// The outline of a letter's TextMesh: copies under this object that are shown and hidden with
/// the letter.
/// </summary>
public class TextMeshOutlineTest : MonoBehaviour
{
    public void Show(bool state)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            if (r.gameObject != gameObject)
                r.enabled = state;
        }
    }
}
