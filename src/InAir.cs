/*
 * Runs the airborne player state. Each Update hands movement to FliesInAir.BackflipOrFly, which
 * reports the backflip rotation speed in _CurBackflipDPS. From that speed the state starts or ends
 * the backflip animation and boost build-up effect, and it fires a callback whenever the backflip
 * count grows. FliesInAir signals landing or falling through the WillLand and WillFall listeners,
 * which set flags that Update reads last to return ON_GROUND. Enter resets the counters and flags,
 * and Exit plays the landing sound and restores jump status.
 */
using System;
using UnityEngine;
using GameAnalyticsSDK;

internal class InAir : PlayerState
{
    private FliesInAir _FliesInAir;
    private BoostController _BoostController;

    private InputManager _InputManager;
    private PlayerEffectsHandler _PlayerEffectsHandler;
    
    private int _lastBackFlipCount;
    private Action _OnBackflipCompleteCallback;

    private bool _IsBackflipping;
    private bool _IsFloating;

    private float _CurBackflipDPS;

    public InAir(InputManager im, FliesInAir f, BoostController b,
        StumblesOnObstacles s, PlayerEnemySyncHelper e, PlayerEffectsHandler ef)
    {
        _FliesInAir = f;
        // Subscribed once at construction, so every land or fall event from FliesInAir reaches
        // this state.
        _FliesInAir._WillLandListeners += WillLand;
        _FliesInAir._WillFallListeners += WillFall;

        _BoostController = b;
        _InputManager = im;
        _PlayerEffectsHandler = ef;
    }

    public override void Enter()
    {
        didLand = false;
        didFall = false;
        _CurBackflipDPS = 0;
        // The counter and the last-seen count both start at 0, so the first completed backflip is
        // caught by the comparison in Update.
        _lastBackFlipCount = _FliesInAir._NumBackflips = 0;
        _FliesInAir.ResetBackwardAirDragDelay();
        _FliesInAir.ResetForDoubleJump();
        _FliesInAir.SetJumpStatus(JumpStatus.Mid_Jump);
        _IsBackflipping = false;



        PlayerAnimationController.StartJumping();
        SoundManager.StopEffect(SoundEffects.ON_GROUND);
        SoundManager.PlayEffect(SoundEffects.JUMP);
    }

    /// <summary>
    /// Guarded so that calling it every frame while backflipping starts the animation and effect
    /// only once.
    /// </summary>
    private void DidEnterBackflip()
    {
        if (!_IsBackflipping)
        {
            PlayerAnimationController.StartBackflipAnimation();
            _PlayerEffectsHandler.StartBoostBuildUp();
            _IsBackflipping = true;
        }
    }

    private void DidExitBackflip()
    {
        if (_IsBackflipping)
        {
            // With no completed backflip the build-up effect is killed; otherwise it is left
            // running for the burst in WillLand.
            if (_FliesInAir.NumBackflips == 0)
            {
                _PlayerEffectsHandler.KillBoostBuildUp();
            }
            PlayerAnimationController.EndBackflipAnimation();
            _IsBackflipping = false;
        }
    }

    private void DidEnterFloat() {
        if (!_IsFloating)
        {
            PlayerAnimationController.StartFloatAnimation();
            _IsFloating = true;
        }
    }

    private void DidExitFloat() 
    {
        if (_IsFloating)
        {
            PlayerAnimationController.EndFloatAnimation();
            _IsFloating = false;
        }
    }

