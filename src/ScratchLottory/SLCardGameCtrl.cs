/*
 * Runs one purchase-and-play session of scratch cards. BuyCard registers BuyCardCallback on SLCtrl
 * and sends the purchase. The callback parses the reply, deducts the currency that was charged,
 * then starts two texture downloads alongside CreateCardCoroutine, which polls the LoadCard flags
 * before building the card and loading the first result. Play then loops: DrawPrize calls back
 * CardPlayFinish, PlayResultCoroutine records the card and either finishes or starts
 * SetupNextCardCoroutine, which moves to the next card and draws again. ClickShowResult stops that
 * loop and hands the remaining cards to FastPlayCoroutine, while m_WinCardNoQueue and
 * m_bIsWinBoardShow let every path pause while a prize popup is open.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ScratchLottory {

    /// <summary>
    /// 刮刮樂遊玩中的控制器
    /// </summary>
    public class SLCardGameCtrl : MonoBehaviour {
        /// <summary>
        /// Taken from the singleton when the component is created rather than in Start; OnDestroy
        /// sets it back to null.
        /// </summary>
        private SLCtrl m_SLCtrl = SLCtrl.Instance;

        /// <summary>
        /// 刮刮樂的自己class參考
        /// </summary>
        private static SLCardGameCtrl m_MonoRef;
        /// <summary>
        /// 給刮刮樂外的元件直接取用
        /// </summary>
        public static SLCardGameCtrl MonoRef { get { return m_MonoRef; } }
       

        /// <summary>
        /// Loading轉圈圈擋畫面
        /// </summary>
        public GameObject m_Loading;

        /// <summary>
        /// 多張卡播放的間隔時間
        /// </summary>
        [Header("多張卡播放的間隔時間-秒")]
        [SerializeField]
        private float m_fMultiCardPlayGap = 1f;

        /// <summary>
        /// 強制快速開獎時每張開獎的間隔時間
        /// </summary>
        [Header("快速遊玩的間隔時間-秒")]
        [SerializeField]
        private float m_fFastPlayResultGap = 0.1f;


        /// <summary>
        /// Delay after the last card has been scratched, used by both PlayResultCoroutine and
        /// FastPlayCoroutine before the final reveal with effects.
        /// </summary>
        [Header("卡片刮完等待結束的間隔時間-秒")]
        [SerializeField]
        private float m_fWaitToFinTime = 1f;


        /// <summary>
        /// 彈出刮刮樂介面控制元件
        /// </summary>
        public CardInfoWindowManager m_CardInfoCtrl;
        /// <summary>
        /// 稍後實例化產生出來的刮刮樂卡片
        /// </summary>
        private ScratchCardCtrl m_CardCtrl;
        /// <summary>
        /// Assigned in Start from SLCtrl.AudioManager; both music helpers check it for null and log
        /// instead of throwing.
        /// </summary>
        private AudioCtrlManager m_AudioCtrl;

        /// <summary>
        /// Count the player asked for, as echoed by the server; a mismatch with m_iActuallyBuyNum
        /// raises the sold-out popup.
        /// </summary>
        private int m_iUserBuyNum;
        /// <summary>
        /// Count the server actually sold; it picks single or multiple play and is the target that
        /// CheckEnd compares against.
        /// </summary>
        private int m_iActuallyBuyNum;
        /// <summary>
        /// A positive value is subtracted from the local balance in BuyCardCallback, and any value
        /// other than -1 is put into the popup data.
        /// </summary>
        private double m_dActuallyPayCoins = -1;
        private double m_dActuallyPayGems = -1;

        /// <summary>
        /// Filled by LoadCard; both must be non-null for CreateCardCoroutine to build the card and
        /// for ShowCardWinEffect to show a prize popup.
        /// </summary>
        private Texture m_BgTexture;
        private Texture m_CoverTexture;
        /// <summary>
        /// Download URLs taken from the reply in ParserData.
        /// </summary>
        private string m_strBackgroundPic;
        private string m_strCoverPic;
        /// <summary>
        /// Passed unchanged to LoadLotteryNumberModule and to the prize popup.
        /// </summary>
        private int m_iType;
        private int m_iLayout;
        /// <summary>
        /// One JSON per card, indexed by m_iNowPlayCardIndex, with at least "prize" and
        /// "win_result" read from it. It can be shorter than m_iActuallyBuyNum, which CheckEnd
        /// allows for.
        /// </summary>
        private JSON[] m_CardResultJsonAry;

        private JSON m_CardResultJson;

        /// <summary>
        /// 這次最所有刮刮樂卡片最終的贈獎總額
        /// </summary>
        private double m_dTotalPrize;

        /// <summary>
        /// 這次最所有刮刮樂卡片累積的得獎序號
        /// </summary>
        private Queue<int> m_WinCardNoQueue;

        /// <summary>
        /// 控制中不停檢查結果的Coroutine
        /// 在強制直接快速結局時需要停止它
        /// </summary>
        private Coroutine m_PlayResultCoroutine;

        /// <summary>
        /// 控制中等待贏卡彈窗關閉並設置下一張抽獎卡的Coroutine
        /// 在強制結局時需要停止它
        /// </summary>
        private Coroutine m_SetupNextCardCoroutine;

        /// <summary>
        /// 正在播放第幾張卡片的編號
        /// -1代表初始狀態
        /// </summary>
        private int m_iNowPlayCardIndex = -1;

        /// <summary>
        /// 取用正在播放第幾張卡片的編號
        /// 轉換為表面號碼
        /// </summary>
        private int m_iNowPlayCardNum { get { return m_iNowPlayCardIndex + 1; } }

        /// <summary>
        /// Reset to false before each download pair and set to true by LoadCard even when the
        /// texture is null, so CreateCardCoroutine can tell "arrived but empty" apart from "still
        /// pending".
        /// </summary>
        private bool m_bBgDownloadReady = false;
        private bool m_bCoverDownloadReady = false;

        /// <summary>
        /// 記錄領獎金飛金幣的座標起點
        /// 顆粒數類型飛行可以忽略
        /// </summary>
        private Transform m_CoinTrans;

        /// <summary>
        /// 代表正在強制開獎
        /// </summary>
        private bool m_bIsForceResult;

        /// <summary>
        /// 代表是否還有贏得特獎之類的彈窗在等待顯示
        /// </summary>
        private bool m_bIsWinBoardShow;

        /// <summary>
        /// Start must run before any playback, because UpdateWinResult and ClickShowResult use the
        /// queue created here.
        /// </summary>
        private void Start() {
            //取用類別自己作為開放對外的參考
            m_MonoRef = this;

            //得獎卡片編號佇列初始化
            m_WinCardNoQueue = new Queue<int>();
            // Read here, after the field initializer has already captured the SLCtrl instance.
            m_AudioCtrl = m_SLCtrl.AudioManager;
        }

        /// <summary>
        /// If the reply carried a positive prize and the top bar still exists, the prize is added
        /// to the local coin balance and the display is refreshed when this component is destroyed.
        /// </summary>
        private void OnDestroy() {
            if (m_dTotalPrize > 0 && TopBarManager.MonoRef != null) {
                UserData.Instance.m_dCoinNum += m_dTotalPrize;
                TopBarManager.MonoRef.UpdateCoin(UserData.Instance.m_dCoinNum, true);
            }

            // Clears every reference, including the static MonoRef, so outside callers see null
            // once this instance is gone.
            m_CardCtrl = null;
            m_CardInfoCtrl = null;
            m_AudioCtrl = null;
            m_SLCtrl = null;
            m_MonoRef = null;
        }

        /// <summary>
        /// 顯示遮擋整個畫面的方塊
        /// </summary>
        /// <param name="bShow"></param>
        private void ShowLoadingScreenBlock(bool bShow) {
            // The null check lets the component work when no loading object is assigned.
            if (m_Loading != null) {
                m_Loading.SetActive(bShow);
            }
        }

        /// <summary>
        /// 先向伺服器拿購買狀態
        /// </summary>
        /// <param name="iAmount"></param>
        /// <param name="strCardID"></param>
        /// <param name="dCost"></param>
        /// <param name="costTyp"></param>
        public void BuyCard(int iAmount,string strCardID,double dCost,COST_TYPE costTyp) {
            // The block stays up until BuyCardCallback or CreateCardCoroutine hides it, which
            // stops input during the request.
            ShowLoadingScreenBlock(true);

            // Subscribed before sending so the reply is caught. BuyCardCallback unsubscribes
            // itself, so each BuyCard call gets one callback.
            m_SLCtrl.m_BuySLCallback += BuyCardCallback;
            m_SLCtrl.SendBuySL(iAmount, strCardID, dCost, costTyp);
            // The arguments are kept only so startTest can repeat the same purchase.
            m_iAmount = iAmount;
            m_strCardID = strCardID;
            m_dCost = dCost;
            m_costTyp = costTyp;
        }

        int m_iAmount;
        string m_strCardID;
        double m_dCost;
        COST_TYPE m_costTyp;

        /// <summary>
        /// Waits 0.1 s, then calls BuyCard again with the stored arguments.
        /// </summary>
        private System.Collections.IEnumerator startTest() {
            yield return new WaitForSeconds(0.1f);
            BuyCard(m_iAmount, m_strCardID, m_dCost, m_costTyp);
        }

        /// <summary>
        /// 向伺服器拿到目前的購買狀態後，繼續產生卡片
        /// </summary>
        /// <param name="jsonData"></param>
        private void BuyCardCallback(JSON jsonData) {
            // Unsubscribing first means a later BuyCard does not trigger this handler twice for
            // one reply.
            m_SLCtrl.m_BuySLCallback -= BuyCardCallback;

            // A null reply skips everything and closes the window, hiding the block.
            if (jsonData != null) {
                //抓取伺服器那端回傳的資訊
                ParserData(jsonData); 

                //有狀況
                if (m_iActuallyBuyNum == 0 || m_iUserBuyNum != m_iActuallyBuyNum) {
                    //彈窗訊息，通知狀況
                    JSON extraData = new JSON();
                    // Example: 5 requested, 3 sold, 150 coins charged gives a popup with amount 3
                    // and cost_coin 150; currencies left at -1 are omitted.
                    extraData["amount"] = m_iActuallyBuyNum;
                    if (m_dActuallyPayCoins != -1) {
                        extraData["cost_coin"] =  m_dActuallyPayCoins;
                    }
                    if (m_dActuallyPayGems != -1) {
                        extraData["cost_gem"] = m_dActuallyPayGems;
                    }
                    GameObject soldOutMsgGO = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.SL_SOLDOUT_MSG, extraData, true, true, false);
                    // Only multi-card purchases register the close callback and clear
                    // m_bNoMsgForce, so CreateCardCoroutine waits for this popup to close before
                    // calling PlayMultiple; a single card plays immediately.
                    if(soldOutMsgGO!=null && m_iActuallyBuyNum > 1) {
                        SoldOutPopMsg soldOutMsg = soldOutMsgGO.GetComponent<SoldOutPopMsg>();
                        if (soldOutMsg != null) {
                            soldOutMsg.RegistCloseCallback(SoldOutPopClose);
                            m_bNoMsgForce = false;
                        }
                    }
                }

                //有卡片資訊，才繼續下載卡片圖片後，產生卡片
                if (m_iActuallyBuyNum > 0) {
                    // Mirrors the server-side charge locally so the shown balance matches without
                    // another request.
                    if (m_dActuallyPayCoins > 0) {
                        //刷新金幣，避免伺服器付錢後，客戶端金幣沒有即時扣款
                        UserData.Instance.m_dCoinNum -= m_dActuallyPayCoins;
                        TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum, false);
                    }

                    if (m_dActuallyPayGems > 0) {
                        //刷新寶石，避免伺服器付錢後，客戶端寶石沒有即時扣款
                        UserData.Instance.m_dGemNum -= m_dActuallyPayGems;
                    }

                    // Reset so a second purchase on the same component waits for its own fresh
                    // downloads.
                    m_bBgDownloadReady = false;
                    m_bCoverDownloadReady = false;

                    // Both downloads run at once and report to LoadCard, which sorts them by
                    // texture type, so their completion order does not matter.
                    DownloadTextureData bgData = new DownloadTextureData(m_strBackgroundPic, SLTextureType.BACKGROUND, LoadCard, 3);
                    StartCoroutine(SLCtrl.Instance.LoadTextureByNetURL(bgData));
                    DownloadTextureData coverData = new DownloadTextureData(m_strCoverPic, SLTextureType.COVER, LoadCard, 3);
                    StartCoroutine(SLCtrl.Instance.LoadTextureByNetURL(coverData));

                    // Runs alongside the downloads and polls the ready flags each frame.
                    StartCoroutine(CreateCardCoroutine());
                } else {
                    // Nothing was sold, so the window closes without building a card.
                    m_CardInfoCtrl.ClickXButton(null);
                    ShowLoadingScreenBlock(false);
                }
            } else {
                m_CardInfoCtrl.ClickXButton(null);
                ShowLoadingScreenBlock(false);
            }
            
        }

        /// <summary>
        /// True means no blocking popup is pending. It is set false in BuyCardCallback and back to
        /// true by SoldOutPopClose.
        /// </summary>
        private bool m_bNoMsgForce = true;


        /// <summary>
        /// Close callback of the sold-out popup; it releases the wait before multi-card play
        /// starts.
        /// </summary>
        private void SoldOutPopClose() {
            m_bNoMsgForce = true;
        }


        /// <summary>
        /// 取用建立腳本後返回回來的，關於錢錢流動的transform位置資訊，當作起始點使用
        /// </summary>
        /// <param name="trans"></param>
        private void SetupCoinTrans(Transform trans) {
            // Passed to BuyCardFinished as a callback; ClickCollect later uses this position as
            // the fly-coin origin.
            m_CoinTrans = trans;
        }


        /// <summary>
        /// Three phases: wait for both textures, load the first card's numbers, then start single
        /// or multiple play. Each failure shows its own error code, closes the window and stops.
        /// </summary>
        private System.Collections.IEnumerator CreateCardCoroutine() {
            #region 等待圖片下載完成

            // The timer only grows on frames where a download is pending. It gives up once more
            // than 10 s has accumulated, about 600 frames at 60 fps.
            bool isPicReady = false;
            float fTimer = 0;
            float fMaxWaitTime = 10;
            
            while (!isPicReady) {
                // Yielding at the top means at least one frame passes before the first check.
                yield return null;
                //圖片已經下載完成
                if (m_bBgDownloadReady && m_bCoverDownloadReady) {
                    //Texture可以正常取用
                    if (m_BgTexture != null && m_CoverTexture != null) {
                        // BuyCardFinished sets up the card window, and the card controller is read
                        // from m_CardInfoCtrl only after that call.
                        m_CardInfoCtrl.BuyCardFinished(m_iActuallyBuyNum,SetupCoinTrans);
                        m_CardCtrl = m_CardInfoCtrl.m_ScratchCardCtrl;
                        
                        //這邊是檢查迴圈判斷直接離開用的
                        if (m_CardCtrl == null) {

                            //因為遺失資料所以錯誤訊息中斷查詢
                            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.CLIENT_PROTECT, 17, null, CMD.DEFAULT), true);

                            // A missing card controller ends the coroutine, so no later step runs
                            // on a null m_CardCtrl.
                            m_CardInfoCtrl.ClickXButton(null);
                            yield break;
                        }

                        // Applies the downloaded textures before any number module is loaded.
                        m_CardCtrl.SetImageAndRecovery(m_BgTexture, m_CoverTexture);

                        isPicReady = true;
                    } else {
                        //Error--取到Texture空值

                        //因為產生時發生嚴重錯誤中斷查詢
                        PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.CLIENT_PROTECT, 16, null, CMD.DEFAULT), true);

                        // Both flags were set but a texture is null, so the download arrived
                        // empty.
                        m_CardInfoCtrl.ClickXButton(null);
                        yield break;
                    }

                } else {
                    //這邊設置一個 因為什麼原因導致圖片取不到時的回傳結果
                    //直接結束換頁
                    fTimer += Time.deltaTime;
                    // Also reached when LoadCard reports a failure, because a failure never sets
                    // the ready flags.
                    if (fTimer > fMaxWaitTime) {

                        //因為下載等待逾時所以錯誤訊息中斷查詢
                        PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.CLIENT_PROTECT, 15, null, CMD.DEFAULT), true);

                        m_CardInfoCtrl.ClickXButton(null);
                        yield break;
                    }
                }
                
            }
            #endregion

            #region 設置當下開獎號碼結果
            // Stays false when the result array is null or empty, which sends that case to the
            // error exit below.
            bool bLoadCardModuleSuccess = false;
            if (m_CardResultJsonAry != null && m_CardResultJsonAry.Length > 0) {
                // Index 0 makes m_iNowPlayCardNum equal 1, the number the player sees.
                m_iNowPlayCardIndex = 0;

                // A multi-card purchase also shows the card stack, sized to the full purchase
                // count.
                if (m_iActuallyBuyNum > 1) {
                    bLoadCardModuleSuccess = m_CardCtrl.LoadLotteryNumberModule(m_iType, m_iLayout, m_CardResultJsonAry[m_iNowPlayCardIndex]);
                    m_CardCtrl.SetStackOfCardsDisplay(m_iActuallyBuyNum);
                } else {
                    bLoadCardModuleSuccess = m_CardCtrl.LoadLotteryNumberModule(m_iType, m_iLayout, m_CardResultJsonAry[m_iNowPlayCardIndex]);
                }
            }

            //開獎結果為空的錯誤保護 
            if(!bLoadCardModuleSuccess) {

                //因為沒有繼續進行的理由所以錯誤訊息中斷查詢
                PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.CLIENT_PROTECT, 18, null, CMD.DEFAULT), true);
                // This exit hides the loading block and closes the window after the error message.
                ShowLoadingScreenBlock(false);
                m_CardInfoCtrl.ClickXButton(null);
                yield break;
            }
            #endregion

            #region 開始刮刮樂
            // Cleared so a forced result from an earlier round does not block PlayResultCoroutine.
            m_bIsForceResult = false;
            //單張
            if (m_iActuallyBuyNum == 1) {
                // A single card is handed straight to PlaySingle, with no popup wait.
                ShowLoadingScreenBlock(false);
                m_CardCtrl.PlaySingle();
            } else {
                //有彈窗時等一下開始
                while (!m_bNoMsgForce) {
                    // Spins until SoldOutPopClose sets the flag back to true.
                    yield return null;
                }

                // The block is hidden only after any sold-out popup has closed.
                ShowLoadingScreenBlock(false);
                //多張
                m_CardCtrl.PlayMultiple();

                //因為一抓到資料時卡片現在就開始在刮，需要先關掉窗口，再開啟一次，才能正確顯示開獎結果
                ClickReward();
            }
            #endregion
        }


        /// <summary>
        /// 用來Call返回背景Texture的Callback
        /// </summary>
        /// <param name="bSuccess">有載到嗎</param>
        /// <param name="data">返回的圖片資料</param>
        private void LoadCard(bool bSuccess, DownloadTextureData data) {
            // On failure only an error is logged. The ready flags stay false, so
            // CreateCardCoroutine ends at its timeout.
            if (bSuccess) {
                switch (data.m_TextureType) {
                    case SLTextureType.BACKGROUND:
                        m_BgTexture = data.m_Texture;
                        if (m_BgTexture == null) {
                            Debug.LogError("[SL]LoadCard Bg錯誤啦");
                        }
                        // Set even for a null texture so the waiting coroutine stops polling and
                        // reports the empty texture.
                        m_bBgDownloadReady = true;
                        break;
                    case SLTextureType.COVER:
                        m_CoverTexture = data.m_Texture;
                        if (m_CoverTexture == null) { 
                            Debug.LogError("[SL]LoadCard Cover錯誤啦");
                        }
                        m_bCoverDownloadReady = true;
                        break;
                    default:
                        // An unexpected texture type sets neither flag.
                        Debug.LogError("[SL]LoadCard載到不該載的了");
                        break;
                }
            } else {
                Debug.LogError("[SL]LoadCard載圖失敗了");
            }
        }

        /// <summary>
        /// The pay fields are -1 when the key is missing. Callers use
        /// -1 to mean "not charged in this currency".
        /// </summary>
        private void ParserData(JSON _JsonData) {
            // Reset on every parse so a charge from an earlier purchase never carries into this
            // one.
            m_dActuallyPayCoins = -1;
            m_dActuallyPayGems = -1;
            m_iUserBuyNum = _JsonData.ToInt("user_buy_num");
            m_iActuallyBuyNum = _JsonData.ToInt("actually_buy_num");
            m_dTotalPrize = _JsonData.ToDouble("total_prize");
            // The "coin" and "gem" keys are checked separately, so a reply can charge one
            // currency, both, or neither.
            JSON actuallyPay = _JsonData.ToJSON("actually_pay");
            if (actuallyPay.fields.ContainsKey("coin")) {
                m_dActuallyPayCoins = actuallyPay.ToDouble("coin");
            }

            if (actuallyPay.fields.ContainsKey("gem")) {
                m_dActuallyPayGems = actuallyPay.ToDouble("gem");
            }

            m_strBackgroundPic = _JsonData.ToString("background_pic");
            m_strCoverPic = _JsonData.ToString("cover_pic");
            m_iType = _JsonData.ToInt16("type");
            m_iLayout = _JsonData.ToInt16("layout");
            // Each element is one card's result, consumed in order by index.
            m_CardResultJsonAry = _JsonData.ToArray<JSON>("scratch_result");
        }

        /// <summary>
        /// 在領獎視窗中點按領獎狀態下進行抽獎
        /// </summary>
        public void ClickReward() {
            // Starts the draw first, then opens the redeem window for the sold count.
            CardPlay();
            m_CardInfoCtrl.EnterRedeemWindow(m_iActuallyBuyNum);
        }

       
        /// <summary>
        /// 卡片播放
        /// </summary>
        private void CardPlay() {
            // DrawPrize calls CardPlayFinish when the card finishes, which closes the play loop.
            m_CardCtrl.DrawPrize(CardPlayFinish);
        }

        /// <summary>
        /// 把抽獎結果轉成Enum值返回
        /// </summary>
        /// <param name="strWinResult"></param>
        /// <returns></returns>
        public WIN_TYPE GetWinType(string strWinResult) {
            // The match is exact and case-sensitive, so "Grand", an empty string or null all give
            // NON.
            WIN_TYPE type = WIN_TYPE.NON;
            if (strWinResult == "normal") {
                type = WIN_TYPE.NORMAL;
            } else if (strWinResult == "grand") {
                type = WIN_TYPE.GRAND;
            } else if (strWinResult == "major") {
                type = WIN_TYPE.MAJOR;
            } else if (strWinResult == "minor") {
                type = WIN_TYPE.MINOR;
            } else {
                type = WIN_TYPE.NON;
            }
            return type;
        }


        /// <summary>
        /// 卡片演示播放完成
        /// </summary>
        public void CardPlayFinish() {
            // The handle is kept so ClickShowResult can stop this coroutine.
            m_PlayResultCoroutine = StartCoroutine(PlayResultCoroutine());
        }

        /// <summary>
        /// Handles one finished card: it records the result, then either reveals the final result
        /// or schedules the next card.
        /// </summary>
        private System.Collections.IEnumerator PlayResultCoroutine() {
            //如果數量太多玩家按按鈕強制開獎，這邊不該執行
            if(m_bIsForceResult) {
                // A late DrawPrize callback after a forced result ends here, leaving
                // FastPlayCoroutine as the only driver.
                yield break;
            }

            //更新金錢結果和Queue
            UpdateWinResult();

            #region bug修復--彈跳贏得特獎視窗時卡片動畫會出來
            // Waits one frame before the end check and any prize popup.
            yield return null;
            #endregion

            //判斷是否已經兌換結束
            if (CheckEnd()) {
                // On the last card it waits m_fWaitToFinTime, shows any pending prize popup and
                // waits for it to close, then reveals the result.
                yield return new WaitForSeconds(m_fWaitToFinTime);
                Debug.Log("可以報獎啦~", Debug.PrintLevel.all);
                //這張牌結果顯示後，多張牌結果韻所以有贏
                if (m_WinCardNoQueue != null && m_WinCardNoQueue.Count > 0) {
                    // Set before the popup opens; CardWinEffectCloseCallback clears it and ends
                    // the wait below.
                    m_bIsWinBoardShow = true;
                    ShowCardWinEffect();

                    while (m_bIsWinBoardShow) {
                        yield return null;
                    }
                }

                //結果露出
                ShowCardResult(m_iNowPlayCardNum, true);

                PlayCollectMusic();

                // The collect panel appears only when the whole session won something.
                if (m_dTotalPrize > 0) {
                    m_CardInfoCtrl.ShowCollectResult();
                }
            } else {
                Debug.Log("[SL]Delay to play next card", Debug.PrintLevel.all);

                // Example with the default gap: the next card is drawn about 1 s after this one
                // finishes, plus any popup time.
                m_SetupNextCardCoroutine = StartCoroutine(SetupNextCardCoroutine(m_fMultiCardPlayGap));
            }

            // Cleared so ClickShowResult does not stop a coroutine that has already finished.
            m_PlayResultCoroutine = null;
        }


        /// <summary>
        /// 等待贏卡彈窗關閉後，設置並播放下一張卡片
        /// </summary>
        private System.Collections.IEnumerator SetupNextCardCoroutine(float fWaitTime) {
            // A zero or negative gap skips the wait.
            if(fWaitTime>0) {
                yield return new WaitForSeconds(fWaitTime);
            }

            //這張牌結果顯示後，多張牌結果韻所以有贏
            if (m_WinCardNoQueue != null && m_WinCardNoQueue.Count > 0) {
                m_bIsWinBoardShow = true;
                ShowCardWinEffect();

                while (m_bIsWinBoardShow) {
                    yield return null;
                }

            }

            //還有下一張結果
            m_iNowPlayCardIndex++;

            //牌堆數量控制
            if (m_CardResultJsonAry.Length - m_iNowPlayCardIndex < 7) {
                // The stack only shrinks once fewer than 7 results remain. Example: 10 results at
                // index 4 gives a stack of 6; at index 2 the stack is left unchanged.
                m_CardCtrl.SetStackOfCardsDisplay(m_CardResultJsonAry.Length - m_iNowPlayCardIndex);
            }

            // The next card's numbers are loaded before its draw-out animation plays.
            m_CardCtrl.LoadLotteryNumberModule(m_iType, m_iLayout, m_CardResultJsonAry[m_iNowPlayCardIndex]);
            m_CardCtrl.DrawOutCardAnimation();

            #region bug修復--設置彈跳贏得特獎視窗時因為彈窗關閉後接著進行的動畫
            // Waits one frame so the animation starts before the next draw.
            yield return null;
            #endregion

            //直接再抽一張
            CardPlay();

            // Cleared so ClickShowResult only stops a live coroutine.
            m_SetupNextCardCoroutine = null;
        }

        /// <summary>
        /// 兌換結束ㄌ嗎
        /// </summary>
        /// <returns></returns>
        private bool CheckEnd() {
            bool bIsEnd = false;

            // Example: 5 sold and on card 5 gives a difference of 0, so play ends. With only 3
            // results while 5 were sold, index 2 ends play because 3 <= 2 + 1.
            int iDiffCard = m_iActuallyBuyNum - m_iNowPlayCardNum;
            if (iDiffCard == 0) {
                bIsEnd = true;
            } else if(m_CardResultJsonAry.Length <= m_iNowPlayCardIndex + 1) {
                //拿資料做的防呆機制，如果拿到的資料比刮刮樂數量少，刮ㄉ那張EndGame靠結果資料確認
                bIsEnd = true;
            }

            return bIsEnd;
        }

        /// <summary>
        /// 多張刮刮樂開獎中，直接取得中獎結果，先跳過等待
        /// </summary>
        public void ClickShowResult() {
            // Repeated presses while a forced result is running do nothing.
            if(m_bIsForceResult) {
                return;
            }

            // Both loop coroutines are stopped so they cannot run alongside fast play.
            if(m_PlayResultCoroutine!=null) {
                StopCoroutine(m_PlayResultCoroutine);
            }

            if(m_SetupNextCardCoroutine!=null) {
                StopCoroutine(m_SetupNextCardCoroutine);
            }

            m_bIsForceResult = true;
            // Popups queued by the normal loop are dropped; the fast loop queues its own.
            m_WinCardNoQueue.Clear();
            StartCoroutine(FastPlayCoroutine());
        }

        /// <summary>
        /// Starts from the current index, so the card on screen is processed too, and continues to
        /// the end of the result array.
        /// </summary>
        private System.Collections.IEnumerator FastPlayCoroutine() {
            //還沒玩完的卡片繼續補齊資訊
            for (int i = m_iNowPlayCardIndex; i < m_CardResultJsonAry.Length; i++) {
                m_iNowPlayCardIndex = i;

                // Updates the result window and queues a winning card for each card.
                UpdateWinResult();

                //牌堆數量控制
                if (m_CardResultJsonAry.Length - m_iNowPlayCardIndex < 7) {
                    m_CardCtrl.SetStackOfCardsDisplay(m_CardResultJsonAry.Length - m_iNowPlayCardIndex);
                }

                // Revealed without effects; the final card gets effects after the loop.
                ShowCardResult(m_iNowPlayCardNum, false);

                // A winning card waits the multi-card gap and its popup; any other card waits only
                // the fast gap, 0.1 s by default.
                if (m_WinCardNoQueue != null && m_WinCardNoQueue.Count > 0 ) {
                    yield return new WaitForSeconds(m_fMultiCardPlayGap);
                    m_bIsWinBoardShow = true;
                    ShowCardWinEffect();

                    while (m_bIsWinBoardShow) {
                        yield return null;
                    }
                } else {
                    yield return new WaitForSeconds(m_fFastPlayResultGap);
                }
            }

            // The same ending as PlayResultCoroutine: wait, reveal with effects, play music, and
            // show the collect panel if anything was won.
            yield return new WaitForSeconds(m_fWaitToFinTime);

            // m_iNowPlayCardIndex holds the last loop index here, so the final card is revealed.
            ShowCardResult(m_iNowPlayCardNum, true);

            PlayCollectMusic();

            // The collect panel is again gated on a positive total prize.
            if (m_dTotalPrize > 0) {
                m_CardInfoCtrl.ShowCollectResult();
            }
        }

        /// <summary>
        /// 依照號碼結果，手動顯示開獎結果，超出陣列為防呆範圍
        /// </summary>
        /// <param name="iNo"></param>
        public void ShowCardResult(int iNo,bool bShowEffect = true) {

            // iNo is 1-based; only the upper bound is checked. Example: iNo 3 gives index 2 and
            // needs at least 3 results.
            int iIndex = iNo - 1;

            if (m_CardResultJsonAry.Length > iIndex) {

                m_CardCtrl.ShowResult(m_CardResultJsonAry[iIndex], false);

                string strWinResult = m_CardResultJsonAry[iIndex].ToString("win_result");
                WIN_TYPE type = GetWinType(strWinResult);

                // The prize effect is turned on only for grand, major or minor results when
                // effects are requested. The second argument is true for a single-card purchase.
                if (bShowEffect) {
                    // 號碼相同獲獎效果
                    if (type == WIN_TYPE.GRAND || type == WIN_TYPE.MAJOR || type == WIN_TYPE.MINOR) {
                        m_CardCtrl.SetGetPrizeEffectActive(true, m_iActuallyBuyNum == 1);
                    } else {
                        m_CardCtrl.SetGetPrizeEffectActive(false, m_iActuallyBuyNum == 1);
                    }
                } else {
                    m_CardCtrl.SetGetPrizeEffectActive(false, m_iActuallyBuyNum == 1);
                }
                
            } else {
                Debug.LogError("[SL]超出陣列");
            }
        }

        /// <summary>
        /// 更新獎金結果和對應的卡片編號
        /// </summary>
        private void UpdateWinResult() {
            //撈出資料
            double dPrize = m_CardResultJsonAry[m_iNowPlayCardIndex].ToDouble("prize");
            // Only results above NORMAL are queued for a popup, and the Contains check keeps each
            // card number in the queue at most once.
            string strWinResult= m_CardResultJsonAry[m_iNowPlayCardIndex].ToString("win_result");
            WIN_TYPE type = GetWinType(strWinResult);

            //需要記錄的獎項是大於普通獎的獎項類型，且號碼未重複
            //只有大於號碼獎的獎項才會有號碼獎彈跳提示
            if (type != WIN_TYPE.NORMAL && type != WIN_TYPE.NON && !m_WinCardNoQueue.Contains(m_iNowPlayCardNum)) {
                m_WinCardNoQueue.Enqueue(m_iNowPlayCardNum);
            }

            //金額結果Panel去顯示金額後，如果是大獎會強制貼上編號
            m_CardInfoCtrl.UpdateResultWindow(m_iNowPlayCardNum, dPrize, type);
        }

        /// <summary>
        /// Track numbers are passed through to the audio manager unchanged.
        /// </summary>
        private void PlayCollectMusic() {
            if (m_AudioCtrl != null) {
                m_AudioCtrl.PlayMusic(3, true, true);
            } else {
                Debug.LogError("[SL]音樂音效控制元件參考Missing");
            }
        }

        /// <summary>
        /// Called when a prize popup closes, switching playback back to this track.
        /// </summary>
        private void PlayScrathingBGM() {
            if (m_AudioCtrl != null) {
                m_AudioCtrl.PlayMusic(1, true, true);
            } else {
                Debug.LogError("[SL]音樂音效控制元件參考Missing");
            }
        }

        /// <summary>
        /// 顯示卡片贏獎編號和獲獎金額獎狀
        /// </summary>
        private void ShowCardWinEffect() {
            // Takes one card number and converts it to an index. Example: queue [3] gives index 2,
            // the third result. With an empty queue it plays the collect music instead.
            if (m_WinCardNoQueue != null && m_WinCardNoQueue.Count > 0) {
                int iIndex = m_WinCardNoQueue.Dequeue() - 1;
                if (m_CardResultJsonAry.Length > iIndex) {
                    // The popup's last argument is true for multi-card purchases, and its close
                    // callback is what releases m_bIsWinBoardShow.
                    GameObject getPrizeGO = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.SL_CARD_GETPRIZE, null, true, true, false);

                    ScratchCardGetPrize getPrize = getPrizeGO.GetComponent<ScratchCardGetPrize>();

                    // The popup is shown only when both textures are present.
                    if (m_BgTexture != null && m_CoverTexture != null) {
                        //彈窗關閉時回呼，繼續播放刮卡音樂
                        getPrize.Show(m_BgTexture, m_CoverTexture, m_iType, m_iLayout, m_CardResultJsonAry[iIndex], m_iActuallyBuyNum == 1? false : true, CardWinEffectCloseCallback);
                    }
                } else {
                    Debug.LogError("[SL]超出陣列");
                }
            } else {
                PlayCollectMusic();
            }
        }

        /// <summary>
        /// 中獎編號彈窗收起後，繼續設置播放音樂
        /// </summary>
        private void CardWinEffectCloseCallback() {
            // Music is switched first; clearing the flag then lets the waiting coroutine continue.
            PlayScrathingBGM();
            m_bIsWinBoardShow = false;
        }

        /// <summary>
        /// 按下領獎按鈕，狀態轉領獎後
        /// </summary>
        public void ClickCollect() {
            // With a positive prize, coins fly from m_CoinTrans or, if it is unset, from the world
            // origin, and the window closes 1 s later via Invoke. With no prize it closes at once.
            if(m_dTotalPrize > 0) {
                if(m_CoinTrans != null) {
                    m_SLCtrl.FlyCoin(m_CoinTrans.position, 10);
                } else {
                    m_SLCtrl.FlyCoin(Vector3.zero, 10);
                }

                Invoke(nameof(CloseRootWindow), 1);
            } else {
                CloseRootWindow();
            }
        }

        private void CloseRootWindow() {
            // Closes the card window the same way as the error paths.
            m_CardInfoCtrl.ClickXButton(null);
        }
    }
}
