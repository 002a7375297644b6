/*
 * Runs a timed speed boost for the player object. TriggerBoost enters boost mode only when no
 * timed boost is running, and every boost then notifies listeners, plays a sound, restarts the
 * countdown and grows a streak. Update counts the time down with GameManager.DeltaTime; on natural
 * expiry it calls KillBoost and grants a spell of invulnerability, but when the player can no
 * longer be boosted it kills the boost at once. While time remains, the MaybeBoosted methods
 * replace the caller's speed limits with the boosted ones, and KillBoost is also registered with
 * PlayLoop.OnRepeatPlay.
 */
using UnityEngine;

public class BoostController : MonoBehaviour
{
    PlayerController _PlayerController;
    public GameObject _BoostAnimSprite;
    float _xScaleSprite;
    public delegate void DidBoost(BoostType type);
    /// <summary>
    /// OnEveryBoost invokes this delegate without a null check, so at least one handler must be
    /// attached before any boost or the call throws NullReferenceException.
    /// </summary>
    public DidBoost _DidBoostHandlers;
    public float _BoostImpulse;
    public float _BoostedMinForwardSpeed;
    public float _BoostedMaxForwardSpeed;
    public float _BoostedMinInAirForwardSpeed;
    public float _BoostedMinInAirBackflipForwardSpeed;
    public float _BoostedMinFSBoost;
    public float _BoostDuration;
    public bool _BoostOn;
    /// <summary>
    /// Positive only while a timed boost runs. TriggerBoostIndefinite leaves it at zero, so the
    /// MaybeBoosted methods return unboosted values then even though _BoostOn is true.
    /// </summary>
    float _BoostDurationRemaining;
    public float _InvulnerabilityAfterBoost;
    /// <summary>
    /// Counts boosts since the last KillBoost, which resets it to zero.
    /// </summary>
    int _BoostStreak;

    public float BoostImpulse
    {
        get{ return _BoostImpulse; }
        set{ _BoostImpulse = value; }
    }

    public float BoostedMinForwardSpeed
    {
        get{ return _BoostedMinForwardSpeed; }
        set{ _BoostedMinForwardSpeed = value; }
    }

    public float BoostedMaxForwardSpeed
    {
        get{ return _BoostedMaxForwardSpeed; }
        set{ _BoostedMaxForwardSpeed = value; }
    }

    public float BoostedMinInAirForwardSpeed
    {
        get{ return _BoostedMinInAirForwardSpeed; }
        set{ _BoostedMinInAirForwardSpeed = value; }
    }

    public float BoostedMinInAirBackflipForwardSpeed
    {
        get{ return _BoostedMinInAirBackflipForwardSpeed; }
        set{ _BoostedMinInAirBackflipForwardSpeed = value; }
    }

    public float BoostedMinFSBoost
    {
        get{ return _BoostedMinFSBoost; }
        set{ _BoostedMinFSBoost = value; }
    }

    public float BoostDuration
    {
        get{ return _BoostDuration; }
        set{ _BoostDuration = value; }
    }

    public float InvulnerabilityAfterBoost
    {
        get{ return _InvulnerabilityAfterBoost; }
        set { _InvulnerabilityAfterBoost = value; }
    }

    void Awake()
    {
        _PlayerController = GetComponent<PlayerController>();
        _BoostDurationRemaining = 0.0f;
        if (_BoostAnimSprite != null)
        {
            // Cached so OrientBoostSprite can scale from the sprite's original width; it stays
            // zero when no sprite is assigned.
            _xScaleSprite = _BoostAnimSprite.transform.localScale.x;
        }
        PlayLoop.OnRepeatPlay(() => {
            KillBoost();
        });
    }

    void Update()
    {
        if(!_PlayerController.CanPlayerBeBoosted())
        {
            KillBoost();
            return;
        }
        if (_BoostDurationRemaining > 0.0f)
        {
            _BoostDurationRemaining -= GameManager.DeltaTime;
            if (_BoostDurationRemaining <= 0.0f)
            {
                KillBoost();
                // Invulnerability is granted only on natural expiry, not on the early KillBoost
                // above.
                _PlayerController.MakeInvulnerable(_InvulnerabilityAfterBoost, MountType.None);
            }
        }
        OrientBoostSprite();
    }

