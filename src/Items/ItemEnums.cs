namespace Items
{
    /// <summary>An item's grade. The value indexes the grade icons and backgrounds; None has no grade.</summary>
    public enum Level
    {
        SSLevel,
        SLevel,
        ALevel,
        BLevel,
        CLevel,
        None,
    }

    /// <summary>An item's frame colour, given by its grade. The value indexes the frame sprites.</summary>
    public enum FrameType
    {
        Cyan,
        Violet,
        Golden,
        Silver,
        Bronze,
    }

    /// <summary>An item's kind, as the server names it ("category").</summary>
    public enum Category
    {
        NONE,
        None = NONE,
        Common,
        Slots,
        OceanKing,
        OceanKingWeaponSkin,
        SpecialCoin,
        ActivityCoin,
        Fragment,
        Monopoly,
        MysteryBox,
        CollectionItem,
    }

    /// <summary>A weapon skin's frame colour, by grade letter (SS, S, A, B, C). The value indexes the backgrounds.</summary>
    public enum SkinFrameType
    {
        CYAN,
        VIOLET,
        GOLDEN,
        SILVER,
        BRONZE,
    }

    /// <summary>A skin's kind; the names are the server's, upper-cased.</summary>
    public enum SkinCatagory
    {
        NON,
        OCEANKINGWEAPONSKIN,
        IMAGE,
        FRAME,
    }

    /// <summary>A weapon skin's effect; the names are the server's, upper-cased.</summary>
    public enum SkinEffect
    {
        NON,
        SPEED_UP,
        LOCK_UP,
        VIOLENT_UP,
        FREEZE_UP,
        SUMMON_UP,
    }
}
