/*
 * Exposes Android platform features to C# through Unity's AndroidJavaClass and AndroidJavaObject.
 * Most methods open a handle to a native helper class, call one static method and dispose the
 * handle. Others reach the current activity through UnityPlayer. The three screen queries walk
 * from the activity to its window manager and default display, then fill a DisplayMetrics object.
 * They pick the metrics call from getAPILevel, which is itself a Java call. StartObbDownload makes
 * sure an ObbDownloaderBridge exists in the scene before it starts the native download, so the
 * download's callbacks have a receiver.
 */
using System;
using UnityEngine;

// Avoid compiler warnings on anything which can return null
#pragma warning disable 0162, 0219, 0414

public class AndroidNativeAPI
{
	public static string getCurrentLanguage()
	{
		AndroidJavaClass agniCore = new AndroidJavaClass("com.calsavio.androidnative.NativeAPI");
		return agniCore.CallStatic<string>("getCurrentLanguage");
	}
    
	/// <summary>
	/// The callback object and method names go to the Java side unchanged, together with the texts
	/// of the three buttons.
	/// </summary>
	public static void showRateDialog(string title, string text, string positiveButton, string laterButton, string cancelButton, string callbackObject, string callback)
	{
		AndroidJavaClass agniCore = new AndroidJavaClass("com.calsavio.androidnative.NativeAPI");
		agniCore.CallStatic("showRateDialog", title, text, positiveButton, laterButton, cancelButton, callbackObject, callback);
		agniCore.Dispose();
	}
    
	public static void showMessageBox(string title, string text, string button)
	{
		AndroidJavaClass agniCore = new AndroidJavaClass("com.calsavio.androidnative.NativeAPI");
		agniCore.CallStatic("showMessageBox", title, text, button);
		agniCore.Dispose();
	}
    
	public static void showProgressCircle()
	{
		AndroidJavaClass agniCore = new AndroidJavaClass("com.calsavio.androidnative.NativeAPI");
		agniCore.CallStatic("ShowProgressCircle");
		agniCore.Dispose();
	}
    
	public static void hideProgressCircle()
	{
		AndroidJavaClass agniCore = new AndroidJavaClass("com.calsavio.androidnative.NativeAPI");
		agniCore.CallStatic("HideProgressCircle");
		agniCore.Dispose();
	}
    
