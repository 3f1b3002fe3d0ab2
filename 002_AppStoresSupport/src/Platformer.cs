/*
 * Describes the running platform through static properties computed lazily. The getters other than
 * ScreenAspect call Init on first access, and CurRetinaSuffix goes through CurRetinaType. Init
 * fixes the platform to Android and Google, classifies the device as phone or tablet from its
 * physical diagonal, and picks the retina scale from the pixel size. The results stay cached in
 * static fields after that.
 */
using UnityEngine;

public static class Platformer 
{
	public static string[] HardwarePlatformNames = new string[]{"_PC_","_iOS_","_Android_"};
	public static string[] HardwareSubPlatformNames = new string[]{"iOS","Google","Amazon"};

	private static bool init = false;
	private static bool isTablet = false;
	private static bool isPC = false;
	private static bool isWeb = false;
	private static string curRetinaType = "1x";
	private static float curRetinaScale = 1f;
	private static string curBuildPlatform = "_PC_";
	private static string deviceType = string.Empty;
	private static string curBuildSubPlatform = string.Empty;

	public static string CurRetinaType
	{
		get
		{
			if (!init)
				Init();

			return curRetinaType;
		}
	}
	
	public static float CurRetinaScale
	{
		get
		{
			if (!init)
				Init();
			
			return curRetinaScale;
		}
	}

	public static string CurRetinaSuffix
	{
		get
		{
			// "2x" yields "@2x", while the default "1x" yields an empty suffix.
			if (CurRetinaType == "1x")
				return string.Empty;

			return "@"+CurRetinaType;
		}
	}

	public static string CurBuildPlatform
	{
		get
		{
			if (!init)
				Init();
			
			return curBuildPlatform;
		}
	}

	public static string CurBuildSubPlatform
	{
		get
		{
			if (!init)
				Init();
			
			return curBuildSubPlatform;
		}
	}

	public static float ScreenAspect
	{
		get
		{
			// Computed on every call without caching; for example, 1920 / 1080 ≈ 1.78.
			return (float)Screen.width / Screen.height;
		}
	}

	public static bool IsTablet
	{
		get
		{
			if (!init)
				Init();
			
			return isTablet;
		}
	}

	public static bool IsPC
	{
		get
		{
			if (!init)
				Init();
			
			return isPC;
		}
	}

	public static bool IsWeb
	{
		get
		{
			if (!init)
				Init();
			
			return isWeb;
		}
	}

	public static string DeviceType
	{
		get
		{
			if (!init)
				Init();
			
			return deviceType;
		}
	}

	public static bool IsOptimizationNeeded()
	{
		return false;
	}

	public static bool IsLowMemoryDevice()
	{
		return false;
	}

	private static void Init ()
	{
		isTablet = true;
		curBuildPlatform = "_Android_";
		curBuildSubPlatform = "Google"; 
		// The magnitude of the inch vector is the screen diagonal. For example, 2.45 × 5.32 gives
		// ≈ 5.86, which is under 7, so the device is a Phone.
		if (AndroidNativeAPI.getPhysicalScreenSize().magnitude < 7f)
			deviceType = "Phone";
		else
			deviceType = "Tablet";
		
		// isTablet has just been set to true, so this branch depends only on pixel size; IsTablet
		// reports true even when DeviceType is "Phone". For example, 1080×2340 has a height of at
		// least 1400, so it gets 2x and scale 2.
		if (isTablet)
		{
			if (Screen.width >= 1400 || Screen.height >= 1400)
			{
				curRetinaType = "2x";
				curRetinaScale = 2f;
			}
		}

		// Set last, so if anything above throws, the next property access runs Init again.
		init = true;
	}
}
