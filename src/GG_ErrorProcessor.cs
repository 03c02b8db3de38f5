/// <summary>
/// Reports an error code to GenericGDK's error-message event as its int value, or logs it to the
/// Unity console when no handler is attached.
/// </summary>
public static class GG_ErrorProcessor
{
    public enum ErrorCode
    {
        ShowAndDataVariance = 1
    }

    public static void AnnounceError(ErrorCode _code)
    {
        if (GenericGDK.Instance.Event_ErrorMessageShow != null)
        {
            GenericGDK.Instance.Event_ErrorMessageShow((int)_code);
        }
        else
        {
            UnityEngine.Debug.LogError("AnnounceError - ErrorCode : " + _code);
        }
    }
}