	/// <summary>
	/// Copies the package name out of the current activity into a managed string, then disposes
	/// both Java handles.
	/// </summary>
	public static string getBundleID()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		string ret = jo.Call<string>("getPackageName");
		jc.Dispose();
		jo.Dispose();
		return ret;
	}
    
	/// <summary>
	/// Reads Unity's SystemInfo directly and involves no Java call.
	/// </summary>
	public static string getUDID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}
    
	public static void showKeyboard()
	{
		AndroidJavaClass agniCore = new AndroidJavaClass("com.calsavio.androidnative.NativeAPI");
		agniCore.CallStatic("ShowKeyboard");
		agniCore.Dispose();
	}
    
	/// <summary>
	/// Returns the screen's width and height in inches, found as pixels divided by dots per inch on
	/// each axis. The nested using blocks dispose every Java handle, innermost first, when the
	/// return leaves them.
	/// </summary>
	public static Vector2 getPhysicalScreenSize()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaClass jc1 = new AndroidJavaClass("android.util.DisplayMetrics"))
			{
				using (AndroidJavaObject jo = new AndroidJavaObject("android.util.DisplayMetrics"))
				{
					using (AndroidJavaObject jo1 = jc.GetStatic<AndroidJavaObject>("currentActivity"))
					{
						using (AndroidJavaObject jo2 = jo1.Call<AndroidJavaObject>("getWindowManager"))
						{
							using (AndroidJavaObject jo3 = jo2.Call<AndroidJavaObject>("getDefaultDisplay"))
							{
								// getRealMetrics exists from API level 17 and counts the full
								// display including system bars; older devices fall back to
								// getMetrics.
								if (getAPILevel() >= 17)
								{
									jo3.Call("getRealMetrics", jo);
								}
								else
								{
									jo3.Call("getMetrics", jo);
								}

								int heightPixels = jo.Get<int>("heightPixels");
								int widthPixels = jo.Get<int>("widthPixels");
                
								float dpiX = jo.Get<float>("xdpi");
								float dpiY = jo.Get<float>("ydpi");

								// Each axis uses its own dpi. For example, 1080 px / 440 dpi ≈
								// 2.45 and 2340 px / 440 dpi ≈ 5.32, giving a diagonal of about
								// 5.86 inches.
								return new Vector2(widthPixels / dpiX, heightPixels / dpiY);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Same display lookup as getPhysicalScreenSize, but it returns only the width in pixels.
	/// </summary>
	public static int getScreenWidth()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaClass jc1 = new AndroidJavaClass("android.util.DisplayMetrics"))
			{
				using (AndroidJavaObject jo = new AndroidJavaObject("android.util.DisplayMetrics"))
				{
					using (AndroidJavaObject jo1 = jc.GetStatic<AndroidJavaObject>("currentActivity"))
					{
						using (AndroidJavaObject jo2 = jo1.Call<AndroidJavaObject>("getWindowManager"))
						{
							using (AndroidJavaObject jo3 = jo2.Call<AndroidJavaObject>("getDefaultDisplay"))
							{
								if (getAPILevel() >= 17)
								{
									jo3.Call("getRealMetrics", jo);
								}
								else
								{
									jo3.Call("getMetrics", jo);
								}

								return jo.Get<int>("widthPixels");
							}
						}
					}
				}
			}
		}
	}
    
	/// <summary>
	/// Same display lookup again, returning only the height in pixels.
	/// </summary>
	public static int getScreenHeight()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaClass jc1 = new AndroidJavaClass("android.util.DisplayMetrics"))
			{
				using (AndroidJavaObject jo = new AndroidJavaObject("android.util.DisplayMetrics"))
				{
					using (AndroidJavaObject jo1 = jc.GetStatic<AndroidJavaObject>("currentActivity"))
					{
						using (AndroidJavaObject jo2 = jo1.Call<AndroidJavaObject>("getWindowManager"))
						{
							using (AndroidJavaObject jo3 = jo2.Call<AndroidJavaObject>("getDefaultDisplay"))
							{
								if (getAPILevel() >= 17)
								{
									jo3.Call("getRealMetrics", jo);
								}
								else
								{
									jo3.Call("getMetrics", jo);
								}

								return jo.Get<int>("heightPixels");
							}
						}
					}
				}
			}
		}
	}
    
	/// <summary>
	/// Reads a static string field of the downloader service class instead of calling a method.
	/// </summary>
	public static string getPublicKey()
	{
		AndroidJavaClass agniCore = new AndroidJavaClass("com.unity3d.plugin.downloader.UnityDownloaderService");
		return agniCore.GetStatic<string>("BASE64_PUBLIC_KEY");
	}
    
	public static int getScreenOffTimeout()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.calsavio.androidnative.NativeAPI");
		return jc.CallStatic<int>("getScreenOffTimeout");
	}
    
	/// <summary>
	/// Used by the three screen queries to choose between getRealMetrics and getMetrics.
	/// </summary>
	public static int getAPILevel()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.calsavio.androidnative.NativeAPI");
		int ret = jc.CallStatic<int>("getAPILevel");
		jc.Dispose();
		return ret;
	}
    
	/// <summary>
	/// Calls hideSplash on the current activity object itself, not on the helper class.
	/// </summary>
	public static void hideSplash()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		jo.Call("hideSplash");
	}
    
	public static void ShowVideo(string fileName, string subsfile, string skipText, string callback, float volume)
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.calsavio.androidnative.NativeAPI");
		jc.CallStatic("ShowVideo", fileName,subsfile,skipText, callback, volume);
		jc.Dispose();
	}
    
	public static void shareImage(string path, string title, string message)
	{
		AndroidJavaClass agniCore = new AndroidJavaClass("com.calsavio.androidnative.NativeAPI");
		agniCore.CallStatic("ShareImage", path, title, message);
		agniCore.Dispose();
	}
    
	
	/// <summary>
	/// The C# string array is marshalled to the Java side as an array argument, together with the
	/// attachment path.
	/// </summary>
	public static void SendMail(string[] recipients, string title, string message, string attachmentPath)
	{
		AndroidJavaClass agniCore = new AndroidJavaClass("com.calsavio.androidnative.NativeAPI");
		agniCore.CallStatic("SendMail", recipients, title, message, attachmentPath);
		agniCore.Dispose();
	}
    
	/// <summary>
	/// Reuses an existing bridge when one exists, so repeated calls do not create duplicate
	/// receivers. A new bridge renames its GameObject to "ObbDownloader" in Awake.
	/// </summary>
	public static void StartObbDownload(string publicKey)
	{
		ObbDownloaderBridge bridge = UnityEngine.Object.FindObjectOfType<ObbDownloaderBridge>();
		if (bridge == null)
		{
			GameObject obj = new GameObject();
			obj.AddComponent<ObbDownloaderBridge>();
		}
        
		byte[] bytes = new byte[]{ 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        
		AndroidJavaClass agniCore = new AndroidJavaClass("com.calsavio.androidnative.NativeAPI");
		agniCore.CallStatic("StartObbDownload", publicKey, bytes);
		agniCore.Dispose();
	}
    
	public static bool IsStoragePermissionGranted()
	{
		AndroidJavaClass agniCore = new AndroidJavaClass("com.calsavio.androidnative.NativeAPI");
		// The Java side returns an int; only 1 counts as granted, and any other value gives false.
		bool result = (agniCore.CallStatic<int>("IsStoragePermissionGranted") == 1);
		agniCore.Dispose();
		return result;
	}
    
	/// <summary>
	/// Returns nothing; IsStoragePermissionGranted reads the resulting state.
	/// </summary>
	public static void ShowStoragePermissionRequest()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.calsavio.androidnative.NativeAPI");
		jc.CallStatic("ShowStoragePermissionRequest");
		jc.Dispose();
	}
}
