/*
 * Shows one gift-pack slot of the layered sale. SetContent writes the pack's coins, VP, price and
 * item icons and stores the click handler; SetButton switches the slot between the available,
 * locked and sold-out looks. Item icons are pooled in m_ItemList, reused across calls, and
 * instantiated from the "Item" bundle resource only when more are needed. A click reports the
 * inspector-set m_iID, and each button state change restarts a frame animation coroutine.
 */
using Ark;
using Items;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 多層禮包格子
/// </summary>
namespace FHMultLayerGift
{
    /// <summary>
    /// The caller uses SetContent, then SetButton. The sold-out branch overwrites the price label
    /// and hides the item grid that SetContent set, so call order decides what appears.
    /// </summary>
    public class FHMultLayerItem : MonoBehaviour
    {

        /// <summary>
        /// 靜態ID
        /// </summary>
        [SerializeField]
        private int m_iID = 0;

        /// <summary>
        /// 金幣Grid
        /// </summary>
        [SerializeField]
        private UIWidgetGrid m_CoinGrid = null;

        /// <summary>
        /// 金幣Sprite
        /// </summary>
        [SerializeField]
        private UISprite m_CoinSprite = null;

        /// <summary>
        /// 金幣文字
        /// </summary>
        [SerializeField]
        private UILabel m_CoinLabel = null;

        /// <summary>
        /// VP文字
        /// </summary>
        [SerializeField]
        private UILabel m_VPLabel = null;

        /// <summary>
        /// 價格文字
        /// </summary>
        [SerializeField]
        private UILabel m_PriceLabel = null;

        /// <summary>
        /// 道具Grid
        /// </summary>
        [SerializeField]
        private UIGrid m_ItemGrid = null;

        /// <summary>
        /// 按鈕
        /// </summary>
        [SerializeField]
        private UIButton m_Button = null;

        /// <summary>
        /// 按鈕背景Sprite
        /// </summary>
        [SerializeField]
        private UISprite m_BtnBg = null;

        /// <summary>
        /// 按鈕背景震動
        /// </summary>
        [SerializeField]
        private UISprite m_BtnTweenBg;

        /// <summary>
        /// 框框動畫type1
        /// </summary>
        [SerializeField]
        private string m_sAnimationName = string.Empty;

        /// <summary>
        /// 框框動畫物件
        /// </summary>
        [SerializeField]
        private Animator m_FrameAnimation = null;

        /// <summary>
        /// 遮光的物件
        /// </summary>
        [SerializeField]
        private GameObject m_BgMask = null;

        /// <summary>
        /// 道具scale
        /// </summary>
        [SerializeField]
        private float m_fItemScale = 1;

        /// <summary>
        /// 道具放大黑黑體 fontSize
        /// </summary>
        [SerializeField]
        private int m_iFontSize = 30;

        /// <summary>
        /// 動畫Co
        /// </summary>
        private Coroutine m_SetAnimationCo;

        /// <summary>
        /// 道具ObjList
        /// </summary>
        private List<ItemObjCtrl> m_ItemList = new List<ItemObjCtrl>();

        /// <summary>
        /// 白色Alpha100%
        /// </summary>
        private Color m_ColorWhite = Color.white;

        /// <summary>
        /// 黑紅色
        /// </summary>
        private Color m_ColorBlackRed = new Color(0.5f, 0f, 0f, 1f);

        /// <summary>
        /// 點擊事件
        /// </summary>
        private Action<int> m_ClickEvent;

        /// <summary>
        /// 是否為ShowWindow的第一次顯示
        /// </summary>
        private bool m_bFirstShow = true;

        /// <summary>
        /// Stops the frame animation coroutine when the slot is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (m_SetAnimationCo != null)
            {
                StopCoroutine(m_SetAnimationCo);
                m_SetAnimationCo = null;
            }
        }

