using System;
using System.Collections;
using Ark;
using UnityEngine;

/// <summary>
/// The red-dot counters of the lobby (unread mail and gifts, coupons, friend and achievement
/// notices, daily missions, mystery store). While the player is logged in it asks the server
/// (GET_SOCIAL_NOTICE) every POLL_SECONDS and tells the bars (OnGetSocialNoticeBroadcast). It also
/// keeps which events are on at the moment ("event_system_on_arrival", comma separated).
/// </summary>
public class SocialNoticeBroadcastCtrl
{
    private const float POLL_SECONDS = 60f;

    private static SocialNoticeBroadcastCtrl s_Instance = null;
    public static SocialNoticeBroadcastCtrl Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new SocialNoticeBroadcastCtrl();
            }
            // The poll runs on the kept ArkObject; should that object be gone, it runs again on the new one.
            if (s_Instance.m_PollHost == null)
            {
                s_Instance.m_PollHost = ArkUtility.Inst;
                ArkUtility.StartAsync(s_Instance.Poll());
            }
            return s_Instance;
        }
    }

    public Action OnGetSocialNoticeBroadcast;
    private ArkUtility m_PollHost;

    public int GiftCount = 0;
    public int MsgCount = 0;
    public int CouponCount = 0;
    public bool AchievementNotice = false;
    public bool FbIvtiteNotice = false;
    public bool FriendNotice = false;
    public int iDailyMissionUncollectCount = 0;
    public int iDailyMissionUnfinishCount = 0;
    public bool isMysteryStoreRefreshNotice = false;
    /// <summary>The gift notice was shown once already (until the next count change).</summary>
    public bool GiftNoticeFinish = false;
    public bool m_isShowUnfinishRedDotBefore = false;

    private string[] m_ArrivalEvents = new string[0];

    private IEnumerator Poll()
    {
        while (true)
        {
            if (NetCnct.Instance.IsLogin)
            {
                NetCnct.Instance.SendCmd(CMD.GET_SOCIAL_NOTICE, new JSON(), SocialNoticeCallback, CmdData.LEVEL.IGNORE);
            }
            yield return new WaitForSeconds(POLL_SECONDS);
        }
    }

    private void SocialNoticeCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.Success || cmdData == null || cmdData.ToJSON("status").ToInt("id") != 0)
        {
            return;
        }
        JSON data = cmdData.ToJSON("data");
        int iGiftCount = data.ToInt("gift_count");
        if (iGiftCount != GiftCount)
        {
            GiftNoticeFinish = false;
        }
        GiftCount = iGiftCount;
        MsgCount = data.ToInt("msg_count");
        CouponCount = data.ToInt("coupon_count");
        AchievementNotice = data.ToBoolean("achievement_notice");
        FbIvtiteNotice = data.ToBoolean("fb_invite_notice");
        FriendNotice = data.ToBoolean("friend_notice");
        iDailyMissionUncollectCount = data.ToInt("daily_mission_uncollect_count");
        iDailyMissionUnfinishCount = data.ToInt("daily_mission_unfinish_count");
        isMysteryStoreRefreshNotice = data.ToBoolean("mystery_store_refresh");
        if (OnGetSocialNoticeBroadcast != null)
        {
            OnGetSocialNoticeBroadcast();
        }
    }

    public void SetArrivalEvent(string sEvents)
    {
        m_ArrivalEvents = string.IsNullOrEmpty(sEvents) ? new string[0] : sEvents.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < m_ArrivalEvents.Length; i++)
        {
            m_ArrivalEvents[i] = m_ArrivalEvents[i].Trim();
        }
    }

    public bool CheckEventArrival(string sEvent)
    {
        return Array.IndexOf(m_ArrivalEvents, sEvent) >= 0;
    }

    public string[] GetEventArrivalStringArray()
    {
        return (string[])m_ArrivalEvents.Clone();
    }
}
