/*
 * Revive state that blinks the character's puppet for a set time, then makes the player
 * invulnerable and returns to ON_GROUND. Enter must run first, because it caches the puppet
 * control and loads both timers from PlayerController.
 */
using UnityEngine;

class FlickeringRevive : PlayerState
{
	private PlayerController _PlayerController;
	
	private float _flickerTime;
	private float _flickerDelay;
	private bool  _toggle;
	
	private Puppet2D_GlobalControl _puppetControl;
	    
    public FlickeringRevive(PlayerController pc, PlayerEffectsHandler p) { _PlayerController = pc; }
    
    public override void Enter()
    {
		_puppetControl = CharacterSwitcher.Instance.GetCharacterAnimator().GetComponent<Puppet2D_GlobalControl>();
		
		_flickerTime = _PlayerController._CharacterPauseInterval;
		_flickerDelay = _PlayerController._FlickerDelay;
		_toggle = false;
		PlayerAnimationController.ResumePlayer();

        CharacterSwitcher.Instance.ResetPuppetToolCharacter();
    }

    public override PlayerState Update(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV)
    {
		_flickerTime -= GameManager.DeltaTime;
		_flickerDelay -= GameManager.DeltaTime;
		
		Puppet2DHelper.ToggleVisibleObjects(_puppetControl, _toggle);
		
		if(_flickerDelay < 0.0f)
		{
			_toggle = !_toggle;
			// Adding the interval back keeps the overshoot, so blink timing doesn't drift: with a
			// 0.1 delay and 0.03 steps, the fourth step reaches -0.02 and the next countdown
			// starts at 0.08.
			_flickerDelay += _PlayerController._FlickerDelay;
		}
		if(_flickerTime > 0.0f)
			return this;

		//Restore rendering for this end
		Puppet2DHelper.ToggleVisibleObjects(_puppetControl, true);
		
        _PlayerController.MakeInvulnerable(-1.0f, MountType.None);
        return PlayerState.ON_GROUND;
    }
}
