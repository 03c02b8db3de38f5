/*
 * Drives the gem store window: it requests the gem product list, fills the BuyGemItem tiles and
 * VIP panels from it, and runs a purchase when a tile is clicked. Each server response goes to a
 * callback that subscribes itself just before its request and unsubscribes when it arrives. A
 * purchase flows from OnBuyClick to BuyProductCallback, which refreshes the list and waits for
 * GetProductFinish to update the VIP and gem displays. m_bIsRequestBuy blocks a second order until
 * the first answer arrives, and the shared loading object covers the screen while requests run.
 */
using System;

using Ark;
using UnityEngine;


public class BuyGemWindow : MonoBehaviour
{
    #region [ vip區塊 ]
    /// <summary>
    /// [VIP等級圖示]
    /// </summary>
    [Header("右上的vip提示欄")]
    public VIPInfoMono m_NowVipInfo;

    public VIPInfoMono m_NextVipInfo;
    
    /// <summary>
    /// [當前VP數字]
    /// </summary>
    public UISprite m_UserVpBar;
    
    /// <summary>
    /// [下一VP數字](180301v5.2：改為顯示現在VP / 下一VP)
    /// </summary>
    public UILabel m_VipPointLabel;

    #region [ VIP 優惠 ]

    /// <summary>
    /// VIP優惠文字提示
    /// </summary>
    [Header("頁面左下的vip offer提示")]
    public VIPInfoMono m_VIPSpecOffer;

    #endregion
    #endregion

    #region [ 銀幣池商品 ]

    /// <summary>
    /// 玩家擁有的寶石數
    /// </summary>
    [Header("玩家身上的寶石欄位")]
    public UILabel m_UserGemLabel;

    /// <summary>
    /// 銀幣池銷售物件陣列
    /// </summary>
    [Header("寶石商品項")]
    public BuyGemItem[] m_ItemList;

    [Header("讀取頁(共用)")]
    [SerializeField] GameObject m_LoadingObj;
    #endregion

    #region [ Field ]

    /// <summary>
    /// [720:請求購買是否開啟）
    /// </summary>
    bool m_bIsRequestBuy = false;

    /// <summary>
    /// 有購買過
    /// </summary>
    bool m_bHasBought = false;

    /// <summary>
    /// 背包資訊是否拿到了
    /// </summary>
    bool m_bGetProductList = false;
    #endregion

    #region [ Functions - VIP方法 ]

    /// <summary>
    /// 更新使用者右上方的VIP等級 180311 VIP 進度條
    /// </summary>
    private void UpdateVIPLv(GetProductData vGetProductData, float fVpRate)
    {
        // A missing result leaves all VIP displays unchanged.
        if (vGetProductData == null)
        {
            return;
        }

        // After a level-up the badges take their levels from m_nextVIP, while the offer text below
        // still uses m_nowVIP.
        if (vGetProductData.m_bIsVIPUp)
        {
            m_NowVipInfo.ChangeVIPLv(vGetProductData.m_nextVIP.m_iVIPLv);
            m_NextVipInfo.ChangeVIPLv(vGetProductData.m_nextVIP.m_iVIPNextLv);
        }
        else
        {
            m_NowVipInfo.ChangeVIPLv(vGetProductData.m_nowVIP.m_iVIPLv);
            m_NextVipInfo.ChangeVIPLv(vGetProductData.m_nowVIP.m_iVIPNextLv);
        }

        m_UserVpBar.fillAmount = fVpRate;
        if (m_VIPSpecOffer != null)
        {
            m_VIPSpecOffer.ChangeVIPLv(vGetProductData.m_nowVIP.m_iVIPLv);

            // Traditional Chinese puts a space between the VIP label and the offer text; other
            // languages join them directly.
            string _VipLabelString = MultLang.GetText(MultLangSet.Comm, VIPInfoMono.GetVipLabel(vGetProductData.m_nowVIP.m_iVIPLv)) + (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T ? " " : string.Empty) + MultLang.GetText(MultLangSet.Comm, Txt.BUY_COIN_SPEC_OFFER);

            m_VIPSpecOffer.ChangeVipLabel(_VipLabelString);
        }

        m_VipPointLabel.text = GetVipPointLabelText();
    }
    #endregion

