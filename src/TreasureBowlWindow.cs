/*
 * Popup that shows the treasure-bowl accumulated reward, rolls the coin figure up to the current
 * total, and offers a buy button that opens the coin purchase panel. Root must be called after the
 * popup is created, because it binds TreasureBowlCtrl.Instance. When destroyed, the popup returns
 * control to the lobby through Finish and, if it was opened after a purchase, advances the
 * purchase flow.
 */
using UnityEngine;
using System.Collections;
public class TreasureBowlWindow : PopUpMessageBase
{
    #region Variable

    public Transform m_DefaultBackgroundTF;
    public UITexture m_BackgroundUITexture;
    public UILabel m_CoinLabel;
    public UILabel m_RewardRateLabel;
    public UILabel m_MinimumQualifyPriceLabel;
    public UILabel m_BtnLabel;
    public TweenScale m_CoinLabelTS;
    public TweenColor m_CoinLabelTC;

    public NumberAnimationCurve m_CoinRollAnimation;

    private double m_dFromValue = -1;

    private TreasureBowlCtrl m_Ctrl;
    private bool m_isAfterBuyCoin;


	private TreasureBowlCtrl.TreasureBowlLog m_Log;
    #endregion

    #region Function

    /// <summary>
    /// 起動
    /// </summary>
    public void Root()
    {
        // Records on the work-order controller that the bowl has been shown.
        WorkOrderCtrl.Instance.m_isShowTreasureBowlBefore = true;
        SortPanelDepth();
        InitUI();
        InitData();
    }

	/// <summary>
	/// 初始化資料
	/// </summary>
	private void InitData()
	{

		LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.VIEW_POP_UP_TREASURE_BOWL_SCREEN, string.Empty, string.Empty, false);

	}

    /// <summary>
    /// 初始化UI
    /// </summary>
    private void InitUI()
    {
        m_Ctrl = TreasureBowlCtrl.Instance;
        m_isAfterBuyCoin = m_Ctrl.IsCallAfterBuying;
        // Consumes the shared flag so that the next opening is not treated as coming after a
        // purchase.
        m_Ctrl.IsCallAfterBuying = false;

        // After a purchase the roll starts at the total minus the latest reward. For example, a
        // total of 1500 with a latest reward of 500 shows 1,000 and then rolls to 1,500. Otherwise
        // it starts at the total, and no roll happens.
        m_dFromValue = m_isAfterBuyCoin ? m_Ctrl.dAccumulateReward - m_Ctrl.dLastestReward : m_Ctrl.dAccumulateReward;
        m_CoinLabel.text = m_dFromValue.ToString("N0");

        MultLang.SetLabel(m_BtnLabel, m_Ctrl.sBtnText);

        if(m_Ctrl.m_Data.m_BackgroundPic != null)
        {
            m_BackgroundUITexture.mainTexture = m_Ctrl.BackgroundPic;
            m_DefaultBackgroundTF.gameObject.SetActive(false);
        }
        else
        {
            // Without a background image the popup closes at once and hands control back to the
            // lobby.
            base.ClickXButton(null);
            m_Ctrl.Finish();
        }

        StartSound();

        StartCoroutine(RollTheCoin());
    }

	/// <summary>
	/// 滾動金錢數字
	/// </summary>
	/// <returns>The the coin.</returns>
	private IEnumerator RollTheCoin()
    {
        // Waits half a second before the roll starts.
        yield return new WaitForSeconds(0.5f);
        
        //如果金額相同時就不需要跳動動畫
        if (m_dFromValue != m_Ctrl.dAccumulateReward)
        {
            m_CoinRollAnimation.m_dForm = m_dFromValue;
            m_CoinRollAnimation.m_dTo = m_Ctrl.dAccumulateReward;
            m_CoinRollAnimation.Play(true);
            m_CoinLabelTS.enabled = true;
            m_CoinLabelTC.enabled = true;
        }
    }

	/// <summary>
	/// Clicks the buy button.
	/// </summary>
	public void ClickBuyBtn()
	{
		LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLICK_BUY_POP_UP_TREASURE_BOWL_SCREEN, string.Empty, string.Empty, false);
        // The popup closes before the purchase panel opens. taco_call is false.
        base.ClickXButton(null);

        //利用tacoCall參數来判断是否需要開啟詢問窗
        JSON _JSON = new JSON();
        _JSON["taco_call"] = false;

        // Screen orientation picks the landscape or portrait variant of the purchase panel.
        if (ScreenCtrl.Instance.IsScreenLandscape)
        {
            PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE, _JSON, true);
        }
        else
        {
            PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE_PORTRAIT, _JSON, true);
        }
	}

	/// <summary>
	/// Clicks the x button.
	/// </summary>
	public override void ClickXButton(JSON _PopupStatus)
    {
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLOSE_POP_UP_TREASURE_BOWL_SCREEN, string.Empty, string.Empty, false);
        base.ClickXButton(null);
    }

	/// <summary>
	/// 關閉時回傳通知
	/// </summary>
	private void OnDestroy()
	{
        // m_Ctrl is assigned in InitUI, so Root must have run before this object is destroyed.
        m_Ctrl.Finish();

        // 如果購買韭菜成功後回呼過來的 就需要執行下一步
        if (m_isAfterBuyCoin)
		{
			PurchaseManager.GoNextState();
		}
	}
    #endregion
}
