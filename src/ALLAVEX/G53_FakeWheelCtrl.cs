using System;
using System.Collections;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// The respin board of machine 53's fever game: one single-row reel per cell, four columns
    /// of four (cell = column * 4 + row). Locked cells stay still while the others spin; the
    /// cells take the level's result column by column (each cell's first value is its symbol),
    /// announcing each column once its reels stand, and then the whole board.
    /// </summary>
    public class G53_FakeWheelCtrl : MonoBehaviour
    {
        private const int c_iCellsPerColumn = 4;

        [SerializeField] private Wheel_Grid[] m_Wheels;
        [SerializeField] private GameObject m_Root;
        [SerializeField] private float m_fColumnStopGap = 0.3f;
        public int m_FakeWheelCount = 16;

        public event Action<int> Event_OneWheelStop;
        public event Action Event_AllWheelStop;

        private short[][] m_FakeWheelAry;

        public int GetWheelAmount { get { return m_Wheels.Length; } }

        /// <summary>Each cell's strip of symbols, as the server sends them.</summary>
        public void SetFakeWheel(short[][] FakeWheelAry) { m_FakeWheelAry = FakeWheelAry; }
        /// <summary>Shows or hides the board; a board shown again has every cell back.</summary>
        public void ActiveFakeWheel(bool bActive)
        {
            m_Root.SetActive(bActive);
            for (int i = 0; bActive && i < m_Wheels.Length; i++)
            {
                m_Wheels[i].gameObject.SetActive(true);
            }
        }

        public void ActiveSingleWheel(int iIndex, bool bActive) { m_Wheels[iIndex].gameObject.SetActive(bActive); }

        /// <summary>Every cell shows the first symbol of its strip.</summary>
        public void InitAllWheel()
        {
            for (int i = 0; i < m_Wheels.Length; i++)
            {
                if (m_FakeWheelAry != null && i < m_FakeWheelAry.Length && m_FakeWheelAry[i] != null && m_FakeWheelAry[i].Length > 0)
                {
                    m_Wheels[i].Stop(new[] { SlotGame.SlotGameData.GetSymbolInfo(m_FakeWheelAry[i][0]) }, SlotGame.StopType.Special);
                }
            }
        }

        /// <summary>Spins the cells not locked (lock type -1 or 0).</summary>
        public void SpinAll(short[] LockSymType)
        {
            for (int i = 0; i < m_Wheels.Length; i++)
            {
                if (LockSymType == null || LockSymType[i] <= 0)
                {
                    m_Wheels[i].Spin();
                }
            }
        }

        public void StopAll(short[][] OneRoundResult)
        {
            StartCoroutine(StopByColumn(OneRoundResult));
        }

        private IEnumerator StopByColumn(short[][] OneRoundResult)
        {
            for (int _col = 0; _col * c_iCellsPerColumn < m_Wheels.Length; _col++)
            {
                for (int i = _col * c_iCellsPerColumn; i < (_col + 1) * c_iCellsPerColumn && i < m_Wheels.Length; i++)
                {
                    if (OneRoundResult[i] != null)
                    {
                        m_Wheels[i].Stop(new[] { SlotGame.SlotGameData.GetSymbolInfo(OneRoundResult[i][0]) }, SlotGame.StopType.Special);
                    }
                }
                for (int i = _col * c_iCellsPerColumn; i < (_col + 1) * c_iCellsPerColumn && i < m_Wheels.Length; i++)
                {
                    while (m_Wheels[i].Status != Wheel_Grid.State.Stop && m_Wheels[i].gameObject.activeInHierarchy)
                    {
                        yield return null;
                    }
                }
                Event_OneWheelStop?.Invoke(_col);
                yield return new WaitForSeconds(m_fColumnStopGap);
            }
            Event_AllWheelStop?.Invoke();
        }
    }
}
