/*
 * Spins a big wheel, or one of several small wheels, so that it ends on a chosen prize slot, with
 * a looping spin sound that fades near the end. SpinButton, or PrepareSmallRotaryWheel for a small
 * wheel, must run first to set the angle per slot and the rotation sign. StartRotation then picks
 * the wheel, computes the final angle and starts Rotating, which eases the z angle along an
 * AnimationCurve. StopRotation snaps the pose and raises Event_RotaryWheelFinished.
 * m_bSmallRotaryWheel and m_iSmallRotaryWheelMode carry the small-wheel choice between these
 * calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/****************************************************
* 輪盤控制
***************************************************/

namespace QUAVATO
{
    /** @brief <b style="color:blue" >輪盤控制</b> */
    public class G102_RotaryWheelController : MonoBehaviour
    {
        /** @brief <b style="color:orange" >小輪盤抽回來後呼叫應該取得何獎項</b> */
        public System.Action<bool, SmallRotaryWheelInfo> Event_RotaryWheelFinished;
        /** @brief <b style="color:blue" >進入小輪盤執行動作</b> */
        public System.Action Event_EnterSmallRotaryWheel;
        /** @brief <b style="color:orange" >其他模式下，獎勵結果的方法</b> */
        public System.Action<int, SmallRotaryWheelInfo> Event_OtherMode;
        /** @brief <b style="color:orange" >啟動小轉盤的按鈕</b> */
        public System.Action Event_SmallRotaryWheelButton;

        /** @brief <b style="color:blue" >輪盤種類</b>
         * - Clockwise = 順時針
         * - Counterclockwise = 逆時針
         */
        public enum RotaryDirection
        {
            Clockwise,
            Counterclockwise
        }
        /** @brief <b style="color:blue" >旋轉方向</b> */
        [SerializeField]
        private RotaryDirection m_Direction;
        /** @brief <b style="color:blue" >旋轉時間</b> */
        [SerializeField]
        private int RotationTime = 2;
        /** @brief <b style="color:blue" >小輪盤延遲</b> */
        [SerializeField]
        private float DelaySRWStartTime = 1.5f;
        /** @brief <b style="color:blue" >轉盤音效結束音量值</b> */
        [SerializeField]
        private float SourceOutValue = 0.8f;

        /** @brief <b style="color:blue" >大轉盤</b> */
        [SerializeField]
        private Transform m_BigRotaryWheelCtrl;
        /** @brief <b style="color:blue" >小轉盤</b> */
        [SerializeField]
        private Transform m_SmallRotaryWheelCtrl;

        /** @brief <b style="color:blue" >轉盤音效KEY</b> */
        [SerializeField]
        private string m_RotarySourceKey;
        /** @brief <b style="color:blue" >動畫位置值</b> */
        [SerializeField]
        private int AnimaCurvesIndex;
        /** @brief <b style="color:blue" >數字獎項值為順時針</b> */
        [SerializeField]
        private bool NumberClockwise;
        /** @brief <b style="color:blue" >數字旋轉動畫曲線</b> */
        [SerializeField]
        private List<AnimationCurve> m_AnimationCurves;
        /** @brief <b style="color:blue" >獎項圖片</b> */
        public Animator[] m_PrizeNumber;

        /** @brief <b style="color:orange" >大輪盤獎數</b> */
        [System.NonSerialized]
        public int m_iBigItemNumber;
        /** @brief <b style="color:orange" >小輪盤獎數</b> */
        [System.NonSerialized]
        public int m_iSmallItemNumber;
        /** @brief <b style="color:orange" >當前輪盤名稱</b> */
        [System.NonSerialized]
        public string m_sCurrentName;

        /** @brief <b style="color:orange" >當前轉盤獎數</b> */
        private int m_iCurrentItemNumber;
        /** @brief <b style="color:orange" >角度值</b> */
        private int m_iNumberValue;
        /** @brief <b style="color:orange" >大輪盤動畫</b> */
        private int m_iBigAnimaCurvesIndex;
        /** @brief <b style="color:orange" >小輪盤模式</b> */
        private int m_iSmallRotaryWheelMode;

        /** @brief <b style="color:orange" >一個項目角度</b> */
        private float m_fAnglePerItem;
        /** @brief <b style="color:orange" >結束所在角度</b> */
        private float m_fMaxAngle;
        /** @brief <b style="color:orange" >旋轉進度</b> */
        private float m_fRotationSchedule;
        /** @brief <b style="color:orange" >開啟小輪盤</b> */
        private bool m_bSmallRotaryWheel;
        /** @brief <b style="color:orange" >大輪盤方向</b> */
        private RotaryDirection m_BigDirection;
        /** @brief <b style="color:orange" >啟動轉盤</b> */
        private Transform m_CurrentRotaryWheel;
        /** @brief <b style="color:orange" >轉盤音效</b> */
        private AudioSource m_RotaryRotationSource;

