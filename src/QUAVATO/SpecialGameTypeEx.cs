namespace QUAVATO
{
    /// <summary>G82's special game IDs: 1 the free game, 2 the feature (collect) game, 3 the jackpot game.</summary>
    public enum SpecialGameTypeEx
    {
        FreeGame = 1,
        FeatureGame = 2,
        JPG = 3,
    }
}
