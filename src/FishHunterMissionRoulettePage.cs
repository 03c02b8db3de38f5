/*
 * Runs a paid roulette popup whose UI stays hidden behind a loading block until InitUI, after
 * SetProductInfo and SetRouletteMultiplier have filled in the prize and slot values. A button
 * click places an order, and the purchase callback reads the winning slot from the server reply,
 * passes it to the roulette and starts the spin. Roulette events then update the live multiplier
 * label while spinning and, when the wheel stops, start a timed result sequence. That sequence
 * animates the item count times the hit multiplier and swaps the buy button for a collect button.
 * Closing plays the scale tween in reverse before the base close, and the item icons created along
 * the way are destroyed on close or destroy.
 */
using System.Collections;
using System.Collections.Generic;
using Ark;
using ValriZo;
using Items;
using UnityEngine;

public class FishHunterMissionRoulettePage : PopUpMessageBase
{
    #region Params

    [SerializeField]
    private TweenScale m_UIRootTweener;

    [SerializeField]
    private UnequalAngleRoulette m_roulette;

    [SerializeField]
    private GameObject[] m_hitObjs;

    [SerializeField]
    private Animator m_animator;

    [SerializeField]
    private AnimationClip m_countClip;

    [SerializeField]
    private UILabel m_VPLabel;

    [SerializeField]
    private UILabel m_itemCountLabel;

    [SerializeField]
    private NumberAnimationCurve m_finalItemCount;

    [SerializeField]
    private float m_iNumAnimTime = 2.0f;

    [SerializeField]
    private UILabel[] m_multiplierLabels;

    [SerializeField]
    private UILabel m_currentMultiplierLabel;

    [SerializeField]
    private float m_fPlayHitObjTime = 2.0f;

    /// <summary>
    /// Per-slot multipliers from SetRouletteMultiplier, read by arrow index while spinning and by
    /// award index for the final count, so they must be set before any spin.
    /// </summary>
    private int[] m_multiplierAry;

    /// <summary>
    /// Winning slot parsed from the purchase reply; -1 means none or out of range, which makes the
    /// purchase handler show an error popup and close instead of spinning.
    /// </summary>
    private int m_iAwardIndex = -1;
    /// <summary>
    /// Base amount multiplied at the result; SetProductInfo overwrites it for each item, so with
    /// several items the last item's amount is the one used.
    /// </summary>
    private int m_iItemCount = 20;

    [SerializeField]
    private Transform m_iconRoot;
    /// <summary>
    /// Holds both the product preview icons and the obtained-item icons so ClickXButton and
    /// OnDestroy can destroy them together.
    /// </summary>
    private List<GameObject> m_instantiatedIcons = new List<GameObject>();

    [SerializeField]
    private Transform m_getIconRoot;

    [SerializeField]
    private GameObject m_button;

    [SerializeField]
    private GameObject m_buttonBase;

    [SerializeField]
    private GameObject m_buttonGet;

    [SerializeField]
    private UILabel m_currencyLabel;

    [SerializeField]
    private UILabel m_priceLabel;

    [SerializeField]
    private GameObject m_GetLabelRoot;

    [SerializeField]
    private UIButton m_XButton;

    [SerializeField]
    private AudioCtrlManager m_AudioCtrlManager;

    /// <summary>
    /// Set when an order goes out so further clicks cannot place another order; it is cleared again
    /// only on a third-party cancel or error.
    /// </summary>
    private bool m_bIsBuying;
    /// <summary>
    /// Once true, the shared button closes the page instead of buying.
    /// </summary>
    private bool m_bIsSpinFinished;
    private ProductInfo m_productInfo;

    private GetProductData m_getProductData;
    private int m_ifinalItemCount;

    #endregion

    #region Unity Methods

