/*
 * Shows the free-game multiplier when feature data reports one. PlayFeature reads the multiplier
 * from Data.Value. It animates only when the value differs from the last one shown: it restarts
 * the particle object, plays a sound, starts ChangeMultiplierUILabel and fires every lightning
 * effect. ChangeMultiplierUILabel replays the label animation, then after half a second shows,
 * repositions and rewrites the label. StartFeature clears the ending flag, PlayFeature sets both
 * the playing and ending flags, and PlayEnding clears the playing flag. The result hooks are
 * empty, and the feature never asks to change or check the result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// 特殊轉輪滿
    /// </summary>
    public class G52_FreeGameMultipleOddsFeature : FeatureRemote
    {
        [SerializeField]
        private GameObject m_AllMultiplierGobj;
        [SerializeField]
        private GameObject m_MultiplierXGobj;
        [SerializeField]
        private UILabel m_MultiplierUILabel;
        [SerializeField]
        private GameObject m_MultiplierLabelGroupGobj;
        [SerializeField]
        private Animator m_MultiplierLabelAnimator;
        [SerializeField]
        private GameObject m_MultiplierParticleGobj;
        [SerializeField]
        private GameObject m_FGBgLightEffectGobj;
        [SerializeField]
        private TicketAudioManager m_TicketAudioManager;
        [SerializeField]
        private List<G52_ILightningEffect> m_LightningEffectList = new List<G52_ILightningEffect>();

        /// <summary>
        /// 是否在播放中
        /// </summary>
        private bool m_IsPlaying = false;
        /// <summary>
        /// True from PlayFeature until PlayEnding or StartFeature clears it.
        /// </summary>
        public override bool IsPlaying { get { return m_IsPlaying; } }

        /// <summary>
        /// 結束功能
        /// </summary>
        private bool m_IsEnding = true;
        public override bool IsEnding { get { return m_IsEnding; } }

        /// <summary>
        /// 是否需要更改 Result
        /// </summary>
        public override bool NeedChangeResult { get { return false; } }

        /// <summary>
        /// 是否需要檢驗 Result
        /// </summary>
        public override bool NeedCheckResult { get { return false; } }

        /// <summary>
        /// 倍數
        /// </summary>
        private int m_iMultiplierNumber;
        /// <summary>
        /// The multiplier last put on screen. It starts at 0, so the first non-zero multiplier
        /// always animates, and it changes only when a new value is displayed.
        /// </summary>
        private int m_iBeforeMultiplierNumber;

        /// <summary>
        /// Display show time.
        /// </summary>
        /// <param name="iResultAry"></param>
        public override void PlayShowTimeByResult(int[,] iFeatureResultAry, int[] iResultAry) { }

        /// <summary>
        /// Play the prepare time.
        /// </summary>
        public override void PlayPrepare() { }

        /// <summary>
        /// Starting game.
        /// </summary>
        public override void StartFeature()
        {
            m_IsEnding = false;

            m_IsPlaying = false;
        }

        /// <summary>
        /// 播放結束時間
        /// </summary>
        public override void PlayEnding()
        {
            m_IsPlaying = false;
        }

        /// <summary>
        /// 特色遊戲
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public override bool PlayFeature(SlotGame.FeatureData Data)
        {
            m_IsPlaying = true;
            m_IsEnding = true;

            // Data.Value carries this spin's multiplier as an int.
            m_iMultiplierNumber = (int)Data.Value;

            // Repeated values are skipped. For the sequence 2, 2, 3 the first 2 animates, the
            // second 2 does nothing, and 3 animates again.
            if (m_iBeforeMultiplierNumber != m_iMultiplierNumber)
            {
                // Switching the object off and then on restarts whatever it plays on enable, even
                // if it was already active.
                m_MultiplierParticleGobj.SetActive(false);
                m_MultiplierParticleGobj.SetActive(true);
                m_iBeforeMultiplierNumber = m_iMultiplierNumber;
                m_TicketAudioManager.PlaySound("05_Free_Multiple", false);
                
                // Runs in parallel with the lightning effects below, so the label change and the
                // lightning overlap in time.
                StartCoroutine(ChangeMultiplierUILabel());
                PlayLightningEffect();
            }

            return true;
        }

        private IEnumerator ChangeMultiplierUILabel()
        {
            // Normalized time 0 restarts the FG_MultiplierLabel state from its first frame on
            // layer 0, even if it is mid-play.
            m_MultiplierLabelAnimator.Play("FG_MultiplierLabel", 0, 0);
            // The label group is revealed and its text replaced only half a second into the
            // animation.
            yield return new WaitForSeconds(0.5f);

            m_MultiplierLabelGroupGobj.SetActive(true);

            if (m_iMultiplierNumber == 1)
            {
                // A multiplier of 1 jumps the same state to its midpoint instead of playing from
                // the start.
                m_MultiplierLabelAnimator.Play("FG_MultiplierLabel", 0, 0.5f);
            }

            // Two-digit values need room for the extra digit. For 12, the "x" moves to -17 and the
            // group to 285; for 5, they go to -11 and 292. Y and z are kept.
            if (m_iMultiplierNumber >= 10)
            {
                m_MultiplierXGobj.transform.localPosition = new Vector3(-17, m_MultiplierXGobj.transform.localPosition.y, m_MultiplierXGobj.transform.localPosition.z);
                m_AllMultiplierGobj.transform.localPosition = new Vector3(285, m_AllMultiplierGobj.transform.localPosition.y, m_AllMultiplierGobj.transform.localPosition.z);
            }
            else
            {
                m_MultiplierXGobj.transform.localPosition = new Vector3(-11, m_MultiplierXGobj.transform.localPosition.y, m_MultiplierXGobj.transform.localPosition.z);
                m_AllMultiplierGobj.transform.localPosition = new Vector3(292, m_AllMultiplierGobj.transform.localPosition.y, m_AllMultiplierGobj.transform.localPosition.z);
            }

            // The text is set last, after the positions for its digit count are in place.
            m_MultiplierUILabel.text = m_iMultiplierNumber.ToString();
        }

        /// <summary>
        /// 閃爍效果
        /// </summary>
        /// <returns></returns>
        private IEnumerator BgLightFlickerEffect()
        {
            yield return new WaitForSeconds(0.4f);
            m_FGBgLightEffectGobj.SetActive(true);

            yield return new WaitForEndOfFrame();
            m_FGBgLightEffectGobj.SetActive(false);

            yield return new WaitForSeconds(0.1f);
            m_FGBgLightEffectGobj.SetActive(true);

            yield return new WaitForEndOfFrame();
            m_FGBgLightEffectGobj.SetActive(false);

            yield return new WaitForSeconds(0.3f);
            m_FGBgLightEffectGobj.SetActive(true);

            yield return new WaitForEndOfFrame();
            m_FGBgLightEffectGobj.SetActive(false);
        }

        /// <summary>
        /// 閃電效果
        /// </summary>
        private void PlayLightningEffect()
        {
            // Each effect applies its own random delay, so a single loop produces staggered
            // flashes.
            for (int i = 0; i < m_LightningEffectList.Count; i++)
            {
                m_LightningEffectList[i].RandomTimePlayAnima();
            }
        }
    }
}
