using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared helpers of the game: time and number strings, version compare, screen scale, local
/// files, AES for locally stored secrets and the third-party info parser.
/// </summary>
public static class BaseFunc
{
    /// <summary>The UI root is 640 virtual pixels high; layouts drawn for 1920x1080 scale by this.</summary>
    public static float s_f1920x1080ScaleSize = 640f / 1080f;
    public static float s_f1136x640ScaleSize = 1f;

    /// <summary>Tablet-shaped screens (long side under 1.5 times the short side).</summary>
    public static bool IsPadScale
    {
        get
        {
            float fLong = Mathf.Max(Screen.width, Screen.height);
            float fShort = Mathf.Max(1, Mathf.Min(Screen.width, Screen.height));
            return fLong / fShort < 1.5f;
        }
    }

    // ---- screen ----

    /// <summary>Below 1 when the screen is narrower than the layout's aspect (width / height).</summary>
    public static float GetResizeRate(float fBaseAspect)
    {
        float fAspect = (float)Screen.width / Mathf.Max(1, Screen.height);
        return fAspect < fBaseAspect ? fAspect / fBaseAspect : 1f;
    }

    public static float GetResizeRatePortrait(float fBaseAspect)
    {
        float fAspect = (float)Screen.height / Mathf.Max(1, Screen.width);
        return fAspect < fBaseAspect ? fAspect / fBaseAspect : 1f;
    }

    /// <summary>Screen pixels per UI pixel of the scene's UIRoot.</summary>
    public static float GetRootPixelMultiplier()
    {
        UIRoot root = UnityEngine.Object.FindObjectOfType<UIRoot>();
        if (root == null || root.manualHeight <= 0)
        {
            return 1f;
        }
        return (float)Screen.height / root.manualHeight;
    }

    public static Vector2 Get1600x900ScaleToCurrentScreenScale()
    {
        return new Vector2(Screen.width / 1600f, Screen.height / 900f);
    }

    /// <summary>A rectangle in UI pixels from the top left to screen pixels.</summary>
    public static Rect ConvertViewportToScreenPoint(Rect uiRect)
    {
        float m = GetRootPixelMultiplier();
        return new Rect(uiRect.x * m, uiRect.y * m, uiRect.width * m, uiRect.height * m);
    }

    /// <summary>A rectangle centred at (x, y) UI pixels from the screen centre (y up) to a screen
    /// pixel rectangle from the top left.</summary>
    public static Rect ConvertViewportToCenterScreenPoint(Rect uiRect)
    {
        float m = GetRootPixelMultiplier();
        float w = uiRect.width * m;
        float h = uiRect.height * m;
        return new Rect(Screen.width / 2f + uiRect.x * m - w / 2f, Screen.height / 2f - uiRect.y * m - h / 2f, w, h);
    }

    // ---- NGUI ----

    public static void SetButtonEnble(UIButton button, bool bEnable)
    {
        if (button != null)
        {
            button.isEnabled = bEnable;
        }
    }

