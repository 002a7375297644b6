/*
 * Boost kinds numbered from one, so a default zero matches no member.
 */
using UnityEngine;

public enum BoostType
{
    Laddoo      = 1,
    BackFlip    = 2,
    Milestone   = 3,

    Laddoo_Thali = 4
}
