/*
 * Fills the dragon-boat event page from JSON data and keeps it refreshing. Launch maps
 * event_end_time to the countdown, accumulated_coin to the animated total, my_group to the team
 * symbol's sprite index and sent_time_gap to the refresh interval. Launch runs from Root, ResetUI,
 * RootTesting and DragonBoatCtrl's OnGetDragonBoatData event, which Start subscribes to and
 * OnDestroy removes. Each Launch restarts a one-shot coroutine that requests new data after
 * m_iRefreshTime seconds, and the end of the countdown also requests data.
 */
using Ark;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolleZa
{
    /// <summary>
    /// 龍舟比賽首頁  EventSystem_DragonBoatMainPage
    /// </summary>
    public class EventSystem_DragonBoatMainPage : EventSystemPageBase
    {
        [SerializeField] private CountDownTimer m_CountDownTimer;           //倒數讀秒
        [SerializeField] private NumberAnimationCurve m_TeamAccumulatedReward;   //我的隊伍的收集獎勵累積
        [SerializeField] private NGUISpriteChange m_MyTeamSymbolSpriteChange;  //我的隊伍的標誌

        /// <summary>
        /// 定期刷新用Coroutine
        /// </summary>
        private Coroutine m_RefreshTimeCoroutine;

        /// <summary>
        /// 刷新時間要多久才修改為後端時間「秒」
        /// </summary>
        public int m_iRefreshTime = 30;


        public void RootTesting(JSON _JsData)
        {
            Launch(_JsData);
        }
        public override void Start()
        {
            base.Start();
            // Without the matching Unregister in OnDestroy, the controller's event would keep
            // calling Launch on a destroyed page.
            Register();
        }
        public override void Clean()
        {
            base.Clean();
        }
        public override void Root(JSON _JsData, EventSystemMessageWindow _EventSystemMessageWindow)
        {
            base.Root(_JsData, _EventSystemMessageWindow);

            // Launch runs before m_OnSetUIFinish here, so the UI is filled by the time completion
            // is reported.
            Launch(_JsData);

            //UI 資料設定完成
            if (null != m_OnSetUIFinish)
            {
                m_OnSetUIFinish();
            }
        }
        public override void ResetUI(JSON _JsData)
        {
            base.ResetUI(_JsData);

            //UI 資料設定完成
            if (null != m_OnSetUIFinish)
            {
                m_OnSetUIFinish();
            }

            // Unlike Root, the completion callback fires before Launch refreshes the UI.
            Launch(_JsData);
        }
        public override void OnExtraMessage(JSON _JsData)
        {
            base.OnExtraMessage(_JsData);
        }
        public override void UnregisterAction()
        {
            //UI On Destroy
            if (m_CountDownTimer != null)
            {
                // Only the countdown callback is removed here; the data event subscription stays
                // until OnDestroy.
                m_CountDownTimer.CleanCallback(OnCountDownOverCallback);
            }
        }
        /// <summary>
        /// 觀看比賽按鈕
        /// </summary>
        public void ClickViewTheRaceBtn()
        {
            PopUpMessageCtrl.ShowGroupCompetitionMessage(PopUpMessageCtrl.SocialPanelMessageType.DRAGONBOAT_RACING_MESSAGE, null, true);
        }

        /// <summary>
        /// 註冊
        /// </summary>
        void Register()
        {
            DragonBoatCtrl._Instance.OnGetDragonBoatData += Launch;
        }
        /// <summary>
        /// 取消註冊
        /// </summary>
        void Unregister()
        {
            DragonBoatCtrl._Instance.OnGetDragonBoatData -= Launch;
        }
        /// <summary>
        /// 收到資料時執行
        /// </summary>
        /// <param name="_jsData"></param>
        void Launch(JSON _jsData)
        {
            //龍舟活動倒數
            var DragonBoatCountDownTime = _jsData.ToDouble("event_end_time");
            // A non-positive end time leaves the countdown as it was.
            if (DragonBoatCountDownTime > 0)
            {
                SetCountDownTimer(DragonBoatCountDownTime);
            }

            //Total累積量
            var TeamAccumulatedReward = _jsData.ToDouble("accumulated_coin");
            m_TeamAccumulatedReward.Play(TeamAccumulatedReward);

            //用戶選擇的顏色，需要送索引
            var MyGroupIndex = _jsData.ToInt("my_group");
            m_MyTeamSymbolSpriteChange.ChangeSprite(MyGroupIndex);

            //下次定期更新的時間間隔(秒)「sent_time_gap」
            var RefreshTimeGap = _jsData.ToInt("sent_time_gap");
            // A gap of zero or less keeps the previous interval, e.g. after a gap of 45 a later 0
            // still waits 45 seconds.
            if (RefreshTimeGap > 0)
            {
                m_iRefreshTime = RefreshTimeGap;
            }

            //定期刷新時間
            if (m_RefreshTimeCoroutine != null)
            {
                // Stopping the pending refresh keeps at most one scheduled request, and each
                // Launch pushes it back by a full interval.
                StopCoroutine(m_RefreshTimeCoroutine);
            }
            m_RefreshTimeCoroutine = StartCoroutine(RefreshDataAuto());
        }
        /// <summary>
        /// 更新畫面所有資訊
        /// </summary>
        /// <returns></returns>
        IEnumerator RefreshDataAuto()
        {
            yield return new WaitForSeconds(m_iRefreshTime);
            // This coroutine does not reschedule itself; the next wait starts only when Launch
            // runs again.
            DragonBoatCtrl._Instance.SendGetDragonBoatData();
        }
        /// <summary>
        /// 設定倒數計時
        /// </summary>
        private void SetCountDownTimer(double _dCountDownTime)
        {
            if (null != m_CountDownTimer)
            {
                m_CountDownTimer.CleanCallback(OnCountDownOverCallback);
            }
            m_CountDownTimer.gameObject.SetActive(true);
            // Each call points the timer at the new end time with the same callback and then
            // restarts counting.
            m_CountDownTimer.SetCountDownTime(_dCountDownTime, OnCountDownOverCallback);
            m_CountDownTimer.StartCounting();
        }
        /// <summary>
        /// 倒數計時結束事件
        /// </summary>
        private void OnCountDownOverCallback()
        {
            DragonBoatCtrl._Instance.SendGetDragonBoatData();
        }
        void OnDestroy()
        {
            Unregister();
        }
    }
}
