/*
 * Fills the top bar of the golden daily bonus from the init data and switches its gift and bonus
 * markers. Each label's current text serves as the format string, so InitUI fills the placeholders
 * once. The gift box sprite names are built from the extra bonus number.
 */
using UnityEngine;

public class DailyBonusVer2GoldenTopBar : MonoBehaviour
{
    [SerializeField]
    private UILabel m_BasicPointRewardLabel;
    [SerializeField]
    private MultLangBehaviour m_DayCountLabel;
    [SerializeField]
    private UILabel m_LoginComboBonusLabel;

    [SerializeField]
    private UISprite[] m_SpecialBoxSpriteAry;

    [SerializeField]
    private Animator m_GiftBoxAnimator;
    [SerializeField]
    private Transform m_RegetGiftTf;
    [SerializeField]
    private Transform m_ActiveBonusTf;
    [SerializeField]
    private Transform m_DailyGift;

    public void InitUI(DailyBonusVer2GoldenDefine.GoldenSicboInitData _InitData)
    {
        SetDayCountValue(_InitData.m_iDayCount);
        SetBasicPointRewardValue(_InitData.m_dBasicCoinReward);
        SetLoginComboBonusValue(_InitData.m_iLoginDayOdds);
        SetGiftBoxType(_InitData.m_iExtraBonus);
    }

    public void SetActiveBonusEnable(bool _isEnable)
    {
        // The daily gift hides at once, while the active-bonus marker follows one second later in
        // BonusMotion.
        m_DailyGift.gameObject.SetActive(!_isEnable);
        StartCoroutine(BonusMotion(_isEnable));
    }

    System.Collections.IEnumerator BonusMotion(bool _isEnable)
    {
        yield return new WaitForSeconds(1.0f);
        m_ActiveBonusTf.gameObject.SetActive(_isEnable);
    }

    public void SetTipEnable(bool _isEnable)
    {
        m_RegetGiftTf.gameObject.SetActive(_isEnable);
    }

    public void OpenGiftBox()
    {
        m_GiftBoxAnimator.SetTrigger("Open");
    }

    private void SetGiftBoxType(int _iValue)
    {
        // Example: an extra bonus of 3 gives "UIDaily_Box_03" and "Window_Box_03". The array needs
        // at least two sprites.
        m_SpecialBoxSpriteAry[0].spriteName = "UIDaily_Box_0" + _iValue.ToString();
        m_SpecialBoxSpriteAry[1].spriteName = "Window_Box_0" + _iValue.ToString();
    }

    private void SetBasicPointRewardValue(double _dValue)
    {
        // N0 rounds to a whole number with group separators; 12345.6 becomes 12,346 under a
        // culture that uses commas.
        m_BasicPointRewardLabel.text = string.Format(m_BasicPointRewardLabel.text, _dValue.ToString("N0"));
    }

    private void SetDayCountValue(int _iValue)
    {
        UILabel label = m_DayCountLabel.FindLabel("day");
        label.text = string.Format(label.text, _iValue.ToString("N0"));
    }

    private void SetLoginComboBonusValue(int _iValue)
    {
        m_LoginComboBonusLabel.text = string.Format(m_LoginComboBonusLabel.text, _iValue.ToString("N0"));
    }
}
