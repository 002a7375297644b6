/*
 * Idle enemy state that takes the enemy off the terrain handler and parks it at rest.
 */
using UnityEngine;

class NotThere : EnemyState {
    private FollowsPlayer _FollowsPlayer;
    private GameTerrainHandler _Helper;
    private IMovabaleObject _Enemy;

    public NotThere(FollowsPlayer f, GameTerrainHandler h, IMovabaleObject e) {
        _FollowsPlayer = f;
        _Helper = h;
        _Enemy = e;
    }

    public override void Enter() {
        // Deregistering on Enter and registering on Exit keeps the enemy out of the terrain
        // handler's movable objects only while this state is active.
        _Helper.DeRegisterMovableObject(_Enemy);
        _FollowsPlayer.PlaceAtRest(_Enemy.GetTransform());
    }

    public override void Exit() {
        _Helper.RegisterMovableObject(_Enemy);
    }
}