    /// <summary>
    /// Subscribing here ensures arrow and finish events reach this page for the first spin; the UI
    /// stays hidden behind the loading block until InitUI.
    /// </summary>
    private void Awake()
    {
        if (m_roulette != null)
        {
            m_roulette.OnArrowIndexChange += ChangeArrowIndex;
            m_roulette.OnSpinFinish += SpinFinish;
        }
        StartCoroutine(DelayInit());

        SortPanelDepth();
        ShowUIRoot(false);
        ShowLoadingScreenBlock(true);
    }

    private IEnumerator DelayInit()
    {
        // 延時一幀確保元件都init完畢
        yield return new WaitForEndOfFrame();
        if (m_hitObjs != null)
        {
            for (int i = 0; i < m_hitObjs.Length; ++i)
            {
                m_hitObjs[i].SetActive(false);
            }
        }
        ToInitModule();
    }

    /// <summary>
    /// Tells BuyCtrl about the obtained data, which is null after a failed purchase or none at all,
    /// and drops the purchase callback in case the page goes away while an order is pending.
    /// </summary>
    private void OnDestroy()
    {
        BuyCtrl.Instance.OnCloseRoulettePage(m_getProductData);
        BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;

        if (m_roulette != null)
        {
            m_roulette.OnArrowIndexChange -= ChangeArrowIndex;
            m_roulette.OnSpinFinish -= SpinFinish;
        }

        // Icons are normally destroyed already by ClickXButton, so any still alive here are logged
        // as errors before being destroyed.
        if (m_instantiatedIcons != null && m_instantiatedIcons.Count > 0)
        {
            for(int i = 0; i < m_instantiatedIcons.Count; ++i)
            {
                if(m_instantiatedIcons[i] != null)
                {
                    Debug.LogError("[MissionRoulettePage Error] Item Icon " + m_instantiatedIcons[i] + " is not null");
                    Destroy(m_instantiatedIcons[i]);
                }
            }
        }
        m_instantiatedIcons.Clear();
    }

    #endregion

    #region Public

    public void SetProductInfo(ProductInfo _productInfo)
    {
        if (_productInfo != null)
        {
            m_productInfo = _productInfo;

            // Each product item gets a preview icon at 0.7 scale under m_iconRoot with clicks
            // disabled.
            GameObject icon = BundleCtrl.Instance.GetResObject("Item") as GameObject;
            List<ItemInfo> items = m_productInfo.m_ItemDataList;
            if (icon != null && items != null && items.Count > 0)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (m_iconRoot != null)
                    {
                        ItemInfo tempInfo = items[i];
                        ItemObjCtrl itemObjCtrl = Instantiate(icon).GetComponent<ItemObjCtrl>();
                        itemObjCtrl.transform.parent = m_iconRoot;
                        itemObjCtrl.transform.localScale = Vector3.one * 0.7f;
                        itemObjCtrl.transform.localPosition = Vector3.zero;
                        itemObjCtrl.SetItem(tempInfo.m_StaticData, tempInfo.m_DynamicData, 
                            ItemObjCtrl.ClickEvent.DoNothing);
                        m_iItemCount = tempInfo.m_DynamicData.Amount;
                        m_itemCountLabel.text = m_iItemCount.ToString();
                        m_instantiatedIcons.Add(itemObjCtrl.gameObject);
                    }
                    else
                    {
                        Debug.LogError("[MissionRoulettePage Error] Item Icon Root is null!");
                    }
                }
            }

            // 設定VP數值
            m_VPLabel.text = "VP" + m_productInfo.m_iTotalVP;

            // 設定購買按鈕貨幣、價格
            string price;
            // The local price is shown only when the local currency is RMB; otherwise the default
            // currency and price are used, and that same price string goes into the popup log
            // event.
            if (!string.IsNullOrEmpty(m_productInfo.m_sLocalCurrencyName) && m_productInfo.m_sLocalCurrencyName == "RMB")
            {
                m_currencyLabel.text = m_productInfo.m_sLocalCurrencyName;
                price = m_productInfo.m_dLocalPrice.ToString();
                m_priceLabel.text = price;
            }
            else
            {
                m_currencyLabel.text = m_productInfo.m_sCurrencyName;
                price = m_productInfo.m_dPrice.ToString();
                m_priceLabel.text = price;
            }

