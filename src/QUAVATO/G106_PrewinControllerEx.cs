/*
 * Shows the per-wheel prewin effect and background objects while the wheel controller reports a
 * prewin, and plays the "prewin" sound. The start and finish events toggle the objects at the
 * reported wheel index. Only one looping audio handle is kept, so each start or finish stops the
 * previous loop.
 */
using QUAVATO.SlotGameEx;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// G106的預贏控制器
    /// </summary>
    public class G106_PrewinControllerEx : MonoBehaviour
    {
        [SerializeField]
        private WheelblockCtrlExBase m_WheelController;
        [SerializeField]
        private GameObject[] m_PrewinGObjAry; //預贏特效清單
        [SerializeField]
        private GameObject[] m_PrewinGObjBgAry; //預贏背景清單
        [SerializeField]
        private bool m_IsPrewinAudioLoop = true;

        private AudioSource m_PlayingAudio;
        /// <summary>
        /// Taken from the effect array. m_PrewinGObjBgAry is indexed by the same values, so it
        /// needs at least this many entries.
        /// </summary>
        private int m_PrewinObjCount = 0;

        private void Awake()
        {
            m_WheelController.Event_PrewinStart += OnPrewinStart;
            m_WheelController.Event_PrewinFinished += OnPrewinFinished;

            m_PrewinObjCount = m_PrewinGObjAry.Length;

            for(int i = 0; i < m_PrewinObjCount; i++) //先全部關
            {
                // Hides every effect and background at startup by reusing the finish handler with
                // index 0 as the controller index.
                OnPrewinFinished(0, i);
            }
        }

        private void OnDestroy()
        {
            // Unity's overloaded bool check also skips a controller that has already been
            // destroyed.
            if (m_WheelController)
            {
                m_WheelController.Event_PrewinStart -= OnPrewinStart;
                m_WheelController.Event_PrewinFinished -= OnPrewinFinished;
            }
        }

        protected void OnPrewinStart(int CtrlIndex, int WheelIndex)
        {
            PlayPrewin(CtrlIndex, WheelIndex);
        }

        protected void OnPrewinFinished(int CtrlIndex, int WheelIndex)
        {
            if (m_PlayingAudio != null)
            {            
                SlotAudioManager.Instance.Stop(m_PlayingAudio); //關掉音效
            }
            m_PlayingAudio = null;

            // Wheel indices at or beyond the effect count only stop the sound.
            if (WheelIndex < m_PrewinObjCount)
            {
                m_PrewinGObjAry[WheelIndex].SetActive(false);
                m_PrewinGObjBgAry[WheelIndex].SetActive(false);
            }
        }

        /// <summary>
        /// 播放預贏
        /// </summary>
        protected void PlayPrewin(int CtrlIndex, int WheelIndex)
        {
            if (m_PlayingAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_PlayingAudio);
            }

            m_PlayingAudio = null;
            // In loop mode the handle is kept, so the next start or finish can stop it. A one-shot
            // sound is not stored.
            if (m_IsPrewinAudioLoop)
            {
                m_PlayingAudio = SlotAudioManager.Instance.PlayLoop("prewin");
            }
            else
            {
                SlotAudioManager.Instance.PlayOnce("prewin");
            }

            if (WheelIndex < m_PrewinObjCount)
            {
                m_PrewinGObjAry[WheelIndex].SetActive(true);
                m_PrewinGObjBgAry[WheelIndex].SetActive(true);
            }
        }
    }
}
