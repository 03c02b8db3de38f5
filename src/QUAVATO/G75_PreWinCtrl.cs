/*
 * Shows a per-wheel pre-win effect and a looping sound while the wheel controller reports a
 * pre-win. On start it stops any earlier loop, starts the prewin loop and shows the variant chosen
 * by that wheel's curtain result. On finish it closes that wheel's item, and it stops the sound
 * only if that same wheel started it.
 */
using QUAVATO.SlotGameEx;
using UnityEngine;

namespace QUAVATO
{
    public class G75_PreWinCtrl : MonoBehaviour
    {
        [SerializeField]
        private WheelblockCtrlExBase m_WheelController;
        [SerializeField]
        private G75_CurtainCtrl m_CurtainCtrl;
        [SerializeField]
        private G75_PreWinItem[] m_PrewinObjectAry;
        private AudioSource m_PlayingAudio;

        private int m_PrewinObjCount;
        private int m_PrewinIndex = -1;

        void Awake() {
            m_WheelController.Event_PrewinStart += OnPrewinStart;
            m_WheelController.Event_PrewinFinished += OnPrewinFinished;
            m_PrewinObjCount = m_PrewinObjectAry.Length;

            // Runs the finish handler for every item so each one starts closed; no sound is
            // playing yet.
            for (int i = 0; i < m_PrewinObjCount; ++i)
                OnPrewinFinished(0, i);
        }

        private void OnDestroy() {
            m_WheelController.Event_PrewinStart -= OnPrewinStart;
            m_WheelController.Event_PrewinFinished -= OnPrewinFinished;
        }

        protected void OnPrewinStart(int CtrlIndex, int WheelIndex) {
            if (m_PlayingAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_PlayingAudio);
                m_PlayingAudio = null;
            }
            m_PlayingAudio = SlotAudioManager.Instance.PlayLoop("prewin");
            m_PrewinIndex = WheelIndex;

            // A wheel beyond the item array still gets the sound but no visual.
            if (WheelIndex < m_PrewinObjCount)
            {
                m_PrewinObjectAry[WheelIndex].ShowPreWin(m_CurtainCtrl.Result[WheelIndex]);
            }
        }

        protected void OnPrewinFinished(int CtrlIndex, int WheelIndex) {
            // A finish from a different wheel leaves the current sound running.
            if (m_PlayingAudio != null && m_PrewinIndex == WheelIndex)
            {
                SlotAudioManager.Instance.Stop(m_PlayingAudio);
                m_PlayingAudio = null;
            }
            if (WheelIndex < m_PrewinObjCount)
            {
                m_PrewinObjectAry[WheelIndex].ClosePreWin();
            }
        }

    }
}//namespace QUAVATO
