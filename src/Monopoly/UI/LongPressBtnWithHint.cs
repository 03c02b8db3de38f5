using System.Collections.Generic;
using UnityEngine;

namespace Monopoly.UI
{
    /// <summary>
    /// A button that also reacts to being held: the hint shows while it is held, and after
    /// m_fLongPressTime seconds onLongPress runs once (only while isActiveLongPress).
    /// </summary>
    public class LongPressBtnWithHint : MonoBehaviour
    {
        public List<EventDelegate> onLongPress = new List<EventDelegate>();
        public GameObject m_Hint;
        public float m_fLongPressTime = 1f;
        public bool isActiveLongPress = true;

        private bool m_bPressing;
        private float m_fPressedTime;

        /// <summary>NGUI press message.</summary>
        void OnPress(bool _bPressed)
        {
            m_bPressing = _bPressed && isActiveLongPress;
            m_fPressedTime = 0f;
            SetHint(m_bPressing);
        }

        void Update()
        {
            if (!m_bPressing)
            {
                return;
            }
            m_fPressedTime += Time.deltaTime;
            if (m_fPressedTime >= m_fLongPressTime)
            {
                ResetButton();
                EventDelegate.Execute(onLongPress);
            }
        }

        public void ResetButton()
        {
            m_bPressing = false;
            m_fPressedTime = 0f;
            SetHint(false);
        }

        private void SetHint(bool _bShow)
        {
            if (m_Hint != null)
            {
                m_Hint.SetActive(_bShow);
            }
        }
    }
}
