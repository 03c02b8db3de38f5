using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// The feature award collect: an effect carrying the award flies from the feature board to
    /// the win counter, then Event_FlyFinished is raised. The base award flight (the scatters'
    /// first award) starts from the scatter side.
    /// </summary>
    public class G82_CollectEffectCtrl : MonoBehaviour
    {
        public Action Event_FlyFinished;

        [SerializeField] private Transform m_FlyEffect;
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

        /// <summary>Flies Award (shown on the effect when above zero) from the base or feature start.</summary>
        public void PlayEffects(double Award, bool IsBaseAward)
        {
            m_FlyAwardText.text = Award > 0 ? SlotBaseFunc.ScoreAbbr(Award, 1) : string.Empty;
            m_FlyEffect.position = (IsBaseAward ? m_BaseStartPoint : m_FeatureStartPoint).position;
            m_FlyEffect.gameObject.SetActive(true);
            m_FlyEffect.DOMove(m_EndPoint.position, m_FlyTime).SetId(c_TweenKey).OnComplete(() =>
            {
                m_FlyEffect.gameObject.SetActive(false);
                if (Event_FlyFinished != null)
                {
                    Event_FlyFinished();
                }
            });
        }
    }
}
