using UnityEngine;

/// <summary>
/// Moves the enemy along the terrain behind the player. The distance passed by ref is how far
/// behind the player (along x) the enemy is; each call moves it toward a target distance and
/// puts the enemy on the ground there.
/// </summary>
public class FollowsPlayer : MonoBehaviour
{
    // How far behind the player the enemy runs while chasing.
    public float _ChaseDistance = 15.0f;
    // How far behind the player the enemy holds him when it catches him.
    public float _KillDistance = 0.0f;
    // How far behind the player the enemy is out of view.
    public float _OutOfViewDistance = 120.0f;
    // Closing and falling-back speeds, in units per second.
    public float _SlideInSpeed = 40.0f;
    public float _SlideOutSpeed = 30.0f;
    public float _KillSpeed = 80.0f;
    // Where the absent enemy is parked, in view space.
    public Vector3 _RestPosition = new Vector3(-1000.0f, 0.0f, 0.0f);

    /// <summary>
    /// Keeps the enemy at the chase distance, closing in or falling back toward it. False when
    /// there is no terrain under the place the enemy should be, so it cannot chase.
    /// </summary>
    public bool ChasePlayer(float dT, ref Vector3 pos, ref Vector3 upDir, ref float dist)
    {
        float speed = (dist > _ChaseDistance) ? _SlideInSpeed : _SlideOutSpeed;
        dist = Mathf.MoveTowards(dist, _ChaseDistance, speed * dT);
        return PlaceBehindPlayer(ref pos, ref upDir, dist);
    }

    /// <summary>
    /// Slides in from where the enemy is to the chase distance; true once it is there.
    /// </summary>
    public bool SlideCloserToPlayer(float dT, ref Vector3 pos, ref Vector3 upDir, ref float dist)
    {
        dist = Mathf.MoveTowards(dist, _ChaseDistance, _SlideInSpeed * dT);
        PlaceBehindPlayer(ref pos, ref upDir, dist);
        return dist <= _ChaseDistance;
    }

    /// <summary>
    /// Closes in on the player; true once the enemy has reached him.
    /// </summary>
    public bool SlideToKill(float dT, ref Vector3 pos, ref Vector3 upDir, ref float dist)
    {
        dist = Mathf.MoveTowards(dist, _KillDistance, _KillSpeed * dT);
        PlaceBehindPlayer(ref pos, ref upDir, dist);
        return dist <= _KillDistance;
    }

    /// <summary>
    /// Falls back from the player; true once the enemy is out of view.
    /// </summary>
    public bool SlideFurtherFromPlayer(float dT, ref Vector3 pos, ref Vector3 upDir, ref float dist)
    {
        dist = Mathf.MoveTowards(dist, _OutOfViewDistance, _SlideOutSpeed * dT);
        PlaceBehindPlayer(ref pos, ref upDir, dist);
        return dist >= _OutOfViewDistance;
    }

    public void PlaceAtRest(Transform enemy)
    {
        enemy.position = _RestPosition;
        enemy.up = Vector3.up;
    }

    private bool PlaceBehindPlayer(ref Vector3 pos, ref Vector3 upDir, float dist)
    {
        Vector3 wanted = PlayerUtil.VirtualPosition() + Vector3.left * dist;
        Vector3 groundPos;
        Vector3 groundNormal;
        GameTerrainHandler terrain = GameTerrainHandler.GetReference();
        if (terrain == null || terrain.GetWave() == null || !GameTerrainHandler.GetSnapPointAndNormal(wanted, out groundPos, out groundNormal))
        {
            pos = wanted;
            return false;
        }
        pos = groundPos;
        upDir = groundNormal.normalized;
        return true;
    }
}
