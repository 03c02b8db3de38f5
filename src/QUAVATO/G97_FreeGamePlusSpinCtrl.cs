/*
 * Flies an effect along a curve from its scene position to the bottom spin button, then optionally
 * shows an end effect there. Awake records the fly effect's start position. ShowFly resets the
 * effect to that position, builds a control point and tweens a 0-to-1 value over half a second,
 * and FlyEffect places the effect at each step. OnFlyEnd swaps to the end effect, can schedule its
 * hiding, and runs the caller's action. Every tween shares one id, so OnDestroy can kill all of
 * them at once.
 */
using System;
using UnityEngine;
using DG.Tweening;
using QUAVATO.SlotGameEx;

#region G97-Scripts
namespace QUAVATO {
    /// <summary>
    /// [97]Free Game Plus Spin Control
    /// </summary>
    public class G97_FreeGamePlusSpinCtrl : MonoBehaviour {
#region Parameters
        [SerializeField]
        private string m_FlyAudioKey = string.Empty;
        [SerializeField]
        private string m_EndAudioKey = string.Empty;
        [SerializeField]
        private GameObject m_FlyEffect;
        [SerializeField]
        private GameObject m_EndEffect;
        [SerializeField]
        private float m_DelayToHideAllTime;
        private UnityEngine.Vector3 m_OriginPos;
        private UnityEngine.Vector3 m_MidPoint;
        private const string c_TweenKey = "FlyEffect";
        private System.Action Event_FlyEnd = null;
#endregion
#region BuiltIn-Function
        private void Awake() {
            m_FlyEffect.SetActive(false);
            if(m_EndEffect != null) {
                m_EndEffect.SetActive(false);
            }
            // The start position is captured once here, so every ShowFly restarts from the same
            // point even after earlier flights have moved the effect.
            m_OriginPos = m_FlyEffect.transform.position;
        }
        private void OnDestroy() {
            // Kills both the fly tween and any pending hide call, since both use this id.
            DOTween.Kill(c_TweenKey);
        }
#endregion
#region Function
        /// <summary>
        /// Show fly
        /// </summary>
        /// <param name="EndCallback"></param>
        public void ShowFly(System.Action EndCallback) {
            Event_FlyEnd = EndCallback;
            m_FlyEffect.transform.position = m_OriginPos;
            m_FlyEffect.SetActive(true);
            PlayEffectFlyAudio();

            //Calculate Mid Point
            UnityEngine.Vector3 TargetDis = (SlotGameDataEx.s_BottomSpinBtnPosV3 - m_OriginPos) * 0.5f;
            // The sum simplifies to (target.x, origin.y, average z). For example, origin (0,0,0)
            // and target (4,2,0) give a half distance of (2,1,0) and a control point of (4,0,0),
            // so the path leaves the origin horizontally.
            m_MidPoint = TargetDis + m_OriginPos + new UnityEngine.Vector3(TargetDis.x, -TargetDis.y, 0);

            // SetUpdate(false) keeps the tween on Unity's scaled time, so changes to the time
            // scale slow or speed the flight.
            DOVirtual.Float(0f, 1f, 0.5f, FlyEffect)
            .SetEase(Ease.Linear)
            .OnComplete(OnFlyEnd)
            .SetUpdate(false)
            .SetId(c_TweenKey);
        }
        private void FlyEffect(float t) {
            // Called with each tween value t from 0 to 1, together with the origin, the control
            // point and the spin button position.
            UnityEngine.Vector3 s = SlotBaseFunc.SquareBezier(t, m_OriginPos, m_MidPoint, SlotGameDataEx.s_BottomSpinBtnPosV3);
            m_FlyEffect.transform.position = s;
        }
        private void OnFlyEnd() {
            m_FlyEffect.gameObject.SetActive(false);
            if(m_EndEffect != null) {
                //Show End Effect
                m_EndEffect.transform.position = SlotGameDataEx.s_BottomSpinBtnPosV3;
                m_EndEffect.gameObject.SetActive(true);
                PlayEffectEndAudio();
                // A delay of 0 or less schedules no hide, so the end effect stays active until
                // something else turns it off.
                if(m_DelayToHideAllTime > 0) {
                    DOVirtual.DelayedCall(m_DelayToHideAllTime, OnNeedHideAll, false)
                     .SetId(c_TweenKey);
                }
            }
            if(Event_FlyEnd != null) {
                // The caller is notified as soon as the flight ends, without waiting for the
                // delayed hide of the end effect.
                Event_FlyEnd();
            }
        }
        private void OnNeedHideAll() {
            if(m_EndEffect != null) {
                m_EndEffect.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Play Effect Fly Audio
        /// </summary>
        private void PlayEffectFlyAudio() {
            // An empty key skips playback, so either sound can be switched off in the inspector.
            if(m_FlyAudioKey.Length > 0) {
                SlotAudioManager.Instance.PlayOnce(m_FlyAudioKey, null, true);
            }
        }
        /// <summary>
        /// Play Effect End Audio
        /// </summary>
        private void PlayEffectEndAudio() {
            if(m_EndAudioKey.Length > 0) {
                SlotAudioManager.Instance.PlayOnce(m_EndAudioKey, null, true);
            }
        }
#endregion
    }
}

#endregion
