/*
 * Jump states: none, can jump, mid jump, in air, used.
 */
using UnityEngine;

public enum JumpStatus
{
    None,
    Can_Jump,
    Mid_Jump,
    InAir_Jump,
    Jump_Used
}