        /** @brief <b style="color:blue" >設定小轉盤獎項</b> */
        [Header("Small Rotary Wheel List")]
        public SmallRotaryWheelListTable SmallRotaryWheelList = new SmallRotaryWheelListTable();

        /** @brief <b style="color:orange" >轉盤模式</b>
         * - None = 無
         * - Times = 倍數模式
         * - Pick = 挑戰模式
         * - Other = 其他方式
         */
        public enum RotaryWheelMode
        {
            /// <summary>
            /// None is -1, so Times starts at 0. An entry left at None gets no setup in
            /// PrepareSmallRotaryWheel, and Other hands the entry to Event_OtherMode instead of
            /// showing a wheel object.
            /// </summary>
            None = -1,
            Times,
            Pick,
            Other
        }

        #region Awake Start

        /** @brief <b style="color:blue" >初始化旋轉初始方向</b> */
        private void Awake()
        {
            // -1 means no small-wheel entry has been chosen, and StopRotation then passes null.
            // Only PrepareSmallRotaryWheel changes it and SmallRotaryWheelEnd does not reset it,
            // so after the first small wheel every later finish passes the last chosen entry.
            m_iSmallRotaryWheelMode = -1;
            // Caches the Inspector direction because StartRotation overwrites m_Direction with a
            // small wheel's direction. Each spin restores the big-wheel direction from this copy.
            m_BigDirection = m_Direction;
        }

        /** @brief <b style="color:blue" >關閉任何動作</b> */
        private void OnDestroy()
        {
            StopCoroutine(Rotating(RotationTime, m_fMaxAngle));
        }

        /** @brief <b style="color:orange" >初始化旋轉方向</b> */
        public void RemakeRotaryWheel(Vector3 _bigRotaryAngles, Vector3 _smallRotaryAngles)
        {
            m_BigRotaryWheelCtrl.eulerAngles = _bigRotaryAngles;
            m_SmallRotaryWheelCtrl.eulerAngles = _smallRotaryAngles;
        }
        #endregion

        #region Spin Button

        /** @brief <b style="color:blue" >旋轉按鈕</b> */
        public void SpinButton()
        {
            // Splits the circle evenly over the big wheel's prize slots, rounded to two decimals:
            // 12 slots give 30 and 7 slots give 51.43. An empty array makes the decimal division
            // throw.
            decimal _anglePerItem = Math.Round(360 / (decimal)m_PrizeNumber.Length, 2);
            m_fAnglePerItem = (float)_anglePerItem;
            // This sign multiplies every angle in Rotating and StopRotation. It is 1 when
            // NumberClockwise is set and -1 otherwise, which mirrors the final angle.
            m_iNumberValue = -1;

            if (NumberClockwise)
            {
                m_iNumberValue = 1;
            }
        }
        #endregion

        #region StartRotation.. Rotating
        /** @brief <b style="color:blue" >輪盤轉動</b> */
        public void StartRotation()
        {
            PlayRotationSource();
            // The int overload of Random.Range excludes its upper bound, so the big wheel picks a
            // curve from index 1 to Count-1 and never index 0. At least two curves are needed.
            m_iBigAnimaCurvesIndex = UnityEngine.Random.Range(1, m_AnimationCurves.Count);

            // Big-wheel values load first and are replaced only while a small wheel is active, so
            // a small wheel uses its own entry's direction and curve index.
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

            // The final angle is full turns plus the target slot's offset. With RotationTime 2,
            // slot 3 and 30 degrees per slot, Clockwise with NumberClockwise gives -720 + 90 =
            // -630. Once the sign is applied, Clockwise always ends on -720 full turns and
            // Counterclockwise on +720, while the slot offset follows the sign.
            switch (m_Direction)
            {
                case RotaryDirection.Clockwise:
                    if (NumberClockwise)
                    {
                        m_fMaxAngle = (-360 * RotationTime) + (m_iCurrentItemNumber * m_fAnglePerItem);
                    }
                    else
                    {
                        m_fMaxAngle = (360 * RotationTime) + (m_iCurrentItemNumber * m_fAnglePerItem);
                    }
                    break;

                case RotaryDirection.Counterclockwise:
                    if (NumberClockwise)
                    {
                        m_fMaxAngle = (360 * RotationTime) + (m_iCurrentItemNumber * m_fAnglePerItem);
                    }
                    else
                    {
                        m_fMaxAngle = (-360 * RotationTime) + (m_iCurrentItemNumber * m_fAnglePerItem);
                    }
                    break;
                default:
                    break;
            }

            // RotationTime is both the count of full turns above and the duration in seconds here,
            // since the coroutine advances by Time.deltaTime.
            StartCoroutine(Rotating(RotationTime, m_fMaxAngle));
        }

