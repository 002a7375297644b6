// Stand-in for Puppet2D's Puppet2D_SortingLayer (Puppet2D rigging package): a marker component on rig parts, no behaviour.
using UnityEngine;

public class Puppet2D_SortingLayer : MonoBehaviour
{
}
