using UnityEngine;

/// <summary>
/// Moves its object along the terrain surface that GameTerrainHandler holds, in virtual space.
/// Position, up direction and velocity are passed by ref and changed in place. On the player,
/// BoostController's boosted speeds replace the plain ones while a boost runs.
/// </summary>
public class MovesOnTerrain : MonoBehaviour
{
    // The forward speed along the ground stays between these two. Below the minimum it grows by
    // _MinFSBoost per second until it gets there; above the maximum it is cut back to it.
    public float _MinForwardSpeed = 40f;
    public float _MaxForwardSpeed = 110f;
    public float _MinFSBoost = 60f;
    // Pulls along the slope: downhill speeds up, uphill slows down. The same pull decides when the
    // ground falls away faster than the mover can follow it.
    public float _GroundGravity = 150f;
    // A jump pushes forward along the ground by _JumpImpulse and away from it at _JumpSpeed.
    public float _JumpImpulse = 5f;
    public float _JumpSpeed = 55f;

    GameTerrainHandler _Helper;
    BoostController _BoostController;

    void Awake()
    {
        _BoostController = GetComponent<BoostController>();
    }

    /// <summary>
    /// The terrain point and unit normal under x. False while there is no terrain under x.
    /// </summary>
    bool GroundAt(float x, out Vector3 groundPos, out Vector3 groundNorm)
    {
        groundPos = Vector3.zero;
        groundNorm = Vector3.up;
        if (_Helper == null)
        {
            _Helper = GameTerrainHandler.GetReference();
        }
        if (_Helper == null || _Helper.GetWave() == null || !_Helper.GetWave().IsInXRange(x))
        {
            return false;
        }
        if (!_Helper.GetWave().GetPosAndNormal(new Vector3(x, 0f, 0f), out groundPos, out groundNorm))
        {
            return false;
        }
        groundNorm.Normalize();
        return true;
    }

    /// <summary>
    /// One step along the ground. Returns false when the mover leaves the ground: the terrain ahead
    /// drops away faster than the pull of _GroundGravity can follow (a crest or a ledge). Then pos
    /// and curV are those of the first step of the flight.
    /// </summary>
    public bool MoveOnGround(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV)
    {
        Vector3 groundPos, groundNorm;
        if (!GroundAt(pos.x, out groundPos, out groundNorm))
        {
            // No terrain here yet: keep going as we are.
            pos += dT * curV;
            return true;
        }

        // Speed along the ground, then the slope's pull, then the limits.
        Vector3 along = groundNorm.HardRight();
        float speed = Vector3.Dot(curV, along);
        speed += _GroundGravity * -along.y * dT;
        float minSpeed = MinForwardSpeed();
        float maxSpeed = MaxForwardSpeed();
        if (speed < minSpeed)
        {
            speed = Mathf.Min(minSpeed, speed + MinFSBoost() * dT);
        }
        if (speed > maxSpeed)
        {
            speed = maxSpeed;
        }

        // Straight on from the ground point along the ground's direction here; the ground at the
        // next x then says whether we stay on it.
        Vector3 nextPos = groundPos + dT * speed * along;
        Vector3 nextGroundPos, nextGroundNorm;
        if (!GroundAt(nextPos.x, out nextGroundPos, out nextGroundNorm))
        {
            pos = nextPos;
            curV = speed * along;
            return true;
        }

        // In one step the pull can bring the mover down by half g dT²; a ground that drops more
        // than that is left behind.
        float drop = nextPos.y - nextGroundPos.y;
        if (drop > 0.5f * _GroundGravity * dT * dT + 0.1f)
        {
            pos = nextPos;
            curV = speed * along;
            return false;
        }

        pos = nextGroundPos;
        PlayerUtil.AdjustUpDir(ref upDir, nextGroundNorm, dT);
        curV = speed * nextGroundNorm.HardRight();
        return true;
    }

    /// <summary>
    /// Takes off from the ground: a push forward along it and a speed away from it, then the first
    /// step of the flight.
    /// </summary>
    public void Jump(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV)
    {
        curV = curV + _JumpImpulse * upDir.HardRight() + _JumpSpeed * upDir;
        pos = pos + dT * curV;
    }

    float MinForwardSpeed()
    {
        return _BoostController != null ? _BoostController.MaybeBoostedMinSpeed(_MinForwardSpeed) : _MinForwardSpeed;
    }

    float MaxForwardSpeed()
    {
        return _BoostController != null ? _BoostController.MaybeBoostedMaxSpeed(_MaxForwardSpeed) : _MaxForwardSpeed;
    }

    float MinFSBoost()
    {
        return _BoostController != null ? _BoostController.MaybeBoostedMinFSBoost(_MinFSBoost) : _MinFSBoost;
    }
}
