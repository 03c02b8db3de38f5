/// <summary>
/// What the jackpot winner-history window shows (JackpotWinnerHistoryWindow.m_iViewType): 1 HRC
/// jackpot only, 2 normal jackpot only, 3 both, 0 neither.
/// </summary>
public enum JPWindowViewType
{
    NONE = 0,
    ONLY_HRC_JP = 1,
    NORMAL_JP = 2,
    NORMAL_AND_HRC_JP = 3,
}