    void OrientBoostSprite()
    {
        if(_BoostAnimSprite == null || !_BoostAnimSprite.activeInHierarchy)
        {
            return;
        }
        // Points the sprite's right axis along the current velocity, then sets its x scale to the
        // cached scale times the dot product with the player's right axis, clamped to the range 1
        // to 2.
        _BoostAnimSprite.transform.right = _PlayerController._CurVelocity;
        float xScaleDirection = Vector3.Dot(_BoostAnimSprite.transform.right, _PlayerController.gameObject.transform.right);
        xScaleDirection = Mathf.Clamp(xScaleDirection, 1.0f, 2.0f);
        xScaleDirection = _xScaleSprite * xScaleDirection;
        Vector3 temp = _BoostAnimSprite.transform.localScale;
        temp.x = xScaleDirection;
        _BoostAnimSprite.transform.localScale = temp;
    }

    void OnEnterBoostMode()
    {
        // The impulse is added only on entering boost mode, not again for chained boosts.
        _PlayerController._CurVelocity.x += _BoostImpulse;
        _PlayerController.ToggleInvulnerability(true);
        if (_BoostAnimSprite != null)
        {
            _BoostAnimSprite.SetActive(true);
        }
        PlayerAnimationController.StartBoostAnimation();
        _BoostOn = true;
    }

    void OnEveryBoost(BoostType bt)
    {
        _DidBoostHandlers(bt);
        if (bt == BoostType.BackFlip)
        {
            SoundManager.PlayEffect(SoundEffects.BOOST_BACKFLIP);
        }
        else if (bt == BoostType.Laddoo_Thali)
        {
            SoundManager.PlayEffect(SoundEffects.BOOST_COIN);
        }
        // Resets rather than extends the countdown: with a duration of 3 and 1 second left, the
        // remaining time becomes 3, not 4.
        _BoostDurationRemaining = _BoostDuration;
        ++_BoostStreak;
        // A streak of 2 means a second boost arrived before any KillBoost.
        if (_BoostStreak >= 2)
        {
            CBHAAnalyticsHandler.ReportOnceAtThreshold("BoostController_DidReportBoostStreak", 5, "GameplaySession:FirstDoubleBoost", GameManager.GetSesstionNumber());
        }
    }

    public void TriggerBoost(BoostType bt)
    {
        if(!_PlayerController.CanPlayerBeBoosted())
        {
            return;
        }
        // After TriggerBoostIndefinite the remaining time is zero, so a later TriggerBoost enters
        // boost mode again and adds the impulse a second time.
        if (_BoostDurationRemaining <= 0.0f)
        {
            OnEnterBoostMode();
        }
        OnEveryBoost(bt);
    }

    public void TriggerBoostIndefinite()
    {
        OnEnterBoostMode();
        // Zeroed so Update never times this boost out; it ends only through KillBoost.
        _BoostDurationRemaining = 0.0f;
    }

    /// <summary>
    /// Skips boost-mode entry but still sets the countdown, so the boosted limits apply and natural
    /// expiry later runs KillBoost and grants invulnerability.
    /// </summary>
    public void DoPsuedoBoost(BoostType bt)
    {
        OnEveryBoost(bt);
    }

    public void KillBoost()
    {
        _BoostDurationRemaining = 0.0f;
        _BoostStreak = 0;
        _PlayerController.ToggleInvulnerability(false);
        if (_BoostAnimSprite != null)
        {
            _BoostAnimSprite.SetActive(false);
        }
        PlayerAnimationController.EndBoostAnimation();
        _BoostOn = false;
    }

    /// <summary>
    /// Like the other MaybeBoosted methods, chooses on remaining time, not on _BoostOn.
    /// </summary>
    public float MaybeBoostedMaxSpeed(float unboosted)
    {
        if (_BoostDurationRemaining > 0.0f)
        {
            return _BoostedMaxForwardSpeed;
        }
        return unboosted;
    }

    public float MaybeBoostedMinSpeed(float minUnboosted)
    {
        if (_BoostDurationRemaining > 0.0f)
        {
            return _BoostedMinForwardSpeed;
        }
        return minUnboosted;
    }

    public float MaybeBoostedMinInAirForwardSpeed(float minUnboosted)
    {
        if (_BoostDurationRemaining > 0.0f)
        {
            return _BoostedMinInAirForwardSpeed;
        }
        return minUnboosted;
    }
    public float MaybeBoostedMinInAirBackflipForwardSpeed(float minUnboosted)
    {
        if (_BoostDurationRemaining > 0.0f)
        {
            return _BoostedMinInAirBackflipForwardSpeed;
        }
        return minUnboosted;
    }

    public float MaybeBoostedMinFSBoost(float minUnboosted)
    {
        if (_BoostDurationRemaining > 0.0f)
        {
            return _BoostedMinFSBoost;
        }
        return minUnboosted;
    }

    public bool _IsBoostOn()
    {
        return _BoostOn;
    }
}
