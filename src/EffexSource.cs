/*
 * Audio source slots numbered one to nine; NumberOfTypes is ten, one past the last slot, so an
 * array of that size has an index for every member value.
 */
using UnityEngine;

public enum EffexSource
{
    BACKGROUND_MUSIC    = 1,
    SFX_LEVEL_1         = 2,
    SFX_LEVEL_2         = 3,
    SFX_LEVEL_3         = 4,
    UI_LEVEL_1          = 5,
    UI_LEVEL_2          = 6,
    UI_LEVEL_3          = 7,
    OTHER_EFFECT_1      = 8,
    OTHER_EFFECT_2      = 9,

    NumberOfTypes = 10
}
