/*
 * Every public ShowFly overload stores the callback, plus the start point or duration it is given,
 * in fields, then runs the private ShowFly. Those fields persist, so a later call without a start
 * point or duration reuses the last ones. Awake hides both effects, and m_FlyEffect must be
 * assigned since it is used without a null check. After the move, OnFlyEnd shows the end effect
 * with its sound, schedules its hiding and runs the callback.
 */
namespace QUAVATO
{
    using UnityEngine;
    using System;
    using DG.Tweening;

    /// <summary>
    /// Flies one object from a start position to an end position, either straight or along a
    /// quadratic Bezier curve. It then shows an optional end effect and calls the callback. Every
    /// tween takes this instance as its id, so OnDestroy kills only this instance's tweens.
    /// </summary>
    public class CollectMoveEffectCtrl : MonoBehaviour
    {
        /// <summary>
        /// StraightLine tweens the position directly. Each other value bends a Bezier control point
        /// sideways along one axis.
        /// </summary>
        public enum MoveBezierType
        {
            StraightLine = 0,
            LeftBezier,
            RightBezier,
            TopBezier,
            DownBezier,
        };

        // 最後動畫結束時的callback
        private System.Action Event_FlyEnd;

        ///// 飛行底圖
        [SerializeField]
        private GameObject m_FlyEffect;/// 小飛貼圖

        /// 飛行結束後要顯示的特效
        [SerializeField]
        private GameObject m_EndEffect;

        [Tooltip("set FlyEffect GameObject Position be Start Position")]
        /// 是否要記得飛行開始的位置
        [SerializeField]
        private bool m_IsRememberStartPosition = false;

        /// <summary>
        /// Serialized and read on each flight, so changing it between calls changes the next path.
        /// </summary>
        [SerializeField]
        private MoveBezierType m_MoveLineType = MoveBezierType.StraightLine;

        /// <summary>
        /// The offset pushes the control point past the start or end coordinate on the chosen axis;
        /// see the midpoint steps in ShowFly.
        /// </summary>
        [Tooltip("When MoveLineType is not 'StraightLine', set Offset value to control bezier curve")]
        /// 曲線類型的飛行軌跡須設定 Offset，有默認值，若是只有某些 Case 不同，傳入參數
        [SerializeField]
        private float m_MoveLineOffset = 0.0f;

        /// 飛行底圖飛行時間
        [SerializeField]
        private float m_MoveDuration = 0.5f;

        /// 底圖飛行結束後停頓時間
        [SerializeField]
        private float m_DelayToHideAllTime = 1.0f;

        /// 底圖飛行的 Ease 類型
        [SerializeField]
        private Ease m_MoveEaseType = Ease.Linear;

        // 起始位置
        private Vector3 m_OriginPos;

        // 設定行進方式
        private Vector3 m_MidPoint;

        // 結束位置
        private Vector3 m_EndPoint;

        #region 新增音效相關

        [Header("Audio Key")]
        [SerializeField]
        private string m_FlyAudioKey = string.Empty;
        [SerializeField]
        private string m_EndAudioKey = string.Empty;

        #endregion

        private void Awake()
        {
            m_FlyEffect.SetActive(false);

            if(m_EndEffect != null)
            {
                m_EndEffect.SetActive(false);
            }

            // Without this flag m_OriginPos stays at the zero vector until a ShowFly overload that
            // takes a start point sets it.
            if(m_IsRememberStartPosition)
            {
                m_OriginPos = m_FlyEffect.transform.position;
            }
        }

        private void OnDestroy()
        {
            DOTween.Kill(this);
        }

        /// <summary>
        /// 設定起始位置後飛行
        /// </summary>
        public void ShowFly(Vector3 StartPoint, Vector3 EndPoint, System.Action EndCallback)
        {
            this.Event_FlyEnd = EndCallback;
            this.m_OriginPos = StartPoint;

            ShowFly(EndPoint, EndCallback);
        }
        public void ShowFly(Vector3 EndPoint, float NewDuration, System.Action EndCallback)
        {
            this.Event_FlyEnd = EndCallback;

            // The new duration replaces the serialized value for this and all later flights.
            this.m_MoveDuration = NewDuration;
            ShowFly(EndPoint, EndCallback);
        }

        public void ShowFly(Vector3 StartPoint, Vector3 EndPoint, float NewDuration, System.Action EndCallback)
        {
            Event_FlyEnd= EndCallback;
            m_OriginPos = StartPoint;
            m_MoveDuration = NewDuration;
            ShowFly(EndPoint, EndCallback);
        }

