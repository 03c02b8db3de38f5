/*
 * Shows a gift button with a countdown while an in-game flash sale is available, and hides it once
 * the sale ends or a purchase result says so. Flash-sale info from BuyCtrl restarts the countdown
 * from the shared left_time; when the countdown runs out the button hides and availability is
 * checked again, which may start a fresh countdown. Purchase results are parsed for a status id
 * and an event key, and StopAndHide is the common exit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class FishHunterInGameSaleButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_NormalGift;//一般禮物

        [SerializeField]
        private GameObject m_TextRoot;//Text物件

        [SerializeField]
        private Text m_CountDownText;//倒數Text

        /// <summary>
        /// Cached in Start; OnButtonClick and OnGetFHFlashSale use it, so they rely on Start having
        /// run.
        /// </summary>
        private BuyCtrl m_sBuyCtrl;//購買控制器
        private Coroutine m_CountDownCoroutine;//倒數

        #region MONO
        void Start()
        {
            m_sBuyCtrl = BuyCtrl.Instance;

            BuyCtrl.FHFlashSaleInfoCallback += OnGetFHFlashSale;
            BuyCtrl.s_BuyProductCallback += OnBuyItemComplete;
        }

        private void OnDestroy()
        {
            BuyCtrl.FHFlashSaleInfoCallback -= OnGetFHFlashSale;
            BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;

            if (m_CountDownCoroutine != null)
            {
                StopCoroutine(m_CountDownCoroutine);
            }
        }
        #endregion

        #region PUBLIC
        /// <summary>
        /// 開啟限購
        /// </summary>
        public void OnButtonClick()
        {
            //有開啟購買頁面
            if (m_sBuyCtrl.IsFHFlashSaleAvailable())
            {
                // Opens the sale page only while BuyCtrl still reports the sale available;
                // otherwise the button is hidden.
                PlayerUIManager.Instance.OnOpenFlashSale();
            }
            else
            {
                StopAndHide();
            }
        }
        #endregion

        #region BUY COIN
        /// <summary>
        /// 購買道具回傳
        /// </summary>
        /// <param name="arkType"></param>
        /// <param name="status"></param>
        /// <param name="arkData"></param>
        /// <param name="sn"></param>
        /// <param name="www"></param>
        /// <param name="extraLocalData"></param>
        private void OnBuyItemComplete(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            //成功
            if (status == Ark.ArkClient.ResultStatus.Success)
            {
                // Stays -1 when neither layout carries an id, which does not count as success
                // below.
                int statusID = -1;

                // The status id comes from one of two layouts: an empty data object means the id
                // is in status.id, otherwise it is data.status. Only 0 counts as success.
                JSON dataJson = arkData.ToJSON("data");

                //當data是空的表示購買失敗
                if (dataJson.fields.Count <= 0)
                {
                    //檢查資料是否為空
                    if (arkData.fields.ContainsKey("status"))
                    {
                        dataJson = arkData.ToJSON("status");

                        //取得狀態id
                        if (dataJson.fields.ContainsKey("id"))
                        {
                            statusID = dataJson.ToInt("id");
                        }
                    }
                }
                //有回傳資料
                else
                {
                    statusID = dataJson.ToInt("status");
                }

                //成功
                if (statusID == 0)
                {
                    dataJson = arkData.ToJSON("data");
                    if (dataJson.fields.ContainsKey("game"))
                    {
                        JSON gameJson = dataJson.ToJSON("game");
                        if (gameJson.fields.ContainsKey("event"))
                        {
                            // A successful purchase tagged fish_hunter_sale ends the in-game sale,
                            // so the button is hidden; other successful purchases leave it
                            // running, while any non-success status hides it.
                            string eventKey = gameJson.ToString("event");

                            //限購商品
                            if (eventKey == "fish_hunter_sale")
                            {
                                //關閉遊戲內限購([購買到不是限購商品,因為限購時間到被關閉,背景被關閉])
                                StopAndHide();
                            }
                        }
                    }
                }
            }
            else
            {
                //關閉遊戲內限購
                StopAndHide();
            }
        }
        #endregion

        #region 倒數

        /// <summary>
        /// 收到限時訊息
        /// </summary>
        private void OnGetFHFlashSale(object sender, System.EventArgs e)
        {
            if (m_sBuyCtrl.IsFHFlashSaleAvailable())
            {
                // left_time is truncated to whole seconds, and a running countdown is stopped
                // first so only one ticks.
                int iTime = (int)BuyCtrl.s_FHFlashSaleInfo.left_time;

                if (m_CountDownCoroutine != null)
                {
                    StopCoroutine(m_CountDownCoroutine);
                }

                m_CountDownCoroutine = StartCoroutine(CountDown(iTime));
            }
            else
            {
                //關閉遊戲內限購
                StopAndHide();
            }
        }

        /// <summary>
        /// 倒數
        /// </summary>
        /// <param name="iTime"></param>
        /// <returns></returns>
        private IEnumerator CountDown(int iTime)
        {
            //開啟按鈕
            SetButton(true);

            // The value is shown before decrementing and waiting, so a start of 3 shows 00:00:03
            // down to 00:00:00 over four seconds. Afterwards availability is rechecked through
            // OnGetFHFlashSale with null arguments, which either starts a new countdown or hides
            // the button.
            while (iTime >= 0)
            {
                string sDisplayTime = ParseSeconds2HrMinSecFormat(iTime);

                //設定Text
                if (m_CountDownText != null)
                {
                    m_CountDownText.text = sDisplayTime;
                }

                //扣除
                iTime--;

                //等一秒
                yield return new WaitForSeconds(1);
            }

            //隱藏按鈕
            SetButton(false);

            //刷新限購
            OnGetFHFlashSale(null, null);
        }

        /// <summary>
        /// 關閉並隱藏
        /// </summary>
        private void StopAndHide()
        {
            //關掉倒數
            if (m_CountDownCoroutine != null)
            {
                // Stopping the countdown first keeps it from later rechecking availability and
                // showing the button again.
                StopCoroutine(m_CountDownCoroutine);
            }

            //隱藏按鈕
            SetButton(false);
        }

        /// <summary>
        /// 設置按鈕
        /// </summary>
        /// <param name="bIsEnable"></param>
        private void SetButton(bool bIsEnable)
        {
            // The gift and the text root are always shown or hidden together.
            if (m_NormalGift != null)
            {
                m_NormalGift.SetActive(bIsEnable);
            }

            if (m_TextRoot != null)
            {
                m_TextRoot.SetActive(bIsEnable);
            }
        }

        /// <summary>
        /// 剩餘時間轉換
        /// </summary>
        /// <param name="sec"></param>
        /// <returns></returns>
        private string ParseSeconds2HrMinSecFormat(int sec)
        {
            if (sec < 0)
            {
                sec = 0;
            }

            // Hours are not wrapped: 90061 seconds gives 25:01:01.
            int ss = sec % 60;
            int mm = (sec / 60) % 60;
            int hh = sec / 3600;

            return string.Format("{0:00}:{1:00}:{2:00}", hh, mm, ss);
        }
        #endregion
    }
}
