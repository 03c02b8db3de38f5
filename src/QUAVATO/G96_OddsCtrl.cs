/*
 * Shows one odds line on the board: its odds text, a normal or win look, and a set of prewin
 * points. Each prewin point keeps a count, so several prewins on the same point must each be
 * cancelled before the point hides. Bingo and CancelPrewin both use up one count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// COPY. 賠率單一管理
    /// </summary>
    public class G96_OddsCtrl : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_NormalObj;
        [SerializeField]
        private GameObject m_WinObj;
        [SerializeField]
        private GameObject[] m_PrewinPointAry;
        [SerializeField]
        private Text[] m_OddsTextAry;
        [SerializeField]
        private int m_iLineID;

        /// <summary>
        /// One counter per prewin point, at the same index. Awake must run before any other call,
        /// since ResetThis and the counters depend on this array.
        /// </summary>
        private int[] m_aPrewinCount;
        private int m_iWinCount;

        public int LineID
        {
            get
            {
                return m_iLineID;
            }
        }

        private void Awake()
        {
            // Sized to the points before ResetThis, which clears both the points and the counters.
            m_aPrewinCount = new int[m_PrewinPointAry.Length];
            ResetThis();
        }

        /// <summary>
        /// Every text gets the same value in the default double format.
        /// </summary>
        public void SetOddsText(double _odds)
        {
            for (int i = 0; i < m_OddsTextAry.Length; i++)
            {
                m_OddsTextAry[i].text = _odds.ToString();
            }
        }

        public void BingoRecovery()
        {
            m_NormalObj.SetActive(false);
            m_WinObj.SetActive(true);
        }

        /// <summary>
        /// Uses up one prewin count on the point, hiding it when the last count goes, and switches
        /// the line to its win look. Example: a count of 2 drops to 1, and the point stays visible.
        /// </summary>
        public void Bingo(int _index)
        {
            if (m_aPrewinCount[_index] > 1)
            {
                m_aPrewinCount[_index]--;
            }
            else
            {
                m_PrewinPointAry[_index].SetActive(false);
                m_aPrewinCount[_index] = 0;
            }

            m_NormalObj.SetActive(false);
            m_WinObj.SetActive(true);
        }

        /// <summary>
        /// Works like Bingo on the point but leaves the win look unchanged. A count of 0 or 1 hides
        /// the point and resets the count to 0.
        /// </summary>
        public void CancelPrewin(int _index)
        {
            if (m_aPrewinCount[_index] > 1)
            {
                m_aPrewinCount[_index]--;
            }
            else
            {
                m_PrewinPointAry[_index].SetActive(false);
                m_aPrewinCount[_index] = 0;
            }
        }

        /// <summary>
        /// Reverts to the normal look once the win count is 1 or below.
        /// </summary>
        public void CancelWin()
        {
            if (m_iWinCount > 1)
            {
                m_iWinCount--;
            }
            else
            {
                m_iWinCount = 0;
                m_NormalObj.SetActive(true);
                m_WinObj.SetActive(false);
            }
        }

        /// <summary>
        /// Each call adds one count that must be cancelled separately.
        /// </summary>
        public void Prewin(int _index)
        {
            m_PrewinPointAry[_index].SetActive(true);
            m_aPrewinCount[_index]++;
        }

        public void ResetThis()
        {
            for (int i = 0; i < m_PrewinPointAry.Length; i++)
            {
                m_PrewinPointAry[i].SetActive(false);
            }

            for (int i = 0; i < m_aPrewinCount.Length; i++)
            {
                m_aPrewinCount[i] = 0;
            }
            m_iWinCount = 0;

            m_WinObj.SetActive(false);
            m_NormalObj.SetActive(true);
        }
    }
}
