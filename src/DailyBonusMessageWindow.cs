/// <summary>
/// The first daily-bonus window. The lobby listens to its music switch to turn its own music off
/// while the window plays (OnGetDailyBonusBGMStart(true)) and back on (false).
/// </summary>
public class DailyBonusMessageWindow : PopUpMessageBase
{
    public delegate void GetDailyBonusBGMStart(bool _bIsOn);
    public static GetDailyBonusBGMStart OnGetDailyBonusBGMStart;
}
