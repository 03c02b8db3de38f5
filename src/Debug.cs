/// <summary>
/// The game's logger. It hides UnityEngine.Debug for the whole game, so it carries every member the
/// game calls and forwards them to the engine log. A message with a PrintLevel is printed only when
/// its level is switched on in s_PrintLevel.
/// </summary>
public static class Debug
{
    public enum PrintLevel
    {
        none = 0,
        all = 1,
    }

    public static PrintLevel s_PrintLevel = PrintLevel.all;

    public static bool isDebugBuild { get { return UnityEngine.Debug.isDebugBuild; } }

    public static void Log(object message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void Log(object message, PrintLevel level)
    {
        if (level != PrintLevel.none && s_PrintLevel >= level)
        {
            UnityEngine.Debug.Log(message);
        }
    }

    public static void LogWarning(object message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        UnityEngine.Debug.LogError(message);
    }
}

