/// <summary>
/// Logs of single developers' areas (flash sale, bind reward), forwarded to the game's log with the
/// area's tag.
/// </summary>
namespace ExtraLog
{
    public static class EvleTecDebug
    {
        public static void Log(object message) { global::Debug.Log("[EvleTec] " + message); }
        public static void LogWarning(object message) { global::Debug.LogWarning("[EvleTec] " + message); }
    }

    public static class SBDebug
    {
        public static void LogError(object message) { global::Debug.LogError("[SB] " + message); }
    }
}
