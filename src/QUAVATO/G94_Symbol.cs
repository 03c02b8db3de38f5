/*
 * Drives one reel symbol's visuals through Animator states instead of frame-based braking: idle,
 * brake, disappear, wild reshow or change, and a diamond highlight. Stopping runs in a fixed
 * order. DoBreke plays Brake. BrakeAnimaEnd then either switches straight to the Stop status or,
 * for symbol ID 2 during a spin fall, plays DiamondStop and leaves the switch to DiamondStopEnd.
 * m_bIsDisappear is shared by Disappear, Appear and ReshowWild, so a symbol can only be reshown
 * after it has disappeared.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G94_Symbol : M3G_Symbol
    {
        #region Serialized Private Variable
        [SerializeField]
        private Animator m_Anime = null;
        [SerializeField]
        private Image m_CollectSymbol = null;
        [SerializeField]
        private Image m_CollectSymbolLight = null;
        [SerializeField]
        ParticleSystem m_CollectParticle = null;
        [SerializeField]
        ParticleSystem m_DisappearParticle = null;
        [SerializeField]
        private Image[] m_WildChangeSymbol = null;
        #endregion Serialized Private Variable

        #region Unity Function
        protected override void Update_Brake()
        {
            //DO NOT use. G9 symbol stopping animation controlled by Animator instead of using "m_BrakeFrame, m_BreakeSpeed"
        }
        #endregion Unity Function

        protected override void DoIdle()
        {
            m_Anime.Play("Idle");
        }

        protected override void DoBreke()
        {
            m_Anime.Play("Brake");
            // Symbol ID 2 gets no normal stop sound here; BrakeAnimaEnd plays its special stop
            // sound instead when it falls during a spin.
            if (m_SymbolInfo != null && m_SymbolInfo.SymbolID != 2)
                SlotAudioManager.Instance.PlayOnce("normal_stop", null, true);
        }

        public override void Disappear(bool _rightNew)
        {
            m_bIsDisappear = true;
            if (_rightNew)
            {
                m_Anime.Play("Empty");
            }
            else
            {
                // The collect images take the symbol's current sprite before Disappear plays, so
                // the animation shows the same artwork that is leaving.
                m_CollectSymbol.sprite = m_Image.sprite;
                m_CollectSymbolLight.sprite = m_Image.sprite;
                m_Anime.Play("Disappear");
            }
        }

        public override void Appear(bool _rightNew)
        {
            m_bIsDisappear = false;
            m_Anime.Play("Idle");
            // Sampling the Animator with zero delta time applies the Idle pose in this frame
            // rather than waiting for the next Animator update.
            m_Anime.Update(0.0f);
        }

        public void PlayParticle()
        {
            // IDs 25 to 27 inclusive use the collect particle and every other ID uses the
            // disappear particle; a missing particle reference is skipped.
            if (m_SymbolInfo.SymbolID >= 25 && m_SymbolInfo.SymbolID <= 27)
            {
                if (m_CollectParticle != null)
                    m_CollectParticle.Play();
            }
            else
            {
                if (m_DisappearParticle != null)
                    m_DisappearParticle.Play();
            }
        }

        public bool ReshowWild()
        {
            // Only a symbol flagged by Disappear can be reshown, and the return value tells the
            // caller whether a reshow started.
            if (m_bIsDisappear)
            {
                m_bIsDisappear = false;
                m_Anime.Play("WildReshow");
                return true;
            }

            return false;
        }

        public void ChangeToWild()
        {
            for (int index = 0; index < m_WildChangeSymbol.Length; ++index)
            {
                m_WildChangeSymbol[index].sprite = m_Image.sprite;
            }
            m_Anime.Play("ChangeWild");
        }
        public void SymbolChangeToWild()
        {
            M3G_SymbolSetting.SymbolSettingInfo changeInfo = M3G_SymbolSetting.Instance.CreateSymbolInfoByID(1);
            ChangeSymbol(changeInfo);
        }
        public void StartDiamondBingo()
        {
            m_Anime.Play("DiamondBingo");
        }

        public void StopDiamondBingo()
        {
            m_Anime.Play("Idle");
        }

        public void BrakeAnimaEnd()
        {
            if (m_SymbolInfo != null && m_SymbolInfo.SymbolID == 2 && m_FallParam.m_FallType == GenericGameDataSet.M3G_FallingParam.FallType.SpinFall)
            {
                m_Anime.Play("DiamondStop");
                SlotAudioManager.Instance.PlayOnce("special_stop", null, true);
            }
            else
            {
                SwitchStatus(FallingStatus.Stop);
            }
        }

        public void DiamondStopEnd()
        {
            SwitchStatus(FallingStatus.Stop);
        }
    }
}
