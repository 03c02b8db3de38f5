/*
 * Runs free spins as a special game in a request-and-reply loop. DoProcess starts each spin, the
 * reply in GetRequest stops it, and OnWheelAllFinished reports it before DoAfterShowAward decides
 * whether another spin follows. The spin counters, status and strip lists are shared across these
 * calls, and ParseSpinData refreshes them from every reply. The main game strips arrive only with
 * the END reply and are held until the exit delay puts them back on the wheels.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Free spins: the server's sg_map gives the spin count ("0" done, "1" total), each spin's
    /// board ("2", a wheel block) and the free game strips ("3"). Each DoProcess spins and asks
    /// the server; the reply stops the wheels and is shown by the award controller; END shows
    /// the total and returns to the main game with the main game strips.
    /// </summary>
    public class G56_FreeGame : SpecialGameBase
    {
        /// <summary>Raised as every free spin starts.</summary>
        public event Action FreeSpin_Event;
        /// <summary>Raised as the last free spin starts.</summary>
        public event Action LastSpin_Event;

        [SerializeField] protected WheelsBlockManagerEx m_WheelManager = null;
        [SerializeField] protected AwardControllerEx m_AwardCtrl = null;
        [SerializeField] protected GameObject m_FreeGameScenery = null;

        private const string c_ProcessDelayKey = "FreeGameDelay";

        /// <summary>
        /// Set from each reply's "sg_state". ParseSpinData reads it to choose which strip list a
        /// reply fills, and DoAfterShowAward reads it to decide whether to exit.
        /// </summary>
        protected SlotGameEx.SpecialGameState m_SGStatus = SlotGameEx.SpecialGameState.NOT_IN;
        protected int m_CurrentSpinTimes;
        protected int m_TotalSpinTimes;
        protected double m_TotalWinValue;
        protected SlotGameEx.WinType m_WinType = SlotGameEx.WinType.NoWin;
        private List<short[]> m_FreeGameWheelData;
        private List<short[]> m_MainGameWheelData;

        protected virtual void OnDestroy()
        {
            // Killing the keyed delay keeps FinishRecovery or the exit callback from running after
            // this object is destroyed.
            DOTween.Kill(c_ProcessDelayKey);
            m_WheelManager.Event_Finished -= OnWheelAllFinished;
        }

        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            IsExecuting = true;
            m_FreeGameScenery.SetActive(true);
            SendFeverCommand(null);
        }

        public override void Recovery(JSON JsonData)
        {
            IsExecuting = true;
            m_FreeGameScenery.SetActive(true);
            ParseSpinData(JsonData.ToJSON("sg_map"));
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
            // Recovery reports itself done only after a one second delay.
            DOVirtual.DelayedCall(1f, FinishRecovery).SetId(c_ProcessDelayKey);
        }

        public override void DoProcess()
        {
            FreeSpin_Event?.Invoke();
            // The count read is the number of spins already done, so with 9 of 10 done, 9 + 1 >=
            // 10 marks this spin as the last.
            if (m_CurrentSpinTimes + 1 >= m_TotalSpinTimes)
            {
                LastSpin_Event?.Invoke();
            }
            // Removing before adding keeps a single subscription even if a spin starts before the
            // previous one's finish arrived.
            m_WheelManager.Event_Finished -= OnWheelAllFinished;
            m_WheelManager.Event_Finished += OnWheelAllFinished;
            m_WheelManager.Spin();
            SendFeverCommand(null);
        }

        public override void GetRequest(JSON JsonData)
        {
            // The status must be set before ParseSpinData runs, because it reads the status to
            // place the strips.
            m_SGStatus = (SlotGameEx.SpecialGameState)JsonData.ToInt("sg_state");
            JSON SgJsonData = JsonData.ToJSON("sg_map");
            ParseSpinData(SgJsonData);
            if (m_SGStatus == SlotGameEx.SpecialGameState.INIT)
            {
                SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
                FinishEnterGameOpening();
                return;
            }
            // PROCESS or END: this spin's board and wins.
            var ResultAry = new List<SlotGameEx.WheelBlockResultArgs>();
            // Each spin shows a single wheel block, taken from sg_map "2".
            ResultAry.Add(MainGameHostEx.MonoRef.ParseWheelResultData(SgJsonData.ToJSON("2")));
            m_TotalWinValue = JsonData.ToDouble("total_win_amount");
            m_WinType = (SlotGameEx.WinType)JsonData.ToInt("win_type");
            m_AwardCtrl.Init(JsonData.ToDouble("this_win_amount"), m_TotalWinValue, m_WinType, ResultAry);
            // The wheels stop on this result, and their finish event then reaches
            // OnWheelAllFinished.
            m_WheelManager.SpinRequest(ResultAry);
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
        }

        public override void DoAfterShowAward()
        {
            m_AwardCtrl.Reset();
            if (m_SGStatus != SlotGameEx.SpecialGameState.END)
            {
                // Any state other than END hands control back so the next DoProcess can run.
                FinishedDoAfterProcess();
                return;
            }
            SlotGDK.Instance.Event_ShowWinAnimCount(m_TotalWinValue, 1f);
            DOVirtual.DelayedCall(2f, () =>
            {
                // This is null when no END reply carried "3", and then the wheels keep the free
                // game strips.
                if (m_MainGameWheelData != null)
                {
                    m_WheelManager.SetFakeWheelsData(new SlotGameEx.WheelDataArgs { FakeWheelDataAry = m_MainGameWheelData });
                }
                m_FreeGameScenery.SetActive(false);
                IsExecuting = false;
                FinishSpecialGame();
            }).SetId(c_ProcessDelayKey);
        }

        /// <summary>The bar counts the spins left: spin 3 of 10 shows 8.</summary>
        protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes)
        {
            // For example, with 4 of 10 done, 6 and 10 are passed to the base bar.
            base.SetFreeGameBar(TotalTimes - CurrentTimes, TotalTimes);
        }

        private void ParseSpinData(JSON SgJsonData)
        {
            m_CurrentSpinTimes = SgJsonData.ToInt("0");
            m_TotalSpinTimes = SgJsonData.ToInt("1");
            if (!SgJsonData.fields.ContainsKey("3"))
            {
                return;
            }
            // The strips: the free game's while it runs, the main game's with the END reply.
            JSON WheelJson = SgJsonData.ToJSON("3");
            var Strips = new List<short[]>();
            // Keys are read as "0", "1" and so on up to the first missing one, so a gap cuts the
            // list short and no keys give an empty list.
            for (int i = 0; WheelJson.fields.ContainsKey("" + i); i++)
            {
                Strips.Add(WheelJson.ToArray<short>("" + i));
            }
            if (m_SGStatus == SlotGameEx.SpecialGameState.END)
            {
                m_MainGameWheelData = Strips;
            }
            else
            {
                m_FreeGameWheelData = Strips;
                // Free game strips go on the wheels at once, while main game strips wait for the
                // exit.
                m_WheelManager.SetFakeWheelsData(new SlotGameEx.WheelDataArgs { FakeWheelDataAry = m_FreeGameWheelData });
            }
        }

        private void OnWheelAllFinished()
        {
            // The handler removes itself so each spin reports its award once; DoProcess adds it
            // again.
            m_WheelManager.Event_Finished -= OnWheelAllFinished;
            FinishedToShowAward();
        }
    }
}
