// Stand-in for the Unity engine (UnityEngine.Profiling.Profiler): keeps its settings; nothing is recorded.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool enabled { get; set; }
        public static bool enableBinaryLog { get; set; }
        public static string logFile { get; set; } = "";

        /// <summary>The managed heap size of this process.</summary>
        public static long GetTotalAllocatedMemory() { return System.GC.GetTotalMemory(false); }
    }
}
