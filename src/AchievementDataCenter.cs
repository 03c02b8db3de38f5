/*
 * Loads the achievement config asset for the current language, parses it into a dictionary keyed
 * by achievement ID, and answers lookups of titles, content and picture data from it.
 * CheckAchievementIsReady gates every lookup: it starts the parsing coroutine on first demand, and
 * the getters return null until the dictionary is ready. Entry fields are read by numbered string
 * keys, with "1" the title, "2" the content and "3" to "7" the picture data. It also builds the
 * menu list into AchievementMessageCtrl's shared fields and maps sprite names to atlas names.
 * InitData clears the parsed state so the next readiness check reloads it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievementDataCenter
{
    /// <summary>
    /// 單例模式
    /// </summary>
    private static AchievementDataCenter _Instance = new AchievementDataCenter();

    /// <summary>
    /// 禁用 AchievementID
    /// </summary>
    public string[] m_BanAchievementIDAry = new string[] {
        "007200",
        "007201",
        "007202",
        "007203",
        "007204",
        "007205",
        "007206",
        "007207",
        "007208",
        "000500",
        "000506",
        "000507"
    };

    /// <summary>
    /// 檢查 Achievement Id 是不是被 Ban
    /// </summary>
    /// <param name="_sID"> Achievement Id </param>
    /// <returns> true =>被禁用; false =>沒被禁用 </returns>
    public bool IsBanAchievementID(string _sID)
    {
        // A null or empty ban list bans nothing; otherwise an ID must equal a listed entry
        // exactly, as an ordinal string comparison.
        if (m_BanAchievementIDAry == null || m_BanAchievementIDAry.Length <= 0)
            return false;
        return m_BanAchievementIDAry.Contains(_sID);
    }

    /// <summary>
    /// 取得實例
    /// </summary>
    public static AchievementDataCenter Instance
    {
        get
        {
            return _Instance;
        }
    }

    public AchievementDataCenter()
    {
    }

    /// <summary>
    /// 資料初始化
    /// </summary>
    public void InitData()
    {
        // Clearing the flag, the dictionary and the coroutine reference makes the next
        // CheckAchievementIsReady call load the config again, picking the asset for whatever
        // language is current at that time.
        m_isReady = false;
        m_itemDic = null;
        m_InitCor = null;
    }

    /// <summary>
    /// 資料是否已經建立
    /// </summary>
    private bool m_isReady = false;

    /// <summary>
    /// 項目資料
    /// </summary>
    public IDictionary m_itemDic;

    /// <summary>
    /// 初始化資料程序
    /// </summary>
    private Coroutine m_InitCor;

    /// <summary>
    /// 檢查 Achievement Data 已經建立
    /// </summary>
    public bool CheckAchievementIsReady()
    {
        // This is not ready until the parsing coroutine finishes. It runs at once up to its first
        // yield, so the call that starts it can already answer ready; otherwise callers get false
        // and must ask again later. Only one coroutine is started at a time.
        if (!m_isReady) 
        {
            // The asset name is the fixed prefix plus the language suffix, for example
            // AchievementConfigTxt_cht for traditional Chinese.
            string strLang = GetLang();
            TextAsset textData = BundleCtrl.Instance.GetResObject("AchievementConfigTxt" + strLang) as TextAsset;

            if (textData != null) 
            {
                if (m_InitCor == null) 
                {
                    m_InitCor = Ark.ArkUtility.StartAsyncAndReturn(InitDic(textData));
                }
                return m_isReady;
            }
            else 
            {
                Debug.LogError("AchievementConfigTxt" + strLang + " is missing!!");
                return false;
            }

        }
        return true;
    }

    /// <summary>
    /// 取得語言 key
    /// </summary>
    /// <returns></returns>
    private string GetLang() 
    {
        string strLang = "_en";

        // Languages without a case here fall back to the English suffix, so an English asset must
        // exist for them.
        switch (LanguageCtrl.Instance._LanguageType)
        {
            case LanguageCtrl.LanguageType.ENGLISH:
                strLang = "_en";
                break;
            case LanguageCtrl.LanguageType.CHINESE_S:
                strLang = "_chs";
                break;
            case LanguageCtrl.LanguageType.CHINESE_T:
                strLang = "_cht";
                break;
            case LanguageCtrl.LanguageType.JP:
                strLang = "_ja";
                break;
            case LanguageCtrl.LanguageType.TH:
                strLang = "_th";
                break;
            default:
                strLang = "_en";
                break;
        }
        return strLang;
    }

    /// <summary>
    /// 初始化內容字典
    /// </summary>
    /// <param name="textData"></param>
    /// <returns></returns>
    private IEnumerator InitDic( TextAsset textData )
    {
        string sJson = textData.text;
        object parsed = MiniJSON.Json.Deserialize(sJson);
        // Only a JSON object at the top level is accepted; an array or a scalar logs an error and
        // leaves m_isReady false.
        if (parsed is IDictionary)
        {
            m_itemDic = (IDictionary)parsed;
            if (m_itemDic != null && m_itemDic.Count > 0)
            {
                // The flag is set before the first yield, so a start that runs synchronously up to
                // the yield can report ready at once; an empty object logs an error and stays not
                // ready.
                m_isReady = true;
                yield return null;
            }
            else
            {
                Debug.LogError("Achievement Data init Error");
                yield return null;
            }
        }
        else
        {
            Debug.LogError("AchievementConfig is No IDictionary");
        }
        m_InitCor = null;
        yield return null;
    }

    /// <summary>
    /// 初始化選單
    /// </summary>
    public void InitAchievementMenuData()
    {
        // The menu config is a separate per-language asset whose Menu array supplies the title,
        // cmd and parent of each button.
        string strLang = GetLang();
        
        string strPath = string.Empty;

        strPath = "AchievementMenuConfigTxt";
        TextAsset textData = BundleCtrl.Instance.GetResObject(strPath + strLang) as TextAsset;
        AchievementMessageCtrl tAchievementMessageCtrl = AchievementMessageCtrl.Instance;
        // A fresh list replaces the shared one before parsing, so entries from an earlier call do
        // not mix with these.
        tAchievementMessageCtrl.m_MenuBtnList = new List<AchievementMenuBtnData>();
        if (textData != null)
        {
            JSON json = new JSON();
            json.serialized = textData.text;


            JSON[] jAryMenu = json.ToArray<JSON>("Menu");
            for (int i = 0; i < jAryMenu.Length; ++i)
            {
                AchievementMenuBtnData tmpData = new AchievementMenuBtnData();
                tmpData.m_sTitle = jAryMenu[i].ToString("title");   // 顯示文字
                tmpData.m_sCmd = jAryMenu[i].ToString("cmd");
                tmpData.m_sParent = jAryMenu[i].ToString("parent"); // 文字標在哪一個 種類上面 當樹枝角色 eq:adchievement
                tAchievementMessageCtrl.m_MenuBtnList.Add(tmpData);
            }
            // The flag is set only when at least one entry was read; AchievementMessageCtrl needs
            // it, together with its summary flag, before it raises the home page.
            if (tAchievementMessageCtrl.m_MenuBtnList != null && tAchievementMessageCtrl.m_MenuBtnList.Count > 0)
                tAchievementMessageCtrl.m_isGetMenuData = true;
            else
            {
                tAchievementMessageCtrl.m_isGetMenuData = false;
                tAchievementMessageCtrl.m_MenuBtnList = null;
            }
        }
        else
        {
            // With the asset missing the list is null and m_isGetMenuData keeps its previous
            // value.
            tAchievementMessageCtrl.m_MenuBtnList = null;
        }
    }

    /// <summary>
    /// 是否為子階層
    /// </summary>
    /// <param name="_sID"></param>
    /// <returns></returns>
    public bool IsSubCategory(string _sID)
    {
        // The characters after index 3 mark the level: for a made-up ID 012300 they are 00, so it
        // is a category, while 012305 is a sub-entry. An ID of exactly four characters counts as a
        // sub-entry, and a shorter one throws.
        bool bIsSub = _sID.Substring(4) != "00";
        return bIsSub;
    }

    /// <summary>
    /// 取得對應 ID 的種類
    /// </summary>
    /// <param name="_sID"></param>
    /// <returns></returns>
    public string GetCategoryTxt(string _sID)
    {
        // The category entry shares the first four characters and ends in 00, so 012305 is looked
        // up as 012300 and that entry's key 1 text is returned.
        string sID = _sID.Substring(0, 4) + "00";
        IDictionary itemDataDic = (IDictionary)m_itemDic[sID];
        return itemDataDic["1"].ToString();
    }

    /// <summary>
    /// 取得對應 ID 的 標題與內容
    /// </summary>
    /// <param name="_sID">對應ID</param>
    /// <param name="_Data">標題與內容結構</param>
    /// <returns></returns>
    public AchievementDetailData GetDetailData(string _sID, AchievementDetailData _Data)
    {
        // The getters return null while the config is still being parsed, so callers may have to
        // try again on a later frame.
        if (!this.CheckAchievementIsReady())
            return null;

        IDictionary itemDataDic = (IDictionary)m_itemDic[_sID];
        if (itemDataDic != null)
        {
            if (_Data == null) 
            {
                Debug.Log("_data is null", Debug.PrintLevel.all);
            }
			//  key  為對應的 欄位名
			if (!IsSubCategory(_sID))
			{
				// A category entry uses its own key 1 text as its title, while a sub-entry takes
				// the title of its category, so every level of one category shows the same title.
				_Data.m_sTitle = itemDataDic["1"].ToString();
			} else {
				_Data.m_sTitle = GetCategoryTxt(_sID);
			}

            _Data.m_sContent = itemDataDic["2"].ToString();		//  key : (string)2
            _Data.m_sID = _sID;
            // Passing the entry already found spares GetPicData a second dictionary lookup; it
            // fills the caller's existing picture object in place.
            _Data.m_PicData = GetPicData(_sID, _Data.m_PicData, itemDataDic);

            return _Data;
        }
        return null;
    }

    /// <summary>
    /// Title, content and picture of the ID for a HUD banner; null when the data is not ready or the
    /// ID is unknown.
    /// </summary>
    public AchievementHUDData GetHUDData(string _sID, AchievementHUDData _Data)
    {
        // A fresh detail object serves as scratch space; the picture data copied below is a
        // reference to that object's instance, not a copy of it.
        AchievementDetailData _Detail = GetDetailData(_sID, new AchievementDetailData());
        if (_Detail == null)
        {
            return null;
        }
        _Data.m_sTitle = _Detail.m_sTitle;
        _Data.m_sContent = _Detail.m_sContent;
        _Data.m_PicData = _Detail.m_PicData;
        return _Data;
    }

    /// <summary>
    /// 取得 對應ID 的圖片相關資料
    /// </summary>
    /// <param name="_sID"></param>
    /// <param name="_Data"></param>
    /// <param name="_itemDataDic"></param>
    /// <returns></returns>
    public AchievementPicData GetPicData(string _sID, AchievementPicData _Data, IDictionary _itemDataDic = null)
    {
        if (!this.CheckAchievementIsReady())
            return null;

        // When the caller supplies the entry, _sID plays no part in the lookup.
        IDictionary itemDataDic = _itemDataDic != null ? _itemDataDic : (IDictionary)m_itemDic[_sID.ToString()];
        if (itemDataDic != null)
        {
            _Data.m_sPicName = itemDataDic["3"].ToString();
            _Data.m_sText = itemDataDic["7"].ToString();
            // System.Convert turns whatever numeric or boolean type the JSON parser produced for
            // keys 4 to 6 into int and bool.
            _Data.m_iFrame = System.Convert.ToInt32(itemDataDic["4"]);
            _Data.m_isHR = System.Convert.ToBoolean(itemDataDic["5"]);
            _Data.m_iHRFrame = System.Convert.ToInt32(itemDataDic["6"]);
            return _Data;
        }
        return null;
    }

    /// <summary>
    /// 取得專用 排行榜 其三格資料
    /// </summary>
    /// <param name="_sID"></param>
    /// <param name="_Data"></param>
    /// <returns></returns>
    public AchievementLatestIconData GetLatestIconData(string _sID, AchievementLatestIconData _Data)
    {
        if (!this.CheckAchievementIsReady())
            return null;
        IDictionary itemDataDic = (IDictionary)m_itemDic[_sID.ToString()];
        if (itemDataDic != null)
        {
            _Data.m_sContent = itemDataDic["2"].ToString();	 // content text
            _Data.m_PicData = GetPicData(_sID, _Data.m_PicData, itemDataDic);
            // A null picture result discards the whole item, although m_sContent has already been
            // written into the caller's object.
            if (_Data.m_PicData == null)
                return null;
            return _Data;
        }
        return null;
    }

    /// <summary>
    /// 依命令取得選單標題 (子類回傳父層)
    /// </summary>
    /// <param name="_sCmd"></param>
    /// <returns></returns>
    public string GetMenuTitleByCmd(string _sCmd)
    {
        if (string.IsNullOrEmpty(_sCmd))
            return null;
        AchievementMessageCtrl tAchievementMessageCtrl = AchievementMessageCtrl.Instance;
        // m_MenuBtnList must already have been built by InitAchievementMenuData, which leaves it
        // null when it finds no entries. The first button that has this cmd and a non-empty parent
        // decides the result.
        for (int i = 0; i < tAchievementMessageCtrl.m_MenuBtnList.Count; ++i)
        {
            if (_sCmd == tAchievementMessageCtrl.m_MenuBtnList[i].m_sCmd && !string.IsNullOrEmpty(tAchievementMessageCtrl.m_MenuBtnList[i].m_sParent))
                return tAchievementMessageCtrl.m_MenuBtnList[i].m_sParent;
        }
        // A cmd with no parent, or one not in the menu, maps to itself: an entry with cmd x and
        // parent y maps x to y, while an unknown z returns z.
        return _sCmd;
    }

    /// <summary>
    /// 檢查單一圖片檔名，取得對應的 Atlas 名稱
    /// </summary>
    /// <param name="_sSpriteName"></param>
    /// <returns></returns>
    public string GetAtlasName(string _sSpriteName)
    {
        string sAtlasName = string.Empty;

        // The two characters at index 8 and 9 choose the atlas, so the name must be at least ten
        // characters long; letter codes other than those listed fall through to the common atlas.
        string key = _sSpriteName.Substring(8, 2);
        if (BaseFunc.isIntegerNumber(key))
        {
            int iKey = System.Convert.ToInt32(key);
            int iAc = iKey;
            // Numeric keys are grouped sixteen to an atlas: 01 to 16 give Achi_Atlas_Game00 and 17
            // gives Game01. 00 also gives Game00, because integer division of -1 by 16 truncates
            // to 0.
            int iAtlasIdx = (iAc - 1)/16;
            sAtlasName = "Achi_Atlas_Game" +(iAtlasIdx).ToString("00");
        }
        else if (key == "FH")
        {
            sAtlasName = "Achi_Atlas_Fish00";
        }
        else if (key == "LG" || key == "PK" || key == "AR")
        {
            sAtlasName = "Achi_Atlas_Tournament00";
        }
        else if (key == "GC" || key == "SL")
        {
            sAtlasName = "Achi_Atlas_GameCenter00";
        }
        else
        {
            // CM
            sAtlasName = "Achi_Atlas_Common00";
        }

        return sAtlasName;
    }
}
