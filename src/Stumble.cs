/*
 * Runs the stumble state after the player hits an obstacle. Enter shakes the camera, kills the
 * boost and its build-up, and disables the trail. Each Update continues the stumble until
 * StumblesOnObstacles raises its done handler, which positions the player as fallen. The state
 * then moves to FLICKERING_REVIVE in multiplayer mode, or to DID_FALL otherwise.
 */
using UnityEngine;

internal class Stumble : PlayerState
{
	

    private StumblesOnObstacles _StumblesOnObstacles;
    private BoostController _BoostController;
    private PlayerEffectsHandler _PlayerEffectsHandler;
    
    public Stumble(StumblesOnObstacles s, BoostController b, PlayerEffectsHandler pe)
    {
        _BoostController = b;
        _StumblesOnObstacles = s;
        _PlayerEffectsHandler = pe;
        // Subscribed once here, so every done signal sets this instance's flag.
        s._DoneStumblingHandler += DoneStumbling;
    }

    private bool isDone;

    public override void Enter()
    {
        CameraZoom.ShakeCamera();
        _PlayerEffectsHandler.KillBoostBuildUp();
        _BoostController.KillBoost();
        // Reset on each entry, so a new stumble waits for its own done signal.
        isDone = false;

        
        PlayerUtil.ThePlayer().GetComponent<PlayerEffectsHandler>().DisableTronTrail();
    }

    public override PlayerState Update(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV)
    {
        GameManager.Instance.ReleaseFocus();
        _StumblesOnObstacles.ContinueStumbling(dT, ref pos, ref upDir, ref curV);
        // Checked after ContinueStumbling, so a done signal raised during that call is acted on in
        // the same Update.
        if (isDone)
        {
            PlayerAnimationController.StopStumbling();
            PlayerAnimationController.StartFallAnimation();
            if (GameManager.IsGameModeActive(GameMode.MULTI_PLAYER))
            {
                return PlayerState.FLICKERING_REVIVE;
            }
            else 
            {
                return PlayerState.DID_FALL;
            }
        }
        return this;
    }

    private void DoneStumbling(float dT, ref Vector3 pos, ref Vector3 upDir, 
                                        ref Vector3 curV, Vector3 hitPos, Vector3 hitNorm)
    {
        isDone = true;
        PlayerUtil.PositionPlayerForFallen(ref pos, ref upDir, ref curV, hitPos, hitNorm);
    }

}
