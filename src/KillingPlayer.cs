/*
 * Final enemy state that slides the enemy in to kill the player and reports the kill once.
 */
using UnityEngine;

class KillingPlayer : EnemyState {
    private FollowsPlayer _FollowsPlayer;
    private EnemyController _EnemyController;
    /// <summary>
    /// Reset on every Enter, so after the slide reports arrival, later updates do nothing until the
    /// state is entered again.
    /// </summary>
    private bool _Continue;

    public KillingPlayer(FollowsPlayer f, EnemyController e) {
        _FollowsPlayer = f;
        _EnemyController = e;
    }

    public override void Enter() {
        _Continue = true;
    }

    /// <summary>
    /// This state never leaves by itself, because it always returns this.
    /// </summary>
    public override EnemyState Update(float dT, ref Vector3 pos, ref Vector3 upDir, ref float dist) {
        if (_Continue) {
            if (_FollowsPlayer.SlideToKill(dT, ref pos, ref upDir, ref dist)) {
                PlayerAnimationController.PickBheemUpNow();
                _EnemyController._ReachedToKillPlayerHandlers();
                _Continue = false;
            }
        }
        return this;
    }
}
