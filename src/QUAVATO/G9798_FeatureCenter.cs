/*
 * Connects the host slot game with a feature game. On start it loads score tables keyed by line
 * bet and restores wheel symbols and score labels from the saved game state. On each spin result
 * it writes formatted scores onto each wheel, and on a bet change it picks the matching score
 * table again. OnStartGame builds the bet thresholds and score tables that GetCurrentBetSetting
 * and GetRandomScore read, so it must run before either is used. The show and hide calls raise
 * events to the feature game and switch the input-blocking root on or off.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 用來管理遊戲本體需要與特色類遊戲互動的資料
    /// </summary>
    public class G9798_FeatureCenter : MonoBehaviour
    {
        /// <summary>
        /// Only the first instance to wake is stored, but OnDestroy sets this to null whichever
        /// instance is destroyed.
        /// </summary>
        public static G9798_FeatureCenter Instance = null;

        // 通知特遊顯示遊戲場景事件
        public Action Event_ShowMainGameScenery;
        // 通知特遊隱藏遊戲場景事件
        public Action Event_HideMainGameScenery;
        // 要求特遊顯示轉輪盤面特定人像事件(Wheel Index, Sym Index)
        public Action<int, int> Event_SetSymbolShowInfo;
        //轉輪控制器
        public UGUI_WheelBlockControllerEx WheelCtrl;
        // 特遊內部獨立伺服器
        public G9798_SecondSymFeature MGFeatureRemote;
        // 特殊玩法進度條管理器
        public G9798_InGameJPExtraCtrl InGameJPExtraCtrl;
        /// <summary>
        /// 切換來源遊戲與特色遊戲的遮罩
        /// </summary>
        public GameObject SliceInputRoot;
        /// <summary>
        /// 特色遊戲的人物轉輪圖示，用來查詢item的型態對應的圖片
        /// </summary>
        public GameObject FeatureSymRoot;

        [Header("Properties")]
        public Color DarkSymbolColor = new Color(100f, 100f, 100f);
        public readonly Color OriginSymbolColor = new Color(255, 255, 255);
        public readonly Vector3 VectorOne = Vector3.one;
        /// <summary>
        /// The Vector3 initializers convert implicitly to Vector2, so only their x and y are kept.
        /// </summary>
        public Vector2 ScoreNormalVect = new Vector3(0.8f, 0.8f);
        public Vector2 ScoreKVect = new Vector3(0.72f, 0.72f);

        // 取得轉輪icon
        public SlotGameEx.SymbolInfomation GetFeatureSymInfo;

        // 有任何改變遊戲狀態或停轉都要特別檢查目前轉輪是否還有特殊道具不需結算，並且通知遊戲本體繼續進行。
        [HideInInspector]
        public bool CheckFeatureGameTime = false;

        // 供特遊取用的押注資訊清單
        private long[] m_FeatureBetAry;
        /// <summary>
        /// Entry i is the multiplier table for the line-bet threshold at m_FeatureBetAry[i].
        /// </summary>
        private List<long[]> m_FeatureScoreList;
        /// <summary>
        /// Length of the selected multiplier table, used as the exclusive upper bound for random
        /// picks.
        /// </summary>
        private int m_CurrentScoreAryLangth;
        /// <summary>
        /// Stays -1 until a threshold at or below the current bet is found; while -1,
        /// GetRandomScore returns an empty string.
        /// </summary>
        private int m_CurrentLineBetIndex = -1;
        private long m_CurrentLineBet;

        /// <summary>
        /// MonoBehaviour.Awake
        /// </summary>
        private void Awake()
        {
            // 設定單件物件
            if (Instance == null)
            {
                Instance = this;
            }
            // Hooks two static host events and the GDK bet-change event; OnDestroy removes the
            // same three handlers.
            MainGameHostEx.s_Event_AfterStartGameRequest += OnStartGame;
            MainGameHostEx.s_Event_SpinRequest += OnGetSpinRequest;
            SlotGDK.Instance.Event_ClickChangeBet += OnChangeBet;
        }

        private void OnDestroy()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnStartGame;
            MainGameHostEx.s_Event_SpinRequest -= OnGetSpinRequest;
            SlotGDK.Instance.Event_ClickChangeBet -= OnChangeBet;

            Event_ShowMainGameScenery = null;
            Event_HideMainGameScenery = null;
            m_FeatureBetAry = null;
            if (m_FeatureScoreList != null)
            {
                m_FeatureScoreList.Clear();
                m_FeatureScoreList = null;
            }
            GetFeatureSymInfo = null;
            Instance = null;
        }

        #region Public Func
        /// <summary>
        /// 隨機取得目前特色結算的其中一筆資料
        /// </summary>
        public string GetRandomScore()
        {
            // Example: if the total bet is 50 and the picked multiplier is 300, the result is
            // 15000, which is shown as "15K".
            if(m_CurrentLineBetIndex > -1)
            {
                //隨機取得現在押注對應的得分表
                var getIndex = UnityEngine.Random.Range(0, m_CurrentScoreAryLangth);
                var getScore = m_FeatureScoreList[m_CurrentLineBetIndex][getIndex];
                //押注 * 得分
                long getResultScore = (long)SlotGameEx.SlotGameDataEx.s_dTotalBetValue * getScore;
                return ChangeScoreToStr(getResultScore);
            }
            return string.Empty;
        }
        private void GetCurrentBetSetting()
        {
            //取得現在押注
            m_CurrentLineBet = (long)SlotGameEx.SlotGameDataEx.s_dBetValue;
            //取得押注對應的得分表
            m_CurrentLineBetIndex = Array.FindLastIndex(m_FeatureBetAry, b => b <= m_CurrentLineBet);
            // The length is updated only on a match, so on -1 the old length stays but is not
            // used.
            if (m_CurrentLineBetIndex > -1)
                m_CurrentScoreAryLangth = m_FeatureScoreList[m_CurrentLineBetIndex].Length;
        }
        /// <summary>
        /// 將結算分數轉換為文字
        /// </summary>
        public string ChangeScoreToStr(long ScoreValue)
        {
            string getScoreString = string.Empty;
            // Integer division truncates first, and then one decimal is kept by dividing by 10:
            // 12,345,678,901 / 100,000,000 = 123, which becomes "12.3B".
            if (ScoreValue >= 10000000000L)
            {                  
                double getScore = ScoreValue / 100000000L;
                double resultScore = Math.Floor(getScore);
                getScoreString = (resultScore / 10.0).ToString("#.#") + "B";
            }
            else if (ScoreValue >= 10000000)
            {                
                // 12,345,678 / 100,000 = 123, which becomes "12.3M".
                double getScore = ScoreValue / 100000L;
                double resultScore = Math.Floor(getScore);
                getScoreString = (resultScore / 10.0).ToString("#.#") + "M";
            }
            else if (ScoreValue >= 10000)
            {
                // 15,000 / 100 = 150, and 15 formats as "15K" because "#.#" drops a trailing zero.
                double getScore = ScoreValue / 100L;
                double resultScore = Math.Floor(getScore);
                getScoreString = (resultScore / 10.0).ToString("#.#") + "K";
            }
            else
            {
                // Values below 10,000 are shown without a suffix; for example, 999 becomes "999".
                getScoreString = (ScoreValue).ToString("#.#");
            }
            return getScoreString;
        }

        /// <summary>
        /// 由本身通知from遊戲要顯示遊戲場景
        /// </summary>
        public void CallShowMainGameScenery()
        {
            //通知外部遊戲顯示遊戲場景
            if (Event_ShowMainGameScenery != null)
            {
                // Listeners are notified before the input-blocking root is switched on.
                Event_ShowMainGameScenery();
            }

            //封鎖對外遊戲場景的觸發操作
            SliceInputRoot.gameObject.SetActive(true);
        }
        /// <summary>
        /// 由內部通知from遊戲要隱藏遊戲場景
        /// </summary>
        public void CallHideMainGameScenery()
        {
            //通知from遊戲隱藏遊戲場景
            if (Event_HideMainGameScenery != null)
            {
                // Listeners are notified before the input-blocking root is switched off.
                Event_HideMainGameScenery();
            }
            //解除封鎖外遊戲場景的觸發操作
            SliceInputRoot.gameObject.SetActive(false);
        }

        public void CallSetSymbolShowInfo(int WheelIndex, int SymbolIndex)
        {
            if (Event_SetSymbolShowInfo != null)
                Event_SetSymbolShowInfo(WheelIndex, SymbolIndex);
        }

        public Vector3 GetTextNewScale(string Str)
        {
            // Labels ending in "M" or "B" get 0.8 and all other labels get 0.72; the Vector2
            // result converts to a Vector3 with z set to 0.
            if (Str.Contains("M") || Str.Contains("B"))
                return ScoreNormalVect;
            else
                return ScoreKVect;
        }
        #endregion
        #region  OnEvent
        /// <summary>
        /// 接收Host開始遊戲時的資訊
        /// </summary>
        private void OnStartGame(EventArgs Args)
        {
            // 處理開始遊戲時收到的資訊
            SlotGameEx.StartGameExArgs getStartArg = Args as SlotGameEx.StartGameExArgs;
            // Each "feature_bet" entry holds a "line_bet" threshold and its "multiple" array.
            JSON[] getFeatureJsonAry = getStartArg.ExtraInfo.ToArray<JSON>("feature_bet");           

            int i = 0;
            int getLength = getFeatureJsonAry.Length;

            // Both tables are rebuilt on every start, which replaces any earlier data.
            m_FeatureBetAry = new long[getLength];
            m_FeatureScoreList = new List<long[]>(getLength);
            for (i = 0; i < getLength; i++)
            {
                JSON getTmpJson = getFeatureJsonAry[i];
                m_FeatureBetAry[i] = getTmpJson.ToInt64("line_bet");
                m_FeatureScoreList.Add(getTmpJson.ToArray<long>("multiple"));
            }
            //設定初次取得的押注設定
            GetCurrentBetSetting();

            //設定轉輪假資料
            MainGameHostEx.MonoRef.GetWheelsBlockManagerEx.SetFakeWheelsData(getStartArg.FakeWheelDataList);
            //判斷啟動時是否特色遊戲有在進行中.
            if (getStartArg.GameStatusData.SGState != SlotGameEx.SpecialGameState.INIT &&
                getStartArg.GameStatusData.SpecialGameID == 1)
            {
                //設定轉輪上的結算值
                JSON sgMapData = getStartArg.GameStatusData.SpecialGameJsonData.ToJSON("sg_map");
                // Under key "40" there is one list per wheel, each holding a score per symbol
                // position.
                if (sgMapData != null && sgMapData.fields.ContainsKey("40")) // 40 = 特色遊戲進行中的結果
                {
                    IList getExtraInfo = sgMapData.fields["40"] as IList;
                    long getScore = 0;
                    for (i = 0; i < getExtraInfo.Count; i++)
                    {
                        // The wheel is chosen by the position of its list in the outer list.
                        G9798_WheelEx tmpWheelEx = WheelCtrl.WheelAry[i] as G9798_WheelEx;
                        IList getSymbolIndexAry = getExtraInfo[i] as IList;

                        string getShowString = string.Empty;
                        for (int j = 0; j < getSymbolIndexAry.Count; j++)
                        {
                            getScore = Convert.ToInt64(getSymbolIndexAry[j]);

                            // A score of zero or below clears the label at that position.
                            if (getScore > 0)
                            {
                                getShowString = ChangeScoreToStr(getScore);
                            }
                            else
                            {
                                getShowString = string.Empty;
                            }
                            tmpWheelEx.ChangeScore(j, getShowString);
                        }                       
                    }
                }                
            }
            //隱藏遊戲時的參數
            if (getStartArg.GameStatusData.SpecialGameID == 0 &&
                getStartArg.GameStatusData.SGState == SlotGameEx.SpecialGameState.INIT)
            {
                // Runs only when no special game is active, to restore the feature symbols left on
                // the reels.
                JSON getSGMap = getStartArg.GameStatusData.SpecialGameJsonData.ToJSON("sg_map");
                //取得拉霸遊戲的特遊結果
                JSON[] getMGMap = getSGMap.ToArray<JSON>("10"); // 10 = Master Game
                JSON getFeatureItem = null;
                // Starts at 0 to match the wheel 0 chosen in advance, so the wheel is looked up
                // again only when "x" changes between entries.
                int getWheelIndex = 0;
                int getSymbolIndex = -1;
                short getSymbolValue;
                G9798_WheelEx tmpChangeFeatureWheel = WheelCtrl.WheelAry[0] as G9798_WheelEx;
                i = 0;
                getLength = getMGMap.Length;
                for (; i < getLength; i++)
                {
                    getFeatureItem = getMGMap[i];
                    //hack : 當輪號不連續時，
                    //代表不同轉輪，要重新設定改變的角色
                    if(getWheelIndex != getFeatureItem.ToInt("x"))
                    {
                        getWheelIndex = getFeatureItem.ToInt("x");
                        tmpChangeFeatureWheel = WheelCtrl.WheelAry[getWheelIndex] as G9798_WheelEx;
                    }                    
                    // "y" is the symbol position on the wheel and "sym" is the new symbol value.
                    getSymbolIndex = getFeatureItem.ToInt("y");
                    getSymbolValue = getFeatureItem.ToInt16("sym");
                    tmpChangeFeatureWheel.ChangeTargetSymbol(getSymbolIndex, getSymbolValue);
                    // Each swapped symbol has its score label cleared.
                    tmpChangeFeatureWheel.ChangeScore(getSymbolIndex,string.Empty);
                }
            }

            //儲存特色結算的symbol 設定
            GetFeatureSymInfo = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(4, 0);
        }
        /// <summary>
        /// 當接收到Host的第二次start時，通知內部
        /// </summary>
        private void OnSecondStartGame(EventArgs Args)
        {
        }
        #endregion
        
        #region Get Response 一般回應階段
        /// <summary>
        /// After every wheel is updated, the method always returns false.
        /// </summary>
        private bool OnGetSpinRequest(EventArgs Args)
        {
            SlotGameEx.SpinResultExArgs getSpinArgs = Args as SlotGameEx.SpinResultExArgs;
            // "feature" holds one board per wheel, and each board holds one score per symbol
            // position.
            IList getScoreResult = getSpinArgs.ExtraInfo.fields["feature"] as IList;
            long getCurScore = 0;
            for (int i = 0; i < getScoreResult.Count; i++)
            {

                IList getBoard = getScoreResult[i] as IList;
                // All labels for a wheel are formatted first so the wheel gets a single
                // SetResultScore call.
                string[] getWheelScore = new string[getBoard.Count];
                for (int j = 0; j < getBoard.Count; j++)
                {
                    getCurScore = Convert.ToInt64(getBoard[j]);
                    if (getCurScore > 0)
                    {
                        getWheelScore[j] = ChangeScoreToStr(getCurScore);
                    }
                    else
                    {
                        getWheelScore[j] = string.Empty;
                    }
                }
                // Board i is applied to wheel i, so the boards are expected to line up with
                // WheelAry.
                G9798_WheelEx tmpTargetWheel = WheelCtrl.WheelAry[i] as G9798_WheelEx;
                tmpTargetWheel.SetResultScore(getWheelScore);
            }

            return false;
        }
        #endregion
        private void OnChangeBet()
        {
            // The table is looked up again only when the bet differs from the cached line bet, so
            // choosing the same bet again does nothing.
            if (m_CurrentLineBet != (long)SlotGameEx.SlotGameDataEx.s_dBetValue)
                GetCurrentBetSetting();
        }
    }
}
