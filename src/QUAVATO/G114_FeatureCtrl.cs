/*
 * Dims the reels ahead of a pre-win reel and lifts the dimming once the pre-win run ends. Each
 * spin request caches the spin status and the first wheel's pre-win and scatter arrays. The wheel
 * controller's pre-win start event then shows black backgrounds up to that reel, and
 * OnPrewinFinished, called from outside, fades them out when no pre-win reel follows, with
 * m_iBlackWheelBG holding the count shown between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G114_FeatureCtrl : MonoBehaviour
    {
        #region Variable
        [Header("Controller")]
        [SerializeField] private UGUI_WheelBlockControllerEx m_WheelBlockControllerEx;

        [Header("Show Objects")] 
        [SerializeField] private Animator[] m_WheelBlackBg;

        /// <summary>
        /// One value per reel; a value above 0 marks a pre-win reel, and it must reach WheelIndex +
        /// 1 for any reel but the last.
        /// </summary>
        [NonSerialized] public short[] m_PrewinResult;
        private List<short[]> m_WinSpecialSymbolList;

        private SlotGameEx.GameStatusArgs m_GameStatusArgs = new SlotGameEx.GameStatusArgs();
        private int m_iBlackWheelBG;
        [NonSerialized] public SlotGameEx.SpecialGameState m_SGState;
        #endregion

        #region MonoBehaviour
        private void Awake()
        {
            m_WheelBlockControllerEx.Event_PrewinStart += OnPrewinStart;
            // The static event is unsubscribed in OnDestroy so a destroyed controller is not
            // called.
            MainGameHostEx.s_Event_SpinRequest += OnGetSpinRequest;
        }
        
        private void OnDestroy()
        {
            m_WheelBlockControllerEx.Event_PrewinStart -= OnPrewinStart;
            MainGameHostEx.s_Event_SpinRequest -= OnGetSpinRequest;
        }
        #endregion

        #region PrewinControl
        private void PreWinShowEnd(int _wheelIndex) {
            for (int i = 0; i < _wheelIndex; i++) {
                m_WheelBlackBg[i].Play("Gangsta_WheelBlackBG_Out");
            }

            DOVirtual.DelayedCall(0.5f, () => {
                for (int i = 0; i < _wheelIndex; i++) {
                    m_WheelBlackBg[i].gameObject.SetActive(false);
                }
            });
            // The counter resets at once even though hiding waits 0.5 s, so the next run dims
            // again from reel 0.
            m_iBlackWheelBG = 0;
        }
        #endregion

        #region BackMethods

        private bool OnGetSpinRequest(EventArgs _args)
        {
            SlotGameEx.SpinResultExArgs spinResultArgs = _args as SlotGameEx.SpinResultExArgs;
            m_GameStatusArgs = spinResultArgs.GameStatusData;
            m_SGState = spinResultArgs.GameStatusData.SGState;

            // A null array leaves the previous spin's value in place.
            if (spinResultArgs.WheelResultArgsList[0].PreWinAry != null)
            {
                m_PrewinResult = spinResultArgs.WheelResultArgsList[0].PreWinAry;
            }
            
            if (spinResultArgs.WheelResultArgsList[0].ScatterAry != null)
            {
                m_WinSpecialSymbolList = spinResultArgs.WheelResultArgsList[0].ScatterAry;
            }

            return false;
        }

        private void OnPrewinStart(int CtrlIndex, int WheelIndex)
        {
            if (m_PrewinResult != null && m_PrewinResult[WheelIndex] > 0)
            {
                // With pre-win [0,0,1,1,0], start on reel 2 shows backgrounds 0 and 1, and start
                // on reel 3 adds only 2, since the counter skips those already shown.
                while (m_iBlackWheelBG < WheelIndex) {
                    m_WheelBlackBg[m_iBlackWheelBG].gameObject.SetActive(true);
                    m_WheelBlackBg[m_iBlackWheelBG].Play("Gangsta_WheelBlackBG_In");
                    m_iBlackWheelBG++;
                }
            }
        }

        public void OnPrewinFinished(int WheelIndex)
        {
            if (m_PrewinResult != null && m_PrewinResult[WheelIndex] > 0)
            {
                // The run ends on the last reel or when the next reel has no pre-win; with
                // [0,0,1,1,0], reel 2 waits and reel 3 fades backgrounds 0 to 2.
                if (WheelIndex >= m_WheelBlockControllerEx.WheelAry.Length - 1)
                {
                    PreWinShowEnd(WheelIndex);
                }
                else
                {
                    if (m_PrewinResult[WheelIndex + 1] <= 0)
                    {
                        PreWinShowEnd(WheelIndex);
                    }
                }
            }
        }
        #endregion
    }
}
