using System;
using System.Collections.Generic;
using UnityEngine;
using Ark;

/// <summary>
/// Chat with one player (opened from the mail list or a profile). InitData loads the talk with
/// PULL_MSG (user_id; reply data "msg_list", each: msg, timestamp, is_self); the send button posts
/// the input with PUSH_MSG (user_id, msg) while the player may be written to (send_msg_enable,
/// m_iSendStatus 1) and, once the server has taken it, loads the talk again. Only the newest PULL_MSG's
/// reply is shown (the server may answer an older one later).
/// </summary>
public class ChatRoomMessageWindow : PopUpMessageBase
{
    public UILabel m_TitleLabel;
    public UIInput m_Input;
    public UIButton m_SendBtn;
    public GameObject m_MessagePrefab;    // a UILabel per message
    public UIGrid m_Grid;

    private PlayerMessageListData m_Data;
    private readonly List<GameObject> m_MessageObjList = new List<GameObject>();
    private int m_iPullSerial;

    public void InitData(PlayerMessageListData _Data)
    {
        if (_Data == null)
            return; // PopUpMessageCtrl's opening, which has no data for it: the opener's InitData follows
        m_Data = _Data;
        if (m_TitleLabel != null)
            m_TitleLabel.text = _Data.sName;
        if (m_SendBtn != null)
            BaseFunc.SetButtonEnble(m_SendBtn, _Data.m_iSendStatus == 1);
        PullMsg();
    }

    private void PullMsg()
    {
        JSON cmd = new JSON();
        cmd["user_id"] = m_Data.m_sFriendCode;
        int serial = ++m_iPullSerial;
        NetCnct.Instance.SendCmd(CMD.PULL_MSG, cmd, (t, st, data, sn, w, extra) =>
        {
            if (serial == m_iPullSerial)
                PullMsgCallback(t, st, data, sn, w, extra);
        });
    }

    private void PullMsgCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (this == null || status != ArkClient.ResultStatus.SUCCESS || cmdData == null || cmdData.ToJSON("status").ToInt("id") != 0)
            return;
        for (int i = 0; i < m_MessageObjList.Count; i++)
            Destroy(m_MessageObjList[i]);
        m_MessageObjList.Clear();
        foreach (JSON msg in cmdData.ToJSON("data").ToArray<JSON>("msg_list"))
            AddMessage(msg.ToString("msg"), msg.ToBoolean("is_self"));
    }

    public void ClickSendButton()
    {
        if (m_Data == null || m_Input == null || string.IsNullOrEmpty(m_Input.value) || m_Data.m_iSendStatus != 1)
            return;
        string sMsg = m_Input.value;
        JSON cmd = new JSON();
        cmd["user_id"] = m_Data.m_sFriendCode;
        cmd["msg"] = sMsg;
        NetCnct.Instance.SendCmd(CMD.PUSH_MSG, cmd, (t, st, data, sn, w, extra) =>
        {
            if (this != null && st == ArkClient.ResultStatus.SUCCESS && data != null && data.ToJSON("status").ToInt("id") == 0)
                PullMsg();
        });
        m_Input.value = string.Empty;
    }

    private void AddMessage(string _sMsg, bool _isSelf)
    {
        if (m_MessagePrefab == null)
            return;
        GameObject messageObj = Instantiate(m_MessagePrefab) as GameObject;
        messageObj.transform.parent = m_Grid != null ? m_Grid.transform : transform;
        messageObj.transform.localScale = Vector3.one;
        UILabel label = messageObj.GetComponentInChildren<UILabel>();
        if (label != null)
        {
            label.text = _sMsg;
            label.pivot = _isSelf ? UIWidget.Pivot.Right : UIWidget.Pivot.Left;
        }
        m_MessageObjList.Add(messageObj);
        if (m_Grid != null)
            m_Grid.Reposition();
    }
}
