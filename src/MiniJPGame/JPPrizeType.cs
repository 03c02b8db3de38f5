namespace MiniJPGame
{
    /// <summary>Jackpot prize kind ("type": fixed or progressive).</summary>
    public enum JPPrizeType
    {
        FIXED,
        PROGRESSIVE,
    }
}
