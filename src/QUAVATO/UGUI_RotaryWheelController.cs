/*
 * Spins a UI wheel to a chosen slot with a curve-driven coroutine, and can switch to a secondary
 * small wheel picked by name. Callers set the target slot, call SpinButton to fix the degrees per
 * slot and the turn sign, and then call StartRotation. Rotating eases the z angle each frame, and
 * StopRotation snaps to the final angle and raises Event_RotaryWheelFinished.
 * PrepareSmallRotaryWheel flags the small wheel and looks up its list entry, then after a delay
 * either starts it or calls Event_SmallRotaryWheelButton. SmallRotaryWheelEnd sends later spins
 * back to the big wheel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class UGUI_RotaryWheelController : MonoBehaviour
    {
        public enum RotaryDirection {
            Clockwise = 0,
            Counterclockwise = 1,
        }
        public enum RotaryWheelMode {
            None = -1,
            Times = 0,
            Pick = 1,
            Other = 2,
        }
        [Serializable]
        public class SmallRotaryWheelInfo
        {
            public RotaryDirection Direction;
            public GameObject RotaryWheelObject;
            public string RotaryWheelName;
            public int AnimaCurvesIndex;
            public RotaryWheelMode RotaryWheelMode = RotaryWheelMode.None;
            public Animator[] PrizeNumber;
        }
        [Serializable]
        public class SmallRotaryWheelListTable : ReorderableList<SmallRotaryWheelInfo> { }
        /*----------------------------------------------------------------------*/
        public Action<bool, SmallRotaryWheelInfo> Event_RotaryWheelFinished;
        public Action Event_EnterSmallRotaryWheel;
        public Action<int, SmallRotaryWheelInfo> Event_OtherMode;
        public Action Event_SmallRotaryWheelButton;
        [SerializeField]
        private RotaryDirection m_Direction;
        [SerializeField]
        private int RotationTime = 2;
        [SerializeField]
        private Transform m_BigRotaryWheelCtrl;
        [SerializeField]
        private Transform m_SmallRotaryWheelCtrl;
        [SerializeField]
        private float DelaySRWStartTime = 1.5f;  //延遲時間
        [Header("Small Rotary Wheel List")]
        public SmallRotaryWheelListTable SmallRotaryWheelList = new SmallRotaryWheelListTable();
        [SerializeField]
        private int AnimaCurvesIndex;
        [SerializeField]
        private bool NumberClockwise;
        [SerializeField]
        private List<AnimationCurve> m_AnimationCurves;
        public Animator[] m_PrizeNumber;
        private int m_iBigItemNumber;
        private int m_iSmallItemNumber;
        private int m_iCurrentItemNumber;
        /// <summary>
        /// Turn sign, set in SpinButton: -1, or +1 when NumberClockwise. It stays 0 until then, and
        /// with 0 the wheel does not move.
        /// </summary>
        private int m_iNumberValue;
        private int m_iBigAnimaCurvesIndex;
        /// <summary>
        /// Stays -1 until PrepareSmallRotaryWheel picks an entry; SmallRotaryWheelEnd does not
        /// reset it.
        /// </summary>
        private int m_iSmallRotaryWheelMode;
        private float m_fAnglePerItem;   //每物件轉動角度(360 / 項目數量)
        private float m_fMaxAngle;  //最大轉動角度
        private bool m_bSmallRotaryWheel;
        private string m_sCurrentName;
        private RotaryDirection m_BigDirection;
        private Transform m_CurrentRotaryWheel;

        private void Awake()
        {
            m_iSmallRotaryWheelMode = -1;
            // These copies are kept because StartRotation overwrites AnimaCurvesIndex and
            // m_Direction with small-wheel values, then restores the big-wheel ones from here on
            // the next big spin.
            m_iBigAnimaCurvesIndex = AnimaCurvesIndex;
            m_BigDirection = m_Direction;
        }
        private void OnDestroy()
        {
            StopCoroutine(Rotating(RotationTime, m_fMaxAngle));
        }
        public void RemakeRotaryWheel(Vector3 _rotaryAngles)
        {
            m_BigRotaryWheelCtrl.eulerAngles = _rotaryAngles;
        }
        public void SetBigItemDate(int _bigNumber)
        {
            // Slot index the big wheel lands on; StartRotation multiplies it by the degrees per
            // slot.
            m_iBigItemNumber = _bigNumber;
        }
        public void InitSmallRotaryDate(string _type)
        {
            m_sCurrentName = _type;
        }
        public void SetSmallItemDate(int _smallNumber)
        {
            m_iSmallItemNumber = _smallNumber;
        }

        public void SpinButton()
        {
            // Rounded to two decimals, so 7 prizes give 51.43 degrees per slot. An empty array
            // throws DivideByZeroException from the decimal division.
            decimal _avg = Math.Round((decimal)360 / m_PrizeNumber.Length, 2);
            m_fAnglePerItem = (float)_avg;
            m_iNumberValue = -1;
            if (NumberClockwise)
            {
                m_iNumberValue = 1;
            }
        }
        public void StartRotation()
        {
            m_CurrentRotaryWheel = m_BigRotaryWheelCtrl;
            m_iCurrentItemNumber = m_iBigItemNumber;
            m_Direction = m_BigDirection;
            AnimaCurvesIndex = m_iBigAnimaCurvesIndex;
            if (m_bSmallRotaryWheel)
            {
                m_CurrentRotaryWheel = m_SmallRotaryWheelCtrl;
                m_iCurrentItemNumber = m_iSmallItemNumber;
                m_Direction = SmallRotaryWheelList[m_iSmallRotaryWheelMode].Direction;
                AnimaCurvesIndex = SmallRotaryWheelList[m_iSmallRotaryWheelMode].AnimaCurvesIndex;
            }
            // The total is full turns plus the slot offset, with the sign set by direction. For
            // example, with RotationTime 2, slot 3 and 45 degrees per slot, Clockwise without
            // NumberClockwise gives 720 + 135 = 855.
            switch (m_Direction)
            {
                case RotaryDirection.Clockwise:
                    if (NumberClockwise) { m_fMaxAngle = -360 * RotationTime + m_iCurrentItemNumber * m_fAnglePerItem; }
                    else { m_fMaxAngle = 360 * RotationTime + m_iCurrentItemNumber * m_fAnglePerItem; }
                    break;
                case RotaryDirection.Counterclockwise:
                    if (NumberClockwise) { m_fMaxAngle = 360 * RotationTime + m_iCurrentItemNumber * m_fAnglePerItem; }
                    else { m_fMaxAngle = -360 * RotationTime + m_iCurrentItemNumber * m_fAnglePerItem; }
                    break;
            }
            // RotationTime is used both as the number of full turns and as the spin duration in
            // seconds.
            StartCoroutine(Rotating(RotationTime, m_fMaxAngle));
        }
        private IEnumerator Rotating(float _rotationTime, float _maxAngle)
        {
            float _timer = 0;
            float _startAngle = m_CurrentRotaryWheel.eulerAngles.z;
            // Subtracting the start angle makes the final z equal m_iNumberValue times the
            // requested angle whatever the start, so the landing slot is absolute: 855 with sign
            // -1 ends at -855 from any starting rotation.
            _maxAngle = _maxAngle - m_iNumberValue * _startAngle;
            while (_timer < _rotationTime)
            {
                // The curve maps the elapsed fraction 0..1 to a fraction of the total angle, which
                // produces the easing. The loop advances one step per frame.
                float _angle = (_maxAngle * m_AnimationCurves[AnimaCurvesIndex].Evaluate((_timer / _rotationTime)));
                m_CurrentRotaryWheel.eulerAngles = new Vector3(0, 0, m_iNumberValue * _angle + _startAngle);
                _timer += Time.deltaTime;
                yield return 0;
            }
            StopRotation(_startAngle, _maxAngle);
        }
        private void StopRotation(float _startAngle, float _maxAngle)
        {

            // Snaps to the exact target, because the last frame's time fraction is still below 1.
            m_CurrentRotaryWheel.eulerAngles = new Vector3(0, 0, m_iNumberValue * _maxAngle + _startAngle);

            if (Event_RotaryWheelFinished != null)
            {
                // An index of -1 means no small wheel has been prepared, so the event gets no
                // entry.
                if (m_iSmallRotaryWheelMode == -1)
                {
                    Event_RotaryWheelFinished(m_bSmallRotaryWheel, null);
                }
                else
                {
                    Event_RotaryWheelFinished(m_bSmallRotaryWheel, SmallRotaryWheelList[m_iSmallRotaryWheelMode]);
                }
            }
        }

        public void PrepareSmallRotaryWheel()
        {
            m_bSmallRotaryWheel = true;
            int _i;
            // Finds the first entry whose name equals the value given to InitSmallRotaryDate. If
            // nothing matches, the index ends at Count, outside the list.
            for (_i = 0; _i < SmallRotaryWheelList.Count; _i++)
            {
                if (SmallRotaryWheelList[_i].RotaryWheelName == m_sCurrentName) { break; }
            }
            m_iSmallRotaryWheelMode = _i;
            switch (SmallRotaryWheelList[m_iSmallRotaryWheelMode].RotaryWheelMode)
            {
                case RotaryWheelMode.Times:
                case RotaryWheelMode.Pick:
                    SmallRotaryWheelList[m_iSmallRotaryWheelMode].RotaryWheelObject.SetActive(true);
                    // Only Times and Pick recompute degrees per slot from their own prizes; Other
                    // and None keep the previous value.
                    decimal _avg = Math.Round((decimal)360 / SmallRotaryWheelList[m_iSmallRotaryWheelMode].PrizeNumber.Length, 2);
                    m_fAnglePerItem = (float)_avg;
                    break;
                case RotaryWheelMode.Other:
                    if (Event_OtherMode != null)
                    {
                        Event_OtherMode(m_iSmallRotaryWheelMode, SmallRotaryWheelList[m_iSmallRotaryWheelMode]);
                    }
                    break;
            }
            if (Event_EnterSmallRotaryWheel != null)
            {
                Event_EnterSmallRotaryWheel();
            }

            // The delay runs on scaled time (ignoreTimeScale false). A subscribed button event
            // replaces the automatic StartRotation, which would now pick the small wheel since the
            // flag is set.
            DG.Tweening.DOVirtual.DelayedCall(DelaySRWStartTime, () =>
            {
                if (Event_SmallRotaryWheelButton != null) { Event_SmallRotaryWheelButton(); }
                else { StartRotation(); }
            }, false);
        }
        public void SmallRotaryWheelEnd()
        {
            // The next StartRotation uses the big wheel again.
            m_bSmallRotaryWheel = false;
        }

        /// <summary>
        /// 直接指定停止位置
        /// </summary>
        public void DesignatePrize(int _index)
        {
            // Jumps straight to the prize by copying its world rotation, with no animation and no
            // finished event.
            m_BigRotaryWheelCtrl.eulerAngles = m_PrizeNumber[_index].transform.eulerAngles;
        }
    }
}
