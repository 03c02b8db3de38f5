/*
 * Fills the scratch-card prize detail window from server JSON and manages how many cards to buy.
 * StartSet is the entry point: it rejects an empty card ID, subscribes to coin updates, picks the
 * language index, writes the ID, price, sold count, times, hit rate and play text, and then starts
 * SetPrizeCo. That coroutine clones one row per prize after the first two and repositions the
 * tables. LoadTexture separately queues three image downloads that share one callback, which
 * routes each texture by its type. The quantity buttons go through UpdateLabel, which keeps paid
 * counts within 1 to m_iMaxLimit, recomputes the total and lets SetNowTotalPrice set
 * m_bMoneyIsEnough, which BuyCard uses to buy or open the store.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// 中獎詳情視窗Script，綁定InfoParent上使用
/// </summary>
namespace ScratchLottory
{
    public class CardInfoWindow : MonoBehaviour
    {
        /// <summary>
        /// Holds one language's prize-row template (m_Gobj), the object whose UILabel shows the
        /// play method, and a label whose text is the format string for cloned rows, with {0} for
        /// the value and {1} for the count. m_PrizeGobj is indexed by m_iMultiLanIndex, so its
        /// order must follow the LanguageType integer values.
        /// </summary>
        [System.Serializable]
        public class PrizeMultiLan
        {
            public GameObject m_Gobj;
            public GameObject m_PlayMethodGobj;
            public UILabel m_ObjectLabel;
            public int m_iLabelheigh;
        }
        public PrizeMultiLan[] m_PrizeGobj;

        public UILabel m_CardIDLabel;               //卡券編號
        public UILabel m_BuyCardNumLabel;           //購買數量
        public UILabel m_TotalPriceLabel;           //總金額
        public UISprite m_TotalPriceSprite;         //總金額代幣圖示
        public GameObject m_NoFreeCardGobj;
        public GameObject m_FreeCardGobj;          //免費卡網格

        public UIWidgetGrid m_WidgetGrid;
        public MultLangBehaviour m_RightUpLabelFormat; //右上label
        public MultLangBehaviour m_RightDownLabelFormat; //右下label
        public UITexture m_NameTexture;             //賞金卡名圖
        public UITexture m_CoverTexture;            //賞金卡背圖
        public UITexture m_BackgroundTexture;       //中獎列表背景圖
        public UITable m_Table;
        public UITable m_EnTable;
        public UITable m_HantTable;
        public UITable m_HansTable;
        public UITable m_JaTable;
        public UITable m_ThTable;

        private int m_iMultiLanIndex;
        /// <summary>
        /// Stays 0 for free cards, because SetPrice assigns it only on the paid path.
        /// </summary>
        private double m_iOneCardPrize;             //單張卡券價格
        private double m_iTotalPrice;               //卡券總價
        /// <summary>
        /// For paid cards UpdateLabel keeps this between 1 and m_iMaxLimit.
        /// </summary>
        private int m_iBuyNum = 1;                  //卡券購買張數
        private string m_strCardID = string.Empty;  //卡券ID
        /// <summary>
        /// Written only by SetNowTotalPrice; it decides whether BuyCard purchases or opens the
        /// store.
        /// </summary>
        private bool m_bMoneyIsEnough = true;       //雙幣是否足夠

        private Coroutine m_BuyCardClickCo;
        private Coroutine m_BuyCardPressCo;
        private Coroutine m_SetPrizeCo;
        private Coroutine m_LoadTextureCo;
        private COST_TYPE m_CostType;
        private int m_iMaxLimit = 100;
        /// <summary>
        /// 設定獎項
        /// </summary>
        /// <param name="JsonData">獎項資訊</param>
        public void StartSet(JSON JsonData,string strCardID,System.Action CloseInfo = null)
        {
            // Only the empty string is rejected here; the check runs before anything is subscribed
            // or displayed.
            if (strCardID == string.Empty)
            {
                Debug.LogError("GET_CardInfo 資料錯誤");
                return;
            }

            UserData.Instance.OnUpdateCoinCallBack += BuyCoinUpdateLabel;

            //IDN 跟 VN Json 不同，不轉美制單位顯示
            if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ID || LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
            {
                // ID and VN both use the entry at index 0 of m_PrizeGobj.
                m_iMultiLanIndex = 0;
            }
            else
            {
                // Other languages use the enum's integer value directly as the array index.
                m_iMultiLanIndex = (int)LanguageCtrl.Instance._LanguageType;
            }
                  

            SetCardID(strCardID);

            // Most fields come from the "data" object, but SetPrice reads is_free and price from
            // the top-level JSON.
            JSON CardInfoJson = JsonData.ToJSON("data");

            // SetPrice has to run before anything that depends on m_CostType or m_iOneCardPrize,
            // because it sets both.
            SetPrice(JsonData);
            SetSoldCardNum(CardInfoJson);
            SetStartandEndTime(CardInfoJson);
            m_RightDownLabelFormat.SetLabelStringFormat("hit_rate", new string[] { CardInfoJson.ToFloat("hit_rate").ToString() });
            SetGameType(CardInfoJson);
            m_SetPrizeCo = StartCoroutine(SetPrizeCo(CardInfoJson));
        }

        /// <summary>
        /// 設定卡券ID
        /// </summary>
        /// <param name="_strCardID"></param>
        private void SetCardID(string _strCardID)
        {
            m_strCardID = _strCardID;
            m_CardIDLabel.text = m_strCardID;
        }

        /// <summary>
        /// 設定喊注與購買價格
        /// </summary>
        /// <param name="_JsonData"></param>
        private void SetPrice(JSON _JsonData)
        {
            bool bIsFree = _JsonData.ToBoolean("is_free");
            if(bIsFree)
            {
                m_TotalPriceSprite.spriteName = "SL_Common_coin";
                m_CostType = COST_TYPE.COIN;
            }
            else if(!bIsFree)
            {
                JSON PriceJson = _JsonData.ToJSON("price");
                // A positive coin price wins; otherwise the gem price is used, even if it is 0.
                if (PriceJson.ToDouble("coin") > 0)
                {
                    m_iOneCardPrize = PriceJson.ToDouble("coin");
                    m_TotalPriceSprite.spriteName = "SL_Common_coin";
                    m_CostType = COST_TYPE.COIN;
                }
                else
                {
                    m_iOneCardPrize = PriceJson.ToDouble("gem");
                    m_TotalPriceSprite.spriteName = "SL_Gem";
                    m_CostType = COST_TYPE.GEM;
                }
            }
            // With a zero delta the paid branch keeps m_iBuyNum at 1 and computes the first total
            // without a sound. The free branch only swaps the grids and leaves the count
            // unchanged.
            UpdateLabel(0, bIsFree);
        }

        /// <summary>
        /// 設定已售出卡券數量
        /// </summary>
        /// <param name="_CardInfoJson"></param>
        private void SetSoldCardNum(JSON _CardInfoJson)
        {
            // N0 adds group separators and drops decimals, so 12345 displays as "12,345" under a
            // culture that uses commas.
            m_RightUpLabelFormat.SetLabelStringFormat("total_card_num", new string[] { _CardInfoJson.ToDouble("total_card_num").ToString("N0") });
        }

        /// <summary>
        /// 取得起始時間與結束時間
        /// </summary>
        /// <param name="_CardInfoJson"></param>
        private void SetStartandEndTime(JSON _CardInfoJson)
        {
            // Both timestamps are Unix seconds converted by BaseFunc, then formatted as yyyy/MM/dd
            // HH:mm:ss before being passed into the label format.
            double startTime = _CardInfoJson.ToDouble("start_time");
            System.DateTime teststartTime = BaseFunc.UnixTimeStampToDateTime(startTime);
            m_RightUpLabelFormat.SetLabelStringFormat("start_time", new string[] { string.Format("{0:yyyy/MM/dd HH:mm:ss}", teststartTime) });

            double endTime = _CardInfoJson.ToDouble("end_time");
            System.DateTime testendTime = BaseFunc.UnixTimeStampToDateTime(endTime);
            m_RightUpLabelFormat.SetLabelStringFormat("end_itme", new string[] { string.Format("{0:yyyy/MM/dd HH:mm:ss}", testendTime) });
        }

        /// <summary>
        /// 設定遊戲規則
        /// </summary>
        /// <param name="_CardInfoJson"></param>
        private void SetGameType(JSON _CardInfoJson)
        {
            // The play-method text goes only to the label of the currently selected language
            // entry.
            UILabel GameMethodLabel = m_PrizeGobj[m_iMultiLanIndex].m_PlayMethodGobj.GetComponent<UILabel>();
            GameMethodLabel.text = _CardInfoJson.ToString("how_to_play");
        }

        /// <summary>
        /// 產生各獎項並加入
        /// </summary>
        /// <param name="_CardInfoJson">下載下來的卡券資訊</param>
        /// <returns></returns>
        private IEnumerator SetPrizeCo(JSON _CardInfoJson)
        {
            // At least two prize entries are required, because indices 0 and 1 are read without a
            // check; those two go into the right-down label rather than into cloned rows.
            JSON[] PrizeStructureAry = _CardInfoJson.ToArray<JSON>("prize_structure");
            JSON JsonTemp = null;

            JsonTemp = PrizeStructureAry[0];
            m_RightDownLabelFormat.SetLabelStringFormat("first_prize", new string[] { BaseFunc.TransformCoinUnit(JsonTemp.ToDouble("value")), JsonTemp.ToDouble("number").ToString("N0") });

            JsonTemp = PrizeStructureAry[1];
            // Here the count uses plain ToString, so 1500 shows as "1500", while the first prize
            // shows "1,500".
            m_RightDownLabelFormat.SetLabelStringFormat("two_prize", new string[] { BaseFunc.TransformCoinUnit(JsonTemp.ToDouble("value")), JsonTemp.ToDouble("number").ToString() });

            // The template label's height is reset before cloning, so every clone copies this
            // height.
            m_PrizeGobj[m_iMultiLanIndex].m_ObjectLabel.height = m_PrizeGobj[m_iMultiLanIndex].m_iLabelheigh;

            for (int i = 2; i < PrizeStructureAry.Length; i++)
            {
                // Each prize from index 2 onward gets a clone parented under m_Table. Its scale is
                // reset to one after reparenting, and its text is the template's format string
                // filled with the converted value and the N0 count.
                GameObject TempGobj = Instantiate(m_PrizeGobj[m_iMultiLanIndex].m_Gobj);
                TempGobj.transform.parent = m_Table.transform;
                TempGobj.transform.localScale = Vector3.one;
                TempGobj.GetComponentInChildren<UILabel>().text = string.Format(m_PrizeGobj[m_iMultiLanIndex].m_ObjectLabel.text, BaseFunc.TransformCoinUnit(PrizeStructureAry[i].ToDouble("value")), PrizeStructureAry[i].ToDouble("number").ToString("N0"));
                TempGobj.SetActive(true);
                // Adds one row per frame so the table is built over several frames.
                yield return new WaitForEndOfFrame();
            }
            // Runs only after every row exists, so the repositioning includes all clones.
            UpDateTable();
        }

        /// <summary>
        /// Repositions the language-specific table that matches m_iMultiLanIndex, then always
        /// m_Table; an index that matches none of the five cases repositions only m_Table.
        /// </summary>
        public void UpDateTable()
        {
            switch (m_iMultiLanIndex)
            {
                case (int)LanguageCtrl.LanguageType.ENGLISH:
                    m_EnTable.Reposition();
                    break;
                case (int)LanguageCtrl.LanguageType.CHINESE_T:
                    m_HantTable.Reposition();
                    break;
                case (int)LanguageCtrl.LanguageType.CHINESE_S:
                    m_HansTable.Reposition();
                    break;
                case (int)LanguageCtrl.LanguageType.JP:
                    m_JaTable.Reposition();
                    break;
                case (int)LanguageCtrl.LanguageType.TH:
                    m_ThTable.Reposition();
                    break;
            }
            m_Table.Reposition();
        }

        /// <summary>
        /// 抓取與更換圖片
        /// </summary>
        public void LoadTexture(JSON _Json)
        {
            // The handle is kept so OnDestroy can stop this coroutine; the three download
            // coroutines it starts are not stored.
            m_LoadTextureCo = StartCoroutine(ChangeTexture(_Json));
        }

        private IEnumerator ChangeTexture(JSON PicJson)
        {
            yield return new WaitForEndOfFrame();
            // One callback serves all three downloads, and the SLTextureType tag on each
            // DownloadTextureData tells it which UITexture to fill.
            DownloadTextureData.OnLoadTextureFinish TextureCallBackFunc = DownloadTextureCallBackFunc;
            string strLogoPicUrl = PicJson.ToString("logo_pic");
            string strBackgroundicUrl = PicJson.ToString("background_pic");
            string strCoveroundicUrl = PicJson.ToString("cover_pic");

            //加入至下載佇列
            DownloadTextureData _DownloadTextureData = new DownloadTextureData(strLogoPicUrl, SLTextureType.LOGO, TextureCallBackFunc);
            // The three downloads run as independent coroutines, so they can finish in any order.
            StartCoroutine(SLCtrl.Instance.LoadTextureByNetURL(_DownloadTextureData));

            _DownloadTextureData = new DownloadTextureData(strBackgroundicUrl, SLTextureType.BACKGROUND, TextureCallBackFunc);
            StartCoroutine(SLCtrl.Instance.LoadTextureByNetURL(_DownloadTextureData));

            _DownloadTextureData = new DownloadTextureData(strCoveroundicUrl, SLTextureType.COVER, TextureCallBackFunc);
            StartCoroutine(SLCtrl.Instance.LoadTextureByNetURL(_DownloadTextureData));
        }

        /// <summary>
        /// 下載圖片完成通知
        /// </summary>
        /// <param name="_isSuccess">是否成功</param>
        /// <param name="_Data">圖片Data物件</param>
        private void DownloadTextureCallBackFunc(bool _isSuccess , DownloadTextureData _Data)
        {
            if(!_isSuccess)
            {
                // A failed download leaves the texture that was already shown.
                return;
            }
            switch (_Data.m_TextureType)
            {
                case SLTextureType.BACKGROUND:
                    // A texture already held on the data object is preferred; otherwise it is
                    // taken from the request, which assumes the request used a
                    // DownloadHandlerTexture.
                    m_BackgroundTexture.mainTexture = _Data.m_Texture != null ? _Data.m_Texture :((UnityEngine.Networking.DownloadHandlerTexture)_Data.m_Req.downloadHandler).texture;
                    break;
                case SLTextureType.COVER:
                    m_CoverTexture.mainTexture = _Data.m_Texture != null ? _Data.m_Texture : ((UnityEngine.Networking.DownloadHandlerTexture)_Data.m_Req.downloadHandler).texture;
                    break;
                case SLTextureType.LOGO:
                    m_NameTexture.mainTexture = _Data.m_Texture != null ? _Data.m_Texture : ((UnityEngine.Networking.DownloadHandlerTexture)_Data.m_Req.downloadHandler).texture;
                    break;
            }
        }

        /// <summary>
        /// 增加購買張數
        /// </summary>
        public void IncreaseCard()
        {
            // A press changes the count by one immediately and, if held past 0.5 seconds, starts
            // repeating; AddCardBtnRelease ends both stages.
            this.m_BuyCardClickCo = StartCoroutine(ChangeCardBuyNumClick(1));          
        }

        /// <summary>
        /// 減少購買張數
        /// </summary>
        public void DecreaseCard()
        {
            this.m_BuyCardClickCo = StartCoroutine(ChangeCardBuyNumClick(-1));          
        }

        public void MaxCard()
        {
            // Passes the delta needed to reach the limit: at 37 cards it calls UpdateLabel(63),
            // giving 100. At the limit the delta is 0 and only the total is recomputed.
            UpdateLabel(m_iMaxLimit - m_iBuyNum);
        }

        //放開加減所兌現協程
        public void AddCardBtnRelease()
        {
            // Stops whichever stage is currently running; the press handle is updated when the
            // repeat speeds up, so release stops the current coroutine.
            if(this.m_BuyCardClickCo != null)
                StopCoroutine(this.m_BuyCardClickCo);
            if (this.m_BuyCardPressCo != null)
                StopCoroutine(this.m_BuyCardPressCo);
        }

        /// <summary>
        /// 更新購買張數與價錢
        /// </summary>
        /// <param name="iNum">+-1</param>
        private void UpdateLabel(int iNum = 0, bool bIsFree = false)
        {
            // Paid cards move only when the new count stays within 1 to m_iMaxLimit: at 1 card a
            // -1 does nothing. Free cards skip the bounds check and the total.
            if ((this.m_iBuyNum + iNum >= 1) && (m_iBuyNum + iNum <= m_iMaxLimit) && !bIsFree)
            {
                PlayCardNumMusicClip(iNum);

                m_iBuyNum += iNum;
                // The total is always recomputed from the unit price and the count, so repeated
                // steps do not build up an error.
                m_iTotalPrice = m_iOneCardPrize * m_iBuyNum;
                m_BuyCardNumLabel.text = m_iBuyNum.ToString("N0");
                SetNowTotalPrice();
                
                m_NoFreeCardGobj.SetActive(true);
                m_FreeCardGobj.SetActive(false);
                // The grid size is recalculated after the paid and free objects are swapped.
                m_WidgetGrid.InitSize();
            }
            else if (bIsFree)//額外增加免費券張數
            {
                m_iBuyNum += iNum;
                m_BuyCardNumLabel.text = m_iBuyNum.ToString("N0");
                m_NoFreeCardGobj.SetActive(false);
                m_FreeCardGobj.SetActive(true);
                m_WidgetGrid.InitSize();
            }
        }

        /// <summary>
        /// 目前選取總金額,判斷是否足夠,若不足則label為紅色，購買按鈕任可點擊
        /// </summary>
        private void SetNowTotalPrice()
        {
            // Compares the total with the balance of the currency set by SetPrice. The "[FF0000]"
            // prefix is NGUI colour markup that turns a total the player cannot afford red, and
            // the buy button still works and leads to the store.
            if(m_CostType == COST_TYPE.COIN && UserData.Instance.m_dCoinNum < m_iTotalPrice)
            {
                m_TotalPriceLabel.text = "[FF0000]" + m_iTotalPrice.ToString("N0");
                m_bMoneyIsEnough = false;
            }
            else if (m_CostType == COST_TYPE.GEM && UserData.Instance.m_dGemNum < m_iTotalPrice)
            {
                m_TotalPriceLabel.text = "[FF0000]" + m_iTotalPrice.ToString("N0");
                m_bMoneyIsEnough = false;
            }
            else
            {
                m_TotalPriceLabel.text = "[FFFFFF]" + m_iTotalPrice.ToString("N0");
                m_bMoneyIsEnough = true;
            }
        }

        /// <summary>
        /// 購買卡券
        /// </summary>
        public void BuyCard()
        {
            PlayBuyCardMusicClip();

            if (m_bMoneyIsEnough)
            {
                // Sends the current count, total and currency to SLCardGameCtrl.
                SLCardGameCtrl.MonoRef.BuyCard(m_iBuyNum, m_strCardID, m_iTotalPrice, m_CostType);
                return;
            }
            else if (!m_bMoneyIsEnough)
            {
                OpenBuyCoinWindow();
            }
        }

        /// <summary>
        /// 代幣不足時跳轉購買代幣頁面
        /// </summary>
        private void OpenBuyCoinWindow()
        {
            JSON GoStoreJson = new JSON();
            // Builds the store request: taco_call false, plus the coin or gem page that matches
            // the card's currency.
            GoStoreJson["taco_call"] = false;
            if(m_CostType == COST_TYPE.COIN)
            {
                GoStoreJson["page"] = "coin";
            }
            else if(m_CostType == COST_TYPE.GEM)
            {
                GoStoreJson["page"] = "gem";
            }
            PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE,GoStoreJson,true);
        }

        public void BuyCoinUpdateLabel()
        {
            // Called when the coin balance changes; it runs UpdateLabel with delta 0 and bIsFree
            // false, so the total's colour and m_bMoneyIsEnough follow the new balance.
            UpdateLabel();
        }

        /// <summary>
        /// 加減按鈕增加加減數值
        /// </summary>
        /// <param name="iNum">增加數值</param>
        /// <returns></returns>
        IEnumerator ChangeCardBuyNumClick(int iNum)
        {
            UpdateLabel(iNum);
            yield return new WaitForSeconds(0.5f);
            // After the 0.5 second hold, repeats every 0.05 seconds.
            this.m_BuyCardPressCo = StartCoroutine(ChangeCardBuyNumPress(iNum, 0.05f));
        }

        /// <summary>
        /// 加減按鈕增加加減數值
        /// </summary>
        /// <param name="iNum"></param>
        /// <param name="fTimer"></param>
        /// <returns></returns>
        IEnumerator ChangeCardBuyNumPress(int iNum,float fTimer)
        {
            // Counts the time spent at 0.05 seconds per step. After about 30 steps (1.5 seconds)
            // it starts a replacement coroutine at 0.025 seconds and stops itself. The
            // replacement's interval fails the 0.05 check, so it never speeds up again.
            float iPressTime = 0.0f;
            while (true)
            {
                UpdateLabel(iNum);
                yield return new WaitForSeconds(fTimer);

                //動態調整快速加減時間(1.5秒後加速)
                if(fTimer == 0.05f)
                {
                    iPressTime += fTimer;
                    if(iPressTime >= 1.5f)
                    {
                        fTimer = 0.025f;
                        StopCoroutine(m_BuyCardPressCo);
                        m_BuyCardPressCo = StartCoroutine(ChangeCardBuyNumPress(iNum, fTimer));
                    }
                }
            }
        }

        /// <summary>
        /// 購買卡牌音效
        /// </summary>
        private void PlayBuyCardMusicClip()
        {
            SLCtrl.Instance.AudioManager.PlaySound((int)SLMusicType.BUY, true);
        }

        private void PlayCardNumMusicClip(int iNum)
        {
            // A zero delta, as from recalculating the total, is silent; -1 plays the minus sound,
            // and any other delta, including the large jump from MaxCard, plays the add sound.
            if(iNum == 0)//手指滑過
            {
                return;
            }
            else if(iNum == -1)
            {
                SLCtrl.Instance.AudioManager.PlaySound((int)SLMusicType.MINUS, true);
            }
            else
            {
                SLCtrl.Instance.AudioManager.PlaySound((int)SLMusicType.ADD, true);
            }
        }

        void OnDestroy()
        {
            // Removes the coin callback added in StartSet and stops every coroutine whose handle
            // was stored.
            UserData.Instance.OnUpdateCoinCallBack -= BuyCoinUpdateLabel;
            if (this.m_BuyCardClickCo != null)
                StopCoroutine(this.m_BuyCardClickCo);
            if (this.m_BuyCardPressCo != null)
                StopCoroutine(this.m_BuyCardPressCo);
            if (this.m_SetPrizeCo != null)
                StopCoroutine(this.m_SetPrizeCo);
            if (this.m_LoadTextureCo != null)
                StopCoroutine(this.m_LoadTextureCo);
            this.m_BuyCardClickCo = null;
            this.m_BuyCardPressCo = null;
            this.m_SetPrizeCo = null;
            this.m_LoadTextureCo = null;
        }
    }
}
