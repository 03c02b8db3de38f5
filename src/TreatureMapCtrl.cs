/*
 * Runs the treasure-map sale. It fetches sale info from the server; the first successful reply
 * only reveals an entry button, and later replies open a TreatureMapWindow with the campaigns. A
 * node click leads either to a free-reward command or to a purchase order. When either finishes,
 * the sale info is fetched again, unless the node was the map's end node, which is greyed out and
 * disabled instead. Three busy flags block repeat requests until their callbacks clear them. When
 * the window is destroyed it calls CheckBtnActive, which either refetches or shows the button
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class TreatureMapCtrl : MonoBehaviour
{
    #region Constant
    #endregion

    #region Var
    /// <summary>
    /// Taken from NetCnct.Instance when this component is constructed, not looked up on each send.
    /// </summary>
    private NetCnct m_NetCnct = NetCnct.Instance;

    /// <summary> 此靜態變數可取得 TreatureMapCtrl 的 instance </summary>
    static TreatureMapCtrl _Instance;
    public TreatureMapBtn m_TreatureBtn = null;
    private TreatureMapWindow m_TreatureWindow = null;
    private bool m_bIsBuyProcess = false;
    /// <summary>
    /// Coin balance from the free-reward reply. It is applied to the top bar and to UserData only
    /// once the reward popup's callback runs.
    /// </summary>
    private double m_dUserAfterCoin = 0;
    private bool m_bIsSendTreatureCmd = false;
    private bool m_bIsSendFreeAwardCmd = false;
    /// <summary>
    /// While true, a successful reply only decides whether the button shows. Cleared on that first
    /// reply and set again by CheckBtnActive after an end-node purchase.
    /// </summary>
    private bool m_bIsLogin = true;
    /// <summary>
    /// Records whether the last completed node was the end node. CheckBtnActive reads it, and every
    /// SendTreasureCmd clears it.
    /// </summary>
    private bool m_bIsEndNodeBuy = false;
    /// <summary>
    /// Node from the latest SendGetOrBuy, read by the reward and purchase callbacks. A new click
    /// before a callback runs replaces it.
    /// </summary>
    private TreatureNode m_ClickNode = null;

    public static TreatureMapCtrl Instance
    {
        get { return _Instance; }
    }
    #endregion

    // AWake
    void Awake()
    {
        _Instance = this;
    }
    // Use this for initialization
    void Start()
    {
        m_bIsLogin = true;
        // Clicking the entry button refetches; because m_bIsLogin is false by then, that reply
        // opens the window.
        TreatureMapBtn.OnTreatureClick += OnBtnClickEvent;
        SendTreasureCmd();
        
    }

    private void OnDestroy()
    {
        TreatureMapBtn.OnTreatureClick -= OnBtnClickEvent;
        // Also removes the purchase handlers, which stay attached while an order is still pending.
        BuyCtrl.s_BuyProductCallback -= BuyProductCallback;
        PurchaseManager.PurchaseEndEvent -= OnPurchaseEnd;
    }

    private void OnBtnClickEvent() 
    {
        SendTreasureCmd();
    }

    /// <summary>
    /// [SendTreasureCmd]  送Treasure命令
    /// </summary>
    public void SendTreasureCmd() 
    {
        // Ignored while a fetch is outstanding; GetTreasureDataCallBack clears the flag.
        if (m_bIsSendTreatureCmd)
        {
            return;
        }

        m_bIsSendTreatureCmd = true;
        m_bIsEndNodeBuy = false;
        JSON _Post_Json = new JSON();
        _Post_Json["pay_type"] = BuyCtrl.Instance.m_sPayType;
        _Post_Json["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer(string.Empty);
        // 送 cmd
        m_NetCnct.SendCmd(CMD.GET_SALE_GAME_INFO, _Post_Json, GetTreasureDataCallBack, CmdData.LEVEL.NOMRAL, 0f);
    }

    private void GetTreasureDataCallBack(string _sArkType, Ark.ArkClient.ResultStatus _ArkStatus, JSON _CmdDataJs, string _ksArkSN, Ark.ArkConnModule _www, JSON extraLocalData)
    {
        JSON _CmdStatusJs = (JSON)_CmdDataJs["status"];
        JSON _DataJson = (JSON)_CmdDataJs["data"];
        // Cleared before the result is checked, so a failed reply still allows a new fetch.
        m_bIsSendTreatureCmd = false;

        // A reply fails if transport did not succeed, the status id is above zero, or there is no
        // data. Failure hides the button and closes any open window.
        if (_ArkStatus != Ark.ArkClient.ResultStatus.SUCCESS || (_CmdStatusJs != null && _CmdStatusJs.ToInt16("id") > 0) || _DataJson == null)
        {
            Ark.ArkDebug.LogError("GetTreasureDataCallBack callback: sArkType=" + _sArkType + " arkStatus=" + _ArkStatus.ToString() + " error=" + _www.error);

            if (m_TreatureBtn != null) 
            {
                m_TreatureBtn.gameObject.SetActive(false);
            }
            if (m_TreatureWindow != null)
            {
                m_TreatureWindow.Close();
            }
            return;
        }

        // The button is created once from the bundle resource and starts hidden; only a reply with
        // campaigns shows it.
        if (m_TreatureBtn == null)
        {
            GameObject _BtnPrefab = BundleCtrl.Instance.GetResObject("MapBtn") as GameObject;
            if (_BtnPrefab != null)
            {
                m_TreatureBtn = Instantiate(_BtnPrefab, this.transform).GetComponent<TreatureMapBtn>();
                if (m_TreatureBtn != null)
                {
                    m_TreatureBtn.gameObject.SetActive(false);
                }
            }
        }

        if (m_bIsLogin)
        {
            m_bIsLogin = false;
            JSON data = _DataJson.ToJSON("treasure_map_sale");
            JSON[] campaign = data.ToArray<JSON>("campaigns");
            // The button appears only if the reply holds at least one campaign.
            if (campaign.Length > 0 && m_TreatureBtn != null)
            {
                m_TreatureBtn.gameObject.SetActive(true);
            }
            return;
        }
        else 
        {
            SetTreasureData(_DataJson);
        }
    }

    private void SetTreasureData(JSON Data) 
    {
        JSON data = Data.ToJSON("treasure_map_sale");
        JSON[] campaign = data.ToArray<JSON>("campaigns");
        // With no campaigns there is nothing to show, so the button is hidden and no window opens.
        if (campaign.Length  <=0) 
        {
            Debug.LogError("沒有活動");
            m_TreatureBtn.gameObject.SetActive(false);
            return;
        }

        // The window gets every campaign but lays out only the first. The button hides while the
        // window is open, and only the first campaign is reported as shown.
        m_TreatureWindow = PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.TREASURE_MAP, null, true, false).GetComponent<TreatureMapWindow>();
        m_TreatureWindow.Init(campaign);
        m_TreatureBtn.gameObject.SetActive(false);
        SetLog(campaign[0]);
    }

    /// <summary>
    /// [SendGetOrBuyTreasure]  送購買命令
    /// </summary>
    public void SendGetOrBuy(TreatureNode node) 
    {
        m_ClickNode = node;
        // Free nodes claim a reward by command; the rest go through the store order flow.
        if (node.Free)
        {
            SendFreeAwardCmd(node);
        }
        else 
        {
            ClickBuyBtnMakeOrder(node);
        }        
    }

    private void SendFreeAwardCmd(TreatureNode node) 
    {
        if (m_bIsSendFreeAwardCmd)
        {
            return;
        }

        // Stays set until GetTreasureMapRewardCallBack, so double clicks send one command.
        m_bIsSendFreeAwardCmd = true;
        if (m_TreatureWindow != null) 
        {
            m_TreatureWindow.ShowLoadingScreenBlock(true);
        }

        JSON Data = new JSON();
        Data["campaign_id"] = node.campaign_id;
        Data["map_id"] = node.map_id;
        Data["stage_id"] = node.stage_id;

        m_NetCnct.SendCmd(CMD.TAKE_TREASURE_MAP_REWARD, Data, GetTreasureMapRewardCallBack, CmdData.LEVEL.NOMRAL, 0f);
    }

    private void GetTreasureMapRewardCallBack(string _sArkType, Ark.ArkClient.ResultStatus _ArkStatus, JSON _CmdDataJs, string _ksArkSN, Ark.ArkConnModule _www, JSON extraLocalData)
    {
        // Cleared first so even a failed reply allows another claim.
        m_bIsSendFreeAwardCmd = false;
        JSON _CmdStatusJs = (JSON)_CmdDataJs["status"];
        JSON _DataJson = (JSON)_CmdDataJs["data"];

        if (_ArkStatus != Ark.ArkClient.ResultStatus.SUCCESS || (_CmdStatusJs != null && _CmdStatusJs.ToInt16("id") > 0) || _DataJson == null)
        {
            Ark.ArkDebug.LogError("GetTreasureMapRewardCallBack callback: sArkType=" + _sArkType + " arkStatus=" + _ArkStatus.ToString() + " error=" + _www.error);
            // On failure the window closes; Close also hides its loading block.
            if (m_TreatureWindow != null)
            {
                m_TreatureWindow.Close();
            }
            return;
        }
        if (m_TreatureWindow != null)
        {
            m_TreatureWindow.ShowLoadingScreenBlock(false);
        }

        var userInfoJs = (JSON)_DataJson["after_user_info"];
        // Stored now but applied in GetAwardCoinCallBack, after the popup has shown the node's
        // coin amount.
        m_dUserAfterCoin = userInfoJs.ToDouble("coin");

        RewardMessageCtrl.Instance.PopupCoinRewardMessage(m_ClickNode.coin, BonusAwardTranslation(), string.Empty, GetAwardCoinCallBack);
    }

    private void GetAwardCoinCallBack() 
    {
        MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBank(m_dUserAfterCoin, true);
        UserData.Instance.m_dCoinNum = m_dUserAfterCoin;
        // A non-end node refetches, and the reply goes through SetTreasureData with the updated
        // campaign.
        m_bIsEndNodeBuy = m_ClickNode.isEndNode;
        if (!m_ClickNode.isEndNode)
        {
            SendTreasureCmd();
        }
        else 
        {
            // The end node is marked done, greyed and given no collider, so it cannot be clicked
            // again.
            m_ClickNode.OK.SetActive(true);
            m_ClickNode.CurrentTag.SetActive(false);
            m_ClickNode.BuyBtn.color = Color.gray;
            m_ClickNode.CollectBtn.color = Color.gray;
            m_ClickNode.BuyPriceLabel.color = Color.gray;
            m_ClickNode.CollectLabel.color = Color.gray;
            m_ClickNode.Collider.enabled = false;
        }
     }

    private void ClickBuyBtnMakeOrder(TreatureNode node)
    {
        // Blocks a second order until BuyProductCallback clears the flag.
        if (m_bIsBuyProcess)
        {
            return;
        }
        m_bIsBuyProcess = true;

        ProductInfo Product = node.Product;
        JSON j = new JSON();
        j["stage_id"] = node.stage_id;
        j["map_id"] = node.map_id;
        j["campaign_id"] = node.campaign_id;
        // Attaches the node's stage, map and campaign ids to the product, so the order carries the
        // map-sale context.
        Product.m_TreatureMapSale = j;

        if (m_TreatureWindow != null)
        {
            m_TreatureWindow.ShowLoadingScreenBlock(true);
        }

        // Both handlers are attached per order, and each detaches itself when it runs.
        PurchaseManager.PurchaseEndEvent += OnPurchaseEnd;
        // 給予buy callback
        BuyCtrl.s_BuyProductCallback += BuyProductCallback;
        // 送出 BuyProduct cmd
        BuyCtrl.Instance.SendMakeOrder(Product, false);
    }

    /// <summary>
    /// BuyProductCallback:  购买的回调
    /// </summary>
    /// <param name="_sArkType">ARK Type</param>
    /// <param name="_ArkStatus">_ArkStatus</param>
    public void BuyProductCallback(string _sArkType, Ark.ArkClient.ResultStatus _ArkStatus, JSON _CmdDataJs, string _ksArkSN, Ark.ArkConnModule _www, JSON extraLocalData)
    {
        m_bIsBuyProcess = false;
        BuyCtrl.s_BuyProductCallback -= BuyProductCallback;

        // A store cancel or error closes the window and stops. Any other status hands the product
        // data to PurchaseManager.
        if (_ArkStatus == Ark.ArkClient.ResultStatus.ThirdPartyCancel || _ArkStatus == Ark.ArkClient.ResultStatus.ThirdPartyError)
        {
            if (m_TreatureWindow != null)
            {
                m_TreatureWindow.Close();
            }
            return;
        }

        GetProductData _GetData = BuyCtrl.Instance.ObtainProductData;
        if (_GetData != null)
        {
            // Completion then continues in OnPurchaseEnd when PurchaseEndEvent is raised.
            PurchaseManager.PurchaseSuccess(_GetData, null);
        }
    }

    /// <summary>
    /// 購買成功 Event
    /// </summary>
    /// <param name="o"></param>
    /// <param name="e"></param>
    private void OnPurchaseEnd(object o, EventArgs e)
    {
        PurchaseManager.PurchaseEndEvent -= OnPurchaseEnd;
        // Same end-node rule as the free-reward path. Here the loading block is also hidden,
        // because no reward popup follows.
        m_bIsEndNodeBuy = m_ClickNode.isEndNode;
        if (!m_ClickNode.isEndNode)
        {
            SendTreasureCmd();
        }
        else 
        {
            if (m_TreatureWindow != null)
            {
                m_TreatureWindow.ShowLoadingScreenBlock(false);
            }
            m_ClickNode.OK.SetActive(true);
            m_ClickNode.CurrentTag.SetActive(false);
            m_ClickNode.BuyBtn.color = Color.gray;
            m_ClickNode.CollectBtn.color = Color.gray;
            m_ClickNode.BuyPriceLabel.color = Color.gray;
            m_ClickNode.CollectLabel.color = Color.gray;
            m_ClickNode.Collider.enabled = false;
        }
    }

    private string BonusAwardTranslation() 
    {
        // Title for the reward popup in the current language. Any language without a case gets the
        // English default.
        string TransaslationName = "Bonus Award";

        switch (LanguageCtrl.Instance._LanguageType)
        {
            default:
                TransaslationName = "Bonus Award";
                break;
            case LanguageCtrl.LanguageType.CHINESE_T:
                TransaslationName = "額外獎勵";
                break;
            case LanguageCtrl.LanguageType.CHINESE_S:
                TransaslationName = "额外奖励";
                break;
            case LanguageCtrl.LanguageType.JP:
                TransaslationName = "おまけボーナス";
                break;
            case LanguageCtrl.LanguageType.TH:
                TransaslationName = "รางวัลเพิ่มเติม";
                break;
        }

        return TransaslationName;
    }

    private void SetLog(JSON data) 
    {
        // Reports which campaign and map were shown. No callback is passed, so the reply is
        // ignored.
        string map_id = data.ToString("map_id");
        string campaign_id = data.ToString("campaign_id");
        
        JSON treasure_map_sale = new JSON();
        treasure_map_sale["campaign_id"] = campaign_id;
        treasure_map_sale["map_id"] = map_id;

        JSON logInfoJson = new JSON();
        logInfoJson["treasure_map_sale"] = treasure_map_sale;
        NetCnct.Instance.SendCmd(CMD.SALE_GAME_POP_UP, logInfoJson, null, CmdData.LEVEL.NOMRAL, 0f);
    }

    public void CheckBtnActive() 
    {
        // After an end-node purchase, m_bIsLogin is set again, so the refetch only decides whether
        // the button comes back instead of reopening the window.
        if (m_bIsEndNodeBuy)
        {
            m_bIsLogin = true;
            SendTreasureCmd();
        }
        else
        {
            m_TreatureBtn.gameObject.SetActive(true);
        }
    }
}
