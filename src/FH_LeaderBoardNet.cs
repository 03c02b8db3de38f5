using System;
using UnityEngine;
using Ark;
using System.Collections.Generic;
using Items;
/// <summary>
/// 排行榜資料
/// </summary>
public class FH_LeaderBoardData : EventArgs
{
    /// <summary>
    /// 排行榜清單
    /// </summary>
    public FH_LeaderBoardPlayerData[] rank_list;
    /// <summary>
    /// 玩家個人排行數據
    /// </summary>
    public FH_LeaderBoardPlayerData me;

    /// <summary>
    /// 排行榜剩餘時間
    /// </summary>
    public int time_left;

    /// <summary>
    /// 排行榜總時間
    /// </summary>
    public int total_time;

    /// <summary>
    /// 顯示排行榜VIP等級
    /// </summary>
    public int vip_limit;

    /// <summary>
    /// 排行榜標題
    /// </summary>
    public string s_title;

    /// <summary>
    /// 0:必須按登入以獲得獎勵 1:自動進入排行榜
    /// </summary>
    public int i_joined;
}

/// <summary>
/// 玩家個人排行資料
/// </summary>
public class FH_LeaderBoardPlayerData
{
    /// <summary>
    /// 玩家ID
    /// </summary>
    public string user_id;

    /// <summary>
    /// 名字暱稱
    /// </summary>
    public string nickname;

    /// <summary>
    /// 第三方類型
    /// </summary>
    public ThirdPartyType m_ThirdPartytype;

    /// <summary>
    /// 第三方ID
    /// </summary>
    public string ThirdPartyid;

    /// <summary>
    /// 第三方頭貼
    /// </summary>
    public string sThirdPartyPicUrl;

    /// <summary>
    /// 玩家等級
    /// </summary>
    public int level;

    /// <summary>
    /// VIP等級
    /// </summary>
    public int vip_level;

    /// <summary>
    /// 國家
    /// </summary>
    public string country;

    /// <summary>
    /// 贏取積分
    /// </summary>
    public double score;

    /// <summary>
    /// 名次
    /// </summary>
    public int rank;

    /// <summary>
    /// 獎勵積分
    /// </summary>
    public double coin;

    /// <summary>
    /// 獎勵電子奇石
    /// </summary>
    public int ticket;

    /// <summary>
    /// 獎勵道具
    /// </summary>
    public GetProductData m_BagData = new GetProductData();

    public FH_LeaderBoardPlayerData()
    {
    }

    /// <summary>
    /// Json建構子
    /// </summary>
    /// <param name="Data"></param>
    public FH_LeaderBoardPlayerData(JSON Data)
    {
        // Parses one leaderboard entry; the same constructor is used for every row of rank_list
        // and for the "me" entry.
        user_id = Data.ToString("user_id");
        nickname = Data.ToString("nickname");
        // The third_party_info object must be present, since its type and id are read from it
        // unconditionally.
        JSON ThirdPartyInfo = Data.ToJSON("third_party_info");
        string sType = ThirdPartyInfo.ToString("type");
        // Only qq, twitter and wechat fill sThirdPartyPicUrl; qq takes pic_url, while twitter and
        // wechat reuse the id. For facebook, guest, dalverex or an unknown type, the picture URL
        // stays null and the type keeps its default value.
        switch (sType)
        {
            case "facebook": m_ThirdPartytype = ThirdPartyType.FACEBOOK; break;
            case "guest": m_ThirdPartytype = ThirdPartyType.GUEST; break;
            case "dalverex": m_ThirdPartytype = ThirdPartyType.DALVEREX; break;
            // 新版QQ
            case "qq": m_ThirdPartytype = ThirdPartyType.QQ;
                sThirdPartyPicUrl = ThirdPartyInfo.ToString("pic_url");
                break;
            // 新版推特頭貼
            case "twitter": m_ThirdPartytype = ThirdPartyType.TWITTER;
                sThirdPartyPicUrl = ThirdPartyInfo.ToString("id");
                break;
            // 新版微信
            case "wechat": m_ThirdPartytype = ThirdPartyType.WECHAT;
                sThirdPartyPicUrl = ThirdPartyInfo.ToString("id");
                break;
        }
        // The id is read for every type, including ones the switch does not match.
        ThirdPartyid = ThirdPartyInfo.ToString("id");

        level = Data.ToInt("level");
        vip_level = Data.ToInt("vip_level");
        country = Data.ToString("country");
        score = Data.ToDouble("score");
        rank = Data.ToInt("rank");

        // The reward object must be present, because coin and ticket are read from it for every
        // entry.
        JSON reward = Data.ToJSON("reward");
        coin = reward.ToDouble("coin");
        ticket = reward.ToInt("ticket");
        // 如果Json內有獎勵bag_item
        if (reward.fields.ContainsKey("bag_item"))
        {
            JSON[] BagItemAry = reward.ToArray<JSON>("bag_item");

            // 初始化容器
            if (BagItemAry.Length > 0)
            {
                m_BagData.m_ItemDataList = new List<ItemInfo>();
                for (int i = 0; i < BagItemAry.Length; ++i)
                {
                    // Each item is keyed by its "named" field, and the same JSON object also
                    // supplies the dynamic item data.
                    ItemInfo m_BagItem = new ItemInfo(BagItemAry[i].ToString("named"), new ItemInfoDynamic(BagItemAry[i]));
                    m_BagData.m_ItemDataList.Add(m_BagItem);
                }
            }
            else
            {
                m_BagData.m_ItemDataList = null;
            }
        }
    }
}

