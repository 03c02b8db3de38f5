/*
 * Pop-up that shows a server-defined sale with a downloaded background picture and buy buttons.
 * Start blocks the screen and calls InitUI half a second later, which parses the popup's ebg JSON
 * into a SuperDealInfo with one product entry per array item. Only after the picture loads is the
 * deal panel shown and its buy event bound; null data, an empty url or a failed download closes
 * the window instead. A buy click builds a ProductInfo, subscribes to BuyCtrl's static callback
 * and sends the order. The callback unsubscribes, records the purchase unless the third-party
 * payment was cancelled or failed, and closes the window.
 */
using UnityEngine;

using System.Collections;
using System;
using System.Collections.Generic;

public class RedEnvelopeSaleWindow : PopUpMessageBaseData {
    [SerializeField]
    private Transform m_SuperDealTrans;

    private SuperDealCtrl.SuperDealInfo m_SuperDealInfo;
    /// <summary>
    /// Unix time in seconds when the data was parsed, passed to the deal panel alongside the
    /// remaining time.
    /// </summary>
    private int m_iReceiveCmdDateTime = 0;
    /// <summary>
    /// Blocks further buy clicks until BuyProductCallback runs for the current order.
    /// </summary>
    private bool m_bIsBuyProcess = false;

    void Start() {
        ShowBlackScreenBlock(true);
        ShowLoadingScreenBlock(true);
        m_SuperDealTrans.gameObject.SetActive(false);
        // Invoke finds InitUI by its name string, so renaming the method stops it from being
        // called.
        Invoke("InitUI", 0.5f);
    }

    void InitUI() {
        ParserData(ebg);
    }

