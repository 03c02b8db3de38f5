using UnityEngine;

/// <summary>
/// Settings handed to the embedded GDK game (Render): its rectangle on screen, the player's
/// balance, locale, volume and switches. SetMemberToVaild puts any unset or out-of-range value
/// back in range before Render reads them.
/// </summary>
public static class SettingCtrl
{
    public static int st_iGameX = 0;
    public static int st_iGameY = 0;
    public static uint st_uiGameWidth = 0;
    public static uint st_uiGameHeight = 0;
    public static double st_dBalance = 0;
    public static string st_sLocale = string.Empty;
    public static double st_dVolume = 1;
    public static bool st_bEnabled = true;
    public static bool st_bMuted = false;
    public static bool st_bAssetsAvailable = false;

    /// <summary>
    /// An unset size takes the screen's, the rectangle is kept on screen, the balance is not
    /// negative, the volume lies in 0..1 and an unset locale is the game language's code.
    /// </summary>
    public static void SetMemberToVaild()
    {
        if (st_uiGameWidth == 0 || st_uiGameWidth > Screen.width)
            st_uiGameWidth = (uint)Mathf.Max(0, Screen.width);
        if (st_uiGameHeight == 0 || st_uiGameHeight > Screen.height)
            st_uiGameHeight = (uint)Mathf.Max(0, Screen.height);
        st_iGameX = Mathf.Clamp(st_iGameX, 0, Mathf.Max(0, Screen.width - (int)st_uiGameWidth));
        st_iGameY = Mathf.Clamp(st_iGameY, 0, Mathf.Max(0, Screen.height - (int)st_uiGameHeight));
        if (st_dBalance < 0)
            st_dBalance = 0;
        if (st_dVolume < 0)
            st_dVolume = 0;
        else if (st_dVolume > 1)
            st_dVolume = 1;
        if (string.IsNullOrEmpty(st_sLocale))
            st_sLocale = LanguageCtrl.Instance.con_sLangList[(int)LanguageCtrl.Instance._LanguageType][0];
    }
}
