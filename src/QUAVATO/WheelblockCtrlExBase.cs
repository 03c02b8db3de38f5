using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Contract for one block of reels driven by WheelsBlockManagerEx; the manager relies on
    /// GameStatus plus Event_Finished and Event_PrewinStart.
    /// </summary>
    public abstract class WheelblockCtrlExBase : MonoBehaviour
    {
        //聲轉開始
        public System.Action Event_PrepareSpin;
        //全聲轉狀態
        public System.Action Event_AllSpin;
        //提前出獎通知 ( 提供出獎pos ID )
        public System.Action<Int32, Int32> Event_PrewinStart;
        //提前出獎轉停通知
        public System.Action<Int32, Int32> Event_PrewinFinished;
        //全轉停通知
        public System.Action<Int32> Event_AllStopped;
        //結束狀態通知
        public System.Action<int> Event_Finished;

        public GameObject ThisGameObject
        {
            get
            {
                // Exposes the GameObject so the manager can toggle ActiveOnStart without a
                // Component reference.
                return base.gameObject;
            }
        }

        /// <summary>
        /// 遊戲狀態
        /// </summary>
        [NonSerialized]
        public SlotGameEx.WheelStatus GameStatus;

        /// <summary>
        /// Receives the WheelIndex from WheelCtrlItem, which is also the key used to route results
        /// to this block.
        /// </summary>
        public abstract void Init(Int32 _wheelCtrlNo);

        public abstract void SetWheelData(List<Int16[]> FakeWheelResultAry, List<Int16[]> NowResultAry);

        public void SetWheelData(List<Int16[]> FakeWheelResultAry)
        {
            SetWheelData(FakeWheelResultAry, null);
        }

        /// <summary>
        /// 一般聲轉
        /// </summary>
        /// <param name="PlayMode"></param>
        public abstract void SpinAll(SlotGameEx.GamePlayMode PlayMode);

        /// <summary>
        /// 開始聲轉 請注意 聲轉為一次性設定
        /// 如果需聲轉不同方向 
        /// </summary>
        /// <param name="TargetRotInfo"></param>
        public abstract void SpinAll(SlotGameEx.WheelRotateInfo TargetRotInfo);
        
        /// <summary>
        /// 要求聲轉控制器回傳結果
        /// </summary>
        /// <param name="Args"></param>
        public abstract void SpinRequest(QUAVATO.SlotGameEx.WheelBlockResultArgs Args);

        /// <summary>
        /// 拉停。(WheelSlotMixedBase -> CustmoEvent_OnSpin -> Stop All)
        /// </summary>
        public abstract void StopAll();

        /// <summary>
        /// 隱藏越位的Symbol
        /// </summary>
        public abstract void HideOverFrameSymbol();
        
        /// <summary>
        /// 快轉。
        /// </summary>
        public abstract void QuickStop();

        /// <summary>
        /// 停止所有出獎線的Symbol動畫
        /// </summary>
        public abstract void StopAllSymbolsShowAnimation();
        
        /// <summary>
        /// 停止特殊遊戲相關的Symbol動畫
        /// </summary>
        public abstract void StopSGSymbolsShowAnimation();

        /// <summary>
        /// 停止所有的Symbol動畫
        /// </summary>
        /// <param name="BingoSymbolList"></param>
        /// <param name="IsSpecialGame"></param>
        public abstract void StopSymbolsShowAnimation(List<Int16[]> BingoSymbolList, bool IsSpecialGame);

        /// <summary>
        /// Show a bingo symbol(Prewin)
        /// </summary>
        /// <param name="AnimPosList"></param>
        public abstract void ShowBingoSymbolAnim(List<Int16[]> AnimPosList, bool IsSpecialSymbol);

        /// <summary>
        /// 依FrameIndex取得Symbol Transform
        /// </summary>
        /// <param name="wheelIndex">直列Index</param>
        /// <param name="FrameIndex">顯示遊戲畫面中的表格Index(由上到下)</param>
        /// <returns></returns>
        public abstract Transform GetSymbolTransByVisibleSortedIndex(Int32 wheelIndex, Int32 FrameIndex);
    }
}
