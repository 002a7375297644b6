using UnityEngine;

/// <summary>
/// Where a valley lies in virtual space and how wide it is: ValleyScript reports the valley the
/// player falls into with it, and GameTerrainHandler keeps one for each valley on the terrain.
/// </summary>
public class ValleyPointsInfo
{
    public Vector3 _Position;
    public ValleyType _Type;

    public ValleyPointsInfo(Vector3 position, ValleyType type)
    {
        _Position = position;
        _Type = type;
    }
}
