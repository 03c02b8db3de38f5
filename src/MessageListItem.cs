/*
 * Shows one conversation row and handles its clicks. Init fills the name, message, date, flag,
 * unread marker and picture from a PlayerMessageListData and sets the edit-mode state. Click opens
 * the chat room for the entry and clears its unread count in the shared MailBoxPageCtrl. DoRemove
 * asks the controller to delete the conversation on the server and drop it locally, which makes
 * the page rebuild every row.
 */
using System;
using UnityEngine;

public class MessageListItem : MonoBehaviour
{
    public UILabel m_NameLabel;
    public UILabel m_Message;
    public UILabel m_Time;
    public UserFBPic m_FBPic;
    public UISprite m_Flag;
    public GameObject m_NewMsgObj;

    public GameObject m_DelMsgObj;
    public UIPanel m_DelButtonPanel;
    public Animator m_DelBtnAnima;
    public BoxCollider m_Collider;

    private PlayerMessageListData m_Data;
    private MailBoxPageCtrl m_Ctrl;

    public void Click()
    {
        GameObject chatObj = PopUpMessageCtrl.ShowSocialPanelMessage(
         PopUpMessageCtrl.SocialPanelMessageType.CHAT_ROOM_MESSAGE, null, true);
        chatObj.GetComponent<ChatRoomMessageWindow>().InitData(m_Data);

        m_Ctrl.SetUnreadToZero(m_Data.m_iIndex);
        m_NewMsgObj.SetActive(false);
    }

    public void Init(PlayerMessageListData _data, int _iPanelDepth, bool _isEditMode, MailBoxPageCtrl _Ctrl)
    {
        m_Ctrl = _Ctrl;

        m_Data = _data;
        m_NameLabel.text = _data.sName;
        m_Message.text = _data.m_sMessage;
        m_Time.text = BaseFunc.getTimeString(_data.m_iTime);
        DateTime dateTime = BaseFunc.UnixTimeStampToDateTime(_data.m_iTime);
        m_Time.text = BaseFunc.GetDateString(dateTime, false);

        m_Flag.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(_data.m_sCountry);

        // The default picture shows first; for non-guest entries, SetUserPic then loads the
        // third-party one.
        m_FBPic.SetUserPictureVisible(false);
        m_FBPic.SetDefaultPictureVisible(true);

        m_NewMsgObj.SetActive(_data.m_iUnread > 0);

        if (_data.m_ThirdPartyType != ThirdPartyType.GUEST)
        {
            m_FBPic.SetUserPic(_data.m_sThirdPartyID, _data.m_ThirdPartyType, _data.m_sThirdPartyPicUrl, true, false, null);
        }

        if (m_DelButtonPanel != null)
        {
            m_DelButtonPanel.depth = _iPanelDepth;
        }
        // In edit mode the delete-button animator is held off while the button is shown at once.
        // DisplayRemoveButton(false) turns the animator back on.
        m_DelBtnAnima.enabled = !_isEditMode;
        DisplayRemoveButton(_isEditMode);
    }

    public void ClickPlayer()
    {
        FriendData friendData = new FriendData();
        friendData.m_sFriendCode = m_Data.m_sFriendCode;

        PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE,
            friendData,
            true);
    }

    public void DisplayRemoveButton(bool _isShow)
    {
        m_DelMsgObj.SetActive(_isShow);
        if (_isShow)
        {
            // With the delete button shown, the click box moves 65.5 left and narrows from 841 to
            // 720. Its right edge moves from 420.5 to 294.5, which leaves room for the delete
            // button on the right.
            m_Collider.center = new Vector2(-65.5f, 3.5f);
            m_Collider.size = new Vector2(720f, 70f);
        }
        else
        {
            m_Collider.center = new Vector2(0f, 3.5f);
            m_Collider.size = new Vector2(841f, 70f);

            m_DelBtnAnima.enabled = true;
        }
    }

    public void DoRemove()
    {
        m_Ctrl.SendDelMsg(m_Data.m_sFriendCode);
        m_Ctrl.DelMessageItemByFriendCode(m_Data.m_sFriendCode);
    }
}
