/*
 * Spins a wheel transform over a fixed time so that it lands on a chosen item slot, with easing
 * from an animation curve. StartRotate gets the final z angle from CalcTargetAngle and starts
 * RotateRoulette. That coroutine steps in FixedUpdate, raises Event_CrossItem as the angle passes
 * 1.5-slot intervals, then snaps to the exact angle and calls the finish callback.
 * ResetRouletteAngle sets the angle at once, either raw or for an item index.
 */
using System;
using System.Collections;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 輪盤旋轉
    /// </summary>
    public class G106_RouletteRotate : MonoBehaviour
    {
        /// <summary>
        /// Rotate結束時事件.
        /// </summary>
        private Action Event_RotateFinishCallback;
        /// <summary>
        /// Raised from RotateRoulette each time the spin enters a new 1.5-slot interval.
        /// </summary>
        public Action Event_CrossItem;
        /// <summary>
        /// 旋轉的轉盤.該轉盤為所有物件的父物件
        /// </summary>
        [SerializeField]
        public Transform m_RotateRootTform;
        /// <summary>
        /// 看要輪盤向左或向右旋轉
        /// </summary>
        public enum ClockRotation
        {
            Clockwise,
            Counterclockwise,
        }
        [SerializeField]
        public ClockRotation m_RotateClockRotation;
        /// <summary>
        /// 旋轉時間長短
        /// </summary>
        [SerializeField]
        public float m_fRotateTime = 5f;
        /// <summary>
        /// 轉動圈數
        /// </summary>
        [SerializeField]
        public int m_iCircleCount = 4;
        /// <summary>
        /// 模擬出的動畫曲線
        /// </summary>
        [SerializeField]
        public AnimationCurve m_AnimationCurves = AnimationCurve.Linear(0, 0, 1, 1);
        /// <summary>
        /// 物件數量。該數量為輪盤中所有放置物件的總數量
        /// </summary>
        [SerializeField]
        public int m_iItemCount = 20;
        /// <summary>
        /// 旋轉公式循環方向
        /// </summary>
        [SerializeField]
        public ClockRotation m_ItemSortRotation;
        /// <summary>
        /// 執行旋轉時需要的協程物件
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
        /// 根據給定的數字來設定輪盤的角度
        /// </summary>
        /// <param name="_InitAngle"></param>
        public void ResetRouletteAngle(float _InitAngle = 0)
        {
            m_RotateRootTform.eulerAngles = new Vector3(m_RotateRootTform.eulerAngles.x, m_RotateRootTform.eulerAngles.y, _InitAngle);
        }

        /// <summary>
        /// 根據給定的索引直接將輪盤固定在那個物件的位置上
        /// </summary>
        /// <param name="_iStopIndex"></param>
        public void ResetRouletteAngle(int _iStopIndex)
        {
            float _TargetAngle = CalcTargetAngle(_iStopIndex); //取得停止角度
            m_RotateRootTform.eulerAngles = new Vector3(m_RotateRootTform.eulerAngles.x, m_RotateRootTform.eulerAngles.y, _TargetAngle);
        }

        /// <summary>
        /// 開始旋轉一次輪盤
        /// </summary>
        /// <param name="_iStopIndex"></param>
        /// <param name="_FinishCallback"></param>
        public virtual void StartRotate(int _iStopIndex, Action _FinishCallback = null)
        {
            // The callback is replaced, so a spin stopped by this call never calls its own
            // callback.
            Event_RotateFinishCallback = _FinishCallback;

            if (m_RotateCoroutine != null)
            {
                StopCoroutine(m_RotateCoroutine);
            }

            float _TargetAngle = CalcTargetAngle(_iStopIndex); //計算目標角度
            m_RotateCoroutine = StartCoroutine(RotateRoulette(_TargetAngle)); //呼叫協程來執行旋轉
        }

        /// <summary>
        /// 根據指定的索引值計算出該輪盤的目標角度值.
        /// </summary>
        /// <param name="_iStopIndex"></param>
        /// <returns></returns>
        private float CalcTargetAngle(int _iStopIndex)
        {
            // Rounded to two decimals: 20 items give 18°, 7 items give 51.43°.
            float _fItemAngle = (float)Math.Round(360f / m_iItemCount, 2); //每一個圖塊的角度

            int _iSortCircleArrow = 1; //設定一個數字來儲存圓圈的方向(-1是逆時針,1是順時針), 比較方便開方公式表示
            if (m_RotateClockRotation == ClockRotation.Clockwise)
            {
                _iSortCircleArrow = -1; //改成逆時針轉
            }
            else
            {
                _iSortCircleArrow = 1; //改成順時針轉
            }

            float _TargetAngle = 0; //目標值角度暫存值

            if (_iSortCircleArrow == -1) //角度改變
            {
                // Example with 20 items, index 3 and clockwise rotation: 360 − 54 = 306. With
                // counterclockwise rotation this would be 54.
                _TargetAngle = (360f - ((_iStopIndex * _fItemAngle) % 360f));
            }
            else
            {
                _TargetAngle = ((_iStopIndex * _fItemAngle) % 360f);
            }

            //此遊戲的輪盤較特殊，輪盤文字方向主要是照圖塊順時針循環，但轉動角度是依照輪盤轉動角度的逆時針
            if (m_ItemSortRotation == ClockRotation.Counterclockwise)
            {
                // Mirrors the slot order; in the clockwise example 306 becomes 54.
                _TargetAngle = 360 - _TargetAngle;
            }

            // Adds the full turns. The clockwise example becomes 306 + 4 × 360 = 1746, and after
            // the sign below it is −1746.
            _TargetAngle = _TargetAngle + m_iCircleCount * 360; //因為是由零轉，所以轉到固定角度會少加一圈
            _TargetAngle *= _iSortCircleArrow; //根據方向旋轉

            return _TargetAngle; //回傳角度
        }

        /// <summary>
        /// 實際讓輪盤旋轉的協程
        /// </summary>
        /// <param name="_fTargetAngle"></param>
        /// <returns></returns>
        private IEnumerator RotateRoulette(float _fTargetAngle)
        {
            float _fAngleGap = (float)(Math.Round(360f / m_iItemCount, 2)); //每一個圖塊的角度
            int _iCrossAngleGapTimes = 0; //發布角度數值用的索引值，類似移動跳格映射值
            int _iCurrentCrossAngleGapTimes = 0;//同上.該值決定什麼時候發布Cross事件，通常跳過2個Item發一次

            // eulerAngles.z is read back as 0–360, so the start angle is already normalised.
            float _fStartAngle = m_RotateRootTform.eulerAngles.z % 360f; //原始角度
            // The target is made relative to the start, so the tween runs from the current angle
            // to the absolute target.
            float _fFixTargetAngle = _fTargetAngle - _fStartAngle; //修正目標角度，主要是使用一次到位旋轉實際動畫(0 - _TargetAngle)，而不是會反轉(_StartAngle - _TargetAngle)
            float _AccDeltatime = 0f; //每一幀的時間差
            float _fRotateTime = m_fRotateTime;
            WaitForFixedUpdate _WaitForFixedUpdate = new WaitForFixedUpdate(); //暫存用的WaitForFixedUpdate

            Vector3 _UpdateAngleV3 = Vector3.zero; //need init! 暫存用的Vector3,角度

            while (_AccDeltatime < _fRotateTime) //呼叫浮動小數點差不多不等於
            {
                _AccDeltatime += Time.fixedDeltaTime; //加上每幀的間隔時間
                // On the last step the elapsed fraction can pass 1 slightly; the snap after the
                // loop sets the exact angle.
                float _angle = _fFixTargetAngle * m_AnimationCurves.Evaluate(_AccDeltatime / _fRotateTime); //給定時間與速度，取得當前時間(執行到的時間百分比)，並放入自訂速度曲線計算結果.所得到的angle = 目標角度 * 曲線結果值
                _UpdateAngleV3.z = _angle + _fStartAngle;
                m_RotateRootTform.eulerAngles = _UpdateAngleV3;

                // The bucket width is 1.5 slots, 27° for 18° slots. For clockwise (negative)
                // angles the bucket goes from 0 to −1 once the angle falls below 0, e.g. −5/27
                // floors to −1, so the event fires on that step.
                _iCurrentCrossAngleGapTimes = (int)Math.Floor(_angle / (_fAngleGap + _fAngleGap * 0.5f));//每加一個Item就嘗試發射一次時機點.約是2個Item
                if (_iCrossAngleGapTimes != _iCurrentCrossAngleGapTimes && Event_CrossItem != null)
                {//開始比較前後cross值是否不同，若不同就發射Cross事件.
                    Event_CrossItem();
                }
                _iCrossAngleGapTimes = _iCurrentCrossAngleGapTimes; //改變值以利下次動作比較

                yield return _WaitForFixedUpdate; //等待物理更新
            }

            // Snaps to the exact target so that curve or timing error cannot leave the wheel off
            // its slot.
            _UpdateAngleV3.z = _fFixTargetAngle + _fStartAngle; //校正到實際角度
            m_RotateRootTform.eulerAngles = _UpdateAngleV3;//校正到實際角度

            FinishCallbackHandle(); //表現完成動作呼叫
        }

        /// <summary>
        /// 表現完成時會用到的過程操作.
        /// </summary>
        protected virtual void FinishCallbackHandle()
        {
            // Runs only when the coroutine finishes normally; a stopped spin skips it.
            if (Event_RotateFinishCallback != null) //旋轉結束回呼
            {
                Event_RotateFinishCallback();
            }
        }
    }
}
