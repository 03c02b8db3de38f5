/*
 * A paged help board for the game. Init pushes the odds dictionary to the ODDS pages, registers
 * drag handlers, collects the pages and sizes the indicator dots. A horizontal drag moves one page
 * and then blocks further drags for 0.25 s. Show reopens the board on page 0, and the close button
 * plays a click sound and raises Event_CloseClick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class GameInfoBoard : MonoBehaviour
    {
        #region Event
        public Action Event_CloseClick;
        #endregion

        [SerializeField]
        PageBallCtrl m_Indicator;

        [SerializeField]
        GameObject m_DragBoard;

        [SerializeField]
        GameObject m_ContentBoard;

        #region 操作相關
        int m_PageIndex;

        int m_PageMax;

        /// <summary>
        /// True for 0.25 s after a page change; OnDrag ignores input meanwhile, so one swipe turns
        /// only one page.
        /// </summary>
        bool m_IsChangePage;

        /// <summary>
        /// Pages in hierarchy order, inactive ones included; m_PageIndex indexes this array.
        /// </summary>
        GameInfoPage[] m_PageList;

        Coroutine m_WaitContinueDrag;
        #endregion

        //SivType and Odds
        Dictionary<int, int[]> m_OddsDic;

        #region Unity Event
        private void OnDestroy()
        {
            if(m_WaitContinueDrag != null)
                StopCoroutine(m_WaitContinueDrag);
        }
        #endregion

        public void Init(Dictionary<int, int[]> OddsDic = null)
        {
            // Must be stored before ResetInfoBoard, which hands it to the ODDS pages.
            m_OddsDic = OddsDic;

            ResetInfoBoard();

            UIDragEventSender.AddTo(m_DragBoard, OnDrag, OnPress);

            m_PageList = m_ContentBoard.GetComponentsInChildren<GameInfoPage>(true);
            m_PageMax = m_PageList.Length;
            m_Indicator.Init(m_PageMax);

            // Needs at least one page; the page index and the indicator both start at 0.
            m_PageList[0].Show();
            m_IsChangePage = false;
            m_PageIndex = 0;
        }

        public void Show()
        {
            gameObject.SetActive(true);

            // Example: if the board was left on page 2, page 2 is hidden, page 0 is shown, and the
            // indicator moves from 2 to 0.
            m_PageList[m_PageIndex].Hide();
            m_PageList[0].Show();

            m_IsChangePage = false;
            m_PageIndex = 0;

            if (m_Indicator.iNowPage != 0)
            {
                m_Indicator.ChangePage(m_Indicator.iNowPage, 0);
            }
        }

        void ResetInfoBoard()
        {
            // Every direct child must carry a GameInfoPage. Each child is activated before its
            // Init, which then hides every page except the first sibling.
            foreach (Transform trans in m_ContentBoard.transform)
            {
                trans.gameObject.SetActive(true);
                var page = trans.GetComponent<GameInfoPage>();
                page.Init();

                if (page.PageType == GameInfoPage.PageTypeList.ODDS)
                {
                    page.SetOdds(m_OddsDic);
                }
            }   
        }

        void ChangePage(float Delta)
        {
            // A negative x (leftward drag) goes to the next page and a positive one to the
            // previous page; a delta of 0 or a move past either end does nothing. Example: with 3
            // pages on index 1, delta -8 goes to index 2, and a further -8 is ignored.
            bool IsNext = Delta < 0;

            if (IsNext && m_PageIndex < m_PageMax - 1)
            {
                m_IsChangePage = true;
                m_Indicator.ChangePage(m_PageIndex, m_PageIndex + 1);

                m_PageList[m_PageIndex].Hide();
                m_PageList[m_PageIndex + 1].Show();

                m_PageIndex++;

                WaitContinueDrag();
            }
            else if (Delta > 0 && m_PageIndex > 0)
            {
                m_IsChangePage = true;
                m_Indicator.ChangePage(m_PageIndex, m_PageIndex - 1);

                m_PageList[m_PageIndex].Hide();
                m_PageList[m_PageIndex - 1].Show();

                m_PageIndex--;

                WaitContinueDrag();
            }
        }

        void WaitContinueDrag()
        {
            m_WaitContinueDrag = StartCoroutine(_DoWait());
        }

        IEnumerator _DoWait()
        {
            yield return new WaitForSeconds(0.25f);
            m_IsChangePage = false;
        }

        public int[] GetTargetOdds(int SymID)
        {
            // A SymID missing from the dictionary throws KeyNotFoundException; null means only
            // that no dictionary was given.
            if (m_OddsDic != null)
                return m_OddsDic[SymID];
            return null;
        }

        #region UI Event
        public void OnDrag(object sender, System.EventArgs e)
        {
            if(m_IsChangePage)
            {
                return;
            }

            // e must be an OnDragArgs; any other type leaves eventArgs null.
            UIDragEventSender.OnDragArgs eventArgs = e as UIDragEventSender.OnDragArgs;

            ChangePage(eventArgs.delta.x);
        }

        public void OnPress(object sender, System.EventArgs e)
        {

        }

        public void OnCloseClick()
        {
            if (SlotAudioManager.Instance != null)
            {
                SlotAudioManager.Instance.PlayOnce("buttonClick", null, true);
            }

            if (Event_CloseClick != null)
            {
                Event_CloseClick.Invoke();
            }
        }
        #endregion
    }
}
