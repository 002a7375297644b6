/*
 * Ad slot ids zero to six; MAIN_SCREEN is six despite its listing position.
 */
using UnityEngine;
using GreedyGameAds;

public enum GreedyAds
{
	PAUSE = 0,
	TRY_ME,
	DAILY_REWARDS,
	MYSTERY_BOX,
	MAIN_SCREEN = 6,
	BEAT_FRIENDS = 4,
    NONE = 5
}
