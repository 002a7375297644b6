/*
 * Enemy state that moves the enemy away from the player until it is gone and then switches to
 * NOT_THERE.
 */
using UnityEngine;

class SlidingOutOfView : EnemyState {
    private FollowsPlayer _FollowsPlayer;
    private EnemyController _EnemyController;


    public SlidingOutOfView(FollowsPlayer f, EnemyController e) {
        _FollowsPlayer = f;
        _EnemyController = e;
    }


    public override EnemyState Update(float dT, ref Vector3 pos, ref Vector3 upDir, ref float dist) {
        if (_FollowsPlayer.SlideFurtherFromPlayer(dT, ref pos, ref upDir, ref dist)) {
            return EnemyState.NOT_THERE;
        }
        else {
            return this;
        }
    }

    /// <summary>
    /// The stopped-chasing handlers run on Exit, so they fire when the slide away finishes and the
    /// state changes.
    /// </summary>
    public override void Exit() {
        _EnemyController._StoppedChasingHandlers();
    }


}
