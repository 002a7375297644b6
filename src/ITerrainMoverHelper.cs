/*
 * Terrain helper contract: two raycasts returning hits through ref position and normal, virtual
 * and view space conversions, view and readiness checks.
 */
using UnityEngine;

public interface ITerrainMoverHelper  
{
    bool RaycastForMover(Vector3 from, Vector3 direction, ref Vector3 hitPosition, ref Vector3 hitNormal);
    bool BetterRaycastForMover(Vector3 from, Vector3 direction, ref Vector3 hitPosition, ref Vector3 hitNormal);

    Vector3 PosInVirtualSpace(Vector3 pos);

    Vector3 PosInViewSpace(Vector3 pos);

    bool IsInView(Vector3 pos);

    bool IsReady();
}