    private void ParserData(JSON _DataJson) {
        try {
            m_iReceiveCmdDateTime = (int)(System.DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;

            if (_DataJson == null) {
                Debug.LogError("red envelope sale Data error");
                ClickXButton();
                return;
            }

            m_SuperDealInfo = new SuperDealCtrl.SuperDealInfo();
            m_SuperDealInfo.m_fLeftTime = _DataJson.ToFloat("left_time");

            // A server value of -1 is replaced: left_time becomes 60 * 60 = 3600, and left_number
            // below becomes 1.
            if (m_SuperDealInfo.m_fLeftTime == -1) {
                m_SuperDealInfo.m_fLeftTime = 60 * 60;
            }

            m_SuperDealInfo.m_iLeftNumber = _DataJson.ToInt("left_number");

            if (m_SuperDealInfo.m_iLeftNumber == -1) {
                m_SuperDealInfo.m_iLeftNumber = 1;
            }

            m_SuperDealInfo.m_LayoutType = _DataJson.ToInt("layout_type");
            m_SuperDealInfo.m_sBgUrl = _DataJson.ToString("ad_pic_url");
            // The product array is sized from product_content. Each entry reads its totals from
            // total_item and its price and ids from the entry itself.
            JSON[] pInProductContentAry = _DataJson.ToArray<JSON>("product_content");
            m_SuperDealInfo.m_ProductInfoAry = new SuperDealCtrl.SDProductInfo[pInProductContentAry.Length];
            m_SuperDealInfo.m_Event = _DataJson.ToString("event");
            for (int i = 0; i < pInProductContentAry.Length; i++) {
                JSON pTotalItem = pInProductContentAry[i].ToJSON("total_item");
                m_SuperDealInfo.m_ProductInfoAry[i] = new SuperDealCtrl.SDProductInfo();
                m_SuperDealInfo.m_ProductInfoAry[i].m_dCoin = pTotalItem.ToDouble("coin");
                m_SuperDealInfo.m_ProductInfoAry[i].m_dVP = pTotalItem.ToDouble("vip_point");
                m_SuperDealInfo.m_ProductInfoAry[i].m_dGem = pTotalItem.ToDouble("gem");
                m_SuperDealInfo.m_ProductInfoAry[i].m_dTicket = pTotalItem.ToDouble("ticket");

                m_SuperDealInfo.m_ProductInfoAry[i].m_dPrice = pInProductContentAry[i].ToDouble("price");
                m_SuperDealInfo.m_ProductInfoAry[i].m_sFlashSaleID = pInProductContentAry[i].ToString("flash_sale_id");
                m_SuperDealInfo.m_ProductInfoAry[i].m_sProductID = pInProductContentAry[i].ToString("product_id");
                m_SuperDealInfo.m_ProductInfoAry[i].m_PayId = pInProductContentAry[i].ToString("pay_id");
                m_SuperDealInfo.m_ProductInfoAry[i].m_CurrencyId = pInProductContentAry[i].ToString("currency_id");

                JSON[] pBagItemAry = pInProductContentAry[i].ToArray<JSON>("bag_item");
                for (int j = 0; j < pBagItemAry.Length; j++)  // ItemID : ItemNumber
                {
                    // Each bag_item element becomes an ItemInfo keyed by its name.
                    Items.ItemInfo sItem = new Items.ItemInfo(pBagItemAry[j].ToString("name"), new Items.ItemInfoDynamic(pBagItemAry[j]));
                    m_SuperDealInfo.m_ProductInfoAry[i].m_ItemInfoAry.Add(sItem);
                }
            }

            // With no picture url the deal cannot be shown, so the popup closes.
            if (!string.IsNullOrEmpty(m_SuperDealInfo.m_sBgUrl)) {
                StartCoroutine(LoadAllPic());
            } else {
                ClickXButton();
            }
        }
        catch (Exception e) {
            // Any exception thrown while parsing is logged and not rethrown.
            Debug.LogError(e.ToString());
        }
    }

    IEnumerator LoadAllPic() {
        // Uses the cached local file when DragonCtrl maps the url to a local name; otherwise the
        // picture is fetched from the url itself.
        string _sLocalFileName = DragonCtrl.GetLocalFilename(m_SuperDealInfo.m_sBgUrl);
        string _sFilePath = string.Empty;

        if (string.IsNullOrEmpty(_sLocalFileName)) {
            _sFilePath = m_SuperDealInfo.m_sBgUrl;
        } else {
            _sFilePath = Downloader.GetLocalURL(Downloader.FileType.ADPic, _sLocalFileName);
        }

        WWW _www = new WWW(_sFilePath);
        yield return _www;

        if (BaseFunc.IsJPG(_www)) {
            Debug.LogError(" super deal download error ");
        }

        // A response of 10 bytes or fewer is handled like an error and closes the window.
        if (string.IsNullOrEmpty(_www.error) && _www.size > 10) {
            Texture2D SuperDealTexture = _www.texture;
            m_SuperDealTrans.gameObject.SetActive(true);
            m_SuperDealTrans.GetComponent<SuperDealMsg>().ChangeSuperDealInfo(SuperDealTexture, m_SuperDealInfo, m_iReceiveCmdDateTime);
            // The buy event is bound only after a successful load, so no purchase can start before
            // the deal is on screen.
            m_SuperDealTrans.GetComponent<SuperDealMsg>().ClickBuyBtn += ClickBuyBtnMakeOrder;
            ShowLoadingScreenBlock(false);
        } else {
            ClickXButton();
            yield break;
        }
    }

    /// <summary>
    /// _iBuyBtnIndex indexes m_ProductInfoAry. Enum.Parse converts the event name by member name
    /// and throws if it is not a member of ProductInfo.EventKind.
    /// </summary>
    private void ClickBuyBtnMakeOrder(int _iBuyBtnIndex) {
        if (m_bIsBuyProcess) {
            return;
        }

        m_bIsBuyProcess = true;
        ShowLoadingScreenBlock(true);
        SuperDealCtrl.SDProductInfo sInfo = m_SuperDealInfo.m_ProductInfoAry[_iBuyBtnIndex];
        ProductInfo sNormalBuyProductInfo = new ProductInfo(sInfo.m_sFlashSaleID, sInfo.m_PayId, sInfo.m_sProductID, (ProductInfo.EventKind)Enum.Parse(typeof(ProductInfo.EventKind), m_SuperDealInfo.m_Event), sInfo.m_CurrencyId, sInfo.m_dPrice);

        // bindfunc
        BuyCtrl.s_BuyProductCallback += BuyProductCallback;

        // makeorder
        BuyCtrl.Instance.SendMakeOrder(sNormalBuyProductInfo);
    }

    /// <summary>
    /// Unsubscribes before anything else so the static event keeps no reference to this window
    /// after one result. The buy lock is released for every status.
    /// </summary>
    public void BuyProductCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData) {
        m_bIsBuyProcess = false;
        // unBindfunc
        BuyCtrl.s_BuyProductCallback -= BuyProductCallback;

        // A cancelled or failed third-party payment only closes the window. Other statuses record
        // the purchase when BuyCtrl holds product data.
        if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel || status == Ark.ArkClient.ResultStatus.ThirdPartyError) {
            ShowLoadingScreenBlock(false);
            ClickXButton();
            return;
        }

        GetProductData pProductData = BuyCtrl.Instance.ObtainProductData;
        if (pProductData != null) {
            PurchaseManager.PurchaseSuccess(pProductData);
        }

        ShowLoadingScreenBlock(false);
        ClickXButton();
    }
}
