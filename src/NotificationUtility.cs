using System;
using System.Collections.Generic;
using UnityEngine;
using CitrusFramework;

/// <summary>
/// The device's local notifications: the "lives full" notice is scheduled for the time the lives
/// reach their cap.
/// </summary>
public class NotificationUtility : Singleton<NotificationUtility>
{
	public const string StaminaFullKey = "Notification_Stamina_Full";

	//! Notices waiting to be shown, by text key
	public Dictionary<string, DateTime> Scheduled = new Dictionary<string, DateTime>();

	public void ResetAllNotification()
	{
		Scheduled.Clear();
		if (!UserStatusManager.Instance.GetNotificationToggle())
			return;

		int lives = UserItemManager.Instance.GetCount(UserItemManager.staminaId);
		int cap = GameValueManager.Instance.GetValue((int)GameValueManager.ValueID.StaminaLimit).Value;
		if (lives >= cap)
			return;
		int minutes = GameValueManager.Instance.GetValue((int)GameValueManager.ValueID.StaminaRecover).Value;
		int perPeriod = Mathf.Max(1, GameValueManager.Instance.GetValue((int)GameValueManager.ValueID.StaminaRecoverNum).Value);
		int periods = (cap - lives + perPeriod - 1) / perPeriod;
		DateTime start = DateTime.MinValue.AddTicks(UserStatusManager.Instance.GetStaminaTicks());
		Scheduled[StaminaFullKey] = start.AddMinutes(minutes * periods);
	}
}
