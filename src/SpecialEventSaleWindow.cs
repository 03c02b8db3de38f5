/*
 * Start shows the blocking screens, hides the deal view and calls InitUI by name after 0.5 s.
 * ParserData then turns m_JSONData into one SuperDealInfo, filling defaults for missing values.
 * When there is a banner URL, it starts LoadAllPic and reports the popup to BuyCtrl. LoadAllPic
 * loads the banner from the local cache path or the URL, passes it with the deal to SuperDealMsg,
 * and subscribes to its buy clicks. A buy click places an order through BuyCtrl, and
 * BuyProductCallback closes the window. The X button goes through an optional confirm panel.
 */
using System.Collections;
using Ark;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Limited-time offer popup. It builds one offer from m_JSONData, shows its banner, and places the
/// order for the chosen product.
/// </summary>
public class SpecialEventSaleWindow : PopUpMessageBaseData
{
    [SerializeField]
    private Transform m_SuperDealTrans;

    private SuperDealCtrl.SuperDealInfo m_SuperDealInfo;
    /// <summary>
    /// Unix seconds taken when the data is parsed. LoadAllPic passes it to SuperDealMsg with the
    /// deal.
    /// </summary>
    private int m_iReceiveCmdDateTime;

    [SerializeField]
    private Transform m_ConfirmWindow;

    /// <summary>
    /// Reentry guard: true from placing an order until BuyProductCallback runs, so repeated buy
    /// clicks are ignored.
    /// </summary>
    private bool m_bIsBuyProcess;

    private void Start()
    {
        ShowBlackScreenBlock(true);
        ShowLoadingScreenBlock(true);
        m_SuperDealTrans.gameObject.SetActive(false);
        // Invoke looks the method up by its name string, so renaming InitUI would stop the popup
        // from ever parsing.
        Invoke("InitUI",0.5f);
        
    }
    private void InitUI()        
    {
        ParserData(m_JSONData);
    }