    #region [ Functions - 生命週期 ]

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        // Shows the loading block and starts the product list request. The tiles stay unfilled
        // until ProductListCallback runs.
        SendProductList();

        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OPEN_GEM_STORE, string.Empty, string.Empty);

        // In the fish hunter state the whole gem balance panel, which is the label's parent, is
        // hidden.
        if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
        {
            m_UserGemLabel.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// [移除監聽]
    /// </summary>
    void OnDisable()
    {
        // Removing a handler that was never added is a no-op for C# events, so all three can be
        // removed whatever stage a request has reached.
        BuyCtrl.s_ProductListCallback -= ProductListCallback;
        BuyCtrl.s_BuyProductCallback -= BuyProductCallback;
        GetProductMessage.s_GetProductFinishCallback -= GetProductFinish;
    }

    #endregion

    #region [ Callback Functions ]

    /// <summary>
    /// [背包資訊回點]
    /// </summary>
    void ProductListCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        BuyCtrl.s_ProductListCallback -= ProductListCallback;

        // On a third-party cancel or error, the tiles and VIP panels keep their previous contents.
        if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel ||
            status == Ark.ArkClient.ResultStatus.ThirdPartyError)
        {
            ShowLoadingScreenBlock(false);
            return;
        }
         
        // Fills tiles in order until either the tiles or the products run out. With 6 tiles and 4
        // products, the last 2 tiles keep their earlier data.
        for (int i = 0; i < m_ItemList.Length && i < BuyCtrl.s_GemProductList.Count; ++i)
        {
            m_ItemList[i].SetData(BuyCtrl.s_GemProductList[i], OnBuyClick);
        }
        
        UserData userData = UserData.Instance;
        m_NowVipInfo.ChangeVIPLv(userData.m_VIPInfo.m_iVIPLv);
        m_NextVipInfo.ChangeVIPLv(userData.m_VIPInfo.m_iVIPNextLv);

        //寶石數
        m_UserGemLabel.text = userData.m_dGemNum.ToString("N0");

        //更新VIP進度條 
        m_UserVpBar.fillAmount = userData.m_fVPRate;

        m_VipPointLabel.text = GetVipPointLabelText();

        if (m_VIPSpecOffer != null)
        {
            m_VIPSpecOffer.ChangeVIPLv(userData.m_iVIPLv);

            string _VipLabelString = MultLang.GetText(MultLangSet.Comm, VIPInfoMono.GetVipLabel(userData.m_iVIPLv)) + (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T ? " " : string.Empty) + MultLang.GetText(MultLangSet.Comm, Txt.BUY_COIN_SPEC_OFFER);
            
            m_VIPSpecOffer.ChangeVipLabel(_VipLabelString);
        }

        ShowLoadingScreenBlock(false);
    }


    /// <summary>
    /// [發起購買]
    /// </summary>
    void OnBuyClick(JSON json)
    {
        // Ignores clicks while an order is pending. The flag is cleared in BuyProductCallback, or
        // by the store check below.
        if (m_bIsRequestBuy == true)
        {
            return;
        }

        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLICK_BUY_GEM, string.Empty, string.Empty);
        m_bIsRequestBuy = true;

        string _sPayID = json.ToString("pay_id");
        int _iChoose = 0;

        // Maps the pay ID back to its index in the product list, which is what SendMakeOrder
        // takes. If nothing matches, the index stays 0; if several match, the last one wins.
        for (int i = 0; i < BuyCtrl.s_GemProductList.Count; i++)
        {
            Debug.LogError(BuyCtrl.s_GemProductList[i].ToString());
            if (BuyCtrl.s_GemProductList[i].m_sPayID == _sPayID)
            {
                _iChoose = i;
            }
        }

        // If the store is not initialized, a popup reports it and the pending flag is reset so the
        // player can try again.
        if (BuyCtrl.Instance.IsStoreInited == false)
        {
            PopUpMessageCtrl.ShowStringPopUpMessage(
                PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                Txt.ERROR_CHECK_PAYMENT, Txt.OK,
                null, null);
            ShowLoadingScreenBlock(false);
            m_bIsRequestBuy = false;
            return;
        }

        // Subscribed before the order is sent, so its answer is handled here.
        BuyCtrl.s_BuyProductCallback += BuyProductCallback;

        Debug.Log("iChoose: " + _iChoose, Debug.PrintLevel.all);
        BuyCtrl.Instance.SendMakeOrder(ProductInfo.Type.Gem, _iChoose);
        ShowLoadingScreenBlock(true);
    }

    /// <summary>
    /// [下訂單回調]
    /// </summary>
    void BuyProductCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        BuyCtrl.s_BuyProductCallback -= BuyProductCallback;
        // Subscribing GetProductFinish here lets the VIP and gem displays update when the reward
        // flow reports that it has finished.
        GetProductMessage.s_GetProductFinishCallback += GetProductFinish;
        m_bIsRequestBuy = false;

        if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel ||
            status == Ark.ArkClient.ResultStatus.ThirdPartyError)
        {
            ShowLoadingScreenBlock(false);
            return;
        }

        // Only a non-null result counts as a completed purchase. Rewards are applied and the
        // product list is requested again, which shows the loading block.
        GetProductData _GetProductData = BuyCtrl.Instance.ObtainProductData;
        if (_GetProductData != null)
        {
            //30.Android商店補發獎勵Client端。
            PurchaseManager.PurchaseSuccess(_GetProductData, null);

            ///Refresh list inside
            SendProductList();
            m_bHasBought = true;
        }
    }

    #endregion

    #region [ Functions - inner ]

    /// <summary>
    /// 向伺服器拉取玩家獎勵資訊
    /// </summary>
    void SendProductList()
    {
        ShowLoadingScreenBlock(true);
        m_bGetProductList = false;
        // ProductListCallback unsubscribes itself, so each call here gives one handling of the
        // list response.
        BuyCtrl.s_ProductListCallback += ProductListCallback;
        BuyCtrl.Instance.SendGemProductList();
    }

    /// <summary>
    /// 購買流程完結
    /// </summary>
    void GetProductFinish(bool bVIPUp)
    {
        GetProductMessage.s_GetProductFinishCallback -= GetProductFinish;

        UpdateVIPLv(BuyCtrl.Instance.ObtainProductData, UserData.Instance.m_fVPRate);

        // A VIP level-up triggers a fresh product list request.
        if (bVIPUp == true)
        {
            SendProductList();
        }

        ShowLoadingScreenBlock(false);
        m_UserGemLabel.text = UserData.Instance.m_dGemNum.ToString("N0");

    }

    /// <summary>
    /// 獲得Vip等級提升需求VP文字
    /// </summary>
    string GetVipPointLabelText()
    {
        string vp = UserData.Instance.m_iVPNum.ToString();
        // A negative m_iVPMax falls back to the configured maximum from ArgsCtrl. For example, 350
        // VP with a max of 1000 gives "350 / 1000".
        string Max = UserData.Instance.m_iVPMax < 0 ? ArgsCtrl.Instance.m_iMaxVPPoint.ToString() : UserData.Instance.m_iVPMax.ToString();

        return vp + " / " + Max;
    }

    /// <summary>
    /// [顯示讀取與防護螢幕]
    /// </summary>
    void ShowLoadingScreenBlock(bool bShow)
    {
        // Without an assigned loading object, the call does nothing.
        if (m_LoadingObj != null)
        {
            m_LoadingObj.SetActive(bShow);
        }
    }

    #endregion
}
