/*
 * Runs the odds board, a column of G60_OddsBoardItem entries. It fills their labels once from the
 * first start-game response and moves a single highlight from the end of the array toward element
 * 0. Init subscribes to the start-game event, and the handler unsubscribes itself after writing
 * the labels in reverse order. The board is hidden by dropping its alpha to 0.01 rather than by
 * deactivating it.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G60_OddsBoardCtrl : MonoBehaviour
    {
        [SerializeField] UIWidget m_BoardWidget;

        G60_OddsBoardItem[] m_ItemAry;
        int m_ItemCount;
        /// <summary>
        /// Array index of the highlighted item; equal to m_ItemCount when nothing is selected yet.
        /// </summary>
        int m_ItemSelectIndex;

        void OnDestroy()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnStartGame;
        }

        public void Init()
        {
            // Must run before the start-game request so the labels are filled.
            MainGameHostEx.s_Event_AfterStartGameRequest += OnStartGame;
            // Includes inactive children; the hierarchy order decides which item is index 0.
            m_ItemAry = GetComponentsInChildren<G60_OddsBoardItem>(true);
            m_ItemCount = m_ItemAry.Length;
            m_BoardWidget.alpha = 0.01f;            
        }

        public void ShowBoard(int Index = 0)
        {            
            for (int i = 0; i < m_ItemCount; i++)
            {
                m_ItemAry[i].Init();
            }

            // Index counts from the end: with 5 items, Index 1 selects item 4 and Index 5 selects
            // item 0. Index 0 leaves the selection at 5 with nothing lit, so the first NextSelect
            // lights item 4.
            m_ItemSelectIndex = m_ItemCount - Index;
            if(Index > 0)
            {
                m_ItemAry[m_ItemSelectIndex].Select();
            }
            m_BoardWidget.alpha = 1f;
        }

        public void NextSelect()
        {
            // Steps the highlight one item toward index 0 and stops there.
            if(m_ItemSelectIndex > 0 && (m_ItemSelectIndex - 1) >= 0)
            {
                // Skips UnSelect when the selection is still one past the end after ShowBoard(0).
                if (m_ItemSelectIndex < m_ItemCount)
                {
                    m_ItemAry[m_ItemSelectIndex].UnSelect();
                }
                m_ItemSelectIndex--;
                m_ItemAry[m_ItemSelectIndex].Select();
            }            
        }

        public void Hide()
        {
            for (int i = 0; i < m_ItemCount; i++)
            {
                m_ItemAry[i].UnSelect();
            }
            m_BoardWidget.alpha = 0.01f;
        }

        private void OnStartGame(EventArgs Args)
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnStartGame;

            var startArgs = Args as SlotGameEx.StartGameExArgs;
            
            var extraInfo = startArgs.ExtraInfo;

            var oddsAry = extraInfo.ToJSON("enemy_odds");

            // Scores come from the "11" array under "enemy_odds".
            int[] scores = oddsAry.ToArray<int>("11");

            int scoreLen = scores.Length;

            for (int i = 0; i < m_ItemCount; ++i)
            {
                // The first score goes to the last item. With 5 items and 3 scores, items 4, 3 and
                // 2 get scores 0–2, and items 1 and 0 are blank.
                var itemIndex = m_ItemCount - i - 1;

                if (i >= scoreLen)
                {
                    m_ItemAry[itemIndex].SetLabel(string.Empty);
                }
                else
                {
                    // "N0" gives group separators and no decimals.
                    m_ItemAry[itemIndex].SetLabel(scores[i].ToString("N0"));
                }
            }
        }
    }
}
