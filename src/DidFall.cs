/*
 * Player state for a fall: Enter stops sound effects and plays the fall sound and effect, then
 * each update slides the player until FallsOnGround reports it can resume, which restores the
 * player and switches to ON_GROUND.
 */
using UnityEngine;

class DidFall : PlayerState
{
    private FallsOnGround _FallsOnGround;
    private PlayerEffectsHandler _PlayerEffectsHandler;
    private bool _DidInitializeSlide;

    public DidFall(FallsOnGround f, PlayerEffectsHandler p) { _FallsOnGround = f; _PlayerEffectsHandler = p; }

    public override void Enter()
    {
        // Cleared on each entry so the first update calls BeforeStartSlide once, and SlideInFall
        // takes over on later updates.
        _DidInitializeSlide = false;

        _FallsOnGround.ResetCanResume();
        SoundManager.StopEffects();
        SoundManager.PlayEffect(SoundEffects.FALL);
        _PlayerEffectsHandler.PlayFallVFX();
    }

    public override PlayerState Update(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV)
    {
        GameManager.Instance.ReleaseFocus();
        if (_FallsOnGround.CanResume())
        {
            PlayerUtil.ResumePlayerFromFallen(ref pos, ref upDir, ref curV);
            // Replaces the velocity left by ResumePlayerFromFallen with a push of _ResumeSpeed
            // along upDir's sideways axis.
            curV = _FallsOnGround._ResumeSpeed * upDir.HardRight();
            PlayerAnimationController.ResumePlayer();

            return PlayerState.ON_GROUND;
        }

        if (_DidInitializeSlide)
        {
            _FallsOnGround.SlideInFall(dT, ref pos, ref upDir, ref curV);
        }
        else
        {
            _DidInitializeSlide = true;
            _FallsOnGround.BeforeStartSlide(dT, ref pos, ref upDir, ref curV);
        }


        return this;
    }
}
