/*
 * Loads a table of country flag entries once and answers lookups on it, and sends the user's
 * chosen display country to the server. InitFlagData parses the text into a JSON, and that JSON's
 * top-level fields become the lookup dictionary. Each value is a JSON carrying "no", "code",
 * per-language names and "filename" fields. Lookups by index scan every entry for a matching "no",
 * while lookups by key index the dictionary directly, and every key lookup retries with "FA" when
 * the key is missing. The server reply stores the returned custom country on UserData, then is
 * forwarded to subscribers of the static event.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlagCtrl
{
    /// <summary>
    /// Shared instance created with the class; FlagSelectMessageWindow reads the table through it.
    /// </summary>
    public static FlagCtrl Instance = new FlagCtrl();
    private JSON m_FlagDataJS;
    /// <summary>
    /// Set together with m_FlagDataJS in InitFlagData and null until then, which the key lookups
    /// check before use.
    /// </summary>
    private Dictionary<string, object> m_FlagDataDic;
    private bool m_bIsInit;
    private NetCnct m_NetCnct = NetCnct.Instance;

    /// <summary>
    /// Raised only after SetUserDisplayCountryCallBack has stored the new key;
    /// FlagSelectMessageWindow subscribes while it is enabled.
    /// </summary>
    public static event Ark.ArkClient.ArkCallback s_UserDisplayCountryCallback = null;

    public FlagCtrl()
    {
    }

    public JSON FlagDataJSon
    {
        get
        {
            return m_FlagDataJS;
        }
    }

    public Dictionary<string, object> FlagDataDic
    {
        get
        {
            return m_FlagDataDic;
        }
    }

    public bool IsInit
    {
        get
        {
            return m_bIsInit;
        }
        // Setting this back to false lets InitFlagData parse a new table.
        set
        {
            m_bIsInit = value;
        }
    }

    public bool InitFlagData(WWW vDataWWW, string sTag = "", Downloader.BoolDataHandlerDelegate downloadFialFun = null)
    {
        // A null download returns false and leaves the current table untouched.
        if (vDataWWW == null)
        {
            return false;
        }

        return InitFlagData(vDataWWW.text, sTag, downloadFialFun);
    }

    public bool InitFlagData(string sText, string sTag = "", Downloader.BoolDataHandlerDelegate downloadFialFun = null)
    {
        // While m_bIsInit is set, later calls return false, so the first loaded table stays in
        // use.
        if (m_bIsInit)
        {
            Debug.Log("Flag Already Inited", Debug.PrintLevel.all);
            return false;
        }

        m_FlagDataJS = new JSON();
        // Assigning serialized parses the text, and its fields dictionary becomes the lookup
        // table.
        m_FlagDataJS.serialized = sText;
        m_FlagDataDic = m_FlagDataJS.fields;

        m_bIsInit = true;

        return true;
    }

    public string GetCountryNameByIndex(int _iIndex)
    {
        // m_FlagDataDic is not null-checked here, so InitFlagData must have run first; entries are
        // scanned in dictionary order and the first matching "no" wins.
        foreach (string sKey in m_FlagDataDic.Keys)
        {
            JSON json = (JSON)m_FlagDataDic[sKey];
            Dictionary<string, object> d = json.fields;

            if (_iIndex == System.Convert.ToInt32(d["no"]))
            {
                // The language picks the name field: English gives "en", traditional Chinese
                // "zh-hant", simplified Chinese "zh-hans", and any other language falls back to
                // "en". For example, index 5 under CHINESE_S returns the "zh-hans" of the entry
                // whose "no" is 5.
                if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ENGLISH)
                {
                    return System.Convert.ToString(d["en"]);
                }
                else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
                {
                    return System.Convert.ToString(d["zh-hant"]);
                }
                else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S)
                {
                    return System.Convert.ToString(d["zh-hans"]);
                }
                else
                {
                    return System.Convert.ToString(d["en"]);
                }
            }
        }

        // No entry has this number, so an empty name is returned.
        return string.Empty;
    }

    public string GetCountryKeyByIndex(int _iIndex)
    {
        foreach (string sKey in m_FlagDataDic.Keys)
        {
            JSON json = (JSON)m_FlagDataDic[sKey];
            Dictionary<string, object> d = json.fields;

            if (_iIndex == System.Convert.ToInt32(d["no"]))
            {
                return sKey;
            }
        }

        // An unmatched index yields the literal key "FA" rather than a lookup result.
        return "FA";
    }

    public string GetCountryCodeByIndex(int _iIndex)
    {
        foreach (string sKey in m_FlagDataDic.Keys)
        {
            JSON json = (JSON)m_FlagDataDic[sKey];
            Dictionary<string, object> d = json.fields;

            if (_iIndex == System.Convert.ToInt32(d["no"]))
            {
                return System.Convert.ToString(d["code"]);
            }
        }

        // An unmatched index retries with number 0.
        return GetCountryCodeByIndex(0);  
    }

    public string GetCountryCodeByKey(string _sKey)
    {
        if (m_FlagDataDic != null)
        {
            if (m_FlagDataDic.ContainsKey(_sKey))
            {
                JSON json = (JSON)m_FlagDataDic[_sKey];
                return json["code"].ToString();
            }
        }
        else
        {
            // Without a loaded table, no code can be given.
            return string.Empty;
        }

        return GetCountryCodeByKey("FA");
    }

    public string GetFlagFileNameBykey(string _sKey)
    {
        if (m_FlagDataDic != null)
        {
            if (m_FlagDataDic.ContainsKey(_sKey))
            {
                JSON json = (JSON)m_FlagDataDic[_sKey];

                // An IP-country-specific file name wins over the default; for example, if
                // m_sIPCountry is "XY", a field "filename_XY" is used before "filename".
                if (json.fields.ContainsKey("filename_" + UserData.Instance.m_sIPCountry))
                {
                    string sFileNameForThisCountry = json.ToString("filename_" + UserData.Instance.m_sIPCountry);
                    Debug.LogError("GetFlagFileNameBykey sFileNameForThisCountry: " + sFileNameForThisCountry);
                    return sFileNameForThisCountry;
                }

                string sFileName = json.ToString("filename");
                return sFileName;
            }
            else
            {
                return GetFlagFileNameBykey("FA");
            }
        }
        else
        {
            // Without a loaded table this fixed sprite name is returned.
            return "Flag_of_Unknown";
        }
    }

    public string GetCountryNameByKey(string _sKey)
    {
        if (m_FlagDataDic != null)
        {
            if (m_FlagDataDic.ContainsKey(_sKey))
            {
                JSON json = (JSON)m_FlagDataDic[_sKey];
                Dictionary<string, object> d = json.fields;

                // Uses the same language-to-field choice as GetCountryNameByIndex, but reads the
                // entry directly by key.
                if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ENGLISH)
                {
                    return json["en"].ToString();
                }
                else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
                {
                    return json["zh-hant"].ToString();
                }
                else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S)
                {
                    return json["zh-hans"].ToString();
                }
                else
                {
                    return json["en"].ToString();
                }
            }
            else
            {
                return GetCountryNameByKey("FA");
            }
        }
        else
        {
            return "ZalneLin";
        }
    }

    public int GetIndexByCountryKey(string _sKey)
    {
        if (m_FlagDataDic != null)
        {
            if (m_FlagDataDic.ContainsKey(_sKey))
            {
                JSON json = (JSON)m_FlagDataDic[_sKey];
                Dictionary<string, object> d = json.fields;

                Debug.Log("GetFlagNameBykey :: _SKey ___  " + json["no"], Debug.PrintLevel.all);
                // Returns the entry's "no" as an int; FlagSelectMessageWindow subtracts one from
                // it to get a tab position.
                return System.Convert.ToInt32(json["no"]);
            }
            else
            {
                Debug.LogError("!! m_FlagDataDic Dont have key :: " + _sKey + "So returm 00 For Unknow Country!!");
                return GetIndexByCountryKey("FA");
            }
        }
        else
        {
            // Without a loaded table the number is 0, which FlagSelectMessageWindow turns into no
            // default selection.
            return 0;
        }
    }

    public void SendSetUserDisplayCountry(string _sCountryKey)
    {
        JSON json = new JSON();
        json["country"] = _sCountryKey;
        // The key goes in the "country" field, and the reply is routed to
        // SetUserDisplayCountryCallBack.
        m_NetCnct.SendCmd(CMD.SET_USER_DISPLAY_COUNTRY, json, new Ark.ArkClient.ArkCallback(SetUserDisplayCountryCallBack), CmdData.LEVEL.NOMRAL, 0f);
    }

    public void SetUserDisplayCountryCallBack(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        JSON data = (JSON)cmdData["data"];
        // The key is stored before the event fires, so subscribers already read the updated
        // m_sCustomCountryKey.
        UserData.Instance.m_sCustomCountryKey = data.ToString("custom_country");
        Debug.LogError(UserData.Instance.m_sCustomCountryKey);
        if (s_UserDisplayCountryCallback != null)
        {
            s_UserDisplayCountryCallback(sArkType, status, cmdData, sSN, www, extraLocalData);
        }
    }
}
