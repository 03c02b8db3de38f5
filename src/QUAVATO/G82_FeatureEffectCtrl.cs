using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// A locked feature symbol in the feature game (scatter, green or gold) carrying its award:
    /// it sends its award away, receives awards flown to it, and shows the light and grand win.
    /// Completion callbacks come after the clip's time.
    /// </summary>
    public class G82_FeatureEffectCtrl : MonoBehaviour
    {
        [NonSerialized] public int WheelIndex;
        [NonSerialized] public int VisSymbolIndex;
        [NonSerialized] public double AwardValue;

        [SerializeField] private Animator m_Animator;
        [SerializeField] private Text[] m_AwardTextAry;
        [SerializeField] private float m_SendStartTime = 0.3f;
        [SerializeField] private float m_GetEndTime = 0.3f;
        [SerializeField] private float m_ShowWinGrandTime = 1.0f;

        private const string c_TweenKey = "G82FeatureEffect";
        /// <summary>True until the first award arrives in this round of collecting.</summary>
        private bool m_IsPlayEndFirst = true;

        private void OnDisable()
        {
            DOTween.Kill(c_TweenKey + GetInstanceID());
        }

        public void SetAwardInText()
        {
            for (int i = 0; i < m_AwardTextAry.Length; i++)
            {
                m_AwardTextAry[i].text = AwardValue > 0 ? SlotBaseFunc.ScoreAbbr(AwardValue, 1) : string.Empty;
            }
        }

        public Vector3 GetTextPos()
        {
            return m_AwardTextAry.Length > 0 ? m_AwardTextAry[0].transform.position : transform.position;
        }

        public void ResetPlayEndFirstFlag()
        {
            m_IsPlayEndFirst = true;
        }

        /// <summary>Starts sending this award to the collecting symbol.</summary>
        public void PlaySendStart(Action<G82_FeatureEffectCtrl> OnComplete)
        {
            Play("SendStart", m_SendStartTime, OnComplete);
        }

        /// <summary>An award flown here has arrived: the first opens the symbol, each one counts up its text.</summary>
        public void PlayGetEnd(Action<G82_FeatureEffectCtrl> OnComplete)
        {
            string _state = m_IsPlayEndFirst ? "GetFirst" : "Get";
            m_IsPlayEndFirst = false;
            SetAwardInText();
            Play(_state, m_GetEndTime, OnComplete);
        }

        public void PlayShowLight()
        {
            m_Animator.Play("ShowLight", 0, 0f);
        }

        public void PlayShowWinGrand(Action<G82_FeatureEffectCtrl> OnComplete)
        {
            Play("WinGrand", m_ShowWinGrandTime, OnComplete);
        }

        private void Play(string State, float Time, Action<G82_FeatureEffectCtrl> OnComplete)
        {
            m_Animator.Play(State, 0, 0f);
            if (OnComplete != null)
            {
                DOVirtual.DelayedCall(Time, () => OnComplete(this), false).SetId(c_TweenKey + GetInstanceID());
            }
        }
    }
}
