/*
 * Drives one bet button in the selection popup through four state objects: plain off and on, and
 * jackpot off and on. Init, called by the selection window, sets the level-lock control, shows one
 * state chosen by player level and the jackpot flag, and writes the formatted total bet into that
 * state's label. It then colours the jackpot tags for lobby or non-lobby play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelectBetButton : MonoBehaviour {

    #region foot variable
    public GameObject m_On;
    public GameObject m_Off;

    public GameObject m_JackPotOn;
    public GameObject m_JackPotOff;

    public UILabel m_BetInfoLabel;
    public UILabel m_LockInfoLabel;
    public UISprite m_LockSprite;

    public UILabel m_JackpotBetInfoLabel;
    public UILabel m_JackpotLockInfoLabel;
    public UISprite m_JackpotLockSprite;

    public UILabel[] m_JackpotTagLabelAry;
    public UISprite[] m_JackpotTagSpriteAry;

    public LevelLockBtnCtrl m_LevelLockBtnCtrl;

    private readonly Vector3 ORIGIN_VECTOR3 = Vector3.zero;
    /// <summary>
    /// The level-lock control moves 16 units down for a jackpot bet and sits at the origin
    /// otherwise.
    /// </summary>
    private readonly Vector3 JACKPOT_VECTOR3 = new Vector3(0, -16);
    #endregion

    /// <summary>
    /// Writes the second element of the list into the bet label, so the list needs at least two
    /// items.
    /// </summary>
    public void Init(System.Collections.IList _DataList) {
        m_BetInfoLabel.text = _DataList[1].ToString();
    }

    private void SetLockPos(UILabel lcokInfoLabel, UISprite lockSp) {

        // For example, a label 100 wide at scale 1 and a lock 40 wide at scale 1 give -150 - 20 =
        // -170. The lock width is halved in integer arithmetic, so a width of 41 also counts as
        // 20.
        float xPos = -(lcokInfoLabel.width * 1.5f * lcokInfoLabel.transform.localScale.x) - (lockSp.width/2* lockSp.transform.localScale.x);

        BaseFunc.ResetWidgetPosition(UIWidget.Pivot.Center, xPos, new UIWidget[] { lcokInfoLabel, lockSp });
    }

    public void Init(int _iBetID, int _iTotalBet, int _iUnlockLevel, int _iUnlockVipLevel, bool bJackPot) {
        m_LevelLockBtnCtrl.Set(_iUnlockLevel, _iUnlockVipLevel);
        m_LevelLockBtnCtrl.gameObject.transform.localPosition = bJackPot ? JACKPOT_VECTOR3 : Vector3.zero;


        // A bet is locked when the player's level is below the unlock level or the unlock level is
        // negative. For example, level 10 against 15 is locked, and -1 is locked at any level. The
        // VIP level goes only to the lock control.
        if (UserData.Instance.m_iLv < _iUnlockLevel || _iUnlockLevel < 0) {
            /*
             * 未解鎖
             * */
            if (bJackPot) {
                // A locked jackpot bet shows the jackpot "off" state. Only the
                // locked case repositions the jackpot lock icon.
                SetBtnState(false, false, true, false);
                // N0 prints the total with group separators and no decimals, for example 1234567
                // as 1,234,567 under a comma-grouping culture.
                MultLang.SetLabel(m_JackpotLockInfoLabel, string.Format(MultLang.GetText(MultLangSet.Comm, Txt.GAME_BET_CHOISE_TOTAL_BET), _iTotalBet.ToString("N0")));
                SetLockPos(m_JackpotLockInfoLabel, m_JackpotLockSprite);
            } else {
                SetBtnState(true, false, false, false);
                MultLang.SetLabel(m_LockInfoLabel, string.Format(MultLang.GetText(MultLangSet.Comm, Txt.GAME_BET_CHOISE_TOTAL_BET), _iTotalBet.ToString("N0")));
                SetLockPos(m_LockInfoLabel, m_LockSprite);
            }
            
        } else {
            /*
             * 已解鎖
             * */
            if (bJackPot) {
                SetBtnState(false, false, false, true);
                MultLang.SetLabel(m_JackpotBetInfoLabel, string.Format(MultLang.GetText(MultLangSet.Comm, Txt.GAME_BET_CHOISE_TOTAL_BET), _iTotalBet.ToString("N0")));
            } else {
                SetBtnState(false, true, false, false);
                MultLang.SetLabel(m_BetInfoLabel, string.Format(MultLang.GetText(MultLangSet.Comm, Txt.GAME_BET_CHOISE_TOTAL_BET), _iTotalBet.ToString("N0")));
            }
        }

        SetJackpotTag();
    }

    /// <summary>
    /// Arguments are in order plain off, plain on, jackpot off, jackpot on; each call from Init
    /// sets exactly one of them true.
    /// </summary>
    private void SetBtnState(bool _isOff, bool _isOn, bool _isKackpotOff, bool _isJackpotOn) {
        // Only toggles objects whose active state differs, and compares against activeSelf.
        if (m_Off.activeSelf != _isOff) m_Off.SetActive(_isOff);
        if (m_On.activeSelf != _isOn) m_On.SetActive(_isOn);
        if (m_JackPotOff.activeSelf != _isKackpotOff) m_JackPotOff.SetActive(_isKackpotOff);
        if (m_JackPotOn.activeSelf != _isJackpotOn) m_JackPotOn.SetActive(_isJackpotOn);
    }

    private void SetJackpotTag(){
        if (m_JackpotTagLabelAry != null)
        {
            // The lobby gets green labels and one tag sprite; elsewhere the labels are white and
            // the other sprite is used. Both loops run only inside the label-array null check and
            // skip null entries.
            Color _Color = DragonCtrl.State == DragonCtrl.DragonState.LOBBY ? Color.green : Color.white;
            for (int i = 0; i < m_JackpotTagLabelAry.Length; i++)
            {
                if (m_JackpotTagLabelAry[i] != null)
                {
                    m_JackpotTagLabelAry[i].color = _Color;
                }
            }

            string _SpriteName = DragonCtrl.State == DragonCtrl.DragonState.LOBBY ? "UIChoose_JP-bg_02" : "UIChoose_JP-bg_01";    //金幣(白色)　或是　銀幣(黑色)
            for (int i = 0; i < m_JackpotTagSpriteAry.Length; i++)
            {
                if (m_JackpotTagSpriteAry[i] != null)
                {
                    m_JackpotTagSpriteAry[i].spriteName = _SpriteName;
                }
            }
        }
    }

    private void SetString(string _string) {
    }
}
