/*
 * Keeps per-bet feature award tables and the award list of each G82 wheel in step with server
 * data. Awake subscribes the handlers to host and GDK events and OnDestroy removes them.
 * Start-game data fills a list of bet thresholds with multiplier arrays, and the current level is
 * chosen from the total bet, again whenever the bet changes. Start, spin and special-game data
 * refill each wheel's AwardList from JSON keyed by the wheel index as a string. GetRandomAward
 * returns a random multiplier of the current level in Normal mode, otherwise the value set through
 * SetFeatureTargetAward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G82_FeatureSymbolManager : MonoBehaviour
    {
        /// ************************ Feature 專用的一個項目 Data ***********************
        private class FeatureAwardItem
        {
            /// <summary>
            /// Minimum total bet for this level, compared with s_dTotalBetValue in
            /// CheckSpecialSymbolAwardDisplay.
            /// </summary>
            public double TargetTotalBet;
            public double[] AwardMultiAry;
            public int AwardMultiAryLength;
            public FeatureAwardItem(double bet, double[] ary)
            {
                TargetTotalBet = bet;
                AwardMultiAry = ary;
                AwardMultiAryLength = ary.Length;
            }
        }

        [SerializeField]
        UGUI_WheelBlockControllerEx m_WheelCtrl;

        //feature 用ㄉ
        int m_NowFeatureLevelIndex = -1;
        /// <summary>
        /// Set only through SetFeatureTargetAward and returned by GetRandomAward outside Normal
        /// mode.
        /// </summary>
        double m_SpecialGameFeatureTargetAward;

        //避免有些事件會在全語系重載之前就先執行到了？
        List<FeatureAwardItem> m_FeatureAwardList;
        /// <summary>
        /// Set true after the first start-game data is parsed; until then OnUseItemCardInGame
        /// ignores its events.
        /// </summary>
        bool m_IsInit;

        #region Unity
        void Awake()
        {
            m_IsInit = false;
            m_FeatureAwardList = new List<FeatureAwardItem>();

            MainGameHostEx.s_Event_AfterStartGameRequest += OnGetStartGameExtraData;
            MainGameHostEx.s_Event_AfterStartGameRequestOnNotReload += OnUseItemCardInGame;
            MainGameHostEx.s_Event_SpinRequest += OnGetSpinExtraData;
            MainGameHostEx.s_Event_SGRequest += OnGetSGExtraData;
            SlotGDK.Instance.Event_ClickChangeBet += OnChangeBet;
        }

        void OnDestroy()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnGetStartGameExtraData;
            MainGameHostEx.s_Event_AfterStartGameRequestOnNotReload -= OnUseItemCardInGame;
            MainGameHostEx.s_Event_SpinRequest -= OnGetSpinExtraData;
            MainGameHostEx.s_Event_SGRequest -= OnGetSGExtraData;
            SlotGDK.Instance.Event_ClickChangeBet -= OnChangeBet;

            m_FeatureAwardList.Clear();
            m_FeatureAwardList = null;
        }
        #endregion

        #region Public Function
        public double GetRandomAward()
        {
            // The index is -1 before any table is loaded or when the bet is below every threshold,
            // giving 0.
            if (m_NowFeatureLevelIndex > -1)
            {
                if (MainGameHostEx.MonoRef.GetNowPlayMode() == SlotGameEx.GamePlayMode.Normal)
                {
                    // Random.Range with int bounds excludes the upper bound, so x is a valid
                    // index; for the sample table with a bet of 30000, level 1 is chosen and one
                    // of 40 to 68 comes back.
                    int x = UnityEngine.Random.Range(0, m_FeatureAwardList[m_NowFeatureLevelIndex].AwardMultiAryLength);
                    return m_FeatureAwardList[m_NowFeatureLevelIndex].AwardMultiAry[x];
                }
                return m_SpecialGameFeatureTargetAward;
            }
            return 0;
        }

        public void SetFeatureTargetAward(double Value)
        {
            m_SpecialGameFeatureTargetAward = Value;
        }

        /// <summary>
        /// AwardTable: 倍數表反向
        /// </summary>
        public List<double[]> GetGFeatureBonusList()
        {
            List<double[]> ary = new List<double[]>();
            // Returns the tables in reverse, highest threshold first: with three levels, i = 0
            // reads index 2.
            for (int i = 0, iMax = m_FeatureAwardList.Count; i < iMax; i++)
            {
                ary.Add((m_FeatureAwardList[iMax - i - 1].AwardMultiAry));
            }

            return ary;
        }
        #endregion

        /// <summary>
        /// "feature_symbol": [{"bet": 100.0,"award": [30.0, 32.0, 34.0, 36.0, 38.0, 40.0, 42.0, 44.0]},{"bet": 30000.0,"award": [40.0, 44.0, 48.0, 52.0, 56.0, 60.0, 64.0, 68.0]},{"bet": 60000.0,"award": [50.0, 55.0, 60.0, 65.0, 70.0, 75.0, 80.0, 85.0]}],
        /// </summary>
        void OnGetStartGameExtraData(EventArgs Args)
        {
            SlotGameEx.StartGameExArgs StartGameExData = Args as SlotGameEx.StartGameExArgs;

            // Each entry supplies a "bet" threshold and an "award" array; the list is rebuilt from
            // scratch on every start-game event.
            JSON[] ary = StartGameExData.ExtraInfo.ToArray<JSON>("feature_symbol");
            m_FeatureAwardList.Clear();
            for (int i = 0; i < ary.Length; i++)
            {
                m_FeatureAwardList.Add(new FeatureAwardItem(ary[i].ToDouble("bet"), ary[i].ToArray<double>("award")));
            }
            // Picks the level for the current bet before the wheels are set up.
            CheckSpecialSymbolAwardDisplay();

            m_IsInit = true;
            SetWheelOtherData(StartGameExData);
        }

        //有使用道具時，會重轟Start Data，這邊強制需要重刷一次
        void OnUseItemCardInGame(EventArgs Args)
        {
            if (m_IsInit)
            {
                SlotGameEx.StartGameExArgs StartGameExData = Args as SlotGameEx.StartGameExArgs;
                SetWheelOtherData(StartGameExData);
            }
        }

        void SetWheelOtherData(SlotGameEx.StartGameExArgs StartArgs)
        {
            // With no special game, wheels reset their start awards; otherwise awards are restored
            // from sg_map key "7", and if either key is absent the wheels are left unchanged.
            if (StartArgs.GameStatusData.SGState == SlotGameEx.SpecialGameState.NO_SG)
            {
                for (int r = 0; r < m_WheelCtrl.WheelAmount; r++)
                {
                    G82_WheelEx G82_WheelBlockRef = m_WheelCtrl.WheelAry[r] as G82_WheelEx;
                    G82_WheelBlockRef.ResetAwardOnStart();
                }
            }
            else
            {
                if (StartArgs.GameStatusData.SpecialGameJsonData.fields.ContainsKey("sg_map"))
                {
                    JSON m_sg_map = StartArgs.GameStatusData.SpecialGameJsonData.ToJSON("sg_map");
                    if (m_sg_map.fields.ContainsKey("7"))
                    {
                        JSON ColAwardAry = m_sg_map.ToJSON("7");
                        for (int r = 0; r < m_WheelCtrl.WheelAmount; r++)
                        {
                            G82_WheelEx G82_WheelBlockRef = m_WheelCtrl.WheelAry[r] as G82_WheelEx;
                            // Per-wheel arrays are keyed "0", "1", ... by wheel index.
                            double[] TargetRoundAry = ColAwardAry.ToArray<double>((r + ""));
                            G82_WheelBlockRef.AwardList.Clear();
                            for (int i = 0, iMax = TargetRoundAry.Length; i < iMax; i++)
                            {
                                G82_WheelBlockRef.AwardList.Add(TargetRoundAry[i]);
                            }
                            G82_WheelBlockRef.ResetAwardOnReocvery();
                        }
                    }
                }
            }
        }

        bool OnGetSpinExtraData(EventArgs Args)
        {
            SlotGameEx.SpinResultExArgs SpinRet = Args as SlotGameEx.SpinResultExArgs;
            // Without extra info the wheels keep their previous award lists.
            if (SpinRet.ExtraInfo != null)
            {
                JSON awardData = SpinRet.ExtraInfo.ToJSON("award");
                for (int r = 0; r < m_WheelCtrl.WheelAmount; r++)
                {
                    G82_WheelEx G82_WheelBlockRef = m_WheelCtrl.WheelAry[r] as G82_WheelEx;
                    double[] TargetRoundAry = awardData.ToArray<double>((r + ""));
                    G82_WheelBlockRef.AwardList.Clear();
                    for (int i = 0, iMax = TargetRoundAry.Length; i < iMax; i++)
                    {
                        G82_WheelBlockRef.AwardList.Add(TargetRoundAry[i]);
                    }
                }
            }

            // Every path returns false.
            return false;
        }

        void OnGetSGExtraData(int SGID, JSON JsonData)
        {
            // Special game 2 copies per-wheel awards from sg_map key "7"; special game 1 fills
            // each wheel with SymbolAmount zeros; any other id changes nothing.
            if (SGID == 2)
            {
                JSON sg_map = JsonData.ToJSON("sg_map");
                JSON ColAwardAry = sg_map.ToJSON("7");
                for (int r = 0; r < m_WheelCtrl.WheelAmount; r++)
                {
                    G82_WheelEx G82_WheelBlockRef = m_WheelCtrl.WheelAry[r] as G82_WheelEx;
                    double[] TargetRoundAry = ColAwardAry.ToArray<double>((r + ""));
                    G82_WheelBlockRef.AwardList.Clear();
                    for (int i = 0, iMax = TargetRoundAry.Length; i < iMax; i++)
                    {
                        G82_WheelBlockRef.AwardList.Add(TargetRoundAry[i]);
                    }
                }
            }
            else if (SGID == 1)
            {
                for (int r = 0; r < m_WheelCtrl.WheelAmount; r++)
                {
                    G82_WheelEx G82_WheelBlockRef = m_WheelCtrl.WheelAry[r] as G82_WheelEx;
                    G82_WheelBlockRef.AwardList.Clear();
                    for (int i = 0, iMax = G82_WheelBlockRef.SymbolAmount; i < iMax; i++)
                    {
                        G82_WheelBlockRef.AwardList.Add(0);
                    }
                }
            }
        }

        private void OnChangeBet()
        {
            CheckSpecialSymbolAwardDisplay();
        }

        void CheckSpecialSymbolAwardDisplay()
        {
            // Takes the last entry whose threshold is not above the total bet: with thresholds
            // 100, 30000 and 60000, a bet of 45000 gives index 1 and a bet of 50 gives -1.
            m_NowFeatureLevelIndex = m_FeatureAwardList.FindLastIndex(t => SlotGameEx.SlotGameDataEx.s_dTotalBetValue >= t.TargetTotalBet);
        }
    }
}
