/*
 * Drives the lobby's left-side column of feature icons, showing or hiding each one from server
 * replies and local state and re-laying out the grid whenever one changes. On Start it subscribes
 * to the lobby's activity-board updates and to the shared purchase callback, hides the VIP icon
 * above VIP level 1, starts a repeating item-page sale request, and sends one-off fish boat and
 * layered gift queries. Each query's callback ends in SetIconSwitch, which indexes m_SwitchIconAry
 * by SwitchIndex, so the array order must match the enum order. Button handlers open popup windows
 * and hand them callbacks that hide or set the matching icon. OnDestroy removes both subscriptions
 * added in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FH_LeftRoot
{
    /// <summary>
    /// One activity-board entry, the page to open and the picture to show, filled from content_url
    /// and pic_url in SetWebViewData and passed as a list to the board window.
    /// </summary>
    public class WebViewData
    {
        public string m_sWebURL = string.Empty;
        public string m_sPicURL = string.Empty;
    }

    public class FH_LobbyLeftRoot : MonoBehaviour
    {
        #region Enum
        /// <summary>
        /// Values double as indexes into m_SwitchIconAry, so ActBoard is slot 0 and MultGift slot
        /// 4; reordering either the enum or the inspector array changes which icon each call
        /// toggles.
        /// </summary>
        public enum SwitchIndex
        {
            ActBoard = 0,
            VIP,
            ItemPage,
            FishBoat,
            MultGift
        }
        #endregion

        /// <summary>
        /// Repositioned after every icon visibility change so the icons that remain visible close
        /// up.
        /// </summary>
        [SerializeField]
        private UIGrid m_Grid;

        [SerializeField]
        private GameObject[] m_SwitchIconAry;

        /// <summary>
        /// Set true by SetWebViewData when at least one board entry arrived and false when none
        /// did; hidden from the inspector but public for other scripts to read.
        /// </summary>
        [HideInInspector]
        public bool m_bCanShowActBoard;

        /// <summary>
        /// Rebuilt from scratch on each activity-board update and handed by reference to the board
        /// window when it opens.
        /// </summary>
        private List<WebViewData> m_WebViewData = new List<WebViewData>();

        /// <summary>
        /// Prefix of the local keys checked for each collectable boat; the boat_id is appended, so
        /// boat 12 gives FishBoatCanPop12.
        /// </summary>
        private string m_sFishBoatID = "FishBoatCanPop";

        private BuyCtrl m_BuyCtrl;

        //update item page step time
        [SerializeField]
        private float m_fUpdateItemPageTime;
        /// <summary>
        /// Handle of the current item-page request routine, kept so BuyComplete can stop it before
        /// starting a fresh one.
        /// </summary>
        private Coroutine m_ItemPageCMDCoroutine;

        [Header("Fish Boat")]
        [SerializeField]
        private GameObject m_FishBoatCollectBtn;
        [SerializeField]
        private GameObject m_FishBoatNormalBtn;

        [Header("ItemPage")]
        [SerializeField]
        private GameObject m_ItemPageEventGObj;

        private void Start()
        {
            // Cached before any request is built, because SendItemPageCMD and the other request
            // builders read pay type and app id from it.
            m_BuyCtrl = BuyCtrl.Instance;

            if (FishHunterLobbyMain.Instance != null)
            {
                FishHunterLobbyMain.Instance.ActBoardUpdateEvent += SetWebViewData;
            }

            // Adds BuyComplete to the shared static purchase delegate; OnDestroy subtracts an
            // equal delegate, which removes it because delegates for the same method on the same
            // instance compare equal.
            BuyCtrl.s_BuyProductCallback = BuyCtrl.s_BuyProductCallback + new Ark.ArkClient.ArkCallback(BuyComplete);

            // Above VIP level 1 the VIP icon is hidden; levels 0 and 1 leave it as set in the
            // scene.
            if (UserData.Instance.m_iVIPLv > 1)
            {
                SetIconSwitch(SwitchIndex.VIP, false);
            }

            // Starts the routine that re-sends the item-page request every m_fUpdateItemPageTime
            // seconds while this component runs coroutines.
            m_ItemPageCMDCoroutine = StartCoroutine(SendItemPageCMD());

            //只有符合等級才能要求
            if (UserData.Instance.m_iLv < ArgsCtrl.Instance.m_iFishBagItemLvLimit)
            {
                // Below the level limit the boat status is never requested and the icon is hidden.
                SetIconSwitch(SwitchIndex.FishBoat, false);
            }
            else
            {
                //call get fish boat status
                SendFishBoatCMD();
            }


            //check mult layered gift need show icon
            SendMultGiftCMD();
        }

        /// <summary>
        /// Undoes both subscriptions from Start so the lobby event and the static purchase delegate
        /// stop calling into this destroyed object.
        /// </summary>
        void OnDestroy()
        {
            if (FishHunterLobbyMain.Instance != null)
            {
                FishHunterLobbyMain.Instance.ActBoardUpdateEvent -= SetWebViewData;
            }

            BuyCtrl.s_BuyProductCallback = BuyCtrl.s_BuyProductCallback - new Ark.ArkClient.ArkCallback(BuyComplete);
        }

        /// <summary>
        /// Forwards the optional CloseEvent and the current entry list to the board window; if the
        /// popup can't be shown nothing happens and CloseEvent is never invoked.
        /// </summary>
        public void OnClickActBoardBtn(System.Action CloseEvent = null)
        {
            GameObject popTemp = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.FH_ACT_BOARD_INFO_MESSAGE);

            if (popTemp != null)
            {
                var actBoardWindow = popTemp.GetComponent<FH_ActBoardWindow>();

                actBoardWindow.SetData(m_WebViewData, CloseEvent);
            }
        }

        public void OnClickVIPBtn()
        {
            JSON vipParam = new JSON();
            // Tells the VIP window it was not opened from a buy window.
            vipParam.fields.Add("isfrombuywindow", false);

            PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.VIP_ALL_INFO_MESSAGE, vipParam);
        }

        public void OnClickItemPageBtn()
        {
            GameObject popTemp = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.FH_ITEM_PAGE_MESSAGE);
            if (popTemp != null)
            {
                // When this window closes, CloseItemPage hides the item-page icon until a later
                // request reply shows it again.
                popTemp.GetComponent<FH_ItemPage.FH_ItemPageMessage>().SetEvent(CloseItemPage);
            }
            else
            {
                OSDebug.Log("Fail Open ItemPage Window");
            }
        }

        #region === fish boat methods ===
        /// <summary>
        /// bIsAuto is forwarded unchanged to the window's RecordLog.
        /// </summary>
        public void OnClickFishBoatBtn(bool bIsAuto = false)
        {
            GameObject popTemp = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.FH_FISH_GAME_MSG);
            if (popTemp != null)
            {
                var fishWindow = popTemp.GetComponent<FH_FishBoat.FH_FishBoatWindow>();
                // The window gets two callbacks: CloseFishBoat sets the icon to the visibility the
                // window passes back, and SwitchFishBoatBtn swaps the collect and normal buttons.
                fishWindow.SetCloseEvent(CloseFishBoat);
                fishWindow.SetBtnIconEvent(SwitchFishBoatBtn);
                fishWindow.RecordLog(bIsAuto);
            }
            else
            {
                OSDebug.Log("Fail Open fishBoat Window");
            }
        }
        #endregion

        #region === multilayered gift methods ===
        public void OnClickMultGiftBtn()
        {
            GameObject popTemp = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.FH_MULT_GIFT);
            if (popTemp != null)
            {
                var windowScript = popTemp.GetComponent<FHMultLayerGift.FHMultLayerGiftWindow>();
                // Closing through the window's icon event hides the layered gift icon; its
                // visibility is only queried again on a new Start.
                windowScript.SetCloseIconEvent(CloseMultGiftIcon);
            }
            else
            {
                OSDebug.Log("Fail Open multGift Window");
            }
        }
        #endregion

        #region =====================Fuctions==============
        //Do item page action
        private IEnumerator SendItemPageCMD()
        {
            //Prepare Data
            JSON _JsData = new JSON();
            // The request carries pay type, language and the event name, and adds app_id only when
            // BuyCtrl has a non-empty one.
            _JsData["pay_type"] = m_BuyCtrl.m_sPayType;
            if (!string.IsNullOrEmpty(m_BuyCtrl.m_sAppID))
            {
                _JsData["app_id"] = m_BuyCtrl.m_sAppID;
            }
            _JsData["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
            _JsData["event"] = "fish_hunter_package_sale";

            //Send Cmd
            NetCnct.Instance.SendCmd(CMD.GET_FISH_HUNTER_PACKAGE_SALE, _JsData, SendItemPageCMDCallBack, CmdData.LEVEL.IGNORE);

            // Waits out the interval after sending, so the first request goes out immediately at
            // Start.
            yield return new WaitForSeconds(m_fUpdateItemPageTime);
            // Instead of looping, the routine starts a new copy of itself and ends, updating the
            // stored handle so StopCoroutine in BuyComplete always targets the live one.
            m_ItemPageCMDCoroutine = StartCoroutine(SendItemPageCMD());
        }

        //Open or Close ItemPage Selection
        private void SendItemPageCMDCallBack(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            // Visibility is decided from the reply: a failed or null reply hides the icon,
            // otherwise it shows only when data exists and has at least one field.
            bool bCanShow = false;
            #region Check Cmd Result
            if (status != Ark.ArkClient.ResultStatus.Success || arkData == null)
            {
                SetIconSwitch(SwitchIndex.ItemPage, false);
                return;
            }

            //Check Status
            JSON jsStatus = arkData.ToJSON("status");
            int iStatusId = jsStatus.ToInt("id");
            if (iStatusId != 0)
            {
                bCanShow = false;
            }
            #endregion

            //check data can get
            if (arkData.fields.ContainsKey("data"))
            {
                var jsData = arkData.ToJSON("data");
                // For example data {} hides the icon, while data with any field shows it and also
                // syncs the event badge to data.event_limit.
                if (jsData != null && jsData.fields.Count > 0)
                {
                    //has data
                    bCanShow = true;

                    //check has event
                    bool hasEvent = jsData.ToBoolean("event_limit");
                    // Checked first so SetActive runs only when the badge actually changes.
                    if (m_ItemPageEventGObj.activeSelf != hasEvent)
                    {
                        m_ItemPageEventGObj.SetActive(hasEvent);
                    }
                }
                else
                {
                    //is no data
                    bCanShow = false;
                }
            }
            else
            {
                //is no data
                bCanShow = false;
            }

            //try set icon
            SetIconSwitch(SwitchIndex.ItemPage, bCanShow);
        }
        #endregion
        #region fish boat function
        //check if can open fish boat
        private void SendFishBoatCMD()
        {
            //Prepare data
            JSON _JsData = new JSON();
            // Only lang and pay_type are sent; the reply's data.enable decides the icon.
            _JsData["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
            _JsData["pay_type"] = m_BuyCtrl.m_sPayType;

            //Send Cmd
            NetCnct.Instance.SendCmd(CMD.GET_FISHING_BOAT_STATUS, _JsData, SendFishBoatCMDCallBack);
        }
        /// <summary>
        /// Handles the one-off boat status reply: stores data.enable in the shared FishHunterData,
        /// toggles the icon from it, registers every free and paid boat with the push manager, and
        /// works out whether to show the collect button and auto-open the window.
        /// </summary>
        private void SendFishBoatCMDCallBack(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            // A failed or empty reply hides the icon, as in the other callbacks.
            if (status != Ark.ArkClient.ResultStatus.Success || arkData == null)
            {
                SetIconSwitch(SwitchIndex.FishBoat, false);
                return;
            }
            JSON jsData = arkData.ToJSON("data");
            if (DragonCtrl.sFishHunterData == null)
            {
                // Created on demand so the enable flag has an object to live in when nothing else
                // has made it yet.
                DragonCtrl.sFishHunterData = new FishHunterData();
            }
            DragonCtrl.sFishHunterData.m_bFishBoatOpen = jsData.ToBoolean("enable");
            //decide fish boat icon show
            SetIconSwitch(SwitchIndex.FishBoat, DragonCtrl.sFishHunterData.m_bFishBoatOpen);


            //check can pop up fish boat window
            bool bCouldPopUp = false;
            bool bCanCollect = false;
            //get type list
            JSON[] freeBoatAry = jsData.ToArray<JSON>("free_boat_list");
            // Every free boat is pushed as NORMAL whatever its status; only entries with status 3
            // affect the buttons and the popup.
            for (int i = 0; i < freeBoatAry.Length; ++i)
            {
                FH_FishBoat.FH_FishBoatPushManager.Instance.PushNotification(freeBoatAry[i], FH_FishBoat.FH_FishBoatPushManager.BoatType.NORMAL);

                if (freeBoatAry[i].ToInt("status") == 3)
                {
                    bCanCollect = true;
                    string sIdTemp = m_sFishBoatID + freeBoatAry[i].ToString("boat_id");
                    // A status-3 boat whose key, FishBoatCanPop plus its boat_id, doesn't hold 1
                    // locally sets the popup flag; one such boat is enough.
                    if (Local.GetInt(sIdTemp) != 1 && !bCouldPopUp)
                    {
                        bCouldPopUp = true;
                    }
                }
            }

            //get vip list
            JSON[] VipBoatAry = jsData.ToArray<JSON>("paid_boat_list");
            // Paid boats go through the same checks but are pushed as VIP.
            for (int i = 0; i < VipBoatAry.Length; ++i)
            {
                FH_FishBoat.FH_FishBoatPushManager.Instance.PushNotification(VipBoatAry[i], FH_FishBoat.FH_FishBoatPushManager.BoatType.VIP);

                if (VipBoatAry[i].ToInt("status") == 3)
                {
                    bCanCollect = true;
                    string sIdTemp = m_sFishBoatID + VipBoatAry[i].ToString("boat_id");
                    if (Local.GetInt(sIdTemp) != 1 && !bCouldPopUp)
                    {
                        bCouldPopUp = true;
                    }
                }
            }

            // With at least one status-3 boat in either list the collect button replaces the
            // normal one.
            SwitchFishBoatBtn(bCanCollect);

            // Auto-open also needs the lobby main instance; without it the flag has no effect.
            if (bCouldPopUp && FishHunterLobbyMain.Instance != null)
            {
                FishHunterLobbyMain.Instance.PopUpFishBoatWindow();
            }
        }
        /// <summary>
        /// Keeps exactly one of the two boat buttons active, collect when bCanCollect is true and
        /// normal otherwise; the boat window calls it too.
        /// </summary>
        private void SwitchFishBoatBtn(bool bCanCollect)
        {
            //can pop up
            if (m_FishBoatCollectBtn.activeSelf != bCanCollect)
            {
                m_FishBoatCollectBtn.SetActive(bCanCollect);
            }

            //no need popup
            if (m_FishBoatNormalBtn.activeSelf == bCanCollect)
            {
                // Normal button state equal to bCanCollect means it is in the wrong state, so it
                // is set to the opposite.
                m_FishBoatNormalBtn.SetActive(!bCanCollect);
            }
        }

        #endregion
        #region Multilayered gift function
        //send cmd for multilayered gift
        private void SendMultGiftCMD()
        {
            //Prepare data
            JSON _JsData = new JSON();
            // Built like the item-page request under the layered sale event name, but sent once
            // from Start and without the IGNORE level argument.
            _JsData["pay_type"] = m_BuyCtrl.m_sPayType;
            if(!string.IsNullOrEmpty(m_BuyCtrl.m_sAppID))
            {
                _JsData["app_id"] = m_BuyCtrl.m_sAppID;
            }
            _JsData["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
            _JsData["event"] = "fish_hunter_layered_sale";

            //Send Cmd
            NetCnct.Instance.SendCmd(CMD.GET_FISH_HUNTER_LAYERED_SALE, _JsData, SendMultGiftCallBack);
        }
        //CMD callback for multilayered gift
        private void SendMultGiftCallBack(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
        {
            #region cancel condition
            //cancel condition
            if (status != Ark.ArkClient.ResultStatus.Success || cmdData == null)
            {
                // A failed or null reply hides the icon.
                SetIconSwitch(SwitchIndex.MultGift, false);
                return;
            }

            JSON gameDataTemp = cmdData.ToJSON("data");

            // A missing or empty data object hides the icon; data with any field shows it.
            if (gameDataTemp == null || gameDataTemp.fields.Count == 0)
            {
                //user can't buy more
                SetIconSwitch(SwitchIndex.MultGift, false);
                return;
            }
            #endregion
            SetIconSwitch(SwitchIndex.MultGift, true);
        }
        #endregion

        /// <summary>
        /// Called through ActBoardUpdateEvent; replaces the list with one entry per act_board_info
        /// element in order, so three elements give three entries and show the icon, while none
        /// leaves the list empty and hides it.
        /// </summary>
        private void SetWebViewData(JSON _Data)
        {
            if (m_WebViewData.Count > 0)
            {
                m_WebViewData.Clear();
            }
            JSON[] boardInfos = _Data.ToArray<JSON>("act_board_info");
            for (int i = 0; i < boardInfos.Length; i++)
            {
                WebViewData data = new WebViewData();
                data.m_sPicURL = boardInfos[i].ToString("pic_url");
                data.m_sWebURL = boardInfos[i].ToString("content_url");
                m_WebViewData.Add(data);
            }
            
            if (m_WebViewData.Count > 0)
            {
                SetIconSwitch(SwitchIndex.ActBoard, true);
                m_bCanShowActBoard = true;
            }
            else if (m_WebViewData.Count == 0)
            {
                SetIconSwitch(SwitchIndex.ActBoard, false);
                m_bCanShowActBoard = false;
            }
        }

        private void CloseItemPage()
        {
            SetIconSwitch(SwitchIndex.ItemPage, false);
        }

        /// <summary>
        /// Takes the visibility the boat window reports instead of always hiding.
        /// </summary>
        private void CloseFishBoat(bool _bActive)
        {
            SetIconSwitch(SwitchIndex.FishBoat, _bActive);
        }

        private void CloseMultGiftIcon()
        {
            SetIconSwitch(SwitchIndex.MultGift, false);
        }

        /// <summary>
        /// Indexes past the end of m_SwitchIconAry are ignored, so with four slots MultGift is
        /// never toggled; the grid is repositioned only when visibility changes, so repeated
        /// identical replies don't re-lay it out.
        /// </summary>
        private void SetIconSwitch(SwitchIndex _Index, bool _bActive)
        {
            if ((int)_Index < m_SwitchIconAry.Length)
            {
                if (m_SwitchIconAry[(int)_Index].activeSelf != _bActive)
                {
                    m_SwitchIconAry[(int)_Index].SetActive(_bActive);
                    m_Grid.Reposition();
                }
            }
        }

        /// <summary>
        /// Runs for every purchase result on the shared delegate: third-party cancel and error are
        /// ignored; on success it rechecks the VIP icon and, unless the purchase carried the
        /// package sale event, restarts the item-page request at once.
        /// </summary>
        private void BuyComplete(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel || status == Ark.ArkClient.ResultStatus.ThirdPartyError)
            {
                return;
            }
            if (status == Ark.ArkClient.ResultStatus.Success)
            {
                if (UserData.Instance.m_iVIPLv > 1)
                {
                    SetIconSwitch(SwitchIndex.VIP, false);
                }

                //check event is limit offer
                if (arkData != null && arkData.fields.Count > 0 && arkData.fields.ContainsKey("data"))
                {
                    // Reads data.game.event; a purchase whose event is fish_hunter_package_sale
                    // leaves the running request routine alone.
                    JSON jsBuyData = arkData.ToJSON("data").ToJSON("game");
                    if (jsBuyData != null)
                    {
                        string sEvent = jsBuyData.ToString("event");
                        if (sEvent != "fish_hunter_package_sale")
                        {
                            // Stopping first keeps one request chain alive; two chains would each
                            // send a request every interval.
                            if (m_ItemPageCMDCoroutine != null)
                            {
                                StopCoroutine(m_ItemPageCMDCoroutine);
                                m_ItemPageCMDCoroutine = null;
                            }

                            m_ItemPageCMDCoroutine = StartCoroutine(SendItemPageCMD());
                        }
                    }
                }
            }
        }
    }
}
