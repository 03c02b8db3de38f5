using UnityEngine;

namespace ALLAVEX
{
    /// <summary>The win frames over machine 53's fever board: one per cell, lit for the cells of each winning line.</summary>
    public class G53_FeverAwardFrameCtrl : MonoBehaviour
    {
        [SerializeField] private GameObject[] m_Frames;

        public void ShowAward(short[][] WinLineAry)
        {
            StopAward();
            for (int i = 0; WinLineAry != null && i < WinLineAry.Length; i++)
            {
                foreach (short _cell in WinLineAry[i])
                {
                    if (_cell >= 0 && _cell < m_Frames.Length)
                    {
                        m_Frames[_cell].SetActive(true);
                    }
                }
            }
        }

        public void StopAward()
        {
            for (int i = 0; i < m_Frames.Length; i++)
            {
                m_Frames[i].SetActive(false);
            }
        }
    }
}