        private IEnumerator Rotating(float _rotationTime, float _maxAngle)
        {
            var _timer = 0f;
            // Unity reports this angle in the 0 to 360 range.
            var _startAngle = m_CurrentRotaryWheel.eulerAngles.z;
            // Subtracting the signed start angle makes the final pose independent of where the
            // wheel started. The end pose is sign * (max - sign * start) + start = sign * max. For
            // example, with start 40 and max -630 the sweep becomes -670 and the wheel ends at
            // -630.
            _maxAngle = _maxAngle - m_iNumberValue * _startAngle;

            while (_timer < _rotationTime)
            {
                m_fRotationSchedule = _timer / _rotationTime;
                // The curve maps elapsed fraction to fraction of the sweep. The wheel starts
                // exactly at its current pose only when the curve is 0 at time 0.
                float _angle = _maxAngle * m_AnimationCurves[AnimaCurvesIndex].Evaluate(_timer / _rotationTime);
                // The start angle is added once while the sweep is multiplied by the sign, so the
                // pose at the end of the loop matches the one StopRotation sets.
                m_CurrentRotaryWheel.eulerAngles = new Vector3(0, 0, m_iNumberValue * _angle + _startAngle);

                RotationSourceOut(m_fRotationSchedule);

                _timer += Time.deltaTime;
                yield return 0;
            }

            // The loop exits on the first frame past the duration, before the curve is ever
            // sampled at exactly 1, so StopRotation snaps to the exact target pose.
            m_fRotationSchedule = 0;
            StopRotation(_startAngle, _maxAngle);
        }

