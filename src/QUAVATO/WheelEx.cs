/*
 * Scrolls a column of symbol objects along one axis, moving each symbol that passes one end back
 * to the other end so a fixed set of objects looks like an endless strip. Spin starts a coroutine
 * that moves the symbols every fixed step and fills recycled ones from a circular linked list set
 * by SetFakeWheelSymbolAry, or hides them behind a fake animation controller. Stop queues the
 * result symbols, which are fed in one per recycle until the queue runs dry. BreakAndBound then
 * tweens every symbol by one shared offset onto the slot grid, and Stopped reports the symbols
 * rotated to begin at the last recycled one. Init must run first, and status moves from Idle or
 * Stop through Rotating, optionally ReadyToStop, then Stopping and BreakToBound back to Stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QUAVATO.SlotGameEx;
using DG.Tweening;

namespace QUAVATO
{
    public class WheelEx : MonoBehaviour
    {
        public enum Status
        {
            Idle,
            Rotating,
            ReadyToStop,
            Stopping,
            BreakToBound,
            Stop,
            /// <summary>
            /// Uninit has the same underlying value as Idle, and a fresh status field defaults to
            /// that value, so the two cannot be told apart.
            /// </summary>
            Uninit = Idle,
        }

        /// <summary>
        /// Raised with wheel index, child index and symbol after a symbol has been given new
        /// content and moved to the entry slot.
        /// </summary>
        public Action<int, int, SymbolEx> Event_SymbolChanged;
        /// <summary>
        /// Asked with the rotated symbol array once scrolling ends; returning true skips the normal
        /// stop sound in BreakAndBound.
        /// </summary>
        public Func<int, SymbolEx[], bool> Event_SymbolSpecialPlay;
        /// <summary>
        /// Raised as soon as the bounce tweens are started, not when they finish.
        /// </summary>
        public Action<int> Event_WheelBreakAndBound;
        public Action<int, SymbolEx[]> Event_WheelStopped;
        public Action<WheelEx, SymbolEx[]> Event_DoSpecialStopShow;

        /// <summary>
        /// Raised by Stop with the result array after any in-place reversal.
        /// </summary>
        public Action<int, SymbolInfomation[]> Event_GetWheelResult;
        public Action<SymbolInfomation[], int> Event_InitWheelResult;

        /// <summary>
        /// Pairs one symbol object with its current node in the circular symbol strip;
        /// NextFakeSymbol moves the node each time the symbol is recycled.
        /// </summary>
        protected class SymbolMapping
        {
            public SymbolMapping(SymbolEx symbol, LinkedListNode<SymbolInfomation> node)
            {
                MapSymbol = symbol;
                MapNode = node;
            }

            public SymbolEx MapSymbol;
            public LinkedListNode<SymbolInfomation> MapNode;
        }


        protected int m_WheelIndex;

        /// <summary>
        /// Wheel持有的結果圖SymbolAry
        /// </summary>
        protected SymbolEx[] m_SymbolAry;
        /// <summary>
        /// WheelResult數量
        /// </summary>
        [NonSerialized]
        public int SymbolAmount;

        /// <summary>
        /// 旋轉用的動畫kCoroutine
        /// </summary>
        protected Coroutine m_RotateCoroutine;

        /// <summary>
        /// Both rotate coroutines read this every step; Stop writing Stopping is what switches them
        /// into the result phase.
        /// </summary>
        protected Status m_WheelStatus;
        /// <summary>
        /// 滾輪預警狀態
        /// </summary>
        private bool m_IsPrewining = false;
        /// <summary>
        /// 是否握有全幅面
        /// </summary>
        [NonSerialized]
        public bool IsHaveWholeWheelFeature;

        /// <summary>
        /// 目前轉輪資訊
        /// </summary>
        [NonSerialized]
        public WheelRotateInfo NowRotateInfo;

        /// <summary>
        /// Unit of rotate speed.
        /// </summary>
        protected float m_MaxSpeed;

        /// <summary>
        /// 額外動幅控制
        /// </summary>
        protected WheelFakeRotControllerEx m_FakeRotSpriteCtrl;

        /// <summary>
        /// 這回合進虛擬表需滾動的第一個SymbolIndex
        /// </summary>
        protected int m_ChangeToFirstSymbolIndex;
        /// <summary>
        /// Down until SetRotateInfo replaces it; decides which end is the break point and whether
        /// Stop reverses the results.
        /// </summary>
        protected RotateDirection m_Direction = RotateDirection.Down;
        /// <summary>
        /// Symbols rotated to start at m_ChangeToFirstSymbolIndex; null until first built, and
        /// reset to null by each Spin.
        /// </summary>
        protected SymbolEx[] m_SortedSymbolAry;

        /// <summary>
        /// 最底的SymbolPos
        /// </summary>
        protected Vector3 m_SymbolStartPoint;
        /// <summary>
        /// 最頂的SymbolPos
        /// </summary>
        protected Vector3 m_SymbolEndPoint;
        /// <summary>
        /// Symbol之間的間距
        /// </summary>
        protected Vector3 m_SymbolDistancePoint;
        
        public int VisibleSymbolAmount = 1;
        public int OutOfTopSymbolAmount = 1;
        public int OutOfBottomSymbolAmount = 1;

        /// <summary>
        /// One entry per symbol after SetFakeWheelSymbolAry, indexed like m_SymbolAry;
        /// NextResultSymbol checks whether it is still empty.
        /// </summary>
        protected List<SymbolMapping> m_MappingToAllSymbol = new List<SymbolMapping>();
        /// <summary>
        /// Filled by Stop and drained by one item per recycled symbol during the stop phase.
        /// </summary>
        protected Queue<SymbolInfomation> m_SymbolResult = new Queue<SymbolInfomation>();
        /// <summary>
        /// Symbol i's bounce tween id is this prefix plus i, which Exit uses to find and kill it.
        /// </summary>
        protected const string c_BreakAndBoundTweenKey = "BreakTweenKey";
        /// <summary>
        /// Snapshot of the three visible and out-of-view counts taken in Init, restored by
        /// ChangeVisibleSymbolAmountToOrigin.
        /// </summary>
        protected int m_OriginVisibleSymbolAmount = 1;
        protected int m_OriginOutofTopSymbolAmount = 1;
        protected int m_OriginOutofBottomSymbolAmount = 1;
        /// <summary>
        /// One instance reused by every yield, so no new wait object is created per step.
        /// </summary>
        protected WaitForFixedUpdate m_WaitForFixedUpdate = new WaitForFixedUpdate();

        /// <summary>
        /// 轉輪index's getter
        /// </summary>
        /// <value>The index of the wheel.</value>
        public int WheelIndex
        {
            get { return m_WheelIndex; }
        }
        /// <summary>
        /// Symbol array's getter
        /// </summary>
        /// <value>The symbol ary.</value>
        public SymbolEx[] SymbolAry
        {
            get { return m_SymbolAry; }
        }
        /// <summary>
        /// WheelStatus's getter.
        /// </summary>
        public Status WheelStatus
        {
            get { return m_WheelStatus; }
        }
        /// <summary>
        /// 滾輪是否已預警
        /// </summary>
        public bool IsPrewining
        {
            get { return m_IsPrewining; }
        }
        protected Vector3 m_DirectVector
        {
            get
            {
                // Unit step in local space for the current direction; falls back to zero, which
                // would leave the symbols still.
                if (m_Direction == RotateDirection.Down) { return Vector3.down; }
                else if (m_Direction == RotateDirection.Up) { return Vector3.up; }
                else if (m_Direction == RotateDirection.Left) { return Vector3.left; }
                else if (m_Direction == RotateDirection.Right) { return Vector3.right; }
                else return Vector3.zero;
            }
        }

        /// <summary>
        /// Runs Exit so the rotate coroutine and any bounce tweens stop along with this object.
        /// </summary>
        protected void OnDestroy()
        {
            Exit();
        }

        /// <summary>
        /// Init the specified Index.
        /// </summary>
        /// <param name="Index">Index.</param>
        public virtual void Init(int Index)
        {
            m_WheelIndex = Index;
            // The parameterless overload finds only active SymbolEx children, in hierarchy order,
            // and that order defines the first and last slot positions.
            m_SymbolAry = GetComponentsInChildren<SymbolEx>();
            m_OriginVisibleSymbolAmount = VisibleSymbolAmount;
            m_OriginOutofTopSymbolAmount = OutOfTopSymbolAmount;
            m_OriginOutofBottomSymbolAmount = OutOfBottomSymbolAmount;
            SetSymbolArgument();
            // SymbolAmount has just been set by SetSymbolArgument to the number of symbols found.
            for (int i = 0; i < SymbolAmount; i++)
            {
                m_SymbolAry[i].Init();
            }
            m_WheelStatus = Status.Idle;
        }

        /// <summary>
        /// Exit this instance.
        /// </summary>
        protected virtual void Exit()
        {
            // Stops the rotation coroutine and kills any running bounce tweens by their per-index
            // ids.
            if (m_RotateCoroutine != null) { StopCoroutine(m_RotateCoroutine); }
            for (int i = 0; i < SymbolAmount; i++)
            {
                if (DOTween.IsTweening(c_BreakAndBoundTweenKey + i))
                {
                    DOTween.Kill(c_BreakAndBoundTweenKey + i);
                }
            }
        }

        public void ChangeVisibleSymbolAmount(int NewVisibleAmount = 0, int NewOutOfTopAmount = 0, int NewOutOfBottomAmount = 0)
        {
            // All three counts must be positive or nothing changes, so a call with the default
            // zeros does nothing.
            if (NewVisibleAmount <= 0 || NewOutOfTopAmount <= 0 || NewOutOfBottomAmount <= 0)
            {
                return;
            }
            VisibleSymbolAmount = NewVisibleAmount;
            OutOfTopSymbolAmount = NewOutOfTopAmount;
            OutOfBottomSymbolAmount = NewOutOfBottomAmount;
        }

        public void ChangeVisibleSymbolAmountToOrigin()
        {
            VisibleSymbolAmount = m_OriginVisibleSymbolAmount;
            OutOfTopSymbolAmount = m_OriginOutofTopSymbolAmount;
            OutOfBottomSymbolAmount = m_OriginOutofBottomSymbolAmount;
        }

        /// <summary>
        /// Sets the symbol argument.
        /// </summary>
        protected void SetSymbolArgument()
        {
            // Needs at least two symbols, since index 1 is read; the spacing between symbol 0 and
            // symbol 1 is taken as the spacing for the whole column.
            SymbolAmount = m_SymbolAry.Length;
            m_SymbolStartPoint = m_SymbolAry[0].transform.localPosition;
            m_SymbolEndPoint = m_SymbolAry[SymbolAmount - 1].transform.localPosition;
            m_SymbolDistancePoint = m_SymbolStartPoint - m_SymbolAry[1].transform.localPosition;
        }

        /// <summary>
        /// 用來做虛擬轉動效果的SymbolInfo
        /// </summary>
        /// <param name="Infos"></param>
        public void SetFakeWheelSymbolAry(SymbolInfomation[] Infos)
        {
            int tLength = Infos.Length;
            if (tLength == 0) { return; }
            // Cleared only after the empty check, so an empty array keeps the previous mapping.
            m_MappingToAllSymbol.Clear();
            LinkedList<SymbolInfomation> Idxs = new LinkedList<SymbolInfomation>();
            for (int i = 0; i < tLength; i++)
            {
                Idxs.AddLast(Infos[i]);
            }
            LinkedListNode<SymbolInfomation> n = Idxs.First;
            // With infos A,B,C and five symbols, symbols 0 to 4 map to A,B,C,A,B, because
            // GetNextSymbolNode wraps from the last node back to the first.
            for (int i = 0, iLen = SymbolAmount; i < iLen; i++)
            {
                SymbolMapping mapping = new SymbolMapping(m_SymbolAry[i], n);
                m_MappingToAllSymbol.Add(mapping);
                n = GetNextSymbolNode(n);
            }
        }

        /// <summary>
        /// 真正的轉最後結果的SymbolInfo
        /// </summary>
        /// <param name="Infos"></param>

        public void SetResultWheelSymbolAry(SymbolInfomation[] Infos)
        {
            int tLength = Infos.Length;
            if (tLength == 0) { return; }
            // After a stop the infos are applied in sorted order, otherwise in child order; Infos
            // needs at least SymbolAmount entries.
            if (m_SortedSymbolAry != null)
            {
                for (int i = 0; i < SymbolAmount; i++)
                {
                    m_SortedSymbolAry[i].ChangeSymbol(Infos[i]);
                }
            }
            else
            {
                for (int i = 0; i < SymbolAmount; i++)
                {
                    m_SymbolAry[i].ChangeSymbol(Infos[i]);
                }
            }
            if (Event_InitWheelResult != null)
            {
                Event_InitWheelResult(Infos, m_WheelIndex);
            }
        }

        public void ChangeMappingSymbols()
        {
            for (int i = 0; i < SymbolAmount; i++)
            {
                // Shows each mapping's current node on its symbol without moving any node.
                m_MappingToAllSymbol[i].MapSymbol.ChangeSymbol(m_MappingToAllSymbol[i].MapNode.Value);
            }
        }

        public void ChangeTargetMappingNode(int SymbolIndex, int NodeIndex)
        {
            // Walks NodeIndex steps from the first node with no wrap-around, so NodeIndex must be
            // less than the list's count.
            LinkedList<SymbolInfomation> targetList = m_MappingToAllSymbol[SymbolIndex].MapNode.List;
            LinkedListNode<SymbolInfomation> targetNode = targetList.First;
            for(int i = 0; i < NodeIndex; i++)
            {
                targetNode = targetNode.Next;
            }
            m_MappingToAllSymbol[SymbolIndex].MapNode = targetNode;
        }

        public void ChangeAllMappingNode(int NodeIndex)
        {
            // Every symbol ends up on the same node, so a following ChangeMappingSymbols shows one
            // info on all of them.
            for(int i = 0; i < SymbolAmount; i++)
            {
                ChangeTargetMappingNode(i, NodeIndex);
            }
        }

        /// <summary>
        /// Nexts the fake symbol.
        /// </summary>
        /// <param name="Index">Index.</param>
        protected virtual void NextFakeSymbol(int Index)
        {
            LinkedListNode<SymbolInfomation> n = null;
            // The new node is the neighbour of the node on the previously recycled symbol, not of
            // this symbol's own node, so consecutive entries walk the strip in order. For example,
            // going Down with symbols on A,B,C,A,B and the anchor at 0, symbol 4 takes the node
            // before A, which wraps to C.
            switch (m_Direction)
            {
                case RotateDirection.Up:
                case RotateDirection.Left:
                    n = GetNextSymbolNode(m_MappingToAllSymbol[m_ChangeToFirstSymbolIndex].MapNode);
                    break;
                case RotateDirection.Down:
                case RotateDirection.Right:
                    n = GetPrevSymbolNode(m_MappingToAllSymbol[m_ChangeToFirstSymbolIndex].MapNode);
                    break;
            }
            m_MappingToAllSymbol[Index].MapNode = n;
            m_MappingToAllSymbol[Index].MapSymbol.ChangeSymbol(n.Value);
        }

        /// <summary>
        /// Nexts the result symbol.
        /// </summary>
        /// <returns><c>true</c>, if result symbol was nexted, <c>false</c> otherwise.</returns>
        /// <param name="Index">Index.</param>
        protected bool NextResultSymbol(int Index)
        {
            // An empty queue leaves the symbol untouched and returns false, which RotateWheel
            // reads as the end of the stop phase.
            if (m_SymbolResult.Count > 0)
            {
                var tInfo = m_SymbolResult.Dequeue();
                // Each mapping holds the same object as m_SymbolAry at that index, so the check
                // only picks which reference to use.
                if (m_MappingToAllSymbol.Count > 0)
                {
                    m_MappingToAllSymbol[Index].MapSymbol.ChangeSymbol(tInfo);
                }
                else
                {
                    m_SymbolAry[Index].ChangeSymbol(tInfo);
                }
                return true;
            }
            return false;
        }

        protected LinkedListNode<SymbolInfomation> GetNextSymbolNode(LinkedListNode<SymbolInfomation> Node)
        {
            LinkedListNode<SymbolInfomation> tNode = null;
            // Circular successor: the last node wraps to the first; returns null if the node has
            // been removed from its list.
            if (Node.List == null) return null;
            if (Node == Node.List.Last)
            {
                tNode = Node.List.First;
            }
            else
            {
                tNode = Node.Next;
            }
            return tNode;
        }

        protected LinkedListNode<SymbolInfomation> GetPrevSymbolNode(LinkedListNode<SymbolInfomation> Node)
        {
            LinkedListNode<SymbolInfomation> tNode = null;
            // Circular predecessor: the first node wraps to the last.
            if(Node.List == null) return null;
            if(Node == Node.List.First)
            {
                tNode = Node.List.Last;
            }
            else
            {
                tNode = Node.Previous;
            }
            return tNode;
        }


        #region SpinFunctions
        /// <summary>
        /// 轉輪開始
        /// </summary>
        /// <param name="Info">Info.</param>
        /// <param name="FakeCtrl">FakeCtrl.</param>
        public virtual void Spin(WheelRotateInfo Info, WheelFakeRotControllerEx FakeCtrl = null)
        {
            // Calls that come while the wheel is rotating, stopping or bouncing are ignored.
            if (m_WheelStatus != Status.Idle && m_WheelStatus != Status.Stop) { return; }
            m_WheelStatus = Status.Rotating;
            // Drops the cached order so it is rebuilt from this spin's final anchor.
            m_SortedSymbolAry = null;
            SetRotateInfo(Info);
            m_FakeRotSpriteCtrl = FakeCtrl;
            m_IsPrewining = false;
            IsHaveWholeWheelFeature = false;

            // A fake controller switches to the animation path, in which the real symbols do not
            // move until Stop.
            if (m_FakeRotSpriteCtrl != null)
            {
                m_RotateCoroutine = StartCoroutine(FakeRotateWheel());
            }
            else
            {
                m_RotateCoroutine = StartCoroutine(RotateWheel());
            }
        }

        /// <summary>
        /// 直接滾動的轉輪
        /// </summary>
        /// <returns>The wheel.</returns>
        protected virtual IEnumerator RotateWheel()
        {
            float nowSpeed = 0;
            // Speed is the full configured value from the first step; this path has no
            // acceleration.
            nowSpeed = m_MaxSpeed;
            while (m_WheelStatus == Status.Rotating || m_WheelStatus == Status.ReadyToStop)
            {
                // False means recycled symbols take fake content from the strip, not from the
                // results.
                RotateWheel(nowSpeed * Time.fixedDeltaTime, false);
                yield return m_WaitForFixedUpdate;
                if (m_WheelStatus == Status.Stopping)
                    break;
            }

            while (m_WheelStatus == Status.Stopping)
            {
                // Result phase: the loop ends on the step where a symbol reaches the break point
                // but the result queue is empty.
                var IsNextStep = RotateWheel(nowSpeed * Time.deltaTime, true);
                if (IsNextStep == false)
                {
                    yield return m_WaitForFixedUpdate;
                }
                else
                {
                    break;
                }
            }
            BreakAndBound();
        }

        /// <summary>
        /// 額外動幅用的轉輪
        /// </summary>
        /// <returns>The rotate wheel.</returns>
        protected IEnumerator FakeRotateWheel()
        {
            if (m_FakeRotSpriteCtrl == null)
            { yield break; }

            m_WheelStatus = Status.Rotating;
            // Hides the real symbols and starts this wheel's fake animation in their place.
            SetFakeSpriteOnWheel();

            while (m_WheelStatus == Status.Rotating || m_WheelStatus == Status.ReadyToStop)
            {
                // Nothing moves here; the wheel only waits for Stop.
                yield return m_WaitForFixedUpdate;
                if (m_WheelStatus == Status.Stopping)
                    break;
            }

            // The real symbols come back at the positions they had when the spin began, then
            // scroll the results in as in RotateWheel.
            SetStopFakeSprite();
            var nowSpeed = m_MaxSpeed;
            while (m_WheelStatus == Status.Stopping)
            {
                var IsNextStep = RotateWheel(nowSpeed * Time.deltaTime, true);
                if (IsNextStep == false)
                {
                    yield return m_WaitForFixedUpdate;
                }
                else
                {
                    break;
                }
            }
            BreakAndBound();
        }

        /// <summary>
        /// 主要轉輪方法
        /// </summary>
        /// <returns>The wheel.</returns>
        protected virtual bool RotateWheel(float MoveDelta, bool IsShowResult = false)
        {
            Vector3 tMoveVector = m_DirectVector * MoveDelta;
            bool tIsLast = false;
            // For Down and Right, a symbol reaching the last symbol's slot is sent back next to
            // the first symbol's slot; Up and Left swap the two ends.
            Vector3 tBeBreakPoint = m_SymbolStartPoint;
            Vector3 tBreakVector = m_SymbolEndPoint;

            if (m_Direction == RotateDirection.Up || m_Direction == RotateDirection.Left)
            {
                tBeBreakPoint = m_SymbolEndPoint;
                tBreakVector = m_SymbolStartPoint;
            }

            for (int i = 0; i < SymbolAmount; i++)
            {
                bool tIsGetOrOverThisPoint = IsGetOrOverThisPoint(m_SymbolAry[i].transform.localPosition, tBreakVector);
                if (tIsGetOrOverThisPoint)
                {
                    if (IsShowResult)
                    {
                        // Once the queue is empty the symbol keeps its content and position, and
                        // every later symbol in this step hits the same empty queue.
                        tIsLast = !NextResultSymbol(i);
                    }
                    else
                    {
                        NextFakeSymbol(i);
                    }
                    if (!tIsLast)
                    {
                        // The recycled symbol becomes the anchor that the fake strip, the bounce
                        // offset and the sort all start from.
                        m_ChangeToFirstSymbolIndex = i;
                        // Keeps the overshoot so spacing is not lost. Going Down with the last
                        // slot at y=-2, first slot at y=2 and spacing 1, a symbol at y=-2.1
                        // overshoots by 0.1 and is placed at 3 - 0.1 = 2.9.
                        float tOverPoint = GetOrOverThisPoint(m_SymbolAry[i].transform.localPosition, tBreakVector);
                        m_SymbolAry[i].transform.localPosition = tBeBreakPoint + GetRealSymbolDistancePoint();
                        m_SymbolAry[i].transform.localPosition += tOverPoint * m_DirectVector;
                        if (Event_SymbolChanged != null)
                        {
                            Event_SymbolChanged(m_WheelIndex, i, m_SymbolAry[i]);
                        }
                    }
                }
                // Every symbol moves, including the one just recycled and any left in place by an
                // empty queue.
                m_SymbolAry[i].transform.localPosition += tMoveVector;
            }
            // True only if a result was needed and none was left.
            return tIsLast;
        }

        /// <summary>
        /// 準備要停止的狀態
        /// </summary>
        public virtual void ReadyToStop()
        {
            // Only records the state; both rotate loops treat it the same as Rotating.
            m_WheelStatus = Status.ReadyToStop;
        }

        /// <summary>
        /// 轉輪預警狀態
        /// </summary>
        public virtual void Prewin()
        {
            // Only sets the flag; the next Spin clears it.
            m_IsPrewining = true;
        }

        /// <summary>
        /// 讓Wheel停止轉動
        /// </summary>
        /// <param name="Infos">Infos.</param>

        public virtual void Stop(SymbolInfomation[] Infos)
        {
            // Discards results left over from an earlier stop.
            m_SymbolResult.Clear();
            // Reverses the caller's array in place. Results A,B,C become C,B,A, so C enters first
            // and A enters last, leaving A nearest the entry side.
            if (m_Direction == RotateDirection.Down || m_Direction == RotateDirection.Right) { Array.Reverse(Infos); }
            for (int i = 0, iLen = Infos.Length; i < iLen; i++)
            {
                m_SymbolResult.Enqueue(Infos[i]);
            }

            if (Event_GetWheelResult != null)
            {
                Event_GetWheelResult(m_WheelIndex, Infos);
            }

            m_WheelStatus = Status.Stopping;
        }

        /// <summary>
        /// 停止WHEEL時未到正確位置要回彈
        /// </summary>
        protected virtual void BreakAndBound()
        {
            // Spin stays blocked until Stopped sets Stop.
            m_WheelStatus = Status.BreakToBound;
            var tIsHaveSymbol = PlaySpeicialShow();
            if(tIsHaveSymbol == false)
            {
                PlaySoundWhenStop();
            }
            // A single offset brings the anchor symbol onto the entry-side slot and shifts all
            // others by the same amount. Going Down with the first slot at y=2 and the anchor at
            // 1.8, every symbol moves up by 0.2.
            var tTarget = m_SymbolStartPoint - m_SymbolAry[m_ChangeToFirstSymbolIndex].transform.localPosition;
            if (m_Direction == RotateDirection.Up || m_Direction == RotateDirection.Left)
            {
                tTarget = m_SymbolEndPoint - m_SymbolAry[m_ChangeToFirstSymbolIndex].transform.localPosition;
            }
            for (int i = 0; i < SymbolAmount; i++)
            {
                Vector3 tV = m_SymbolAry[i].transform.localPosition + tTarget;
                var settingEase = Ease.OutQuad;
                var tween = m_SymbolAry[i]
                    .transform.DOLocalMove(tV, NowRotateInfo.BreakAndBoundTime)
                    .SetEase(settingEase)
                    .SetId(c_BreakAndBoundTweenKey + i);
                // All tweens share one duration, so only the last one gets the completion callback
                // that finishes the stop.
                if (i == SymbolAmount - 1)
                {
                    tween.OnComplete(() =>
                    {
                        Stopped();
                    });
                }
            }
            if (Event_WheelBreakAndBound != null) { Event_WheelBreakAndBound(m_WheelIndex); }
        }

        /// <summary>
        /// Wheel已置止
        /// </summary>
        protected virtual void Stopped()
        {
            m_WheelStatus = Status.Stop;
            if (Event_WheelStopped != null)
            {
                // The sorted array is built only when a listener will receive it.
                SetSymbolArrayOrderByPosition();
                Event_WheelStopped(m_WheelIndex, m_SortedSymbolAry);
            }
        }

        public void PlaySoundWhenStop()
        {
            SlotAudioManager.Instance.PlayOnce("normal_stop");
        }

        /// <summary>
        /// 有表演就播放
        /// </summary>
        protected bool PlaySpeicialShow()
        {
            if (Event_SymbolSpecialPlay != null)
            {
                // The sort is cached, so Stopped later reuses the same order.
                SetSymbolArrayOrderByPosition();
                var IsHaveSymbol = Event_SymbolSpecialPlay(m_WheelIndex, m_SortedSymbolAry);
                return IsHaveSymbol;
            }
            return false;
        }
        #endregion

        #region Getter,Setter
        /// <summary>
        /// 參數轉換
        /// </summary>
        public void SetRotateInfo(WheelRotateInfo Info)
        {
            // Keeps the whole info for BreakAndBoundTime and GetSymbolRotationTime.
            NowRotateInfo = Info;
            m_MaxSpeed = Info.WheelRotateSpeed;
            m_Direction = Info.Direction;
        }

        /// <summary>
        /// Leaves NowRotateInfo unchanged, so bounce time and GetSymbolRotationTime still use the
        /// previous info.
        /// </summary>
        public void SetRotateInfo(float Speed, RotateDirection Direction)
        {
            m_MaxSpeed = Speed;
            m_Direction = Direction;
        }

        #endregion

        #region SpriteByWheelIndex


        protected void SetFakeSpriteOnWheel()
        {
            for (int i = 0; i < SymbolAmount; i++)
            {
                m_SymbolAry[i].gameObject.SetActive(false);
            }
            m_FakeRotSpriteCtrl.SetSingleFakeSpriteStart(m_WheelIndex);
        }

        protected void SetStopFakeSprite()
        {
            m_FakeRotSpriteCtrl.SetSingleFakeSpriteStop(m_WheelIndex);
            for (int i = 0; i < SymbolAmount; i++)
            {
                m_SymbolAry[i].gameObject.SetActive(true);
            }
        }
        #endregion
        #region 工具方法
        /// <summary>
        /// 取得這個Index放在哪個位置
        /// </summary>
        /// <param name="ObjectIndex"></param>
        /// <returns></returns>
        public int GetSymbolPositionIndex(int ObjectIndex)
        {
            // Gives (ObjectIndex - first index) wrapped into the symbol count; any negative
            // becomes the last index.
            int tBreakPoint = ObjectIndex - m_ChangeToFirstSymbolIndex;
            // With five symbols and the anchor at 3, object 1 gives (1 - 3 + 5) % 5 = 3, the index
            // it holds in the sorted array.
            int tDirByObjectIdx = (tBreakPoint + SymbolAmount) % SymbolAmount;
            if (tDirByObjectIdx < 0)
            {
                tDirByObjectIdx = SymbolAmount - 1;
            }
            return tDirByObjectIdx;
        }

        public SymbolEx GetSymbolBySortedIndex(int SymbolSortedIndex)
        {
            // An index of SymbolAmount or more returns null; the order is built on first use.
            if (SymbolSortedIndex >= SymbolAmount) { return null; }
            if (m_SortedSymbolAry == null)
            {
                SetSymbolArrayOrderByPosition();
            }
            return m_SortedSymbolAry[SymbolSortedIndex];
        }

        public void SetSymbolArrayOrderByPosition()
        {
            // Reuses the cached order until Spin clears it.
            if (m_SortedSymbolAry != null) { return; }
            int[] IdxAry = new int[SymbolAmount];
            var TracerAry = new int[SymbolAmount];
            for (int i = 0; i < SymbolAmount; i++)
            {
                TracerAry[i] = i;
            }

            int iTracerIdx = 0;
            bool IsNowAtZero = false;
            // Lists child indexes cyclically from the anchor: with five symbols and the anchor at
            // 3 this gives 3,4,0,1,2. The loop stops when the index wraps back to the anchor, so
            // every slot is filled once.
            int iNextIdx = m_ChangeToFirstSymbolIndex;
            while (true)
            {
                IdxAry[iTracerIdx] = iNextIdx;
                iNextIdx++;
                if (iNextIdx == SymbolAmount)
                {
                    iNextIdx = 0;
                    IsNowAtZero = true;
                }
                if (IsNowAtZero && iNextIdx == m_ChangeToFirstSymbolIndex)
                    break;
                iTracerIdx++;
            }
            m_SortedSymbolAry = null;
            m_SortedSymbolAry = new SymbolEx[SymbolAmount];
            for (int i = 0; i < SymbolAmount; i++)
            {
                m_SortedSymbolAry[i] = m_SymbolAry[IdxAry[i]];
            }
        }

        /// <summary>
        /// Compares along one axis only: y for Up and Down, x for Left and Right.
        /// </summary>
        protected bool IsGetOrOverThisPoint(Vector3 Tracker, Vector3 BreakingEnd)
        {
            bool IsIn = false;
            switch (m_Direction)
            {
                case RotateDirection.Up:
                    if (Tracker.y >= BreakingEnd.y)
                    {
                        IsIn = true;
                    }
                    break;
                case RotateDirection.Down:
                    if (Tracker.y <= BreakingEnd.y)
                    {
                        IsIn = true;
                    }
                    break;
                case RotateDirection.Left:
                    if (Tracker.x <= BreakingEnd.x)
                    {
                        IsIn = true;
                    }
                    break;
                case RotateDirection.Right:
                    if (Tracker.x >= BreakingEnd.x)
                    {
                        IsIn = true;
                    }
                    break;
            }
            return IsIn;
        }

        /// <summary>
        /// Returns how far the symbol has gone past the point along the moving axis, or 0 if it has
        /// not reached it.
        /// </summary>
        protected float GetOrOverThisPoint(Vector3 Tracker, Vector3 BreakingEnd)
        {
            float tIn = 0;
            switch (m_Direction)
            {
                case RotateDirection.Up:
                    if (Tracker.y >= BreakingEnd.y)
                    {
                        tIn = Tracker.y - BreakingEnd.y;
                    }
                    break;
                case RotateDirection.Down:
                    if (Tracker.y <= BreakingEnd.y)
                    {
                        tIn = BreakingEnd.y - Tracker.y;
                    }
                    break;
                case RotateDirection.Left:
                    if (Tracker.x <= BreakingEnd.x)
                    {
                        tIn = BreakingEnd.x - Tracker.x;
                    }
                    break;
                case RotateDirection.Right:
                    if (Tracker.x >= BreakingEnd.x)
                    {
                        tIn = Tracker.x - BreakingEnd.x;
                    }
                    break;
            }
            return tIn;
        }

        /// <summary>
        /// Up and Left flip the spacing so the recycled symbol goes on the near side of the start
        /// point.
        /// </summary>
        protected Vector3 GetRealSymbolDistancePoint()
        {
            switch (m_Direction)
            {
                case RotateDirection.Up:
                case RotateDirection.Left:
                    return -m_SymbolDistancePoint;
                case RotateDirection.Down:
                case RotateDirection.Right:
                    return m_SymbolDistancePoint;
                default:
                    return m_SymbolDistancePoint;
            }
        }

        /// <summary>
        /// Time for a symbol to travel from the first slot to the last at the configured speed. A
        /// span of 4 units at speed 20 gives 0.2; without rotate info it returns 0.
        /// </summary>
        public float GetSymbolRotationTime()
        {
            float tDistance = 0;
            if (NowRotateInfo != null)
            {
                switch (m_Direction)
                {
                    case RotateDirection.Up:
                    case RotateDirection.Down:
                        tDistance = Mathf.Abs(m_SymbolStartPoint.y - m_SymbolEndPoint.y);
                        break;
                    case RotateDirection.Left:
                    case RotateDirection.Right:
                        tDistance = Mathf.Abs(m_SymbolStartPoint.x - m_SymbolEndPoint.x);
                        break;
                }
                return tDistance / NowRotateInfo.WheelRotateSpeed;
            }
            return 0;
        }
        #endregion
    }
}
