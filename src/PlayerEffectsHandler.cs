using UnityEngine;

/// <summary>
/// The player's visual effects: the tron trail while riding, the snow trail, the boost build-up
/// that grows during a backflip and bursts into a boost, and the landing and fall bursts. Trails
/// show only while they are on and the character is visible.
/// </summary>
public class PlayerEffectsHandler : MonoBehaviour
{
    public GameObject _TronTrail;
    public GameObject _SnowTrail;
    public GameObject _BoostBuildUp;
    public ParticleSystem _BoostBurstVFX;
    public ParticleSystem _CorrectLandingVFX;
    public ParticleSystem _WrongLandingVFX;
    public ParticleSystem _FallVFX;
    // The build-up's scale at the slowest and at the fastest backflip.
    public float _BoostBuildUpMinScale = 0.2f;
    public float _BoostBuildUpMaxScale = 1.0f;

    static PlayerEffectsHandler _instance;

    GameObject _DefaultSnowTrail;
    bool _TronTrailOn;
    bool _SnowTrailOn = true;
    bool _CharacterVisible = true;

    void Awake()
    {
        _instance = this;
        _DefaultSnowTrail = _SnowTrail;
        _TronTrailOn = false;
        _BoostBuildUp.SetActive(false);
        ApplyTrails();
    }

    void ApplyTrails()
    {
        _TronTrail.SetActive(_TronTrailOn && _CharacterVisible);
        if (_SnowTrail != null)
        {
            _SnowTrail.SetActive(_SnowTrailOn && _CharacterVisible);
        }
    }

    public void EnableTronTrail()
    {
        _TronTrailOn = true;
        ApplyTrails();
    }

    public void DisableTronTrail()
    {
        _TronTrailOn = false;
        ApplyTrails();
    }

    /// <summary>
    /// A mount with a snow trail of its own turns the player's off while it is ridden.
    /// </summary>
    public static void RenderSnowTrail(bool state)
    {
        if (_instance == null)
        {
            return;
        }
        _instance._SnowTrailOn = state;
        _instance.ApplyTrails();
    }

    /// <summary>
    /// A character that brings its own snow trail uses it in place of the default one.
    /// </summary>
    public void SetupEffectsForCharacter(PlayableCharacterInfo info)
    {
        GameObject trail = (info != null && info._SnowTrail != null) ? info._SnowTrail : _DefaultSnowTrail;
        if (_SnowTrail != null && _SnowTrail != trail)
        {
            _SnowTrail.SetActive(false);
        }
        _SnowTrail = trail;
        ApplyTrails();
    }

    public void ToggleEffectsVisibiltyForCharacter(bool state)
    {
        _CharacterVisible = state;
        if (!state)
        {
            KillBoostBuildUp();
        }
        ApplyTrails();
    }

    public void StartBoostBuildUp()
    {
        _BoostBuildUp.SetActive(true);
    }

    /// <summary>
    /// amount runs from 0 (slowest backflip) to 1 (fastest); it is clamped to that range.
    /// </summary>
    public void ScaleBoostBuildUp(float amount)
    {
        float scale = Mathf.Lerp(_BoostBuildUpMinScale, _BoostBuildUpMaxScale, Mathf.Clamp01(amount));
        _BoostBuildUp.transform.localScale = new Vector3(scale, scale, 1f);
    }

    public void BurstBoostBuildUp()
    {
        _BoostBuildUp.SetActive(false);
        _BoostBurstVFX.Play();
    }

    public void KillBoostBuildUp()
    {
        _BoostBuildUp.SetActive(false);
    }

    public void PlayCorrectLandingVFX()
    {
        _CorrectLandingVFX.Play();
    }

    public void PlayWrongLandingVFX()
    {
        _WrongLandingVFX.Play();
    }

    public void PlayFallVFX()
    {
        _FallVFX.Play();
    }
}
