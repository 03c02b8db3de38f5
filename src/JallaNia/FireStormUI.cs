using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    /// <summary>
    /// The fire storm's scoring board of a seat: the seconds left (counting down every frame, below
    /// zero once over), the multiplier and the score won, which counts up to its target.
    /// </summary>
    public class FireStormUI : MonoBehaviour
    {
        [SerializeField] Text m_TimeText;
        [SerializeField] Text m_MultiText;
        [SerializeField] Text m_ScoreText;
        [SerializeField] Transform m_SecPos;
        [SerializeField] Transform m_MultiPos;
        /// <summary>Score counted per second while it runs behind the target.</summary>
        public double CountSpeed = 5000;

        float m_TimeLeft;
        int m_Bet;
        int m_Multi = 1;
        double m_Score;
        double m_ShownScore;
        bool m_IsRunning;

        public void Init(float timeLeft, int bet, bool isSelf, bool isTop, int multi, double score, int seat)
        {
            m_TimeLeft = timeLeft;
            m_Bet = bet;
            m_Multi = Mathf.Max(1, multi);
            m_Score = m_ShownScore = score;
            m_IsRunning = true;
            Refresh();
        }

        public void TimeLeft(float timeLeft)
        {
            m_TimeLeft = timeLeft;
        }

        public void AddSec(float seconds)
        {
            m_TimeLeft += seconds;
        }

        public void AddMultiplier(int multi)
        {
            m_Multi += multi;
        }

        /// <summary>Adds a win to the score before its fish is shown caught.</summary>
        public void PreAddScore(double win)
        {
            m_Score += win;
        }

        public float GetUITime()
        {
            return m_TimeLeft;
        }

        /// <summary>The score won so far (before the multiplier).</summary>
        public double GetScoreValue()
        {
            return m_Score;
        }

        /// <summary>Whether the time is over and the shown score has reached the score.</summary>
        public bool IsUIEnd()
        {
            return m_TimeLeft <= 0f && m_ShownScore >= m_Score;
        }

        public Vector3 GetSecPos()
        {
            return m_SecPos != null ? m_SecPos.position : transform.position;
        }

        public Vector3 GetMultiPos()
        {
            return m_MultiPos != null ? m_MultiPos.position : transform.position;
        }

        void Update()
        {
            if (!m_IsRunning)
            {
                return;
            }
            m_TimeLeft -= Time.deltaTime;
            if (m_ShownScore < m_Score)
            {
                m_ShownScore = System.Math.Min(m_Score, m_ShownScore + CountSpeed * Time.deltaTime);
            }
            Refresh();
        }

        void Refresh()
        {
            if (m_TimeText != null)
            {
                m_TimeText.text = Mathf.CeilToInt(Mathf.Max(0f, m_TimeLeft)).ToString();
            }
            if (m_MultiText != null)
            {
                m_MultiText.text = "x" + m_Multi;
            }
            if (m_ScoreText != null)
            {
                m_ScoreText.text = m_ShownScore.ToString("N0");
            }
        }
    }
}
