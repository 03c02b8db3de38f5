/*
 * Fills a prize window from the "prize_ary" numbers in the window data. After an ascending sort,
 * the largest value goes to the final-round label, and every other value gets one item from the
 * prefab, parented under the grid. Items stay in m_PrizeItemList while the window is open. On
 * close they are all destroyed and the list is emptied, so each open rebuilds the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PKTournament {
    public class PKTourMsgRoomPrizeInfo : PKTourMsgBase {

        public UILabel m_FinalRoundPrizeLabel;
        public GameObject m_RoundPrizeItemPrefab;
        public GameObject m_RoundPrizeGridObj;
        UIGrid m_Grid;
        public UIScrollView m_RoundPrizeScrollView;

        public Transform m_finalCoinTrans;
        public Transform m_finalNumTrans;

        public List<GameObject> m_PrizeItemList = new List<GameObject>();

        public override void OnOpenWindowEvent() {
            base.OnOpenWindowEvent();
            m_Grid = m_RoundPrizeGridObj.GetComponent<UIGrid>();

            double[] prize_ary = m_data.ToArray<double>("prize_ary");

            Array.Sort(prize_ary);

            m_FinalRoundPrizeLabel.text = string.Format("{0:N0}", prize_ary[prize_ary.Length - 1]);

            // Tops the pool up to Length - 1 items. With 5 prizes and 1 pooled item, (5 - 2) - 1 +
            // 1 = 3 more are created.
            if(m_PrizeItemList.Count < prize_ary.Length - 1) {
                int iCreateCount = (prize_ary.Length - 2) - m_PrizeItemList.Count + 1;
                for (int i = 0, length = iCreateCount; i < length; i++) {
                    GameObject prized = GameObject.Instantiate(m_RoundPrizeItemPrefab);
                    m_PrizeItemList.Add(prized);
                }
            }

            // Walks the sorted array down from the second-largest value, so the first grid item
            // shows the highest non-final prize. For [100, 200, 500, 1000], items 0, 1 and 2 get
            // rounds 3, 2 and 1 with 500, 200 and 100.
            for (int nRound = prize_ary.Length - 2, i = 0; nRound >= 0 ; nRound-- , i++) {
                GameObject itemobj = m_PrizeItemList[i];
                itemobj.transform.parent = m_RoundPrizeGridObj.transform;
                itemobj.transform.localScale = Vector3.one;
                itemobj.transform.localPosition = Vector3.zero;

                itemobj.GetComponent<PKTourRoundPrizeItem>().InitData(nRound + 1, prize_ary[nRound], this);
            }
            m_RoundPrizeScrollView.ResetPosition();
            m_Grid.Reposition();
        }

        public override void OnCloseWindowEvent() {
            base.OnCloseWindowEvent();
            for (int i = 0; i < m_PrizeItemList.Count; i++) {
                GameObject prized = m_PrizeItemList[i];
                GameObject.Destroy(prized);
            }
            m_PrizeItemList.Clear();
        }
    }
}
