/*
 * Shows looping prewin effects in step with the wheel controller's prewin events. Awake subscribes
 * to those events, caches the animators of the first and last effect objects, and hides every
 * object. Each prewin start activates the object for that wheel and starts a single looping prewin
 * sound; prewin finish stops the sound. StopPrewinFire ends the visual loops with a StopLoop
 * trigger on the first and last animators, and StartPrewinFire clears that trigger again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    // 滾輪prewin的東西
    public class G71_PrewinCtrlEx : MonoBehaviour
    {
        [SerializeField] private WheelBlockControllerEx     m_WheelController;
        [SerializeField] private GameObject[]               m_PrewinObjectAry;

        private AudioSource                 m_PlayingAudio;
        private int                         m_PrewinObjCount;
        private Animator                    m_FirstAnimator;
        private Animator                    m_LastAnimator;
        /// <summary>
        /// Holds the handle for DoWaitFirstPrewinFramePlay; OnDestroy stops it when it is set.
        /// </summary>
        private Coroutine                   m_WaitFirstFramePlayed;
        /// <summary>
        /// Built once in Awake and reused; it completes once the first prewin object is active.
        /// </summary>
        private WaitUntil                   m_WaitUntilFirstFramePlayed;

        private void Awake()
        {
            m_WheelController.Event_PrewinStart    += OnPrewinStart;
            m_WheelController.Event_PrewinFinished += OnPrewinFinished;

            m_PrewinObjCount = m_PrewinObjectAry.Length;
            // The array needs at least one element; with a single element, first and last are the
            // same animator.
            m_FirstAnimator = m_PrewinObjectAry[0].GetComponent<Animator>();
            m_LastAnimator = m_PrewinObjectAry[m_PrewinObjCount - 1].GetComponent<Animator>();
            for (int index = 0; index < m_PrewinObjCount; index++) {
                m_PrewinObjectAry[index].SetActive(false);
            }

            m_WaitUntilFirstFramePlayed = new WaitUntil(() => m_FirstAnimator.gameObject.activeSelf == true);
        }

        private void OnDestroy()
        {
            m_WheelController.Event_PrewinStart    -= OnPrewinStart;
            m_WheelController.Event_PrewinFinished -= OnPrewinFinished;

            m_FirstAnimator = null;
            m_LastAnimator = null;

            if (m_WaitFirstFramePlayed != null) {
                StopCoroutine(m_WaitFirstFramePlayed);
            }
        }

        protected void OnPrewinStart(int CtrlIndex, int WheelIndex)
        {
            StartPrewinFire(WheelIndex, true);
        }

        protected void OnPrewinFinished(int CtrlIndex, int WheelIndex)
        {
            if (m_PlayingAudio != null) {
                SlotAudioManager.Instance.Stop(m_PlayingAudio);
            }
            m_PlayingAudio = null;
        }

        // 傳滾軸號碼(從0開始)過來
        // 因為滾到第五軸會超出prewinobj數量,所以需要判斷一些東西
        public void StartPrewinFire(int WheelIndex, bool IsPlayAudio)
        {
            // Only one loop plays at a time; later wheels keep the running clip until
            // OnPrewinFinished stops it.
            if (m_PlayingAudio == null && IsPlayAudio) {
                m_PlayingAudio = SlotAudioManager.Instance.PlayLoop("prewin");
            }

            // With four objects, for example, WheelIndex 4 activates nothing but still runs the
            // audio and trigger resets.
            if (WheelIndex < m_PrewinObjCount) {
                m_PrewinObjectAry[WheelIndex].SetActive(true);
            }

            if (m_FirstAnimator.gameObject.activeSelf) {
                // Clears a StopLoop left from an earlier StopPrewinFire, so the restarted loop is
                // not ended at once.
                m_FirstAnimator.ResetTrigger("StopLoop");
            }

            if (m_LastAnimator.gameObject.activeSelf) {
                m_LastAnimator.ResetTrigger("StopLoop");
            }
        }

        // 停止prewin效果
        public void StopPrewinFire()
        {
            // Sets the trigger only on objects that are currently active.
            if (m_FirstAnimator.gameObject.activeSelf) {
                m_FirstAnimator.SetTrigger("StopLoop");
            }

            if (m_LastAnimator.gameObject.activeSelf) {
                m_LastAnimator.SetTrigger("StopLoop");
            }
        }

        private IEnumerator DoWaitFirstPrewinFramePlay(int WheelIndex)
        {
            // Waits until the first prewin object is active, then starts the effect for the given
            // wheel with audio.
            yield return m_WaitUntilFirstFramePlayed;
            StartPrewinFire(WheelIndex, true);
        }
    }
}