        private void StopRotation(float _startAngle, float _maxAngle)
        {
            StopRotationSourceBGM();
            m_CurrentRotaryWheel.eulerAngles = new Vector3(0, 0, m_iNumberValue * _maxAngle + _startAngle);

            if (Event_RotaryWheelFinished != null)
            {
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
        #endregion

        #region PrepareSmallRotaryWheel..SmallRotaryWheelEnd

        public void PrepareSmallRotaryWheel()
        {
            // StartRotation reads this flag to switch to the small wheel, and StopRotation passes
            // it to Event_RotaryWheelFinished. SmallRotaryWheelEnd clears it.
            m_bSmallRotaryWheel = true;

            int _smallRotaryWheelMode = 0;

            // Linear search by name that stops at the first match, so duplicate names resolve to
            // the earliest entry. m_sCurrentName must match some entry, or the index ends equal to
            // Count.
            for (; _smallRotaryWheelMode < SmallRotaryWheelList.Count; _smallRotaryWheelMode++)
            {
                if (SmallRotaryWheelList[_smallRotaryWheelMode].RotaryWheelName == m_sCurrentName)
                {
                    break;
                }
            }

            m_iSmallRotaryWheelMode = _smallRotaryWheelMode;

            switch (SmallRotaryWheelList[m_iSmallRotaryWheelMode].RotaryWheelMode)
            {
                case RotaryWheelMode.None:
                    break;

                // Times and Pick show the entry's wheel object and recompute the per-slot angle
                // from that wheel's slot count. This overwrites the big wheel's value, so
                // SpinButton must run again before another big-wheel spin.
                case RotaryWheelMode.Times:
                case RotaryWheelMode.Pick:
                    SmallRotaryWheelList[m_iSmallRotaryWheelMode].RotaryWheelObject.SetActive(true);

                    decimal _anglePerItem = Math.Round(360 / (decimal)SmallRotaryWheelList[m_iSmallRotaryWheelMode].PrizeNumber.Length, 2);
                    m_fAnglePerItem = (float)_anglePerItem;
                    break;

                // Other shows no wheel object and leaves the angle unchanged. The entry and its
                // index go to Event_OtherMode.
                case RotaryWheelMode.Other:
                    if (Event_OtherMode != null)
                    {
                        Event_OtherMode(m_iSmallRotaryWheelMode, SmallRotaryWheelList[m_iSmallRotaryWheelMode]);
                    }
                    break;

                default:
                    break;
            }

            // Same sign rule as SpinButton: 1 when NumberClockwise is set, otherwise -1.
            m_iNumberValue = -1;

            if (NumberClockwise)
            {
                m_iNumberValue = 1;
            }

            if (Event_EnterSmallRotaryWheel != null)
            {
                Event_EnterSmallRotaryWheel();
            }

            // Event_SmallRotaryWheelButton fires after DelaySRWStartTime seconds. Passing false to
            // DOTween's DelayedCall makes the delay follow Time.timeScale.
            DOVirtual.DelayedCall(DelaySRWStartTime, () =>
            {
                if (Event_SmallRotaryWheelButton != null)
                {
                    Event_SmallRotaryWheelButton();
                }
            }, false);
        }

        /** @brief  <b style="color:#7FFF00;" >小輪盤結束</b>  */
        public void SmallRotaryWheelEnd()
        {
            m_bSmallRotaryWheel = false;
        }
        #endregion

        #region DesignatePrize

        /** @brief  <b style="color:#7FFF00;" >指名獎項</b>  */
        public void DesignatePrize(bool _clockwise, int _index)
        {
            // Sets the big wheel pose straight from a prize marker's world angles, negated for
            // clockwise. A marker at z 60 gives -60 for clockwise and 60 otherwise. _index must be
            // within m_PrizeNumber.
            if (_clockwise)
            {
                m_BigRotaryWheelCtrl.eulerAngles = m_PrizeNumber[_index].transform.eulerAngles * -1;
            }
            else
            {
                m_BigRotaryWheelCtrl.eulerAngles = m_PrizeNumber[_index].transform.eulerAngles;
            }
        }
        #endregion

        #region RotationSource

        /** @brief  <b style="color:#7FFF00;" >啟動輪盤音效</b>  */
        private void PlayRotationSource()
        {
            // A new loop starts only when no source is held and the key is not empty. Otherwise a
            // held source fades back up toward volume 1, and with an empty key and no source
            // nothing plays.
            if (m_RotaryRotationSource == null && m_RotarySourceKey != string.Empty)
            {
                m_RotaryRotationSource = SlotAudioManager.Instance.PlayLoop(m_RotarySourceKey);
            }
            else
            {
                RotationSourceInBGM();
            }
        }

        /** @brief  <b style="color:#7FFF00;" >輪盤音效漸弱</b>  */
        private void RotationSourceOut(float _schedule)
        {
            // This runs on every frame of the spin. Once progress passes SourceOutValue (0.8 by
            // default), the fade toward 0 is requested again on each remaining frame.
            if (m_RotaryRotationSource != null && _schedule > SourceOutValue)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_RotaryRotationSource, m_RotaryRotationSource.volume, 0, 0.5f);
            }
        }

        /** @brief  <b style="color:#7FFF00;" >輪盤音效漸強</b>  */
        private void RotationSourceInBGM()
        {
            if (m_RotaryRotationSource != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_RotaryRotationSource, m_RotaryRotationSource.volume, 1, 0.5f);
            }
        }

        /** @brief  <b style="color:#7FFF00;" >停止輪盤音效</b>  */
        private void StopRotationSourceBGM()
        {
            if (m_RotaryRotationSource != null)
            {
                // Dropping the reference after Stop lets PlayRotationSource start a fresh loop on
                // the next spin.
                SlotAudioManager.Instance.Stop(m_RotaryRotationSource);
                m_RotaryRotationSource = null;
            }
        }
        #endregion

        /** @brief  <b style="color:#7FFF00;" >小輪盤表格</b>  */
        [Serializable]
        public class SmallRotaryWheelListTable : ReorderableList<SmallRotaryWheelInfo> { }

        /** @brief  <b style="color:#7FFF00;" >小輪盤資訊</b> */
        [Serializable]
        public class SmallRotaryWheelInfo
        {
            /** @brief <b style="color:blue" >旋轉方向</b> */
            public RotaryDirection Direction;
            /** @brief <b style="color:blue" >輪盤物件</b> */
            public GameObject RotaryWheelObject;
            /** @brief <b style="color:blue" >輪盤名字</b> */
            public string RotaryWheelName;
            /** @brief <b style="color:blue" >輪盤曲線位置</b>  */
            public int AnimaCurvesIndex;
            /** @brief <b style="color:blue" >輪盤模式</b> */
            public RotaryWheelMode RotaryWheelMode = RotaryWheelMode.None;
            /** @brief <b style="color:blue" >獎項</b> */
            public Animator[] PrizeNumber;
        }
    }
}
