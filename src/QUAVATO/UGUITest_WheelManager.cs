/*
 * A debug harness that drives an array of UGUI_WheelEx wheels from three IMGUI buttons. Init gives
 * each wheel its array position as id and 30 random symbols for its spin strip. Spin starts every
 * wheel downward, using the stop gap and brake times set in the Inspector. Stop hands each wheel
 * five random result symbols in turn. The buttons share only the wheel array and the Inspector
 * timing fields.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class UGUITest_WheelManager : MonoBehaviour
    {

        public UGUI_WheelEx[] m_WheelAry;

        public float RotateSpeed;
        public float StopGapTime;
        public float BreakingTime;
        public int SneakingTime;

        private void OnGUI()
        {
            if (GUI.Button(new Rect(100, 100, 50, 20), "Spin"))
            {
                // All wheels in one click share this single rotate-info object.
                SlotGameEx.WheelRotateInfo _rotInfo = new SlotGameEx.WheelRotateInfo();
                _rotInfo.Direction = SlotGameEx.RotateDirection.Down;
                _rotInfo.WheelStopGapTime = StopGapTime;
                _rotInfo.BreakAndBoundTime = BreakingTime;


                for (int i = 0; i < m_WheelAry.Length; i++)
                {
                    m_WheelAry[i].Spin(_rotInfo, null);
                }
            }

            if (GUI.Button(new Rect(200, 100, 50, 20), "init"))
            {
                for (int i = 0; i < m_WheelAry.Length; i++)
                {
                    m_WheelAry[i].Init(i);
                    SlotGameEx.SymbolInfomation[] _si = new SlotGameEx.SymbolInfomation[30];
                    for (int j = 0; j < 30; j++)
                    {
                        // Random.Range with int bounds excludes the upper bound, so symbol ids
                        // fall in 0 to 10.
                        SlotGameEx.SymbolInfomation _symbol = new SlotGameEx.SymbolInfomation(SlotGameEx.SymbolType.Normal, UnityEngine.Random.Range(0, 11), 0, 0);
                        _si[j] = _symbol;
                    }
                    m_WheelAry[i].SetFakeWheelSymbolAry(_si);

                }
            }

            if (GUI.Button(new Rect(300, 100, 50, 20), "stop"))
            {
                for (int i = 0; i < m_WheelAry.Length; i++)
                {
                    StartCoroutine(DelayStop());
                }
            }
        }

        IEnumerator DelayStop()
        {
            for (int i = 0; i < m_WheelAry.Length; i++)
            {
                SlotGameEx.SymbolInfomation[] _result = new SlotGameEx.SymbolInfomation[5];
                for (int j = 0; j < 5; j++)
                {
                    _result[j] = new SlotGameEx.SymbolInfomation(SlotGameEx.SymbolType.Normal, UnityEngine.Random.Range(0, 11), 0, 0);
                }
                m_WheelAry[i].Stop(_result);
                // Waits this wheel's own stop gap before stopping the next wheel. Real time is
                // used so Time.timeScale does not stretch the wait. For example, a 0.3 s gap over
                // five wheels spaces their stops 0.3 s apart.
                yield return new WaitForSecondsRealtime(m_WheelAry[i].NowRotateInfo.WheelStopGapTime);
            }
        }

    }
}