    public static bool GetSpriteNameExist(UIAtlas atlas, string sSpriteName)
    {
        if (atlas == null || string.IsNullOrEmpty(sSpriteName))
        {
            return false;
        }
        foreach (UISpriteData data in atlas.spriteList)
        {
            if (data.name == sSpriteName)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Lines the widgets up in a row, fOffset apart, with the row placed around x = 0 by the
    /// pivot (Left: starts at 0, Center: centred on 0, Right: ends at 0).</summary>
    public static void ResetWidgetPosition(UIWidget.Pivot pivot, float fOffset, params UIWidget[] widgets)
    {
        float fTotal = 0;
        int iCount = 0;
        foreach (UIWidget w in widgets)
        {
            if (w != null && w.gameObject.activeSelf)
            {
                fTotal += w.width;
                iCount++;
            }
        }
        fTotal += fOffset * Mathf.Max(0, iCount - 1);
        float fX = pivot == UIWidget.Pivot.Center ? -fTotal / 2f : (pivot == UIWidget.Pivot.Right ? -fTotal : 0f);
        foreach (UIWidget w in widgets)
        {
            if (w == null || !w.gameObject.activeSelf)
            {
                continue;
            }
            Vector3 pos = w.transform.localPosition;
            // Each widget is placed by its own pivot so its left edge sits at fX.
            string sPivot = w.pivot.ToString();
            float fPivotX = sPivot.EndsWith("Left") ? 0f : (sPivot.EndsWith("Right") ? 1f : 0.5f);
            w.transform.localPosition = new Vector3(fX + fPivotX * w.width, pos.y, pos.z);
            fX += w.width + fOffset;
        }
    }

    // ---- time ----

    private static readonly DateTime s_UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>Seconds since 1970 (UTC) to local time.</summary>
    public static DateTime UnixTimeStampToDateTime(double dUnixSeconds)
    {
        return s_UnixEpoch.AddSeconds(dUnixSeconds).ToLocalTime();
    }

    public static DateTime ConvertFromUnixTimestamp(double dUnixSeconds)
    {
        return UnixTimeStampToDateTime(dUnixSeconds);
    }

    public static string GetDateString(DateTime date, bool bWithTime = true)
    {
        return bWithTime ? date.ToString("yyyy/MM/dd HH:mm") : date.ToString("yyyy/MM/dd");
    }

    /// <summary>Seconds as hours:minutes:seconds (hours not wrapped at a day).</summary>
    public static string getTimeString(double dSeconds)
    {
        long l = (long)Math.Max(0, dSeconds);
        return string.Format("{0:00}:{1:00}:{2:00}", l / 3600, (l / 60) % 60, l % 60);
    }

    public static string getTimeString_hms(double dSeconds)
    {
        return getTimeString(dSeconds);
    }

    public static string getTimeString_hm(double dSeconds)
    {
        long l = (long)Math.Max(0, dSeconds);
        return string.Format("{0:00}:{1:00}", l / 3600, (l / 60) % 60);
    }

    public static string getTimeString_ms(int iSeconds)
    {
        int i = Math.Max(0, iSeconds);
        return string.Format("{0:00}:{1:00}", i / 60, i % 60);
    }

    /// <summary>Time left until the given local time: days and hours:minutes:seconds.</summary>
    public static string GetTimeCountFormat(DateTime target)
    {
        TimeSpan ts = target.Subtract(DateTime.Now);
        if (ts.TotalSeconds < 0)
        {
            ts = TimeSpan.Zero;
        }
        string sTime = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
        return ts.Days > 0 ? ts.Days + "d " + sTime : sTime;
    }

    /// <summary>The time from fNow until fTarget (both in seconds) as minutes:seconds, or
    /// hours:minutes:seconds from an hour up.</summary>
    public static string GetTimeStringFormat(float fNow, float fTarget)
    {
        long l = (long)Math.Max(0, fTarget - fNow);
        return l >= 3600 ? getTimeString(l) : getTimeString_ms((int)l);
    }

    // ---- numbers ----

    /// <summary>-1, 0 or 1 after rounding both to iDigits decimals.</summary>
    public static int CompareDouble(double a, double b, int iDigits)
    {
        return Math.Round(a, iDigits).CompareTo(Math.Round(b, iDigits));
    }

    public static int CompareFloat(float a, float b, int iDigits)
    {
        return Math.Round((double)a, iDigits).CompareTo(Math.Round((double)b, iDigits));
    }

    public static int GetABS(int i)
    {
        return Math.Abs(i);
    }

    public static double GetABS(double d)
    {
        return Math.Abs(d);
    }

    public static bool isIntegerNumber(string sNumber)
    {
        double d;
        return double.TryParse(sNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out d) && Math.Floor(d) == d;
    }

    /// <summary>A number string with thousands separators; sDefault when it is no number.</summary>
    public static string ToThousandth(string sNumber, string sDefault = "0")
    {
        double d;
        if (!double.TryParse(sNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
        {
            return sDefault;
        }
        return d.ToString(Math.Floor(d) == d ? "N0" : "N2", CultureInfo.InvariantCulture);
    }

    public static string ToThree(string sNumber, string sDefault)
    {
        return ToThousandth(sNumber, sDefault);
    }

    /// <summary>Rounds down to a whole number (not below 0) with thousands separators.</summary>
    public static string RoundDownToPositiveIntStrWithComma(double dValue)
    {
        return Math.Max(0, Math.Floor(dValue)).ToString("N0", CultureInfo.InvariantCulture);
    }

    /// <summary>Coins with a unit: K from ten thousand, M from ten million, B from ten billion.</summary>
    public static string TransformCoinUnit(double dCoin)
    {
        if (dCoin >= 1e10) return (Math.Floor(dCoin / 1e9)).ToString("N0", CultureInfo.InvariantCulture) + "B";
        if (dCoin >= 1e7) return (Math.Floor(dCoin / 1e6)).ToString("N0", CultureInfo.InvariantCulture) + "M";
        if (dCoin >= 1e4) return (Math.Floor(dCoin / 1e3)).ToString("N0", CultureInfo.InvariantCulture) + "K";
        return dCoin.ToString("N0", CultureInfo.InvariantCulture);
    }

    public static int[] ConvertStrArytoIntAry(string[] sAry)
    {
        int[] iAry = new int[sAry.Length];
        for (int i = 0; i < sAry.Length; i++)
        {
            int.TryParse(sAry[i].Trim(), out iAry[i]);
        }
        return iAry;
    }

    public static List<T> ShuffleList<T>(List<T> list)
    {
        List<T> result = new List<T>(list);
        System.Random rnd = new System.Random();
        for (int i = result.Count - 1; i > 0; i--)
        {
            int j = rnd.Next(i + 1);
            T tmp = result[i];
            result[i] = result[j];
            result[j] = tmp;
        }
        return result;
    }

    /// <summary>Compares dotted versions part by part as numbers. It is positive when the second is
    /// newer, 0 when equal, negative when the first is newer (ArgsCtrl reads "&lt;= 0" as "the client
    /// is at least the server's version").</summary>
    public static int CompareVersion(string sVerA, string sVerB)
    {
        string[] a = (sVerA ?? string.Empty).Split('.');
        string[] b = (sVerB ?? string.Empty).Split('.');
        for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
        {
            int ia = 0, ib = 0;
            if (i < a.Length) int.TryParse(a[i], out ia);
            if (i < b.Length) int.TryParse(b[i], out ib);
            if (ia != ib)
            {
                return ib > ia ? 1 : -1;
            }
        }
        return 0;
    }

    // ---- strings ----

    public static bool IsDigitalOrAlphabetOrValidSymbol(string s)
    {
        foreach (char c in s)
        {
            if (!(c < 128 && (char.IsLetterOrDigit(c) || "@._-".IndexOf(c) >= 0)))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>Drops control characters and the characters that break labels or JSON.</summary>
    public static string CheckInput(string s)
    {
        StringBuilder sb = new StringBuilder();
        foreach (char c in s ?? string.Empty)
        {
            if (!char.IsControl(c) && "\"\\[]".IndexOf(c) < 0)
            {
                sb.Append(c);
            }
        }
        return sb.ToString().Trim();
    }

    /// <summary>Names longer than 10 characters are cut with "...".</summary>
    public static string SubName(string sName)
    {
        const int iMax = 10;
        if (string.IsNullOrEmpty(sName) || sName.Length <= iMax)
        {
            return sName;
        }
        return sName.Substring(0, iMax) + "...";
    }

    /// <summary>The language code the web pages take ("zh_Hant", "en", ...).</summary>
    public static string GetWebUseLangKey()
    {
        return LanguageCtrl.Instance.GetDeviceLangCodeForServer("_");
    }

    /// <summary>The device kind sent to the server with ENTER_MAIN_LOBBY.</summary>
    public static string GetDeviceType()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                return "ios";
            case RuntimePlatform.Android:
                return "android";
            default:
                return "pc";
        }
    }

    /// <summary>Third-party info {type, id, pic_url} to the player's picture source.</summary>
    public static void ThirdPartyDataParse(JSON info, ref ThirdPartyType type, ref string sID, ref string sPicUrl)
    {
        type = ThirdPartyType.GUEST;
        sID = string.Empty;
        sPicUrl = string.Empty;
        if (info == null)
        {
            return;
        }
        sID = info.ToString("id");
        switch (info.ToString("type").ToLower())
        {
            case "facebook":
                type = ThirdPartyType.FACEBOOK;
                break;
            case "twitter":
                type = ThirdPartyType.TWITTER;
                sPicUrl = info.ToString("pic_url");
                break;
            case "qq":
                type = ThirdPartyType.QQ;
                sPicUrl = info.ToString("pic_url");
                break;
            case "dalverex":
                type = ThirdPartyType.DALVEREX;
                break;
            case "wechat":
                type = ThirdPartyType.WECHAT;
                sPicUrl = info.ToString("pic_url");
                break;
        }
    }

    // ---- files ----

    /// <summary>Writes the file (making its folder); false when it could not be written.</summary>
    public static bool SaveFileToDevice(byte[] data, string sFolder, string sFileName)
    {
        try
        {
            Directory.CreateDirectory(sFolder);
            File.WriteAllBytes(Path.Combine(sFolder, sFileName), data);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("SaveFileToDevice: " + e.Message);
            return false;
        }
    }

    /// <summary>Deletes a file, or a folder with all it holds; false when nothing was there or it
    /// could not be deleted.</summary>
    public static bool DeleteFileRecursiveFromDevice(string sPath)
    {
        try
        {
            if (File.Exists(sPath))
            {
                File.Delete(sPath);
                return true;
            }
            if (Directory.Exists(sPath))
            {
                Directory.Delete(sPath, true);
                return true;
            }
        }
        catch (IOException e)
        {
            Debug.LogError("DeleteFileRecursiveFromDevice: " + e.Message);
        }
        return false;
    }

    /// <summary>Deletes every file in the folder whose name is not in the keep list.</summary>
    public static void DeleteAllFilesFromPath(string sFolder, List<string> sKeepList)
    {
        if (!Directory.Exists(sFolder))
        {
            return;
        }
        foreach (string sFile in Directory.GetFiles(sFolder))
        {
            if (!sKeepList.Contains(Path.GetFileName(sFile)))
            {
                File.Delete(sFile);
            }
        }
    }

    public static bool IsPNG(WWW www)
    {
        byte[] bytes = www.bytes;
        return bytes != null && bytes.Length > 8 && bytes[0] == 0x89 && bytes[1] == 0x50 && bytes[2] == 0x4E && bytes[3] == 0x47;
    }

    public static bool IsJPG(WWW www)
    {
        byte[] bytes = www.bytes;
        return bytes != null && bytes.Length > 3 && bytes[0] == 0xFF && bytes[1] == 0xD8 && bytes[2] == 0xFF;
    }

    // ---- AES for values kept on the device ----

    private static readonly byte[] s_AESKey = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("BaseFunc.LocalStore"));

    /// <summary>AES-256-CBC with a random IV in front, as base64.</summary>
    public static string encryptAES(string sPlain)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = s_AESKey;
            aes.GenerateIV();
            byte[] plain = Encoding.UTF8.GetBytes(sPlain ?? string.Empty);
            byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            byte[] all = new byte[aes.IV.Length + cipher.Length];
            Buffer.BlockCopy(aes.IV, 0, all, 0, aes.IV.Length);
            Buffer.BlockCopy(cipher, 0, all, aes.IV.Length, cipher.Length);
            return Convert.ToBase64String(all);
        }
    }

    /// <summary>The reverse of encryptAES; empty when the text was not made by it.</summary>
    public static string decodeAES(string sCipher)
    {
        try
        {
            byte[] all = Convert.FromBase64String(sCipher);
            using (Aes aes = Aes.Create())
            {
                aes.Key = s_AESKey;
                byte[] iv = new byte[16];
                Buffer.BlockCopy(all, 0, iv, 0, 16);
                aes.IV = iv;
                byte[] plain = aes.CreateDecryptor().TransformFinalBlock(all, 16, all.Length - 16);
                return Encoding.UTF8.GetString(plain);
            }
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
