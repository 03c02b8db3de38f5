/*
 * A popup that buys a coin product named in incoming JSON. InitUI places the order while a loading
 * block is shown. The purchase callback, subscribed only while the popup is enabled, closes the
 * popup with is_buy set to the result.
 */
using UnityEngine;

// 活動 -  FB推廣(送幣)
public class BuyCoinFromFBFrame : PopUpMessageBase
{
    /// <summary> 設定視窗狀態 </summary>
    public static event PopupStatusCallback s_OnPopupStatusCallback;

    /// <summary>
    /// Orders the first coin product whose ID matches product_id, passing its list index to
    /// SendMakeOrder; if nothing matches, no order is placed.
    /// </summary>
    public void InitUI(JSON jsonJS)
    {
        if (jsonJS == null)
        {
            Debug.LogError("InitUI jsonJS == null");
            return;
        }

        string sProductID = jsonJS.ToString("product_id");
        Debug.LogError("BuyCtrl.s_CoinProductList.Count: " + BuyCtrl.s_CoinProductList.Count);
        for (int i = 0; i < BuyCtrl.s_CoinProductList.Count; i++)
        {
            Debug.LogError("sProductID: " + sProductID + ", BuyCtrl.s_CoinProductList[i].m_sProductID: " + BuyCtrl.s_CoinProductList[i].m_sProductID);
            if (sProductID == BuyCtrl.s_CoinProductList[i].m_sProductID)
            {
                BuyCtrl.Instance.SendMakeOrder(ProductInfo.Type.Coin, i, false);
                break;
            }
        }
    }

    /// <summary>
    /// Starts with the loading block shown and the black block hidden; OnBuyItemComplete swaps them
    /// on success.
    /// </summary>
    void Start()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(false);
        ShowLoadingScreenBlock(true);
        StartSound();
    }

    /// <summary>
    /// Any status other than SUCCESS closes the popup at once with is_buy false. On success, the
    /// purchase is recorded when product data exists, the product list is requested again, and the
    /// popup closes with is_buy true.
    /// </summary>
    private void OnBuyItemComplete(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        if (status != Ark.ArkClient.ResultStatus.SUCCESS)
        {
            Debug.LogError("BuyCoinFromFBFrame OnBuyItemComplete: arkType=" + sArkType + " arkStatus=" + status.ToString());

            JSON js = new JSON();
            js["is_buy"] = false;

            ClickXButton(js);
            return;
        }

        Debug.LogError("BuyCoinFromFBFrame OnBuyItemComplete: arkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);

        ShowBlackScreenBlock(true);
        ShowLoadingScreenBlock(false);

        GetProductData vProductData = BuyCtrl.Instance.ObtainProductData;
        if (null != vProductData)
        {
            PurchaseManager.PurchaseSuccess(vProductData);
        }

        BuyCtrl.Instance.SendProductList();

        JSON json = new JSON();
        json["is_buy"] = true;

        ClickXButton(json);
    }

    private void OnEnable()
    {
        BuyCtrl.s_BuyProductCallback += OnBuyItemComplete;
    }

    /// <summary>
    /// Unsubscribing keeps a disabled popup from handling later purchases.
    /// </summary>
    private void OnDisable()
    {
        BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
    }    
}
