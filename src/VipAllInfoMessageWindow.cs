/*
 * VIP popup with a VIP info tab and a purchase-discount tab. SetData records whether it was opened
 * from the buy window. For VIP level 1 or below it shows the discount tab and fills its tip icons;
 * higher levels hide that tab and open VIP info. s_ShowCallback gets true on Start and false on
 * close. On close without buying, a resale popup can appear instead of the false call. Buy now
 * opens a flash sale or the buy-coin window, then closes this one.
 */
using System;
using UnityEngine;

public class VipAllInfoMessageWindow : PopUpMessageBaseData
{
    /// <summary>
    /// Static, so it is shared by all instances.
    /// </summary>
    public static Action <bool> s_ShowCallback = null;

    public enum TAB_PAGE
    {
        VIP_INFO,
        PURCHASE_DISCOUNT,
        NONE = 999,
    }

    [SerializeField] GameObject m_VipInfoTabPageGobj;
    [SerializeField] GameObject m_PurchaseDiscountTabBtnGobj;//TabButton
    [SerializeField] GameObject m_PurchaseDiscountTabPageGobj;//Page
    [SerializeField] PurchaseDiscountTabPage m_PurchaseDiscountTabPage;
    [SerializeField] TabButtonManager m_TabButtonManager;

    private bool m_bIsFromBuyWindow;
    private bool m_bClickBuy;

    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        StartSound();
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.VIEW_VIP_SCREEN, string.Empty, string.Empty, false);
        EfficacyControler.SetLobbyBarPanelStatic(true);

        if (s_ShowCallback != null)
        {
            s_ShowCallback(true);
        }
    }

    private void OnDestroy()
    {
        EfficacyControler.SetLobbyBarPanelStatic(false);
        // The resale popup appears only when resale is enabled, nothing was bought here, and the
        // popup came from the buy window. In that case s_ShowCallback is not called.
        if (BuyCtrl.s_ReSaleInfo.enable && !m_bClickBuy && m_bIsFromBuyWindow)
        {
            PopUpResale();
        }
        else if (!m_bClickBuy && s_ShowCallback != null)
        {
            s_ShowCallback(false);
        }
    }


    public override void SetData(JSON _DataJson)
    {
        try
        {
            m_bIsFromBuyWindow = _DataJson.ToBoolean("isfrombuywindow");
            // Only VIP level 1 or below sees the discount tab, and it opens on that tab.
            if (UserData.Instance.m_iVIPLv <= 1)
            {
                m_PurchaseDiscountTabBtnGobj.SetActive(true);
                m_PurchaseDiscountTabPage.Init(_DataJson);
                OnClickTabPage((int)TAB_PAGE.PURCHASE_DISCOUNT);//折扣啟動頁開始
                // Page objects are switched directly, and the tab manager is moved to the same
                // index so the buttons match.
                m_TabButtonManager.GoIndex((int)TAB_PAGE.PURCHASE_DISCOUNT, true, false);
            }
            else
            {
                m_PurchaseDiscountTabBtnGobj.SetActive(false);
                m_TabButtonManager.GoIndex((int)TAB_PAGE.VIP_INFO, true, false);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
    }

    public void Init(bool bIsFromBuyWindow)
    {
        m_bIsFromBuyWindow = bIsFromBuyWindow;
    }

    public void ShowLoadingScreenBlock(bool _bIsShow)
    {
        base.ShowLoadingScreenBlock(_bIsShow);
    }

    public void OnClickTabPage(int _iID)
    {
        // Ids outside VIP_INFO and PURCHASE_DISCOUNT leave both pages unchanged.
        switch (_iID)
        {
            case (int)TAB_PAGE.VIP_INFO:
                m_VipInfoTabPageGobj.SetActive(true);
                m_PurchaseDiscountTabPageGobj.SetActive(false);
                break;
            case (int)TAB_PAGE.PURCHASE_DISCOUNT:
                m_VipInfoTabPageGobj.SetActive(false);
                m_PurchaseDiscountTabPageGobj.SetActive(true);
                break;
        }
    }

    private void PopUpResale()
    {
        FlashSaleInfo FsInfo = BuyCtrl.s_ReSaleInfo;
        GameObject go = PopUpMessageCtrl.ShowFlashSalePopUpMessage(PopUpMessageCtrl.ToolPanelType.FLASH_SALE_MESSAGE, FsInfo, true, false);
        FlashSalePage UIScript = go.GetComponent<FlashSalePage>();

        if (FsInfo != null)
        {
            // Shows total_number when it is positive, otherwise left_number.
            if (FsInfo.total_number > 0)
            {
                UIScript.ResetCanBuyNumber(FsInfo.total_number);
            }
            else
            {
                UIScript.ResetCanBuyNumber(FsInfo.left_number);
            }

            UIScript.ResetCountDownTime(FsInfo.left_time);

            // The layout is set only when the sale has product content.
            if (FsInfo.product_content != null)
            {
                UIScript.Layout = BuyCtrl.GetFlashSaleLayoutType(FsInfo);
            }
        }
        else
        {
            Debug.LogError("[CreateFlashSalePage]  ReSalePageCtrl is null");
        }
    }

    #region OnClickBuyNowButton
    /// <summary>
    /// [ClickBuyNowButton] Click buy now Button
    /// </summary>
    public void ClickBuyNowButton()
    {
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_ON_BUY_COINS_ON_VIP_SCREEN, string.Empty, string.Empty, false);

        bool IsOK = false;
        // A flash sale is tried only from the discount page. If none is shown, the buy-coin window
        // opens in the layout for the screen orientation.
        if (m_PurchaseDiscountTabPageGobj.activeSelf)
        {
            IsOK = BuyCtrl.FlashSalePopUp(true);
        }

        if (IsOK == false)
        {
            if (ScreenCtrl.Instance.IsScreenLandscape)
            {
                PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE, null, true);
            }
            else
            {
                PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE_PORTRAIT, null, true);
            }

        }

        ClickXButton(null);
        // Makes OnDestroy skip both the resale popup and the false callback.
        m_bClickBuy = true;
    }
    #endregion
}
