/*
 * Singleton that pulls the mail list from the server and keeps it as PlayerMessageListData entries
 * for the mailbox UI. SenePullMailBox sends PULL_MAILBOX; its callback rebuilds
 * m_MessageListDataList from the reply and then forwards the same arguments to the static
 * s_SenePullMailBoxCallback event, so listeners read the list after it is filled. SeneDelMsg sends
 * DELETE_MSG and only logs failures; the local list is trimmed separately by
 * DelMessageItemByFriendCode, which raises OnDelMessageItem. SetUnreadToZero edits the cached list
 * in place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ark;

public class MailBoxMessageCtrl
{
    /// <summary>
    /// Read once when the singleton is constructed, so both commands go through the NetCnct
    /// instance that existed at that moment.
    /// </summary>
    private NetCnct m_NetCnct = NetCnct.Instance;

    static MailBoxMessageCtrl _Instance = new MailBoxMessageCtrl();
    /// <summary>
    /// Static, so subscribers hear the pull result without holding the instance; it fires only
    /// after a successful reply has been parsed without an exception.
    /// </summary>
    public static event ArkClient.ArkCallback s_SenePullMailBoxCallback = null;

    public delegate void DelMessageItem();
    public DelMessageItem OnDelMessageItem;

    /// <summary>
    /// Null until the first successful pull; each pull assigns a new list, so a caller holding the
    /// previous list keeps the previous contents.
    /// </summary>
    public List<PlayerMessageListData> m_MessageListDataList;

    public static MailBoxMessageCtrl Instance
    {
        get
        {
            return _Instance;
        }
    }

    public void SenePullMailBox(int _iStartIndex)
    {
        JSON args = new JSON();
        // The start index goes to the server as start_idx; MailBoxMessageWindow asks from 0.
        args["start_idx"] = _iStartIndex;


        m_NetCnct.SendCmd(CMD.PULL_MAILBOX, args, SenePullMailBoxCallback);
    }

    public void SenePullMailBoxCallback(string sArkType,
                                    ArkClient.ResultStatus status,
                                    JSON cmdData,
                                    string sSN,
                                    ArkConnModule www,
                                    JSON extraLocalData)
    {
        // On failure the list is left as it was and the static event is not raised.
        if (status != ArkClient.ResultStatus.Success)
        {
            ArkDebug.LogError("SenePullMailBoxCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }

        try
        {
            // The new list is assigned before parsing, so if an entry throws part way, the list
            // keeps only the entries read so far and listeners are not called.
            m_MessageListDataList = new List<PlayerMessageListData>();
            m_MessageListDataList.Clear();
            JSON data = (JSON)cmdData["data"];
            JSON[] MsgList = data.ToArray<JSON>("mail_list");

            for (int i = 0; i < MsgList.Length; i++)
            {
                // Null entries in mail_list are skipped rather than added.
                if (MsgList[i] != null)
                {
                    JSON JsonObj = MsgList[i];
                    PlayerMessageListData MessageData = new PlayerMessageListData();
                    MessageData.m_sFriendCode = Convert.ToString(JsonObj["user_id"]);
                    // Both m_sFBID here and m_sThirdPartyID below take the id from
                    // third_party_info, whatever the third-party type is.
                    JSON ThirdJson = (JSON)JsonObj["third_party_info"];
                    MessageData.m_sFBID = Convert.ToString(ThirdJson["id"]);
                    MessageData.m_sMessage = Convert.ToString(JsonObj["msg"]);
                    MessageData.m_iUnread = Convert.ToInt32(JsonObj["unread"]);
                    MessageData.m_iTime = Convert.ToInt64(JsonObj["timestamp"]);
                    MessageData.m_iLevel = Convert.ToInt32(JsonObj["game_level"]);
                    MessageData.m_sName = Convert.ToString(JsonObj["nickname"]);
                    MessageData.m_iIndex = Convert.ToInt32(JsonObj["index"]);
                    JSON thirdPartyJson = (JSON)JsonObj["third_party_info"];
                    string thirdPartyType = Convert.ToString(thirdPartyJson["type"]);
                    MessageData.m_sThirdPartyID = Convert.ToString(thirdPartyJson["id"]);
                    // Matching is exact and case-sensitive: facebook and twitter in lower case,
                    // GUEST in upper case; any other value is stored as GUEST. Only twitter
                    // entries get a picture URL.
                    if (thirdPartyType == "facebook")
                    {
                        MessageData.m_ThirdPartyType = ThirdPartyType.FACEBOOK;
                    }
                    else if (thirdPartyType == "twitter")
                    {
                        MessageData.m_ThirdPartyType = ThirdPartyType.TWITTER;
                        MessageData.m_sThirdPartyPicUrl = Convert.ToString(thirdPartyJson["pic_url"]);
                    }
                    else if (thirdPartyType == "GUEST")
                    {
                        MessageData.m_ThirdPartyType = ThirdPartyType.GUEST;
                    }
                    else
                    {
                        MessageData.m_ThirdPartyType = ThirdPartyType.GUEST;                        
                    }
                    //facebook twitter guest
                    m_MessageListDataList.Add(MessageData);
                }
            }
            // The parsed list is already in place when listeners run, and they also receive the
            // raw reply.
            if (s_SenePullMailBoxCallback != null)
                s_SenePullMailBoxCallback(sArkType, status, cmdData, sSN, www, extraLocalData);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    /// <summary>
    /// Clears unread on the first entry with a matching index; with no match nothing changes. Only
    /// the cache is updated; nothing is sent to the server.
    /// </summary>
    public void SetUnreadToZero(int _iMsgIndex)
    {
        for (int i = 0; i < m_MessageListDataList.Count; i++)
        {
            if (m_MessageListDataList[i].m_iIndex == _iMsgIndex)
            {
                m_MessageListDataList[i].m_iUnread = 0;
                break;
            }
        }
    }

    /// <summary>
    /// Sends the deletion request only; the cached list is changed solely by
    /// DelMessageItemByFriendCode.
    /// </summary>
    public void SeneDelMsg(string _iFriendCode)
    {
        JSON args = new JSON();
        args["contact_id"] = _iFriendCode;


        m_NetCnct.SendCmd(CMD.DELETE_MSG, args, SeneDelMsgCallback);
    }

    public void SeneDelMsgCallback(string sArkType,
                                    ArkClient.ResultStatus status,
                                    JSON cmdData,
                                    string sSN,
                                    ArkConnModule www,
                                    JSON extraLocalData)
    {
        Debug.Log("SeneDelMsgCallback( " + sArkType + ", " + status + ", " + cmdData.serialized + ", " + sSN + ") ");
        // A failed deletion is only logged; no success handling follows, and the local list is not
        // touched here.
        if (status != ArkClient.ResultStatus.Success)
        {
            ArkDebug.LogError("SeneDelMsgCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }
    }

    public void DelMessageItemByFriendCode(string _sFriendCode)
    {
        // Removes only the first entry with this friend code and then raises OnDelMessageItem;
        // with no match, or a null or empty list, no event fires.
        if (m_MessageListDataList != null && m_MessageListDataList.Count > 0)
        {
            for (int i = 0; i < m_MessageListDataList.Count; i++)
            {
                if (m_MessageListDataList[i].m_sFriendCode == _sFriendCode)
                {
                    m_MessageListDataList.RemoveAt(i);
                    if (OnDelMessageItem != null)
                    {
                        OnDelMessageItem();
                    }
                    break;
                }
            }
        }
    }
}
