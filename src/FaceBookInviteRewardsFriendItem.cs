/*
 * Shows one invitable friend as a tickable row. Init binds the data, starts unticked and
 * subscribes to the shared select-all event; OnDestroy removes that subscription. A click flips
 * the tick and reports the new state to the shared counter, which adds or removes one.
 */
using UnityEngine;

/// <summary>
/// One not-yet-playing Facebook friend in the invite list: picture, name and a tick. Clicking
/// toggles the tick (FaceBookInviteRewardsCtrl.SetFriendCount); "select all" sets every tick.
/// </summary>
public class FaceBookInviteRewardsFriendItem : MonoBehaviour
{
    public UILabel m_NameLabel;
    public UserFBPic m_UserPic;
    public GameObject m_CheckObj;

    public bool m_isClick = false;

    private FaceBookFriendInfo m_Data;

    public string GetName { get { return m_Data != null ? m_Data.m_sName : string.Empty; } }

    public string GetFBID { get { return m_Data != null ? m_Data.m_FBID : string.Empty; } }

    public void Init(FaceBookFriendInfo _Data)
    {
        m_Data = _Data;
        if (m_NameLabel != null)
            m_NameLabel.text = _Data.m_sName;
        if (m_UserPic != null)
            m_UserPic.SetUserPic(_Data.m_FBID, ThirdPartyType.FACEBOOK_OTHER, _Data.m_FBPicUrl);
        // Init always starts the row unticked but leaves the shared selection count alone.
        SetClick(false);
        // Every Init adds a handler on the shared instance, which lives longer than the row.
        // OnDestroy is what stops it calling a destroyed row.
        FaceBookInviteRewardsCtrl.Instance.OnAllItemSwitch += SetClick;
    }

    void OnDestroy()
    {
        FaceBookInviteRewardsCtrl.Instance.OnAllItemSwitch -= SetClick;
    }

    public void OnClick()
    {
        // The tick is flipped first, so the counter receives the new state: +1 when now ticked, −1
        // when now unticked.
        SetClick(!m_isClick);
        FaceBookInviteRewardsCtrl.Instance.SetFriendCount(m_isClick);
    }

    private void SetClick(bool _isClick)
    {
        m_isClick = _isClick;
        if (m_CheckObj != null)
            m_CheckObj.SetActive(_isClick);
    }
}
