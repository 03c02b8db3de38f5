/*
 * Shows the player's bet on the bet panel. It picks a single or double sprite with a language
 * suffix, shows the multiplier as text, and fires the "Bet" and "Win" Animator triggers.
 */
using UnityEngine;

public class DailyBonusVer2GoldenBetManager : MonoBehaviour {
    public enum BetState {
        NONE,
        BET,
        WIN,
        LOSE
    }

    [SerializeField]
    private Animator m_Animator;
    [SerializeField]
    private UISprite m_BetSprtie;
    [SerializeField]
    private UILabel m_MultiplyValueLabel;

    /// <summary>
    /// A bet of 1 picks the "Single" sprite and any other value picks "Double", so a bet of 2 with
    /// Japanese gives "Double_JA".
    /// </summary>
    public void SetBet(int _iBet) {
        if (_iBet == 1) {
            m_BetSprtie.spriteName = "Single" + GetMultLang;
        } else {
            m_BetSprtie.spriteName = "Double" + GetMultLang;
        }
    }

    public void SetMultiplyValue(double _dValue) {
        m_MultiplyValueLabel.text = "X" + _dValue.ToString();
    }

    /// <summary>
    /// Only BET fires a trigger; the other states do nothing here.
    /// </summary>
    public void SetState(BetState _State) {
        if (_State == BetState.BET) {
            m_Animator.SetTrigger("Bet");
        }
    }

    public void SetWin() {
        m_Animator.SetTrigger("Win");
    }




    /// <summary>
    /// Simplified Chinese maps to "_CHS", traditional Chinese to "_CHT" and Japanese to "_JA".
    /// Every other language falls back to "_EN".
    /// </summary>
    public string GetMultLang {
        get {
            string sLanguage;
            if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S) {
                sLanguage = "_CHS";
            } else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T) {
                sLanguage = "_CHT";
            } else if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP) {
                sLanguage = "_JA";
            } else {
                sLanguage = "_EN";
            }

            return sLanguage;
        }
    }
}
