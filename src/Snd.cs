/// <summary>Sound names the invite-rewards window plays through its AudioCtrlManager.</summary>
public static class Snd
{
    public const string CLICK_BTN01 = "CLICK_BTN01";
    public const string CLICK_BTN02 = "CLICK_BTN02";
    public const string FB_CASHOUT_SUCCESS = "FB_CASHOUT_SUCCESS";
}
