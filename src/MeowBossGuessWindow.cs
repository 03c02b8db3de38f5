/*
 * Dialog for entering a guess on one product. ShowUpdateUI fills it from an ItemData and opens it,
 * input changes gate the send button, and the guess button hands the item and the typed text to
 * OnSendGuess. Closing restores the button's enabled state and label colors before hiding.
 */
using System;
using System.Text;
using UnityEngine;

public class MeowBossGuessWindow : MonoBehaviour
{
    public Action<MeowBossCtrl.ItemData, string> OnSendGuess;

    public NGUIWebGLNativeInputField m_InputBox;

    [SerializeField]
    private MultLangBehaviour m_Title;
    [SerializeField]
    private UILabel m_CostValueLabel;
    [SerializeField]
    private UISprite m_ItemIconSprite;
    [SerializeField]
    private UILabel m_IconRewardLabel;
    [SerializeField]
    private UIButton m_Btn;
    [SerializeField]
    private UILabel[] m_BtnLabelAry;


    private MeowBossCtrl.ItemData m_ItemData;
    string m_sTitleOriginalText = string.Empty;

    public void ShowUpdateUI(MeowBossCtrl.ItemData _Data)
    {
        m_ItemData = _Data;
        m_InputBox.value = string.Empty;
        if (m_Btn.isEnabled == true)
        {
            BaseFunc.SetButtonEnble(m_Btn, false);
        }

        // The title label holds a format string with a placeholder for the serial. It is cached on
        // the first show because formatting overwrites the label, and later shows must format from
        // the original.
        if (string.IsNullOrEmpty(m_sTitleOriginalText))
        {
            m_sTitleOriginalText = m_Title.FindLabel("title").text;
        }
        m_Title.FindLabel("title").text = string.Format(m_sTitleOriginalText, m_ItemData.m_BasicData.m_sSn);
        m_ItemIconSprite.spriteName = MeowBossItem.GetIconSpriteName(m_ItemData.m_BasicData.m_iItemIconType);
        // N0 prints whole numbers with group separators, for example 1234567 as 1,234,567 in
        // cultures that use commas.
        m_IconRewardLabel.text = m_ItemData.m_BasicData.m_dCoinReward.ToString("N0");
        m_CostValueLabel.text = m_ItemData.m_BasicData.m_dCoinCost.ToString("N0");
        // Only numeric passwords on event products get the digit-range hint; everything else gets
        // the generic prompt.
        if ((m_ItemData.m_BasicData.m_ItemType == MeowBossCtrl.ItemType.EVENT_PRODUCT) && m_ItemData.m_BasicData.m_iPwType == (int)PasswordType.NUMBER)
        {
            m_InputBox.defaultText = GetTipString(m_ItemData.m_BasicData.m_iPwLength);
        }
        else
        {
            m_InputBox.defaultText = MultLang.GetText(Txt.MEOW_BOSS_ENTER_GUESS_CODE);
        }
        this.gameObject.SetActive(true);

        // LOG
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.MEOW_BOSS_SHOW_GUESS_WINDOW, string.Empty, string.Empty);
    }

    public void OnGuessValueChange()
    {
        // For the CHAR password type, any non-empty text enables the button. For other types the
        // length must equal m_iPwLength: with length 4, 123 keeps it disabled and 1234 enables it.
        // The characters themselves are not checked.
        if (string.IsNullOrEmpty(m_InputBox.value) ||
            (m_ItemData.m_BasicData.m_iPwType != (int)PasswordType.CHAR
            && m_InputBox.value.Length != m_ItemData.m_BasicData.m_iPwLength))
        {
            BaseFunc.SetButtonEnble(m_Btn, false);
        }
        else
        {
            BaseFunc.SetButtonEnble(m_Btn, true);
        }
    }

    private string GetTipString(int _iLength)
    {
        // Appends a range of _iLength zeros and nines, so length 3 adds 000~999 to the tip text.
        string _sSting = MultLang.GetText(Txt.MEOW_BOSS_TIP);
        StringBuilder __sbTip = new StringBuilder();
        for (int i = 0; i < _iLength; i++)
        {
            __sbTip.Append("0");
        }

        __sbTip.Append("~");

        for (int i = 0; i < _iLength; i++)
        {
            __sbTip.Append("9");
        }

        return _sSting + __sbTip.ToString();
    }

    public void Close()
    {
        ResetBtnColor();
        this.gameObject.SetActive(false);
    }

    public void OnClickGuessBtn()
    {
        if (OnSendGuess != null)
        {
            OnSendGuess(m_ItemData, m_InputBox.value);
            // Disabled after sending so the same guess cannot go out twice; it enables again only
            // when the input value changes.
            BaseFunc.SetButtonEnble(m_Btn, false);
        }
    }

    public void OnClickXBtn()
    {
        ResetBtnColor();
        this.gameObject.SetActive(false);
    }

    private void ResetBtnColor()
    {
        if (m_Btn.isEnabled == false)
        {
            BaseFunc.SetButtonEnble(m_Btn, true);
        }

        for (int i = 0; i < m_BtnLabelAry.Length; i++)
        {
            m_BtnLabelAry[i].color = Color.white;
        }
    }
}
