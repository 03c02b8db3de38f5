/*
 * Shows a tip that counts down from 3. Show activates it and sets sprite index 3 on the first
 * active UGUISpriteChange, and each ChangeTimes call steps that index down. Hide plays the
 * ChangeJP state, and the AnimCall methods then raise Event_ShowJPUI and, at the end, deactivate
 * the object before raising Event_HideComplete.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G9798_FeatureTipCtrl : MonoBehaviour
    {
        public System.Action    Event_ShowJPUI;
        public System.Action    Event_HideComplete;

        [SerializeField]
        private Animator        m_Animator;
        [SerializeField]
        private UGUISpriteChange[]   m_ChangerAry;

        private int             m_ChangerAmount;
        int                     m_TimesIndex = 3;

        private void Awake()
        {
            m_ChangerAmount = m_ChangerAry.Length;
        }

        public void Show()
        {
            gameObject.SetActive(true);
            m_TimesIndex = 3;
            ShowTimes();
        }

        public void Hide()
        {
            m_Animator.Play("ChangeJP", 0, 0);
        }

        public void ChangeTimes()
        {
            m_TimesIndex--;
            // After Show, calls one to three show indices 2, 1 and 0. A fourth call reaches -1 and
            // changes nothing, so index 0 stays shown.
            if(m_TimesIndex > -1)
                ShowTimes();
        }

        void ShowTimes()
        {
            for (int i = 0; i < m_ChangerAmount; i++)
            {
                // Only the first changer active in the hierarchy is updated, so which one is used
                // depends on what the scene has active.
                if (m_ChangerAry[i].gameObject.activeInHierarchy)
                {
                    m_ChangerAry[i].ChangeSprite(m_TimesIndex);
                    break;
                }
            }
        }

        void AnimCallChanging()
        {
            if (Event_ShowJPUI != null)
                Event_ShowJPUI();
        }

        void AnimCallComplete()
        {
            gameObject.SetActive(false);
            if (Event_HideComplete != null)
                Event_HideComplete();
        }
    }
}
