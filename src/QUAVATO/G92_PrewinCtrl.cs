/*
 * Plays prewin effects for each wheel while the wheel controller signals a prewin, and stops them
 * when it ends. The start event restarts a looping prewin sound, starts a scatter loop if none is
 * playing, and plays that wheel's animator state. The finish event stops the prewin loop. The
 * scatter loop stops when wheel 4 finishes, and both loops stop on destroy. Handlers are
 * subscribed in Awake and removed in OnDestroy.
 */
namespace QUAVATO
{
    using UnityEngine;
    using UnityEngine.UI;

    // 92 Prewin 控制
    public class G92_PrewinCtrl : MonoBehaviour
    {
        [SerializeField]
        private WheelblockCtrlExBase m_WheelController;

        [SerializeField]
        private Animator[] m_PrewinObjectAry;
        /// <summary>
        /// Cached array length, used to bounds-check WheelIndex before indexing the animators.
        /// </summary>
        private int m_PrewinObjCount;

        private AudioSource m_PlayingAudio;
        /// <summary>
        /// Kept across prewin starts so the scatter loop is started once and not stacked.
        /// </summary>
        private AudioSource m_ScatterPlayingAudio;

        private void Awake()
        {
            m_WheelController.Event_PrewinStart += OnPrewinStart;
            m_WheelController.Event_PrewinFinished += OnPrewinFinished;

            m_PrewinObjCount = m_PrewinObjectAry.Length;
        }

        private void OnDestroy()
        {
            m_WheelController.Event_PrewinStart -= OnPrewinStart;
            m_WheelController.Event_PrewinFinished -= OnPrewinFinished;
            StopPlayPrewinAudio();
            StopScatterAudio();
        }

        protected void OnPrewinStart(int CtrlIndex, int WheelIndex)
        {
            PlayPrewin(CtrlIndex, WheelIndex);
        }

        protected void OnPrewinFinished(int CtrlIndex, int WheelIndex)
        {
            StopPlayPrewinAudio();

            // Earlier wheels finishing leave the scatter loop running.
            if (WheelIndex == 4)
            {
                StopScatterAudio();
            }
        }

        protected void PlayPrewin(int CtrlIndex, int WheelIndex)
        {
            // Stops the previous loop so only one prewin sound is tracked and stoppable.
            if (m_PlayingAudio != null)
            {
                StopPlayPrewinAudio();
            }

            m_PlayingAudio = SlotAudioManager.Instance.PlayLoop("prewin");

            // Scatter 聲音
            if (m_ScatterPlayingAudio == null)
            {
                m_ScatterPlayingAudio = SlotAudioManager.Instance.PlayLoop("92_Scatter_Loop");
            }


            // 播轉軸動畫
            if (WheelIndex < m_PrewinObjCount && m_PrewinObjectAry[WheelIndex] != null)
            {
                // The state name is the suffix plus the open frame count. For example, a count of
                // 3 gives "Laterns_prewinx3", restarted on layer 0 at normalized time 0.
                m_PrewinObjectAry[WheelIndex].Play("Laterns_prewinx" + G92_GameManager.Instance.CloudsCtrl.GetOpenFrameCount(WheelIndex), 0, 0);
            }
        }

        private void StopPlayPrewinAudio()
        {
            if (m_PlayingAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_PlayingAudio);
            }

            // Cleared even when already null, so later checks treat the loop as inactive.
            m_PlayingAudio = null;
        }

        private void StopScatterAudio()
        {
            if (m_ScatterPlayingAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_ScatterPlayingAudio);
            }

            m_ScatterPlayingAudio = null;
        }
    }
}
