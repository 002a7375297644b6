/*
 * Push notification ids: zero for none, then reminders, update and tutorial.
 */
using UnityEngine;

public enum PushNotificationIds
{
	None,
	DailyRewards_FirstReminder,
	DailyRewards_SecondReminder,
	DailyRewards_ThirdReminder,
	Update,
	Tutorial
}
