/*
 * Base class for player states. Update returns the next state, or this to stay. The static fields
 * hold the shared instances used in transitions.
 */
using UnityEngine;

internal abstract class PlayerState
{
	public static PlayerState ON_GROUND;
	public static PlayerState IN_AIR;
	public static PlayerState DID_FALL;
	public static PlayerState STUMBLE; 
	public static PlayerState FLICKERING_REVIVE; 
	
	
	public virtual void Enter()
	{
	}

	public virtual PlayerState Update(float dT, ref Vector3 pos, ref Vector3 upDir, ref Vector3 curV)
	{
		return this;
	}

	public virtual void Exit()
	{
	}
}
