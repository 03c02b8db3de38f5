/*
 * Drives one column of a cascading slot reel on top of WheelEx. Spin and Stop run a chain of
 * coroutines that share m_RotateCoroutine: symbols are hidden top-down, results are dropped in
 * once symbol 0 reports hidden, and Stopped is called once symbol 0 is seated. After a stop,
 * KillSymbolsAndRedown plays kill effects and refills the cleared slots by reordering
 * m_SortedSymbolAry against the fixed slot positions taken in Init. Wild changes, wolf kills and
 * collect effects hold the sequence back through flags that outside callers set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using UnityEngine;

namespace QUAVATO
{
    public class G57_WheelEx : WheelEx
    {
        /// <summary>
        /// Raised with true when a symbol starts an animated change to wild and with false when
        /// that change ends; it is invoked with no null check.
        /// </summary>
        public Action<bool> Event_HadWildNeedChange;

        /// <summary>
        /// True while a wild change animation is running or while a caller has flagged that one is
        /// coming; DoRedown waits for it to turn false.
        /// </summary>
        private bool m_IsNeedWaitForChangeWild;
        private bool m_IsWaitForKillWolf;

        /// <summary>
        /// Delay before this wheel starts hiding and dropping; it stays 0 for wheel 0 because Spin
        /// only sets it when WheelIndex is above 0.
        /// </summary>
        private float m_GapTime;
        private float m_SpinDelayTime;

        private WaitForSeconds m_WaitForSymbolDownDelay = new WaitForSeconds(0.1f);
        private WaitForSeconds m_WaitForStopDelay = new WaitForSeconds(0.3f);
        private WaitForSeconds m_WaitForKillEffectFinished = new WaitForSeconds(0.75f);
        private WaitForSeconds m_WaitForWheelDelay;
        private WaitForSeconds m_WaitForRedownWheelDelay;
        private WaitForSeconds m_WaitForCollectEffectFinished;
        private WaitUntil m_WaitForKillWolfEffectFinished;

        /// <summary>
        /// Local positions of the slots as laid out at Init; they stay tied to slot indices while
        /// the symbols in m_SortedSymbolAry are reordered.
        /// </summary>
        private Vector3[] m_SymbolFixPosAry;

        private const int c_PigDepth = 20;
        private const int c_WildDepth = 30;
        private const int c_NormalDepth = 10;

        private Coroutine m_RedownCoroutine;
        private Coroutine m_WaitForAllChangeFinishedCoroutine;

        public override void Init(int Index)
        {
            base.Init(Index);

            // Moves the end point 150 down and the start point 5 up from what the base Init set.
            m_SymbolEndPoint += new Vector3(0, -150f);
            m_SymbolStartPoint += new Vector3(0, 5f);

            m_SortedSymbolAry = new SymbolEx[SymbolAmount];
            m_SymbolFixPosAry = new Vector3[SymbolAmount];

            for (int i = 0; i < SymbolAmount; i++)
            {
                SymbolEx TargetSym = SymbolAry[i];
                m_SortedSymbolAry[i] = TargetSym;

                m_SymbolFixPosAry[i] = TargetSym.transform.localPosition;
            }

            // The lambda reads the field on every poll, so the wait ends as soon as
            // SetNeedKillWolf(false) is called.
            m_WaitForKillWolfEffectFinished = new WaitUntil(() => { return !m_IsWaitForKillWolf; });
        }

        protected override void Exit()
        {
            base.Exit();

            if (m_RedownCoroutine != null)
            {
                StopCoroutine(m_RedownCoroutine);
            }

            if (m_WaitForAllChangeFinishedCoroutine != null)
            {
                StopCoroutine(m_WaitForAllChangeFinishedCoroutine);
            }
        }

        public override void Spin(SlotGameEx.WheelRotateInfo Info, WheelFakeRotControllerEx FakeCtrl)
        {
            // Delays are computed once and cached, so a later WheelStopGapTime does not change
            // them. For example, a gap of 0.2 on wheel 3 gives 0.6 - 0.15 = 0.45 s, and the redown
            // delay is then 0.27 s.
            if (m_WaitForWheelDelay == null && WheelIndex > 0)
            {
                m_GapTime = Info.WheelStopGapTime * WheelIndex;

                if (WheelIndex >= 3)
                {
                    m_GapTime = m_GapTime - 0.05f * WheelIndex;
                }

                m_WaitForWheelDelay = new WaitForSeconds(m_GapTime);
            }

            if (m_WaitForRedownWheelDelay == null && WheelIndex > 0)
            {
                m_WaitForRedownWheelDelay = new WaitForSeconds(m_GapTime * 0.6f);
            }

            SetRotateInfo(Info);
            m_FakeRotSpriteCtrl = FakeCtrl;
            // Spin clears both wait flags, so any flags set before the spin begins are discarded.
            IsHaveWholeWheelFeature = false;

            m_IsNeedWaitForChangeWild = false;
            m_IsWaitForKillWolf = false;

            SpinStart();
        }

        public override void Stop(SlotGameEx.SymbolInfomation[] Infos)
        {
            base.Stop(Infos);

            // The counter restarts at zero, and CheckIsReadyToDown adds one fixed step to it on
            // each poll until symbol 0 is hidden.
            m_SpinDelayTime = 0f;
            RunWaitFor(CheckIsReadyToDown, ResultDown);
        }

        public void PlayWildBingo(int SymIndex)
        {
            SymbolEx TargetSym = m_SortedSymbolAry[SymIndex];
            TargetSym.GetComponent<G57_SymbolEffects>().PlayWildBingo();
        }

        public void StopWildBingo(int SymIndex)
        {
            SymbolEx TargetSym = m_SortedSymbolAry[SymIndex];
            TargetSym.GetComponent<G57_SymbolEffects>().StopWildBingo();
        }

        public void ChangeToWild(int SymIndex, SlotGameEx.SymbolInfomation Info)
        {
            SymbolEx TargetSym = m_SortedSymbolAry[SymIndex];
            // Symbols below 150 in local y get the animated change and block the redown; symbols
            // at or above it are swapped at once.
            if (TargetSym.transform.localPosition.y < 150f)
            {
                m_IsNeedWaitForChangeWild = true;
                Event_HadWildNeedChange(true);
                TargetSym.GetComponent<G57_SymbolEffects>().PlayChangeWild(() =>
                {
                    TargetSym.ChangeSymbol(Info);
                    m_IsNeedWaitForChangeWild = false;
                    Event_HadWildNeedChange(false);
                });
            }
            else
            {
                TargetSym.ChangeSymbol(Info);
            }
        }

        /// <summary>
        /// SymAry holds one flag per slot and must have at least SymbolAmount entries. The count
        /// includes only the flagged symbols whose effect reports that it will turn wild.
        /// OnComplete runs once for each symbol when its fly finishes.
        /// </summary>
        public int FlyToWild(short[] SymAry, SlotGameEx.SymbolInfomation WildInfo, Action OnComplete)
        {
            int FlyCount = 0;
            for (int i = 0; i < SymbolAmount; i++)
            {
                if (SymAry[i] == 1)
                {
                    SymbolEx TargetSym = m_SortedSymbolAry[i];

                    bool IsToWild = TargetSym.GetComponent<G57_SymbolEffects>().PlayFlyAndBeWild(() =>
                    {
                        TargetSym.ChangeSymbol(WildInfo);
                        if (OnComplete != null)
                        {
                            OnComplete();
                        }
                    });

                    if (IsToWild)
                    {
                        FlyCount++;
                    }
                }
            }

            return FlyCount;
        }

        public void SetCollectEffectTime(float DelayTime)
        {
            if (DelayTime == 0f)
            {
                // A delay of exactly 0 clears the wait, so DoRedown skips the collect pause
                // altogether.
                m_WaitForCollectEffectFinished = null;
            }
            else
            {
                m_WaitForCollectEffectFinished = new WaitForSeconds(DelayTime);
            }
        }

        public void SetPigChangeToWildTime(bool IsHadWild)
        {
            m_IsNeedWaitForChangeWild = IsHadWild;
        }

        public void SetNeedKillWolf(bool IsHadWolf)
        {
            m_IsWaitForKillWolf = IsHadWolf;
        }

        /// <summary>
        /// Hands the results to base.Stop but, unlike Stop, does not start the wait-and-drop
        /// sequence.
        /// </summary>
        public void StopWithFeatureGame(SlotGameEx.SymbolInfomation[] Infos)
        {
            base.Stop(Infos);
        }

        public void KillSymbolsAndRedown(short[] KillAry)
        {
            // Clears the wild flag first, so only wild changes started while the redown runs can
            // make it wait.
            m_IsNeedWaitForChangeWild = false;
            m_RedownCoroutine = StartCoroutine(DoRedown(KillAry));
        }

        IEnumerator DoRedown(short[] KillAry)
        {
            bool IsKiller = false;
            int KillCount = 0;

            // All flagged symbols start their kill effect in the same pass; the wait below covers
            // either the wolf signal or a fixed 0.75 s.
            for (int i = SymbolAmount - 1; i >= 0; i--)
            {
                if (KillAry[i] == 1)
                {
                    m_SortedSymbolAry[i].GetComponent<G57_SymbolEffects>().PlayKill();
                    KillCount++;
                    IsKiller = true;
                }
            }

            if (m_IsWaitForKillWolf)
            {
                yield return m_WaitForKillWolfEffectFinished;
            }
            else
            {
                yield return m_WaitForKillEffectFinished;
            }

            if (IsKiller)
            {
                m_SortedSymbolAry[0].GetComponent<G57_SymbolEffects>().StopWolfKill();

                SymbolEx[] TempSymAry = new SymbolEx[SymbolAmount];

                // Survivors are packed toward the highest indices and killed symbols are reused
                // for the lowest. For example, with 3 slots and KillAry {0,1,0}: slot 2 stays, the
                // killed symbol moves to slot 0 and gets slot 0's position, and the old slot 0
                // moves to slot 1.
                int LowerIndex = 2;
                int LowerOthersIndex = 0;

                for (int i = SymbolAmount - 1; i >= 0; i--)
                {
                    G57_CollisionSymbol col = m_SortedSymbolAry[i].GetComponent<G57_CollisionSymbol>();

                    if (KillAry[i] == 1)
                    {
                        KillCount--;
                        col.ChangeSymbolToLowerTop(LowerOthersIndex);
                        LowerOthersIndex++;

                        m_SortedSymbolAry[i].GetSprite().enabled = true;

                        // KillCount counts down, so the first killed symbol found (the highest
                        // index) takes the highest of the low slots.
                        TempSymAry[KillCount] = m_SortedSymbolAry[i];
                        col.PrepareKillAndResultDown(m_SymbolFixPosAry[KillCount]);
                    }
                    else
                    {
                        TempSymAry[LowerIndex] = m_SortedSymbolAry[i];

                        // A survivor already in its target slot needs no move; otherwise it is
                        // sent to its new slot position and the next free slot becomes i.
                        if (LowerIndex != i)
                        {
                            col.PrepareKillAndResultDown(m_SymbolFixPosAry[LowerIndex]);
                            LowerIndex = i;
                        }
                        else
                        {
                            LowerIndex = i - 1;
                        }
                    }
                }

                for (int i = SymbolAmount - 1; i >= 0; i--)
                {
                    m_SortedSymbolAry[i] = TempSymAry[i];
                }
            }

            if (m_WaitForCollectEffectFinished != null)
            {
                yield return m_WaitForCollectEffectFinished;
            }

            // Loads the next results into every slot from the top index down, including slots that
            // were not killed.
            for (int i = SymbolAmount - 1; i >= 0; i--)
            {
                ChangeSymbol(i);
                m_SortedSymbolAry[i].GetComponent<G57_SymbolEffects>().SetBaseIndex(WheelIndex, i);
            }

            yield return m_WaitForFixedUpdate;

            if (m_IsNeedWaitForChangeWild)
            {
                yield return StartCoroutine(DoCheckAllChangeFinished());
            }

            // For wheel 0 this delay is null, so the coroutine only waits one frame here.
            yield return m_WaitForRedownWheelDelay;

            if (IsKiller)
            {
                // Drops the symbols one per fixed step from the top index down, then waits until
                // symbol 0 is seated, as DoStopDownStart does.
                for (int i = SymbolAmount - 1; i >= 0; i--)
                {
                    G57_CollisionSymbol col = m_SortedSymbolAry[i].GetComponent<G57_CollisionSymbol>();

                    bool IsRealDown = col.DoKillAndResultDown();
                    yield return m_WaitForFixedUpdate;
                }

                while (!CheckStop())
                {
                    yield return m_WaitForFixedUpdate;
                }
            }

            yield return m_WaitForStopDelay;

            Stopped();
        }

        private void SpinStart()
        {
            // Resets every collision symbol before the status changes, so the new spin starts from
            // a clean state.
            for (int i = SymbolAmount - 1; i >= 0; i--)
            {
                G57_CollisionSymbol col = m_SortedSymbolAry[i].GetComponent<G57_CollisionSymbol>();
                col.Reset();
            }

            m_WheelStatus = Status.Rotating;
            m_RotateCoroutine = StartCoroutine(DoSpinStart());
        }

        private void ResultDown()
        {
            m_RotateCoroutine = StartCoroutine(DoStopDownStart());
        }

        IEnumerator DoSpinStart()
        {
            // Waits one step, then waits for this wheel's delay. The symbols are then hidden from
            // the top index down, 0.1 s apart.
            yield return m_WaitForFixedUpdate;

            if (m_WaitForWheelDelay != null)
            {
                yield return m_WaitForWheelDelay;
            }

            for (int i = SymbolAmount - 1; i >= 0; i--)
            {
                G57_CollisionSymbol col = m_SortedSymbolAry[i].GetComponent<G57_CollisionSymbol>();

                col.HideDown();
                yield return m_WaitForSymbolDownDelay;
            }
        }

        IEnumerator DoStopDownStart()
        {
            // The time already spent waiting for symbol 0 to hide is subtracted, so wheels keep
            // their spacing. For example, a gap of 0.45 with 0.3 s already spent leaves 0.15 s.
            float GapTime = m_GapTime - m_SpinDelayTime;
            yield return new WaitForSeconds(GapTime);

            m_WheelStatus = Status.Stopping;

            // Each slot is placed at the top, given its result and depth, and dropped, one slot
            // per fixed step, starting from the highest index.
            for (int i = SymbolAmount - 1; i >= 0; i--)
            {
                G57_CollisionSymbol col = m_SortedSymbolAry[i].GetComponent<G57_CollisionSymbol>();
                col.ChangeSymbolToTop(i);
                ChangeSymbol(i);
                m_SortedSymbolAry[i].GetComponent<G57_SymbolEffects>().SetBaseIndex(WheelIndex, i);
                col.ResultDown();

                yield return m_WaitForFixedUpdate;
            }

            RunWaitFor(CheckStop, Stopped);
        }

        /// <summary>
        /// Replaces m_RotateCoroutine with a loop that polls LoopAction each fixed step and then
        /// runs FinishAction once.
        /// </summary>
        private void RunWaitFor(Func<bool> LoopAction, Action FinishAction = null)
        {
            m_RotateCoroutine = StartCoroutine(DoRunWaitFor(LoopAction, FinishAction));
        }

        IEnumerator DoRunWaitFor(Func<bool> LoopAction, Action FinishAction)
        {
            while (!LoopAction())
            {
                yield return m_WaitForFixedUpdate;
            }

            if (FinishAction != null)
            {
                FinishAction();
            }
        }

        /// <summary>
        /// Slot 0 is the last to drop in both drop loops, so once it is seated the whole column has
        /// landed.
        /// </summary>
        private bool CheckStop()
        {
            G57_CollisionSymbol col = m_SortedSymbolAry[0].GetComponent<G57_CollisionSymbol>();
            return (col.IsOnSeat);
        }

        private bool CheckIsReadyToDown()
        {
            m_SpinDelayTime += Time.fixedDeltaTime;
            G57_CollisionSymbol col = m_SortedSymbolAry[0].GetComponent<G57_CollisionSymbol>();
            return (col.IsHidden);
        }

        private void ChangeSymbol(int Index)
        {
            bool IsNeedChangeToWild = false;
            // Takes one result per call, so the order in which callers visit the slots sets which
            // result goes where; both loops start at the highest index.
            SlotGameEx.SymbolInfomation TargetInfo = m_SymbolResult.Dequeue();

            // Wild results other than ID 1 are not applied directly. If the slot already shows
            // that ID nothing happens; otherwise ChangeToWild runs after the depth is set.
            if (TargetInfo.SymbolID != 1
             && TargetInfo.Type == SlotGameEx.SymbolType.Wild)
            {
                if (m_SortedSymbolAry[Index].SymbolInfo.SymbolID != TargetInfo.SymbolID)
                {
                    IsNeedChangeToWild = true;
                }
            }
            else
            {
                m_SortedSymbolAry[Index].ChangeSymbol(TargetInfo);
            }

            UIWidget TargetSprite = m_SortedSymbolAry[Index].GetComponent<UIWidget>();
            // IDs 10 to 12 get depth 20, wild and special symbols get 30, and all others get 10.
            if (TargetInfo.SymbolID <= 12 && TargetInfo.SymbolID >= c_NormalDepth)
            {
                TargetSprite.depth = c_PigDepth;
            }
            else if (TargetInfo.Type == SlotGameEx.SymbolType.Wild || TargetInfo.Type == SlotGameEx.SymbolType.Special)
            {
                TargetSprite.depth = c_WildDepth;
            }
            else
            {
                TargetSprite.depth = c_NormalDepth;
            }

            int i = Index + 1;
            if (i < SymbolAmount)
            {
                SlotGameEx.SymbolInfomation TopInfo = m_SortedSymbolAry[i].SymbolInfo;
                // If the slot above holds a non-zero type or an ID of 12 or less, this slot is
                // drawn one below it. For example, a wild above at 30 puts this slot at 29.
                // Callers go from the top down, so the slot above is already set.
                if (((int)(TopInfo.Type) != 0) || (TopInfo.SymbolID <= 12))
                {
                    TargetSprite.depth = m_SortedSymbolAry[i].GetComponent<UIWidget>().depth - 1;
                }
            }

            if (IsNeedChangeToWild)
            {
                ChangeToWild(Index, TargetInfo);
            }
        }

        private void CheckAllChangeFinished()
        {
            m_WaitForAllChangeFinishedCoroutine = StartCoroutine(DoCheckAllChangeFinished());
        }

        /// <summary>
        /// Waits until no wild change is pending; DoRedown yields on this directly.
        /// </summary>
        IEnumerator DoCheckAllChangeFinished()
        {
            WaitUntil waitUntilFinished = new WaitUntil(() => { return !m_IsNeedWaitForChangeWild; });
            yield return waitUntilFinished;
        }
    }
}
