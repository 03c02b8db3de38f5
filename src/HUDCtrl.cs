/*
 * Singleton that turns server JSON into HUD messages and queues them in HUDManager. The two
 * achievement methods split the array of completed ids into one LOBBY_ACHIEVEMENT_HUD message per
 * id; they differ only in whether a failure is logged. The jackpot method drops winners already
 * seen. It keys each one by jp_id plus create_time and checks it against a history that is loaded
 * once from local storage. It then saves the most recently shown ids back.
 */
using System;
using System.Collections.Generic;

public class HUDCtrl
{
    /// <summary>
    /// Read once when the static instance is built, so it keeps whatever HUDManager.Instance was at
    /// that moment.
    /// </summary>
    public HUDManager _HUDManager = HUDManager.Instance;

    /// <summary>
    /// Ids actually queued for display. Capped at 5, and the only list that is saved.
    /// </summary>
    List<string> m_sAlreadyShowJPWinnerIDList = new List<string>();
    /// <summary>
    /// Every id processed, shown or not, capped at 35. Duplicate checks use this list.
    /// </summary>
    List<string> m_sLocalAlreadyShowJPWinnerIDList = new List<string>();
    JSON _TempAchievementDataJson = new JSON();
    string _sTempID = string.Empty;
    JSON _TempJPWinnerDataJson = new JSON();
    JSON _TempAlreadyShowJPWinnerIDJson = new JSON();

    bool m_bIsFirstTime = false;

    /// <summary>
    /// Cap on new winners during a first-time pass. While it is 0, a pass with m_bIsFirstTime set
    /// queues nothing.
    /// </summary>
    int m_iFirstTimeShowCnt = 0;

    private static HUDCtrl _Instance = new HUDCtrl();
    public static HUDCtrl Instance
    {
        get { return _Instance; }
    }

    public HUDCtrl()
    {
    }

    /// <summary>
    /// 全域遊戲內成就系統收到伺服器回傳的訊息並且解析功放出來
    /// </summary>
    /// 伺服器JSON例子:
    /// {"sub_achievement_id_complete": ["person_top","book0","0","0"]}
    public void ResolveAcievementData(JSON _JsonData)
    {
        if (_JsonData == null)
        {
            return;
        }
        // Any exception, such as a malformed array, is swallowed and the remaining ids are
        // dropped.
        try
        {
            string[] _sResultAry = _JsonData.ToArray<string>("sub_achievement_id_complete");
            if (_sResultAry != null && _sResultAry.Length > 0)
            {
                for (int i = 0; i < _sResultAry.Length; i++)
                {
                    // A fresh JSON is created per id so each queued message keeps its own data and
                    // is not overwritten by the next loop pass.
                    _TempAchievementDataJson = new JSON();
                    _TempAchievementDataJson["sub_achievement_id_complete"] = _sResultAry[i];
                    HUDManager.HUDMsgInfo _HUDMsgInfo = new HUDManager.HUDMsgInfo(HUDManager.HUD_MSG_GOBJ_NAME.LOBBY_ACHIEVEMENT_HUD, _TempAchievementDataJson, HUDManager.HUD_MSG_PRIORITY_SEQUENCE.ACHIEVEMENT);
                    _HUDManager.AddHUDMsg(_HUDMsgInfo);
                }
            }
        }
        catch
        {
            // nothing
        }
    }

    /// <summary>
    /// 全域遊戲內成就系統收到伺服器回傳的訊息並且解析功放出來
    /// </summary>
    /// 伺服器JSON例子:
    /// {"sub_achievement_id_complete": ["person_top","book0","0","0"]}
    public void ResolveAcievementDataDirect(JSON _JsonData)
    {
        if (_JsonData == null)
        {
            return;
        }
        try
        {
            List<string> _sSelfDefineHUDMsgList = new List<string>();
            string[] _sResultAry = _JsonData.ToArray<string>("sub_achievement_id_complete");
            if (_sResultAry != null && _sResultAry.Length > 0)
            {

                for (int i = 0; i < _sResultAry.Length; i++)
                {
                    _TempAchievementDataJson = new JSON();
                    _TempAchievementDataJson["sub_achievement_id_complete"] = _sResultAry[i];
                    HUDManager.HUDMsgInfo _HUDMsgInfo = new HUDManager.HUDMsgInfo(HUDManager.HUD_MSG_GOBJ_NAME.LOBBY_ACHIEVEMENT_HUD, _TempAchievementDataJson, HUDManager.HUD_MSG_PRIORITY_SEQUENCE.ACHIEVEMENT);
                    _HUDManager.AddHUDMsg(_HUDMsgInfo);
                }
            }
        }
        catch (Exception _Exception)
        {
            // Unlike ResolveAcievementData, this logs the failure instead of ignoring it.
            Debug.LogError("Error in AchievementCtrl : ResolveAcievementData \n" + _Exception);
        }
    }
    /// <summary>
    /// Write-only; ResolveJackpotData reads the backing field.
    /// </summary>
    public bool IsFirstTime
    {
        set
        {
            m_bIsFirstTime = value;
        }
    }