/// <summary>
/// 雷服-俱樂部排行榜 網路管理
/// </summary>
public class FH_LeaderBoardNet
{
    //--------Event事件定義區------
    #region ---- Event ----
    /// <summary>
    /// 俱樂部排行榜資料
    /// </summary>
    public Action<EventArgs> ReceiveFH_LeaderBoardData;
    #endregion

    #region ---- 排行榜區 ----
    /// <summary>
    /// 取得排行榜資料
    /// 排行、名次
    /// 玩家"我"的資料
    /// 獎勵列表
    /// </summary>
    public void SendGetFHRank(FHRankType RankType)
    {
        // range sends the FHRankType value as an int, so the enum values must match the server's
        // range codes.
        JSON Json = new JSON();
        Json["cmd"] = "GET_FH_RANK";
        Json["range"] = (int)RankType;
        Json["app_lang"] = LanguageCtrl.Instance.GetDeviceLangCode();
        NetCnct.Instance.SendCmd(CMD.GET_FH_RANK, Json, GetFHRankCallback);
    }
    /// <summary>
    /// The reply is handled only when CheckCallbackError passes. On failure no event is raised, so
    /// listeners get nothing rather than an empty board.
    /// </summary>
    private void GetFHRankCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        //檢查錯誤訊息
        bool m_bIsOk = CheckCallbackError(CMD.GET_FH_RANK, sArkType, status, cmdData, sSN, www);
        if (!m_bIsOk) return;

        JSON Data = cmdData.ToJSON("data");
        //取得回傳資料
        FH_LeaderBoardData ReceiveData = new FH_LeaderBoardData();

        JSON[] RankListData = Data.ToArray<JSON>("rank_list");
        // The array is sized to the server list, so an empty rank_list gives a zero-length array,
        // not null.
        ReceiveData.rank_list = new FH_LeaderBoardPlayerData[RankListData.Length];
        //將回傳資料轉成陣列ReceiveData.rank_list
        for (int i = 0; i < ReceiveData.rank_list.Length; i++)
        {
            ReceiveData.rank_list[i] = new FH_LeaderBoardPlayerData(RankListData[i]);
        }

        // "me" is parsed even when the player is not ranked, so its fields fall back to whatever
        // the JSON accessors return for missing keys.
        JSON MeData = Data.ToJSON("me");
        ReceiveData.me = new FH_LeaderBoardPlayerData(MeData);

        ReceiveData.time_left = Data.ToInt("time_left");
        ReceiveData.total_time = Data.ToInt("total_time");
        ReceiveData.vip_limit = Data.ToInt("vip_limit");
        ReceiveData.s_title = Data.ToString("title");

        // 如果存在 fields-> joined
        if (Data.fields.ContainsKey("joined"))
            ReceiveData.i_joined = Data.ToInt("joined"); 
        else
            ReceiveData.i_joined = 1;
        //丟出事件
        if (ReceiveFH_LeaderBoardData != null) ReceiveFH_LeaderBoardData(ReceiveData);
    }
    #endregion

    #region ====檢查區====
    /// <summary>
    /// Returns false on a transport failure, a null payload, or a positive status id. Only the
    /// positive status id case shows an error pop-up; the first two fail silently.
    /// </summary>
    private bool CheckCallbackError(CMD MethodName, string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www)
    {
        if (status != ArkClient.ResultStatus.Ok) return false;
        if (cmdData == null) return false;
        JSON StatusData = cmdData.ToJSON("status");
        int iStatsdID = StatusData.ToInt("id");
        if (iStatsdID > 0)
        {
            // This combined code is computed but not passed on; the pop-up receives the raw status
            // id and the command separately.
            int _iID = (int)MethodName * 10000 + iStatsdID;
            NetCnct.Instance.ShowErrorMessage(ErrorType.CMD_ERROR, cmdData, iStatsdID, www, MethodName);
            return false;
        }
        return true;
    }
    #endregion
}