        /// <summary>
        /// 設置禮包內容
        /// </summary>
        /// <param name="_ProductInfo">禮包資訊</param>
        public void SetContent(ProductInfo _ProductInfo, Action<int> _BtnEvent)
        {
            // Each call replaces the stored handler, so only the most recent one receives clicks.
            m_ClickEvent = _BtnEvent;

            // --------- 金幣 ---------
            if (_ProductInfo.m_dTotalCoins > 0)
            {
                if (m_CoinLabel != null)
                {
                    // N0 adds group separators and no decimals, so 1234567 is shown as
                    // "1,234,567".
                    m_CoinLabel.text = string.Format("{0:N0}",
                                                       _ProductInfo.m_dTotalCoins);
                }

                if (m_CoinGrid != null)
                {
                    if (m_CoinGrid.gameObject.activeSelf == false)
                    {
                        m_CoinGrid.gameObject.SetActive(true);
                    }
                    m_CoinGrid.InitSize();
                }
            }
            else if (m_CoinGrid != null
                     && m_CoinGrid.gameObject.activeSelf == true)
            {
                // When total coins are zero or less, the coin grid is hidden and the old label
                // text stays.
                m_CoinGrid.gameObject.SetActive(false);
            }

            // --------- vip ---------

            m_VPLabel.text = string.Format("VP {0:N0}", _ProductInfo.m_iTotalVP);

            // --------- 價格 ---------

            if (!string.IsNullOrEmpty(_ProductInfo.m_sLocalCurrencyName) && _ProductInfo.m_sLocalCurrencyName == "RMB")
            {
                // The local price is used only when the local currency is exactly "RMB", giving
                // for example "RMB 30". Otherwise the server currency id and price are joined by a
                // space.
                m_PriceLabel.text = string.Format(_ProductInfo.m_sLocalCurrencyName + " " + _ProductInfo.m_dLocalPrice);
            }
            else
            {
                m_PriceLabel.text = string.Format(_ProductInfo.m_sCurrencyName + " " + _ProductInfo.m_dPrice);
            }

            // --------- 道具 ---------
            if (_ProductInfo.m_ItemDataList != null && _ProductInfo.m_ItemDataList.Count > 0)
            {
                // If the resource does not load, the icons from the previous call stay as they
                // were.
                GameObject itemGameObj = BundleCtrl.Instance.GetResObject("Item") as GameObject;

                if (itemGameObj != null)
                {
                    if (m_ItemList == null)
                    {
                        m_ItemList = new List<ItemObjCtrl>();
                    }

                    // --------- 關閉多餘的道具 ---------
                    for (int i = _ProductInfo.m_ItemDataList.Count; i < m_ItemList.Count; i++)
                    {
                        // Pooled icons beyond the new count are hidden: if 5 were pooled and 3
                        // items arrive, indexes 3 and 4 are hidden and 0 to 2 are reused below.
                        if (m_ItemList[i].gameObject.activeSelf == true)
                        {
                            m_ItemList[i].gameObject.SetActive(false);
                        }
                    }

                    // The grid is shown again here because the sold-out state of SetButton hides
                    // it.
                    if (m_ItemGrid.gameObject.activeSelf == false)
                    {
                        m_ItemGrid.gameObject.SetActive(true);
                    }

                    for (int i = 0; i < _ProductInfo.m_ItemDataList.Count; i++)
                    {
                        // --------- 啟用或生成道具 ---------
                        if (i < m_ItemList.Count)
                        {
                            if (m_ItemList[i].gameObject.activeSelf == false)
                            {
                                m_ItemList[i].gameObject.SetActive(true);
                            }
                            SetItemIcon(_ProductInfo.m_ItemDataList[i], m_ItemList[i], ItemObjCtrl.ClickEvent.ShowPopUpHint);
                        }
                        else
                        {
                            // New icons are parented under the grid, scaled by m_fItemScale,
                            // placed at the origin and added to the pool, so later calls reuse
                            // them.
                            ItemObjCtrl itemObjCtrl = Instantiate(itemGameObj, m_ItemGrid.transform).GetComponent<ItemObjCtrl>();
                            itemObjCtrl.transform.localScale = Vector3.one * m_fItemScale;
                            itemObjCtrl.transform.localPosition = Vector3.zero;
                            SetItemIcon(_ProductInfo.m_ItemDataList[i], itemObjCtrl, ItemObjCtrl.ClickEvent.ShowPopUpHint);

                            m_ItemList.Add(itemObjCtrl);
                        }
                    }

                    // Repositioning after icons are shown, hidden or added keeps the grid's layout
                    // in line with the visible set.
                    m_ItemGrid.Reposition();
                }
            }
            else if (m_ItemList != null)
            {
                // With no items, every pooled icon is hidden while the grid object itself keeps
                // its current state.
                for (int i = 0; i < m_ItemList.Count; i++)
                {
                    if (m_ItemList[i].gameObject.activeSelf == true)
                    {
                        m_ItemList[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// 設置按鈕活動與否
        /// </summary>
        /// <param name="_bActive">是否啟動</param>
        public void SetButton(bool _bActive, bool _bSoldOut = false)
        {
            // The button and tween background are changed only when their state differs.
            if (m_Button.isEnabled != _bActive)
            {
                m_Button.isEnabled = _bActive;
            }

            if (m_BtnTweenBg.enabled != _bActive)
            {
                m_BtnTweenBg.enabled = _bActive;
            }

            if (_bActive)
            {
                // m_ColorWhite is a mutable copy whose alpha is set per state. It is applied after
                // the branch to the coin sprite, coin label and VP label; only sold-out dims them
                // to 0.6.
                m_ColorWhite.a = 1f;
                m_PriceLabel.color = Color.white;
                m_BtnBg.color = Color.white;

                if (m_BgMask.activeSelf)
                {
                    m_BgMask.SetActive(false);
                }
            }
            else if(_bSoldOut)
            {
                // In the sold-out state the price turns gray and shows "Sold out", the button
                // turns dark red, the items are hidden, and no mask is shown.
                m_ColorWhite.a = 0.6f;
                m_PriceLabel.color = Color.gray;
                m_BtnBg.color = m_ColorBlackRed;
                m_PriceLabel.text = "Sold out";

                if (m_ItemGrid.gameObject.activeSelf)
                {
                    m_ItemGrid.gameObject.SetActive(false);
                }

                if (m_BgMask.activeSelf)
                {
                    m_BgMask.SetActive(false);
                }
            }
            else
            {
                // The locked state keeps normal colours but shows the mask over the slot.
                m_ColorWhite.a = 1f;
                m_PriceLabel.color = Color.white;
                m_BtnBg.color = Color.white;

                if (!m_BgMask.activeSelf)
                {
                    m_BgMask.SetActive(true);
                }
            }

            m_CoinSprite.color = m_ColorWhite;
            m_CoinLabel.color = m_ColorWhite;
            m_VPLabel.color = m_ColorWhite;

            // The frame coroutine is restarted so the latest state wins over an earlier pending
            // call.
            if (m_SetAnimationCo != null)
            {
                StopCoroutine(m_SetAnimationCo);
                m_SetAnimationCo = null;
            }
            m_SetAnimationCo = StartCoroutine(FrameEffect(_bActive));
        }

        /// <summary>
        /// 點擊Btn
        /// </summary>
        public void OnClickBtn()
        {
            if (m_ClickEvent != null)
            {
                // m_iID comes from the inspector; the window uses it as the index into both its
                // slot array and its product list.
                m_ClickEvent(m_iID);
            }
        }

        /// <summary>
        /// 設定道具圖像
        /// </summary>
        /// <param name="_ItemInfo"></param>
        /// <param name="_ItemCtrl"></param>
        private void SetItemIcon(ItemInfo _ItemInfo, ItemObjCtrl _ItemCtrl, ItemObjCtrl.ClickEvent _ClickEvent = ItemObjCtrl.ClickEvent.DoNothing)
        {
            // Coin, Gem and Ticket are converted to SpecialItemType by name, so the enum must
            // contain these exact names or Enum.Parse throws. Other items use their static data
            // and the given click event.
            if (_ItemInfo.m_sItemName == "Coin" || _ItemInfo.m_sItemName == "Gem" || _ItemInfo.m_sItemName == "Ticket")
            {
                ItemObjCtrl.SpecialItemType itemType = (ItemObjCtrl.SpecialItemType)Enum.Parse(typeof(ItemObjCtrl.SpecialItemType), _ItemInfo.m_sItemName);
                _ItemCtrl.SetSpecialItem(itemType, _ItemInfo.m_DynamicData.Amount);
            }
            else
            {
                _ItemCtrl.SetItem(_ItemInfo.m_StaticData, _ItemInfo.m_DynamicData, _ClickEvent);
            }

            // The font size is applied to both special and regular items.
            _ItemCtrl.SetSpecialFontSize(m_iFontSize);
        }

        /// <summary>
        /// 框框連閃Co
        /// </summary>
        /// <param name="bActive"></param>
        /// <returns></returns>
        private IEnumerator FrameEffect(bool bActive)
        {
            //進入App後顯示一次前讓動畫同步
            if (m_bFirstShow)
            {
                // Each slot waits 0.5 seconds on its first call only, so slots that are set up
                // together start their animations together.
                yield return new WaitForSeconds(0.5f);
                m_bFirstShow = false;
            }

            // The frame object is visible only while the button is active, and Play then starts
            // the configured animation state.
            if (m_FrameAnimation.gameObject.activeSelf != bActive)
            {
                m_FrameAnimation.gameObject.SetActive(bActive);
            }

            if (bActive)
            {
                m_FrameAnimation.Play(m_sAnimationName);
            }
        }
    }
}
