// Stand-in for the Unity engine: Debug, printing to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();
        static void Write(string prefix, object message)
        {
            var text = message == null ? "Null" : message.ToString();
            lock (s_Lock) Console.Out.WriteLine(prefix + text);
        }
        /// <summary>As in a player build: true only in a development (Debug) build.</summary>
        public static bool isDebugBuild
        {
#if DEBUG
            get { return true; }
#else
            get { return false; }
#endif
        }
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        public static void LogException(Exception exception, Object context) => Write("Exception: ", exception);
    }
}
