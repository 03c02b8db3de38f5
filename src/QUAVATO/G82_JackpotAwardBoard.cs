using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// The jackpot award board: shows the jackpot's title (by pool index) and award, stays for a
    /// while (or until clicked), then disappears and raises Event_BoardDisappear.
    /// </summary>
    public class G82_JackpotAwardBoard : MonoBehaviour
    {
        public event Action Event_BoardDisappear;

        [SerializeField] private GameObject m_Board;
        [SerializeField] private GameObject[] m_JackpotTitles;
        [SerializeField] private Text m_AwardText;
        [SerializeField] private float m_StayTime = 3f;

        private const string c_TweenKey = "G82JackpotAwardBoard";

        private void OnDestroy()
        {
            DOTween.Kill(c_TweenKey);
        }

        public void ShowBoard(int JackpotIndex, double Award)
        {
            for (int i = 0; i < m_JackpotTitles.Length; i++)
            {
                m_JackpotTitles[i].SetActive(i == JackpotIndex);
            }
            m_AwardText.text = Award.ToString("N0");
            m_Board.SetActive(true);
            DOVirtual.DelayedCall(m_StayTime, OnClickClose, false).SetId(c_TweenKey);
        }

        /// <summary>Button and timer: closes the board once.</summary>
        public void OnClickClose()
        {
            DOTween.Kill(c_TweenKey);
            if (!m_Board.activeSelf)
            {
                return;
            }
            m_Board.SetActive(false);
            if (Event_BoardDisappear != null)
            {
                Event_BoardDisappear();
            }
        }

        public void ResetBoard()
        {
            DOTween.Kill(c_TweenKey);
            m_Board.SetActive(false);
        }
    }
}
