/// <summary>Shared values of the slot pop-ups.</summary>
public static class Config
{
    /// <summary>The VIP tiers by VIP level (1 to 6), as the win badge shows them.</summary>
    public enum LEVEL_VIP
    {
        BRONZE = 1,
        SILVER,
        GOLDEN,
        PLATINUM,
        DIAMOND,
        SVIP,
    }
}
