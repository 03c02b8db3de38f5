/*
 * Shows one bingo ball as a coloured background sprite and number text. ChangeNumber picks the
 * sprite from blocks of 15 numbers and makes the ball visible on its first number, while Hide and
 * ResetThis return it to the None status.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G96_BallController : MonoBehaviour
    {
        /// <summary>
        /// Numbers per sprite: 15 gives (15-1)/15 = 0, 16 gives 1, and 75 gives 4; an index outside
        /// m_BallBGSpriteAry keeps the old sprite.
        /// </summary>
        private const int ColorSetNumber = 15;
        private int m_iNumber = -1;
        [SerializeField]
        private Image m_BallBG;
        [SerializeField]
        private Text m_BallNumber;
        [SerializeField]
        private Sprite[] m_BallBGSpriteAry;
        [System.NonSerialized]
        public bool StopRotate = false;
        private Status m_CurrentStatus;

        public enum Status
        {
            None,
            Entity,
            Roll
        }

        public Status CurrentStatus { get { return m_CurrentStatus; } }
        public int BallNumber { get { return m_iNumber; } }

        public void Init()
        {
            Hide();
        }

        public void ChangeNumber(int _num, bool _gray = false)
        {
            // Zero or negative numbers are ignored and leave the ball unchanged.
            if (_num <= 0) return;

            m_iNumber = _num;
            m_BallNumber.text = _num.ToString();
            int _colorIndex = (_num - 1) / ColorSetNumber;
            if (_colorIndex >= 0 && _colorIndex < m_BallBGSpriteAry.Length)
                m_BallBG.sprite = m_BallBGSpriteAry[_colorIndex];

            if (m_CurrentStatus == Status.None)
            {
                m_CurrentStatus = Status.Entity;
                m_BallBG.gameObject.SetActive(true);
                m_BallNumber.gameObject.SetActive(true);
            }

            // Gray is never undone here; TurnNormalColor must restore white.
            if (_gray)
            {
                m_BallBG.color = Color.gray;
                m_BallNumber.color = Color.gray;
            }
        }

        public void TurnNormalColor()
        {
            m_BallBG.color = Color.white;
            m_BallNumber.color = Color.white;
        }

        public void Hide()
        {
            m_CurrentStatus = Status.None;
            m_BallBG.gameObject.SetActive(false);
            m_BallNumber.gameObject.SetActive(false);
        }

        public void ResetThis()
        {
            // Hide alone keeps the last number readable through BallNumber; this also clears it to
            // -1.
            m_iNumber = -1;
            Hide();
        }
    }
}
