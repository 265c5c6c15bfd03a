// Stand-in for the Unity engine (UnityEngine): Debug, logging to the console and to Engine.Log.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>Kind of a log message.</summary>
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    /// <summary>How much stack trace a log message carries (kept only).</summary>
    public enum StackTraceLogType
    {
        None = 0,
        ScriptOnly = 1,
        Full = 2,
    }

    /// <summary>Logging and debug drawing (drawing does nothing).</summary>
    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context argument is dropped here and in every overload that takes one; Unity uses it
        /// to highlight that object in the Editor console.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args));

        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            Engine.AddLog(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        /// <summary>
        /// Unity marks Debug.Assert as conditional on UNITY_ASSERTIONS, so builds without that
        /// symbol strip the call; this stub always checks and logs.
        /// </summary>
        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write(LogType.Assert, "Assertion failed");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write(LogType.Assert, message);
            }
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                Write(LogType.Assert, message);
            }
        }

        public static void Assert(bool condition, object message, Object context) => Assert(condition, message);

        /// <summary>
        /// DrawLine and DrawRay do nothing in this stub, whereas Unity draws the line in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
        {
        }

        private static void Write(LogType type, object message)
        {
            string stack = type == LogType.Log ? "" : new StackTrace(2, false).ToString();
            Engine.AddLog(type, message == null ? "Null" : message.ToString(), stack);
        }
    }
}
