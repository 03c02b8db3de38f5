/// <summary>
/// The "type" of a big_win reply, parsed by name (Enum.Parse, case-sensitive). bigwin, megawin
/// and superwin double as the frame indices of BigWinMessage's big-win sprite, so they are 0-2.
/// </summary>
public enum BigWinType
{
    Default = -1,
    bigwin = 0,
    megawin = 1,
    superwin = 2,
    grand,
    major,
    minor,
    jackpot,
}
