/*
 * Flies an effect object from a source transform to the end object's position along the curve
 * SlotBaseFunc.SquareBezier gives for a computed control point, then hides it after a delay. A
 * linear 0-to-1 tween feeds each step to FlyEffect, and OnDestroy kills any running tween through
 * their shared id.
 */
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    public class G102_CoinFlyCtrl : MonoBehaviour
    {
        [SerializeField]
        private float m_FlySwingRange = 0.5f;
        [SerializeField]
        private float m_FlyMoveTime = 0.5f;
        [SerializeField]
        private float m_DelayEndTime = 0.5f;

        [SerializeField]
        private UnityEngine.Transform m_OriginObjPos = null;
        [SerializeField]
        private GameObject m_FlyEffect = null;
        [SerializeField]
        private GameObject m_EndEffect = null;

        private UnityEngine.Vector3 m_OriginPos;
        private UnityEngine.Vector3 m_MidPoint;
        private UnityEngine.Vector3 m_TargetPos;

        /// <summary>
        /// Key
        /// </summary>
        private const string c_TweenKey = "FlyEffect";

        private void Awake()
        {
            // The target is read once, so moving the end object after Awake does not change where
            // later flights land.
            m_TargetPos = m_EndEffect.transform.position;
        }

        private void OnDestroy()
        {
            DOTween.Kill(c_TweenKey);
        }

        public void ShowFlyStart()
        {
            m_OriginPos = m_OriginObjPos.transform.position;
            m_FlyEffect.transform.position = m_OriginPos;
            var _temp = (m_OriginPos - m_TargetPos) * m_FlySwingRange;
            m_MidPoint = _temp + m_OriginPos;
            // Adding (x, -y) doubles the offset in x and cancels it in y, so the control point
            // sits level with the start. Example: start (0,0,0), target (10,4,0), swing 0.5 gives
            // _temp (-5,-2,0) and a control point of (-10,0,0).
            m_MidPoint += new UnityEngine.Vector3(_temp.x, -_temp.y, 0);
            DOVirtual.Float(0, 1, m_FlyMoveTime, FlyEffect).OnComplete(ShowFlyEnd).SetEase(Ease.Linear).SetId(c_TweenKey);
        }

        private void FlyEffect(float t)
        {
            UnityEngine.Vector3 _temp = SlotBaseFunc.SquareBezier(t, m_OriginPos, m_MidPoint, m_TargetPos);
            m_FlyEffect.transform.position = _temp;
        }

        private void ShowFlyEnd()
        {
            DOVirtual.DelayedCall(m_DelayEndTime, () =>
            {
                m_FlyEffect.gameObject.SetActive(false);
            }, false);
        }
    }
}
