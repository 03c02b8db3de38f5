/*
 * Spins a roulette transform around z so that it lands on a chosen item index. StartRotate gets an
 * absolute final angle from CalcTargetAngle, which uses item spacing, rotation and layout
 * direction, and extra full turns. It then runs RotateRoulette as a coroutine stepped on fixed
 * updates and eased by m_AnimationCurves over m_fRotateTime. While turning, it raises
 * Event_ChangeItemAnimator and Event_CrossItem as item boundaries pass, then snaps to the exact
 * target and invokes the finish callback. A new StartRotate cancels a spin already running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G107_RouletteRotate :MonoBehaviour
    {

        public int m_itemNumber = 0;

        /// <summary>
        /// 順逆時針
        /// </summary>
        public enum ClockRotation
        {
            Clockwise,
            Counterclockwise
        }

        /// <summary>
        /// 回調事件
        /// </summary>
        private Action Event_RotateFinishCallback;

        /// <summary>
        /// 切換symbol 檢測 => 切換symbol時要做什麼事情 
        /// </summary>
        public Action Event_CrossItem;

        /// <summary>
        /// Jackpot item 切換 檢測
        /// </summary>
        public Action Event_ChangeItemAnimator;

        /// <summary>
        /// 轉動 root
        /// </summary>
        [SerializeField] public Transform m_RotateRootTform;

        /// <summary>
        /// 旋轉方向
        /// </summary>
        [SerializeField] public ClockRotation m_RotateClockRotation = ClockRotation.Clockwise;

        /// <summary>
        /// 物體分布方向
        /// </summary>
        [SerializeField] public ClockRotation m_ItemSortRotation = ClockRotation.Clockwise;

        /// <summary>
        /// 旋轉時間
        /// </summary>
        [SerializeField] public float m_fRotateTime = 5.0f;

        /// <summary>
        /// 基本旋轉圈數
        /// </summary>
        [SerializeField] public int m_iCircleCount = 4;

        // 使用動畫曲線
        [SerializeField] public AnimationCurve m_AnimationCurves = AnimationCurve.Linear(0, 0, 1, 1);

        /// <summary>
        /// 粒子圖道标數量
        /// </summary>
        [SerializeField] public int m_iItemCount = 20;

        /// <summary>
        /// Handle to the running spin, kept so a restart or destruction can stop it.
        /// </summary>
        private Coroutine m_RotateCoroutine;

        private void OnDestroy()
        {
            if (m_RotateCoroutine != null)
            {
                StopCoroutine(m_RotateCoroutine);
            }
        }

        /// <summary>
        /// 重置旋轉角度 
        /// </summary>
        /// <param name="_InitAngle"></param>
        public void ResetRouletteAngle(float _InitAngle = 0)
        {
            // An int argument such as 0 binds to the int overload below; only a float argument or
            // no argument reaches this one, which writes z directly and keeps x and y.
            m_RotateRootTform.eulerAngles = new Vector3(m_RotateRootTform.eulerAngles.x, m_RotateRootTform.eulerAngles.y, _InitAngle);
        }

        public void ResetRouletteAngle(int _iStopIndex)
        {
            // Places the wheel at the stop angle without animating; the added full turns don't
            // change the visible pose.
            var _TargetAngle = CalcTargetAngle(_iStopIndex);
            m_RotateRootTform.eulerAngles = new Vector3(m_RotateRootTform.eulerAngles.x, m_RotateRootTform.eulerAngles.y, _TargetAngle);
        }

        /// <summary>
        /// 開始旋轉
        /// </summary>
        public virtual void StartRotate(int _iStopIndex, Action _FinishCallback = null)
        {
            // Replaced before the old coroutine is stopped, so an interrupted spin never calls its
            // earlier callback.
            Event_RotateFinishCallback = _FinishCallback;
            if (m_RotateCoroutine != null)
            {
                StopCoroutine(m_RotateCoroutine);
            }
            var _TargetAngle = CalcTargetAngle(_iStopIndex);
            m_RotateCoroutine = StartCoroutine(RotateRoulette(_TargetAngle));
        }

        /// <summary>
        /// 計算目標角度
        /// </summary>
        /// <param name="_iStopIndex"></param>
        private float CalcTargetAngle(int _iStopIndex)
        {
            // Worked example: 20 items give an 18° gap. With clockwise rotation and layout, index
            // 3 gives 360 − 54 = 306, plus 4 × 360 = 1746, times −1 and then −1 again, which is
            // 1746. With counterclockwise rotation, index 3 gives 54 + 1440 = 1494, then −1494.
            // Rounding to two decimals makes 7 items 51.43°.
            var _fAngleGap = (float)Math.Round(360f / m_iItemCount, 2);
            var _ClockWise = 1;

            if (m_RotateClockRotation == ClockRotation.Clockwise)
            {
                _ClockWise = -1;
            }
            else
            {
                _ClockWise = 1;
            }

            float _TargetAngle = 0f;

            if (_ClockWise == -1)
            {
                // Index 0 gives 360 here, so a clockwise stop on item 0 travels one extra turn.
                _TargetAngle = 360f - (((_iStopIndex) * _fAngleGap) % 360f);
            }
            else
            {
                _TargetAngle = (((_iStopIndex) * _fAngleGap) % 360f);
            }


            if (m_ItemSortRotation == ClockRotation.Counterclockwise)
            {
                // Mirrors the angle when items are laid out counterclockwise around the wheel.
                _TargetAngle = 360 - _TargetAngle;
            }

            _TargetAngle += m_iCircleCount * 360f;
            _TargetAngle = _TargetAngle * _ClockWise;
            _TargetAngle = _TargetAngle * -1f;
            return _TargetAngle;
        }

        private IEnumerator RotateRoulette(float _fTargetAngle)
        {

            var _fAngleGap = (float)Math.Round(360f / m_iItemCount, 2);
            var _iCrossAngleGapTimes = 0;
            var _iCurrentCrossAngleGapTimes = 0;
            // eulerAngles.z is read back in [0, 360), so the distance to cover is the absolute
            // target minus that start.
            var _fStartAngle = m_RotateRootTform.eulerAngles.z % 360f;
            var _fFixTargetAngle = _fTargetAngle - _fStartAngle;
            var _AccDeltatime = 0f;
            var _fRotateTime = m_fRotateTime;
            // Threshold on 360 − z at which the next Event_ChangeItemAnimator fires: it starts at
            // half a gap (9° for 18°) and steps one gap at a time, capped at 360.
            float _fJPPassAnimaEnd = _fAngleGap / 2;

            var _WaitForFixedUpdate = new WaitForFixedUpdate();
            Vector3 _UpdateAngleV3 = Vector3.zero;

            while (_AccDeltatime < _fRotateTime)
            {
                _AccDeltatime += Time.fixedDeltaTime;
                // Publishes elapsed spin time on the free-game controller every step, so
                // G107_GameManager.Instance must exist during a spin.
                G107_GameManager.Instance.FreeGameCtrl.m_fRotatedTime = _AccDeltatime;
                var _angle = _fFixTargetAngle * m_AnimationCurves.Evaluate((_AccDeltatime / _fRotateTime));
                _UpdateAngleV3.z = _angle + _fStartAngle;
                m_RotateRootTform.eulerAngles = _UpdateAngleV3;
                // Since z is in [0, 360), this is the angle remaining before the wrap; for
                // example, z = 350 gives 10.
                var _fZRotationValue = 360 - Math.Abs(m_RotateRootTform.eulerAngles.z);

                // Just past the wrap, the threshold resets to half a gap; the event fires on that
                // reset only if the threshold had not already reached the 360 cap.
                if (_fZRotationValue < (_fAngleGap / 2) && _fJPPassAnimaEnd != (_fAngleGap / 2) && _fJPPassAnimaEnd != 360)
                {
                    _fJPPassAnimaEnd = (_fAngleGap / 2);
                    Event_ChangeItemAnimator?.Invoke();
                }
                else if (_fZRotationValue < (_fAngleGap / 2) && _fJPPassAnimaEnd != (_fAngleGap / 2))
                {
                    _fJPPassAnimaEnd = (_fAngleGap / 2);
                }

                // At most one step per fixed update: with an 18° gap the thresholds run 9, 27, 45…
                // and each one crossed fires the event once.
                if (_fZRotationValue >= _fJPPassAnimaEnd)
                {
                    _fJPPassAnimaEnd += _fAngleGap;
                    if (_fJPPassAnimaEnd >= 360)
                    {
                        _fJPPassAnimaEnd = 360;
                    }

                    Event_ChangeItemAnimator?.Invoke();
                }

                

                // Counts the eased angle in units of 1.5 gaps (27° for an 18° gap); Floor makes
                // negative angles step too, so Event_CrossItem fires whenever that bucket changes.
                _iCurrentCrossAngleGapTimes = (int)(Math.Floor(_angle / (_fAngleGap + (_fAngleGap * 0.5f))));
                if (_iCrossAngleGapTimes != _iCurrentCrossAngleGapTimes)
                {
                    Event_CrossItem?.Invoke();
                }
                _iCrossAngleGapTimes = _iCurrentCrossAngleGapTimes;

                yield return _WaitForFixedUpdate;
            }
            // Snaps to the exact target, since the last sampled curve value may not land on it
            // precisely.
            _UpdateAngleV3.z = _fFixTargetAngle + _fStartAngle;
            m_RotateRootTform.eulerAngles = _UpdateAngleV3;

            FinishCallbackHandle();
        }

        /// <summary>
        /// 旋轉完成後處理
        /// </summary>
        protected virtual void FinishCallbackHandle()
        {
            // Virtual so subclasses can add end-of-spin handling around the stored callback.
            Event_RotateFinishCallback?.Invoke();
        }

        /// <summary>
        /// TEST 
        /// </summary>
        private void Update()
        {
            // Development builds only: the Z key spins to m_itemNumber.
            if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.Z))
            {
                this.StartRotate(m_itemNumber);
            }
        }
    }
}
