using UnityEngine;

class SlidingIntoView : EnemyState {
    private FollowsPlayer _FollowsPlayer;
    private EnemyController _EnemyController;


    public SlidingIntoView(FollowsPlayer f, EnemyController e) {
        _FollowsPlayer = f;
        _EnemyController = e;
    }

    /// <summary>
    /// Raised on entry, so the fall prompt shows while the enemy is still closing in.
    /// </summary>
    public override void Enter() {
        _EnemyController._SlidingIntoViewHandlers();
    }

    /// <summary>
    /// Once the enemy is at the chase distance it starts chasing.
    /// </summary>
    public override EnemyState Update(float dT, ref Vector3 pos, ref Vector3 upDir, ref float dist) {
        if (_FollowsPlayer.SlideCloserToPlayer(dT, ref pos, ref upDir, ref dist)) {
            return EnemyState.CHASING;
        }
        else {
            return this;
        }
    }
}
