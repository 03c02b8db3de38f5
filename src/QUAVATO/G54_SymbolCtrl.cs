/*
 * Keeps slot symbols layered in the right front-to-back order and starts the extra effects when a
 * wheel stops. The wheel and controller events subscribed in OnEnable drive it. Symbol changes and
 * the start-game event set NGUI widget depths, and the stop-array build returns a per-wheel
 * highlight mask. Each wheel stop spawns scatter copies into the pool and sends wild coins to the
 * tree. Some scatter copies are recorded in m_ExistSymbolList so GrowSymbolUp and RevertSymbolDown
 * can move them by wheel index, and OnAllSpin empties both the pool and that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

namespace QUAVATO
{
    /// <summary> 符號表演控管 </summary>
    public class G54_SymbolCtrl : MonoBehaviour
    {
        [SerializeField] MainGameHostEx m_MainGameHost;
        [SerializeField] WheelBlockControllerEx m_WheelBlockController;
        [SerializeField] G54_SymbolShowCtrl m_SymbolShowCtrl;
        [Header("Show Panel or Pool"), SerializeField] SpawnPool m_Pool;
        [Header("Current Show Effect"), SerializeField] G54_Tree m_Tree;

        /// <summary>
        /// NGUI draws a higher depth in front, so scatter (50) covers stacked symbols (at most 24),
        /// wild (20) and plain symbols (1).
        /// </summary>
        private const int c_SYMBOL_NORMAL_DEPTH = 1;
        private const int c_SYMBOL_WILD_DEPTH = 20;
        /// <summary>
        /// Also used in OnSymbolChanged as the symbol ID limit below which a normal symbol gets a
        /// computed depth.
        /// </summary>
        private const int c_SYMBOL_BIG_DEPTH = 25;
        private const int c_SYMBOL_SCATTER_DEPTH = 50;

        private DynamicList<ExistSymbolItem> m_ExistSymbolList = new DynamicList<ExistSymbolItem>();

        /// <summary>
        /// Records a pooled scatter copy with its wheel and the local Y it had when recorded, so it
        /// can be raised by an offset and later put back exactly.
        /// </summary>
        private class ExistSymbolItem
        {
            public int WheelIndex;
            public GameObject SymbolObject;
            public float OriginY;

            public ExistSymbolItem(int WIndex,GameObject Child)
            {
                WheelIndex = WIndex;
                SymbolObject = Child;
                // OriginY is read once, right after the copy is spawned, so every later
                // GrowSymbolUp offset is measured from the spawned position and not from an
                // already raised one.
                OriginY = Child.transform.localPosition.y;
            }
        }

        #region MonoBehaviour

        void OnEnable()
        {
            //註冊事件: 停輪、換圖
            MainGameHostEx.s_Event_AfterStartGameRequest += OnAfterStartGame;
            // These subscriptions are added in OnEnable and removed in OnDisable, so a component
            // disabled and re-enabled keeps receiving these events.
            for (int i = 0,iMax= m_WheelBlockController.WheelAry.Length; i < iMax; i++)
            {
                m_WheelBlockController.WheelAry[i].Event_SymbolChanged += OnSymbolChanged;
                m_WheelBlockController.WheelAry[i].Event_WheelStopped += OnWheelStopped;
            }
            m_WheelBlockController.Event_AllSpin += OnAllSpin;
            m_WheelBlockController.Event_BuildStopShowArray += OnCheckResultHadSpecialSymbols;
        }

        void OnDisable()
        {
            //取消註冊事件: 停輪、換圖
            for (int i = 0, iMax = m_WheelBlockController.WheelAry.Length; i < iMax; i++)
            {
                m_WheelBlockController.WheelAry[i].Event_SymbolChanged -= OnSymbolChanged;
                m_WheelBlockController.WheelAry[i].Event_WheelStopped -= OnWheelStopped;
            }
            m_WheelBlockController.Event_AllSpin -= OnAllSpin;
            m_WheelBlockController.Event_BuildStopShowArray -= OnCheckResultHadSpecialSymbols;
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnAfterStartGame;
        }

        void OnDestroy()
        {
            //將pool中的物件資料還原
            m_Pool.DespawnAll();
        }

        #endregion

        /// <summary> 事件: 遊戲開始後請求 </summary>
        void OnAfterStartGame(EventArgs Args)
        {
            //重新設定每個輪子可視符號的深度
            for (int i = 0, iMax = m_WheelBlockController.WheelAry.Length; i < iMax; i++)
            {
                // Reapplies the depth rules to the visible rows only. Rows run top to bottom, so a
                // row whose depth is derived from the row above reads a neighbour that is already
                // updated.
                int dOutI = m_WheelBlockController.WheelAry[i].OutOfTopSymbolAmount;
                int dInMax = dOutI + m_WheelBlockController.WheelAry[i].VisibleSymbolAmount;
                for (int j = dOutI; j < dInMax; j++)
                {
                    OnSymbolChanged(i, j, m_WheelBlockController.WheelAry[i].SymbolAry[j]);
                }
            }
        }

        /// <summary> 事件: 判斷結果圖表中是否有bigsymbol</summary>
        List<short[]> OnCheckResultHadSpecialSymbols(WheelEx[] WheelAry, List<short[]> ResultList)
        {
            // Builds one 0/1 row per wheel over the visible positions, marking 1 once ID 2, 1 or 4
            // has appeared in that wheel.
            List<short[]> spResult = new List<short[]>();

            int wheelAmount = WheelAry.Length;
            //short data
            short bigAId = 2;
            short bigBId = 1;
            short bigCId = 4;

            bool isHeadNoTrigger = false;
            bool isOtherWheeltHadTrigger = false;
            for (int j = 0; j < wheelAmount; j++)
            {
                WheelEx wheel = WheelAry[j];

                short[] show = new short[wheel.VisibleSymbolAmount];
                bool isTrigger = false;
                int dInMax = wheel.OutOfTopSymbolAmount + wheel.VisibleSymbolAmount;
                for (int a = wheel.OutOfTopSymbolAmount; a < dInMax; a++)
                {
                    //其他輪子觸發就不算
                    if (isOtherWheeltHadTrigger)
                    {
                        // Reached only after an earlier non-head wheel had no match. Such wheels
                        // get an all-zero row but are still added, so the list keeps one row per
                        // wheel scanned.
                        show[a - wheel.OutOfTopSymbolAmount] = 0;
                    }
                    else
                    {
                        int symbId = ResultList[j][a];
                        if (symbId == bigAId || symbId == bigBId || symbId == bigCId)
                        {
                            isTrigger = true;
                        }
                        // isTrigger is not cleared between rows, so everything from the first
                        // matching row downward is 1: visible IDs 5, 2, 7 give the row 0, 1, 1.
                        show[a - wheel.OutOfTopSymbolAmount] = isTrigger ? (short)1 : (short)0;
                    }
                }
                //如果頭那輪沒有編號牌，就整個不運作
                if (j == 0 && !isTrigger)
                {
                    // A head wheel (index 0) without a match stops the scan at once.
                    isHeadNoTrigger = true;
                    break;
                }
                else if (!isTrigger)
                {
                    // This wheel's own row was built normally and is all zeros; the flag only
                    // affects the wheels after it.
                    isOtherWheeltHadTrigger = true;
                }
                spResult.Add(show);
            }
            //頭輪不中大symbol就return null
            if (isHeadNoTrigger)
            {
                // Callers get null, not an empty list, when wheel 0 has no match; otherwise they
                // get a row for every wheel.
                return null;
            }
            else
            {
                return spResult;
            }
        }

        /// <summary> 事件: 換圖了 </summary>
        void OnSymbolChanged(int WheelIndex, int SymbolIndex, SymbolEx SymbolObj)
        {
            // Scatter and wild symbols get fixed depths. Normal symbols with an ID below 25 get a
            // stacked depth, other normal symbols get 1, and any other type keeps its current
            // depth.
            UIWidget widget = SymbolObj.GetComponent<UIWidget>();
            //符號種類為Scatter
            if (SymbolObj.SymbolInfo.Type == SlotGameEx.SymbolType.Scatter)
            {
                widget.depth = c_SYMBOL_SCATTER_DEPTH;
            }
            //符號種類為Wild
            else if (SymbolObj.SymbolInfo.Type == SlotGameEx.SymbolType.Wild)
            {
                widget.depth = c_SYMBOL_WILD_DEPTH;
            }
            //種類為一般且為特殊符號
            else if (SymbolObj.SymbolInfo.Type == SlotGameEx.SymbolType.Normal)
            {
                int symbolID = SymbolObj.SymbolInfo.SymbolID;
                if (symbolID < c_SYMBOL_BIG_DEPTH)
                {
                    int value = c_SYMBOL_BIG_DEPTH;
                    // Looks at the slot directly above, wrapping to slot 8 when this is slot 0.
                    int index = SymbolIndex - 1;
                    if (index < 0)
                    {
                        index = 8;
                    }
                    SymbolEx upSymbol = m_WheelBlockController.WheelAry[WheelIndex].SymbolAry[index];
                    int upSymbolID = upSymbol.SymbolInfo.SymbolID;

                    //if upsymbol is feature then need check more 上上位置
                    if (upSymbolID >= 10 && upSymbolID < 15)
                    {
                        // If the slot above holds an ID from 10 to 14, the slot three positions up
                        // is compared instead; any negative result wraps to slot 8.
                        index = SymbolIndex - 3;
                        if (index < 0)
                        {
                            index = 8;
                        }
                        upSymbol = m_WheelBlockController.WheelAry[WheelIndex].SymbolAry[index];
                    }
                    if (upSymbol.SymbolInfo.SymbolID == symbolID)
                    {
                        UIWidget upWidget = upSymbol.GetComponent<UIWidget>();
                        // The same ID above places this widget one depth below that neighbour, so
                        // the upper part stays in front: a neighbour at 21 gives 20.
                        value = upWidget.depth - 1;
                    }
                    else
                    {
                        // Otherwise the depth comes from the ID: ID 3 gives 25 - 3 - 1 = 21, so
                        // lower IDs draw in front of higher ones.
                        value = c_SYMBOL_BIG_DEPTH - symbolID - 1;
                    }
                    widget.depth = value;
                }
                else
                {
                    widget.depth = c_SYMBOL_NORMAL_DEPTH;
                }
            }
        }

        /// <summary> 事件: 輪子停輪 </summary>
        void OnWheelStopped(int WheelIndex, SymbolEx[] SymbolAry)
        {
			//最後再至上往下找
			int dOutI = m_WheelBlockController.WheelAry[WheelIndex].OutOfTopSymbolAmount;
			// dInMax is the last visible index here (inclusive), unlike the exclusive bounds in
			// the other loops.
			int dInMax = dOutI + m_WheelBlockController.WheelAry[WheelIndex].VisibleSymbolAmount - 1;
			for (int i = dOutI; i <= dInMax; i++)
			{
				SymbolEx symbol = SymbolAry[i];
				if (symbol.SymbolInfo.Type == SlotGameEx.SymbolType.Scatter)
				{
					GameObject newSymbol = m_SymbolShowCtrl.CreateUpSymbolInPool(symbol, 1, false);
                    //params behavior
                    newSymbol.GetComponent<UIMultiAtlasAnimation>().ResetList();
                    newSymbol.GetComponent<UIMultiAtlasAnimation>().SetOriginSpriteIsNull();

                    // A scatter in the last visible row is never recorded, because the check reads
                    // the row below it. A copy is kept only if that row, or the last visible row,
                    // holds an ID from 10 to 14; with visible rows 3 to 5 and a scatter at 3, rows
                    // 4 and 5 are read.
                    if (i < dInMax)
                    {
                        int lastSymbolID = SymbolAry[i + 1].SymbolInfo.SymbolID;
                        int thisSymbolId = SymbolAry[dInMax].SymbolInfo.SymbolID;
                        //再判斷是否Feature左右是否有Feature格
                        if ((lastSymbolID < 15 && lastSymbolID >= 10) || (thisSymbolId < 15 && thisSymbolId >= 10))
                        {
                            m_ExistSymbolList.Add(new ExistSymbolItem(WheelIndex, newSymbol));
                        }
                    }
				}
				// Checked separately from scatter, so every visible wild starts its own coin
				// flight in G54_Tree with its wheel and row index.
				if (symbol.SymbolInfo.Type == SlotGameEx.SymbolType.Wild)
				{
					//WildSymbol 做出飛幣
					m_Tree.PlayFlyCoin(WheelIndex, i, symbol.transform);
				}
			}
        }

        /// <summary> 事件: 所有輪轉動 </summary>
        public void OnAllSpin()
        {
            //回收植物生長的pool
            m_Pool.DespawnAll();
            // The list holds pooled objects, so it is emptied together with the pool; otherwise
            // GrowSymbolUp could still move despawned objects.
            m_ExistSymbolList.Clear();
        }

        public void GrowSymbolUp(int WheelIndex,float AddHeight)
        {
            // Acts on the entry Find returns for this wheel; if none is recorded, the call does
            // nothing.
            ExistSymbolItem item = m_ExistSymbolList.Find(o => o.WheelIndex == WheelIndex);
            if (item != null)
            {
                // Sets Y to OriginY plus AddHeight, not the current Y plus it, so repeated calls
                // don't add up: OriginY 100 and AddHeight 30 give 130 every time. The two-value
                // Vector3 also sets local Z to 0.
                item.SymbolObject.transform.localPosition = new Vector3(item.SymbolObject.transform.localPosition.x, item.OriginY + AddHeight);
            }
        }
        public void RevertSymbolDown(int WheelIndex)
        {
            ExistSymbolItem item = m_ExistSymbolList.Find(o => o.WheelIndex == WheelIndex);
            if (item != null)
            {
                // Restores the recorded Y; like GrowSymbolUp, it sets local Z to 0.
                item.SymbolObject.transform.localPosition = new Vector3(item.SymbolObject.transform.localPosition.x, item.OriginY);
            }
        }
    }
}
