using UnityEngine;

/// <summary>
/// A glow behind a picture: shown and turned slowly while on, hidden while off.
/// </summary>
public class GlowComponent : MonoBehaviour
{
    public float _RotationSpeed = 30f;

    private bool _glowing;

    public void SetGlowOn()
    {
        _glowing = true;
        SetChildrenActive(true);
    }

    public void SetGlowOff()
    {
        _glowing = false;
        SetChildrenActive(false);
    }

    void SetChildrenActive(bool state)
    {
        foreach (Transform child in transform)
            child.gameObject.SetActive(state);
    }

    void Update()
    {
        if (_glowing)
            transform.Rotate(new Vector3(0, 0, -_RotationSpeed * Time.deltaTime));
    }
}
