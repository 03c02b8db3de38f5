/*
 * Keeps the gold reel columns in step with spins and results. Init, run from Awake, subscribes to
 * spin requests and to the wheel controller's all-spin event. Each spin hides every real gold
 * reel, and each spin response is parsed into per-column gold and dragon flags by ParseGoleReel.
 * ShowRealGoldReel, called from the gold reel feature, turns one column fully gold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 金輪關卡組合
    /// </summary>
    public class G77_GoldReelsCtrl : MonoBehaviour
    {
        [SerializeField]
        private UGUI_WheelBlockControllerEx m_WheelCtrl;
        [SerializeField]
        private G77_GoldReel[] m_ReelAry;

        private int m_ReelsCount;

        private void Awake()
        {
            Init();
        }

        private void OnDestroy()
        {
            m_WheelCtrl.Event_AllSpin -= OnWheelSpin;
            MainGameHostEx.s_Event_SpinRequest -= OnSpinRequest;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Calling Init again would subscribe both handlers a second time.
            m_ReelsCount = m_ReelAry.Length;

            MainGameHostEx.s_Event_SpinRequest += OnSpinRequest;
            m_WheelCtrl.Event_AllSpin += OnWheelSpin;
        }

        /// <summary>
        /// 解析库存
        /// </summary>
        /// <param name="GoldAry"></param>
        /// <param name="ResultList"></param>
        public void ParseGoleReel(short[] GoldAry, List<short[]> ResultList)
        {
            bool IsCheckDragonWheelHitLine = true;

            for (int i = 0; i < m_ReelsCount; ++i)
            {
                if(ResultList != null)
                {
                    // A column's dragon flag is true when its result contains ST.S10 or ST.S2.
                    // When ResultList is null the flag stays true for every column. GoldAry and
                    // ResultList need at least m_ReelsCount entries.
                    IsCheckDragonWheelHitLine = Array.FindIndex(ResultList[i], (s) => s == (short)ST.S10 || s == (short)ST.S2) > -1;
                }

                m_ReelAry[i].SetResult(GoldAry[i] == 1, IsCheckDragonWheelHitLine);
            }
        }

        /// <summary>
        /// 顯示結果輪盤
        /// </summary>
        /// <param name="Index"></param>
        public void ShowRealGoldReel(int Index)
        {
            m_ReelAry[Index].ShowRealWheel();
            m_ReelAry[Index].HideFakeWheel();

            // The cast throws InvalidCastException if the wheel at Index is not a G77_WheelEx.
            G77_WheelEx Reel = (G77_WheelEx)(m_WheelCtrl.WheelAry[Index]);

            Reel.DontAddGoldReel();

            // HideFakeWheel has cleared all five cells, so this enables cells 0–3 and leaves cell
            // 4 hidden, with one AddGoldReel per cell.
            for(int i = 0; i < 4; ++i)
            {
                Reel.AddGoldReel();
                m_ReelAry[Index].AddTagetFakeWheel(i);
            }
        }

        /// <summary>
        /// 轉動
        /// </summary>
        private void OnWheelSpin()
        {
            for(int i = 0; i < m_ReelsCount; ++i)
            {
                m_ReelAry[i].HideRealWheel();
            }
        }

        /// <summary>
        /// 監聽Server Response
        /// </summary>
        /// <param name="Args"></param>
        private bool OnSpinRequest(EventArgs Args)
        {
            SlotGameEx.SpinResultExArgs SpinResultArgs = Args as SlotGameEx.SpinResultExArgs;

            // 解析
            ParseGoleReel(SpinResultArgs.ExtraInfo.ToArray<short>("gold"),
                          SpinResultArgs.WheelResultArgsList[0].ResultAry);

            return false;
        }
    }
}
