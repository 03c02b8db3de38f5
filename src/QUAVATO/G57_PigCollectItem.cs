/*
 * One slot on the pig board, driven by an Animator whose layer 0 holds the icon states, layer 1
 * the one-pig loop and layer 3 the frame glow. An item goes from empty to one pig (PlayOne) to two
 * pigs (PlayTwo). Init and Reset return it to empty with the Animator off and the black mask at
 * 0.6 alpha. Stop and TweenClear play the no-win ending, and Recovery jumps straight to the one-
 * or two-pig state. m_FrameParticle, m_WildObj and m_Winx2CollectedAni are null-checked before
 * use.
 */
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G57_PigCollectItem : MonoBehaviour
    {
        [SerializeField]
        private Animator m_Animator;
        [SerializeField]
        private GameObject m_FirstIcon;
        [SerializeField]
        private GameObject m_SecondIcon;
        [SerializeField]
        private UISprite m_BlackMask;
        [SerializeField]
        private GameObject m_CollectParticle;
        [SerializeField]
        private GameObject m_FrameParticle;
        [SerializeField]
        private GameObject m_WildObj;
        [SerializeField]
        private Animator m_Winx2CollectedAni;

        void Awake()
        {
            Init();
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// Initial hidden state; unlike Reset it requests no Idle state and leaves m_WildObj's
        /// scale alone.
        /// </summary>
        private void Init()
        {
            if (m_Winx2CollectedAni != null)
            {
                m_Winx2CollectedAni.gameObject.SetActive(false);
            }

            if (m_FrameParticle != null)
            {
                m_FrameParticle.SetActive(false);
            }

            m_CollectParticle.SetActive(false);
            m_FirstIcon.SetActive(false);
            m_SecondIcon.SetActive(false);
            m_Animator.enabled = false;
            m_BlackMask.alpha = 0.6f;
        }

        /// <summary>
        /// Idle is requested on layer 0 before the Animator is disabled, and m_WildObj is shrunk to
        /// 0.01 scale.
        /// </summary>
        public void Reset()
        {
            if (m_Winx2CollectedAni != null)
            {
                m_Winx2CollectedAni.gameObject.SetActive(false);
            }

            if (m_FrameParticle != null)
            {
                m_FrameParticle.SetActive(false);
            }

            m_CollectParticle.SetActive(false);

            m_Animator.Play("Idle", 0);
            m_FirstIcon.SetActive(false);
            m_SecondIcon.SetActive(false);

            if (m_WildObj != null)
            {
                m_WildObj.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            }

            m_Animator.enabled = false;
            m_BlackMask.alpha = 0.6f;
        }

        public void TweenClear()
        {
            if (m_Winx2CollectedAni != null)
            {
                m_Winx2CollectedAni.gameObject.SetActive(false);
            }

            m_CollectParticle.SetActive(false);
            StopFrameLoop();
            Stop();
        }

        /// <summary>
        /// A count of 1 restores one pig with its loop on layer 1. A count of 2 restores two pigs,
        /// ends the loop and shows the rainbow frame. Any other count only enables the Animator.
        /// </summary>
        public void Recovery(int CollectCount)
        {
            m_Animator.enabled = true;
            if (CollectCount == 1)
            {
                m_Animator.Play("Recover_One", 0);
                m_Animator.Play("LeftLoop", 1);
            }
            else if (CollectCount == 2)
            {
                m_Animator.Play("Recover_Two", 0);
                StopLoop();
                PlayWinx2Final();
            }
        }

        /// <summary>
        /// Clears StopLoop and StopFrameLoop triggers left from an earlier round so they do not end
        /// the new loops at once, and empties layer 3.
        /// </summary>
        public void PlayOne()
        {
            m_Animator.ResetTrigger("StopLoop");
            m_Animator.ResetTrigger("StopFrameLoop");
            m_Animator.Play("Empty", 3);
            PlayCollectCycleAudio();
            m_Animator.enabled = true;
            m_Animator.Play("One", 0);
        }

        /// <summary>
        /// The StopLoop trigger ends the one-pig loop while the two-pig state plays.
        /// </summary>
        public void PlayTwo()
        {
            PlayCollectCycleAudio();
            m_Animator.enabled = true;
            m_Animator.SetTrigger("StopLoop");
            m_Animator.Play("Two", 0);
        }

        public void PlayOneEffectLoop()
        {
            m_Animator.Play("LeftLoop", 1);
        }

        public void PlayTwoEffectLoop()
        {
        }

        public void PlayFrameLoop()
        {
            if (m_FrameParticle != null)
            {
                Debug.Log("[SLOT]PlayFrameLoop()", Debug.PrintLevel.all);
                m_FrameParticle.SetActive(true);
                m_Animator.Play("FrameLoop", 3);
                PlayCollectShinyFrameAudio();
            }
        }

        /// <summary>
        /// isInitialized is false while the Animator is disabled, so an item that was never
        /// collected does nothing. When both icons are active, the two-pig icon is the one checked
        /// first. Play without a layer uses the first layer holding that state.
        /// </summary>
        public void Stop()
        {
            if (m_Animator.isInitialized)
            {
                if (m_SecondIcon.activeSelf)
                {
                    m_Animator.Play("NoWin_Two");
                }
                else if (m_FirstIcon.activeSelf)
                {
                    StopLoop();
                    m_Animator.Play("NoWin_One");
                }
            }
        }

        /// <summary>
        /// This trigger, like StopFrameLoop's, is set only while the loop it ends is showing.
        /// </summary>
        public void StopLoop()
        {
            if (m_Animator.isInitialized && m_FirstIcon.activeSelf)
            {
                m_Animator.SetTrigger("StopLoop");
            }
        }

        public void StopFrameLoop()
        {
            if (m_Animator.isInitialized && m_FrameParticle != null && m_FrameParticle.activeSelf)
            {
                m_Animator.SetTrigger("StopFrameLoop");
            }
        }

        /// <summary>
        /// Only items that have a rainbow animator show it and play its sound.
        /// </summary>
        public void PlayWinx2Final()
        {
            if (m_Winx2CollectedAni != null)
            {
                m_Winx2CollectedAni.gameObject.SetActive(true);
                PlayWinX2CollectedRainbowFrameAudio();
            }
        }

        #region AUDIO

        private void PlayCollectCycleAudio()
        {
        }

        public void PlayCollectShinyFrameAudio()
        {
            SlotAudioManager.Instance.PlayOnce("06_Collect_Starshow", null, true);
        }

        //金光壹次音效
        public void PlayCollectOnceAudio()
        {
            SlotAudioManager.Instance.PlayOnce("25.light", null, true);
        }

        //全滿的音效
        public void PlayCollectFullAudio()
        {
            SlotAudioManager.Instance.PlayOnce("07_Collect_full", null, true);
        }

        public void PlayWinX2CollectedAudio()
        {
            SlotAudioManager.Instance.PlayOnce("09_Collect_x2", null, true);
        }

        public void PlayWinX2CollectedRainbowFrameAudio()
        {
            SlotAudioManager.Instance.PlayOnce("11_Collect_cycle_light", null, true);
        }

        #endregion
    }
}
