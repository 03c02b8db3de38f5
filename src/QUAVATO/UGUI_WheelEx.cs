/*
 * Drives one slot reel by sliding its transform each fixed step and, whenever it has moved one
 * symbol spacing, snapping back to its start and shifting symbol data one cell so a new symbol
 * enters. Spin starts the Rotation coroutine, or FakeRotation when a fake-animation controller is
 * given. Stop later fills m_ResultQueue and sets Stopping, after which each pass feeds a queued
 * result instead of a fake-strip symbol. When the queue empties, BreakAndBound overshoots briefly,
 * tweens back to the start position and calls Stopped. Init must run before Spin, since it caches
 * the transform, the start position and the symbol spacing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    /// <summary>
    /// UGUI輪子滾動元件
    /// </summary>
    public class UGUI_WheelEx : MonoBehaviour
    {
        /// <summary>
        /// Set by SetRotateInfo on each Spin and supplies speed, direction, overshoot steps and
        /// bounce time; GetSymbolRotationTime returns 0 while it is null.
        /// </summary>
        [NonSerialized] public SlotGameEx.WheelRotateInfo NowRotateInfo;
        /// <summary>
        /// Cleared to false at the start of each Spin.
        /// </summary>
        [NonSerialized] public bool IsHaveWholeWheelFeature = false;

        /// <summary>
        /// Raised after every shift in PassTheSymbol, so it fires once per pass, including passes
        /// that insert result symbols.
        /// </summary>
        public Action<int, UGUI_SymbolEx[]> Event_SymbolChanged; //item1為輪子編號,item2為此輪子上包括看不到的所有UGUISymbol陣列

        /// <summary>
        /// 要播放此輪子的符號特殊演出時會執行此delegate，
        /// 由UGUI_WheelEnterprise提供給UGUI_WheelFan和WheelLightAdmin播放特殊演出使用。
        /// item1為輪子編號,item2為此輪子上包括看不到的所有UGUISymbol陣列,return true代表有播放特殊演出會影響此輪子的BreakAndBound
        /// </summary>
        public Func<int, UGUI_SymbolEx[], bool> Event_SymbolSpecialPlay;
        /// <summary>
        /// Raised as soon as the bounce tween starts, not when it ends; Event_WheelStopped marks
        /// the end.
        /// </summary>
        public Action<int, UGUI_SymbolEx[]> Event_WheelBreakAndBound; //item1為輪子編號,item2為此輪子上包括看不到的所有UGUISymbol陣列
        public Action<int, UGUI_SymbolEx[]> Event_WheelStopped; //item1為輪子編號,item2為此輪子上包括看不到的所有UGUISymbol陣列

        /// <summary>
        /// 輪子停止時會需要執行此delegate，UGUI_WheelEnterprise會代表所有輪子執行。
        /// </summary>
        public Action<UGUI_WheelEx, UGUI_SymbolEx[]> Event_DoSpecialStopShow;  //item1為此輪子,item2為此輪子上包括看不到的所有UGUISymbol陣列

        /// <summary>
        /// StandBy and Wait share Idle's value, so any check against Idle also matches them. A spin
        /// moves through Rotating, optionally ReadyToStop, then Stopping, BreakToBound and Stop.
        /// </summary>
        public enum Status
        {
            Idle,
            Rotating,
            ReadyToStop,
            Stopping,
            BreakToBound,
            Stop,
            StandBy = Idle,
            Wait = Idle,
        }

        protected int m_iWheelIndex;
        public int WheelIndex
        {
            get { return m_iWheelIndex; }
        }

        public Action<int, SlotGameEx.SymbolInfomation[]> Event_GetWheelResult;
        public Action<SlotGameEx.SymbolInfomation[] , int> Event_InitWheelResult;

        /// <summary>
        /// Cells are ordered along the reel. Init reads the spacing between elements 0 and 1. The
        /// Down/Right pass moves data toward higher indices and the Up/Left pass moves it toward
        /// lower ones.
        /// </summary>
        [SerializeField] protected UGUI_SymbolEx[] m_SymbolAryUGUI;
        public int VisibleSymbolAmount = 3; //UGUI_WheelEx上應該顯示符號的數量
        public int OutOfTopSymbolAmount = 1; //VisibleSymbolAmount上面看不到的Symbol數量
        public int OutOfBottomSymbolAmount = 1; //VisibleSymbolAmount下面看不到的Symbol數量
        public int SymbolAmount
        {
            get { return m_SymbolAryUGUI.Length; }
        }

        /// <summary>
        /// Stays Down until SetRotateInfo calls ChangeDirection; Init takes its spacing sign from
        /// whatever value this has when it runs.
        /// </summary>
        protected SlotGameEx.RotateDirection m_Direction = SlotGameEx.RotateDirection.Down;
        /// <summary>
        /// Local position one spacing away from the start; once the reel moves past it, a symbol
        /// pass is triggered.
        /// </summary>
        protected Vector3 m_SymbolChangingPos;
        protected Vector3 m_OriginWheelPos;
        /// <summary>
        /// Signed offset of one symbol spacing along the travel direction. Example: cells at y 100
        /// and y 0 with direction Down give (0,-100,0).
        /// </summary>
        protected Vector3 m_RotationDistance;
        /// <summary>
        /// Distance moved per fixed step, not per second (see SetRotateInfo).
        /// </summary>
        protected float m_RotationSpeed;

        protected Status m_Status;
        public Status WheelStatus
        {
            get { return m_Status; }
        }

        private bool m_IsPrewining = false;
        public bool IsPrewining
        {
            get { return m_IsPrewining; }
        }

        /// <summary>
        /// 假的輪子轉動時的結果陣列，會依序被消耗
        /// </summary>
        protected List<SlotGameEx.SymbolInfomation> m_FakeWheelList;
        /// <summary>
        /// Starts at -1 so the first GetNextFakeSymbol call returns element 0.
        /// </summary>
        protected int m_FakeWheelCurrentIndex = -1;

        /// <summary>
        /// Created by Stop. While Stopping, the rotation coroutines dequeue one entry per pass and
        /// end the spin once it is empty.
        /// </summary>
        protected Queue<SlotGameEx.SymbolInfomation> m_ResultQueue;

        protected UGUI_WheelFakeRotControllerEx m_FakeRotCtrl; //開始轉動時transform.position必須是中心穩定位置

        /// <summary>
        /// Unit vector for the travel direction. It stays zero until ChangeDirection runs, so
        /// RotationMove does not move the reel before then.
        /// </summary>
        protected Vector3 m_DirectVector = Vector3.zero;

        protected Transform m_ThisTransform;
        /// <summary>
        /// Working copy of the local position. Movement edits it and writes it back, and
        /// PassTheSymbol resets it to m_OriginWheelPos.
        /// </summary>
        protected Vector3 m_ThisLocalPosition;

        //刪除dotween的key
        protected const string c_BreakAndBoundTweenKey = "BreakAndBoundTweenKey";

        /// <summary>
        /// One instance reused for every yield in the base coroutines.
        /// </summary>
        protected UnityEngine.WaitForFixedUpdate m_WaitForFixedUpdate = new WaitForFixedUpdate();

        private void OnDestroy()
        {
            // Kills this reel's bounce tween by its per-wheel id without completing it, so Stopped
            // is not called on a destroyed object.
            DOTween.Kill(c_BreakAndBoundTweenKey + WheelIndex, false);
            CustomDestroy();
        }

        public virtual void Init(int Index)
        {
            m_iWheelIndex = Index;
            m_ThisTransform = transform;
            // The start position that every pass snaps back to and that the bounce tween returns
            // to.
            m_OriginWheelPos = m_ThisTransform.localPosition;

            // With two or more cells, the spacing is the difference of the first two cell
            // positions, and the operand order sets the sign for the direction.
            if (m_SymbolAryUGUI.Length > 1)
            {
                switch (m_Direction)
                {
                    case SlotGameEx.RotateDirection.Up:
                    case SlotGameEx.RotateDirection.Left:
                        m_RotationDistance = m_SymbolAryUGUI[0].transform.localPosition -
                                             m_SymbolAryUGUI[1].transform.localPosition;
                        break;
                    case SlotGameEx.RotateDirection.Right:
                    case SlotGameEx.RotateDirection.Down:
                    default:
                        m_RotationDistance = m_SymbolAryUGUI[1].transform.localPosition -
                                             m_SymbolAryUGUI[0].transform.localPosition;
                        break;
                }
            }
            //假如SymbolAmount為1的話就會進來這裡，用Rect特性計算
            else if (m_SymbolAryUGUI.Length == 1)
            {
                var rectTransform = m_SymbolAryUGUI[0].GetComponent<RectTransform>();
                // With a single cell, the offset is the cell's local position on the travel axis
                // plus or minus its rect size.
                switch (m_Direction)
                {
                    case SlotGameEx.RotateDirection.Up:
                        m_RotationDistance = new Vector3(0, m_SymbolAryUGUI[0].transform.localPosition.y + rectTransform.rect.height, 0);
                        break;
                    case SlotGameEx.RotateDirection.Left:
                        m_RotationDistance = new Vector3(m_SymbolAryUGUI[0].transform.localPosition.x - rectTransform.rect.width, 0, 0);
                        break;
                    case SlotGameEx.RotateDirection.Right:
                        m_RotationDistance = new Vector3(m_SymbolAryUGUI[0].transform.localPosition.x + rectTransform.rect.width, 0, 0);
                        break;
                    case SlotGameEx.RotateDirection.Down:
                    default:
                        m_RotationDistance = new Vector3(0, m_SymbolAryUGUI[0].transform.localPosition.y - rectTransform.rect.height, 0);
                        break;
                }
            }

            // Example: a start y of 0 with spacing (0,-100,0) puts the threshold at y -100.
            m_SymbolChangingPos = m_ThisTransform.localPosition + m_RotationDistance;
            m_ThisLocalPosition = m_ThisTransform.localPosition;
            CustomInit();
        }

        protected virtual void CustomInit()
        {
            //method for sub-class
        }

        protected virtual void CustomDestroy()
        {
            //method for sub-class
        }

        public virtual void Spin(SlotGameEx.WheelRotateInfo _info, UGUI_WheelFakeRotControllerEx _fakeCtrl = null)
        {
            // Ignored while a spin is in progress; only Idle (also StandBy and Wait) or Stop may
            // start one.
            if (m_Status != Status.Idle && m_Status != Status.Stop)
                return;

            // Sets the direction and per-step speed before the coroutine reads them.
            SetRotateInfo(_info);
            IsHaveWholeWheelFeature = false;

            m_IsPrewining = false;
            m_Status = Status.Rotating;
            // A non-null controller selects FakeRotation, which hides the real cells and shows the
            // controller's animation for this wheel index.
            m_FakeRotCtrl = _fakeCtrl;

            if (m_FakeRotCtrl != null)
            {
                StartCoroutine(FakeRotation());
            }
            else
            {
                StartCoroutine(Rotation());
            }
        }

        #region 實做轉動中的狀態
        /// <summary>
        /// The first loop spins with fake-strip symbols until Stop sets Stopping. The second loop
        /// keeps the same speed but feeds one queued result per pass. The coroutine then hands off
        /// to BreakAndBound.
        /// </summary>
        protected virtual IEnumerator Rotation()
        {
            while (m_Status == Status.Rotating || m_Status == Status.ReadyToStop)
            {
                RotationMove();

                if (CheckOverSymbolChangingPos()) //當物件移動使他的位置低於最下方界線時
                {
                    PassTheSymbol();
                }


                yield return m_WaitForFixedUpdate;

                if (m_Status == Status.Stopping)
                {
                    break;
                }
            }//輪子開始停止的命令

            //在慢慢旋轉的時候檢查順移坐標，（重轉5圈）
            while (m_Status == Status.Stopping)
            {
                // An empty queue ends the spin at once, including after a Stop call with an empty
                // result array.
                if (m_ResultQueue.Count == 0)
                    break;

                RotationMove();

                if (CheckOverSymbolChangingPos()) //當物件移動使他的位置低於最下方界線時
                {
                    // Each pass consumes one result entry, so the reel spins exactly as many more
                    // passes as the result has entries.
                    var symbolSwitch = m_ResultQueue.Dequeue();
                    PassTheSymbol(symbolSwitch);
                }

                yield return m_WaitForFixedUpdate;
            }//由大盤開始剎車(假消耗Queue)

            //wheel迴轉完成,進入停止狀態
            StartCoroutine(BreakAndBound());
        }

        /// <summary>
        /// Follows the same stop protocol as Rotation, but the reel does not move while spinning;
        /// the fake animation stands in until Stopping.
        /// </summary>
        protected virtual IEnumerator FakeRotation()
        {
            if (m_FakeRotCtrl == null)
                yield break;

            StartFakeRotAll();

            while (m_Status == Status.Rotating || m_Status == Status.ReadyToStop)
            {
                yield return m_WaitForFixedUpdate;
                if (m_Status == Status.Stopping)
                {
                    break;
                }
            }//輪子開始停止的命令

            // With a nonzero speed, the real cells come back right away and the results slide in
            // as they do in Rotation.
            if (m_RotationSpeed != 0)
            {
                StopFakeRotAll();
            }

            //在慢慢旋轉的時候檢查順移坐標，（重轉5圈）
            while (m_Status == Status.Stopping)
            {
                if (m_ResultQueue.Count == 0)
                {//set result wheel symbol null

                    // At zero speed the cells were swapped while hidden; they are shown only once
                    // every result is in place.
                    if (m_RotationSpeed == 0)
                    {
                        StopFakeRotAll();
                    }
                    break;
                }

                // At zero speed, one result is dequeued per fixed step with no movement, so the
                // swaps are instant.
                if (m_RotationSpeed == 0)
                {
                    var symbolSwitch = m_ResultQueue.Dequeue();
                    PassTheSymbol(symbolSwitch);
                }//輪子速度為零不執行轉動
                else
                {
                    RotationMove();

                    if (CheckOverSymbolChangingPos()) //當物件移動使他的位置低於最下方界線時
                    {
                        var symbolSwitch = m_ResultQueue.Dequeue();
                        PassTheSymbol(symbolSwitch);
                    }
                }

                yield return m_WaitForFixedUpdate;
            }//由大盤開始剎車(假消耗Queue)

            // At zero speed BreakAndBound skips its overshoot, so BeforeBreakMove nudges the reel
            // for UGUI_BreakSneakingTime steps to give the bounce an offset to return from.
            if (m_RotationSpeed == 0)
            {//輪子速度為零，執行短暫回彈(回到剛轉動的位置)
                // Set here so outside checks see the reel as braking during the nudge steps;
                // BreakAndBound sets it again.
                m_Status = Status.BreakToBound;

                for (var i = 0; i < NowRotateInfo.UGUI_BreakSneakingTime; i++)
                {
                    BeforeBreakMove();
                    yield return m_WaitForFixedUpdate;
                }

                StartCoroutine(BreakAndBound());
            }
            else
            {//不為零走原本流程
                //wheel迴轉完成,進入停止狀態
                StartCoroutine(BreakAndBound());
            }
        }

        /// <summary>
        /// Moves only x and y by the per-step speed and leaves z as it is. Example: a speed of 20
        /// per step going Down lowers y by 20 each step.
        /// </summary>
        protected virtual void RotationMove()
        {
            m_ThisLocalPosition.x += m_DirectVector.x * m_RotationSpeed;
            m_ThisLocalPosition.y += m_DirectVector.y * m_RotationSpeed;
            m_ThisTransform.localPosition = m_ThisLocalPosition;
        }

        /// <summary>
        /// BreakPosition is scaled by fixedDeltaTime, so its components act as units per second
        /// along the travel direction.
        /// </summary>
        protected virtual void BeforeBreakMove()
        {
            m_ThisLocalPosition.x += m_DirectVector.x * NowRotateInfo.BreakPosition.x * Time.fixedDeltaTime;
            m_ThisLocalPosition.y += m_DirectVector.y * NowRotateInfo.BreakPosition.y * Time.fixedDeltaTime;
            m_ThisTransform.localPosition = m_ThisLocalPosition;
        }

        /// <summary>
        /// 開始假輪子動畫
        /// </summary>
        protected void StartFakeRotAll()
        {
            //發生事件，去執行假輪轉的表演
            for (int i = 0; i < m_SymbolAryUGUI.Length; i++)
            {
                // The real cells stay hidden while the fake animation plays; StopFakeRotAll shows
                // them again.
                m_SymbolAryUGUI[i].gameObject.SetActive(false);
            }

            m_FakeRotCtrl.SetSingleFakeSpriteStart(m_iWheelIndex);
        }

        /// <summary>
        /// 停止假輪子動畫
        /// </summary>
        protected void StopFakeRotAll()
        {
            //發生事件，去停止所有假輪轉的表演
            m_FakeRotCtrl.SetSingleFakeSpriteStop(m_iWheelIndex);

            for (int i = 0; i < m_SymbolAryUGUI.Length; i++)
            {
                m_SymbolAryUGUI[i].gameObject.SetActive(true);
            }
        }

        protected virtual void PassTheSymbol(SlotGameEx.SymbolInfomation _info = null)
        {
            // Snaps back to the start rather than subtracting one spacing, so any distance moved
            // past the threshold in this step is dropped; together with the one-cell shift, this
            // makes the strip look continuous.
            m_ThisLocalPosition = m_OriginWheelPos;
            m_ThisTransform.localPosition = m_ThisLocalPosition;

            switch (m_Direction)
            {
                case SlotGameEx.RotateDirection.Down:
                case SlotGameEx.RotateDirection.Right:
                    // Walks from the far end so each cell copies its neighbour before that
                    // neighbour is overwritten, and cell 0 then takes the new symbol. Example:
                    // [A,B,C] with new N becomes [N,A,B].
                    for (var i = m_SymbolAryUGUI.Length - 1; i >= 0; i--)
                    {
                        if (i != 0)
                        {
                            m_SymbolAryUGUI[i].ChangeSymbol(m_SymbolAryUGUI[i - 1].m_SymbolInfo);
                        }
                        else
                        {
                            // No result is given, so the next fake-strip symbol is used.
                            if (_info == null)
                            {
                                m_SymbolAryUGUI[i].ChangeSymbol(GetNextFakeSymbol());
                            }
                            else
                            {
                                m_SymbolAryUGUI[i].ChangeSymbol(_info);
                            }
                        }
                    }

                    break;

                case SlotGameEx.RotateDirection.Up:
                case SlotGameEx.RotateDirection.Left:
                    // Mirror of the loop above: [A,B,C] with new N becomes [B,C,N].
                    for (var i = 0; i < m_SymbolAryUGUI.Length; i++)
                    {
                        if (i != m_SymbolAryUGUI.Length - 1)
                        {
                            m_SymbolAryUGUI[i].ChangeSymbol(m_SymbolAryUGUI[i + 1].m_SymbolInfo);
                        }
                        else
                        {
                            if (_info == null)
                            {
                                m_SymbolAryUGUI[i].ChangeSymbol(GetNextFakeSymbol());
                            }
                            else
                            {
                                m_SymbolAryUGUI[i].ChangeSymbol(_info);
                            }
                        }
                    }

                    break;
                default:
                    break;
            }//判斷方向，由下往上傳、由上往下傳、由右往左傳、由左往右傳

            if (Event_SymbolChanged != null)
                Event_SymbolChanged(WheelIndex, m_SymbolAryUGUI);
        }

        /// <summary>
        /// True once the reel has moved past the threshold in the travel direction; an unknown
        /// direction never passes.
        /// </summary>
        protected virtual bool CheckOverSymbolChangingPos()
        {
            switch (m_Direction)
            {
                case SlotGameEx.RotateDirection.Down:
                    return m_ThisLocalPosition.y < m_SymbolChangingPos.y;

                case SlotGameEx.RotateDirection.Up:
                    return m_ThisLocalPosition.y > m_SymbolChangingPos.y;

                case SlotGameEx.RotateDirection.Left:
                    return m_ThisLocalPosition.x < m_SymbolChangingPos.x;

                case SlotGameEx.RotateDirection.Right:
                    return m_ThisLocalPosition.x > m_SymbolChangingPos.x;
            }

            return false;
        }
        #endregion

        #region 實做停止的狀態
        protected virtual IEnumerator BreakAndBound()
        {
            m_Status = Status.BreakToBound;

            // Overshoot: the reel keeps moving for UGUI_BreakSneakingTime fixed steps without
            // checking the threshold, so no more symbols change.
            if (m_RotationSpeed > 0.001f)
            {
                for (var i = 0; i < NowRotateInfo.UGUI_BreakSneakingTime; i++)
                {
                    RotationMove();
                    yield return m_WaitForFixedUpdate;
                }
            }

            // Special shows start before the bounce tween.
            PlaySpeicialShow();

            // Offset from the start, which the tween scales from 1 to 0 with OutQuart over
            // BreakAndBoundTime. Example: 30 units below the start eases back to 0, then Stopped
            // runs.
            var _Distance = m_ThisLocalPosition - m_OriginWheelPos;
            DOVirtual.Float(1, 0, NowRotateInfo.BreakAndBoundTime, (value) =>
            {
                m_ThisLocalPosition.x = m_OriginWheelPos.x + _Distance.x * value;
                m_ThisLocalPosition.y = m_OriginWheelPos.y + _Distance.y * value;
                m_ThisTransform.localPosition = m_ThisLocalPosition;
            }).SetEase(Ease.OutQuart).OnComplete(Stopped).SetId(c_BreakAndBoundTweenKey + WheelIndex);

            if (Event_WheelBreakAndBound != null)
                Event_WheelBreakAndBound(m_iWheelIndex, m_SymbolAryUGUI);
        }

        /// <summary>
        /// Runs on tween completion and sets the status to Stop, so Spin accepts the next spin.
        /// </summary>
        protected virtual void Stopped()
        {
            m_Status = Status.Stop;

            if (Event_WheelStopped != null)
                Event_WheelStopped(m_iWheelIndex, m_SymbolAryUGUI);
        }
        #endregion

        public virtual void Idle()
        {
            m_Status = Status.Idle;
        }

        /// <summary>
        /// 此輪子允許改變停輪的狀態ReadyToStop
        /// </summary>
        public virtual void ReadyToStop()
        {
            m_Status = Status.ReadyToStop;
        }

        /// <summary>
        /// Only raises the flag; Spin clears it.
        /// </summary>
        public virtual void Prewin()
        {
            m_IsPrewining = true;
        }

        public void Stop(SlotGameEx.SymbolInfomation[] _result)
        {
            m_ResultQueue = new Queue<SlotGameEx.SymbolInfomation>();
            // Down and Right push new symbols in at cell 0, so the first entry fed ends farthest
            // along. Reversing in place makes result[i] land in cell i when the result has one
            // entry per cell. Example: [A,B,C] is fed C, B, A and ends as [A,B,C]. The caller's
            // array and Event_GetWheelResult both see the reversed order.
            if (m_Direction == SlotGameEx.RotateDirection.Down || m_Direction == SlotGameEx.RotateDirection.Right)
                Array.Reverse(_result);

            for (int i = 0, len = _result.Length; i < len; ++i)
            {
                m_ResultQueue.Enqueue(_result[i]);
            }

            if (Event_GetWheelResult != null)
                Event_GetWheelResult(m_iWheelIndex, _result);

            // Set last, because the coroutines start reading m_ResultQueue once they see Stopping.
            m_Status = Status.Stopping;
        }

        public virtual void ResetFakeIndex()
        {
            // Sets 0, so the next GetNextFakeSymbol returns element 1, because it increments
            // before reading.
            m_FakeWheelCurrentIndex = 0;
        }
        public virtual void SetFakeWheelSymbolAry(SlotGameEx.SymbolInfomation[] _infoAry)
        {
            // Copies the array into a new list.
            m_FakeWheelList = new List<SlotGameEx.SymbolInfomation>(_infoAry);
        }

        public virtual List<SlotGameEx.SymbolInfomation> GetFakeWheelSymbolAry()
        {
            return m_FakeWheelList;
        }

        public virtual void SetResultWheelSymbolAry(SlotGameEx.SymbolInfomation[] _infoAry)
        {
            // Indexes _infoAry by cell, so it needs at least SymbolAmount entries.
            for (int i = 0; i < m_SymbolAryUGUI.Length; i++)
            {
                m_SymbolAryUGUI[i].ChangeSymbol(_infoAry[i]);
            }
        }

        public void SetRotateInfo(SlotGameEx.WheelRotateInfo _info)
        {
            NowRotateInfo = _info;
            ChangeDirection(_info.Direction);
            // Converts units per second into units per fixed step. Example: 1000 with a
            // fixedDeltaTime of 0.02 gives 20 per step.
            m_RotationSpeed = _info.WheelRotateSpeed * Time.fixedDeltaTime;
        }

        public UGUI_SymbolEx GetSymbolEx(int _index)
        {
            if (_index >= 0 && _index < m_SymbolAryUGUI.Length)
            {
                return m_SymbolAryUGUI[_index];
            }
            else
            {
                // An out-of-range index returns null instead of throwing.
                return null;
            }
        }

        /// <summary>
        /// 播放這個輪子Symbol的特殊演出
        /// </summary>
        protected void PlaySpeicialShow()
        {
            if (Event_SymbolSpecialPlay != null)
            {
                Event_SymbolSpecialPlay(m_iWheelIndex, m_SymbolAryUGUI);
            }
        }

        protected void ChangeDirection(SlotGameEx.RotateDirection _direction)
        {
            m_Direction = _direction;

            // A direction outside these four leaves m_DirectVector as it was.
            if (m_Direction == SlotGameEx.RotateDirection.Down)
            {
                m_DirectVector = Vector3.down;
            }
            else if (m_Direction == SlotGameEx.RotateDirection.Up)
            {
                m_DirectVector = Vector3.up;
            }
            else if (m_Direction == SlotGameEx.RotateDirection.Left)
            {
                m_DirectVector = Vector3.left;
            }
            else if (m_Direction == SlotGameEx.RotateDirection.Right)
            {
                m_DirectVector = Vector3.right;
            }
        }

        /// <summary>
        /// 取得此輪Symbol轉一圈的時間
        /// </summary>
        /// <returns></returns>
        public virtual float GetSymbolRotationTime()
        {
            var fTime = 0f;
            // Returns 0 before any SetRotateInfo call.
            if (NowRotateInfo != null)
            {
                float _Distance = 0;
                switch (m_Direction)
                {
                    case SlotGameEx.RotateDirection.Up:
                    case SlotGameEx.RotateDirection.Down:
                        _Distance = Mathf.Abs(m_RotationDistance.y * (m_SymbolAryUGUI.Length - 1));
                        break;
                    case SlotGameEx.RotateDirection.Left:
                    case SlotGameEx.RotateDirection.Right:
                        _Distance = Mathf.Abs(m_RotationDistance.x * (m_SymbolAryUGUI.Length - 1));
                        break;
                }

                if (NowRotateInfo.WheelRotateSpeed > 0.001f)
                {
                    // The spinning distance spans Length-1 cells. For example, 4 cells with 100
                    // spacing at speed 1000 a second gives 300/1000 = 0.3 s, plus the bounce time.
                    fTime = _Distance / NowRotateInfo.WheelRotateSpeed + NowRotateInfo.BreakAndBoundTime;
                }
                else
                {
                    fTime = NowRotateInfo.BreakAndBoundTime;
                }
            }
            return fTime;
        }

        protected SlotGameEx.SymbolInfomation GetNextFakeSymbol()
        {
            // An empty list yields null, which ChangeSymbol then receives.
            if (m_FakeWheelList.Count == 0)
                return null;

            // Increments before reading and wraps to 0 past the end. Example: with 3 entries and
            // the index at 2, the next call returns element 0.
            m_FakeWheelCurrentIndex++;

            if (m_FakeWheelCurrentIndex >= m_FakeWheelList.Count)
            {
                m_FakeWheelCurrentIndex = 0;
            }

            return m_FakeWheelList[m_FakeWheelCurrentIndex];
        }
    }
}
