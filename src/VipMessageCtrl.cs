/*
 * Requests the VIP table through NetCnct, and GetVipInfoCallback parses the reply. Listeners on
 * s_GetVipInfoCallback are raised only after the list and UserData are both updated, so they can
 * read either.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ark;

/// <summary>
/// Process-wide holder of the VIP level table; it also writes the player's tier, points and the
/// tier's rates into UserData.
/// </summary>
public class VipMessageCtrl
{

    /// <summary>
    /// Raised only for an OK reply that parses without an exception; any other reply raises
    /// nothing.
    /// </summary>
    public static event ArkClient.ArkCallback s_GetVipInfoCallback = null;
    static VipMessageCtrl _Instance = new VipMessageCtrl();
    private NetCnct m_NetCnct = NetCnct.Instance;
    private List<JSON> m_VipInfoJSList = new List<JSON>();

    #region singleton
    public static VipMessageCtrl Instance
    {
        get { return _Instance; }
    }
    #endregion

    public List<JSON> VipInfoJSList
    {
        get { return m_VipInfoJSList; }
    }


    public void SendGetVipInfo()
    {
        JSON json = new JSON();
        m_NetCnct.SendCmd(CMD.GET_VIP_INFO, json, this.GetVipInfoCallback, CmdData.LEVEL.NOMRAL, 0);
    }

    public void GetVipInfoCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        if (status != Ark.ArkClient.ResultStatus.OK)
        {
            ArkDebug.LogError("GetVipInfoCallback callback: sArkType=" + sArkType + " arkStatus=" + status + " error=" + www.error);
            return;
        }
        // Each OK reply replaces the list with a new one, so readers must fetch VipInfoJSList
        // again rather than keep an earlier reference. If parsing throws part way, whatever was
        // filled so far stays and the event is not raised.
        m_VipInfoJSList = new List<JSON>();
        m_VipInfoJSList.Clear();
        try
        {
            JSON DataJson = (JSON)cmdData["data"];

            JSON StatusJson = (JSON)DataJson["user_vip_status"];
            UserData user = UserData.Instance;
            user.m_iVIPLv = Convert.ToInt32(StatusJson["vip_level"]);
            user.m_iVPNum = Convert.ToInt32(StatusJson["vip_point"]);

            JSON[] vipInfoList = DataJson.ToArray<JSON>("vip_level_info");
            for (int i=0; i < vipInfoList.Length; i++)
            {
                m_VipInfoJSList.Add(vipInfoList[i]);
            }
            // The player's tier's rates (its row's odds) go to the VIPInfo the tier boxes (VIPInfoMono) read.
            JSON tierJson = user.m_iVIPLv >= 1 && user.m_iVIPLv <= vipInfoList.Length ? vipInfoList[user.m_iVIPLv - 1] : new JSON();
            user.m_VIPInfo.m_fBuyCoinRate = tierJson.ToFloat("buy_coin_odds");
            user.m_VIPInfo.m_fVPRate = tierJson.ToFloat("add_point_odds");
            user.m_VIPInfo.m_fSharePostRate = tierJson.ToFloat("share_post_odds");
            // Which daily-rate key is read depends on the active daily-bonus version.
            user.m_VIPInfo.m_fDailyRate = tierJson.ToFloat(ArgsCtrl.Instance.m_isDailyBounsVer2 ? "daily_sicbo_odds" : "daily_bonus_odds");

            if (null != s_GetVipInfoCallback)
            {
                s_GetVipInfoCallback(sArkType, status, cmdData, sSN, www, extraLocalData);
            }
        }
        catch (SystemException ex)
        {
            Debug.LogError(ex.ToString());
        }
    }
}