        /// <summary>
        /// 飛行到指定位置後觸發 Callback
        /// </summary>
        private void ShowFly(Vector3 EndPoint, System.Action EndCallback)
        {
            // The flyer is placed at the origin before it is shown, so it never appears for a
            // frame at its old position.
            this.m_EndPoint = EndPoint;
            this.m_FlyEffect.transform.position = this.m_OriginPos;
            this.m_FlyEffect.SetActive(true);

            PlayEffectFlyAudio();

            #region 直線型
            if(this.m_MoveLineType == MoveBezierType.StraightLine)
            {
                // SetUpdate(false) keeps the tween on normal scaled time, so Time.timeScale slows
                // or pauses it.
                this.m_FlyEffect.transform.DOMove(this.m_EndPoint, this.m_MoveDuration)
                    .OnComplete(OnFlyEnd)
                    .SetEase(this.m_MoveEaseType)
                    .SetUpdate(false)
                    .SetId(this);
            }
            #endregion
            #region 曲線型
            else
            {
                // 計算中間點
                Vector3 tempMidPos = (EndPoint - this.m_OriginPos) * 0.5f;
                // The control point starts at the midpoint of the segment. Example: origin
                // (0,0,0), end (4,2,0), offset 1 gives half-vector (2,1,0) and midpoint (2,1,0).
                this.m_MidPoint = tempMidPos + this.m_OriginPos;

                if(this.m_MoveLineType == MoveBezierType.LeftBezier)
                {
                    // Subtracting the half-vector's x puts the control point's x at origin.x minus
                    // the offset. In the example it moves to (-1,1,0). Right gives end.x plus the
                    // offset, (5,1,0).
                    this.m_MidPoint += new Vector3(-tempMidPos.x - this.m_MoveLineOffset, 0, 0);
                }
                else if(this.m_MoveLineType == MoveBezierType.RightBezier)
                {
                    this.m_MidPoint += new Vector3(tempMidPos.x + this.m_MoveLineOffset, 0, 0);
                }
                else if(this.m_MoveLineType == MoveBezierType.TopBezier)
                {
                    // Top puts the control point's y at end.y plus the offset, (2,3,0) in the
                    // example. Down puts it at origin.y minus the offset, (2,-1,0).
                    this.m_MidPoint += new Vector3(0, tempMidPos.y + this.m_MoveLineOffset, 0);
                }
                else if(this.m_MoveLineType == MoveBezierType.DownBezier)
                {
                    this.m_MidPoint += new Vector3(0, -tempMidPos.y - this.m_MoveLineOffset, 0);
                }

                // The curve is driven by a 0-to-1 float tween, not by moving the transform, so the
                // ease shapes progress along the curve.
                DOVirtual.Float(0, 1.0f, this.m_MoveDuration, FlyEffect)
                    .OnComplete(OnFlyEnd)
                    .SetEase(this.m_MoveEaseType)
                    .SetUpdate(false)
                    .SetId(this);
            }
            #endregion
        }

        /// <summary>
        /// 運動方式
        /// </summary>
        /// <param name="t">運動從 0 ~ 1</param>
        private void FlyEffect(float t)
        {
            // Each tween step passes the stored origin, control and end points with the current t,
            // and places the flyer at the result.
            Vector3 CurrentPosition = SlotBaseFunc.SquareBezier(t, this.m_OriginPos, this.m_MidPoint, this.m_EndPoint);
            this.m_FlyEffect.transform.position = CurrentPosition;
        }

        /// <summary>
        /// 結束移動時的處理
        /// </summary>
        private void OnFlyEnd()
        {
            // The flyer is hidden before the end effect appears at the stored end point, so the
            // two never show together.
            this.m_FlyEffect.gameObject.SetActive(false);

            if(this.m_EndEffect != null)
            {
                this.m_EndEffect.transform.position = m_EndPoint;
                this.m_EndEffect.gameObject.SetActive(true);

                PlayEffectEndAudio();

                // A delay of -1 or less leaves the end effect on screen. Any larger value hides it
                // after that many seconds through a tween that also carries this id.
                if(this.m_DelayToHideAllTime > -1.0f)
                {
                    DOVirtual.DelayedCall(this.m_DelayToHideAllTime, this.OnNeedHideAll).SetId(this);
                }
            }

            // The callback runs right away, without waiting for the end effect to be hidden, and
            // without an end effect it still runs.
            if(Event_FlyEnd != null)
            {
                Event_FlyEnd();
            }
        }

        //為了最後統一清理
        private void OnNeedHideAll()
        {
            if(this.m_EndEffect != null)
            {
                this.m_EndEffect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 飛行效果音
        /// </summary>
        private void PlayEffectFlyAudio()
        {
            // An empty key plays no sound. Both audio helpers need SlotAudioManager.Instance only
            // when a key is set.
            if (this.m_FlyAudioKey.Length > 0)
            {
                SlotAudioManager.Instance.PlayOnce(this.m_FlyAudioKey, null, true);
            }
        }

        /// <summary>
        /// 結尾效果音
        /// </summary>
        private void PlayEffectEndAudio()
        {
            if(this.m_EndAudioKey.Length > 0)
            {
                SlotAudioManager.Instance.PlayOnce(this.m_EndAudioKey, null, true);
            }
        }
    }
}
