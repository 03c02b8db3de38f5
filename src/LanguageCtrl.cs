/*
 * Maps device locale strings to a LanguageType and builds language codes for servers. One shared
 * instance keeps the current type, and each enum value is the index of its alias list, whose first
 * entry is the canonical code. Both the setter and DeviceLangToGameLang save the type through
 * Local.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageCtrl
{
    private static LanguageCtrl _Instance = new LanguageCtrl();
    private LanguageType m_LanguageType;
	public readonly List<string>[] con_sLangList;
	
    private LanguageCtrl()
	{
		// Row order must follow LanguageType values 0 to 6, because row indexes are cast to the
		// enum and the enum is cast back to a row index.
		con_sLangList = new List<string>[7]	{
			new List<string>{"en", "en_US", "en_GB", "en_IN", "en_PI", "en_UD", "EN", "En"},
			new List<string>{"zh-Hant", "zh_TW", "zh_HK", "zh_MO"},
			new List<string>{"zh-Hans", "zh_CN", "zh_SG", "zh", "ZH", "Zh"},
			new List<string>{"ja", "JA", "Ja", "ja_KS", "ja_JP", "jp", "JP", "Jp"},
			new List<string>{"th", "TH", "Th", "th_TH"},
			new List<string>{"id", "ID", "Id"},
			new List<string>{"vn", "VN", "Vn"}
		};
	}
	
    public static LanguageCtrl Instance
    {
        get{ return _Instance;}
    }

    public enum LanguageType
    {
        NONE = -1,
        ENGLISH = 0x00,
        CHINESE_T = 0x01,
        CHINESE_S = 0x02,
        JP = 0x03,
        TH = 0x04,
        ID = 0x05,
        VN = 0x06
    }
	
	public void Init()
	{
    }
	
    public LanguageType _LanguageType
    {
        get { return m_LanguageType; }
        set { 
			m_LanguageType = value;
			Local.SetInt(SaveType.LANGUAGE, System.Convert.ToInt16(m_LanguageType)); 
		}
    }
	
	/// <summary>
	/// Matching is exact and case-sensitive, so "EN" matches but "eN" does not; the matched
	/// language is written to the error log.
	/// </summary>
	public bool HasThisLang(string strLang)
	{
		for (int i = 0; i < con_sLangList.Length; i++)
		{
			for (int j = 0; j < con_sLangList[i].Count; j++)
			{
				if(con_sLangList[i][j] == strLang)
				{
					Debug.LogError("HasThisLang: "+(LanguageType)i);
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// The scan does not stop at a match, so the last matching row wins; with no match, both the
	/// current type and the saved value stay unchanged.
	/// </summary>
	public void DeviceLangToGameLang(string strLang)
	{
		for (int i = 0; i < con_sLangList.Length; i++)
		{
			for (int j = 0; j < con_sLangList[i].Count; j++)
			{
				if(con_sLangList[i][j] == strLang)
				{
					m_LanguageType = (LanguageType)i;
			Local.SetInt(SaveType.LANGUAGE, System.Convert.ToInt16(m_LanguageType)); 
					
				}
			}
		}
	}
	
	/// <summary>
	/// For CHINESE_T with symbol "_", the code "zh-Hant" becomes "zh_Hant"; codes without a hyphen
	/// come back unchanged.
	/// </summary>
	public string GetDeviceLangCodeForServer(string symbol = "")
	{
		if(string.IsNullOrEmpty(symbol))
			return con_sLangList[(int)_LanguageType][0];
		
		LanguageCtrl.LanguageType _LangType = _LanguageType;
		return (con_sLangList[(int)_LangType][0]).Replace("-",symbol);
	}
	
	public string GetAnnounceLangCodeForServer(string symbol = "")
	{
		if(string.IsNullOrEmpty(symbol))
			return con_sLangList[(int)_LanguageType][0];
		LanguageCtrl.LanguageType _LangType = _LanguageType;
		
		return (con_sLangList[(int)_LangType][0]).Replace("-",symbol);
	}
	
	public string GetDeviceLangCode()
	{
		return con_sLangList[(int)_LanguageType][0];
	}
	
	public string Get_MultlangString
	{
		get 
		{
			return GetAnnounceLangCodeForServer("_"); 
		}
	}

}
