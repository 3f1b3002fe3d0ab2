// Stand-in for Unity's Application, Screen, SystemInfo and Input: a settable stand-in device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        // Stand-in settings: the device is an Android phone on a local network (offline when the environment variable
        // NINJA_OFFLINE is 1) unless a test says otherwise.
        public static RuntimePlatform platform { get; set; }
        public static NetworkReachability internetReachability { get; set; }
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>
        /// Always true in this stub. In Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
        public static string identifier { get; set; }
        public static string version { get; set; }
        public static string productName { get; set; }
        public static int targetFrameRate { get; set; }

        static Application()
        {
            platform = RuntimePlatform.Android;
            internetReachability = Environment.GetEnvironmentVariable("NINJA_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            identifier = "com.standin.ninja";
            version = "1.0";
            productName = "Ninja";
            targetFrameRate = -1;
        }

        /// <summary>
        /// Only records and logs the URL in this stub. Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL: " + url); }

        public static void Quit() { EngineHost.Quit(); }

        internal static void Raise(string text, string trace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(text, trace, type);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable in this stub. Unity's Screen.width and height are read-only.
        /// </summary>
        public static int width { get; set; }
        public static int height { get; set; }
        public static float dpi { get; set; }

        static Screen() { width = 750; height = 1334; dpi = 326f; }
    }

    public static class SystemInfo
    {
        // Stable for one data folder: derived from its path.
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (SHA1 sha = SHA1.Create())
                {
                    byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Path.GetFullPath(EngineHost.PersistentDataPath)));
                    return BitConverter.ToString(hash, 0, 16).Replace("-", "").ToLowerInvariant();
                }
            }
        }

        public static string deviceModel { get; set; }
        public static string deviceName { get; set; }
        public static string operatingSystem { get; set; }

        static SystemInfo()
        {
            deviceModel = "StandIn Phone";
            deviceName = "standin";
            operatingSystem = "Android OS 9 / API-28";
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    // Keys are set by the host (EngineHost.SetKey) and held for the next frame only.
    public static class Input
    {
        static HashSet<KeyCode> pending = new HashSet<KeyCode>(), current = new HashSet<KeyCode>();

        internal static void SetKey(KeyCode key) { pending.Add(key); }
        internal static void BeginFrame() { current = pending; pending = new HashSet<KeyCode>(); }
        internal static void EndFrame() { current.Clear(); }

        public static bool GetKeyDown(KeyCode key) { return current.Contains(key); }
    }
}
