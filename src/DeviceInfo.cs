using System.Globalization;
using UnityEngine;

/// <summary>
/// Facts about the device and the install: game version, locale, device and push ids, install
/// attribution and the links the app was opened with. On Android they come from the activity
/// through AndroidStub; elsewhere (no activity) they are empty and the locale is the system's.
/// Appier events go to the activity as well.
/// </summary>
public static class DeviceInfo
{
    public enum Type
    {
        Unknown = 0,
        Android,
        Android_Ouya,
        IPhone,
        Ipad,
        Facebook,
    }

    private static AndroidStub Stub { get { return AndroidStub.MonoRef; } }

    /// <summary>The published version of the game (the activity's version name, or the build's).</summary>
    public static string GameRealVersion()
    {
        string sVer = Stub != null ? Stub.getGameVersionByJava() : string.Empty;
        return string.IsNullOrEmpty(sVer) ? Application.version : sVer;
    }

    /// <summary>The attribution data is ready (only asked of the activity on Android).</summary>
    public static bool IsInitFinished()
    {
        return Application.platform != RuntimePlatform.Android || !string.IsNullOrEmpty(GetMediaSource());
    }

    public static Type GetDeviceType()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                return Type.Android;
            case RuntimePlatform.IPhonePlayer:
                return SystemInfo.deviceModel.StartsWith("iPad") ? Type.Ipad : Type.IPhone;
            default:
                return Type.Unknown;
        }
    }

    public static string GetDeviceID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public static string LocaleCountry()
    {
        string s = Stub != null ? Stub.getCountryByJava() : string.Empty;
        if (!string.IsNullOrEmpty(s))
        {
            return s;
        }
        try
        {
            return new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
        }
        catch (System.ArgumentException)
        {
            // The invariant culture names no region.
            return "US";
        }
    }

    public static string LocaleLanguage()
    {
        string s = Stub != null ? Stub.getLanguageByJava() : string.Empty;
        if (!string.IsNullOrEmpty(s))
        {
            return s;
        }
        string sLang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        // The invariant culture's code is "iv".
        return sLang == "iv" ? "en" : sLang;
    }

    public static string GetDevicePushID()
    {
        return Stub != null ? Stub.m_strFcmPushToken : string.Empty;
    }

    public static string GetDeviceEmail()
    {
        return Stub != null ? Stub.getEmailByJava() : string.Empty;
    }

    public static string GetMediaSource()
    {
        return Stub != null ? Stub.GetMediaSourceByJava() : string.Empty;
    }

    public static string GetCampaignSource()
    {
        return Stub != null ? Stub.GetCampaignSourceByJava() : string.Empty;
    }

    public static string GetAAID()
    {
        return Stub != null ? Stub.GetADIDByJava() : string.Empty;
    }

    public static string GetAdSource()
    {
        return Stub != null ? Stub.GetAdSourceByJava() : string.Empty;
    }

    /// <summary>The deep link path the app was opened with ("" when none).</summary>
    public static string GetDeepPath()
    {
        return Stub != null ? Stub.GetDeepPathByJava() : string.Empty;
    }

    public static string GetQCode()
    {
        return Stub != null ? Stub.GetQCodeByJava() : string.Empty;
    }

    public static void CleanQCode()
    {
        if (Stub != null) Stub.CleanQCodeByJava();
    }

    /// <summary>The data of the push notification the app was opened from (null when none).</summary>
    public static string[] GetPushData()
    {
        return Stub != null ? Stub.GetGCMPushDataByJava() : null;
    }

    public static void CleanPushData()
    {
        if (Stub != null) Stub.CleanGCMPushDataByJava();
    }

    /// <summary>The Facebook login string handed over by the activity ("" when none).</summary>
    public static string GetFBLoginStr()
    {
        return Stub != null ? Stub.getIntentStr() : string.Empty;
    }

    public static void SendToAppier(string sEvent, string sKey, string sValue)
    {
        if (Stub != null)
        {
            Stub.SendEventWithParams(sEvent, sKey, sValue, true, SystemInfo.deviceModel);
        }
    }

    public static void SendGiftboxGivenToAppier(string sCurrency, string sFlashSaleId)
    {
        SendToAppier("giftbox_given", sCurrency, sFlashSaleId);
    }

    public static void SendGamePlayToAppier(string sGameName)
    {
        SendToAppier("game_play", "game_name", sGameName);
    }
}
