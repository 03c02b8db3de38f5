/// <summary>Log calls of the fish lobby; they go to the engine log.</summary>
public static class OSDebug
{
    public static void Log(object message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void LogError(object message)
    {
        UnityEngine.Debug.LogError(message);
    }
}
