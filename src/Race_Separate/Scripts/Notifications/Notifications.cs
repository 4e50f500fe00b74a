/*
 * Schedules and cancels local notifications on Android through static calls to a Java class.
 * ScheduleNotification and CancelNotification always report true. CancelAllNotifications reports
 * false and does nothing when given no ids. Times are sent as milliseconds from now, and a named
 * repeat interval chooses the repeating variant of the call.
 */
using UnityEngine;
using System;

public class Notifications : MonoBehaviour {
	
	/// <summary>
	/// Java class whose static methods schedule and cancel notifications.
	/// </summary>
	private static string fullClassName = "net.agasper.unitynotification.UnityNotificationManager";
	/// <summary>
	/// Java activity class name passed on as the last argument of the scheduling calls.
	/// </summary>
	private static string unityClassName = "com.prime31.UnityPlayerNativeActivity";
	
	public static bool active = false;
	
	public static void Init()
	{
		active = true;
	}
	
	
	public static bool ScheduleNotification(DateTime dateTime,string text,int id ,string repeatInterval, string soundFileName  )
	{
		Debug.Log("Notifications - ScheduleNotification: " + dateTime + ", " + text + ", " + id + ", " + repeatInterval + ", " + soundFileName);
		
		ScheduleNotificationAndroid(dateTime, text, id, repeatInterval, soundFileName);
		
		return true;
	}
	
	
	public static bool CancelNotification(int id)
	{
		CancelNotificationAndroid(id);
		
		return true;
	}
	
	
	public static bool CancelAllNotifications(int[] ids = null)
	{
		if(ids != null && ids.Length > 0)
		{
			CancelAllNotificationsAndroid(ids);
			return true;
		}
	
		return false;
	}
	
	
	private static void ScheduleNotificationAndroid(DateTime dateTime, string text, int id, string repeatInterval , string soundFileName)
	{
		AndroidJavaClass localNotificationsPlugin = new AndroidJavaClass( fullClassName );
		if( localNotificationsPlugin != null )
		{
			int seconds;
			
			
			// Offset from now in whole seconds; a time 90 seconds ahead gives 90, which is sent as
			// 90000 ms. A past time gives a negative value.
			seconds = (int)(dateTime - DateTime.Now).TotalSeconds;
			Color32 ledColor = Color.white;
			
			// Any string other than an empty one takes this path. A value other than "Week" or
			// "Year", null included, keeps the 1-second default interval.
			if (repeatInterval != string.Empty)
			{
				int interval = 1;
				switch(repeatInterval)
				{
					case "Week":
						// 604800 seconds.
						interval = 3600*24*7;
					break;
					case "Year":
						interval = 3600*24*365;
					break;
				}
				
				// Arguments are positional, so their order must match the Java method's
				// parameters. The LED colour is packed as r*65536 + g*256 + b, which for white
				// gives 16777215.
				localNotificationsPlugin.CallStatic("SetRepeatingNotification", id, seconds * 1000L, "Racing Wars", text, text , interval*1000L, 1 , 0, 0, string.Empty, "notify_icon_small", ledColor.r * 65536 + ledColor.g *256 + ledColor.b , unityClassName);
			}
			else
			{
				
				localNotificationsPlugin.CallStatic("SetNotification", id, seconds * 1000L, "Racing Wars", text, text , 1 , 0, 0, string.Empty, "notify_icon_small", ledColor.r * 65536 + ledColor.g *256 + ledColor.b , 0, unityClassName);
			}
		}
	}
	
	
	private static void CancelNotificationAndroid(int id)
	{
		AndroidJavaClass localNotificationsPlugin = new AndroidJavaClass( fullClassName );
		if( localNotificationsPlugin != null )
		{
			localNotificationsPlugin.CallStatic( "CancelNotification", id );
		}
	}
	
	
	
	private static void CancelAllNotificationsAndroid(int[] ids)
	{
		AndroidJavaClass localNotificationsPlugin = new AndroidJavaClass( fullClassName );
		if( localNotificationsPlugin != null )
		{
			// Cancels each id with its own call to the single-notification method.
			for(int i = 0; i < ids.Length; i++)
	      		localNotificationsPlugin.CallStatic( "CancelNotification", ids[i] );
		}
	}
}
