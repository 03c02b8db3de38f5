/*
 * Shows an award amount on a plain text and its glowing copy, and lets an animation event hand the
 * shown text to a callback supplied by the caller. SetValue formats the amount with
 * SlotBaseFunc.ScoreAbbr, SetCallBack stores the single callback, and OnDestroy drops it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// 得獎盤文字控制
    /// </summary>
    public class G103_BombAwardCtrl : MonoBehaviour
    {
        /// <summary>
        /// 一般文字
        /// </summary>
        [SerializeField] private Text m_MainText;

        /// <summary>
        /// 發亮的文字
        /// </summary>
        [SerializeField] private Text m_LightText;

        /// <summary>
        /// 動畫中需要要求下一階段要飛行的文字物件
        /// </summary>
        private System.Action<string> Event_CanFlyText;

        /// <summary>
        /// 銷毀時清除回調
        /// </summary>
        private void OnDestroy()
        {
            Event_CanFlyText = null;
        }

        /// <summary>
        /// 設定值
        /// </summary>
        public void SetValue(long Value)
        {
            string _ScoreString = SlotBaseFunc.ScoreAbbr(Value, 1);
            m_MainText.text = _ScoreString;
            m_LightText.text = _ScoreString;
        }

        /// <summary>
        /// 設定回調，Call 點是動畫中
        /// </summary>
        public void SetCallBack(System.Action<string> OnNeedFlyTextEvent)
        {
            // Replaces any earlier callback. Passing null stops AnimCallCanFlyText from calling
            // out.
            Event_CanFlyText = OnNeedFlyTextEvent;
        }

        /// <summary>
        /// 動畫呼叫的call回方法
        /// </summary>
        public void AnimCallCanFlyText()
        {
            if (Event_CanFlyText != null)
            {
                // Without a main text the callback still runs, with an empty string.
                if (m_MainText != null)
                {
                    Event_CanFlyText(m_MainText.text);
                }
                else
                {
                    Event_CanFlyText(string.Empty);
                }
            }
        }
    }
}
