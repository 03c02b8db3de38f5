/*
 * A reel that can splice queued symbols into its scrolling strip and change speed mid-spin, so
 * G70_ContinueSymbolFilter can pad runs of one id. As each symbol wraps past the crossing point,
 * NextFakeSymbol supplies the next strip symbol. Once m_iWaitSymbolAmount wraps have passed, it
 * supplies queued symbols first instead. Event_SymbolChanged reports every wrap. Stop raises
 * Event_GetWheelResult before setting Stopping, and result symbols start only after both the wait
 * count and the queue are empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G70_ContinueSymbolWheel : WheelEx
    {
        /// <summary>
        /// 現在Wheel的轉速
        /// </summary>
        private float m_fRotateSpeed;
        /// <summary>
        /// 要等符號填滿的數量
        /// </summary>
        [System.NonSerialized]
        public int m_iWaitSymbolAmount = 0;
        private LinkedListNode<SlotGameEx.SymbolInfomation> m_CurrentNode;
        [System.NonSerialized]
        public Queue<SlotGameEx.SymbolInfomation> m_ResultFillSymbolIdQue = new Queue<SlotGameEx.SymbolInfomation>();

        /// <summary>
        /// 提供外部速度和位移
        /// </summary>
        public float GetMaxSpeed
        {
            get { return m_MaxSpeed; }
        }
        public Vector3 GetSymbolDistancePoint
        {
            get { return m_SymbolDistancePoint; }
        }
        /// <summary>
        /// 轉動滾輪狀態
        /// </summary>
        protected override IEnumerator RotateWheel()
        {
            // Each spin starts at max speed. ChangeRotateSpeed can change m_fRotateSpeed while the
            // loop runs, because the step is recomputed every fixed update.
            m_fRotateSpeed = m_MaxSpeed;
            float _fRollbackTime = Time.fixedTime;
            while (m_WheelStatus == Status.Rotating || m_WheelStatus == Status.ReadyToStop || m_WheelStatus == Status.Stopping)
            {
                RotateWheel((m_fRotateSpeed * Time.fixedDeltaTime));
                yield return m_WaitForFixedUpdate;
                if (m_WheelStatus == Status.Stopping)
                {
                    if (m_iWaitSymbolAmount <= 0 && m_ResultFillSymbolIdQue.Count <= 0)
                        break;
                }
            }
            // Result symbols now replace wrapped ones until RotateWheel reports the result is
            // about to show; BreakAndBound then ends the spin.
            while (m_WheelStatus == Status.Stopping)
            {
                var _bIsNextStep = RotateWheel((m_fRotateSpeed * Time.fixedDeltaTime), true);
                if (!_bIsNextStep)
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
        /// 轉動滾輪
        /// </summary>
        /// <param name="_fMoveDelta">滾輪位移量</param>
        /// <returns>結果是否更換回傳結果</returns>
        protected override bool RotateWheel(float _fMoveDelta, bool _bIsShowResult = false)
        {
            Vector3 _MoveVal = m_DirectVector * _fMoveDelta;
            bool _bResultAboutToShow = false;
            Vector3 _EndPoint = m_SymbolStartPoint;
            Vector3 _StartPoint = m_SymbolEndPoint;
            // The crossing and re-entry points swap with direction. For Up and Left, symbols
            // crossing m_SymbolStartPoint re-enter at m_SymbolEndPoint; for the other directions
            // it is the reverse.
            if (m_Direction == SlotGameEx.RotateDirection.Up || m_Direction == SlotGameEx.RotateDirection.Left)
            {
                _EndPoint = m_SymbolEndPoint;
                _StartPoint = m_SymbolStartPoint;
            }
            for (int i = 0; i < SymbolAmount; i++)
            {
                if (IsGetOrOverThisPoint(m_SymbolAry[i].transform.localPosition, _StartPoint))
                {
                    if (_bIsShowResult)
                    {
                        // A false return from NextResultSymbol marks the result as about to show.
                        // That symbol is then neither moved to the re-entry point nor reported.
                        _bResultAboutToShow = !NextResultSymbol(i);
                    }
                    else
                    {
                        NextFakeSymbol(i);
                    }
                    if (!_bResultAboutToShow)
                    {
                        // Every wrapped symbol counts the wait down, and NextFakeSymbol checks
                        // that count before taking queued symbols.
                        if (m_iWaitSymbolAmount > 0)
                            m_iWaitSymbolAmount--;
                        m_ChangeToFirstSymbolIndex = i;
                        // The overshoot past the crossing point is added to the new position so
                        // spacing stays even at any speed.
                        float _fOverFlow = GetOrOverThisPoint(m_SymbolAry[i].transform.localPosition, _StartPoint);
                        m_SymbolAry[i].transform.localPosition = _EndPoint + GetRealSymbolDistancePoint();
                        m_SymbolAry[i].transform.localPosition += _fOverFlow * m_DirectVector;
                        // The filter records this symbol's id to track the run now scrolling in.
                        Event_SymbolChanged?.Invoke(m_WheelIndex, i, m_SymbolAry[i]);
                    }
                }

                m_SymbolAry[i].transform.localPosition += _MoveVal;
            }
            return _bResultAboutToShow;
        }
        protected override void NextFakeSymbol(int _iIndex)
        {
            LinkedListNode<SlotGameEx.SymbolInfomation> currentNode = null;
            if (m_CurrentNode == null)
            {
                // The strip position starts lazily at the first node of the strip list.
                LinkedList<SlotGameEx.SymbolInfomation> _List = m_MappingToAllSymbol[0].MapNode.List;
                m_CurrentNode = _List.First;
            }
            if (m_ResultFillSymbolIdQue.Count > 0 && m_iWaitSymbolAmount <= 0)
            {
                // A queued symbol is wrapped in a new node outside the strip, and m_CurrentNode is
                // left unchanged. Once the queue empties, the strip resumes where it left off.
                currentNode = new LinkedListNode<SlotGameEx.SymbolInfomation>(m_ResultFillSymbolIdQue.Dequeue());
            }
            else
            {
                switch (m_Direction)
                {
                    case SlotGameEx.RotateDirection.Up:
                    case SlotGameEx.RotateDirection.Left:
                        //取的下一個
                        currentNode = GetNextSymbolNode(m_CurrentNode);
                        break;
                    case SlotGameEx.RotateDirection.Down:
                    case SlotGameEx.RotateDirection.Right:
                        //取的上一個
                        currentNode = GetPrevSymbolNode(m_CurrentNode);
                        break;
                }
                m_CurrentNode = currentNode;
            }
            // 依照對應的Index取得 Symbol 並改變 Symbol
            m_MappingToAllSymbol[_iIndex].MapSymbol.ChangeSymbol(currentNode.Value);
        }
        /// <summary>
        /// 提供外部結果，停止滾輪用
        /// </summary>
        /// <param name="_SymbolInfoAry">滾輪結果</param>
        public override void Stop(SlotGameEx.SymbolInfomation[] _SymbolInfoAry)
        {
            m_SymbolResult.Clear();
            //方向為向下向右的話倒著加入結果序列
            if (m_Direction == SlotGameEx.RotateDirection.Down || m_Direction == SlotGameEx.RotateDirection.Right)
            {
                // Array.Reverse works in place, so the caller's array, the result queue and the
                // array passed to Event_GetWheelResult all share this order.
                System.Array.Reverse(_SymbolInfoAry);
            }
            for (int i = 0, _iLength = _SymbolInfoAry.Length; i < _iLength; ++i)
            {
                m_SymbolResult.Enqueue(_SymbolInfoAry[i]);
            }

            // The handler runs before the status changes, so any new result, queue entries, wait
            // count and speed it sets are in place before RotateWheel tests its Stopping exit.
            Event_GetWheelResult?.Invoke(m_WheelIndex, _SymbolInfoAry);
            m_WheelStatus = Status.Stopping;
        }
        /// <summary>
        /// 改變滾輪速度
        /// </summary>
        /// <param name="_fSpeed">新速度</param>
        public void ChangeRotateSpeed(float _fSpeed)
        {
            m_fRotateSpeed = _fSpeed;
        }
        /// <summary>
        /// 改變結果內容
        /// </summary>
        /// <param name="_SymbolInfoAry">新結果內容</param>
        public void ChangeResultData(SlotGameEx.SymbolInfomation[] _SymbolInfoAry)
        {
            // Replaces the pending results with the array as given, without the direction reversal
            // that Stop applies.
            m_SymbolResult.Clear();
            for (int i = 0, _iLength = _SymbolInfoAry.Length; i < _iLength; ++i)
            {
                m_SymbolResult.Enqueue(_SymbolInfoAry[i]);
            }
        }
    }
}
