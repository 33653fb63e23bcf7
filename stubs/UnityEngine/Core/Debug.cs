// Stand-in for UnityEngine.Debug (Unity engine): logs go to standard output; drawing does nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// This is always true here; Unity gives false in a non-development player build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        static void Write(string kind, object message)
        {
            Console.Out.WriteLine(kind + (message == null ? "Null" : message.ToString()));
        }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { Write("Exception: ", exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        /// <summary>
        /// This does nothing here; in the Unity editor it pauses play.
        /// </summary>
        public static void Break() { }
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
    }
}

namespace UnityEngine
{
    // Stand-in for UnityEngine.UnityException (Unity engine).
    public class UnityException : System.Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
