// Stand-in for the device's Java side (AndroidJavaClass/AndroidJavaObject): answers the plug-in calls of
// 002_AppStoresSupport from the settable stand-in device below, and records every call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class AndroidDevice
    {
        public static int ApiLevel = 28;
        public static string Language = "en";
        public static int ScreenOffTimeout = 30000;
        public static bool StoragePermissionGranted = true;
        public static string PublicKey = "";
        // Display metrics; 0 means "as the stand-in Screen" (Screen.width/height, Screen.dpi).
        public static int WidthPixels, HeightPixels;
        public static float Xdpi, Ydpi;

        public static readonly List<string> Calls = new List<string>();
        public static readonly Dictionary<int, string> Notifications = new Dictionary<int, string>();
        public static readonly Dictionary<string, string> NotificationChannels = new Dictionary<string, string>();

        // Like the plug-ins' UnitySendMessage: delivered to the named object on the next frame.
        internal static void SendToUnity(string objectName, string method, string arg)
        {
            EngineHost.Post(() =>
            {
                GameObject target = GameObject.Find(objectName);
                if (target != null) target.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
            });
        }

        internal static object Answer(AndroidJavaObject self, string method, object[] args)
        {
            Calls.Add(self.ShortName + "." + method + "(" + string.Join(", ", args.Select(Show)) + ")");
            switch (self.ShortName + "." + method)
            {
                case "UnityPlayer.currentActivity": return new AndroidJavaObject("Activity");
                case "Activity.getPackageName": return Application.identifier;
                case "Activity.getWindowManager": return new AndroidJavaObject("WindowManager");
                case "WindowManager.getDefaultDisplay": return new AndroidJavaObject("Display");
                case "Display.getRealMetrics":
                case "Display.getMetrics":
                    AndroidJavaObject m = (AndroidJavaObject)args[0];
                    m.fields["widthPixels"] = WidthPixels > 0 ? WidthPixels : Screen.width;
                    m.fields["heightPixels"] = HeightPixels > 0 ? HeightPixels : Screen.height;
                    m.fields["xdpi"] = Xdpi > 0f ? Xdpi : Screen.dpi;
                    m.fields["ydpi"] = Ydpi > 0f ? Ydpi : Screen.dpi;
                    return null;
                case "NativeAPI.getCurrentLanguage": return Language;
                case "NativeAPI.getAPILevel": return ApiLevel;
                case "NativeAPI.getScreenOffTimeout": return ScreenOffTimeout;
                case "NativeAPI.IsStoragePermissionGranted": return StoragePermissionGranted ? 1 : 0;
                case "UnityDownloaderService.BASE64_PUBLIC_KEY": return PublicKey;
                case "NativeAPI.StartObbDownload":
                    // The licence check always refuses (state 15 = failed, unlicensed).
                    SendToUnity("ObbDownloader", "StateChanged", "15");
                    SendToUnity("ObbDownloader", "DownloadFailed", "");
                    return null;
                case "UnityNotificationManager.SetNotification":
                case "UnityNotificationManager.SetRepeatingNotification":
                    Notifications[Convert.ToInt32(args[0])] = (string)args[4];
                    return null;
                case "UnityNotificationManager.CancelNotification": Notifications.Remove(Convert.ToInt32(args[0])); return null;
                case "UnityNotificationManager.CancelAll": Notifications.Clear(); return null;
                case "UnityNotificationManager.CreateNotificationChannel": NotificationChannels[(string)args[0]] = (string)args[1]; return null;
                case "UnityNotificationManager.DeleteNotificationChannel": NotificationChannels.Remove((string)args[0]); return null;
            }
            return null;
        }

        static string Show(object a)
        {
            Array arr = a as Array;
            if (arr != null) return "[" + string.Join(",", arr.Cast<object>().Select(Show)) + "]";
            return a == null ? "null" : a is AndroidJavaObject ? ((AndroidJavaObject)a).ShortName : a.ToString();
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        /// <summary>
        /// Unlike Unity, no Java object is made and the constructor arguments are ignored. Each
        /// call, static call and static field read below is answered by AndroidDevice.Answer
        /// instead of Java, and a call it has no case for gives default(T) where Unity would go to
        /// Java.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        internal string ShortName { get { return className.Substring(className.LastIndexOf('.') + 1); } }

        static T As<T>(object v)
        {
            if (v == null) return default(T);
            return v is T ? (T)v : (T)Convert.ChangeType(v, typeof(T));
        }

        public void Call(string methodName, params object[] args) { AndroidDevice.Answer(this, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return As<T>(AndroidDevice.Answer(this, methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { AndroidDevice.Answer(this, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return As<T>(AndroidDevice.Answer(this, methodName, args)); }
        /// <summary>
        /// A static field is looked up in AndroidDevice.Answer under the field's name, as if it
        /// were a method, not read from a Java class.
        /// </summary>
        public T GetStatic<T>(string fieldName) { return As<T>(AndroidDevice.Answer(this, fieldName, new object[0])); }

        public T Get<T>(string fieldName)
        {
            object v;
            return fields.TryGetValue(fieldName, out v) ? As<T>(v) : default(T);
        }

        /// <summary>
        /// This does nothing, unlike Unity, which frees the Java reference here.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
