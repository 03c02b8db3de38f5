/*
 * Builds a declared-score board that pays the final amount into the player's UI. Init creates the
 * board's lists and finds the animator and text, or adds the animation-event component if none
 * exists. It then wires two animation-center events and the animation-end event a single time.
 * When hiding ends, HideFinished credits the coins once, then either notifies a listener or
 * deactivates the board, and resets it.
 */
using ALLAVEX;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace JallaNia
{
    /// <summary>
    /// 玩家宝石宣告板
    /// </summary>
    public class GemFishDeclareBoard : PlayerDeclaredBoard
    {
        protected override void Init()
        {
            m_UpdateDataList = new List<PlayerDeclaredBoard.DeclaredBoardUpdateData>();
            m_DieFishIdList = new List<int>();

            if (m_Animator == null)
                m_Animator = GetComponentInChildren<Animator>();
            if (m_MoneyText == null)
                m_MoneyText = GetComponentInChildren<Text>();

            m_AniEvents = GetComponentInChildren<AnimationEvents>();

            if (m_AniEvents == null)
                m_AniEvents = gameObject.AddComponent<AnimationEvents>();

            //判斷是否已加入事件
            if (!m_IsAddEventInAnimation)
            {
                // These two entries are added first so that indexes 0 and 1 exist below. The flag
                // keeps a repeated Init from stacking duplicate listeners.
                m_AniEvents.AnimationCenter.Add(new UnityEngine.Events.UnityEvent());
                m_AniEvents.AnimationCenter.Add(new UnityEngine.Events.UnityEvent());
                m_AniEvents.AnimationCenter[0].AddListener(OnSmallizeStart);
                m_AniEvents.AnimationCenter[1].AddListener(OnStartCounter);
                m_AniEvents.AnimationEnd.AddListener(HideFinished);

                m_IsAddEventInAnimation = true;
            }
        }

        protected override void HideFinished()
        {
            // The flag stops a second payout if HideFinished runs again before Reset. A final
            // amount of zero or less only sets the flag.
            if (!m_IsGivePlayerCoin && PlayerUIManager.Instance != null)
            {
                //將最終的分數加與玩家
                if (m_FinalCoin > 0)
                {
                    PlayerUIManager.Instance.AddPlayerGen(m_SeatID, (int)m_FinalCoin, 0.5f, true);
                }
                m_IsGivePlayerCoin = true;
            }

            // A hide tween that is still running is stopped before the board is released.
            if (m_HideTween != null && DG.Tweening.DOTween.IsTweening(m_HideTween))
                DG.Tweening.DOTween.Kill(m_HideTween, false);
            //Event
            if (Event_HideFinished != null)
                Event_HideFinished(this);
            else
                gameObject.SetActive(false);

            Reset();
        }
    }
}
