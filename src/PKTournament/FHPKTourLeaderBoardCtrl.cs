/*
 * Shows a leaderboard as a pooled list of row objects under a grid. UpdateData reuses existing
 * rows by position, creates rows from the prefab only when the data is longer than the pool, and
 * closes rows past the data's end. Rows are never destroyed here, so the pool only grows. An empty
 * array closes every row and shows the empty-text object instead.
 */
using System.Collections.Generic;
using UnityEngine;
using JallaNia;

namespace PKTournament
{
    public class FHPKTourLeaderBoardCtrl : MonoBehaviour
    {
        public GameObject m_LeaderPlayerPrefab;
        public UIGrid m_Grid;
        public UIScrollView m_ScrollView;
        public GameObject m_EmptyTextGO;

        /// <summary>
        /// Row pool indexed by data position: after an update, row i shows entry i of the latest
        /// data, and rows past the data length are closed but kept for reuse.
        /// </summary>
        private List<FHPKTourLeaderBoardItem> m_LeaderBoardItemList;

        private void Awake()
        {
            m_LeaderBoardItemList = new List<FHPKTourLeaderBoardItem>();
            // The empty text stays visible until the first UpdateData that has entries hides it.
            m_EmptyTextGO.SetActive(true);
        }

        public void UpdateData(LeaderBoardPlayerData[] _leaderBoardPlayerData)
        {
            if (_leaderBoardPlayerData.Length == 0)
            {
                m_EmptyTextGO.SetActive(true);

                for (int i = 0; i < m_LeaderBoardItemList.Count; i++)
                {
                    m_LeaderBoardItemList[i].Close();
                }

                return;
            }

            m_EmptyTextGO.SetActive(false);

            // Rows beyond the new data length are closed, so a shorter list after a longer one
            // shows no old extra rows.
            for (int i = _leaderBoardPlayerData.Length; i < m_LeaderBoardItemList.Count; i++)
            {
                m_LeaderBoardItemList[i].Close();
            }

            for (int i = 0; i < _leaderBoardPlayerData.Length; i++)
            {
                // A pooled row may have been closed by an earlier, shorter update, so it is
                // reactivated before new data is set. E.g. with a pool of 3 and data of 5, rows 0
                // to 2 are reused and rows 3 and 4 are instantiated.
                if (i < m_LeaderBoardItemList.Count)
                {
                    m_LeaderBoardItemList[i].gameObject.SetActive(true);
                    m_LeaderBoardItemList[i].SetPlayerData(_leaderBoardPlayerData[i]);
                }
                else
                {
                    GameObject leaderBoardPlayer = GameObject.Instantiate(m_LeaderPlayerPrefab);
                    // New rows go under the grid with unit scale and zero position; the Reposition
                    // call below then places them.
                    leaderBoardPlayer.transform.parent = m_Grid.transform;
                    leaderBoardPlayer.transform.localScale = Vector3.one;
                    leaderBoardPlayer.transform.localPosition = Vector3.zero;
                    leaderBoardPlayer.gameObject.SetActive(true);

                    FHPKTourLeaderBoardItem leadearBoardItem = leaderBoardPlayer.GetComponent<FHPKTourLeaderBoardItem>();
                    leadearBoardItem.SetPlayerData(_leaderBoardPlayerData[i]);

                    m_LeaderBoardItemList.Add(leadearBoardItem);
                }
            }

            m_Grid.Reposition();

            // The count here is the pool size, which includes closed rows, and scrolling turns on
            // only above five.
            if (m_LeaderBoardItemList.Count <= 5)
            {
                m_ScrollView.enabled = false;
            }
            else
            {
                m_ScrollView.enabled = true;
            }
        }
    }
}
