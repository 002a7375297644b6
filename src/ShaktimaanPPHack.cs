using UnityEngine;

/// <summary>
/// Shaktiman's rig fix-up: on while Shaktiman is the active hero, off otherwise. Only its enabled
/// state is used.
/// </summary>
public class ShaktimaanPPHack : MonoBehaviour
{
}
