/*
 * Provides parameterless public hooks for a board and jackpot presentation. Each hook plays a
 * named sound, sets a trigger or state on m_Animator, calls the m_JPandCurtain feature object, or
 * raises Event_BoardShowEnd or Event_BoardExitEnd for subscribers. The class keeps no state beyond
 * these references.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    /// <summary>
    /// 描述SG Board開啟動畫關閉事件以及JP金額滾動事件
    /// </summary>
    public class G75_AnimtionEvent : MonoBehaviour
    {
        /// <summary>Board退場動畫結束事件。</summary>
        public Action Event_BoardExitEnd;
        /// <summary>Board入場動畫結束事件。</summary>
        public Action Event_BoardShowEnd;
        /// <summary>JP表演物件。</summary>
        public G75_JPandCurtainFeature m_JPandCurtain;


        /// <summary>
        /// Optional: every use checks it for null, so when it is unassigned the hooks skip only the
        /// animator step.
        /// </summary>
        public Animator m_Animator;

        /// <summary>關閉自己GameObject。</summary>
        public void CloseSelf()
        {
            // Only deactivates the object; nothing here turns it back on.
            gameObject.SetActive(false);
        }
        /// <summary>Board入場
        /// <para>SE: sg_board_disappear</para>
        /// </summary>
        public void ZoomInBoard()
        {
            SlotAudioManager.Instance.PlayOnce("sg_board_disappear");
        }
        /// <summary>BoardAmin結束。</summary>
        public void BoardShowEndEvent()
        {
            // The null check covers the case with no subscriber.
            if (Event_BoardShowEnd != null) { Event_BoardShowEnd(); }
        }
        /// <summary>BoardExitAmin結束。</summary>
        public void BoardExitEndEvent()
        {
            if (Event_BoardExitEnd != null) { Event_BoardExitEnd(); }
        }
        /// <summary>光開始。</summary>
        public void BgLightShow()
        {
            if (m_Animator != null)
            {
                m_Animator.SetTrigger("BgLight");
            }
        }

        /// <summary>背景閃開始。</summary>
        public void BgShineShow()
        {
            if (m_Animator != null)
            {
                m_Animator.SetTrigger("BgShine");
            }
            if (m_JPandCurtain != null)
            {
                m_JPandCurtain.AshColor();
            }
        }

        /// <summary>背景閃出現。
        /// <para>SE: bingo_alarm</para>
        /// <para>SE: jp_bg_glow</para>
        /// </summary>
        public void BgGlowShow()
        {
            // Waits 1.5 s with DOTween, then plays the alarm and passes PlayOnce a callback. That
            // callback sets the BgGlow trigger and plays the glow sound, and it checks the
            // animator when it runs rather than when it is scheduled.
            DOVirtual.DelayedCall(1.5f, () =>
            {
                SlotAudioManager.Instance.PlayOnce("bingo_alarm", () =>
                {
                    if (m_Animator != null)
                    {
                        m_Animator.SetTrigger("BgGlow");
                    }
                    SlotAudioManager.Instance.PlayOnce("jp_bg_glow");
                });                
            });            
        }


        /// <summary>寶石ANI撥放。</summary>
        public void GemAniWinLoop()
        {
            if (m_JPandCurtain != null)
            {
                m_JPandCurtain.GemListLoop();
            }
        }

        /// <summary>寶石消失。</summary>
        public void GemDisappear()
        {
            if (m_JPandCurtain != null)
            {
                m_JPandCurtain.GemListClear();
            }
        }

        /// <summary>粒子效果。</summary>
        public void ShowJPEffect()
        {
            if (m_JPandCurtain != null)
            {
                m_JPandCurtain.JpShowJPEffect();
            }
        }

        /// <summary>JP星星移動使用SE。
        /// <para>SE: wuzetian_jp_rubyeff_2</para>
        /// </summary>
        public void ShowStarMove()
        {
            SlotAudioManager.Instance.PlayOnce("wuzetian_jp_rubyeff_2");
        }

        /// <summary>JP星星移動上SE。
        /// <para>SE: wuzetian_jp_rubyeff_3</para>
        /// </summary>
        public void ShowStarMoveUp()
        {
            SlotAudioManager.Instance.PlayOnce("wuzetian_jp_rubyeff_3");
        }

        /// <summary>JP文字上移。</summary>
        public void JPWordMove()
        {
            if (m_JPandCurtain != null)
            {
                // Chooses the text-count state on animator layer 2 by win type; any type other
                // than GRAND or MAJOR uses the third state. The word-move sound plays whenever
                // m_JPandCurtain is set, even without an animator.
                if (m_JPandCurtain.m_WinType == G75_JPandCurtainFeature.JP_WIN_TYPE.GRAND)
                {
                    if (m_Animator != null)
                    {
                        m_Animator.Play("JP1TextCount", 2);
                    }
                }
                else if (m_JPandCurtain.m_WinType == G75_JPandCurtainFeature.JP_WIN_TYPE.MAJOR)
                {
                    if (m_Animator != null)
                    {
                        m_Animator.Play("JP2TextCount", 2);
                    }
                }
                else
                {
                    if (m_Animator != null)
                    {
                        m_Animator.Play("JP3TextCount", 2);
                    }
                }
                SlotAudioManager.Instance.PlayOnce("jp_word_move");
            }
        }

        /// <summary>Player框Effect音效撥放。
        /// <para>SE: wuzetian_jp_boardeffect_grand</para>
        /// <para>SE: wuzetian_jp_boardeffect_minor</para>
        /// <para>SE: wuzetian_jp_boardeffect_major</para>
        /// </summary>
        public void PlayerBoardeffectSound()
        {
            // Uses the same three-way split as JPWordMove: GRAND, MAJOR, and any other type gets
            // the minor sound.
            if (m_JPandCurtain.m_WinType == G75_JPandCurtainFeature.JP_WIN_TYPE.GRAND)
            {
                SlotAudioManager.Instance.PlayOnce("wuzetian_jp_boardeffect_grand");
            }
            else if (m_JPandCurtain.m_WinType == G75_JPandCurtainFeature.JP_WIN_TYPE.MAJOR)
            {
                SlotAudioManager.Instance.PlayOnce("wuzetian_jp_boardeffect_major");
            }
            else
            {
                SlotAudioManager.Instance.PlayOnce("wuzetian_jp_boardeffect_minor");
            }
        }
    }
}
