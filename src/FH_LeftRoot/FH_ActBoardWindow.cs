/*
 * Popup that lists activity-board items. SetData blocks input behind the loading screen, spawns
 * one item per entry under the grid, and counts the items' finish callbacks. When every item has
 * reported, the failed ones are hidden, the grid is repositioned and the block is lifted.
 * Scrolling is disabled when fewer than m_iLimit pictures loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Networking;

namespace FH_LeftRoot
{
    public class FH_ActBoardWindow : PopUpMessageBase
    {
        [SerializeField]
        private GameObject m_InfoItemPrefab = null;

        [SerializeField]
        private UIScrollView m_ScrollView = null;

        [SerializeField]
        private UIGrid m_Grid = null;

        /// <summary>
        /// Minimum number of loaded pictures needed to keep scrolling on; with the default of 4,
        /// three successes leave the view fixed.
        /// </summary>
        [SerializeField]
        private int m_iLimit = 4;
        private int m_iDataNum = 0;
        private int m_iFinishNum = 0;
        private int m_iSuccessNum = 0;

        private System.Action m_CloseEvent;

        private void InitSet()
        {
            ShowLoadingScreenBlock(true);
            SortPanelDepth();
            StartSound();
        }

        public void SetData(List<WebViewData> _WebDataList, System.Action _CloseEvent)
        {
            InitSet();

            m_CloseEvent = _CloseEvent;
            m_iDataNum = _WebDataList.Count;

            for (int i = 0; i < _WebDataList.Count; ++i)
            {
                // The prefab may be inactive, so each copy is activated before Init starts its
                // polling.
                FH_ActBoardItem _infoItem = Instantiate(m_InfoItemPrefab).GetComponent<FH_ActBoardItem>();

                _infoItem.transform.parent = m_Grid.transform;
                _infoItem.transform.localPosition = Vector3.zero;
                _infoItem.transform.localScale = Vector3.one;
                _infoItem.gameObject.SetActive(true);

                _infoItem.Init(_WebDataList[i], ItemFinish);
            }

            // An empty list produces no callbacks, so the loading block is lifted here; otherwise
            // ItemFinish lifts it.
            if (m_iDataNum == 0)
            {
                m_ScrollView.enabled = false;
                ShowLoadingScreenBlock(false);
            }
        }

        private void ItemFinish(FH_ActBoardItem _FinishItem, bool _bSuccess)
        {
            m_iFinishNum += 1;

            if (_bSuccess == true)
            {
                m_iSuccessNum += 1;
            }
            else if (_bSuccess == false)
            {
                // Failed items are hidden before the grid is repositioned below.
                _FinishItem.gameObject.SetActive(false);
            }

            // This relies on each item reporting exactly once; the count is compared with the
            // number of entries passed to SetData.
            if (m_iFinishNum == m_iDataNum)
            {
                if (m_iSuccessNum < m_iLimit)
                { 
                    m_ScrollView.enabled = false;
                }

                m_Grid.Reposition();
                ShowLoadingScreenBlock(false);
            }
        }

        /// <summary>
        /// The caller's close callback runs before the base popup handles the close.
        /// </summary>
        public void ClickXBtn()
        {
            if (m_CloseEvent != null)
            {
                m_CloseEvent();
            }

            ClickXButton(null);
        }
    }
}
