/*
 * iOS counterparts of the native calls, with no effect: the void methods do nothing and the string
 * queries return empty strings, so shared calling code compiles and runs.
 */
using UnityEngine;

// Avoid compiler warnings on anything which can return null
#pragma warning disable 0162, 0219, 0414

public class iOSNativeAPI
{
	public static void shareImage(string iosPath, string title, string message)
	{
	}

	public static void sendEmail(string[] recipients, int recipientsLength, string title, string message, string attachment, string mimeType)
	{
	}
	
	public static string getLocalizedPrice(float price, string locale)
	{
		return string.Empty;
	}

	public static string getCurrentLanguage()
	{
		return string.Empty;
	}
	
	public static void hideActivityView()
	{
	}
	
	public static void showActivityView()
	{
	}
}
