/*
 * Base type for the enemy's states; Update gets the position, up vector and distance by reference
 * and returns the state to use next.
 */
using UnityEngine;

abstract class EnemyState {
    /// <summary>
    /// Shared state instances, so a transition returns one of these fields instead of creating a
    /// new object.
    /// </summary>
    public static EnemyState NOT_THERE;
    public static EnemyState SLIDING_INTO_VIEW;
    public static EnemyState SLIDING_OUT_OF_VIEW;
    public static EnemyState CHASING;
    public static EnemyState KILLING;

    protected EnemyState() { }
    public virtual void Enter() { }
    public virtual EnemyState Update(float dT, ref Vector3 pos, ref Vector3 upDir, ref float dist) { return this; }
    public virtual void Exit() { }

}
