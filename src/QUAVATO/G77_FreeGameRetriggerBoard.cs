/*
 * Shows a retrigger panel by writing "+count" into every Text under the text root (e.g. 5 becomes
 * "+5") and activating the animator. When the animation calls OnExitComplete, the panel raises
 * Event_ExitComplete and then hides.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G77_FreeGameRetriggerBoard : MonoBehaviour
    {
        public Action Event_ExitComplete;

        [SerializeField]
        private Animator m_Animator;
        [SerializeField]
        private GameObject m_TextRoot;

        private Text[] m_TextAry;
        private int m_TextCount;


        public void Init()
        {
            // Includes inactive Text children, so labels hidden at Init still receive the count.
            m_TextAry = m_TextRoot.GetComponentsInChildren<Text>(true);
            m_TextCount = m_TextAry.Length;
            HideBoard();
        }

        public void ShowBoard(int Count)
        {
            for (int i = 0; i < m_TextCount; i++)
            {
                m_TextAry[i].text = "+" + Count;
            }

            m_Animator.gameObject.SetActive(true);
        }

        private void HideBoard()
        {
            m_Animator.gameObject.SetActive(false);
        }

        public void OnExitComplete()
        {
            if (Event_ExitComplete != null)
            {
                Event_ExitComplete();
            }

            HideBoard();
        }
    }
}
