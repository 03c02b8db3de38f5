/*
 * Runs the pig special game on the wheels from server packets. GetRequest reads sg_state, and
 * INIT, PROCESS and END all pass through ParseCommonData. That method builds the wheel result and
 * the kill lists, starts free-game and award setup, the pig collection and the wolf's blow, then
 * has each wheel kill symbols and drop new ones. Every wheel reports its stop once. After the last
 * one, the wolf blows and the award is shown. DoAfterShowAward then waits a short time and either
 * leaves the special game on END or finishes the current step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    /// <summary> 小猪 Wolfeature遊戲(比倍遊戲) </summary>
    public class G57_FeatureGame : SpecialGameBase
    {
        /// <summary>
        /// The last sg_state received; DoAfterShowAward and DelayToFinished branch on it.
        /// </summary>
        private SlotGameEx.SpecialGameState m_Status;

        private SlotGameEx.WheelBlockResultArgs m_WheelResult;
        [SerializeField]
        private WheelBlockControllerEx m_WheelController;
        [SerializeField]
        private G57_SymbolEffectsCtrl m_EffectCtrl; //特效播放
        [SerializeField]
        private G57_PigCollectCtrl m_PigCollectCtrl; //小猪獠牙收集
        [SerializeField]
        private G57_WolfFeature m_Wolf; //吹泡泡狼
        /// <summary>
        /// Reset to zero in KillAndRedownWheel and counted up in OnWheelStopped.
        /// </summary>
        private int m_WheelStoppedCount;
        /// <summary>
        /// Time returned by the pig collection and passed on to every wheel.
        /// </summary>
        private float m_CollectTime;
        /// <summary>
        /// Set only by sg_map key "13"; when it is true, DoAfterShowAward takes the short 0.3 s
        /// path.
        /// </summary>
        private bool m_IsEnterFreeGame;

        private void Awake()
        {
            MainGameHostEx.s_Init += Init;
        }

        private void OnDestroy()
        {
            MainGameHostEx.s_Init -= Init;
            // Event_WheelStopped is removed here as well, for the case where the object is
            // destroyed while a round's wheels are still stopping.
            for (int i = 0; i < m_WheelController.WheelAmount; i++)
            {
                // Every wheel must be a G57_WheelEx. The as cast returns null otherwise, and the
                // next line would throw.
                G57_WheelEx NowWheel = m_WheelController.WheelAry[i] as G57_WheelEx;
                NowWheel.Event_HadWildNeedChange -= OnWheelNeedToChangePigWild;
                NowWheel.Event_WheelStopped -= OnWheelStopped;
            }
        }

        /// <summary> 主遊戲初始化的時候註冊Event(不是JJB才註冊) </summary>
        public void Init()
        {
            MainGameHostEx.s_Init -= Init;
            for (int i = 0; i < m_WheelController.WheelAmount; i++)
            {
                G57_WheelEx NowWheel = m_WheelController.WheelAry[i] as G57_WheelEx;
                // Only the wild-change event is kept for the whole session. Stop events are added
                // each round in KillAndRedownWheel.
                NowWheel.Event_HadWildNeedChange += OnWheelNeedToChangePigWild;
            }
        }
        /// <summary> 回復正在玩的特別遊戲狀態 </summary>
        public override void Recovery(JSON JsonData)
        {
            base.IsExecuting = true;
            MainGameHostEx.MonoRef.SetSGtoMGDelayTime(0f); //設定等待時間為0 立即關閉
            if (SpecialGameID == 1)
            {
                MainGameHostEx.MonoRef.GetAwardController.SetSpGameWinSoundLoopEnable(false);
            }
            JSON sg_Map = JsonData.ToJSON("sg_map");
            // Passes sg_map fields "3" and "4" as integers to restore the pig collection state.
            m_PigCollectCtrl.Recovery(sg_Map.ToInt("3"), sg_Map.ToInt("4"));
            base.FinishRecovery();//要注意使用工具箱的狀況
        }
        /// <summary> 先進入特別遊戲的Opening演出效果 由外部指定特別遊戲類型、ID、和log </summary>
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            base.IsExecuting = true;
            MainGameHostEx.MonoRef.SetSGtoMGDelayTime(0f); //設定等待時間為0 立即關閉
            if (SpecialGameID == 1)
            {
                MainGameHostEx.MonoRef.GetAwardController.SetSpGameWinSoundLoopEnable(false);
            }
            base.FinishEnterGameOpening();
        }
        /// <summary> 設定特別遊戲玩法 </summary>
        public override void DoProcess()
        {
            // Clears the award controller before sending the next fever request.
            MainGameHostEx.MonoRef.GetAwardController.Reset();
            SendFeverCommand(null);
        }
        /// <summary> 確定遊戲結果 </summary>
        public override void GetRequest(JSON JsonData)
        {
            // A state other than INIT, PROCESS or END matches no case, so nothing is parsed.
            m_Status = (SlotGameEx.SpecialGameState)JsonData.ToInt("sg_state");

            switch (m_Status)
            {
                //取得資訊
                case SlotGameEx.SpecialGameState.INIT: RecieveInit(JsonData); break;
                //小豬收集過程
                case SlotGameEx.SpecialGameState.PROCESS: RecieveProcess(JsonData); break;
                //離開特別遊戲
                case SlotGameEx.SpecialGameState.END: RecieveEnd(JsonData); break;
            }
        }
        /// <summary> 特別遊戲完畢後的動作1(後續動作要另外處理) </summary>
        public override void DoAfterShowAward()
        {
            //防呆 如果是免費遊戲 多跑中斷等就好
            if (m_IsEnterFreeGame)
            {
                // Waits 0.3 s. DelayToFinished still chooses its path from m_Status.
                Invoke("DelayToFinished", 0.3f);
                return;
            }

            //如果這輪是結束遊戲則一定要退出特別遊戲至主遊戲
            if (m_Status == SlotGameEx.SpecialGameState.END)
            {
                // Special game 2 with the x2 win effect playing waits 1.5 s; any other END waits 1
                // s.
                if (SpecialGameID == 2 && m_PigCollectCtrl.CheckNowIsPlayWinX2())
                {
                    Invoke("DelayToFinished", 1.5f);
                }
                else
                {
                    Invoke("DelayToFinished", 1f);
                }
            }
            else
            {
                // Non-END states carry on at once.
                DelayToFinished();
            }
        }

        /// <summary> 延遲完成結果並退出 </summary>
        private void DelayToFinished()
        {
            // On END, clears the collection tweens before leaving the special game; otherwise only
            // the current step finishes.
            if (m_Status == SlotGameEx.SpecialGameState.END)
            {
                m_PigCollectCtrl.TweenClear();
                FinishSpecialGame();
            }
            else
            {
                FinishedDoAfterProcess();
            }
        }

        /// <summary> 接收初始化結果的封包(無) </summary>
        private void RecieveInit(JSON JsonData)
        {
            ParseCommonData(JsonData);
        }

        /// <summary> 接收小豬收集Feature過程封包 </summary>
        private void RecieveProcess(JSON JsonData)
        {
            ParseCommonData(JsonData);
        }

        /// <summary> 接收結束封包 </summary>
        private void RecieveEnd(JSON JsonData)
        {
            ParseCommonData(JsonData);
        }
        /// <summary> Init、Process、End都可以用的指令 </summary>
        private void ParseCommonData(JSON JsonData)
        {
            //sg_map中如果沒有結果沒改變，資訊會變少 記得不能直接使用sg_map的資訊
            JSON sg_Map = JsonData.ToJSON("sg_map");
            // The wheel result comes from sg_map field "7".
            m_WheelResult = MainGameHostEx.MonoRef.ParseWheelResultData(sg_Map.ToJSON("7"));
            double Bonus = JsonData.ToDouble("this_win_amount");
            double AllBonus = JsonData.ToDouble("total_win_amount");
            SlotGameEx.WinType winType = (SlotGameEx.WinType)JsonData.ToInt("win_type");

            List<SlotGameEx.WheelBlockResultArgs> Wresult = new List<SlotGameEx.WheelBlockResultArgs>();
            Wresult.Add(m_WheelResult);


            // Field "2" is a list of integer lists, one per wheel, because KillAndRedownWheel
            // indexes it by wheel. For example, [[1,3],[],[0]] becomes three short arrays.
            IList SgMapList = (IList)sg_Map.fields["2"];
            List<short[]> killAry = new List<short[]>();
            for (int j = 0; j < SgMapList.Count; j++)
            {
                IList Number = (IList)SgMapList[j];

                short[] killArray = new short[Number.Count];
                for (int i = 0; i < Number.Count; i++)
                {
                    killArray[i] = Convert.ToInt16(Number[i]);
                }
                killAry.Add(killArray);
            }

            // The effect controller gets the wheels, the results and the kill lists before any
            // wheel starts stopping.
            m_EffectCtrl.BuildStopShowArray(m_WheelController.WheelAry, m_WheelResult.ResultAry, killAry);

            //檢查是否進入免費遊戲
            SlotGameEx.GameStatusArgs NewArg = null;
            m_IsEnterFreeGame = false;
            // Key "13" may be missing, and then no free game follows.
            if (sg_Map.fields.ContainsKey("13"))
            {
                m_IsEnterFreeGame = sg_Map.ToBoolean("13");
                if (m_IsEnterFreeGame)
                {
                    // Queues a free-game INIT request with ID 0 and also passes it to the award
                    // controller below.
                    NewArg = new SlotGameEx.GameStatusArgs();
                    NewArg.SGState = SlotGameEx.SpecialGameState.INIT;
                    NewArg.SpecialGameID = 0;
                    NewArg.SpecialGameJsonData = null;
                    MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRequest(NewArg);
                }
            }

            MainGameHostEx.MonoRef.GetAwardController.Init(Bonus, AllBonus, winType, Wresult, NewArg, 2f);
            //小豬收集方法
            m_CollectTime = m_PigCollectCtrl.Collect(0f, sg_Map);

            //先發送狼吹的封包
            m_Wolf.PrepareBlow(sg_Map, m_WheelResult);

            KillAndRedownWheel(killAry);
        }

        /// <summary> 轉輪要Kill某些Symbol 並重新下來 </summary>
        /// <param name="killList"> 會被消除的symbol陣列 </param>
        private void KillAndRedownWheel(List<short[]> killList)
        {
            // Reset before any wheel is started, so that this round's stops are counted from zero.
            m_WheelStoppedCount = 0;
            for (int i = 0; i < m_WheelController.WheelAmount; i++)
            {
                G57_WheelEx NowWheel = m_WheelController.WheelAry[i] as G57_WheelEx;
                // OnWheelStopped removes this handler after it fires, so each round holds one
                // subscription per wheel.
                NowWheel.Event_WheelStopped += OnWheelStopped;

                SlotGameEx.SymbolInfomation[] newArray =
                    m_WheelController.GetSymbolArrayInfo(m_WheelResult.ResultAry[i]);
                // Order per wheel: stop on the feature result, set the collect time, set whether
                // the wolf kills, then kill the symbols in killList[i] and drop new ones.
                NowWheel.StopWithFeatureGame(newArray);
                NowWheel.SetCollectEffectTime(m_CollectTime);
                NowWheel.SetNeedKillWolf(m_Wolf.IsWolfBlow);
                NowWheel.KillSymbolsAndRedown(killList[i]);
            }
        }

        /// <summary> 當有任一輪轉輪需要讓母豬symbol可以變wild宣告，其餘轉輪也需要修改 </summary>
        private void OnWheelNeedToChangePigWild(bool IsWildPlay)
        {
            // Sent to every wheel, including the one that raised the event.
            for (int i = 0; i < m_WheelController.WheelAmount; i++)
            {
                G57_WheelEx NowWheel = m_WheelController.WheelAry[i] as G57_WheelEx;
                NowWheel.SetPigChangeToWildTime(IsWildPlay);
            }
        }

        #region//wheel完畢後處裡

        /// <summary> 輪盤轉輪完畢 偵測特別symbol位置 </summary>
        private void OnWheelStopped(int WheelIndex, SymbolEx[] SortedSymbolAry)
        {
            // Unsubscribes at once so that the next round's subscription does not double-count
            // this wheel.
            m_WheelController.WheelAry[WheelIndex].Event_WheelStopped -= OnWheelStopped;

            m_WheelStoppedCount += 1;
            // The wolf sequence starts only after every wheel has reported its stop.
            if (m_WheelStoppedCount >= m_WheelController.WheelAmount)
            {
                AfterWheelsStopped();
            }
        }

        private void AfterWheelsStopped()
        {
            // The award is shown only in the callback, after the wolf's blow has finished.
            m_Wolf.Blow(() =>
            {
                FinishedToShowAward();
            });
        }

        #endregion//wheel完畢後處裡
    }
}
