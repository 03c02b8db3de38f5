/*
 * Shows a per-wheel prewin object and plays the "prewin" sound while a wheel controller reports a
 * prewin, then hides the object and stops the sound when that prewin finishes. Awake subscribes to
 * the controller's start and finish events and hides every object by running the finish handler
 * once per index; OnDestroy unsubscribes. Only one looping audio handle is kept, so a second start
 * before a finish overwrites the first handle.
 */
using UnityEngine;

namespace QUAVATO
{
    public class PrewinControllerEx : MonoBehaviour
    {
        [SerializeField] private WheelblockCtrlExBase m_WheelController;
        [SerializeField] private GameObject[] m_PrewinObjectAry;
        [SerializeField] private bool m_IsPrewinAudioLoop = true;

        private AudioSource m_PlayingAudio;
        private int m_PrewinObjCount;

        private void Awake()
        {
            m_WheelController.Event_PrewinStart += OnPrewinStart;
            m_WheelController.Event_PrewinFinished += OnPrewinFinished;
            m_PrewinObjCount = m_PrewinObjectAry.Length;
            for(int i = 0; i < m_PrewinObjCount; i++)
            {
                // CtrlIndex is not read by the handler, so 0 is passed just to hide object i and
                // clear any held audio.
                OnPrewinFinished(0, i);
            }
        }

        private void OnDestroy()
        {
            m_WheelController.Event_PrewinStart -= OnPrewinStart;
            m_WheelController.Event_PrewinFinished -= OnPrewinFinished;
        }

        protected void OnPrewinStart(int CtrlIndex, int WheelIndex)
        {
            PlayPrewin(CtrlIndex, WheelIndex);
        }

        protected void OnPrewinFinished(int CtrlIndex, int WheelIndex)
        {
            if (m_PlayingAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_PlayingAudio);
            }
            m_PlayingAudio = null;
            // Wheel indexes past the end of the array still get the audio handling, but no object
            // is toggled.
            if (WheelIndex < m_PrewinObjCount)
            {
                m_PrewinObjectAry[WheelIndex].SetActive(false);
            }
        }

        protected void PlayPrewin(int CtrlIndex, int WheelIndex)
        {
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
                m_PrewinObjectAry[WheelIndex].SetActive(true);
            }
        }
    }
}
