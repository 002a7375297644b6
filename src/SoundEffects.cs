/*
 * Sound effect ids numbered zero to twenty-one in listed order, so BG_MUSIC is twenty; inserting a
 * member mid-list shifts every later value.
 */
using UnityEngine;

public enum SoundEffects
{
    LAND = 0,
    ON_GROUND,
    HIT_ROCK,
    BOOST_BACKFLIP,
    JUMP,
    FALL,
    COIN_COLLECTION_1,
    BOOST_COIN,
    ENEMY_SLIDE_IN,
    ENEMY_CATCH_BHEEM,
    COIN_COLLECTION_2,
    COIN_COLLECTION_3,
    BUTTON_CLICK,
    REVIVE_COUNTDOWN,
    RANK_UP,
    LETTER_COLLECTION,
    WORD_COLLECTION,
    BACKFLIP,
    FIREWORK,
    FIREPOT,
    BG_MUSIC,
    UI_MUSIC
}