    /// <summary>
    /// 解析JackPotWinner資料源
    /// </summary>
    /// <param name="_JsonDataAry"></param>
    public void ResolveJackpotData(JSON[] _JsonDataAry)
    {
        // Loads storage only while the shown list is empty. The loaded ids fill both lists.
        if (m_sAlreadyShowJPWinnerIDList.Count == 0)
        {
            LoadAlreadyShowJPWinnerIdFromLocal();
        }

        int _iRealShowCnt = 0;

        // A null array throws here.
        for (int i = 0; i < _JsonDataAry.Length; i++)
        {
            _TempJPWinnerDataJson = _JsonDataAry[i];
            // Example: jp_id "12" and create_time "34" give the key "1234".
            _sTempID = _TempJPWinnerDataJson.ToString("jp_id") + _TempJPWinnerDataJson.ToString("create_time");
            int _iIndexResult = m_sLocalAlreadyShowJPWinnerIDList.IndexOf(_sTempID);

            // Shows an unseen winner on a normal pass. On a first-time pass, it shows an unseen
            // winner only while fewer than m_iFirstTimeShowCnt have been shown in this call.
            if ((!m_bIsFirstTime && _iIndexResult == -1) || (m_bIsFirstTime && m_iFirstTimeShowCnt > 0 && _iRealShowCnt < m_iFirstTimeShowCnt && _iIndexResult == -1))
            {
                HUDManager.HUDMsgInfo _HUDMsgInfo = new HUDManager.HUDMsgInfo(HUDManager.HUD_MSG_GOBJ_NAME.JP_WINNER_HUD, _TempJPWinnerDataJson, HUDManager.HUD_MSG_PRIORITY_SEQUENCE.JP_WINNER);
                _HUDManager.AddHUDMsg(_HUDMsgInfo);
                m_sAlreadyShowJPWinnerIDList.Add(_sTempID);
                _iRealShowCnt++;
            }

            // Recorded even when not shown, so a winner skipped by the first-time cap is not
            // offered again later.
            m_sLocalAlreadyShowJPWinnerIDList.Add(_sTempID);
            if (m_sAlreadyShowJPWinnerIDList.Count > 5)
            {
                // Drops the oldest entry first, keeping the newest 5 (or 35 below).
                m_sAlreadyShowJPWinnerIDList.RemoveAt(0);
            }

            if (m_sLocalAlreadyShowJPWinnerIDList.Count > 35)
            {
                m_sLocalAlreadyShowJPWinnerIDList.RemoveAt(0);
            }
        }
        // Only the last 5 shown ids are stored, so after a restart duplicate checks start from
        // those 5.
        _TempAlreadyShowJPWinnerIDJson["jp_id"] = m_sAlreadyShowJPWinnerIDList.ToArray();
        SaveAlreadyShowJPWinnerIdToLocal(_TempAlreadyShowJPWinnerIDJson.serialized);
    }

    private void LoadAlreadyShowJPWinnerIdFromLocal()
    {
        string sJsonData = Local.GetString(SaveType.JACKPOT_HUD_ID);
        // Nothing is loaded if storage holds no value.
        if (!string.IsNullOrEmpty(sJsonData) && sJsonData != string.Empty)
        {
            JSON _JSONData = new JSON();
            _JSONData.serialized = sJsonData;
            string[] _sResultAry = _JSONData.ToArray<string>("jp_id");
            if (_sResultAry != null && _sResultAry.Length > 0)
            {
                for (int i = 0; i < _sResultAry.Length; i++)
                {
                    m_sAlreadyShowJPWinnerIDList.Add(_sResultAry[i]);
                    m_sLocalAlreadyShowJPWinnerIDList.Add(_sResultAry[i]);
                }
            }
        }
    }

    private void SaveAlreadyShowJPWinnerIdToLocal(string _sID)
    {
        Local.SetString(SaveType.JACKPOT_HUD_ID, _sID);
    }
}
