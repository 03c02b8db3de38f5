using System;
using DG.Tweening;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// The older framework's win effects: one object per effect, shown with the win for a set
    /// time (or until skipped). Start and end are announced through the static events.
    /// </summary>
    public class EffectManager : MonoBehaviour
    {
        public enum EffectID
        {
            LightWin = 0,
            SmallWin,
            BigWin,
            MegaWin,
            SuperWin,
        }

        /// <summary>Raised with the effect's ID as a win effect starts.</summary>
        public static Action<int> m_ShowAward;
        /// <summary>Raised when a win effect is over.</summary>
        public static Action m_ShowAwardFinish;
        public static event EventHandler FinishPlayEffectEvent;

        /// <summary>Effect objects, indexed by EffectID.</summary>
        [SerializeField] private GameObject[] m_EffectObjs;
        [SerializeField] private UILabel m_WinLabel;
        [SerializeField] private GameObject m_GarbageWinObj;
        [SerializeField] private float m_EffectTime = 3f;

        private const string c_TweenKey = "ALLAVEXEffectManager";
        private int m_PlayingID = -1;

        private void OnDestroy()
        {
            DOTween.Kill(c_TweenKey);
        }

        public bool IsEffectPlaying()
        {
            return m_PlayingID >= 0;
        }

        public void PlayEffect(EffectID ID, double WinNum, double WinTimes)
        {
            m_PlayingID = (int)ID;
            m_EffectObjs[m_PlayingID].SetActive(true);
            if (m_WinLabel != null)
            {
                m_WinLabel.text = WinNum.ToString("N0");
            }
            if (m_ShowAward != null)
            {
                m_ShowAward(m_PlayingID);
            }
            DOVirtual.DelayedCall(m_EffectTime, FinishEffect, false).SetId(c_TweenKey);
        }

        /// <summary>Skip button: ends a playing effect now.</summary>
        public void SkipIfAvailable()
        {
            if (IsEffectPlaying())
            {
                DOTween.Kill(c_TweenKey);
                FinishEffect();
            }
        }

        public void activeGarbageWin(bool bActive)
        {
            if (m_GarbageWinObj != null)
            {
                m_GarbageWinObj.SetActive(bActive);
            }
        }

        private void FinishEffect()
        {
            m_EffectObjs[m_PlayingID].SetActive(false);
            m_PlayingID = -1;
            if (m_ShowAwardFinish != null)
            {
                m_ShowAwardFinish();
            }
            if (FinishPlayEffectEvent != null)
            {
                FinishPlayEffectEvent(this, EventArgs.Empty);
            }
        }
    }
}
