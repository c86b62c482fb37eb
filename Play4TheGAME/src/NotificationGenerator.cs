/*
 * Builds an expandable big-text notification that opens the given pending intent when tapped and
 * posts it in one of two fixed slots chosen by the notification type. Posting again to the same
 * slot replaces the earlier notification there, and CancelNotification clears only the first slot.
 */
using Android.App; 
using Android.Content; 
using Android.OS; 
using Android.Runtime; 
using Android.Views; 
using Android.Widget;
using Android.Media;
using Java.Lang;
using Android.Graphics;


namespace Play4TheGAME
{
	public class NotificationGenerator
	{
		Context _Context;
		Notification _Notification;
		NotificationManager _NotificationManager;
		int _NotificationId;

		public NotificationGenerator(Context context)
		{
			_Context = context;
			_NotificationManager = (NotificationManager)_Context.GetSystemService(Context.NotificationService);
			// Type 1 uses this ID and type 2 uses the next one, 1000, so one notification of each
			// type can be shown at the same time.
			_NotificationId = 999;
		}
		
		public void GenerateNotificationWithBigText(string title, string message, PendingIntent pendingIntent, 
		                                            NotificationType notificationType)
		{
			Notification.BigTextStyle textStyle = new Notification.BigTextStyle();
 			textStyle.BigText(message);
			textStyle.SetBigContentTitle(title);
			textStyle.SetSummaryText("Tap to answer.");
			
			
		    _Notification = new Notification.Builder(_Context)
		    .SetContentTitle(title)
		    .SetContentText(message)
		    .SetSmallIcon(Resource.Drawable.ic_launcher_small)
		    .SetStyle(textStyle)
		    .SetPriority((int)NotificationPriority.Max)
		    .SetSound(RingtoneManager.GetDefaultUri (RingtoneType.Notification))
		    .SetLights(Color.White.ToArgb (), 1000, 3000)
	    	.SetContentIntent(pendingIntent)
		    .SetAutoCancel(true)
		    .Build();
			
			// A type other than these two builds the notification but posts nothing.
			if(notificationType == NotificationType.NOTIFICATION_TYPE_1)
			{
			    _NotificationManager.Notify(_NotificationId, _Notification);
			}
			
			if(notificationType == NotificationType.NOTIFICATION_TYPE_2)
			{
				_NotificationManager.Notify(_NotificationId + 1, _Notification);
			}
		}
		
		public void CancelNotification()
		{
			_NotificationManager.Cancel(_NotificationId);
		}
	}
}
