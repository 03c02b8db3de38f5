using System.Collections.Generic;
using UnityEngine;

public class WorkOrderCtrl
{
    private static WorkOrderCtrl _Instance = new WorkOrderCtrl();
    public static WorkOrderCtrl Instance
    {
        get
        {
            return _Instance;
        }
    }

    /// <summary>
    /// The order of these values has no meaning of its own; m_LoadingOrder decides the order.
    /// </summary>
    public enum WorkName
    {
        BIND_NOTIFY,                        //綁定問題通知信
        BIND_REWARD,                        //要先送綁定帳號的獎勵
        WEB_VIEW,                           //網頁公告
        SUPER_DEAL,                         //超值優惠
        DAILY_BONUS,                        //日常獎勵
        SET_BIRTHDAY,                       //收集生日
        REWARD,                             //獎勵
        WEB_OBTAIN,                             //網頁獲得
        STORAGE_RECEIPT,                        //補儲值回條
        TUTORIAL,
        ANNOUNCEMENT,
        REMIND_BIND,                        //提醒綁定
        TIGERSHARK_LV_UP,                   //鯊魚升級
        QUESTIONNAIRE,                      //問卷調查
        PASS_CARD,                          //月卡
        CHECKING_ASSET_COMPLECT_MESSAGE,    //檢查更新
        TREASURE_BOWL,                      //寶藏盆
        PKFREEPASS_TUTORIAL,                //PK Free Pass Tutorial
        PKFREEPASS_LEFTDAYS,                //PK Free Pass Start Days
        SL_CARD_NOTICE,                 // SL Card Notice
        NEW_TUTORIAL,                   // new tutorial
        RANDOM_POPUP_EVENT,             // ramdon popup event
        GROUP_COMPETITION               // group competition
    }

    public bool m_isShowBindNotifyBefore = false;       //本次登入是否已經確認過綁定問題通知信
    public bool m_isShowWebViewBefore = false;          //本次登入是否已經跳出登入公告通知
    public bool m_isShowSuperDealBefore = false;        //本次登入是否已經提示過超值優惠訊息
    public bool m_isShowDailyBonusBefore = false;       //本次登入是否已經顯示過日常獎勵畫面
    public bool m_isShowAnnouncementBefore = false;     //本次登入是否已經跳出登入公告通知
    public bool m_isShowRemindBindBefore = false;       //本次登入是否已經提示過綁定問題訊息
    public bool m_isShowQuestionnaieeBefore = false;    //本次登入是否已經顯示過問卷調查
    public bool m_isShowTreasureBowlBefore = false;     //本次登入是否已經顯示過寶藏盆訊息
    public bool m_isShowPKFreePassTutorialBefore = false; //本次登入是否已經顯示過PK Free Pass Tutorial
    public bool m_isShowPKFreePassLeftDayBefore = false; //本次登入是否已經顯示過PK Free Pass Start Days

    public List<WorkName> m_LoadingOrder = new List<WorkName>();

    /// <summary>
    /// Resets only the web view, super deal and daily bonus flags; all other shown-before flags
    /// keep their value until set again.
    /// </summary>
    public void ResetWorkOrder()
    {
        m_isShowWebViewBefore = false;           //本次登入是否已經跳出登入公告通知
        m_isShowSuperDealBefore = false;        //本次登入是否已經提示過超值優惠訊息
        m_isShowDailyBonusBefore = false;       //本次登入是否已經顯示過日常獎勵畫面
    }
    
    /// <summary>
    /// Empties the queue, except that BIND_REWARD survives as its only entry when it was queued.
    /// </summary>
    public void ClearOrderList()
    {
        if (m_LoadingOrder.Contains(WorkName.BIND_REWARD))
        {
            m_LoadingOrder.Clear();
            m_LoadingOrder.Add(WorkName.BIND_REWARD);
        }
        else
        {
            m_LoadingOrder.Clear();
        }
    }
}
