/*
 * Requests achievement summaries, per-page achievement lists and reward claims from the server
 * through NetCnct, and turns each reply into shared lists that the achievement window reads.
 * OnAchievementHomePage fires only once m_isGetMenuData, set by
 * AchievementDataCenter.InitAchievementMenuData, and m_isGetSummeryData, set by the summary reply,
 * are both true. That check runs only from the summary reply, so the menu has to be built first.
 * Detail replies are merged with the local config through AchievementDataCenter.GetDetailData,
 * sorted, and passed to OnAchievementDetailPage.
 */
using System.Collections.Generic;
using System.Linq;
using Ark;

using UnityEngine;

/// <summary>
/// 成就資料控制 - 向主機請求並處理回應
/// </summary>
public class AchievementMessageCtrl
{
    /// <summary>
    /// 取得實例
    /// </summary>
    public static AchievementMessageCtrl Instance
    {
        get
        {
            return _Instance;
        }
    }

    /// <summary>
    /// 網路部分
    /// </summary>
    private NetCnct m_NetCnct = NetCnct.Instance;

    /// <summary>
    /// 單例模式
    /// </summary>
    private static AchievementMessageCtrl _Instance = new AchievementMessageCtrl();


    /// <summary>
    /// 請求首頁所需資料回傳
    /// </summary>
    public delegate void AchievementHomePage();

    /// <summary>
    /// 請求首頁所需資料
    /// </summary>
    public AchievementHomePage OnAchievementHomePage;

    /// <summary>
    /// 請求細部所需資料回傳
    /// </summary>
    public delegate void AchievementDetailPage(List<AchievementDetailData> _DetailDataList); // 細部資料

    /// <summary>
    /// 請求細部所需資料
    /// </summary>
    public AchievementDetailPage OnAchievementDetailPage;

    /// <summary>
    /// 選單類型資訊
    /// </summary>
    public List<AchievementMenuBtnData> m_MenuBtnList;

    /// <summary>
    /// 主介面-語格資訊
    /// </summary>
    public List<AchievementSummeryBarData> m_SummeryBarDataList;

    /// <summary>
    /// 主介面-最新三個的Icon
    /// </summary>
    public List<AchievementLatestIconData> m_LatestIconDataList;

    /// <summary>
    /// 細項列表
    /// </summary>
    public List<AchievementDetailData> m_DetailDataList;

    /// <summary>
    /// 已有獲獎紀錄
    /// </summary>
    public List<string> m_HasNewPageList;

    /// <summary>
    /// 是否取得選單資料讀取完畢
    /// </summary>
    public bool m_isGetMenuData;

    /// <summary>
    /// 是否取得概略頁資料讀取完畢
    /// </summary>
    public bool m_isGetSummeryData;

    /// <summary>
    /// 資料初始化
    /// </summary>
    public void InitData() 
    {
        // Clearing both flags and all lists means a new home page load needs fresh menu and
        // summary data before OnAchievementHomePage can fire again.
        m_isGetMenuData = false;
        m_isGetSummeryData = false;
        m_LatestIconDataList = null;
        m_SummeryBarDataList = null;
        m_MenuBtnList = null;
        m_DetailDataList = null;
    }

    /// <summary>
    /// 成就首頁 - 送出取得摘要資料
    /// </summary>
    public void SendGetAchievementSummeryData()
    {
        JSON cmdData = new JSON();
        // The user ID is the friend code of the profile being viewed, which can belong to another
        // player, so the summary is for that profile.
        cmdData["user_id"] = ProfileMessageCtrl.Instance.FriendData.m_sFriendCode;
        
        m_NetCnct.SendCmd(CMD.GET_ACHIEVEMENT_SUMMARY, cmdData, GetAchievementSummeryDataCallback, CmdData.LEVEL.NOMRAL, 0.0f);
    }

