using UnityEngine;

/// <summary>
/// The game's local storage: PlayerPrefs, one key per SaveType (the key is the SaveType name).
/// Every write is saved at once.
/// </summary>
public static class Local
{
    private static string Key(SaveType type)
    {
        return type.ToString();
    }

    public static bool HasKey(SaveType type)
    {
        return PlayerPrefs.HasKey(Key(type));
    }

    public static string GetString(SaveType type)
    {
        return PlayerPrefs.GetString(Key(type), string.Empty);
    }

    public static void SetString(SaveType type, string sValue)
    {
        PlayerPrefs.SetString(Key(type), sValue);
        PlayerPrefs.Save();
    }

    /// <summary>A key built by the caller (e.g. a SaveType name plus the player id).</summary>
    public static string GetString(string sKey)
    {
        return PlayerPrefs.GetString(sKey, string.Empty);
    }

    public static void SetString(string sKey, string sValue)
    {
        PlayerPrefs.SetString(sKey, sValue);
        PlayerPrefs.Save();
    }

    public static int GetInt(string sKey)
    {
        return PlayerPrefs.GetInt(sKey, 0);
    }

    public static void SetInt(string sKey, int iValue)
    {
        PlayerPrefs.SetInt(sKey, iValue);
        PlayerPrefs.Save();
    }

    public static int GetInt(SaveType type)
    {
        return PlayerPrefs.GetInt(Key(type), 0);
    }

    public static void SetInt(SaveType type, int iValue)
    {
        PlayerPrefs.SetInt(Key(type), iValue);
        PlayerPrefs.Save();
    }

    public static float GetFloat(SaveType type)
    {
        return PlayerPrefs.GetFloat(Key(type), 0f);
    }

    /// <summary>PlayerPrefs holds no long, so a long is kept as its decimal string.</summary>
    public static long GetLong(SaveType type)
    {
        long lValue;
        return long.TryParse(GetString(type), out lValue) ? lValue : 0;
    }

    public static void SetLong(SaveType type, long lValue)
    {
        SetString(type, lValue.ToString());
    }

    public static void DeleteKey(SaveType type)
    {
        PlayerPrefs.DeleteKey(Key(type));
        PlayerPrefs.Save();
    }

    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }

    /// <summary>Forgets the saved Facebook user id and token.</summary>
    public static void CleanFBLoinInfo()
    {
        DeleteKey(SaveType.F_USER_ID);
        DeleteKey(SaveType.F_TOKEN);
    }

    /// <summary>Forgets how and as whom the player last logged in, so the next start shows the login
    /// panel. The guest account keys stay, so the device's guest account is not lost.</summary>
    public static void DeleteLoginRecord()
    {
        DeleteKey(SaveType.LOGIN_TYPE);
        DeleteKey(SaveType.DALVEREX_AC);
        DeleteKey(SaveType.DALVEREX_PW);
        CleanFBLoinInfo();
    }
}
