/*
 * Holds scene references and drift tuning for one mount's visuals, and scales the saddle relative
 * to its starting size.
 */
using UnityEngine;

public class MountReferenceController : MonoBehaviour
{
    public GameObject _MountSprite;
    public Animator _MountPuppetAnimator;
    public SpriteRenderer _SaddleSprite;
    public UpgradeSpriteInfo[] _UpgradeInfo;
    public GameObject _SnowTrail;
    public Transform _BoostTrail;
    public Transform _PivotPoint;
    public GameObject _DiscardedShield;

    public Vector2 _DriftVelocity;
    public float _DriftRotation;
    public float _DriftScale;

    Vector3 _defaultSaddleScale;

    void Awake()
    {
        _defaultSaddleScale = _SaddleSprite.transform.localScale;
    }

    /// <summary>
    /// Scales from the size recorded in Awake, so repeated calls never compound: a value of 2 on
    /// (1,1,1) gives (2,2,2) each time.
    /// </summary>
    public void SetSaddleScale(float val)
    {
        _SaddleSprite.transform.localScale = _defaultSaddleScale * val;
    }
}
