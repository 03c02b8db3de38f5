/*
 * Scrolls a reel by moving the wheel's own RectTransform instead of each symbol: every move step
 * advances a tracked position along the rotate direction, and once it passes one symbol pitch from
 * the origin the wheel snaps back and every symbol info shifts one slot, with a new info entering
 * at the leading end. Init measures the pitch and threshold that RotationMove,
 * CheckOverSymbolChangingPos and PassTheSymbol rely on, and BreakAndBound runs the final overshoot
 * and eased return to the origin before Stopped. m_ThisLocalPosition2 is the position all of them
 * read and write.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G90_WheelEx : UGUI_WheelEx
    {
        private RectTransform m_ThisRectTrans;
        private Vector2 m_SymbolChangingPos2;
        private Vector2 m_OriginWheelPos2;
        /// <summary>
        /// Vector between the first two symbols, so Init needs at least two symbols.
        /// </summary>
        private Vector2 m_RotationDistance2;
        private Vector2 m_ThisLocalPosition2;

        public override void Init(int Index)
        {
            m_iWheelIndex = Index;

            m_ThisRectTrans = GetComponent<RectTransform>();

            m_OriginWheelPos2 = m_ThisRectTrans.anchoredPosition;

            // Example: with symbols at y 0 and -100 a Down wheel gets pitch (0, -100), so its
            // threshold lies 100 below the origin and the Down check fires once the wheel is lower
            // than that.
            switch (m_Direction)
            {
                case SlotGameEx.RotateDirection.Up:
                case SlotGameEx.RotateDirection.Left:
                    m_RotationDistance2 = m_SymbolAryUGUI[0].GetComponent<RectTransform>().anchoredPosition - m_SymbolAryUGUI[1].GetComponent<RectTransform>().anchoredPosition;
                    break;
                case SlotGameEx.RotateDirection.Right:
                default:
                    m_RotationDistance2 = m_SymbolAryUGUI[1].GetComponent<RectTransform>().anchoredPosition - m_SymbolAryUGUI[0].GetComponent<RectTransform>().anchoredPosition;
                    break;
            }

            m_SymbolChangingPos2 = m_ThisRectTrans.anchoredPosition + m_RotationDistance2;
            m_ThisLocalPosition2 = m_ThisRectTrans.anchoredPosition;
            CustomInit();
        }

        protected override void RotationMove()
        {
            //本體位置
            m_ThisLocalPosition2.x += m_DirectVector.x * m_RotationSpeed;
            // Adds one speed step along the direction per call; the RectTransform is then written
            // from the tracked value.
            m_ThisLocalPosition2.y += m_DirectVector.y * m_RotationSpeed;
            //同步整個Wheel的位置

            m_ThisRectTrans.anchoredPosition = m_ThisLocalPosition2;
        }

        protected override void PassTheSymbol( SlotGameEx.SymbolInfomation _info = null)
        {
            //回歸原位
            m_ThisLocalPosition2 = m_OriginWheelPos2;
            // The snap back by one pitch is paired with the one-slot shift below so the symbols
            // land where their neighbours were.
            m_ThisRectTrans.anchoredPosition = m_ThisLocalPosition2;

            switch (m_Direction)
            {
                case SlotGameEx.RotateDirection.Down:
                case SlotGameEx.RotateDirection.Right:
                    // Runs from the last slot down so each slot copies its neighbour before that
                    // neighbour is overwritten; slot 0 receives the given info, or the next fake
                    // symbol when none is given.
                    for (int i = m_SymbolAryUGUI.Length - 1; i >= 0; i--)
                    {
                        if (i == 0)
                        {
                            if(_info ==null)
                                m_SymbolAryUGUI[i].ChangeSymbol(GetNextFakeSymbol());
                            else
                                m_SymbolAryUGUI[i].ChangeSymbol(_info);
                        }
                        else
                        {
                            m_SymbolAryUGUI[i].ChangeSymbol(m_SymbolAryUGUI[i - 1].m_SymbolInfo);
                        }
                    }
                    break;
                case SlotGameEx.RotateDirection.Up:
                case SlotGameEx.RotateDirection.Left:
                    // Mirror of the loop above: ascending, with the last slot taking the new info.
                    for (int i = 0; i < m_SymbolAryUGUI.Length; i++)
                    {
                        if (i == m_SymbolAryUGUI.Length - 1)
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
                        else
                            m_SymbolAryUGUI[i].ChangeSymbol(m_SymbolAryUGUI[i + 1].m_SymbolInfo);
                    }
                    break;
                default:
                    break;
            }

            if (Event_SymbolChanged != null)
                Event_SymbolChanged(WheelIndex, m_SymbolAryUGUI);
        }

        protected override bool CheckOverSymbolChangingPos()
        {
            switch (m_Direction)
            {
                case SlotGameEx.RotateDirection.Down:
                    return m_ThisLocalPosition2.y < m_SymbolChangingPos2.y;
                case SlotGameEx.RotateDirection.Right:
                    return m_ThisLocalPosition2.x > m_SymbolChangingPos2.x;
                case SlotGameEx.RotateDirection.Up:
                    return m_ThisLocalPosition2.y > m_SymbolChangingPos2.y; //差異
                case SlotGameEx.RotateDirection.Left:
                    // Mirrored comparison of Right, as the threshold lies at negative pitch.
                    return m_ThisLocalPosition2.x < m_SymbolChangingPos2.x; //差異
                default:
                    return false;
            }
        }

        /// <summary>
        /// 打破循環並且回歸的動畫
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator BreakAndBound()
        {

            m_Status = Status.BreakToBound;

                        // Keeps moving for a set number of physics steps after the break, giving
                        // the bounce a distance to come back from.
                        for (int i = 0; i < NowRotateInfo.UGUI_BreakSneakingTime; i++)
            {
                RotationMove();
                yield return new WaitForFixedUpdate();
            }

            PlaySpeicialShow();
            // The overshoot is captured once and scaled from 1 to 0 with OutQuart; an overshoot of
            // 40 sits at 20 when the tween value is 0.5.
            Vector2 _Distance2 = m_ThisLocalPosition2 - m_OriginWheelPos2;
            DOVirtual.Float(1, 0, NowRotateInfo.BreakAndBoundTime, (value) => {
                m_ThisLocalPosition2.x = m_OriginWheelPos2.x + _Distance2.x * value;
                m_ThisLocalPosition2.y = m_OriginWheelPos2.y + _Distance2.y * value;
                m_ThisRectTrans.anchoredPosition = m_ThisLocalPosition2;

            }).SetEase(Ease.OutQuart).OnComplete(() => { Stopped(); }).SetId(c_BreakAndBoundTweenKey + WheelIndex);  // Ref: 設成 Id 讓外部可用 DOTween.Kill( 此Id ) 來停掉 - 強制結束 

            // Raised as soon as the return tween starts, not when it ends; Stopped runs on
            // completion.
            if (Event_WheelBreakAndBound != null)
                Event_WheelBreakAndBound(m_iWheelIndex, m_SymbolAryUGUI);
        }

        public override float GetSymbolRotationTime()
        {
            float _WheelRotateTime = 0;

            // Without rotate info the returned time is 0.
            if (NowRotateInfo != null)
            {
                float _DistanceByVector = 0;
                switch (m_Direction)
                {
                    case SlotGameEx.RotateDirection.Up:
                    case SlotGameEx.RotateDirection.Down:
                        _DistanceByVector = Mathf.Abs(m_RotationDistance2.y * (m_SymbolAryUGUI.Length - 1));
                        break;
                    case SlotGameEx.RotateDirection.Left:
                    case SlotGameEx.RotateDirection.Right:
                        _DistanceByVector = Mathf.Abs(m_RotationDistance2.x * (m_SymbolAryUGUI.Length - 1));
                        break;
                }
                // Time to travel all but one symbol pitch at the per-second speed, plus the bounce
                // time. With a pitch of 100, 4 symbols and speed 1000: 300 / 1000 = 0.3 s, plus the bounce.
                _WheelRotateTime = _DistanceByVector / NowRotateInfo.WheelRotateSpeed + NowRotateInfo.BreakAndBoundTime;
            }
            return _WheelRotateTime;
        }
    }
}