            // 發送LogServer
            BuyCtrl.Instance.SendFlashSalePopUp(_productInfo.m_sFlashSaleID, _productInfo.m_EventType);
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_MISSION_ROULETTE_POPUP, price, string.Empty);
        }
        else
        {
            m_productInfo = null;
        }
    }

    public void SetRouletteMultiplier(int[] _multiplier)
    {
        if (_multiplier != null)
        {
            m_multiplierAry = _multiplier;

            // Labels beyond the array length keep their previous text and surplus multipliers are
            // ignored; the first multiplier is shown as the starting value, so the array must not
            // be empty.
            for (int i = 0; i < m_multiplierLabels.Length; i++)
            {
                if (i < _multiplier.Length)
                {
                    m_multiplierLabels[i].text = "*" + _multiplier[i];
                }
            }

            m_currentMultiplierLabel.text = _multiplier[0].ToString();
        }
    }

    public void InitUI()
    {
        ShowUIRoot(true);
        ShowLoadingScreenBlock(false);
    }

    public void OnButtonClick()
    {
        if (!m_bIsSpinFinished)
        {
            if (m_productInfo != null && !m_bIsBuying)
            {
                // The callback is attached only when an order is sent, so each order gets one
                // handler, and the handler removes itself on entry.
                BuyCtrl.s_BuyProductCallback += OnBuyItemComplete;
                BuyCtrl.Instance.SendMakeOrder(m_productInfo, false);
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_MISSION_ROULETTE_BUY, m_productInfo.m_dPrice.ToString(), string.Empty);
                m_bIsBuying = true;

                // 避免購買未完成
                BaseFunc.SetButtonEnble(m_XButton, false);
            }
            else
            {
                Debug.LogError("Roulette Product Info is null!");
            }
        }
        else
        {
            // After the result sequence the same button closes the page.
            ClickXButton();
        }
    }

    public void Spin()
    {
        if (m_roulette != null)
        {
            m_roulette.StartRotate();
            ToSpinModule();
        }
    }

    /// <summary>
    /// X按鈕
    /// </summary>
	public override void ClickXButton(JSON js = null)
    {
        // The base close waits for the reverse scale tween to finish, while the icons are
        // destroyed at once.
        StartCoroutine(WaitToDestroy(m_UIRootTweener.duration));

        if (m_instantiatedIcons != null && m_instantiatedIcons.Count > 0)
        {
            for (int i = 0; i < m_instantiatedIcons.Count; ++i)
            {
                if (m_instantiatedIcons[i] != null)
                {
                    Destroy(m_instantiatedIcons[i]);
                }
            }
        }
    }

    #endregion

    #region Private

    // 購買後獲得的道具清單
    private void OnBuyItemComplete(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        Debug.LogError("FHMissionRoulettePage OnBuyItemComplete " + status);
        BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
        Debug.LogError("FHMissionRoulettePage BuyCtrl.s_BuyProductCallback -= this.OnBuyItemComplete");
        m_iAwardIndex = -1;

        bool bHave3ErrorMsg = false;

        if (status == ArkClient.ResultStatus.Success)
        {
            Debug.LogError("FHMissionRoulettePage OnBuyItemComplete 2 " + status);
            m_getProductData = BuyCtrl.Instance.ObtainProductData;
            // The status id comes from data.status, or from status.id when data is empty; if
            // neither exists it stays -1 and the flow ends in the error popup.
            JSON jsonData = arkData.ToJSON("data");
            int statusId = -1;

            // Game的JSON調整為與其他遊戲相同
            if(jsonData.fields.Count <= 0)
            {
                Debug.LogError("no data field");
                if (arkData.fields.ContainsKey("status"))
                {
                    jsonData = arkData.ToJSON("status");
                    if (jsonData.fields.ContainsKey("id"))
                    {
                        statusId = jsonData.ToInt("id");
                    }
                }
            }
            else
            {
                statusId = jsonData.ToInt("status");
            }

            if (statusId == (int)PopUpMessageCtrl.ErrorCode.ARK_SUCCESS)
            {
                // Re-read because jsonData may now point at the status object.
                jsonData = arkData.ToJSON("data");

                if (jsonData.fields.ContainsKey("game"))
                {
                    JSON gameData = jsonData.ToJSON("game");

                    if (gameData.fields.ContainsKey("event"))
                    {
                        string eventType = gameData.ToString("event");

                        if (eventType == "fish_hunter_wheel")
                        {
                            if (gameData.fields.ContainsKey("hit_index"))
                            {
                                m_iAwardIndex = gameData.ToInt("hit_index");
                                // Only indices 0 to 7 are accepted; for example a hit_index of 9
                                // becomes -1, so the page shows the error popup and closes without
                                // spinning.
                                if (m_iAwardIndex < 0 || m_iAwardIndex > 7)
                                {
                                    m_iAwardIndex = -1;
                                }
                            }
                        }

                        // Reflash Player's Money
                        GameClient.Instance.getPlayerSystem().ReflashCoin(PlayerSystem.ReflashType.Buy);

                        // Obtained items go under m_getIconRoot, which ToResultModule hides when
                        // the count animation starts.
                        GameObject icon = BundleCtrl.Instance.GetResObject("Item") as GameObject;
                        List<ItemInfo> items = m_getProductData.m_ItemDataList;

                        if (icon != null && items != null && items.Count > 0)
                        {
                            for (int i = 0; i < items.Count; i++)
                            {
                                if (m_getIconRoot != null)
                                {
                                    ItemObjCtrl itemObjCtrl = Instantiate(icon).GetComponent<ItemObjCtrl>();
                                    itemObjCtrl.transform.parent = m_getIconRoot;
                                    itemObjCtrl.transform.localScale = Vector3.one * 0.7f;
                                    itemObjCtrl.transform.localPosition = Vector3.zero;
                                    itemObjCtrl.SetItem(items[i].m_StaticData, items[i].m_DynamicData, 
                                        ItemObjCtrl.ClickEvent.DoNothing);
                                    m_instantiatedIcons.Add(itemObjCtrl.gameObject);
                                }
                                else
                                {
                                    Debug.LogError("[MissionRoulettePage Error] Item Icon Root is null!");
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            m_getProductData = null;
            // A third-party cancel or error re-enables the X button and allows another purchase
            // without a popup; other failures fall through to the error popup because the award
            // index is still -1.
            bHave3ErrorMsg = (status == ArkClient.ResultStatus.ThirdPartyCancel || status == ArkClient.ResultStatus.ThirdPartyError);
            if (bHave3ErrorMsg)
            {
                BaseFunc.SetButtonEnble(m_XButton, true);
                m_bIsBuying = false;
                return;
            }
        }

        // Reached for a failed reply, a non-success status id, a different event type or a missing
        // or out-of-range hit index.
        if (m_iAwardIndex == -1)
        {
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE,
                new ErrorInfo(ErrorType.CLIENT_PROTECT,
                    (int)PopUpMessageCtrl.ErrorCode.ARK_FISHHUNTER_MISSION_ROULETTE_AWARD_INDEX_OUT_OF_RANGE, null),
                true);
            ClickXButton();
            return;
        }

        if (m_roulette != null)
        {
            // The award index is set before the rotation starts so the roulette can stop on it.
            m_roulette.SetAwardIndex(m_iAwardIndex);
            Spin();
        }
    }

    private void ChangeArrowIndex(int _index)
    {
        // Guards against an arrow index past the label count.
        if (_index < m_multiplierLabels.Length)
        {
            m_currentMultiplierLabel.text = m_multiplierAry[_index].ToString();
        }
    }

    private void SpinFinish()
    {
        ToSpinFinishModule();
    }

    private void ToInitModule()
    {
        if (m_button != null)
        {
            m_button.SetActive(true);
        }

        if (m_buttonBase != null)
        {
            m_buttonBase.SetActive(true);
        }

        if (m_currencyLabel != null)
        {
            m_currencyLabel.gameObject.SetActive(true);
        }

        if (m_priceLabel != null)
        {
            m_priceLabel.gameObject.SetActive(true);
        }

        if (m_GetLabelRoot != null)
        {
            m_GetLabelRoot.SetActive(false);
        }

        if (m_buttonGet != null)
        {
            m_buttonGet.SetActive(false);
        }

        // Puts the page in its buy state: buy button, price and currency visible, collect button
        // and get label hidden.
        m_animator.Play("MissionTurn_idle");
    }

    private void ToSpinModule()
    {
        if (m_button != null)
        {
            m_button.SetActive(false);
        }

        // 避免轉盤轉動時關閉UI
        BaseFunc.SetButtonEnble(m_XButton, false);

        m_animator.Play("MissionTurn_turn");
    }

    private void ToSpinFinishModule()
    {
        m_animator.Play("MissionTurn_hit");
        // The award index here is always 0 to 7, because the purchase handler spins only after
        // that check.
        m_hitObjs[m_iAwardIndex].SetActive(true);
        StartCoroutine(ToResultModule());
    }

    /// <summary>
    /// Timeline: the hit animation plays for m_fPlayHitObjTime, then the count clip for its length,
    /// then the buttons switch and the number counts up while the count sound plays for
    /// m_iNumAnimTime.
    /// </summary>
    private IEnumerator ToResultModule()
    {
        yield return new WaitForSeconds(m_fPlayHitObjTime);
        m_animator.Play("MissionTurn_count");
        if (m_getIconRoot != null)
        {
            m_getIconRoot.gameObject.SetActive(false);
        }
        yield return new WaitForSeconds(m_countClip.length);
        m_bIsSpinFinished = true;

        // 切換到收下按鈕
        if (m_button != null)
        {
            m_button.SetActive(true);
        }

        if (m_buttonBase != null)
        {
            m_buttonBase.SetActive(false);
        }

        if (m_currencyLabel != null)
        {
            m_currencyLabel.gameObject.SetActive(false);
        }

        if (m_priceLabel != null)
        {
            m_priceLabel.gameObject.SetActive(false);
        }

        if (m_GetLabelRoot != null)
        {
            m_GetLabelRoot.SetActive(true);
        }

        if (m_buttonGet != null)
        {
            m_buttonGet.SetActive(true);
        }
        
        if (m_finalItemCount != null)
        {
            m_finalItemCount.SetAnimationTime(m_iNumAnimTime);
            // For example, an item count of 20 and a hit multiplier of 3 animate the label from 0
            // to 60 over m_iNumAnimTime.
            m_finalItemCount.Play(0, m_iItemCount * m_multiplierAry[m_iAwardIndex]);
        }

        if (m_AudioCtrlManager != null)
        {
            m_AudioCtrlManager.PlaySound("ResultNumberCount", true);
            yield return new WaitForSeconds(m_iNumAnimTime);
            m_AudioCtrlManager.PauseSound("ResultNumberCount");
            m_AudioCtrlManager.PlaySound("ResultNumberCountFinish");
        }
    }

    /// <summary>
    /// base.ClickXButton runs only after the reverse tween has had time to finish.
    /// </summary>
    private IEnumerator WaitToDestroy(float waitSeconds)
    {
        m_UIRootTweener.PlayReverse();
        yield return new WaitForSeconds(waitSeconds);
        // 改為子class觸發的時間點，避免二次彈窗
        base.ClickXButton();
    }
    #endregion
}
