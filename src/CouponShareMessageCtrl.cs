/*
 * Shared singleton that sends the coupon list and collect requests through NetCnct and checks each
 * reply with IsReplyOK. On a failed check only OnErrorCallBack fires, and the static listeners
 * never hear about that reply. A good list reply replaces the cached list before
 * s_GetCouponListCallback runs, so listeners can read it through PlayerCouponListItemData.
 * DelCouponIDListByID and CleanData change that cache locally without contacting the server.
 */
using System.Collections.Generic;
using Ark;

/// <summary>
/// Coupons friends shared from their big wins. GET_COUPON_LIST fills PlayerCouponListItemData from
/// the reply's data "coupon_list" (each: coupon_id, name, content, share_coin, coupon_type,
/// game_id, friend_code, symbol_id, third_party {type, id, pic_url}); COLLECT_COUPON claims one
/// (the list window reads data coin, coupon_id, user_balance). Listeners get the raw replies.
/// </summary>
public class CouponShareMessageCtrl
{
    /// <summary>
    /// These are static events, so a handler stays registered until it is removed.
    /// </summary>
    public static event ArkClient.ArkCallback s_GetCouponListCallback = null;
    public static event ArkClient.ArkCallback s_CollectCoupoCallback = null;
    public event VoidEmptyCallBack OnErrorCallBack = null;

    /// <summary>
    /// It is created when the class is first used, and every caller shares this one cache.
    /// </summary>
    private static CouponShareMessageCtrl _Instance = new CouponShareMessageCtrl();
    public static CouponShareMessageCtrl Instance { get { return _Instance; } }

    private List<PlayerCouponListItemData> m_PlayerCouponListItemData = new List<PlayerCouponListItemData>();
    public List<PlayerCouponListItemData> PlayerCouponListItemData { get { return m_PlayerCouponListItemData; } }

    public void SeneGetCouponList(string _sArkID)
    {
        JSON cmd = new JSON();
        cmd["ark_id"] = _sArkID;
        // The reply arrives later in GetCouponListCallback.
        NetCnct.Instance.SendCmd(CMD.GET_COUPON_LIST, cmd, GetCouponListCallback);
    }

    private void GetCouponListCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (!IsReplyOK(status, cmdData))
            return;
        // The list is cleared only after the reply passes the check, so a failed request keeps the
        // previous list.
        m_PlayerCouponListItemData.Clear();
        foreach (JSON item in cmdData.ToJSON("data").ToArray<JSON>("coupon_list"))
        {
            PlayerCouponListItemData coupon = new PlayerCouponListItemData();
            coupon.m_sCouponID = item.ToString("coupon_id");
            coupon.m_sName = item.ToString("name");
            coupon.m_dContent = item.ToDouble("content");
            coupon.m_iShareCoin = item.ToDouble("share_coin");
            // The cast has no range check, so an unlisted integer becomes an unnamed enum value.
            coupon.m_CouponType = (PlayerCouponListItemData.CouponType)item.ToInt("coupon_type");
            coupon.m_strGameID = item.ToString("game_id");
            coupon.m_FriendCode = item.ToString("friend_code");
            coupon.m_SymbolID = item.ToInt("symbol_id");
            // This fills the three third-party fields in place through ref.
            BaseFunc.ThirdPartyDataParse(item.ToJSON("third_party"), ref coupon.m_ThirdPartyType, ref coupon.m_sThirdPartyID, ref coupon.m_sThirdPartyPicUrl);
            // m_sFBID is assigned here only for FACEBOOK entries.
            if (coupon.m_ThirdPartyType == ThirdPartyType.FACEBOOK)
                coupon.m_sFBID = coupon.m_sThirdPartyID;
            m_PlayerCouponListItemData.Add(coupon);
        }
        // Listeners run after the cache is rebuilt and receive the untouched raw reply.
        if (s_GetCouponListCallback != null)
            s_GetCouponListCallback(sArkType, status, cmdData, sSN, www, extraLocalData);
    }

    public void SendCollectCoupon(string _sCouponID)
    {
        JSON cmd = new JSON();
        cmd["coupon_id"] = _sCouponID;
        // The collect reply does not change the cache here; DelCouponIDListByID removes the entry.
        NetCnct.Instance.SendCmd(CMD.COLLECT_COUPON, cmd, CollectCouponCallback);
    }

    private void CollectCouponCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (!IsReplyOK(status, cmdData))
            return;
        if (s_CollectCoupoCallback != null)
            s_CollectCoupoCallback(sArkType, status, cmdData, sSN, www, extraLocalData);
    }

    /// <summary>A failed request or a non-zero status id closes the coupon window (OnErrorCallBack).</summary>
    private bool IsReplyOK(ArkClient.ResultStatus status, JSON cmdData)
    {
        // All three checks must hold. For example, status SUCCESS with status id 3 counts as an
        // error and triggers OnErrorCallBack.
        if (status == ArkClient.ResultStatus.SUCCESS && cmdData != null && cmdData.ToJSON("status").ToInt("id") == 0)
            return true;
        if (OnErrorCallBack != null)
            OnErrorCallBack();
        return false;
    }

    public void DelCouponIDListByID(string _sCouponID)
    {
        // This removes every entry with that id, including duplicates, and does nothing when none
        // match.
        m_PlayerCouponListItemData.RemoveAll(c => c.m_sCouponID == _sCouponID);
    }

    public void CleanData()
    {
        m_PlayerCouponListItemData.Clear();
    }
}
