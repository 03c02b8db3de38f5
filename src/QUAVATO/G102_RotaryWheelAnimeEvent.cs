/*
 * Relays animation events from the rotary wheel's Animator clips to the game's controllers, which
 * it reaches through G102_GameManager.Instance. Each public method is an event target that does no
 * work of its own. The one exception is OnTimesAnima, which reads m_sSmallRotaryType to choose
 * between switching to the pick game and playing the move effect.
 */
using UnityEngine;

/****************************************************
 * 輪盤動畫事件
 ***************************************************/

namespace QUAVATO
{
    /** @brief <b style="color:blue" >輪盤動畫事件</b> */
    public class G102_RotaryWheelAnimeEvent : MonoBehaviour
    {
        /// <summary>
        /// Starts as "score". NonSerialized keeps the Inspector from overriding it, and a value of
        /// "pick" is used up once by OnTimesAnima.
        /// </summary>
        [System.NonSerialized]
        public string m_sSmallRotaryType = "score";

        /** @brief <b style="color:blue" >獎金提示動畫</b> */
        public void OnPrepareSpinButton()
        {
            G102_GameManager.Instance.BonusGameCtrl.PrepareSpinButton();
        }

        /** @brief <b style="color:blue" >旋轉輪動畫開始</b> */
        public void OnRotarySpinAnimaEnd()
        {
            G102_GameManager.Instance.RotaryWheelCtrl.StartRotation();
        }

        /** @brief <b style="color:blue" >獲獎提示</b> */
        public void OnPrizeAnima()
        {
            G102_GameManager.Instance.BonusGameCtrl.ShowPrizeAnima();
        }

        /** @brief <b style="color:blue" >光框動畫開始</b> */
        public void OnShowWinFrameAnima()
        {
            G102_GameManager.Instance.BonusGameCtrl.ShowWinFrameAnima();
        }

        /** @brief <b style="color:blue" >倍數動畫</b> */
        public void OnTimesAnima()
        {
            float _nextTime = 0;

            // Any value other than "pick" takes the move-effect branch with a delay of 0.
            if (m_sSmallRotaryType == "pick")
            {
                m_sSmallRotaryType = "score";
                G102_GameManager.Instance.BonusGameCtrl.ChangePickGameScene();
            }
            else
            {
                G102_GameManager.Instance.BonusGameCtrl.ShowMoveEffect(true, _nextTime);
            }
        }

        /** @brief <b style="color:blue" >JP輪盤結束</b> */
        public void OnJPRotaryWheelOut()
        {
            G102_GameManager.Instance.BonusGameCtrl.JPRotaryWheelEnd();
        }

        /** @brief <b style="color:blue" >輪盤結束</b> */
        public void OnRotaryWheelOut()
        {
            G102_GameManager.Instance.BonusGameCtrl.RotaryWheelEnd();
        }
    }
}
