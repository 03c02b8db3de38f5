using System;

/// <summary>
/// Talks with the page that contains the game. The page reports when it was opened, so the event
/// time log can count from there; with no page around the game, that is when this process started.
/// </summary>
public static class FlashContainerCommunicator
{
    /// <summary>When the page was opened, in Unix milliseconds.</summary>
    public static double OpenPageTimeStamp = (System.Diagnostics.Process.GetCurrentProcess().StartTime.ToUniversalTime()
        - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
}
