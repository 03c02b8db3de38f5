/*
 * Slides a ticket counter into view and plays queued ticket gains one at a time. It slides away
 * once the queue is empty and 3 s have passed. SetTicketText queues gains and calls MoveUp. The
 * slide-up's completion sets isBoarding, which lets Update start dequeuing. Each ShowTicketText
 * clears isShowText when done, so Update can take the next value.
 */
using ValriZo;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class PKTicketBoard : MonoBehaviour
    {
        [SerializeField]
        private RectTransform JumpTicket;

        [SerializeField]
        private RectTransform selfRect;

        [SerializeField]
        private Text JumpTicketValue;

        [SerializeField]
        private Text m_TicketValue;

        private float m_DownVect = -30f;

        private float m_UpVect = 25f;

        private List<int> m_GetValue = new List<int>();

        /// <summary>
        /// Shared tween id for the slide up and the slide down. MoveUp can therefore kill a
        /// slide-down still in progress, and MoveDown does nothing while either slide runs.
        /// </summary>
        private const string m_TicketBoardTweenKey = "TicketBoardTweenKey";

        private bool isBoarding;

        private bool isShowText;

        private float m_WaitTime = 3f;

        private float m_ShowTime;

        /// <summary>
        /// Values left in the queue after the last dequeue, or -1 when none has been dequeued since
        /// the board came down. Only 0 lets Update hide the board.
        /// </summary>
        private int m_count = -1;

        public void MoveUp()
        {
            if (!base.gameObject.activeInHierarchy)
            {
                base.gameObject.SetActive(true);
            }
            m_ShowTime = Time.time;
            if (!isBoarding)
            {
                if (DOTween.IsTweening("TicketBoardTweenKey"))
                {
                    DOTween.Kill("TicketBoardTweenKey");
                }
                m_TicketValue.text = GameClient.Instance.getGameSystem().getMainPlayer().ticket.ToString();
                selfRect.anchoredPosition = new Vector3(0f, m_DownVect, 0f);
                selfRect.DOAnchorPosY(m_UpVect, 0.5f).SetEase(Ease.OutCirc).SetId("TicketBoardTweenKey")
                    .OnComplete(delegate
                {
                    isBoarding = true;
                });
            }
        }

        public void MoveDown()
        {
            if (!DOTween.IsTweening("TicketBoardTweenKey"))
            {
                selfRect.DOAnchorPosY(m_DownVect, 0.5f).SetEase(Ease.Linear).OnComplete(delegate
                {
                    base.gameObject.SetActive(false);
                })
                    .SetId("TicketBoardTweenKey");
            }
        }

        public void SetTicketText(int _value)
        {
            if (!isBoarding)
            {
                MoveUp();
            }
            m_GetValue.Add(_value);
            // Shows the total before the queued value is added. The main player's ticket total
            // changes only later, in ShowTicketText.
            m_TicketValue.text = GameClient.Instance.getGameSystem().getMainPlayer().ticket.ToString();
        }

        private void ShowTicketText(int _value)
        {
            isShowText = true;
            if (!JumpTicket.gameObject.activeInHierarchy)
            {
                JumpTicket.gameObject.SetActive(true);
            }
            GameClient.Instance.getGameSystem().getMainPlayer().ticket += _value;
            JumpTicketValue.text = "+" + _value;
            m_TicketValue.text = GameClient.Instance.getGameSystem().getMainPlayer().ticket.ToString();
            selfRect.transform.localScale = Vector3.one * 1.05f;
            m_TicketValue.transform.localScale = Vector3.one * 1.45f;
            selfRect.transform.DOScale(1f, 0.2f);
            m_TicketValue.transform.DOScale(1f, 0.2f);
            JumpTicket.anchoredPosition = new Vector3(-22f, 40f, 0f);
            JumpTicket.DOAnchorPosY(75f, 0.5f).SetEase(Ease.Linear).OnComplete(delegate
            {
                JumpTicket.gameObject.SetActive(false);
                m_ShowTime = Time.time;
                isShowText = false;
            });
        }

        private void Update()
        {
            if (isBoarding)
            {
                if (m_GetValue.Count > 0 && !isShowText)
                {
                    ShowTicketText(m_GetValue[0]);
                    m_GetValue.RemoveAt(0);
                    m_count = m_GetValue.Count;
                }
                else if (m_count == 0 && !isShowText && Time.time - m_ShowTime > m_WaitTime)
                {
                    m_count = -1;
                    MoveDown();
                    // Cleared at once, while the slide-down still plays. A new gain then calls
                    // MoveUp, which kills that slide and brings the board back.
                    isBoarding = false;
                }
            }
        }
    }
}
