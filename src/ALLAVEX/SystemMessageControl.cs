namespace ALLAVEX
{
    /// <summary>Whether a window of the older framework (e.g. a jackpot winner's player info) is showing over the machine.</summary>
    public static class SystemMessageControl
    {
        public static bool IsMsgShow;
    }
}
