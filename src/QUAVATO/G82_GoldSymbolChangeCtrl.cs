/*
 * Works out a golden symbol level by comparing the current total bet with bet thresholds from the
 * start-game response. It then applies that level to the jackpot pool boards, to the small and big
 * level boards, and to the symbols already on the reels. Start-game data and bet changes both
 * recompute the level and then re-map every visible symbol. A dark flag, set by ChangeSymbolToDark
 * and cleared by ChangeSymbolRevert, overrides the symbol mapping. The big board's auto-hide is a
 * DOTween delayed call with a shared id, so spin preparation, a new level check and the timer
 * itself all coordinate through that id.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 金色图标控制器
    /// </summary>
    public class G82_GoldSymbolChangeCtrl : MonoBehaviour 
    {                       
        #region 在Editor設定資訊區
        [SerializeField] private UGUI_WheelBlockControllerEx m_WheelBlockControllerEx;
        [SerializeField] private InGameJackpotPoolsCtrl m_InGameJackpotCtrl = null;
        [SerializeField] private G82_BigActiveGoldenSymbolBoard m_BigActiveGoldenSymbolBoard = null;
        [SerializeField] private G82_SmallActiveGoldenSymbolBoard m_SmallActiveGoldenSymbolBoard = null;
        /// <summary>
        /// Each entry ties together the normal, golden and dark IDs of one symbol and the minimum
        /// level for its golden form; GetFiltSymbolId matches an entry by any of its three IDs.
        /// </summary>
        [SerializeField] private List<SymbolChangeInfo> m_SymbolChangeInfoList = null;
        #endregion 在Editor設定資訊區

        #region 動態生成相關參數區
        /// <summary>
        /// Stays 0 until the first level check; after that the lowest value is 1, which means no
        /// golden symbols.
        /// </summary>
        private int m_CurrentGoldenSymbolLevel;
        /// <summary>
        /// Bet thresholds in the order they were received; CheckGoldenSymbolevel lets the last
        /// threshold not above the bet win, so it picks the highest one reached only when the data
        /// arrives in ascending order.
        /// </summary>
        private List<double> m_ActiveGoldenSymbolLevelInfoKeyList = new List<double>();
        /// <summary>
        /// Maps each bet threshold to its level; a bet value repeated in the data makes
        /// Dictionary.Add throw.
        /// </summary>
        private Dictionary<double, int> m_ActiveGoldenSymbolLevelInfoDic = new Dictionary<double, int>();
        /// <summary>
        /// When true, GetFiltSymbolId returns the dark ID for every mapped symbol, whatever the
        /// level.
        /// </summary>
        private bool m_IsChangeDarkSymbolID = false;
        private int m_ActiveGoldenSymbolLevelInfoCount = 0;
        /// <summary>
        /// Id shared by every delayed hide of the big board, so a pending hide can be found and
        /// killed from anywhere in this class.
        /// </summary>
        private const string c_ActiveGoldenSymbolBoardDelayHideTweenKey = "ActiveGoldenSymbolBoardDelayHide";
        #endregion 動態生成相關參數區

        #region public get function
        public int GetCurrentGoldenSymbolLevel
        {
            get{return m_CurrentGoldenSymbolLevel ;}
        }
        #endregion public get function

        #region 基礎function區
        private void Awake()
        {
            // Until the start-game handler fills the thresholds, the count is 0, so a bet change
            // before that leaves the level at 1.
            m_WheelBlockControllerEx.Event_PrepareSpin += OnHideActiveGoldenSymbolBoard;
            MainGameHostEx.s_Event_AfterStartGameRequest += OnGetStartGameExtraData;
            SlotGDK.Instance.Event_ClickChangeBet += OnChangeBet;
        }

        private void OnDestroy()
        {
            m_WheelBlockControllerEx.Event_PrepareSpin -= OnHideActiveGoldenSymbolBoard;
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnGetStartGameExtraData;
            SlotGDK.Instance.Event_ClickChangeBet -= OnChangeBet;

            m_ActiveGoldenSymbolLevelInfoKeyList.Clear();
            m_ActiveGoldenSymbolLevelInfoKeyList = null;
            m_ActiveGoldenSymbolLevelInfoDic.Clear();
            m_ActiveGoldenSymbolLevelInfoDic = null;
            m_SymbolChangeInfoList.Clear();
            m_SymbolChangeInfoList = null;
        }
        #endregion 基礎function區

        #region function
        /// <summary>
        /// Rebuilds the thresholds from the "golden_symbol" array, whose items each carry a "bet"
        /// and a "level"; for example {bet 100, level 2} and {bet 500, level 3} give keys [100,
        /// 500].
        /// </summary>
        private void OnGetStartGameExtraData(System.EventArgs Args)
        {
            SlotGameEx.StartGameExArgs StartGameArg = Args as SlotGameEx.StartGameExArgs;
            JSON[] GoldenSymbolLevelInfo = StartGameArg.ExtraInfo.ToArray<JSON>("golden_symbol");
            m_ActiveGoldenSymbolLevelInfoDic.Clear();
            m_ActiveGoldenSymbolLevelInfoKeyList.Clear();
            m_ActiveGoldenSymbolLevelInfoCount = GoldenSymbolLevelInfo.Length;
            for(int LoopInfo = 0; LoopInfo < m_ActiveGoldenSymbolLevelInfoCount; LoopInfo++)
            {
                m_ActiveGoldenSymbolLevelInfoDic.Add(GoldenSymbolLevelInfo[LoopInfo].ToDouble("bet"), GoldenSymbolLevelInfo[LoopInfo].ToInt("level"));
                m_ActiveGoldenSymbolLevelInfoKeyList.Add(GoldenSymbolLevelInfo[LoopInfo].ToDouble("bet"));
            }
            
            // The big board pops up only when the game is not resuming into a special game;
            // otherwise it is hidden at once.
            bool IsShowActiveGoldenSymbolUI = StartGameArg.GameStatusData.SGState == SlotGameEx.SpecialGameState.NO_SG;
            CheckGoldenSymbolevel(IsShowActiveGoldenSymbolUI);
            ChangeCurrentResultSymbol();
        }

        private void OnChangeBet()
        {
            CheckGoldenSymbolevel(true);
            ChangeCurrentResultSymbol();
        }

        public void OnHideActiveGoldenSymbolBoard()
        {
            // Acts only while a delayed hide is pending; Kill stops it without running its
            // callback, so HideBoard is called here directly.
            if(DOTween.IsTweening(c_ActiveGoldenSymbolBoardDelayHideTweenKey) == true)
            {
                DOTween.Kill(c_ActiveGoldenSymbolBoardDelayHideTweenKey);
                m_BigActiveGoldenSymbolBoard.HideBoard();
            }
        }

        public void ChangeSymbolToDark()
        {
            // Only sets the flag; symbols already on the reels keep their IDs until
            // ChangeCurrentResultSymbol runs again.
            m_IsChangeDarkSymbolID = true;
        }

        public void ChangeSymbolRevert()
        {
            m_IsChangeDarkSymbolID = false;
            CheckGoldenSymbolevel(false);
            ChangeCurrentResultSymbol();
        }

        public void ReCheckBetAndJackpot()
        {
            // Recomputes the level and the jackpot boards without popping up the big board and
            // without re-mapping reel symbols.
            CheckGoldenSymbolevel(false);
        }

        private void CheckGoldenSymbolevel(bool IsShowGoldSymbolUI = true)
        {
            //等級最低為1,1為無金色imbol
            int GoldenSymbolLevel = 1;
            // Every threshold at or below the total bet overwrites the level, so the last match
            // wins; with thresholds [100, 500] mapped to levels [2, 3], a bet of 300 gives 2 and a
            // bet of 50 keeps 1.
            for (int LoopInfo = 0; LoopInfo < m_ActiveGoldenSymbolLevelInfoCount; LoopInfo++)
            {
                if(SlotGameEx.SlotGameDataEx.s_dTotalBetValue >= m_ActiveGoldenSymbolLevelInfoKeyList[LoopInfo])
                {
                    GoldenSymbolLevel = m_ActiveGoldenSymbolLevelInfoDic[m_ActiveGoldenSymbolLevelInfoKeyList[LoopInfo]];
                }
            }

            // Level L shows boards with index 5 - L and above: level 1 gives 4 and hides all four,
            // level 2 shows only index 3, and level 5 shows indices 0 to 3.
            int MinJackpotPoolLV = 4 - (GoldenSymbolLevel - 1);
            for(int LoopJackpot = 0; LoopJackpot < 4; LoopJackpot++)
            {
                if(LoopJackpot >= MinJackpotPoolLV)
                {
                    m_InGameJackpotCtrl.ShowJackpotPoolBaord(LoopJackpot);
                }
                else
                {
                    m_InGameJackpotCtrl.HideJackpotPoolBaord(LoopJackpot);
                }
            }
            
            // Stored before ChangeCurrentResultSymbol runs, so that GetFiltSymbolId sees the new
            // level.
            m_CurrentGoldenSymbolLevel = GoldenSymbolLevel;
            m_SmallActiveGoldenSymbolBoard.ChangeGoldenSymbolLevel(GoldenSymbolLevel);
            if(IsShowGoldSymbolUI)
            {
                m_BigActiveGoldenSymbolBoard.ChangeGoldenSymbolLevel(GoldenSymbolLevel);
                // A pending hide means the board is already up, so only the timer is killed;
                // otherwise the board is shown. Either way a fresh hide is scheduled after the
                // animation and show durations.
                if(DOTween.IsTweening(c_ActiveGoldenSymbolBoardDelayHideTweenKey) == true)
                {
                    DOTween.Kill(c_ActiveGoldenSymbolBoardDelayHideTweenKey);
                }
                else
                {
                    m_BigActiveGoldenSymbolBoard.ShowBoard();
                }
                DOVirtual.DelayedCall(G82_GameManager.MonoRef.m_fActiveGoldenSymbolBoardAnimaDuration + G82_GameManager.MonoRef.m_fActiveGoldenSymbolBoardShowDuration, () => {
                    m_BigActiveGoldenSymbolBoard.HideBoard();
                }).SetId(c_ActiveGoldenSymbolBoardDelayHideTweenKey);
            }
            else
            {
                m_BigActiveGoldenSymbolBoard.HideBoardImmediately();
            }
        }

        /// <summary>
        /// Walks every row of every wheel and rebuilds only the symbols whose filtered ID differs
        /// from their current one, creating the new info with CreateSymbolInfo(ChangeSymID, 0).
        /// </summary>
        private void ChangeCurrentResultSymbol()
        {
            UGUI_SymbolEx SymbolEx = null;
            for (int LoopCol = 0; LoopCol < m_WheelBlockControllerEx.WheelAry.Length; LoopCol++)
            {
                for (int LoopRow = 0; LoopRow < m_WheelBlockControllerEx.WheelAry[LoopCol].SymbolAmount; LoopRow++)
                {
                    SymbolEx = m_WheelBlockControllerEx.WheelAry[LoopCol].GetSymbolEx(LoopRow);
                    int ChangeSymID = GetFiltSymbolId(SymbolEx.m_SymbolInfo.SymbolID);

                    //有更換時才需要重建
                    if(SymbolEx.m_SymbolInfo.SymbolID != ChangeSymID)
                    {
                        SlotGameEx.SymbolInfomation CreateSymbolInfo = null;
                        CreateSymbolInfo = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(ChangeSymID, 0);
                        m_WheelBlockControllerEx.WheelAry[LoopCol].GetSymbolEx(LoopRow).ChangeSymbol(CreateSymbolInfo);
                    }
                }
            }
        }

        public int GetFiltSymbolId(int SymID)
        {
            // Find returns the first entry that holds SymID as any of its three IDs, so a symbol
            // that is currently golden or dark maps back through the same entry.
            SymbolChangeInfo WantChange = m_SymbolChangeInfoList.Find(searchSymbolChangeInfo => searchSymbolChangeInfo.m_NormalSymbolID == SymID 
                || searchSymbolChangeInfo.m_GoldenSymbolID == SymID || searchSymbolChangeInfo.m_DarkSymbolID == SymID);
            if(WantChange == null)
            {
                return SymID;
            }
            else
            {
                if(m_IsChangeDarkSymbolID == true)
                {
                    return WantChange.m_DarkSymbolID;
                }
                else
                {
                    // The golden ID is chosen only when the level reaches the gate and a golden ID
                    // is set; with gate 3 and level 2, the normal ID is returned.
                    if(m_CurrentGoldenSymbolLevel >= WantChange.m_GoldenSymbolLevelGate && WantChange.m_GoldenSymbolID != 0)
                    {
                        return WantChange.m_GoldenSymbolID;
                    }
                    return WantChange.m_NormalSymbolID;
                }
            }
        }

        /// <summary>
        /// Returns the thresholds in reverse order: keys [100, 500, 1000] give [1000, 500, 100].
        /// </summary>
        public double[] GetTotalBetAry()
        {
            int CountAry = m_ActiveGoldenSymbolLevelInfoKeyList.Count;
            double[] BetAry = new double[CountAry];
            for(int LoopIndex = 0; LoopIndex < CountAry; LoopIndex++)
            {
                BetAry[LoopIndex] = m_ActiveGoldenSymbolLevelInfoKeyList[CountAry - LoopIndex - 1];
            }
            return BetAry;
        }
        #endregion function
        #region Child Class
        [System.Serializable]
        private class SymbolChangeInfo
        {
            public int m_NormalSymbolID;
            public int m_GoldenSymbolID;
            public int m_DarkSymbolID;
            public int m_GoldenSymbolLevelGate;
        }
        #endregion Child Class
    }
}
