/*
 * Cycles one UILabel through a list of strings. SetContents loads the list and shows the first
 * entry at once. Update then moves one entry ahead each time the interval has passed, wrapping
 * back to the start.
 */
using UnityEngine;

namespace ScratchLottory
{
    /// <summary>A one-line ticker: shows each text in turn, interval seconds apart, looping.</summary>
    public class NewsTicker : MonoBehaviour
    {
        [SerializeField] private UILabel m_Label;

        private string[] m_Contents = new string[0];
        private float m_fInterval = 5f;
        private float m_fNextTime;
        private int m_iIndex;

        public void SetContents(string[] _contents, float _fInterval)
        {
            m_Contents = _contents ?? new string[0];
            // A zero or negative interval becomes 5 seconds.
            m_fInterval = _fInterval > 0 ? _fInterval : 5f;
            m_iIndex = 0;
            // An empty list hides the whole ticker object.
            gameObject.SetActive(m_Contents.Length > 0);
            ShowCurrent();
        }

        void Update()
        {
            // A single entry never changes, because only lists of two or more rotate. For example,
            // with three texts the index runs 0, 1, 2, 0, and so on.
            if (m_Contents.Length > 1 && Time.time >= m_fNextTime)
            {
                m_iIndex = (m_iIndex + 1) % m_Contents.Length;
                ShowCurrent();
            }
        }

        private void ShowCurrent()
        {
            // The next switch is timed from now, so a text that SetContents has just set still
            // shows for a full interval.
            m_fNextTime = Time.time + m_fInterval;
            if (m_Label != null && m_Contents.Length > 0)
            {
                m_Label.text = m_Contents[m_iIndex];
            }
        }
    }
}
