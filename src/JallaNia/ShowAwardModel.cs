using DG.Tweening;
using UnitySteer2D.Behaviors;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    /// <summary>An award shown on screen: the coins it is worth, where it shows and for whom.</summary>
    public class ShowAwardModel : MonoBehaviour
    {
        protected double m_TargetCoin;
        protected bool m_IsOther;

        public virtual void init(double _TargetCoin, Vector3 pos, bool isother, GameObject obj = null)
        {
            m_TargetCoin = _TargetCoin;
            m_IsOther = isother;
            transform.position = pos;
        }
    }

    /// <summary>
    /// The multi-hit award ("2 HITS" ...): hit count, title picture and win, flying to the seat's
    /// hit position after StayTime; the whole effect goes back to the pool after that.
    /// </summary>
    public class ShowAwardHits : ShowAwardModel
    {
        [SerializeField] Text m_HitsText;
        [SerializeField] Text m_WinText;
        [SerializeField] Image m_AmazingImage;
        public float StayTime = 1.5f;
        public float FlyTime = 0.5f;
        Vector3 m_Target;

        public void SetHitsText(int count)
        {
            if (m_HitsText != null)
            {
                m_HitsText.text = count.ToString();
            }
        }

        public void SetAmazingTextImage(Sprite sprite)
        {
            if (m_AmazingImage != null && sprite != null)
            {
                m_AmazingImage.sprite = sprite;
            }
        }

        public void SetTargetPosition(Vector3 target)
        {
            m_Target = target;
        }

        public override void init(double _TargetCoin, Vector3 pos, bool isother, GameObject obj = null)
        {
            base.init(_TargetCoin, pos, isother);
            if (m_WinText != null)
            {
                m_WinText.text = _TargetCoin.ToString("N0");
            }
            transform.DOMove(m_Target, FlyTime).SetDelay(StayTime);
            if (obj != null)
            {
                SourceManager.Instance.EffectDespawn(obj, StayTime + FlyTime, true);
            }
        }
    }

    /// <summary>
    /// The boss award: the boss fish's picture (sprites named after the fish type), flying to the
    /// seat's hit position after StayTime, then going back to the pool.
    /// </summary>
    public class ShowAwardBoss : ShowAwardModel
    {
        [SerializeField] Image m_BossImage;
        [SerializeField] Sprite[] m_BossSprites;
        public float StayTime = 2f;
        public float FlyTime = 0.5f;
        bool m_IsFeatureKill;
        Vector3 m_Target;

        public void SetIsfeatureKill(bool isFeatureKill)
        {
            m_IsFeatureKill = isFeatureKill;
        }

        public void SetBossImage(Fish2D.enumFishType type)
        {
            if (m_BossImage == null || m_BossSprites == null)
            {
                return;
            }
            foreach (Sprite sprite in m_BossSprites)
            {
                if (sprite != null && sprite.name == type.ToString())
                {
                    m_BossImage.sprite = sprite;
                }
            }
        }

        public void SetTargetPosition(Vector3 target)
        {
            m_Target = target;
        }

        public void init(Vector3 pos, bool isother)
        {
            base.init(0, pos, isother);
            // A feature kill keeps the boss on screen while the feature plays.
            float stay = m_IsFeatureKill ? StayTime * 2f : StayTime;
            transform.DOMove(m_Target, FlyTime).SetDelay(stay);
            SourceManager.Instance.EffectDespawn(gameObject, stay + FlyTime, true);
        }
    }
}
