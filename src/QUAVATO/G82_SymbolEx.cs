/*
 * Reel symbol that carries an award value and shows it as abbreviated text, with the text's font
 * chosen by symbol type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G82_SymbolEx : UGUI_SymbolEx
    {
        [SerializeField, Header("Award Text")]
        private Text m_Text;
        [SerializeField]
        private Font m_ScatterFont;
        [SerializeField]
        private Font m_GoldWildFont;
        [SerializeField]
        private Font m_GreenWildFont;
        /// <summary>
        /// Value last passed to ChangeAward; the show controllers read it for prefab texts and the
        /// fifteen-symbol effects.
        /// </summary>
        private double m_NowAward;
        public double GetNowAwardValue
        {
            get { return m_NowAward; }
        }
        public Text GetAwardText
        {
            get { return m_Text; }
        }

        /// <summary>
        /// A plain symbol change hides and blanks the text but leaves m_NowAward as it was.
        /// </summary>
        public override void ChangeSymbol(SlotGameEx.SymbolInfomation _info)
        {
            base.ChangeSymbol(_info);
            if (m_Text != null)
            {
                m_Text.text = string.Empty;
                m_Text.gameObject.SetActive(false);
            }
        }

        public void ChangeSymbol(double _AwardValue, SlotGameEx.SymbolInfomation _Info)
        {
            // The base change runs first so that ChangeAward picks the font from the new symbol's
            // type.
            base.ChangeSymbol(_Info);
            ChangeAward(_AwardValue);
        }

        public void ChangeAward(double _AwardValue)
        {
            m_NowAward = _AwardValue;
            if (m_Text != null)
            {
                if (_AwardValue > 0)
                {
                    m_Text.text = SlotBaseFunc.ScoreAbbr(_AwardValue, 1);
                    m_Text.gameObject.SetActive(true);
                }
                else
                {
                    m_Text.text = string.Empty;
                    m_Text.gameObject.SetActive(false);
                }
                // Scatter gets its own font, and Bonus ids 5 and 6 get the green and gold fonts;
                // any other symbol keeps the font it already had. The font is set even when the
                // value is zero and the text is hidden.
                if (m_SymbolInfo.Type == SlotGameEx.SymbolType.Scatter)
                {
                    m_Text.font = m_ScatterFont;
                }
                else if (m_SymbolInfo.Type == SlotGameEx.SymbolType.Bonus)
                {
                    if (m_SymbolInfo.SymbolID == 5)
                    {
                        m_Text.font = m_GreenWildFont;
                    }
                    else if (m_SymbolInfo.SymbolID == 6)
                    {
                        m_Text.font = m_GoldWildFont;
                    }
                }
            }
        }
    }
}
