/*
 * Plays a per-wheel prewin frame and a looping prewin sound while the wheel controller reports a
 * prewin. Each animator is matched to a wheel by index, so m_PrewinAnimatortAry must be ordered by
 * wheel index. Its length also sizes the per-wheel close coroutines created in Awake, and all
 * frames start inactive.
 */
using System.Collections;
using UnityEngine;

namespace QUAVATO
{
    public class G70_PrewinControllerEx : MonoBehaviour
    {
        [SerializeField]
        WheelBlockControllerEx m_WheelController;

        [SerializeField]
        Animator[] m_PrewinAnimatortAry;

        /// <summary>
        /// A single audio handle shared by all wheels: starting a prewin replaces it, and finishing
        /// one stops it.
        /// </summary>
        AudioSource m_PlayingAudio;

        Coroutine[] m_DelayCloseCoroutineAry;

        void Awake()
        {
            m_WheelController.Event_PrewinStart += OnPrewinStart;
            m_WheelController.Event_PrewinFinished += OnPrewinFinished;

            m_DelayCloseCoroutineAry = new Coroutine[m_PrewinAnimatortAry.Length];
            for (int i = 0; i < m_PrewinAnimatortAry.Length; i++)
            {
                m_PrewinAnimatortAry[i].gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            m_WheelController.Event_PrewinStart -= OnPrewinStart;
            m_WheelController.Event_PrewinFinished -= OnPrewinFinished;
        }

        void OnPrewinStart(int CtrlIndex, int _iWheelIndex)
        {
            m_PlayingAudio = SlotAudioManager.Instance.PlayLoop("prewin");

            m_PrewinAnimatortAry[_iWheelIndex].gameObject.SetActive(true);
            // Rebind resets the Animator so a reused frame restarts from its default state.
            m_PrewinAnimatortAry[_iWheelIndex].Rebind();

            // A close still pending from an earlier finish is cancelled, so it cannot deactivate
            // the frame just shown.
            if(m_DelayCloseCoroutineAry[_iWheelIndex] != null)
            {
                StopCoroutine(m_DelayCloseCoroutineAry[_iWheelIndex]);
                m_DelayCloseCoroutineAry[_iWheelIndex] = null;
            }
        }

        void OnPrewinFinished(int CtrlIndex, int _iWheelIndex)
        {
            if (m_PlayingAudio != null) SlotAudioManager.Instance.Stop(m_PlayingAudio);
            m_PlayingAudio = null;

            m_PrewinAnimatortAry[_iWheelIndex].SetTrigger("Exit");

            if (m_DelayCloseCoroutineAry[_iWheelIndex] != null)
            {
                StopCoroutine(m_DelayCloseCoroutineAry[_iWheelIndex]);
            }
            // The one-second wait lets the Exit animation play before the frame is deactivated;
            // each wheel's close is tracked separately.
            m_DelayCloseCoroutineAry[_iWheelIndex] = StartCoroutine(DelayClosePreWinFrame(_iWheelIndex));
        }

        IEnumerator DelayClosePreWinFrame(int _iWheelIndex)
        {
            yield return new WaitForSeconds(1.0f);
            m_PrewinAnimatortAry[_iWheelIndex].gameObject.SetActive(false);
        }
    }
}
