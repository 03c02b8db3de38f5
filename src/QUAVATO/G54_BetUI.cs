/*
 * Keeps the golden symbols, the big and small bet boards and the jackpot pool boards in step with
 * the current line bet. OnStartGameRequest reads bet thresholds from the "gold_sym" extra info and
 * the fake wheel strips. ChangeBetAndSymbol then marks each item whose BetValue is at or below the
 * bet as golden, recolours both boards and swaps normal and golden symbol IDs on the strips and
 * visible wheels. A bet change pops up the big board and schedules a DOTween delayed call that
 * swaps back to the small board. A spin does that swap at once.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using QUAVATO.SlotGameEx;
using SlotGDKObj = SlotGDK;
using UnityEngine;

namespace QUAVATO
{
    public class G54_BetUI : MonoBehaviour
    {
        [SerializeField]
        private MainGameHostEx m_MainGameHost;
        [SerializeField]
        private WheelBlockControllerEx m_WheelBlockCtrl;
        [SerializeField]
        private InGameJackpotPoolsCtrl m_InGameJPCtrl;
        [SerializeField]
        private G54_BetUIBoard m_BigBoard;
        [SerializeField]
        private G54_BetUIBoard m_SmallBoard;

        /// <summary>要顯示的轉輪資訊</summary>
        private List<short[]> m_FakeWheelDataList;
        /// <summary>
        /// Bet thresholds, each with a normal and golden symbol ID. The list is replaced only when
        /// the start-game extra info carries "gold_sym"; otherwise the previous list, empty at
        /// first, stays.
        /// </summary>
        private List<GoldBetItem> m_BetItemList = new List<GoldBetItem>();
        /// <summary>
        /// Cached count used as the loop bound everywhere. It is set only in OnStartGameRequest, so
        /// it stays 0 until the first start-game request.
        /// </summary>
        private int m_BetItemListLength;
        /// <summary>
        /// DOTween id of the pending board hide, which lets StopWaitForHideBetBoard and OnSpin find
        /// and kill it.
        /// </summary>
        private const string c_WaitForHideBetBoardTweenKey = "WaitForHideBetBoardTween";
        [SerializeField]
        private float m_HideBoardTime = 1.5f;
        /// <summary>
        /// False until the first start-game request finishes. ChangeSymbolColor fades the big
        /// board's symbols only after that, so the initial setup is applied without tweens.
        /// </summary>
        private bool m_BetUIInit = false;

        private void Awake()
        {
            m_BigBoard.gameObject.SetActive(true);
            m_SmallBoard.gameObject.SetActive(true);

            SlotGDKObj.Instance.Event_ClickChangeBet += OnChangeBet;
            SlotGDKObj.Instance.Event_Spin += OnSpin;
            MainGameHostEx.s_Event_AfterStartGameRequest += OnStartGameRequest;
        }
        /// <summary>
        /// Each subscription made in Awake is removed here, and a pending hide is killed so its
        /// callback cannot touch destroyed boards.
        /// </summary>
        private void OnDestroy()
        {
            SlotGDKObj.Instance.Event_ClickChangeBet -= OnChangeBet;
            SlotGDKObj.Instance.Event_Spin -= OnSpin;
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnStartGameRequest;
            StopWaitForHideBetBoard();
        }
        /// <summary>
        /// Replaces the strips and at once reapplies the current golden flags, so their IDs match
        /// the bets already marked.
        /// </summary>
        public void SetFakeWheelDataArray(List<short[]> FakeList)
        {
            m_FakeWheelDataList = FakeList;
            ChangeSymbolWithSymbolIDAry();
        }

        private void ChangeBetAndSymbol(double LineBet)
        {
            // GoldenCount is the number of golden items before this change. All flags are cleared
            // so only the items selected below end up golden.
            Int16 GoldenCount = 0;
            Int16 NowGoldenCount = 0;
            for(int i = 0, amount = m_BetItemListLength; i < amount; ++i)
            {
                if(m_BetItemList[i].IsGolden == true)
                {
                    GoldenCount++;
                }
                m_BetItemList[i].IsGolden = false;
            }

            // An item turns golden when its threshold is at or below the line bet, so raising the
            // bet only adds golden items and lowering it only removes them.
            List<GoldBetItem> GoldItemList = m_BetItemList.FindAll(
                delegate (GoldBetItem o) { return o.BetValue <= LineBet; }
                );
            NowGoldenCount = (Int16)GoldItemList.Count;
            // SortIndex is the lowest GoldSymbolID minus 15 among golden items, and stays 4 when
            // none is golden. Example: golden items with GoldSymbolID 17 and 19 give min(4, 2, 4)
            // = 2, so the boards show symbols from index 2 upward.
            Int32 SortIndex = 4;
            for (Int32 i = 0; i < NowGoldenCount; ++i)
            {                
                GoldItemList[i].IsGolden = true;
                Int32 NowIndex = GoldItemList[i].GoldSymbolID - 15;
                if (NowIndex < SortIndex)
                {
                    SortIndex = NowIndex;
                }
            }

            // Sounds play only when some item was already golden, so the first setup, where
            // nothing was golden yet, is silent. An unchanged count plays nothing.
            if(GoldenCount>0)
            {
                if(NowGoldenCount > GoldenCount)
                {
                    PlayOnSound();
                }
                else if (NowGoldenCount < GoldenCount)
                {
                    PlayOffSound();
                }
            }

            ChangeSymbolColor(SortIndex);
            // Runs after the flags are final, because CheckChangeSymbolID reads IsGolden to pick
            // each swap direction.
            ChangeSymbolWithSymbolIDAry(true);
        }

        private void ChangeJackpotPoolEnable()
        {
            // The loop stops one short of the list length, so pool board i follows bet item i for
            // every item except the last. The last item's golden state never reaches a pool board
            // here. An empty list skips the loop.
            for(int i = 0 , amount = m_BetItemListLength - 1; i < amount; ++i)
            {
                if(m_BetItemList[i].IsGolden == true)
                {
                    m_InGameJPCtrl.ShowJackpotPoolBaord(i);
                }
                else
                {
                    m_InGameJPCtrl.HideJackpotPoolBaord(i);
                }
            }
        }

        private void WaitForHideBetBoard()
        {
            // Cancelling first means each bet change restarts the m_HideBoardTime countdown (1.5 s
            // by default) instead of stacking callbacks.
            StopWaitForHideBetBoard();
            DOVirtual.DelayedCall(m_HideBoardTime, delegate ()
            {
                m_BigBoard.HideAllParticle();
                m_BigBoard.HideBoard();
                m_SmallBoard.ShowBoardWithoutTween();

            }).SetId(c_WaitForHideBetBoardTweenKey);
        }

        private void StopWaitForHideBetBoard()
        {
            if (DOTween.IsTweening(c_WaitForHideBetBoardTweenKey))
            {
                DOTween.Kill(c_WaitForHideBetBoardTweenKey);
            }
        }

        ///<summary>使用 Index 更改圖示和金色盤面</summary>
        public void ChangeSymbolColor(Int32 NowGoldenLevel)
        {
            //更改圖示
            m_BigBoard.ShowGoldenSymbol(NowGoldenLevel, m_BetUIInit);
            // The small board always switches symbols instantly, while the big board fades them
            // once m_BetUIInit is set.
            m_SmallBoard.ShowGoldenSymbol(NowGoldenLevel, false);
        }

        ///<summary>使用 SymbolIDAry 更改圖示</summary>
        public void ChangeSymbolWithSymbolIDAry(bool IsNeedChangeResultWheel = false)
        {
            //替换假数据
            for (int i = 0, amount = m_FakeWheelDataList.Count; i < amount; ++i)
            {
                // Needs m_FakeWheelDataList to be set first. Each strip array is edited in place,
                // so whoever else holds these arrays sees the swapped IDs too.
                Int16[] wheelData = m_FakeWheelDataList[i];
                for (int j = 0, amount2 = wheelData.Length; j < amount2; ++j)
                {
                    Int16 newSymbolID = CheckChangeSymbolID(wheelData[j]);
                    // Zero means no swap applies, so the original ID is kept.
                    if (newSymbolID > 0)
                    {
                        wheelData[j] = newSymbolID;
                    }
                }
            }
            m_WheelBlockCtrl.SetWheelData(m_FakeWheelDataList);
            // With the flag set, the symbols already on the wheels are swapped too, not only the
            // strips passed to SetWheelData.
            if (IsNeedChangeResultWheel == true)
            {
                for(Int32 i = 0, amount = m_WheelBlockCtrl.WheelAry.Length; i < amount; ++i)
                {
                    WheelEx NowWheel = m_WheelBlockCtrl.WheelAry[i];
                    for (Int32 j1 = 0; j1 < NowWheel.SymbolAmount; ++j1)
                    {
                        SymbolEx NowSymbol = NowWheel.SymbolAry[j1];
                        Int16 NowSymbolID = CheckChangeSymbolID((Int16)NowSymbol.SymbolInfo.SymbolID);
                        if (NowSymbolID > 0)
                        {
                            NowSymbol.ChangeSymbol(m_WheelBlockCtrl.GetSymbolInfo(NowSymbolID));
                        }
                    }
                }
            }
        }

        private Int16 CheckChangeSymbolID(Int16 OriginSymbolID)
        {
            Int16 NewSymbolID = 0;
            // Only IDs 15 to 23 are candidates; anything else returns 0. Golden items map normal
            // to gold, and other items map gold back to normal. For example, an item with
            // NormalSymbolID 15 and GoldSymbolID 19 turns 15 into 19 while golden, and 19 into 15
            // once not. The loop does not break, so if several items match, the last one wins.
            if (OriginSymbolID < 24 && OriginSymbolID > 14)
            {
                for (int i = 0, amount = m_BetItemListLength; i < amount; ++i)
                {
                    if(m_BetItemList[i].IsGolden)
                    {
                        if (OriginSymbolID == m_BetItemList[i].NormalSymbolID)
                        {
                            NewSymbolID = (Int16)m_BetItemList[i].GoldSymbolID;
                        }
                    }
                    else
                    {
                        if (OriginSymbolID == m_BetItemList[i].GoldSymbolID)
                        {
                            NewSymbolID = (Int16)m_BetItemList[i].NormalSymbolID;
                        }
                    }
                    
                }
            }
            return NewSymbolID;
        }
        private void OnStartGameRequest(EventArgs Args)
        {
            SlotGameEx.StartGameExArgs concerateArgs = Args as SlotGameEx.StartGameExArgs;
            // Only the first fake wheel set is used. In each "gold_sym" entry, the "sym" array
            // holds the normal ID at index 0 and the golden ID at index 1, and "value" is the bet
            // threshold.
            m_FakeWheelDataList = concerateArgs.FakeWheelDataList[0].FakeWheelDataAry;
            if (concerateArgs.ExtraInfo != null && concerateArgs.ExtraInfo.fields.ContainsKey("gold_sym"))
            {
                JSON[] extra = concerateArgs.ExtraInfo.ToArray<JSON>("gold_sym");
                Int32 Length = extra.Length;
                m_BetItemList = new List<GoldBetItem>();
                for (int i = 0; i < Length; ++i)
                {
                    JSON item = extra[i];
                    GoldBetItem goldBetItem = new GoldBetItem();
                    Int32[] symValueAry = item.ToArray<Int32>("sym");
                    goldBetItem.NormalSymbolID = symValueAry[0];
                    goldBetItem.GoldSymbolID = symValueAry[1];
                    goldBetItem.BetValue = item.ToDouble("value");
                    m_BetItemList.Add(goldBetItem);
                }
            }
            m_BetItemListLength = m_BetItemList.Count;
            // The game starts with only the small board. The golden state is applied before
            // m_BetUIInit is set, so this pass uses no fades and, with nothing golden before, no
            // sound.
            m_BigBoard.gameObject.SetActive(false);
            m_SmallBoard.gameObject.SetActive(true);
            ChangeBetAndSymbol(SlotGameDataEx.s_dBetValue);
            ChangeJackpotPoolEnable();
            m_BetUIInit = true;
        }

        /// <summary>點選更換 bet 時會被呼叫的事件</summary>
        private void OnChangeBet()
        {
            // The pending hide is killed before the big board is shown, and a new one is scheduled
            // last. The board therefore collapses m_HideBoardTime after the latest bet change.
            StopWaitForHideBetBoard();
            m_BigBoard.ShowBoard();
            m_SmallBoard.HideBoard();
            ChangeBetAndSymbol(SlotGameDataEx.s_dBetValue);
            ChangeJackpotPoolEnable();
            WaitForHideBetBoard();
        }
        private void OnSpin()
        {
            // Does at once what the delayed hide callback would do, after cancelling that callback
            // so it does not run again later.
            if (DOTween.IsTweening(c_WaitForHideBetBoardTweenKey))
            {
                DOTween.Kill(c_WaitForHideBetBoardTweenKey);
            }
            m_BigBoard.HideAllParticle();
            m_BigBoard.HideBoard();
            m_SmallBoard.ShowBoardWithoutTween();
        }

        public bool[] GetGoldStatus()
        {
            // Snapshot of IsGolden in list order; it is an empty array before any start-game
            // request.
            bool[] StatusAry = new bool[m_BetItemListLength];
            for(int i = 0, amount = m_BetItemListLength; i < amount; ++i)
            {
                StatusAry[i] = m_BetItemList[i].IsGolden;
            }
            return StatusAry;
        }

        public void SetSmallBoardActive(bool IsActive)
        {
            m_SmallBoard.gameObject.SetActive(IsActive);
        }

        public double[] GetBetValueAry()
        {
            double[] BetAry = new double[m_BetItemListLength];
            for (int i = 0, amount = m_BetItemListLength; i < amount; ++i)
            {
                BetAry[i] = m_BetItemList[i].BetValue;
            }
            return BetAry;
        }

        public Int32 GetGoldBet()
        {
            // Index of the first golden item in list order, or -1 when none is golden.
            return m_BetItemList.FindIndex(delegate (GoldBetItem o) { return o.IsGolden; });
        }
        private void PlayOnSound()
        {
            SlotAudioManager.Instance.PlayOnce("03_GoldenSymbol_On");
        }
        private void PlayOffSound()
        {
            SlotAudioManager.Instance.PlayOnce("03_GoldenSymbol_Off");
        }

        /// <summary>
        /// One bet threshold with its pair of symbol IDs; IsGolden is recomputed on every bet
        /// change.
        /// </summary>
        public class GoldBetItem
        {
            public Double BetValue;
            public Int32 GoldSymbolID;
            public Int32 NormalSymbolID;
            public Boolean IsGolden;
        }
    }
}
