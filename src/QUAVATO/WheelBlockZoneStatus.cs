namespace QUAVATO
{
    /// <summary>
    /// Place of a symbol on a one-row reel, as a symbol index: the one above the frame, the one
    /// in it, and the one below.
    /// </summary>
    public enum WheelBlockZoneStatus
    {
        UPPER = 0,
        CURRENT = 1,
        LOWER = 2,
    }
}
