/*
 * Adds free-game prewin handling to the prewin controller. FGPrewinInit(true) subscribes to the
 * free-game wheel block's prewin start and finish events, and FGPrewinInit(false) removes those
 * subscriptions. On start, one shared looping "prewin" sound begins and the wheel's highlight
 * object is shown. On finish, that sound stops and the wheel's object is hidden.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G107_PreWinRootCtrl : PrewinControllerEx
    {

        [Header("FreeGamePreWinData")]
        [SerializeField]
        G107_FGWheelBlockCtrl m_FGWheelController;
        [SerializeField]
        GameObject[] m_FGPrewinObjectAry;


        AudioSource m_PlayingAudio = null;
        /// <summary>
        /// Cached only when subscribing; until then it stays 0, so both handlers skip every wheel
        /// index.
        /// </summary>
        int m_FGPrewinObjCount = 0;

        /// <summary>
        /// 初始化FreeGame prewin的相關回呼server資料
        /// </summary>
        /// <param name="_addEvent"></param>
        public void FGPrewinInit(bool _addEvent)
        {
            if (_addEvent)
            {
                m_FGWheelController.Event_PrewinStart += OnFGPrewinStart;
                m_FGWheelController.Event_PrewinFinished += OnFGPrewinFinished;
                m_FGPrewinObjCount = m_FGPrewinObjectAry.Length;
                for (int i = 0; i < m_FGPrewinObjCount; i++)
                {
                    // Runs the finish handler for each index so every prewin object starts hidden;
                    // the handler reads only the wheel index, so 0 is passed for the controller
                    // index.
                    OnFGPrewinFinished(0, i);
                }
            }
            else
            {
                m_FGWheelController.Event_PrewinStart -= OnFGPrewinStart;
                m_FGWheelController.Event_PrewinFinished -= OnFGPrewinFinished;
            }
        }
        /// <summary>
        /// FreeGame prewin 開始
        /// </summary>
        /// <param name="CtrlIndex"></param>
        /// <param name="WheelIndex"></param>
        private void OnFGPrewinStart(int CtrlIndex, int WheelIndex)
        {
            // Only one loop plays at a time: a second wheel entering prewin keeps the sound
            // already playing.
            if (m_PlayingAudio == null)
            {
                m_PlayingAudio = SlotAudioManager.Instance.PlayLoop("prewin");
            }
            if (WheelIndex < m_FGPrewinObjCount)
            {
                m_FGPrewinObjectAry[WheelIndex].SetActive(true);
            }
        }
        /// <summary>
        /// FreeGame prewin 結束
        /// </summary>
        /// <param name="CtrlIndex"></param>
        /// <param name="WheelIndex"></param>
        private void OnFGPrewinFinished(int CtrlIndex, int WheelIndex)
        {
            // Any single wheel finishing stops the shared loop, even while other wheels' objects
            // are still shown.
            if (m_PlayingAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_PlayingAudio);
            }
            m_PlayingAudio = null;
            if (WheelIndex < m_FGPrewinObjCount)
            {
                m_FGPrewinObjectAry[WheelIndex].SetActive(false);
            }
        }
    }
}
