using System;
using UnityEngine;

/// <summary>
/// A Vector3 that BinaryFormatter can write: the level data keeps control points and placeholder
/// positions as these. The field names are stored in the level files, so they must not change.
/// </summary>
[Serializable]
public class SerializableVector3
{
    public float x;
    public float y;
    public float z;

    public SerializableVector3(Vector3 v)
    {
        x = v.x;
        y = v.y;
        z = v.z;
    }

    public Vector3 getVector3()
    {
        return new Vector3(x, y, z);
    }
}
