/*
 * Shows a looping near-win highlight on one reel while the wheel controller reports a near-win
 * there, and plays a looping sound with it. When the near-win finishes, it plays a closing
 * animation and hides the highlight 2 seconds later. Awake subscribes to the controller's start
 * and finish events, sizes the per-reel hide array to match the highlight array, and hides every
 * highlight. Both handlers index the arrays by the reel index they receive, so that index must be
 * below the highlight array's length. The handlers share one sound handle and one pending hide per
 * reel.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;

namespace QUAVATO
{
    public class G55_PrewinControllerEx : MonoBehaviour
    {
        [SerializeField]
        private WheelBlockControllerEx m_WheelController;
        [SerializeField]
        private SkeletonAnimation[] m_PrewinAnimationtAry;

        /// <summary>
        /// Handle of the looping sound from the latest start. One field serves all reels, and
        /// finish clears it.
        /// </summary>
        private AudioSource m_PlayingAudio;

        /// <summary>
        /// Pending hide coroutine for each reel, indexed like m_PrewinAnimationtAry; null means no
        /// hide is pending.
        /// </summary>
        private Coroutine[] m_DelayCloseCoroutineAry;

        void Awake()
        {
            m_WheelController.Event_PrewinStart += OnPrewinStart;
            m_WheelController.Event_PrewinFinished += OnPrewinFinished;

            m_DelayCloseCoroutineAry = new Coroutine[m_PrewinAnimationtAry.Length];
            for (int i = 0; i < m_PrewinAnimationtAry.Length; i++)
            {
                // Highlights stay hidden until a start event turns one on.
                m_PrewinAnimationtAry[i].gameObject.SetActive(false);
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
            m_PrewinAnimationtAry[_iWheelIndex].gameObject.SetActive(true);
            // The loop flag is true on track 0, so the animation repeats until finish replaces it
            // on the same track.
            m_PrewinAnimationtAry[_iWheelIndex].state.SetAnimation(0, "animation", true);

            // A new near-win must cancel this reel's pending hide, or the hide started by an earlier finish
            // could switch this highlight off while it is still looping.
            if (m_DelayCloseCoroutineAry[_iWheelIndex] != null)
            {
                StopCoroutine(m_DelayCloseCoroutineAry[_iWheelIndex]);
                m_DelayCloseCoroutineAry[_iWheelIndex] = null;
            }
        }

        void OnPrewinFinished(int CtrlIndex, int _iWheelIndex)
        {
            // The sound is stopped only if a start left a handle.
            if (m_PlayingAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_PlayingAudio);
            }
            m_PlayingAudio = null;

            // The loop flag is false, so this closing animation plays once; the 2-second hide
            // below gives it time to show.
            m_PrewinAnimationtAry[_iWheelIndex].state.SetAnimation(0, "animation2", false);

            // One hide is pending per reel; finishing a reel again replaces only that reel's
            // hide, so other reels' highlights still close.
            if (m_DelayCloseCoroutineAry[_iWheelIndex] != null)
            {
                StopCoroutine(m_DelayCloseCoroutineAry[_iWheelIndex]);
            }
            m_DelayCloseCoroutineAry[_iWheelIndex] = StartCoroutine(DelayClosePreWinFrame(_iWheelIndex));
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so pausing time also delays the hide.
        /// </summary>
        IEnumerator DelayClosePreWinFrame(int _iWheelIndex)
        {
            yield return new WaitForSeconds(2f);

            m_PrewinAnimationtAry[_iWheelIndex].gameObject.SetActive(false);
        }
    }
}
