/*
 * Shows a prewin frame and a looping "prewin" sound while the wheel controller reports a prewin on
 * a wheel, and stops both when it finishes. Handlers are subscribed in Awake and removed in
 * OnDestroy. The frame chosen depends on the zoom state and the wheel's visible symbol count.
 */
using QUAVATO;
using UnityEngine;

namespace QUAVATO
{
    public class G56_PreWinCtrl : MonoBehaviour
    {
        [SerializeField]
        private WheelBlockControllerEx m_WheelController;
        [SerializeField]
        private G56_PreWinFrameSizeCtrl[] m_FrameCtrlAry;
        [SerializeField]
        private G56_GameRootSizeCtrl m_GameRootSizeCtrl;
        [SerializeField]
        private float m_fDuration = 0.5f;

        /// <summary>
        /// Loop started by the latest prewin start, kept so the finish handler can stop it; cleared
        /// after stopping.
        /// </summary>
        private AudioSource m_PlayingAudio;


        private void Awake()
        {
            m_WheelController.Event_PrewinStart += OnPrewinStart;
            m_WheelController.Event_PrewinFinished += OnPrewinFinished;
        }

        private void OnDestroy()
        {
            m_WheelController.Event_PrewinStart -= OnPrewinStart;
            m_WheelController.Event_PrewinFinished -= OnPrewinFinished;
        }

        private void OnPrewinStart(int CtrlIndex, int _iWheelIndex)
        {
            m_PlayingAudio = SlotAudioManager.Instance.PlayLoop("prewin");
            // The wheel index picks both the frame controller and the wheel, so m_FrameCtrlAry
            // must line up with WheelAry.
            m_FrameCtrlAry[_iWheelIndex].Show(m_GameRootSizeCtrl.IsZoomed, m_WheelController.WheelAry[_iWheelIndex].VisibleSymbolAmount);
        }

        private void OnPrewinFinished(int CtrlIndex, int _iWheelIndex)
        {
            if (m_PlayingAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_PlayingAudio);
            }
            m_PlayingAudio = null;

            m_FrameCtrlAry[_iWheelIndex].CloseAll();
        }
    }
}
