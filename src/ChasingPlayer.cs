/*
 * Enemy state that keeps the enemy following the player each frame and runs the controller's chase
 * handlers on entry.
 */
using UnityEngine;

class ChasingPlayer : EnemyState {
    private FollowsPlayer _FollowsPlayer;
    private EnemyController _EnemyController;

    public ChasingPlayer(FollowsPlayer f, EnemyController e) {
        _FollowsPlayer = f;
        _EnemyController = e;
    }

    public override void Enter() {
        _EnemyController._GoingToChaseHandlers();
    }

    /// <summary>
    /// Stays in this state while ChasePlayer returns true; a false result moves the enemy to
    /// NOT_THERE.
    /// </summary>
    public override EnemyState Update(float dT, ref Vector3 pos, ref Vector3 upDir, ref float dist) {
        if (!_FollowsPlayer.ChasePlayer(dT, ref pos, ref upDir, ref dist)) {
            return EnemyState.NOT_THERE;
        }
        else {
            return this;
        }
    }

}
