namespace League
{
    /// <summary>League round state, parsed from the upper-cased "status" string.</summary>
    public enum LGState
    {
        OFFLINE,
        READY,
        COMING,
        CONTEST,
        END,
    }

    /// <summary>League level of the player ("player_lg_level"): 0 master, 1 elite; also the index into LGCtrl.LevelPrizeAry.</summary>
    public enum LGLevel
    {
        Master = 0,
        MASTER = 0,
        ELITE = 1,
    }

    /// <summary>Which in-game league panel is shown.</summary>
    public enum LGDisplayWindow
    {
        NONE,
        PRE_RACING_WINDOW,
        RACING_WINDOW,
    }
}
