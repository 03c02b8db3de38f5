/*
 * Shows the player's tournament ticket count and runs the ticket purchase flow. A buy click stores
 * an optional callback, subscribes GetPkProductListCallback to the static
 * BuyCtrl.s_ProductListCallback and asks BuyCtrl for the ticket product list. When the reply is
 * valid and lists products, a purchase popup opens with UpdateTicketAmount as its update hook;
 * that method refreshes the label and passes the new count to the stored callback.
 * SetSpecialButton shows one of the two sale buttons and hides the other.
 */
using UnityEngine;
using Ark;

namespace TournamentCenter
{
        public class TournamentBuyTicket : MonoBehaviour
        {
                public delegate void AfterBuyTicketCallback(double _dTicketNum);

                /// <summary>
                /// Raised with true after the product list request goes out. It is raised with
                /// false first thing when the reply arrives, before any checks, so listeners also
                /// see false for a failed reply.
                /// </summary>
                public System.Action<bool> Action_OnSendBuyTicket;
                /// <summary>
                /// Overwritten on every OnClickBuyTicket call, so a click without a callback clears
                /// the previous one. UpdateTicketAmount invokes it.
                /// </summary>
                private AfterBuyTicketCallback m_AfterBuyTicketCallbackAction = null;

                /* Object Reference */
                [Header("【Object Reference】")]
                public UILabel m_TicketNumLabel;
                [Space(10)]
                public GameObject m_NormalSaleButton;
                public GameObject m_SpecialSaleButton;

                /// <summary>
                /// The normal sale button is the default until SetSpecialButton(true) is called.
                /// </summary>
                void Start()
                {
                        SwitchSpecialSaleButton(false);
                        SwitchNormalSaleButton(true);
                }

                #region Switch

                private void SwitchSpecialSaleButton(bool bActive)
                {
                        if (m_SpecialSaleButton != null)
                        {
                                m_SpecialSaleButton.SetActive(bActive);
                        }
                }

                private void SwitchNormalSaleButton(bool bActive)
                {
                        if (m_NormalSaleButton != null)
                        {
                                m_NormalSaleButton.SetActive(bActive);
                        }
                }

                #endregion Switch

                /// <summary>
                /// 更新門票數量顯示.
                /// </summary>
                /// <param name="_dTicketCount">門票數量</param>
                public void UpdateTicketAmount(double _dTicketCount)
                {
                        // The count is floored and formatted with N0, which adds group separators
                        // and no decimals: 12345.7 shows as 12,345, with the separator set by the
                        // current culture. The callback below still gets the unfloored value.
                        m_TicketNumLabel.text = Mathf.Floor((float)_dTicketCount).ToString("N0");

                        if (m_AfterBuyTicketCallbackAction != null)
                                m_AfterBuyTicketCallbackAction(_dTicketCount);
                }

                public void SetSpecialButton(bool _isActive)
                {
                        if (_isActive)
                        {
                                SwitchSpecialSaleButton(true);
                                SwitchNormalSaleButton(false);
                        }
                        else
                        {
                                SwitchSpecialSaleButton(false);
                                SwitchNormalSaleButton(true);
                        }
                }

                #region 購買門票

                /// <summary>
                /// 點擊購買門票
                /// </summary>
                public void OnClickBuyTicket(AfterBuyTicketCallback _afterBuyTcketCallback = null)
                {
                        m_AfterBuyTicketCallbackAction = _afterBuyTcketCallback;

                        // Removing before adding keeps this handler subscribed at most once, so
                        // repeated clicks do not make one reply run it twice.
                        BuyCtrl.s_ProductListCallback -= GetPkProductListCallback;
                        BuyCtrl.s_ProductListCallback += GetPkProductListCallback;
                        BuyCtrl.Instance.GetTicketProductList();

                        if (Action_OnSendBuyTicket != null)
                                Action_OnSendBuyTicket(true);
                }

                #region 商品列表回傳

                /// <summary>
                /// 商品列表回傳
                /// </summary>
                public void GetPkProductListCallback(string arkType,
                                ArkClient.ResultStatus status,
                                JSON arkData,
                                string sn,
                                Ark.ArkConnModule www,
                                JSON extraLocalData)
                {
                        if (Action_OnSendBuyTicket != null)
                                Action_OnSendBuyTicket(false);

                        // 非正常連線取得資料.
                        if (status != ArkClient.ResultStatus.Successfully || arkData == null)
                        {
                                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                                return;
                        }

                        Debug.Log(arkData.serialized);

                        // A nonzero status.id or a missing data object is treated as an error even
                        // when the connection itself succeeded.
                        JSON statusJSON = arkData.ToJSON("status");

                        int iErrorID = statusJSON.ToInt("id");
                        string strErrorMSG = statusJSON.ToString("msg");

                        JSON dataJson = arkData.ToJSON("data");

                        if (iErrorID != 0 || dataJson == null)
                        {
                                Debug.LogError("伺服器回傳iErrorID:" + iErrorID + "," + strErrorMSG);
                                return;
                        }

                        JSON productsJson = dataJson.ToJSON("products");

                        // An empty or missing product list opens no popup, and the handler still
                        // unsubscribes below.
                        if (productsJson != null && productsJson.fields.Count > 0)
                        {
                                PopUpMessageCtrl.ShowBuyTicketMessage(PopUpMessageCtrl.ToolPanelType.BUY_TICKET_MESSAGE, dataJson, UpdateTicketAmount, true);
                        }

                        // Detaches this handler after a processed reply. OnClickBuyTicket attaches
                        // it again on the next purchase.
                        BuyCtrl.s_ProductListCallback -= GetPkProductListCallback;
                }

                #endregion 商品列表回傳

                /// <summary>
                /// 更新門票及門票花費
                /// </summary>
                /// <param name="dTicketCount">剩餘門票數</param>
                /// <param name="dCostCnt">花費門票數</param>
                public void UpdateTicketAndCost(double dTicketCount, double dCostCnt)
                {
                        UpdateTicketAmount(dTicketCount);

                        // Floats a cost indicator. The ticket label is cloned under the same
                        // parent with worldPositionStays false, so the clone keeps the original's
                        // local position and scale. For a cost of 5 it then shows "-5" in orange.
                        UILabel showCostabel = GameObject.Instantiate(m_TicketNumLabel);
                        showCostabel.transform.SetParent(m_TicketNumLabel.transform.parent, false);

                        showCostabel.text = "-" + dCostCnt.ToString();
                        showCostabel.color = new Color(1f, 0.3f, 0f);

                        // Moves the clone over 1 second to 20 units above the original label's
                        // local position.
                        TweenPosition.Begin(showCostabel.gameObject, 1f, new Vector3(m_TicketNumLabel.transform.localPosition.x, m_TicketNumLabel.transform.localPosition.y + 20, m_TicketNumLabel.transform.localPosition.z));
                }

                #endregion 購買門票
        }
}
