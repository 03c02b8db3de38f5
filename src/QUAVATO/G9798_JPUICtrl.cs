/*
 * Controls a jackpot UI whose Animator is enabled only while an animation plays. Awake disables
 * it, PlayJP, PlayJPPrewin and PlayJPExit enable it, and PlayIdle plays Idle and disables it 0.1 s
 * later. The state name for each jackpot index comes from two string arrays. The button is hidden
 * when a jackpot appears and shown again on exit.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G9798_JPUICtrl : MonoBehaviour
    {
        [SerializeField]
        private GameObject      m_Button;
        [SerializeField]
        private Animator        m_Animator;
        [SerializeField]
        private GameObject[]    m_JackpotPosAry;

        [SerializeField]
        private string[]        m_JPAppearStateAry;
        [SerializeField]
        private string[]        m_JPPrewinStateAry;

        private void Awake()
        {
            m_Animator.enabled = false;
        }

        public void Show()
        {
            gameObject.SetActive(true);
            m_Button.SetActive(true);
            PlayIdle();
        }

        public void Hide()
        {
            m_Button.SetActive(false);
            gameObject.SetActive(false);
        }

        public void PlayIdle()
        {
            m_Animator.Play("Idle", 0, 0);
            // SetAnimDisable also clears the Exit trigger, so a trigger left set does not carry
            // into the next enable.
            Invoke("SetAnimDisable", 0.1f);
        }

        public void PlayJP(int JPIndex)
        {
            m_Button.SetActive(false);
            m_Animator.enabled = true;
            // JPIndex must be within m_JPAppearStateAry; PlayJPPrewin has the same rule for its
            // own array.
            m_Animator.Play(m_JPAppearStateAry[JPIndex], 0, 0);
            SlotAudioManager.Instance.PlayOnce("97_jp_thunder", null, true);
        }

        public void PlayJPExit()
        {
            m_Button.SetActive(true);
            m_Animator.enabled = true;
            m_Animator.SetTrigger("Exit");
        }

        public void PlayJPPrewin(int JPIndex)
        {
            m_Animator.enabled = true;
            m_Animator.Play(m_JPPrewinStateAry[JPIndex], 0, 0);
        }

        void SetAnimDisable()
        {
            m_Animator.ResetTrigger("Exit");
            m_Animator.enabled = false;
        }

        public Vector3 GetTargetJPPos(int Index)
        {
            // Returns the world position, not the local one, of the marker for that index.
            return m_JackpotPosAry[Index].transform.position;
        }

        void AnimCallEndComplete()
        {
            PlayIdle();
        }
    }
}
