/*
 * Drives the scratch-card popup through its stages. SetData stores the incoming JSON and card id,
 * then a coroutine waits one frame, subscribes to the SLCtrl card-info callback and requests that
 * card's details; the reply opens the info panel. After a purchase, BuyCardFinished spawns the
 * scratch card under m_OtherWindowTrans and builds either the multi-card result panels or the
 * single-card redeem and finish panels, depending on how many cards were bought. Scratch outcomes
 * then arrive through UpdateResultWindow, and FinishResultWindow moves to the finish stage.
 * ChangeWindow shows and hides the object groups in m_Window, which are indexed by the INFOSTATE
 * value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ScratchLottory
{
    /// <summary>
    /// m_UIPanelSortList, ShowLoadingScreenBlock and ClickXButton are used here without being
    /// declared in this class, so they come from PopUpMessageBaseData; SetData is the entry point.
    /// </summary>
    public class CardInfoWindowManager : PopUpMessageBaseData
    {
        #region 介面程式碼
        [Header("介面程式碼")]
        public CardInfoWindow m_InfoWindow;
        public CardRedeemWindow m_RedeemWindow;
        public CardResultWindow m_ResultWindow;
        #endregion

        #region 介面
        [Serializable]
        public class WindowGobj
        {
            public GameObject m_RUGobj;
            public GameObject m_RDGobj;
            public GameObject m_OtherGobj;
        }
        [Header("開關物件:0:Info,1:Redeem,2:Result,3:Finish ")]
        [Space(5)]
        [Header("4:FinishNoGain,5:Single")]
        [Space(5)]
        [Header("6:SingleFinish,7:SingleFinishNogain")]
        public WindowGobj[] m_Window;
        public GameObject m_InfoWindowRoot;
        public GameObject m_ButtonXGobj;
        public GameObject m_BackgroundGobj;
        public GameObject m_RightWindowGobj;
        public Transform m_OtherWindowTrans;
        #endregion

        #region 私有屬性
        [HideInInspector]
        public ScratchCardCtrl m_ScratchCardCtrl;
        private JSON m_ManagerJsonData;
        private String m_strCardID = String.Empty;
        /// <summary>
        /// Set to true only when exactly one card is bought, and never reset here; it selects the
        /// single-card branch in EnterRedeemWindow and UpdateResultWindow.
        /// </summary>
        private bool m_bSingleCard;
        /// <summary>
        /// Taken from the spawned card in BuyCardFinished and played forward when the SINGLEWINDOW
        /// state is entered.
        /// </summary>
        private TweenPosition m_CardTween;
        private Coroutine m_InitCo;
        /// <summary>
        /// Prefab names; each is looked up in the asset bundle first and in Resources if the bundle
        /// has no match.
        /// </summary>
        private String m_strScratchCard = "ScratchCard";
        private String m_strOtherResult = "OtherResult";
        private String m_strOtherFinish = "OtherFinish";
        private String m_strOtherFinishNoGain = "OtherFinishNoGain";
        private String m_strOtherSingleRedeem = "OtherSingleRedeem";
        private String m_strOtherSingleFinish = "OtherSingleFinish";
        private String m_strOtherSingleFinishNoGain = "OtherSingleFinishNoGain";
        #endregion


        /// <summary>
        /// The loading screen is shown before the card_id check, so an empty id returns with the
        /// screen still up and sends no request.
        /// </summary>
        public override void SetData(JSON Json)
        {
            StartSound();
            LoadingScreen(true);
            m_strCardID = Json.ToString("card_id");
            if(m_strCardID == string.Empty)
            {
                return;
            }
            m_ManagerJsonData = Json;
            // The handle is kept so that OnDestroy can stop the coroutine if the popup closes
            // before it runs.
            m_InitCo = StartCoroutine(InitCoroutine());
        }

        #region 初始化視窗
        private IEnumerator InitCoroutine()
        {
            yield return new WaitForEndOfFrame();
            // The handler is subscribed before the request is sent, so it is already in place
            // whenever the reply arrives.
            SLCtrl.Instance.OnGetSpecifySLInfoCallBack += InfoWindowCallBack;
            SLCtrl.Instance.SendGetSpecifySLCardInfo(m_strCardID);
            m_InfoWindow.LoadTexture(m_ManagerJsonData);
        }
        /// <summary>
        /// A null reply closes the popup and leaves the handler subscribed; OnDestroy removes it.
        /// Only a non-null reply unsubscribes here.
        /// </summary>
        public void InfoWindowCallBack(JSON Json)
        {
            if (Json == null)
            {
                ClickXButton(null);
                return;
            }
            SLCtrl.Instance.OnGetSpecifySLInfoCallBack -= InfoWindowCallBack;
            // OPEN activates the root object first; INFOWINDOW then hides the redeem group and
            // shows the info group.
            ChangeWindow(INFOSTATE.OPEN);
            ChangeWindow(INFOSTATE.INFOWINDOW);
            // Copies price and is_free from the JSON given to SetData into the reply, so the info
            // window gets both the server details and these two values.
            Json["price"] = m_ManagerJsonData.ToJSON("price");
            Json["is_free"] = m_ManagerJsonData.ToBoolean("is_free");
            m_InfoWindow.StartSet(Json, m_strCardID, null);
            // The loading screen is hidden only on this successful path.
            LoadingScreen(false);
        }
        #endregion
        /// <summary>
        /// For several cards, this shows the result stage and the running-total panel, then starts
        /// counting with iBuyNum as the total; FinishResultWindow is called after the last row. For
        /// one card, it only hides the redeem panel.
        /// </summary>
        public void EnterRedeemWindow(int iBuyNum)
        {
            if (!m_bSingleCard)
            {
                ChangeWindow(INFOSTATE.RESULTWINDOW);
                m_ResultWindow.SwitchOtherResult(true);
                m_ResultWindow.StartSet(iBuyNum, FinishResultWindow);
            }
            else if (m_bSingleCard)
            {
                m_RedeemWindow.SwitchSingleRedeem(false);
            }
        }


        #region 結果前處理
        /// <summary>
        /// Hides the close button so it cannot be used while the card is shown, then loads the card
        /// prefab from the bundle, falling back to Resources.
        /// </summary>
        public void BuyCardFinished(int iBuyNum, Action<Transform> CoinTransCallBack = null)
        {
            m_ButtonXGobj.SetActive(false);
            GameObject CardPrefab = null;
            CardPrefab = BundleCtrl.Instance.GetResObject(m_strScratchCard) as GameObject;
            if(CardPrefab == null) { CardPrefab = Resources.Load(m_strScratchCard) as GameObject; }
            GameObject CardObj = Instantiate<GameObject>(CardPrefab);
            CardObj.transform.parent = m_OtherWindowTrans;
            CardObj.transform.localScale = Vector3.one;
            CardObj.transform.localPosition = new Vector3(-170.0f, 60.0f, 0.0f);
            CardObj.SetActive(true);
            m_ScratchCardCtrl = CardObj.GetComponent<ScratchCardCtrl>();
            m_CardTween = CardObj.GetComponent<TweenPosition>();
            int iDepth = this.GetComponent<UIPanel>().depth;
            // The card's layering starts at this panel's depth plus the number of entries in
            // m_UIPanelSortList; for example, depth 10 with 3 entries gives 13.
            m_ScratchCardCtrl.SetInitLayer(iDepth + m_UIPanelSortList.Count);
            PlayScratchBGM();
            // A count above 1 builds the multi-card panels and a count of exactly 1 builds the
            // single-card panels; any other count still spawns the card but builds neither set.
            if (iBuyNum > 1)
            {              
                ///準備多卡結果視窗
                m_ResultWindow.CreateOtherWindow(m_OtherWindowTrans, m_strOtherResult, m_strOtherFinish, m_strOtherFinishNoGain, CoinTransCallBack);
            }
            else if (iBuyNum == 1)
            {
                ///準備單卡
                m_bSingleCard = true;
                // This state reads m_CardTween, which was assigned above, so the card slide plays.
                ChangeWindow(INFOSTATE.SINGLEWINDOW);
                ///準備複卡前讀卡
                m_RedeemWindow.CreateOtherWindow(m_OtherWindowTrans, m_strOtherSingleRedeem);
                ///準備複卡結果
                m_ResultWindow.CreateOtherSingleWindow(m_OtherWindowTrans, m_strOtherSingleFinish, m_strOtherSingleFinishNoGain, CoinTransCallBack);
                // EnterRedeemWindow hides this panel again when the single card is redeemed.
                m_RedeemWindow.SwitchSingleRedeem(true);
            }
        }
        #endregion
        #region 結果處理
        /// <summary>
        /// In single mode the prize only adds to the running total; in multi mode each result
        /// becomes a row in the list.
        /// </summary>
        public void UpdateResultWindow(int iNo , double dPrize, WIN_TYPE eWinType)
        {
            if (m_bSingleCard)
            {
                // A prize of zero or less shows the no-gain panel instead of adding to the total.
                if (dPrize > 0)
                {
                    m_ResultWindow.SingleUpdateLabel(dPrize);
                }
                else
                {
                    m_ResultWindow.SwitchOtherNoGain(true);
                }
            }
            else
            {
                // CreateResultItem ignores a card number it has already added, so repeated reports
                // do not create duplicate rows.
                m_ResultWindow.CreateResultItem(iNo, dPrize, eWinType);
            }
        }
        /// <summary>
        /// CardResultWindow calls this with its accumulated total after the last row. A total of
        /// zero or less shows the no-gain panel, and ResultToFinish then resizes the list panels
        /// for the finish layout.
        /// </summary>
        public void FinishResultWindow(double TotalPrize)
        {
            ChangeWindow(INFOSTATE.FINISHWINDOW);
            if (TotalPrize > 0)
            {
            }
            else
            {
                m_ResultWindow.SwitchOtherNoGain(true);
            }
            m_ResultWindow.ResultToFinish();       
        }
        /// <summary>
        /// Both modes call SwitchOtherFinish(true); which finish panel appears depends on which
        /// panels CardResultWindow created.
        /// </summary>
        public void ShowCollectResult()
        {
            if (!m_bSingleCard)
            {
                m_ResultWindow.SwitchOtherFinish(true);
            }
            else if (m_bSingleCard)
            {
                m_ResultWindow.SwitchOtherFinish(true);
            }
        }
        #endregion
        #region 介面
        /// <summary>
        /// Each stage hides the previous group and shows its own. SINGLEWINDOW also hides the
        /// backdrop and slides the card in, OPEN activates the root, and MOVE recentres it. Any
        /// other state does nothing.
        /// </summary>
        private void ChangeWindow(INFOSTATE NowState)
        {
            switch (NowState)
            {
                case INFOSTATE.INFOWINDOW:
                    OnOffWindow(INFOSTATE.REDEEMWINDOW, false);
                    OnOffWindow(INFOSTATE.INFOWINDOW, true);
                    break;

                case INFOSTATE.REDEEMWINDOW:
                    OnOffWindow(INFOSTATE.INFOWINDOW, false);
                    OnOffWindow(INFOSTATE.REDEEMWINDOW, true);
                    break;

                case INFOSTATE.RESULTWINDOW:
                    OnOffWindow(INFOSTATE.INFOWINDOW, false);
                    OnOffWindow(INFOSTATE.RESULTWINDOW, true);
                    break;

                case INFOSTATE.FINISHWINDOW:
                    OnOffWindow(INFOSTATE.RESULTWINDOW, false);
                    OnOffWindow(INFOSTATE.FINISHWINDOW, true);
                    break;

                case INFOSTATE.SINGLEWINDOW:
                    OnOffWindow(INFOSTATE.INFOWINDOW, false);
                    ClosebackgroundWindow();
                    if (m_CardTween != null)
                    {
                        m_CardTween.PlayForward();
                    }
                    break;

                case INFOSTATE.OPEN:
                    m_InfoWindowRoot.SetActive(true);
                    break;

                case INFOSTATE.MOVE:
                    m_InfoWindowRoot.transform.localPosition = Vector3.zero;
                    break;
            }
        }
        private void OnOffWindow(INFOSTATE State, bool bState)
        {
            int iState = (int)State;
            if (m_Window[iState].m_OtherGobj != null)
            {
                m_Window[iState].m_OtherGobj.SetActive(bState);
            }
            if (m_Window[iState].m_RDGobj != null)
            {
                m_Window[iState].m_RDGobj.SetActive(bState);
            }
            if (m_Window[iState].m_RUGobj != null)
            {
                m_Window[iState].m_RUGobj.SetActive(bState);
            }

        }
        /// <summary>
        /// Hides the close button, the right-hand window and the backdrop together, for the
        /// single-card layout.
        /// </summary>
        private void ClosebackgroundWindow()
        {
            m_ButtonXGobj.SetActive(false);
            m_RightWindowGobj.SetActive(false);
            m_BackgroundGobj.SetActive(false);
        }
        #endregion
        #region 共用
        public void LoadingScreen(bool bActive)
        {
            ShowLoadingScreenBlock(bActive);
        }
        #endregion
        #region 音樂
        /// <summary>
        /// Calls PlayMusic for Bgm3 with both flags false, then for Bgm6 with both flags true.
        /// </summary>
        private void PlayScratchBGM()
        {
            SLCtrl.Instance.AudioManager.PlayMusic((int)Music.Bgm3, false, false);
            SLCtrl.Instance.AudioManager.PlayMusic((int)Music.Bgm6, true, true);
        }

        private void PlayCollectBGM()
        {
            SLCtrl.Instance.AudioManager.PlayMusic((int)Music.Bgm6, false, false);
            SLCtrl.Instance.AudioManager.PlayMusic((int)Music.Bgm4, true, true);
        }

        #endregion
        #region 釋放
        /// <summary>
        /// Stops a pending init coroutine and removes the callback, which also covers a null reply
        /// and a popup destroyed before any reply.
        /// </summary>
        private void OnDestroy()
        {
            if (m_InitCo != null)
            {
                StopCoroutine(m_InitCo);
                m_InitCo = null;
            }
            SLCtrl.Instance.OnGetSpecifySLInfoCallBack -= InfoWindowCallBack;
        }

        #endregion
    }
}
