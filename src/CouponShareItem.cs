/*
 * Displays one shared coupon and handles claiming it. Init fills the views from the data,
 * OnClickCollect marks the data collected and sends the claim, and FailToCollect marks it failed;
 * both then call SetState to switch the coin button and fail mark.
 */
using UnityEngine;

/// <summary>
/// One shared coupon: the friend's picture and name, the amount, and the coin button that claims
/// it (COLLECT_COUPON). A failed claim shows the failed mark instead of the button.
/// </summary>
public class CouponShareItem : MonoBehaviour
{
    public UserFBPic m_UserPic;
    public UILabel m_NameLabel;
    public UILabel m_CoinLabel;
    public GameObject m_ButtonCoin;
    public GameObject m_FailObj;

    private PlayerCouponListItemData m_Data;

    /// <summary>
    /// Empty until Init has run.
    /// </summary>
    public string CouponID { get { return m_Data != null ? m_Data.m_sCouponID : string.Empty; } }

    public void Init(PlayerCouponListItemData _Data)
    {
        m_Data = _Data;
        if (m_UserPic != null)
            m_UserPic.SetUserPic(_Data.m_sThirdPartyID, _Data.m_ThirdPartyType, _Data.m_sThirdPartyPicUrl, true, true, _Data.m_FriendCode);
        if (m_NameLabel != null)
            m_NameLabel.text = _Data.sName;
        if (m_CoinLabel != null)
            m_CoinLabel.text = _Data.m_iShareCoin.ToString("N0");
        // _Data must not be null, because this line reads it even when every view field is
        // unassigned.
        SetState(_Data.m_isCollect, _Data.m_isFail);
    }

    public void OnClickCollect()
    {
        // A coupon that is already collected or failed ignores clicks, so this item sends at most
        // one claim.
        if (m_Data == null || m_Data.m_isCollect || m_Data.m_isFail)
            return;
        // Set before sending, so the button hides at once and a repeated tap returns early.
        m_Data.m_isCollect = true;
        SetState(true, false);
        CouponShareMessageCtrl.Instance.SendCollectCoupon(m_Data.m_sCouponID);
    }

    public void FailToCollect()
    {
        if (m_Data != null)
            m_Data.m_isFail = true;
        SetState(false, true);
    }

    private void SetState(bool _isCollect, bool _isFail)
    {
        if (m_ButtonCoin != null)
            m_ButtonCoin.SetActive(!_isCollect && !_isFail);
        if (m_FailObj != null)
            m_FailObj.SetActive(_isFail);
    }
}
