/*
 * Flies an effect from its starting position to the spin button over 0.5 seconds. It then shows an
 * optional end effect there, plays audio and raises Event_FlyEnd. All tweens share the id
 * "FlyEffect", which OnDestroy kills.
 */
using UnityEngine;
using DG.Tweening;
using System;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G87_FlyParticle : MonoBehaviour
    {
        public Action Event_FlyEnd;

        [SerializeField]
        private GameObject m_FlyEffect;
        [SerializeField]
        private GameObject m_EndEffect;

        [SerializeField]
        private float m_DelayToHideAllTime;

        private Vector3 m_OriginPos;
        private Vector3 m_MidPoint;

        private const string c_TweenKey = "FlyEffect";

        private void Awake()
        {
            m_FlyEffect.SetActive(false);
            if(m_EndEffect != null)
            {
                m_EndEffect.SetActive(false);
            }
            // Captured once; every ShowFly resets the effect to this position, so repeated flights
            // start from the same place.
            m_OriginPos = m_FlyEffect.transform.position;
        }

        private void OnDestroy()
        {
            DOTween.Kill(c_TweenKey, false);
        }

        public void ShowFly()
        {
            m_FlyEffect.transform.position = m_OriginPos;
            m_FlyEffect.SetActive(true);
            PlayEffectFlyAudio();

            //建立拋物線中途點
            Vector3 _Distance = (SlotGameDataEx.s_BottomSpinBtnPosV3 - m_OriginPos) * 0.5f; //取出中點出去軸對稱的點
            // Adding d and then (d.x, -d.y) gives a control point at the target's x and the
            // origin's y. For example, origin (0,0) and button (4,2) give d = (2,1) and a control
            // point of (4,0).
            m_MidPoint = _Distance + m_OriginPos + new Vector3(_Distance.x, -_Distance.y, 0f);

            // t runs linearly from 0 to 1, and each value is turned into a position by FlyEffect.
            DOVirtual.Float(0f, 1f, 0.5f, FlyEffect).SetEase(Ease.Linear).OnComplete(OnFlyEnd).SetId(c_TweenKey);
        }

        private void FlyEffect(float t)
        {
            // Evaluates SquareBezier with the origin, the control point and the spin-button
            // position, recomputed each step from the static button position.
            Vector3 _nowPos = SlotBaseFunc.SquareBezier(t, m_OriginPos, m_MidPoint, SlotGameDataEx.s_BottomSpinBtnPosV3);
            m_FlyEffect.transform.position = _nowPos;
        }

        private void OnFlyEnd()
        {
            m_FlyEffect.gameObject.SetActive(false);

            if(m_EndEffect != null)
            {
                m_EndEffect.transform.position = SlotGameDataEx.s_BottomSpinBtnPosV3;
                m_EndEffect.gameObject.SetActive(true);
                PlayEffectEndAudio();

                if(m_DelayToHideAllTime > 0f)
                {
                    // The end effect is hidden later only when a positive delay is set; otherwise
                    // it stays active.
                    DOVirtual.DelayedCall(m_DelayToHideAllTime, OnNeedHideAll, false).SetId(c_TweenKey);
                }
            }

            // Raised as soon as the flight ends, before any delayed hiding of the end effect.
            if (Event_FlyEnd != null)
                Event_FlyEnd();
        }

        private void OnNeedHideAll()
        {
            if (m_EndEffect != null)
            {
                m_EndEffect.gameObject.SetActive(false);
            }
        }

        private void PlayEffectFlyAudio()
        {
            SlotAudioManager.Instance.PlayOnce("87_fg_retrigger_fly", null, true);
        }

        private void PlayEffectEndAudio()
        {
            SlotAudioManager.Instance.PlayOnce("87_fg_retrigger_increase", null, true);
        }
    }
}