    void ParserData(JSON _DataJson)
    {
        // Any exception in parsing is only logged. This method does not close the window on that
        // path, and the loading block stays up.
        try
        {
            // Seconds elapsed since 1970-01-01 by UtcNow, truncated to int.
            m_iReceiveCmdDateTime = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
    
            if (_DataJson == null)
            {
                Debug.LogError("red envelope sale Data error");
                ClickXButton();
                return;
            }
            m_SuperDealInfo = new SuperDealCtrl.SuperDealInfo();
            // The server uses -1 for these values. A left_time of -1 becomes 3600 s, and a
            // left_number of -1 becomes 1. Other values pass through unchanged.
            m_SuperDealInfo.m_fLeftTime = _DataJson.ToFloat("left_time");
            if (m_SuperDealInfo.m_fLeftTime == -1)
                m_SuperDealInfo.m_fLeftTime = 3600f;
            m_SuperDealInfo.m_iLeftNumber = _DataJson.ToInt("left_number");
            if (m_SuperDealInfo.m_iLeftNumber == -1)
                m_SuperDealInfo.m_iLeftNumber = 1;
            JSON[] tmpProductInfo = _DataJson.ToArray<JSON>("product_content");
            // Without layout_type, the layout is 0 when there is exactly one product and 6
            // otherwise, which includes zero products.
            if (_DataJson.fields.ContainsKey("layout_type"))//库存bug做兼容性
            {
                m_SuperDealInfo.m_LayoutType = _DataJson.ToInt("layout_type");
            }
            else
                m_SuperDealInfo.m_LayoutType = tmpProductInfo.Length == 1 ? 0 : 6;
            
            m_SuperDealInfo.m_sBgUrl = _DataJson.ToString("ad_pic_url");
            m_SuperDealInfo.m_ProductInfoAry = new SuperDealCtrl.SDProductInfo[tmpProductInfo.Length];
            m_SuperDealInfo.m_Event = _DataJson.ToString("event");
            // Each product_content entry becomes an SDProductInfo. The amounts come from its
            // nested total_item, and bag items are appended in server order, unsorted here, unlike
            // in SuperDealCtrl.
            for (int i = 0; i < tmpProductInfo.Length; i++)
            {
                JSON totalItem = tmpProductInfo[i].ToJSON("total_item");
                m_SuperDealInfo.m_ProductInfoAry[i] = new SuperDealCtrl.SDProductInfo();
                m_SuperDealInfo.m_ProductInfoAry[i].m_dCoin = totalItem.ToDouble("coin");
                m_SuperDealInfo.m_ProductInfoAry[i].m_dVP = totalItem.ToDouble("vip_point");
                m_SuperDealInfo.m_ProductInfoAry[i].m_dGem = totalItem.ToDouble("gem");
                m_SuperDealInfo.m_ProductInfoAry[i].m_dTicket = totalItem.ToDouble("ticket");
                m_SuperDealInfo.m_ProductInfoAry[i].m_dPrice = tmpProductInfo[i].ToDouble("price");
                m_SuperDealInfo.m_ProductInfoAry[i].m_sFlashSaleID = tmpProductInfo[i].ToString("flash_sale_id");
                m_SuperDealInfo.m_ProductInfoAry[i].m_sProductID = tmpProductInfo[i].ToString("product_id");
                m_SuperDealInfo.m_ProductInfoAry[i].m_PayId = tmpProductInfo[i].ToString("pay_id");
                m_SuperDealInfo.m_ProductInfoAry[i].m_CurrencyId = tmpProductInfo[i].ToString("currency_id");

                JSON[] tmpBagItem = tmpProductInfo[i].ToArray<JSON>("bag_item");
                for (int j = 0; j < tmpBagItem.Length; j++)
                {
                    Items.ItemInfo item = new Items.ItemInfo(tmpBagItem[j].ToString("name"), new Items.ItemInfoDynamic(tmpBagItem[j]));
                    m_SuperDealInfo.m_ProductInfoAry[i].m_ItemInfoAry.Add(item);
                }
            }
            // Without a banner URL, the image is never loaded and the popup is not reported to the
            // server, so the window closes.
            if (!string.IsNullOrEmpty(m_SuperDealInfo.m_sBgUrl))
            {
                StartCoroutine(LoadAllPic());
                // Only the exact string "monopoly_sale" maps to monopoly_sale. Every other event
                // value is reported as Flash_Sale.
                string _event = _DataJson.ToString("event");
                ProductInfo.EventKind _eventKind = ProductInfo.EventKind.Flash_Sale;
                if (_event == "monopoly_sale")
                {
                    _eventKind = ProductInfo.EventKind.monopoly_sale;
                }

                // The popup is reported with the first product's flash sale ID, so an empty
                // product_content array throws here and ends in the catch.
                BuyCtrl.Instance.SendFlashSalePopUp(m_SuperDealInfo.m_ProductInfoAry[0].m_sFlashSaleID, _eventKind, 0);
            }
            else
            {
                ClickXButton();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }
    IEnumerator LoadAllPic()
    {
        // An empty local name means the banner is fetched from its URL directly. Otherwise it is
        // read from the Downloader's ADPic path for that file.
        string _sLocalFileName = DragonCtrl.GetLocalFilename(m_SuperDealInfo.m_sBgUrl);
        string _sFilePath = string.Empty;
        if (string.IsNullOrEmpty(_sLocalFileName))
        {
            _sFilePath = m_SuperDealInfo.m_sBgUrl;
        }
        else
        {
            _sFilePath = Downloader.GetLocalURL(Downloader.FileType.ADPic, _sLocalFileName);
        }
        var _req = UnityWebRequestTexture.GetTexture(_sFilePath);
        yield return _req.Send();
        // Success needs no network error and more than 10 downloaded bytes. For example, a 10-byte
        // reply counts as a failure and closes the window.
        if (!_req.isNetworkError
            &&
            _req.downloadedBytes > 10)
        {
            Texture2D SuperDealTexture = ((DownloadHandlerTexture)_req.downloadHandler).texture;
            m_SuperDealTrans.gameObject.SetActive(true);
            m_SuperDealTrans.GetComponent<SuperDealMsg>().ChangeSuperDealInfo(SuperDealTexture, m_SuperDealInfo, m_iReceiveCmdDateTime);
            // The buy handler is subscribed only after the texture loads, so no order can start
            // before the deal is shown.
            m_SuperDealTrans.GetComponent<SuperDealMsg>().ClickBuyBtn += ClickBuyBtnMakeOrder;
            ShowLoadingScreenBlock(false);
        }
        else
        {
            ClickXButton(null);
        }
    }
    
    private void ClickBuyBtnMakeOrder(int _iBuyBtnIndex)
    {
        if (m_bIsBuyProcess)
        {
            return;
        }
        m_bIsBuyProcess = true;
        ShowLoadingScreenBlock(true);
        
        // The button index picks the product. Enum.Parse needs m_Event to match an EventKind name
        // exactly, with case included.
        SuperDealCtrl.SDProductInfo _SDProductInfo = m_SuperDealInfo.m_ProductInfoAry[_iBuyBtnIndex];
        ProductInfo proInfo = new ProductInfo(_SDProductInfo.m_sFlashSaleID, _SDProductInfo.m_PayId, _SDProductInfo.m_sProductID, (ProductInfo.EventKind)System.Enum.Parse(typeof(ProductInfo.EventKind), m_SuperDealInfo.m_Event), _SDProductInfo.m_CurrencyId, _SDProductInfo.m_dPrice);
        
        // The static BuyCtrl callback is subscribed before the order is sent, so the reply cannot
        // arrive unheard. BuyProductCallback removes it again.
        BuyCtrl.s_BuyProductCallback += BuyProductCallback;
        BuyCtrl.Instance.SendMakeOrder(proInfo, false);
    }

    public void BuyProductCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // The guard is cleared and the static subscription dropped first, so later purchases
        // elsewhere do not reach this window.
        m_bIsBuyProcess = false;
        BuyCtrl.s_BuyProductCallback -= BuyProductCallback;
        // A third-party cancel or error closes the window without recording a purchase.
        if (status == ArkClient.ResultStatus.ThirdPartyCancel
            ||
            status == ArkClient.ResultStatus.ThirdPartyError)
        {
            ShowLoadingScreenBlock(false);
            ClickXButton();
            return;
        }

        // Every other status reaches this point. A purchase is recorded whenever BuyCtrl holds
        // product data.
        GetProductData getProductData = BuyCtrl.Instance.ObtainProductData;
        if (getProductData != null)
        {
            PurchaseManager.PurchaseSuccess(getProductData);
        }

        ShowLoadingScreenBlock(false);
        ClickXButton();
    }

    /// <summary>
    /// The X button does not close directly; it opens the confirm panel. ClickConfirmClose closes
    /// the window, and ClickCancleClose hides the panel again.
    /// </summary>
    public void ClickXBtn()
    {
        ShowConfirmWindow();
    }

    private void ShowConfirmWindow()
    {
        if (m_ConfirmWindow != null)
        {
            m_ConfirmWindow.gameObject.SetActive(true);
        }
        else
        {
            ClickCancleClose();
        }
    }

    public void ClickConfirmClose()
    {
        ClickXButton();
    }

    public void ClickCancleClose()
    {
        if (m_ConfirmWindow != null)
        {
            m_ConfirmWindow.gameObject.SetActive(false);
        }
    }
}
