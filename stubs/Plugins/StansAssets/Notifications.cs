// Stand-in for Stan's Assets local notifications: UM_NotificationController (Ultimate Mobile) and
// SA.Android.AndroidNotificationManager (Android Native). Nothing is shown: what they are asked is recorded, and each
// scheduled notification gets a new id.
using System.Collections.Generic;
using SA.Pattern;

public class UM_NotificationController : Singleton<UM_NotificationController>
{
	/// <summary>One ScheduleLocalNotification call as it was asked, with the id it returned.</summary>
	public sealed class ScheduledNotification
	{
		public int Id;
		public string Title;
		public string Message;
		public int Seconds;
	}

	static int _lastId;

	public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

	public static readonly List<int> CancelledIds = new List<int>();

	/// <summary>Records the notification and returns a new id (1, 2, 3, ...).</summary>
	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		int id = ++_lastId;
		Scheduled.Add(new ScheduledNotification { Id = id, Title = title, Message = message, Seconds = seconds });
		return id;
	}

	public void CancelLocalNotification(int id)
	{
		CancelledIds.Add(id);
	}
}

namespace SA.Android
{
	public class AndroidNotificationManager : Singleton<AndroidNotificationManager>
	{
		/// <summary>How many times CancelAllLocalNotifications was called.</summary>
		public static int CancelAllCount { get; set; }

		public void CancelAllLocalNotifications()
		{
			CancelAllCount++;
		}
	}
}
