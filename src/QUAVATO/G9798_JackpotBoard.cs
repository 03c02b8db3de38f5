/*
 * Shows a jackpot win board. ShowBoard writes the award into the text for that index, activates
 * its animator object, plays an appear sound and stores two callbacks. The board's animation then
 * drives the rest through the AnimCall methods: a loop track starts, the hide-start callback fires
 * and stops the loop, and the finished callback fires before the board deactivates. OnClick sets
 * the Hide trigger on one board.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G9798_JackpotBoard : MonoBehaviour
    {
        System.Action                   Event_BoardHideStart;
        System.Action                   Event_BoardFinished;

        [SerializeField]
        private Animator[]              m_AnimatorAry;
        [SerializeField]
        private Text[]                  m_AwardTextAry;

        private AudioSource             m_LoopAudio;

        #region Call By Unity
        private void Awake()
        {
            // Every board starts inactive, so ShowBoard's SetActive starts one from its initial
            // state.
            for (int i = 0, imax = m_AnimatorAry.Length; i < imax; ++i)
            {
                m_AnimatorAry[i].gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            // Instance is checked first, since it may be null at destroy time.
            if (SlotAudioManager.Instance != null && m_LoopAudio != null)
                SlotAudioManager.Instance.Stop(m_LoopAudio);

            m_LoopAudio = null;
        }
        #endregion

        /// <summary>
        /// 顯示獎池中獎介面
        /// </summary>
        public void ShowBoard(int JPIndex, long Award,
            System.Action HideCallBackFunc, System.Action CompleteCallBackFunc)
        {
            Event_BoardHideStart = HideCallBackFunc;
            // Later calls replace both callbacks, so only the latest board's callbacks fire.
            Event_BoardFinished = CompleteCallBackFunc;

            // Formatted with group separators, for example 1234567 as 1,234,567 in a culture that
            // uses commas.
            m_AwardTextAry[JPIndex].text = Award.ToString("N0");
            m_AnimatorAry[JPIndex].gameObject.SetActive(true);

            PlayAudioWithAppear();
        }

        public void AnimCallPlayLoopMusic()
        {
            PlayAudioWithLoop();
        }

        public void AnimCallExitAnimExit(GameObject TargetBoard)
        {
            if (Event_BoardFinished != null)
                Event_BoardFinished();

            // The finished callback runs before the board object is deactivated.
            TargetBoard.SetActive(false);
        }

        public void AnimCallExitStart()
        {
            if (Event_BoardHideStart != null)
                Event_BoardHideStart();

            StopAudioWithLoop();
        }

        #region Button Click
        public void OnClick(int Index)
        {
            m_AnimatorAry[Index].SetTrigger("Hide");
        }
        #endregion

        #region Music Controll
        void PlayAudioWithAppear()
        {
            SlotAudioManager.Instance.PlayOnce("97_jp_panel_appear", null, true);
        }

        void PlayAudioWithLoop()
        {
            m_LoopAudio = SlotAudioManager.Instance.PlayLoop("97_jp_panel_bgm");
        }

        void StopAudioWithLoop()
        {
            if(m_LoopAudio != null)
                SlotAudioManager.Instance.Stop(m_LoopAudio);

            m_LoopAudio = null;
        }
        #endregion
    }
}
