/*
 * Runs a swipeable multi-page info board. Init stores an optional odds table (int or float
 * arrays), then activates and initializes each direct child page and hands the table to the odds
 * pages. It also registers a drag listener on the required EventTrigger. A horizontal drag hides
 * the current page, shows its neighbor and moves the page indicator, and a 0.25 second coroutine
 * then clears a lock so one gesture cannot skip several pages. Show returns to the first page each
 * time the board opens, and the close button plays a click and raises Event_CloseClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;

namespace QUAVATO
{
    
    [RequireComponent(typeof(EventTrigger))]
    public class UGUI_GameInfoBoard : MonoBehaviour
    {
        /// <summary>
        /// Raised by OnCloseClick; UGUI_InfoController subscribes here to hide the board.
        /// </summary>
        public Action Event_CloseClick;

        [SerializeField]
        private UGUI_PageBallCtrl m_Indicator;
        [SerializeField]
        private GameObject m_ContentBoard;

        /// <summary>
        /// Index into m_PageList of the page now shown; ChangePage keeps it in step with the
        /// indicator.
        /// </summary>
        private int m_PageIndex;
        private int m_PageMax;
        /// <summary>
        /// True from a page change until _DoWait finishes; OnDrag ignores drag events while it is
        /// set.
        /// </summary>
        private bool m_IsChangePage;

        /// <summary>
        /// Collected in Init from every UGUI_GameInfoPage under the content board, inactive ones
        /// included, in hierarchy order.
        /// </summary>
        private UGUI_GameInfoPage[] m_PageList;
        private Coroutine m_WaitContinueDrag;        
        /// <summary>
        /// Each Init overload sets one of these; if both are set, ResetInfoBoard uses the int
        /// table.
        /// </summary>
        private Dictionary<int, int[]> m_iOddsDic;
        private Dictionary<int, float[]> m_fOddsDic;

        private void OnDestroy()
        {
            if (m_WaitContinueDrag != null) 
            {
                StopCoroutine(m_WaitContinueDrag);
            }
        }

        /// <summary>
        /// Null is the default, so Init() works with no table. Each call adds another drag entry to
        /// the EventTrigger.
        /// </summary>
        public void Init(Dictionary<int, int[]> OddsDic = null)
        {
            // Stored before ResetInfoBoard because that method reads it when filling odds pages.
            m_iOddsDic = OddsDic;

            ResetInfoBoard();

            EventTrigger trigger = GetComponent<EventTrigger>();
            EventTrigger.Entry drag_entry = new EventTrigger.Entry();
            drag_entry.eventID = EventTriggerType.Drag;
            drag_entry.callback.AddListener((data) => { OnDrag((PointerEventData)data); });
            trigger.triggers.Add(drag_entry);

            m_PageList = m_ContentBoard.GetComponentsInChildren<UGUI_GameInfoPage>(true);
            m_PageMax = m_PageList.Length;
            m_Indicator.Init(m_PageMax);
            // Page 0 must exist; an empty content board makes this index throw.
            m_PageList[0].Show();
            m_IsChangePage = false;
            m_PageIndex = 0;
        }

        public void Init(Dictionary<int, float[]> OddsDic)
        {
            m_fOddsDic = OddsDic;

            ResetInfoBoard();

            EventTrigger trigger = GetComponent<EventTrigger>();
            EventTrigger.Entry drag_entry = new EventTrigger.Entry();
            drag_entry.eventID = EventTriggerType.Drag;
            drag_entry.callback.AddListener((data) => { OnDrag((PointerEventData)data); });
            trigger.triggers.Add(drag_entry);

            m_PageList = m_ContentBoard.GetComponentsInChildren<UGUI_GameInfoPage>(true);
            m_PageMax = m_PageList.Length;
            m_Indicator.Init(m_PageMax);
            m_PageList[0].Show();
            m_IsChangePage = false;
            m_PageIndex = 0;
        }

        public void Show()
        {
            gameObject.SetActive(true);
            // Hides the page left open last time before showing page 0. When the index is already
            // 0, the same page is hidden and then shown again.
            m_PageList[m_PageIndex].Hide();
            m_PageList[0].Show();
            m_IsChangePage = false;
            m_PageIndex = 0;

            // Moves the indicator back to ball 0 only when it is elsewhere, using its own current
            // page as the source.
            if (m_Indicator.iNowPage != 0)
            {
                m_Indicator.ChangePage(m_Indicator.iNowPage, 0);
            }
        }

        private void ResetInfoBoard()
        {

            // Visits only direct children, and each must carry UGUI_GameInfoPage or infoPage is
            // null here.
            foreach (Transform item in m_ContentBoard.transform)
            {
                item.gameObject.SetActive(true);
                UGUI_GameInfoPage infoPage = item.GetComponent<UGUI_GameInfoPage>();
                infoPage.Init();

                if (infoPage.PageType == UGUI_GameInfoPage.PageTypeList.ODDS)
                {
                    if (m_iOddsDic != null)
                    {
                        infoPage.SetOdds(m_iOddsDic);
                    }
                    else if (m_fOddsDic != null)
                    {
                        infoPage.SetOdds(m_fOddsDic);
                    }
                }
            }
        }

        private void ChangePage(float Delta)
        {
            // A negative x delta (drag left) goes to the next page and a positive one to the
            // previous; exactly 0 does nothing. Example: with 3 pages at index 2, a left drag
            // fails the bound check and nothing changes.
            bool isNext = (Delta < 0);
            if (isNext && m_PageIndex < m_PageMax - 1)
            {
                m_IsChangePage = true;
                m_Indicator.ChangePage(m_PageIndex, m_PageIndex + 1);
                m_PageList[m_PageIndex].Hide();
                m_PageList[m_PageIndex + 1].Show();
                ++m_PageIndex;
                WaitContinueDrag();
            }
            else if (Delta > 0 && m_PageIndex > 0)
            {
                m_IsChangePage = true;
                m_Indicator.ChangePage(m_PageIndex, m_PageIndex - 1);
                m_PageList[m_PageIndex].Hide();
                m_PageList[m_PageIndex - 1].Show();
                --m_PageIndex;
                WaitContinueDrag();
            }
        }

        private void WaitContinueDrag() 
        {
            // The coroutine handle is kept so OnDestroy can stop it.
            m_WaitContinueDrag = StartCoroutine(_DoWait());
        }

        private IEnumerator _DoWait() 
        {
            // WaitForSeconds uses scaled time, so a timeScale of 0 keeps page changes locked.
            yield return new WaitForSeconds(0.25f);
            m_IsChangePage = false;
        }

		/// <summary>
		/// Returns the int odds for a symbol ID, or null when the int table is unset. An ID missing
		/// from the table throws KeyNotFoundException.
		/// </summary>
		public int[] GetTargetOdds(int SymID)
		{
            if (m_iOddsDic != null)
            {
				return m_iOddsDic[SymID];
			}
            else 
            {
                return null;
            }
		}

        /// <summary>
        /// Called for each drag event by the entry registered in Init; only the x delta is used.
        /// </summary>
        public void OnDrag(PointerEventData _data)
        {
            if (m_IsChangePage) {
                return;
            }

            ChangePage(_data.delta.x);
        }

        public void OnPress(System.Object sender, EventArgs e)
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
                Event_CloseClick();
            }
        }

    }
}
