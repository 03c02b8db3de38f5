namespace InGameCommunity
{
    /// <summary>Where a seat sits around the table; the emoji animator takes it as its "Side" value.</summary>
    public enum Side
    {
        LEFT,
        RIGHT,
        TOP,
        BOTTOM,
    }

    /// <summary>Win shown over a seat; the effects array is indexed by value - 1.</summary>
    public enum AwardType
    {
        NONE,
        BIG_WIN,
        MEGA_WIN,
        SUPER_WIN,
        FREE_GAME,
    }
}
