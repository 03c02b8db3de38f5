/*
 * Moves one symbol image in fixed steps toward a target local position and runs a small state
 * machine: Falling, then Brake or Stop, Rebound, Stop and Idle. StartFalling stores the fall
 * parameters and switches to Falling, which subscribes FixedUpdateMe to GG_UpdateManager's
 * fixed-update event. Each tick then dispatches on m_Status. Crossing the target snaps the symbol
 * onto it; braking then carries it past the target and Rebound tweens it back. Stop removes the
 * subscription, raises Event_Fallen and drops to Idle. Disappear and Appear only change image
 * alpha and the IsDisappear flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using QUAVATO.GenericGameDataSet;

namespace QUAVATO
{
    public class M3G_Symbol : MonoBehaviour
    {
        /// <summary>
        /// Listeners get this symbol each time DoStop runs.
        /// </summary>
        public Action<M3G_Symbol> Event_Fallen;

        [SerializeField] protected Image m_Image;
        protected M3G_SymbolSetting.SymbolSettingInfo m_SymbolInfo;
        protected M3G_FallingParam m_FallParam;
        /// <summary>
        /// Units per second; MoveSymbol multiplies it by Time.fixedDeltaTime for each step.
        /// </summary>
        [SerializeField] protected float m_fCurrentSpeed;
        protected FallingStatus m_Status;
        protected Vector3 m_TargetPos = new Vector3();
        protected Transform m_ThisTrans;
        protected Vector3 m_DirectVec3 = new Vector3();
        /// <summary>
        /// When false, reaching the target goes straight to Stop, with no overshoot and no rebound.
        /// </summary>
        protected bool m_bNeedBrake = true;

        protected bool m_bIsDisappear;
        public bool IsDisappear { get { return m_bIsDisappear; } }

        public virtual void ChangeSymbol(M3G_SymbolSetting.SymbolSettingInfo _info)
        {
            m_SymbolInfo = _info;
            m_Image.sprite = m_SymbolInfo.SymbolSprite;
            // Resizes the image rect to the new sprite's pixel size, so a smaller or larger sprite
            // does not keep the previous dimensions.
            m_Image.SetNativeSize();
        }


        /// <summary>
        /// Movement reads m_ThisTrans, which only Start assigns, so the symbol must have run Start
        /// before its first fixed step.
        /// </summary>
        public virtual void StartFalling(M3G_FallingParam _param, Vector3 _targetPos, bool _needBrake = true)
        {
            m_FallParam = _param;
            m_TargetPos = _targetPos;
            m_fCurrentSpeed = m_FallParam.m_fBeginSpeed;
            m_DirectVec3 = m_FallParam.GetDirectVec3();
            gameObject.SetActive(true);
            m_bNeedBrake = _needBrake;
            // Every switch to Falling adds one FixedUpdateMe subscription, which stays until
            // DoStop removes it.
            SwitchStatus(FallingStatus.Falling);
        }


        public virtual void Disappear(bool _rightNew)
        {
            // The flag changes at once, before any fade has finished.
            m_bIsDisappear = true;
            if (_rightNew)
            {
                Color c = m_Image.color;
                c.a = 0;
                m_Image.color = c;
            }
            else {
                // The fade always runs from alpha 1 to 0 over 0.5 seconds, whatever the current
                // alpha is.
                DOVirtual.Float(1, 0, 0.5f, (value) => {
                    Color c = m_Image.color;
                    c.a = value;
                    m_Image.color = c;
                });
            }
        }

        public virtual void Appear(bool _rightNew)
        {
            m_bIsDisappear = false;
            if (_rightNew)
            {
                Color c = m_Image.color;
                c.a = 1;
                m_Image.color = c;
            }
            else {
                // The fade always starts from alpha 0, so a visible symbol blinks out before
                // fading back in.
                DOVirtual.Float(0, 1, 0.5f, (value) => {
                    Color c = m_Image.color;
                    c.a = value;
                    m_Image.color = c;
                });
            }
        }

        private void Start()
        {
            m_ThisTrans = transform;
        }

        private void OnDestroy()
        {
            if (GG_UpdateManager.Instance != null)
                GG_UpdateManager.Instance.Event_FixedUpdate -= FixedUpdateMe;
        }

        protected virtual void FixedUpdateMe()
        {
            // Idle, Rebound and Stop do nothing here; during Rebound the DOTween tween moves the
            // symbol instead.
            switch (m_Status)
            {
                case FallingStatus.Falling:
                    Update_Falling();
                    break;
                case FallingStatus.Brake:
                    Update_Brake();
                    break;
            }
        }

        protected virtual void Update_Falling()
        {
            // Chack is achieve highest speed.
            if (m_FallParam.m_fTargetSpeed > m_fCurrentSpeed)
            {
                // Speed grows by m_fGravity each step and is clamped at the target speed. Example:
                // begin 2, gravity 3, target 10 gives 5, 8, 10, 10. A begin speed already above
                // the target speed is left as it is.
                m_fCurrentSpeed += m_FallParam.m_fGravity;
                if (m_fCurrentSpeed > m_FallParam.m_fTargetSpeed)
                {
                    m_fCurrentSpeed = m_FallParam.m_fTargetSpeed;

                }
            }
            // Move Symbol
            Vector3 tmpTargetVec3 = MoveSymbol();
            // Chack is over target position.
            if (m_FallParam.CheckOverTarget(tmpTargetVec3, m_TargetPos))
            {
                // The overshooting step is never shown. When braking is on, Update_Brake carries
                // the symbol past the target again from this point.
                m_ThisTrans.localPosition = m_TargetPos;
                if (m_bNeedBrake)
                {
                    SwitchStatus(FallingStatus.Brake);
                }
                else {
                    SwitchStatus(FallingStatus.Stop);
                }
            }
            else
            {
                m_ThisTrans.localPosition = tmpTargetVec3;
            }
        }

        /// <summary>
        /// 透過減速的方式一直線移動到定位
        /// </summary>
        protected virtual void Update_Brake()
        {
            SlotAudioManager.Instance.PlayOnce("normal_stop", null, true);

            // Speed drops by m_fBrakeForce per step, floored at 0, while the symbol keeps moving
            // beyond the target. Example: speed 10 and force 4 give 6, 2, 0, which is two
            // overshoot steps before Rebound. Stop follows directly only when the first brake step
            // already reaches 0 and no movement occurred.
            m_fCurrentSpeed = m_fCurrentSpeed - m_FallParam.m_fBrakeForce > 0 ? m_fCurrentSpeed - m_FallParam.m_fBrakeForce : 0;

            // Move Symbol
            if (m_fCurrentSpeed > 0)
                m_ThisTrans.localPosition = MoveSymbol();
            else
            {
                // 檢查是不是有少算一幀
                if (m_ThisTrans.localPosition != m_TargetPos)
                {
                    SwitchStatus(FallingStatus.Rebound);
                }
                else {
                    SwitchStatus(FallingStatus.Stop);
                }
            }
        }

        #region "Status Control"
        /// <summary>
        /// The usual order is Falling, Brake, Rebound, Stop, Idle, or Falling, Stop, Idle when
        /// braking is off.
        /// </summary>
        protected enum FallingStatus
        {
            Idle,
            Falling,
            Brake,
            Rebound,
            Stop
        }

        /// <summary>
        /// Switch Symbol Status
        /// </summary>
        /// <param name="_status">Chack symbol status</param>
        protected virtual void SwitchStatus(FallingStatus _status)
        {
            // The status is stored before the Do* handler runs. DoStop switches on to Idle, so a
            // single Stop call ends in Idle unless an Event_Fallen listener starts a new fall.
            m_Status = _status;

            switch (m_Status)
            {
                case FallingStatus.Idle:
                    DoIdle();
                    break;
                case FallingStatus.Falling:
                    DoFalling();
                    break;
                case FallingStatus.Brake:
                    DoBreke();
                    break;
                case FallingStatus.Rebound:
                    DoRebound();
                    break;
                case FallingStatus.Stop:
                    DoStop();
                    break;
            }
        }

        protected virtual void DoIdle()
        {

        }

        protected virtual void DoFalling()
        {
            // This subscription drives all movement; DoStop removes it.
            GG_UpdateManager.Instance.Event_FixedUpdate += FixedUpdateMe;
        }

        protected virtual void DoBreke()
        {
        }

        protected virtual void DoRebound()
        {
            // Only the axis of the fall direction is tweened back to the target; the other
            // coordinates stay where they are.
            switch (m_FallParam.m_Direction)
            {
                case M3G_FallingParam.Direction.Up:
                case M3G_FallingParam.Direction.Down:
                    DOVirtual.Float(m_ThisTrans.localPosition.y, m_TargetPos.y, m_FallParam.m_fReboundTime,
                                    (value) => {
                                        Vector3 tmpVec3 = m_ThisTrans.localPosition;
                                        tmpVec3.y = value;
                                        m_ThisTrans.localPosition = tmpVec3;
                                    }
                                   ).OnComplete(() => {
                                       // Stop is reached from the tween's completion, because
                                       // FixedUpdateMe ignores Rebound.
                                       SwitchStatus(FallingStatus.Stop);
                                   });
                    break;
                case M3G_FallingParam.Direction.Left:
                case M3G_FallingParam.Direction.Right:
                    DOVirtual.Float(m_ThisTrans.localPosition.x, m_TargetPos.x, m_FallParam.m_fReboundTime,
                                    (value) => {
                                        Vector3 tmpVec3 = m_ThisTrans.localPosition;
                                        tmpVec3.x = value;
                                        m_ThisTrans.localPosition = tmpVec3;
                                    }
                                   ).OnComplete(() => {
                                       SwitchStatus(FallingStatus.Stop);
                                   });
                    break;
            }
        }

        protected virtual void DoStop()
        {
            // The handler is removed before Event_Fallen is raised, so a listener that calls
            // StartFalling keeps its new subscription. The status check below then skips the Idle
            // switch.
            GG_UpdateManager.Instance.Event_FixedUpdate -= FixedUpdateMe;

            if (Event_Fallen != null)
            {
                Event_Fallen(this);
            }

            if (m_Status == FallingStatus.Stop)
                SwitchStatus(FallingStatus.Idle);
        }
        #endregion

        protected Vector3 MoveSymbol()
        {
            // Example: speed 500 and fixedDeltaTime 0.02 give a 10-unit step along m_DirectVec3; z
            // is kept from the current position.
            float len = m_fCurrentSpeed * Time.fixedDeltaTime;
            Vector3 tmpTargetVec3 = m_ThisTrans.localPosition;
            tmpTargetVec3.x += m_DirectVec3.x * len;
            tmpTargetVec3.y += m_DirectVec3.y * len;
            return tmpTargetVec3;
        }
    }
}
