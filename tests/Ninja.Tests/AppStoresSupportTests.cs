using System.Linq;
using System.Reflection;
using AppStoresSupport;
using UnityEngine;
using Xunit;

public class AppStoresSupportTests
{
    /// <summary>
    /// Sets Platformer's private static init flag back to false and its retina fields back to "1x"
    /// and 1, through reflection, so the next property read starts from the current Screen values
    /// rather than from what an earlier read cached.
    /// </summary>
    static void ResetPlatformer()
    {
        typeof(Platformer).GetField("init", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(Platformer).GetField("curRetinaType", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "1x");
        typeof(Platformer).GetField("curRetinaScale", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1f);
    }

    [Fact]
    public void PlatformerReadsTheDevice()
    {
        EngineHost.Reset();
        ResetPlatformer();
        Assert.Equal("Phone", Platformer.DeviceType);
        Assert.Equal("1x", Platformer.CurRetinaType);
        Assert.Equal(string.Empty, Platformer.CurRetinaSuffix);
        Assert.Equal("_Android_", Platformer.CurBuildPlatform);
        Assert.Equal("Google", Platformer.CurBuildSubPlatform);
        Assert.Equal(750f / 1334f, Platformer.ScreenAspect);

        // Screen is static and shared by every test, so the finally block puts back the values
        // from the stub's static constructor and clears the cache again.
        Screen.width = 1536; Screen.height = 2048; Screen.dpi = 264f;
        try
        {
            ResetPlatformer();
            Assert.Equal("Tablet", Platformer.DeviceType);
            Assert.Equal("@2x", Platformer.CurRetinaSuffix);
            Assert.Equal(2f, Platformer.CurRetinaScale);
            Assert.Equal(0.75f, Platformer.ScreenAspect);
        }
        finally
        {
            Screen.width = 750; Screen.height = 1334; Screen.dpi = 326f;
            ResetPlatformer();
        }
    }

    [Fact]
    public void AndroidNativeApiAsksTheJavaSide()
    {
        EngineHost.Reset();
        // The language is set back to "en" right after its check, because AndroidDevice keeps its
        // state for the tests that follow.
        AndroidDevice.Language = "de";
        Assert.Equal("de", AndroidNativeAPI.getCurrentLanguage());
        AndroidDevice.Language = "en";
        Assert.Equal(Application.identifier, AndroidNativeAPI.getBundleID());
        Assert.Equal(750, AndroidNativeAPI.getScreenWidth());
        Assert.Equal(1334, AndroidNativeAPI.getScreenHeight());
        // The physical height is the pixel height over the dpi: 1334 / 326 is about 4.092. It is
        // compared to 4 decimal places because the two sides do their float arithmetic separately.
        Assert.Equal(1334f / 326f, AndroidNativeAPI.getPhysicalScreenSize().y, 4);
        Assert.Equal(AndroidDevice.ApiLevel, AndroidNativeAPI.getAPILevel());
        Assert.True(AndroidNativeAPI.IsStoragePermissionGranted());
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, AndroidNativeAPI.getUDID());
        // Each native call is logged in AndroidDevice.Calls as one formatted string, so the last
        // entry shows exactly what shareImage passed on.
        AndroidNativeAPI.shareImage("/tmp/shot.png", "Title", "#ninja");
        Assert.Equal("NativeAPI.ShareImage(/tmp/shot.png, Title, #ninja)", AndroidDevice.Calls.Last());
    }

    [Fact]
    public void LocalNotificationsAreScheduledAndCancelled()
    {
        // Only the scheduled notifications are cleared here. There is no EngineHost.Reset, so
        // earlier entries in Calls remain, and the asserts look only at the last one.
        AndroidDevice.Notifications.Clear();
        AndroidLocalNotification.CreateNotificationChannel("daily", "Daily", "Chests", 3, true, new Color32(255, 128, 0, 255), false);
        Assert.Equal("Daily", AndroidDevice.NotificationChannels["daily"]);
        AndroidLocalNotification.SendNotification(1, "daily", 5, "Chest ready", "Open it", new Color32(255, 128, 0, 255));
        // The delay of 5 appears as 5000 in the logged call, a factor of 1000.
        Assert.Contains("5000", AndroidDevice.Calls.Last());
        // Color32(255, 128, 0, 255) is logged as its packed RGB value: 255*65536 + 128*256 + 0 =
        // 16744448. Alpha is not part of that number.
        Assert.Contains("16744448", AndroidDevice.Calls.Last());
        AndroidLocalNotification.SendRepeatingNotification(2, "daily", 10, 60, "Come back", "Zombies wait", new Color32(0, 0, 0, 255));
        // Notifications is keyed by id and its key order is not fixed, so the keys are sorted
        // before they are compared.
        Assert.Equal(new[] { 1, 2 }, AndroidDevice.Notifications.Keys.OrderBy(k => k));
        AndroidLocalNotification.CancelNotification(1);
        Assert.Equal(new[] { 2 }, AndroidDevice.Notifications.Keys);
        AndroidLocalNotification.CancelAll();
        Assert.Empty(AndroidDevice.Notifications);
        AndroidLocalNotification.DeleteNotificationChannel("daily");
        Assert.False(AndroidDevice.NotificationChannels.ContainsKey("daily"));
    }

    [Fact]
    public void ObbDownloadReportsFailureThroughTheBridge()
    {
        EngineHost.Reset();
        string state = null;
        bool failed = false;
        AndroidNativeAPI.StartObbDownload("key");
        ObbDownloaderBridge.OnStateChanged += s => state = s;
        ObbDownloaderBridge.OnDownloadFailed += () => failed = true;
        GameObject bridge = GameObject.Find("ObbDownloader");
        Assert.NotNull(bridge);
        EngineHost.RunFrame(1f / 30f);
        Assert.Equal("15", state);
        Assert.True(failed);
        // Destroy is only queued. The following RunFrame removes the bridge before a fresh one is
        // made and given an empty DownloadFailed call, and the earlier handler must then stay
        // silent.
        Object.Destroy(bridge);
        EngineHost.RunFrame(1f / 30f);
        failed = false;
        bridge = new GameObject();
        bridge.AddComponent<ObbDownloaderBridge>().DownloadFailed("");
        Assert.False(failed);
    }

    [Fact]
    public void IosNativeApiIsEmpty()
    {
        iOSNativeAPI.shareImage("/tmp/a.png", "t", "m");
        Assert.Equal(string.Empty, iOSNativeAPI.getCurrentLanguage());
        Assert.Equal(string.Empty, iOSNativeAPI.getLocalizedPrice(0.99f, "en_US"));
    }

    [Fact]
    public void AppStoreSettingStartsEmpty()
    {
        var setting = new AppStoreSetting();
        Assert.False(setting.IsTestMode);
        Assert.Equal(string.Empty, setting.AppID);
        Assert.Equal(string.Empty, setting.AppKey);
    }
}
