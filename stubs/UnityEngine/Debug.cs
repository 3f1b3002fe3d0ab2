// Stand-in for UnityEngine.Debug: prints to standard output and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        internal static void Write(string text, string trace, LogType type)
        {
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            Console.WriteLine(prefix + text);
            Application.Raise(text, trace, type);
        }

        static string S(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(S(message), "", LogType.Log); }
        /// <summary>
        /// The context object is ignored in this stub; in Unity it only marks the object that the
        /// console entry points to.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(S(message), "", LogType.Warning); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(S(message), "", LogType.Error); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(exception.ToString(), exception.StackTrace ?? "", LogType.Exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
    }
}
