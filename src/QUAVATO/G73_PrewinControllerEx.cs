/*
 * Shows a frame over one wheel and a looping "prewin" sound while the wheel controller reports a
 * prewin, then clears them. Awake hooks the controller's start and finish events and hides every
 * frame. A start plays the loop and shows the frame at the reported wheel index. A finish stops
 * that loop at once but hides the frame only one second later, through a coroutine.
 */
using UnityEngine;
using System.Collections;
using QUAVATO;

namespace QUAVATO
{
    public class G73_PrewinControllerEx : MonoBehaviour
    {
        [SerializeField]
        private WheelBlockControllerEx m_WheelController = default;
        [SerializeField]
        private GameObject[] m_PrewinGobjAry = default;

        /// <summary>
        /// Source returned by PlayLoop, kept so the finish handler stops this same loop; it is set
        /// back to null afterwards so a repeated finish skips the Stop call.
        /// </summary>
        private AudioSource m_PlayingAudio;

        private void Awake()
        {
            m_WheelController.Event_PrewinStart += OnPrewinStart;
            m_WheelController.Event_PrewinFinished += OnPrewinFinished;
            for (int i = 0; i < m_PrewinGobjAry.Length; i++)
            {
                m_PrewinGobjAry[i].SetActive(false);
            }
        }

        private void OnDestroy()
        {
            m_WheelController.Event_PrewinStart -= OnPrewinStart;
            m_WheelController.Event_PrewinFinished -= OnPrewinFinished;
        }

        //Prewin開始時
        private void OnPrewinStart(int _iCtrlIndex , int _iWheelIndex)
        {
            m_PlayingAudio = SlotAudioManager.Instance.PlayLoop("prewin");
            // m_PrewinGobjAry is indexed by wheel index, so it needs an entry for every wheel that
            // can raise a prewin.
            m_PrewinGobjAry[_iWheelIndex].SetActive(true);
        }

        //Prewin結束時
        private void OnPrewinFinished(int _iCtrlIndex , int _iWheelIndex)
        {
            if (m_PlayingAudio != null)
                SlotAudioManager.Instance.Stop(m_PlayingAudio);

            m_PlayingAudio = null;

            StartCoroutine(DelayClosePreWinFrame(_iWheelIndex));
        }

        IEnumerator DelayClosePreWinFrame(int _iWheelIndex)
        {
            yield return new WaitForSeconds(1f);

            m_PrewinGobjAry[_iWheelIndex].SetActive(false);
        }
    }
}
