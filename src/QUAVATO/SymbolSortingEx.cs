/*
 * Assigns draw depths to the symbols on m_WheelBlockControllerEx's wheels from a shared,
 * decreasing counter, lifting listed symbol IDs above the rest. Awake hooks Init to the game-start
 * event. Init then hooks a full re-sort to the controller's finish event and a single-symbol
 * update to each wheel's symbol-changed event, and sorts once. OnDestroy removes these handlers.
 */
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable 1591
// 加上namespace，以避免和舊的Script名稱衝突
namespace QUAVATO
{
    public class SymbolSortingEx : MonoBehaviour
    {
        #region Const
        private const int m_DefaultSymbolDepth = 0;
        #endregion Const

        #region field
        [SerializeField]
        private WheelBlockControllerEx          m_WheelBlockControllerEx;   //HostObj

        /// <summary>
        /// Drops by one for each depth handed out, cycling from -1 down to -1000, and is never
        /// reset between sorts.
        /// </summary>
        private int                             m_iAccumulationSymbolDepth;

        private int                             m_iAccumulationSymbolDepthMax = -999;

        /// <summary>
        /// Earlier entries receive a larger depth bonus in GetNextSymbolDepth.
        /// </summary>
        [Header("深度由高至低排序")]
        [SerializeField]
        private List<int>                       m_HighDepthSymbolIdList = new List<int>();

        #endregion field

        #region function

        #region Unity function
        private void Awake()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest += Init;
            // Reorders the static event's handlers after Init is added, using the ExToolInitOrder
            // ordering.
            CallEventOrderSorting.Sort<CallEventOrderSorting.ExToolInitOrder>(ref MainGameHostEx.s_Event_AfterStartGameRequest);
        }

        private void OnDestroy()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= Init;

            // Handlers were added only if the controller was set in Init; removing a handler that
            // was never added has no effect on a C# event.
            if (m_WheelBlockControllerEx != null)
            {
                m_WheelBlockControllerEx.Event_Finished -= AllWheelStop;

                for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
                {
                    m_WheelBlockControllerEx.WheelAry[i].Event_SymbolChanged -= ChangeSymbolDepth;
                }
            }
        }
        #endregion Unity function

        /// <summary>
        /// 進入遊戲
        /// </summary>
        /// <param name="_Args"></param>
        private void Init(System.EventArgs _Args)
        {
            if (m_WheelBlockControllerEx != null)
            {
                m_WheelBlockControllerEx.Event_Finished += AllWheelStop;

                for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
                {
                    m_WheelBlockControllerEx.WheelAry[i].Event_SymbolChanged += ChangeSymbolDepth;
                }
            }

            SortingVisibleSymbolDepth();
        }

        /// <summary>
        /// 輪中停止時對可見的圖案進行深度排序
        /// </summary>
        public void SortingVisibleSymbolDepth()
        {
            // Uses the longest SymbolAry so that wheels of uneven length are all covered.
            int _iMaxSymbolAmount = 0;

            for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
            {
                _iMaxSymbolAmount = Mathf.Max(_iMaxSymbolAmount, m_WheelBlockControllerEx.WheelAry[i].SymbolAry.Length);
            }

            // Goes from the highest sorted index to the lowest, and across wheels left to right.
            // Higher indexes therefore get their depths first, which are larger values.
            for (int i = _iMaxSymbolAmount - 1; i >= 0; i--)
            {
                for (int j = 0; j < m_WheelBlockControllerEx.WheelAry.Length; j++)
                {
                    // Skips wheels that have fewer symbols than index i.
                    if (i < m_WheelBlockControllerEx.WheelAry[j].SymbolAry.Length)
                    {
                        m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(j, i).GetSprite().depth = GetNextSymbolDepth(m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(j, i).SymbolInfo.SymbolID);
                    }
                }
            }
        }

        /// <summary>
        /// 在輪停止時
        /// </summary>
        /// <param name="_iWheelIndex">目前的WheelIndex</param>
        private void AllWheelStop(int _iWheelIndex)
        {
            SortingVisibleSymbolDepth();
        }

        private void ChangeSymbolDepth(int _iWheelIndex, int _iSymbolIndex, SymbolEx _SymbolEx)
        {
            _SymbolEx.GetSprite().depth = GetNextSymbolDepth(_SymbolEx.SymbolInfo.SymbolID);
        }

        private int GetNextSymbolDepth(int _iSymbolId)
        {
            // Once the counter passes -999 it restarts at 0, so handed-out values run from -1 to
            // -1000 and then repeat.
            if (m_iAccumulationSymbolDepth < m_iAccumulationSymbolDepthMax)
            {
                m_iAccumulationSymbolDepth = m_DefaultSymbolDepth;
            }

            m_iAccumulationSymbolDepth--;

            if(m_HighDepthSymbolIdList.Contains(_iSymbolId))
            {
                // The rank is Count minus position. With the list {7,3} and 5 wheels, symbol 7
                // gets rank 2 and symbol 3 rank 1, and each rank adds 6, so symbol 7 gets
                // counter+12 and symbol 3 gets counter+6.
                int _iIndex = m_HighDepthSymbolIdList.Count - m_HighDepthSymbolIdList.FindIndex((_iId) => { return _iId == _iSymbolId; });

                return m_iAccumulationSymbolDepth + (m_WheelBlockControllerEx.WheelAry.Length + 1) * _iIndex;
            }

            return m_iAccumulationSymbolDepth;

        }
        #endregion function

    }

#pragma warning restore 1591
}
