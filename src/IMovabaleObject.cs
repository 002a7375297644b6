/*
 * Exposes an object's virtual position alongside its Unity transform.
 */
using UnityEngine;

public interface IMovabaleObject 
{
    Vector3 GetVirtualPosition();
    Transform GetTransform();
}
