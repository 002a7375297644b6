/*
 * Notification kinds zero to nine; NONE is six, so default is BOBBLE.
 */
using UnityEngine;

public enum NotificationType
{
    BOBBLE = 0,
    FACEBOOK,
    TRY_ME,
    FREE_BANK,
	TRY_ME_OVER,
	VIDEO_WATCHED,
    NONE,
    TRY_ME_OVER_IAP,
    APP_UPDATE,
    LETTER_COLLECT
}
