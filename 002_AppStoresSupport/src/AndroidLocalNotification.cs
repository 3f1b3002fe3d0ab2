/*
 * Sends and cancels Android local notifications and manages notification channels by calling
 * static methods of a Java notification class through Unity's JNI bridge. Each method opens a
 * fresh AndroidJavaClass handle for fullClassName and makes one CallStatic, converting arguments
 * into forms the Java side takes: booleans become 1 or 0, colours are packed into one RGB int, and
 * delays and timeouts are multiplied by 1000. The only shared state is the two class-name strings.
 */
using UnityEngine;

public class AndroidLocalNotification
{
	/// <summary>
	/// Java class whose static notification methods every call below targets.
	/// </summary>
	private static string fullClassName = "net.agasper.unitynotification.UnityNotificationManager";
	/// <summary>
	/// Activity class name passed as the third argument of both scheduling calls.
	/// </summary>
	private static string unityClass = "com.calsavio.androidnative.AGMainGameActivity";
    
	public static void SendNotification(int id, string channel, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "",string soundFile = "")
	{
		AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);

		if (notificationManager != null)
		{
			// The message goes in twice, and the small icon is the fixed resource name
			// "notify_icon_small". The colour packs as r*65536 + g*256 + b with alpha dropped; for
			// example, (255,128,0) gives 16711680 + 32768 + 0 = 16744448. Because delay is a long,
			// delay * 1000 is computed in 64 bits and does not wrap for large delays.
			notificationManager.CallStatic("SetNotification",id, channel,unityClass, delay * 1000,title,message,message,(sound == true) ? 1 : 0,(vibrate == true) ? 1 : 0,(lights == true) ? 1 : 0,bigIcon,"notify_icon_small", bgColor.r*65536 + bgColor.g*256 + bgColor.b, soundFile);
		}
	}
	
	public static void SendRepeatingNotification(int id, string channel, long delay, long timeout, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "",string soundFile = "")
	{
		AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);
		
		if (notificationManager != null)
		{
			// Same argument layout as SendNotification, except that timeout, also multiplied by
			// 1000, comes right after the second message.
			notificationManager.CallStatic("SetRepeatingNotification", id, channel,unityClass, delay * 1000,title,message,message,timeout * 1000,(sound == true) ? 1 : 0,(vibrate == true) ? 1 : 0,(lights == true) ? 1 : 0,bigIcon,"notify_icon_small", bgColor.r*65536 + bgColor.g*256 + bgColor.b, soundFile);
		}
	}


	public static void CancelNotification(int id)
	{
		AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);
        
		if (notificationManager != null)
		{
			notificationManager.CallStatic("CancelNotification",id);
		}
	}

	public static void CancelAll()
	{

		AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);
        
		if (notificationManager != null)
		{
			notificationManager.CallStatic("CancelAll");
		}
	}

	public static void CreateNotificationChannel(string id, string name, string description, int importance, bool lights, Color32 lightColor, bool vibrate, string soundFile = "")
	{
		AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);
		
		if (notificationManager != null)
		{
			// Packs the light colour the same way as the notification background, so (0,0,255)
			// becomes 255.
			notificationManager.CallStatic("CreateNotificationChannel", id, name, description, importance, (lights == true) ? 1 : 0, lightColor.r*65536 + lightColor.g*256 + lightColor.b, (vibrate == true) ? 1 : 0, soundFile);
		}
	}

	public static void OpenNotificationChannelSettings(string id)
	{
		AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);
		
		if (notificationManager != null)
		{
			notificationManager.CallStatic("OpenNotificationChannelSettings", id);
		}
	}
	public static void DeleteNotificationChannel(string id)
	{
		AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);
		
		if (notificationManager != null)
		{
			notificationManager.CallStatic("DeleteNotificationChannel", id);
		}
	}
}
