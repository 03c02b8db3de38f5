/// <summary>How many jackpot counters a machine shows, and of which kind.</summary>
public enum JACKPOT_NUM_TYPE
{
    NONE = 0,
    JACKPOT_1,
    JACKPOT_3,
    INGAME,
    ATLANTIS_GRAND,
    ATLANTIS_MAJOR,
}
