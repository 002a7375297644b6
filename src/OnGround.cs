/*
 * Runs the grounded player state. Each Update either jumps on input and switches to IN_AIR, or
 * moves along the terrain. When MoveOnGround returns false it also switches to IN_AIR, marking
 * that no jump occurred. Enter plays the ground sound and trail only while the game is playing,
 * but always plays the landing effect and kills boost build-up.
 */
using UnityEngine;

internal class OnGround : PlayerState
{
	private MovesOnTerrain _MovesOnTerrain;
	private InputManager _InputManager;
	private PlayerEffectsHandler _PlayerEffectsHandler;
	private GameManager _GameManager;

	private FliesInAir _FliesInAir;


	public OnGround(InputManager im, MovesOnTerrain m,
		PlayerEffectsHandler pef, GameManager gm, FliesInAir f)
	{
		_MovesOnTerrain = m;
		_InputManager = im;
		_PlayerEffectsHandler = pef;
		_GameManager = gm;
		_FliesInAir = f;
	}

	public override void Enter()
	{
		if (_GameManager.IsGamePlaying()) {
			SoundManager.PlayEffect(SoundEffects.ON_GROUND);	
			_PlayerEffectsHandler.EnableTronTrail();
		}
		_PlayerEffectsHandler.PlayCorrectLandingVFX();
		_PlayerEffectsHandler.KillBoostBuildUp();
	}
	
	public override PlayerState Update(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV)
	{
		if (_InputManager.ShouldPlayerJump())
		{
			_MovesOnTerrain.Jump(dT, ref pos, ref upDir, ref curV);
			PlayerUtil.ThePlayerMountController().Jump();
			_FliesInAir.SetJumpTime();
			// The flag tells FliesInAir whether the player left the ground by jumping (false) or
			// by moving off it (true, below).
			_FliesInAir._DidTransitionWithoutJump = false;
			SimpleEventManager.NotifyEvent(GameEvents.Player_Jump);
			return PlayerState.IN_AIR;
		}
		else if (!_MovesOnTerrain.MoveOnGround(dT, ref pos, ref upDir, ref curV))
		{
			_FliesInAir._DidTransitionWithoutJump = true;
			return PlayerState.IN_AIR;
		}
		return this;
	}
}