    /// <summary>
    /// 成就首頁 - 取得摘要資料回傳
    /// </summary>
    /// <param name="sArkType"></param>
    /// <param name="status"></param>
    /// <param name="cmdData"></param>
    /// <param name="sSN"></param>
    /// <param name="www"></param>
    /// <param name="extraLocalData"></param>
    public void GetAchievementSummeryDataCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // A failed status is only logged; no popup is shown and the stored lists and flags stay as
        // they were.
        if (status != ArkClient.ResultStatus.SUCCESS)
        {
            ArkDebug.LogError("GetAchievementSummeryDataCallback callback: " + "sArkType=" + sArkType + " arkStatus=" + status + " error=" + www.error);
        }
        else
        {
            try
            {
                /// reset data, remove old data
                m_SummeryBarDataList = new List<AchievementSummeryBarData>();
                m_LatestIconDataList = new List<AchievementLatestIconData>();

                // In this reply, data is an object that holds bar_info and new_achievement_notice.
                JSON jData = (JSON)cmdData["data"];
                JSON[] jAryBars = jData.ToArray<JSON>("bar_info");
                AchievementSummeryBarData tsmpAryData;
                for (int i = 0; i < jAryBars.Length; ++i) 
                {
                    /// 基本成就資料
                    tsmpAryData = new AchievementSummeryBarData();
                    tsmpAryData.m_sTitle = jAryBars[i].ToString("title");
                    tsmpAryData.m_dMax = jAryBars[i].ToDouble("bar_max_value");
                    // The Summary bar shows the profile's achievement points from
                    // ProfileMessageCtrl in place of the server's current value; its maximum still
                    // comes from the reply.
                    tsmpAryData.m_dCurrent = tsmpAryData.m_sTitle == "Summary" ? ProfileMessageCtrl.Instance.iAchievementPoint : jAryBars[i].ToDouble("bar_current_value");
                    if (tsmpAryData != null)
                        m_SummeryBarDataList.Add(tsmpAryData);
                }
                // The bars are placed into fixed slots, with Summary, General, Game, Social,
                // Tournament and GameCenter at 0 to 5, in an array only as long as the number of
                // bars received. A bar whose slot lies beyond that length is dropped, and unknown
                // titles are not placed. For example, bars Summary and Game give a two-slot array
                // in which Game would need slot 2, so the result is Summary followed by null. A
                // repeated title keeps the later bar.
                var tmpAryData = new AchievementSummeryBarData[m_SummeryBarDataList.Count];
                for (int i = 0; i < m_SummeryBarDataList.Count; ++i) {
                    switch (m_SummeryBarDataList[i].m_sTitle) {
                    case "Summary":
                        if (tmpAryData != null && tmpAryData.Length >= 1)
                            tmpAryData[0] = m_SummeryBarDataList[i];
                        break;
                    case "General":
                        if (tmpAryData != null && tmpAryData.Length >= 2)
                            tmpAryData[1] = m_SummeryBarDataList[i];
                        break;
                    case "Game":
                        if (tmpAryData != null && tmpAryData.Length >= 3)
                            tmpAryData[2] = m_SummeryBarDataList[i];
                        break;
                    case "Social":
                        if (tmpAryData != null && tmpAryData.Length >= 4)
                            tmpAryData[3] = m_SummeryBarDataList[i];
                        break;
                    case "Tournament":
                        if (tmpAryData != null && tmpAryData.Length >= 5)
                            tmpAryData[4] = m_SummeryBarDataList[i];
                        break;
                    case "GameCenter":
                        if (tmpAryData != null && tmpAryData.Length >= 6)
                            tmpAryData[5] = m_SummeryBarDataList[i];
                        break;
                    }
                }

                m_SummeryBarDataList = tmpAryData.ToList();
                // The latest icons come from ProfileMessageCtrl, not from this reply, and replace
                // the empty list created above.
                m_LatestIconDataList = ProfileMessageCtrl.Instance.m_LatestAcDataList;
                m_HasNewPageList = new List<string>();

                string tmpTitle = null;
                // Each notice cmd is stored together with its menu parent from GetMenuTitleByCmd,
                // so both a page and its parent menu can be marked new. Parents are added once,
                // while cmds are not deduplicated; a cmd with no parent maps to itself, which is
                // already in the list, so it is not added twice.
                string[] newPageAry = jData.ToArray<string>("new_achievement_notice");
                for (int i = 0; i < newPageAry.Length; ++i) {
                    m_HasNewPageList.Add(newPageAry[i]);
                    tmpTitle = AchievementDataCenter.Instance.GetMenuTitleByCmd(newPageAry[i]);
                    if (!m_HasNewPageList.Contains(tmpTitle))
                        m_HasNewPageList.Add(tmpTitle);
                }
                // This is the only place the pair of flags is checked, so the home page fires now
                // if menu data is already loaded, and otherwise is not raised from this reply.
                m_isGetSummeryData = true;
                this.CheckTwoHomePageData();

            }
            catch (System.Exception ex)
            {
                // Any exception while parsing closes the profile window and shows the achievement
                // page error, and m_isGetSummeryData keeps its previous value.
                Debug.LogError(ex.ToString());
                if (ProfileMessageCtrl.Instance.m_ProfileMessageWindow != null)
                    ProfileMessageCtrl.Instance.m_ProfileMessageWindow.ClickCancelButton(null);
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(MultLangSet.Comm, Txt.ACHIEVEMENT_PAGE_ERROR), null, null, false, true);
            }
        }
    }

    /// <summary>
    /// 檢查主介面資料初始化相關，是否有都初始化完成了
    /// </summary>
    private void CheckTwoHomePageData()
    {
        // Both flags are cleared before the callback runs, so the next load has to gather menu and
        // summary data again before it fires.
        if (m_isGetMenuData && m_isGetSummeryData) 
        {
            m_isGetMenuData = false;
            m_isGetSummeryData = false;
            if (this.OnAchievementHomePage != null)
            {
                this.OnAchievementHomePage();
            }
        }
    }

    /// <summary>
    /// 送出取得成就資料請求
    /// </summary>
    /// <param name="_sType"></param>
    public void SeneGetAchievementData(string _sType)
    {
        JSON cmdData = new JSON();
        // The page string is sent as given, paired with the viewed profile's friend code.
        cmdData["page"] = _sType;
        cmdData["user_id"] = ProfileMessageCtrl.Instance.FriendData.m_sFriendCode;
        m_NetCnct.SendCmd(CMD.GET_ACHIEVEMENT_DATA, cmdData, GetAchievementDataCallback, CmdData.LEVEL.NOMRAL, 0.0f);
    }
    
    /// <summary>
    /// 取得成就資料回傳 callback
    /// </summary>
    /// <param name="sArkType"></param>
    /// <param name="status"></param>
    /// <param name="cmdData"></param>
    /// <param name="sSN"></param>
    /// <param name="www"></param>
    /// <param name="extraLocalData"></param>
    public void GetAchievementDataCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.SUCCESS)
        {
            ArkDebug.LogError("GetAchievementDataCallback callback: " + "sArkType=" + sArkType + " arkStatus=" + status + " error=" + www.error);
        }
        else
        {
            try
            {
                ///reset data, remove old data
                m_DetailDataList = new List<AchievementDetailData>();

                // Here data is an array with one element per sub-achievement.
                JSON[] jAryData = cmdData.ToArray<JSON>("data");
                AchievementDetailData tmpaData;
                for (int i = 0; i < jAryData.Length; ++i)
                {
                    tmpaData = new AchievementDetailData();
                    tmpaData.m_sID = jAryData[i].ToString("sub_achievement_id");
                    if (!AchievementDataCenter.Instance.IsBanAchievementID(tmpaData.m_sID)) 
                    {
                        // The ID is split into a four-character category and the level that
                        // follows it, for example 012305 into 0123 and 05; an ID shorter than four
                        // characters throws into the catch.
                        tmpaData.m_sCategoryID = tmpaData.m_sID.Substring(0, 4);
                        tmpaData.m_sLevelID = tmpaData.m_sID.Substring(4);

                        tmpaData.m_dMax = jAryData[i].ToDouble("bar_max_value");
                        tmpaData.m_dCurrent = jAryData[i].ToDouble("bar_current_value");
                        // Progress is capped at the maximum, so 12 of 10 is stored as 10.
                        if (tmpaData.m_dCurrent > tmpaData.m_dMax)
                            tmpaData.m_dCurrent = tmpaData.m_dMax;

                        tmpaData.m_iPoint = jAryData[i].ToInt("achievement_point");
                        tmpaData.m_dDate = jAryData[i].ToDouble("reach_datetime");
                        tmpaData.m_iReward = jAryData[i].ToInt("reward_coin");
                        // The flag is the inverse of is_collect; whether the goal has been reached
                        // is checked separately when items are pinned below.
                        tmpaData.m_isCanCollect = !jAryData[i].ToBoolean("is_collect");

                        // GetDetailData adds the title, content and picture from the local config.
                        // It returns null while that config is not ready or when the lookup finds
                        // no entry, and the item is then logged and dropped; if the config is not
                        // yet ready, every item is dropped and the error popup below appears.
                        tmpaData = AchievementDataCenter.Instance.GetDetailData(tmpaData.m_sID, tmpaData);
                        if (tmpaData != null && tmpaData.m_PicData != null)
                            m_DetailDataList.Add(tmpaData);
                        else
                        {
                            Debug.LogError("data is null :: " + jAryData[i].ToString("sub_achievement_id"));
                        }
                    }
                    else
                    {
                        Debug.Log("The achievement id " + tmpaData.m_sID + " is ban!!", Debug.PrintLevel.all);
                    }
                }

                if (m_DetailDataList != null && m_DetailDataList.Count > 0)
                {
                    // OrderBy is stable, so sorting by level, reversing, and then sorting by
                    // category gives categories in ascending order with levels descending inside
                    // each: 000101, 000102 and 000201 become 000102, 000101 and 000201.
                    m_DetailDataList = m_DetailDataList.OrderBy(x => x.m_sLevelID).ToList();
                    m_DetailDataList.Reverse();
                    m_DetailDataList = m_DetailDataList.OrderBy(x => x.m_sCategoryID).ToList();
                    // Pinning happens only when the viewed profile's friend code equals the user's
                    // own ID.
                    if (ProfileMessageCtrl.Instance.FriendData.m_sFriendCode == UserData.Instance.m_sArkID)
                    {
                        /// 使用者的狀態下，置頂可領取的成就
                        /// 會進到IF的成就，代表已達成成就條件，將其置頂
                        for (int i = 0; i < m_DetailDataList.Count; ++i)
                        {
                            // Each item that is collectable and at or past its maximum moves to
                            // index 0. Moving item i to the front shifts the earlier items down by
                            // one, so the next index is not skipped, and pinned items end up in
                            // reverse order: items at 2 and 4 end up as 4 then 2.
                            if (m_DetailDataList[i].m_isCanCollect && m_DetailDataList[i].m_dCurrent >= m_DetailDataList[i].m_dMax)
                            {
                                AchievementDetailData NewRecord = new AchievementDetailData();
                                NewRecord = m_DetailDataList[i];
                                m_DetailDataList.RemoveAt(i);
                                m_DetailDataList.Insert(0, NewRecord);
                            }
                        }
                    }
                }
                else
                {
                    // An empty list after filtering closes the profile window and shows the error
                    // popup, and OnAchievementDetailPage is still raised afterwards with the empty
                    // list.
                    if (ProfileMessageCtrl.Instance.m_ProfileMessageWindow != null)
                        ProfileMessageCtrl.Instance.m_ProfileMessageWindow.ClickCancelButton(null);
                    PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(MultLangSet.Comm, Txt.ACHIEVEMENT_PAGE_ERROR), null, null, false, true);
                }

                if (this.OnAchievementDetailPage != null)
                {
                    this.OnAchievementDetailPage(m_DetailDataList);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.ToString());
                if (ProfileMessageCtrl.Instance.m_ProfileMessageWindow != null)
                    ProfileMessageCtrl.Instance.m_ProfileMessageWindow.ClickCancelButton(null);
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(MultLangSet.Comm, Txt.ACHIEVEMENT_PAGE_ERROR), null, null, false, true);
            }
        }
    }

    /// <summary>
    /// 領取達成獎勵金幣，並存入銀行
    /// </summary>
    /// <param name="_sAcID"></param>
    private string m_sLastesAcID = string.Empty;
    public void SendCollectAcReward(string _sAcID)
    {
        // m_sLastesAcID is written only below, so the same ID can be sent again only after a
        // different ID has been sent, whether or not the earlier request succeeded.
        if (_sAcID == m_sLastesAcID) 
            return;
        m_sLastesAcID = _sAcID;
        JSON cmdData = new JSON();
        cmdData["sub_achievement_id"] = _sAcID;
        m_NetCnct.SendCmd(CMD.GET_ACHIEVEMENT_REWARD, cmdData, GetCollectAcRewardCallback, CmdData.LEVEL.NOMRAL, 0.0f);
    }

    public void GetCollectAcRewardCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.SUCCESS)
        {
            ArkDebug.LogError("GetCollectAcRewardCallback callback: " + "sArkType=" + sArkType + " arkStatus=" + status + " error=" + www.error);
        }
        else
        {
            try
            {
                JSON jData = (JSON)cmdData["data"];
                // A reply without data changes nothing.
                if (jData != null) {
                    // The reward is added both to the top bar display and to UserData's coin
                    // count; the ID taken from the reply, not the one sent, selects the window's
                    // collect effect.
                    double value = jData.ToDouble("reward_coin");
                    MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBankWithPlusValue(value, true);

                    ///Update User Data
                    UserData.Instance.m_dCoinNum += value;

                    string acId = jData.ToString("sub_achievement_id");
                    if (AchievementMessageWindow.MonoRef != null) 
                    {
                        AchievementMessageWindow.MonoRef.PlayAcCollectReward(acId);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures here close the profile window but show no popup.
                Debug.LogError(ex.ToString());
                if (ProfileMessageCtrl.Instance.m_ProfileMessageWindow != null)
                    ProfileMessageCtrl.Instance.m_ProfileMessageWindow.ClickCancelButton(null);
            }
        }
    }
}