    public override PlayerState Update(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV)
    {
        _FliesInAir.BackflipOrFly(_InputManager, dT, ref pos, ref upDir, ref curV, ref _CurBackflipDPS);
        // A backflip counts as active only when the speed exceeds epsilon and
        // FliesInAir.IsBackflipping(upDir) also agrees.
        if (_CurBackflipDPS > Mathf.Epsilon && _FliesInAir.IsBackflipping(upDir))
        {
            DidEnterBackflip();
            // Normalises the speed into the min–max range; with min 100, max 300 and speed 200 the
            // scale is 0.5. No clamping happens here.
            _PlayerEffectsHandler.ScaleBoostBuildUp((_CurBackflipDPS - _FliesInAir._MinBackflipDPS) / (_FliesInAir._MaxBackflipDPS - _FliesInAir._MinBackflipDPS));
        }
        // If the speed exceeds epsilon but IsBackflipping is false, neither branch runs and the
        // backflip state stays as it was.
        if (_CurBackflipDPS < Mathf.Epsilon)
        {
            DidExitBackflip();
        }

        // A rise in the count means a backflip finished; the optional callback runs and the effect
        // restarts at full scale 1.
        if (_FliesInAir._NumBackflips > _lastBackFlipCount)
        {
            if (_OnBackflipCompleteCallback != null)
            {
                _OnBackflipCompleteCallback();
            }
            _lastBackFlipCount = _FliesInAir._NumBackflips;
            _PlayerEffectsHandler.StartBoostBuildUp();
            _PlayerEffectsHandler.ScaleBoostBuildUp(1);
        }


        // Double jump is only processed while not backflipping.
        if (!_IsBackflipping)
        {
            _FliesInAir.DoubleJump(_InputManager, dT, ref pos, ref upDir, ref curV);
        }
        // Landing is checked before falling, so if both flags are set, landing wins.
        if (didLand)
        {
            
            DidExitBackflip();
            PlayerAnimationController.StopJumping();
            PlayerUtil.ThePlayerMountController().Land();
            return PlayerState.ON_GROUND;
        } 
        else if (didFall)
        {
            
            DidExitBackflip();
            PlayerAnimationController.StopJumping();
            // With completed backflips the mount is not asked to dismount; otherwise
            // AttemptToDismount is called.
            if (_FliesInAir._NumBackflips > 0)
            {
                PlayerAnimationController.StopJumping();
            } else
            if (PlayerUtil.ThePlayerMountController().AttemptToDismount())
            {
                PlayerAnimationController.StopJumping();
            }
            return PlayerState.ON_GROUND;
        }
        
        
        
        return this;
    }
    
    private bool didLand = false;
    private bool didFall = false;

    /// <summary>
    /// Sets the flag Update consumes and snaps to the ground. If any backflip completed, it bursts
    /// the effect and triggers a BackFlip boost, reporting the first backflip once outside tutorial
    /// mode.
    /// </summary>
    private void WillLand(float dT, ref Vector3 pos, ref Vector3 upDir, 
                                     ref Vector3 curV, Vector3 hitPos, Vector3 hitNorm)
    {
        didLand = true;
        
        
        PlayerUtil.SnapPlayerToGround(dT, ref pos, ref upDir, ref curV, hitPos, hitNorm);
        if (_FliesInAir._NumBackflips > 0)
        {
            _PlayerEffectsHandler.BurstBoostBuildUp();
            _BoostController.TriggerBoost(BoostType.BackFlip);
            if (!TutorialModeManager.IsTutorialEnabled()) {
                CBHAAnalyticsHandler.ReportOnce("PlayerController_DidReportFirstBackflip", "GameplaySession:FirstBackflip",
                    GameManager.GetSesstionNumber());
            }

        }

        else
        {
            _PlayerEffectsHandler.KillBoostBuildUp();
        }

    }

    /// <summary>
    /// A failed landing kills the build-up and the boost, plays the wrong-landing effect, snaps to
    /// the ground and shakes the camera.
    /// </summary>
    private void WillFall(float dT, ref Vector3 pos, ref Vector3 upDir,
                      ref Vector3 curV, Vector3 hitPos, Vector3 hitNorm)
    {
        didFall = true;
        
        _PlayerEffectsHandler.KillBoostBuildUp();
        _BoostController.KillBoost();
        _PlayerEffectsHandler.PlayWrongLandingVFX();
        PlayerUtil.SnapPlayerToGround(dT, ref pos, ref upDir, ref curV, hitPos, hitNorm);
        CameraZoom.ShakeCamera();
    }

    public override void Exit()
    {
        SoundManager.PlayEffect(SoundEffects.LAND);
        _FliesInAir.SetJumpStatus(JumpStatus.Can_Jump);
    }
    /// <summary>
    /// Holds a single callback; each call replaces the previous one, and null disables it.
    /// </summary>
    public void SetOnBackFlipComplete(Action callback)
    {
        _OnBackflipCompleteCallback = callback;
    }
}
