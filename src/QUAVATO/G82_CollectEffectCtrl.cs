using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// Collect flights: an effect flies from one point to another and a callback follows. The
    /// feature award collect flies the award from the feature board (or, for the scatters' base
    /// award, from the scatter side) to the win counter, then raises Event_FlyFinished.
    /// </summary>
    public class G82_CollectEffectCtrl : MonoBehaviour
    {
        public Action Event_FlyFinished;

        [SerializeField] private Transform m_FlyEffectPrefab;
        [SerializeField] private Transform m_FlyRoot;
        [SerializeField] private Text m_FlyAwardText;
        [SerializeField] private Transform m_BaseStartPoint;
        [SerializeField] private Transform m_FeatureStartPoint;
        [SerializeField] private Transform m_EndPoint;
        [SerializeField] private float m_FlyTime = 0.8f;

        private const string c_TweenKey = "G82CollectEffect";

        private void OnDestroy()
        {
            DOTween.Kill(c_TweenKey);
        }

        /// <summary>Flies Award (shown when above zero) from the base or feature start to the win counter.</summary>
        public void PlayEffects(double Award, bool IsBaseAward)
        {
            m_FlyAwardText.text = Award > 0 ? SlotBaseFunc.ScoreAbbr(Award, 1) : string.Empty;
            Vector3 _start = (IsBaseAward ? m_BaseStartPoint : m_FeatureStartPoint).position;
            PlayEffectToTarget(_start, m_EndPoint.position, -1f, () =>
            {
                if (Event_FlyFinished != null)
                {
                    Event_FlyFinished();
                }
            });
        }

        /// <summary>Flies one effect from StartPos to TargetPos in FlyTime seconds (below 0: the set time).</summary>
        public void PlayEffectToTarget(Vector3 StartPos, Vector3 TargetPos, float FlyTime, Action OnComplete)
        {
            Transform _effect = Instantiate(m_FlyEffectPrefab, StartPos, Quaternion.identity, m_FlyRoot);
            _effect.gameObject.SetActive(true);
            _effect.DOMove(TargetPos, FlyTime < 0f ? m_FlyTime : FlyTime).SetId(c_TweenKey).OnComplete(() =>
            {
                Destroy(_effect.gameObject);
                if (OnComplete != null)
                {
                    OnComplete();
                }
            });
        }
    }
}
