/*
 * Relays parameterless calls to Action fields that other components subscribe to, invoking each
 * only when a handler is set. The retrigger relay is gated so it fires once per arming.
 */
using System;
using UnityEngine;
using QUAVATO;

namespace QUAVATO
{
	public class G90_AnimEvent : MonoBehaviour
	{
        public Action Event_AnimeEnd            ;   // 動畫播放完了
        public Action Event_StartGrowWheel      ;   // 輪轉盤要開始變大動作
        public Action Event_JpCoinReady         ;   // JP金幣飛出過關鍵
        public Action Event_AwardBoardAppear    ;   // 奬勵明細版會出現鍵
        public Action Event_FGRetrigger         ;   // Free Game 飛星星回去
        /// <summary>
        /// Armed by ActiveRetrigger and cleared by FGRetrigger, so Event_FGRetrigger fires at most
        /// once per arming. Calls before the next arming do nothing.
        /// </summary>
        bool          m_bCanFlyRetrigger        ;   // 判斷能不能呼叫 Call 飛星星

        // Close 自己
        public void CloseSelf()
        {
            // The object is deactivated before Event_AnimeEnd runs, so handlers find it already
            // inactive.
            gameObject.SetActive(false);
            if(Event_AnimeEnd != null)
            {
                Event_AnimeEnd();
            }
        }
        // 大獎明細
        public void WhenAwardBoardAppear()
        {
            if(Event_AwardBoardAppear != null)
            {
                Event_AwardBoardAppear();
            }
        }
        // 輪盤大小變化
        public void GrowWheel()
        {
            if(Event_StartGrowWheel != null)
            {
                Event_StartGrowWheel();
            }
        }
        // 光球飛出去開關
        public void JpFlyCoinEnd()
        {
            if(Event_JpCoinReady != null)
            {
                Event_JpCoinReady();
            }
        }
        // 光球飛來過關鍵
        public void PlayCoinReady()
        {
        }
        // FreeGame Retrigger 活動演出效果要有音樂播放
        public void PlayRetriggerCloseSound()
        {
            SlotAudioManager.Instance.PlayOnce("fg_retrigger_close", null, true);
        }
        // 開關鍵由動畫觸發
        public void ActiveRetrigger()
        {
            m_bCanFlyRetrigger = true;
        }
        // 飛星星回去過關鍵
        public void FGRetrigger()
        {
            if(m_bCanFlyRetrigger)
            {
                m_bCanFlyRetrigger = false;
                if(Event_FGRetrigger != null)
                {
                    Event_FGRetrigger();
                }
            }
        }
	}
}
