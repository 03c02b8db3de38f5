/*
 * Drives a Unity popup for making a product. ShowAndUpdateUI stores the item data, generates a
 * fresh eight-character password, resets the quantity to 1 and shows the window. Edits to the
 * input field go through OnValueChange, which normalizes the text, clamps it to the item's maximum
 * unit count, refreshes the total reward and cost labels, replays tweens and enables confirm only
 * for a nonzero amount. Confirming hands the unit cost, unit reward, quantity and password to the
 * OnMakeProductConfirm subscriber, so m_Data must be set by ShowAndUpdateUI first.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

public class MeowBossMakeProductWindow : MonoBehaviour
{
    /// <summary>
    /// Invoked with unit gem cost, unit coin reward, quantity and the displayed password, in that
    /// order.
    /// </summary>
    public Action<double, double, int, string> OnMakeProductConfirm;

    [SerializeField] UILabel m_Lable;
    [SerializeField] UILabel m_PwLabel;
    [SerializeField] NGUIWebGLNativeInputField m_ValueInputBox;
    [SerializeField] UILabel m_ValueLabel;
    [SerializeField] UILabel m_ItemRewardLabel;
    [SerializeField] UILabel m_GemCostValueLabel;
    [SerializeField] UIWidgetGrid m_UIWidgetGrid;
    [SerializeField] UITweener[] m_ValueChangeTweenAry;
    [SerializeField] UIButton m_ConfirmBtn;
    /// <summary>
    /// Assigned only in ShowAndUpdateUI; OnValueChange and ClickConfirmBtn dereference its fields.
    /// </summary>
    MeowBossCtrl.MakeItemInfoData m_Data;
    string m_sPW = string.Empty;
    int m_iValue = 1;

    public MeowBossMakeProductWindow()
    {
        
    }

    public void ShowAndUpdateUI(MeowBossCtrl.MakeItemInfoData _Data)
    {
        m_Data = _Data;

        UpdateUI();

        gameObject.SetActive(true);

        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.MEOW_BOSS_SHOW_CREATE_ITEM_WINDOW, string.Empty, string.Empty, true);
    }

    private void UpdateUI()
    {
        UpdatePassword();

        // -- create n value
        m_iValue = 1;
        m_ValueInputBox.value = m_iValue.ToString();
    }

    public void OnValueChange(string _sValue)
    {
        Debug.Log($"change {_sValue}", Debug.PrintLevel.all);

        // An emptied field counts as 0, which leaves confirm disabled below, while a typed "0" is
        // bumped to 1.
        if (string.IsNullOrEmpty(_sValue))
        {
            _sValue = "0";
        }
        else if (_sValue == "0")
        {
            m_ValueInputBox.value = "1";
            m_ValueLabel.text = "1";
            _sValue = "1";
        }

        // 轉數值
        m_iValue = Convert.ToInt32(_sValue);
        // 轉字串
        string _sFinalValue = m_iValue.ToString();

        // 畫面
        m_ValueInputBox.value = _sFinalValue;
        m_ValueLabel.text = _sFinalValue;
        _sValue = _sFinalValue;

        // 達到上限
        if (m_iValue > m_Data.m_iMaxUnit)
        {
            m_iValue = m_Data.m_iMaxUnit;
            m_ValueInputBox.value = m_Data.m_iMaxUnit.ToString();
            m_ValueLabel.text = m_Data.m_iMaxUnit.ToString();
            _sValue = m_Data.m_iMaxUnit.ToString();
        }
        else if (m_iValue < 0)
        {
            m_iValue = 1;
            m_ValueInputBox.value = "1";
            m_ValueLabel.text = "1";
            _sValue = "1";
        }

        // Totals are quantity times unit value with group separators, e.g. 3 × 1500 prints "4,500"
        // under an English culture.
        m_ItemRewardLabel.text = (m_iValue * m_Data.m_dUnitCoinReward).ToString("N0");
        m_GemCostValueLabel.text = (m_iValue * m_Data.m_dUnitGemCost).ToString("N0");

        // tween
        for (int i = 0; i < m_ValueChangeTweenAry.Length; i++)
        {
            m_ValueChangeTweenAry[i].Reset();
            m_ValueChangeTweenAry[i].PlayForward();
        }

        // 不能都是0
        if (_sValue == "0")
        {
            m_ConfirmBtn.isEnabled = false;
        }
        else
        {
            m_ConfirmBtn.isEnabled = true;
        }

        // 處理 尺寸
        m_UIWidgetGrid.InitSize();
    }

    public void UpdatePassword()
    {
        m_sPW = CreatePassword();
        m_PwLabel.text = m_sPW;
    }

    private string CreatePassword()
    {
        string characters = "QWERTYUPLKJHGFDSAZXCVBNM23456789";
        int length = 8;
        char[] password = new char[length];
        byte[] randomBytes = new byte[length];
        using (RNGCryptoServiceProvider random = new RNGCryptoServiceProvider())
        {
            random.GetBytes(randomBytes);
        }

        for (int i = 0; i < length; i++)
        {
            // The 256 byte values divide evenly over the 32 characters, so each character is
            // equally likely.
            password[i] = characters[randomBytes[i] % characters.Length];
        }

        string randomPassword = new string(password);
        return randomPassword;
    }

    public void ClickConfirmBtn()
    {
        if (OnMakeProductConfirm != null)
        {
            // Sends the per-unit figures, not the totals shown in the labels.
            OnMakeProductConfirm(m_Data.m_dUnitGemCost, m_Data.m_dUnitCoinReward, m_iValue, m_sPW);
        }
    }

    public void CloseWindow()
    {
        gameObject.SetActive(false);
    }

    public void ClickXBtn()
    {
        gameObject.SetActive(false);
    }
}
