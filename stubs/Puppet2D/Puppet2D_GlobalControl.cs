// Stand-in for Puppet2D's Puppet2D_GlobalControl (Puppet2D rigging package): the rig's root component, keeps its flip flag.
using UnityEngine;

public class Puppet2D_GlobalControl : MonoBehaviour
{
    public bool flip;
}
