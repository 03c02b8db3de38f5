/*
 * Drives the prewin effect for one wheel controller. A prewin start plays the prewin sound and
 * activates the object for that wheel index, optionally after a delay. A prewin finish stops the
 * sound and deactivates that object after its own delay.
 */
using UnityEngine;
using QUAVATO;
using DG.Tweening;

namespace QUAVATO
{
    public class G87_PrewinControllerEx : MonoBehaviour
    {
        [SerializeField] private WheelblockCtrlExBase m_WheelController = null;
        [SerializeField] private float m_PrewinDelayPlayTime = 0;
        [SerializeField] private float m_PrewinFinishedDelayPlayTime = 0;
        /// <summary>
        /// Indexed by wheel index; a wheel beyond the array gets the sound only.
        /// </summary>
        [SerializeField] private GameObject[] m_PrewinObjectAry = null;
        [SerializeField] private bool m_IsPrewinAudioLoop = true;
        private AudioSource m_PlayingAudio;
        private int m_PrewinObjCount;
        private void Awake()
        {
            m_WheelController.Event_PrewinStart += OnPrewinStart;
            m_WheelController.Event_PrewinFinished += OnPrewinFinished;
            m_PrewinObjCount = m_PrewinObjectAry.Length;
            for (int i = 0; i < m_PrewinObjCount; i++) {
                m_PrewinObjectAry[i].SetActive(false);
            }
        }
        private void OnDestroy()
        {
            m_WheelController.Event_PrewinStart -= OnPrewinStart;
            m_WheelController.Event_PrewinFinished -= OnPrewinFinished;
            // Kills pending delayed calls tagged "prewin" so none of them touch this object after
            // it is destroyed.
            DOTween.Kill("prewin");
        }
        protected void OnPrewinStart(int CtrlIndex, int WheelIndex)
        {
            // Delays at or below 0.01 s play at once.
            if (m_PrewinDelayPlayTime > 0.01f) {
                DOVirtual.DelayedCall(m_PrewinDelayPlayTime, () => {
                    PlayPrewin(CtrlIndex, WheelIndex);
                }).SetId("prewin");
            } else {
                PlayPrewin(CtrlIndex, WheelIndex);
            }
        }
        protected void OnPrewinFinished(int CtrlIndex, int WheelIndex)
        {
            // Unity's object truth check is false for a missing or destroyed source, so only a
            // live loop is stopped.
            if (m_PlayingAudio) {
                SlotAudioManager.Instance.Stop(m_PlayingAudio);
            }
            m_PlayingAudio = null;
            // 要關掉的表現物件
            if (WheelIndex < m_PrewinObjCount) {
                DOVirtual.DelayedCall(m_PrewinFinishedDelayPlayTime, () => {
                    m_PrewinObjectAry[WheelIndex].SetActive(false);
                }).SetId("prewin");
            }
        }
        protected void PlayPrewin(int CtrlIndex, int WheelIndex)
        {
            // 都同時顯示與播放PreWin表演與聲音
            if (m_IsPrewinAudioLoop) {
                // Only the looping sound is kept; a one-shot play is not tracked, so
                // OnPrewinFinished has nothing to stop in that mode.
                m_PlayingAudio = SlotAudioManager.Instance.PlayLoop("prewin");
            } else {
                SlotAudioManager.Instance.PlayOnce("prewin", null, true);
            }
            
            if (WheelIndex < m_PrewinObjCount) {
                m_PrewinObjectAry[WheelIndex].SetActive(true);
            }
        }
    }
}
