/*
 * Fetches and holds the mailbox conversation list and removes entries from it. SendPullMailBox
 * asks the server for mail starting at an index. Its callback rebuilds m_MessageListDataList from
 * data.mail_list and then raises OnSendPullMailBoxCallback. SetUnreadToZero and
 * DelMessageItemByFriendCode edit that list in place, and the latter raises OnDelMessageItem so
 * the view can redraw. The server delete and the local removal are separate calls, and the delete
 * reply only logs failures. PlayerMessageListData is the row record, with a display name filtered
 * for CN players.
 */
using System;
using System.Collections.Generic;
using Ark;

public class MailBoxPageCtrl
{
    public Action OnSendPullMailBoxCallback;
    public Action OnDelMessageItem;

    public List<PlayerMessageListData> m_MessageListDataList;
    private NetCnct m_NetCnct = NetCnct.Instance;

    public void SendPullMailBox(int _iStartIndex)
    {
        JSON jsonData = new JSON();
        jsonData["start_idx"] = _iStartIndex;

        m_NetCnct.SendCmd(CMD.PULL_MAILBOX, jsonData, SendPullMailBoxCallback);
    }

    public void SendPullMailBoxCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // On failure the previous list is kept and OnSendPullMailBoxCallback is not raised.
        if (status != ArkClient.ResultStatus.SUCCESS)
        {
            ArkDebug.LogError("SenePullMailBoxCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }
        try
        {
            // A fresh list replaces the old one, so a pull replaces earlier results instead of
            // adding to them.
            m_MessageListDataList = new List<PlayerMessageListData>();
            m_MessageListDataList.Clear();

            JSON jsonData = (JSON)cmdData["data"];
            JSON[] mailDataArray = jsonData.ToArray<JSON>("mail_list");

            for (int i = 0; i < mailDataArray.Length; ++i)
            {
                // Null entries in mail_list are skipped without a placeholder, so list positions
                // can differ from mail_list positions.
                if (mailDataArray[i] != null)
                {
                    JSON mailData = mailDataArray[i];
                    PlayerMessageListData data = new PlayerMessageListData();
                    data.m_sFriendCode = Convert.ToString(mailData["user_id"]);

                    JSON fbData2 = (JSON)mailData["third_party_info"];
                    data.m_sFBID = Convert.ToString(fbData2["id"]);

                    data.m_sMessage = Convert.ToString(mailData["msg"]);
                    data.m_iUnread = Convert.ToInt32(mailData["unread"]);
                    data.m_iTime = Convert.ToInt64(mailData["timestamp"]);
                    data.m_iLevel = Convert.ToInt32(mailData["game_level"]);
                    data.m_sName = Convert.ToString(mailData["nickname"]);
                    data.m_iIndex = Convert.ToInt32(mailData["index"]);
                    data.m_sCountry = mailData.ToString("custom_country");
                    data.m_iSendStatus = Convert.ToInt32(mailData["send_msg_enable"]);
                    JSON fbData = (JSON)mailData["third_party_info"];
                    string sFBType = Convert.ToString(fbData["type"]);
                    data.m_sThirdPartyID = Convert.ToString(fbData["id"]);

                    // The type string decides the picture source, and only twitter and wechat
                    // carry pic_url. Any unknown type maps to GUEST, just like the exact string
                    // GUEST. The match is case-sensitive, so "Facebook" also becomes GUEST.
                    if (sFBType == "facebook")
                    {
                        data.m_ThirdPartyType = ThirdPartyType.FACEBOOK;
                    }
                    else if (sFBType == "twitter")
                    {
                        data.m_ThirdPartyType = ThirdPartyType.TWITTER;
                        data.m_sThirdPartyPicUrl = Convert.ToString(fbData["pic_url"]);
                    }
                    else if (sFBType == "wechat")
                    {
                        data.m_ThirdPartyType = ThirdPartyType.WECHAT;
                        data.m_sThirdPartyPicUrl = Convert.ToString(fbData["pic_url"]);
                    }
                    else if (sFBType == "GUEST")
                    {
                        data.m_ThirdPartyType = ThirdPartyType.GUEST;
                    }
                    else
                    {
                        data.m_ThirdPartyType = ThirdPartyType.GUEST;
                    }
                    m_MessageListDataList.Add(data);
                }
            }

            // Raised only after the whole array has parsed. Any exception while parsing goes to
            // the catch, which logs it and skips the event, leaving the partly filled list in
            // place.
            if (OnSendPullMailBoxCallback != null)
            { OnSendPullMailBoxCallback(); }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    public void SetUnreadToZero(int _iMsgIndex)
    {
        // Stops at the first entry whose m_iIndex matches; with no match nothing changes. Needs a
        // completed pull first, since the list starts null.
        for (int i = 0; i < m_MessageListDataList.Count; i++)
        {
            if (m_MessageListDataList[i].m_iIndex == _iMsgIndex)
            {
                m_MessageListDataList[i].m_iUnread = 0;
                break;
            }
        }
    }

    public void SendDelMsg(string _iFriendCode)
    {
        JSON jsonData = new JSON();
        jsonData["contact_id"] = _iFriendCode;

        m_NetCnct.SendCmd(CMD.DELETE_MSG, jsonData, SendDelMsgCallback);
    }

    public void SendDelMsgCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData,
        string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.SUCCESS)
        {
            ArkDebug.LogError("SendDelMsgCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }
    }

    public void DelMessageItemByFriendCode(string _sFriendCode)
    {
        // Removes only the first entry with this friend code and raises OnDelMessageItem once.
        // With no match, or with a null or empty list, nothing is removed and no event is raised.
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

public class PlayerMessageListData
{
    public string sName
    {
        get
        {
            // For a CN IP country the name goes through CnBanWords before display; the stored
            // m_sName is not changed.
            if (UserData.Instance.m_sIPCountry == "CN")
            {
                return CnBanWords.Instance.GetCNModifyWords(m_sName);
            }
            else
                return m_sName;
        }
    }

    public string m_sName;
    public string m_sFriendCode;
    public string m_sFBID;
    public string m_sMessage;
    public long m_iTime;
    public int m_iUnread;
    public int m_iLevel;
    public ThirdPartyType m_ThirdPartyType;
    /// <summary>
    /// These defaults stay when the pull doesn't set a field: the parse in MailBoxPageCtrl never
    /// fills m_sPicUrl, and it fills m_sThirdPartyPicUrl only for twitter and wechat.
    /// </summary>
    public string m_sCountry = "en";
    public int m_iIndex = -1;
    public string m_sPicUrl = string.Empty;
    public int m_iSendStatus = -1;

    public string m_sThirdPartyID = string.Empty;
    public string m_sThirdPartyPicUrl = string.Empty;
}
