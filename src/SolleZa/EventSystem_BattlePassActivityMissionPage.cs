/*
 * Runs a Unity event page that shows a timed list of activity missions with basic and battle-pass
 * reward tiers, an optional collection counter, a downloaded banner and battle-pass purchase bars.
 * Root and ResetUI hand the event JSON to Launch, which parses it into fields and starts SetUI to
 * fill in the timer, collection, info bars, mission items and banner one frame apart. Mission
 * items raise click events back into this page, which sends collect and purchase requests through
 * m_Ctrl. The controller's callbacks then update item state and play reward fly animations. A
 * separate coroutine polls marker positions every two frames to swap between a scrolling and a
 * pinned purchase bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace SolleZa
{
   public class EventSystem_BattlePassActivityMissionPage : EventSystemPageBase
   {
       [SerializeField]
       private TextAsset m_sTextData;
       [SerializeField]
       private bool m_isTest;
       [SerializeField]
       private Transform m_TempGoCreateTf;
       [SerializeField]
       private UITexture m_BannerTexutre;
       [SerializeField]
       private UITexture m_DefaultBannerTexutre;
       [SerializeField]
       private CountDownTimer m_CountDownTimer;
       [SerializeField]
       private GameObject m_MissionItemTemp;
       [SerializeField]
       private Transform m_MissionCreateTf;
       [SerializeField]
       private UIScrollView m_RootScrollView;
       [SerializeField]
       private UITable m_MissionTabel;
       [SerializeField]
       private EventSystem_BattlePassActivityMissionBPInfoBar[] m_BattleInfoBarAry;
       [SerializeField]
       private UITweener m_DefaultTextureTweener;
       [SerializeField]
       private UITweener m_EventTextureTweener;
       /// <summary>
       /// Created in Start and set to null in OnDestroy; the collect, purchase and VIP paths all
       /// dereference it.
       /// </summary>
       private EventSystem_BattlePaseActivityMissionCtrl m_Ctrl;
       /// <summary>
       /// Rebuilt by CreateMisstionList in the same order as m_MisstionDataList and emptied by
       /// CleanUI; CollectRewardConfirm searches it by mission id.
       /// </summary>
       private List<EventSystem_BattlePassActivityMissionItem> m_MissionItemList;
       /// <summary>
       /// Replaced with a fresh list on every parse; SetMission builds the visible items from it.
       /// </summary>
       private List<ActivityMissionItemData> m_MisstionDataList;
       private Coroutine m_SetUIMailCor;
       private Coroutine m_CreateMissionCor;
       private Coroutine m_DownloadBannerCor;
       /// <summary>
       /// Template item object built once by InitTempGo; it is cloned for the collection item and
       /// passed to every mission item, so it outlives ResetUI.
       /// </summary>
       private GameObject m_BagItemGoTemp;
       /// <summary>
       /// Set by the countdown callback; items created after expiry close their rewards as soon as
       /// their data is applied.
       /// </summary>
       private bool m_isTimesUp;
       /// <summary>
       /// The sale info "purchased" flag: it hides the purchase buttons, suppresses the flash-sale
       /// popup and is copied into each mission's data.
       /// </summary>
       private bool m_isActiveBattlePassReward;
       /// <summary>
       /// Stays at -1 until parsed from "countdown_time".
       /// </summary>
       private double m_dCountDownTime = -1;
       private string m_sBannerUrl = string.Empty;
       private string m_sEventTag = string.Empty;
       private ActivityMissionCollectionInfo m_CollectionInfo;
       [SerializeField]
       private Transform m_CollectionInfoMainTf;
       [SerializeField]
       private Transform m_CollectionItemCreateRootTf;
       [SerializeField]
       private NumberAnimationCurve m_CollectionItemValue;
       private Transform m_CollectionItem;
       private string m_sCollectionItemName = string.Empty;
       private WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();
       //flash sale
       private string m_sFlashSaleID = string.Empty;
       private string m_sProductID = string.Empty;
       private string m_sPayID = string.Empty;
       private string m_sCurrencyID = string.Empty;
       /// <summary>
       /// Stays at -1 until sale info is parsed; it is passed unchanged to the info bars and the
       /// order request.
       /// </summary>
       private float m_fPrice = -1;
       private string m_sBattlePassID = string.Empty;
       private int m_iVpPoint;
       private Coroutine m_CheckPurchaseBarCor;
       [SerializeField]
       private Transform m_LockCheckTf;
       [SerializeField]
       private Transform m_ScrollCheckTf;
       [SerializeField]
       private Transform m_PurchaseBarScroolTf;
       [SerializeField]
       private Transform m_PurchaseBarLockTf;
       /// <summary>
       /// Records which purchase bar is shown: 0 pinned, 1 scrolling, and -1 before the first poll
       /// so that poll always applies a state.
       /// </summary>
       private int m_iPurchaseInfoBarLock = -1;

       /// <summary>
       /// Creates the controller and subscribes its collect and piggy-bank events; OnDestroy later
       /// detaches them and drops the controller.
       /// </summary>
       public override void Start()
       {
           base.Start();
           m_Ctrl = new EventSystem_BattlePaseActivityMissionCtrl();
           RegisterAction();
       }

       /// <summary>
       /// Plays the activation effect on each mission item in list order, 0.1 s apart, so with 5
       /// items the last one starts 0.4 s after the first.
       /// </summary>
       private IEnumerator BattlaePassActiveEffect()
       {
           for (int i = 0; i < m_MissionItemList.Count; i++)
           {
               m_MissionItemList[i].BattlePassActive();
               yield return new WaitForSeconds(0.1f);
           }
       }

       /// <summary>
       /// Loads the "Item" resource and parents a copy under m_TempGoCreateTf at zero position and
       /// unit scale; if the resource is missing, m_BagItemGoTemp stays null.
       /// </summary>
       private void InitTempGo()
       {
           GameObject res = BundleCtrl.Instance.GetResObject("Item") as GameObject;
           if (res != null)
           {
               m_BagItemGoTemp = Instantiate(res, m_TempGoCreateTf);
               m_BagItemGoTemp.transform.localPosition = Vector3.zero;
               m_BagItemGoTemp.transform.localScale = Vector3.one;
           }
       }

       void OnDestroy()
       {
           UnregisterAction();
           m_Ctrl = null;
       }

       private void RegisterAction()
       {
           m_Ctrl.OnCollectActivityMission += CollectRewardConfirm;
           m_Ctrl.OnPiggyBankRoulettePopUp += OnPiggyBankRoulettePopUp;
       }

       /// <summary>
       /// Removes the countdown callback and clears the controller's purchase callback; it runs
       /// from OnDestroy.
       /// </summary>
       private void UnregisterAction()
       {
           m_CountDownTimer.CleanCallback(OnCountDownOverCallback);
           if (m_Ctrl != null)
           {
               m_Ctrl.OnCollectActivityMission -= null;
               m_Ctrl.OnPiggyBankRoulettePopUp -= null;
               m_Ctrl.OnBuyBattlePass = null;
           }
       }

       /// <summary>
       /// Stops any banner download in progress and destroys the downloaded texture, because a
       /// texture created from a web request is not released with the UI.
       /// </summary>
       public override void Clean()
       {
           base.Clean();
           if (m_DownloadBannerCor != null)
           {
               StopCoroutine(m_DownloadBannerCor);
               m_DownloadBannerCor = null;
           }
           if (m_BannerTexutre.mainTexture != null)
           {
               Destroy(m_BannerTexutre.mainTexture);
           }
           m_CollectionInfo = null;
       }

       /// <summary>
       /// First display: builds the item template, then launches. m_OnSetUIFinish fires as soon as
       /// SetUI reaches its first yield, so only the timer is set at that point and the rest fills
       /// in on later frames.
       /// </summary>
       public override void Root(JSON _JsData, EventSystemMessageWindow _EventSystemMessageWindow)
       {
           base.Root(_JsData, _EventSystemMessageWindow);
           InitTempGo();
           Launch(_JsData);
           if (m_OnSetUIFinish != null)
           {
               m_OnSetUIFinish();
           }
       }

       /// <summary>
       /// Re-display with new data: destroys the mission items and the collection item, scrolls
       /// back to the top, then reparses and rebuilds; the item template from Root is reused.
       /// </summary>
       public override void ResetUI(JSON _JsData)
       {
           base.ResetUI(_JsData);
           CleanUI();
           CleanCollection();
           m_RootScrollView.ResetPosition();
           Launch(_JsData);
           if (m_OnSetUIFinish != null)
           {
               m_OnSetUIFinish();
           }
       }

       /// <summary>
       /// On a parse failure it closes the window and shows an error. Otherwise it stops earlier
       /// build coroutines so two builds cannot interleave and restarts SetUI. The position poll
       /// starts only once and keeps running across resets.
       /// </summary>
       private void Launch(JSON _jsData)
       {
           bool isLaunchSucces = ParserJsData(_jsData);
           if (isLaunchSucces == false)
           {
               m_MainWindow.ClickXButton();
               PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, " Data Error ", null);
               return;
           }
           if (m_SetUIMailCor != null)
           {
               StopCoroutine(m_SetUIMailCor);
           }
           if (m_CreateMissionCor != null)
           {
               StopCoroutine(m_CreateMissionCor);
           }
           m_SetUIMailCor = StartCoroutine(SetUI());
           if (m_CheckPurchaseBarCor == null)
           {
               m_CheckPurchaseBarCor = StartCoroutine(CheckPurchaseInfoBarPosition());
           }
           LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENTSYSTEM_SHOW_ACTIVITY_MISSION_PAGE, m_sEventTag);
           // The flash-sale popup is requested only when a sale id was parsed and the pass is not
           // yet purchased.
           if (string.IsNullOrEmpty(m_sFlashSaleID) == false && m_isActiveBattlePassReward == false)
           {
               BuyCtrl.Instance.SendFlashSalePopUp(m_sFlashSaleID, ProductInfo.EventKind.battle_pass_sale);
           }
       }

       /// <summary>
       /// Each step is separated by an end-of-frame wait to spread the work over frames. The banner
       /// comes last because SetMission can call CleanUI, which switches the banner back to the
       /// default.
       /// </summary>
       private IEnumerator SetUI()
       {
           SetCountDownTimer();
           yield return m_WaitForEndOfFrame;
           SetCollectionInfo();
           yield return m_WaitForEndOfFrame;
           SetBattleInfoBarInfo();
           yield return m_WaitForEndOfFrame;
           SetMission();
           yield return m_WaitForEndOfFrame;
           SetTexture();
       }

       /// <summary>
       /// With collection info, it shows the panel, clones the item template under the create root,
       /// fills it with the item's data and a hint popup on click, and animates the value up from
       /// 0. The title is kept for ClickCollectionAboutBtn. Without collection info, the panel is
       /// hidden.
       /// </summary>
       private void SetCollectionInfo()
       {
           if (m_CollectionInfo != null)
           {
               if (m_CollectionInfoMainTf != null)
               {
                   m_CollectionInfoMainTf.gameObject.SetActive(true);
                   GameObject collectionItem = Instantiate(m_BagItemGoTemp, m_CollectionItemCreateRootTf) ;
                   if (collectionItem != null)
                   {
                       m_CollectionItem = collectionItem.transform;
                       m_CollectionItem.localPosition = Vector3.zero;
                       m_CollectionItem.localScale = Vector3.one;
                       Items.ItemObjCtrl itemObjCtrl = collectionItem.GetComponent<Items.ItemObjCtrl>();
                       itemObjCtrl.SetItem(m_CollectionInfo.GetItemInfo.m_StaticData, m_CollectionInfo.GetItemInfo.m_DynamicData, Items.ItemObjCtrl.ClickEvent.ShowPopUpHint, false);
                       itemObjCtrl.CloseAllDetailUI();
                   }
                   m_sCollectionItemName = m_CollectionInfo.GetTitle;
                   m_CollectionItemValue.Play(0, m_CollectionInfo.GetValue);
               }
           }
           else
           {
               if (m_CollectionInfoMainTf != null)
               {
                   m_CollectionInfoMainTf.gameObject.SetActive(false);
               }
           }
       }

       /// <summary>
       /// Every bar gets the same treatment: before purchase the button is shown with the parsed
       /// price and VIP points; after purchase the button is hidden.
       /// </summary>
       private void SetBattleInfoBarInfo()
       {
           for (int i = 0; i < m_BattleInfoBarAry.Length; i++)
           {
               if (m_isActiveBattlePassReward == false)
               {
                   m_BattleInfoBarAry[i].SetPurchaseBtnActive(true);
                   m_BattleInfoBarAry[i].SetPriceAndVp(m_fPrice , m_iVpPoint);
               }
               else
               {
                   m_BattleInfoBarAry[i].SetPurchaseBtnActive(false);
               }
           }
       }

       /// <summary>
       /// If a build is still running, it stops it and destroys the items created so far before
       /// starting again, so no partial list remains.
       /// </summary>
       private void SetMission()
       {
           if (m_CreateMissionCor != null)
           {
               StopCoroutine(m_CreateMissionCor);
               CleanUI();
               m_CreateMissionCor = null;
           }
           m_CreateMissionCor = StartCoroutine(CreateMisstionList(m_MisstionDataList));
       }
       
       /// <summary>
       /// Items are spawned at y -10000, out of view, until the table's Reposition lays them out. A
       /// null or empty list leaves m_MissionItemList untouched.
       /// </summary>
       private IEnumerator CreateMisstionList(List<ActivityMissionItemData> _MissionItemDataList)
       {
           var _CreatePosition = new Vector3(0, -10000);
           if (_MissionItemDataList != null && _MissionItemDataList.Count > 0)
           {
               if (m_MissionItemList != null)
               {
                   m_MissionItemList.Clear();
               }
               m_MissionItemList = new List<EventSystem_BattlePassActivityMissionItem>();
               WaitForEndOfFrame _WaitForFrame = new WaitForEndOfFrame();
               for (var i = 0; i < _MissionItemDataList.Count; i++)
               {
                   var _MissionItem = Instantiate(m_MissionItemTemp, m_MissionCreateTf).GetComponent<EventSystem_BattlePassActivityMissionItem>();
                   if (_MissionItem != null)
                   {
                       _MissionItem.transform.localScale = Vector3.one;
                       _MissionItem.transform.localPosition = _CreatePosition;
                       // Each item reports collect, locked-collect and action clicks back to this
                       // page.
                       _MissionItem.OnClickCollectBtn += OnClickCollectBtn;
                       _MissionItem.OnClickBattlePassCantCollectBtn += OnClickBattlePassCantCollectBtn;
                       _MissionItem.OnClickActionBtn += OnClickActionBtn;
                       m_MissionItemList.Add(_MissionItem);
                       _MissionItem.SetBagItemTempGo(m_BagItemGoTemp);
                       bool _isSetSucess = _MissionItem.SetMisstionByData(_MissionItemDataList[i]);
                       // If the timer has already expired, a freshly filled item closes its reward
                       // immediately.
                       if (_isSetSucess && m_isTimesUp == true)
                       {
                           _MissionItem.CloseReward();
                       }
                       // Yields after every even-indexed item; with 5 items it waits after items
                       // 0, 2 and 4, so the build spans three frames.
                       if (i % 2 == 0)
                       {
                           yield return _WaitForFrame;
                       }
                   }
                   m_MissionTabel.Reposition();
               }
           }
       }
       
       /// <summary>
       /// Destroys each live item object after clearing its collect handler, empties the list and
       /// switches the banner tweeners back to the default texture.
       /// </summary>
       private void CleanUI()
       {
           if (m_MissionItemList != null && m_MissionItemList.Count > 0)
           {
               for (var i = 0; i < m_MissionItemList.Count; i++)
               {
                   if (m_MissionItemList[i] != null && m_MissionItemList[i].gameObject)
                   {
                       m_MissionItemList[i].OnClickCollectBtn = null;
                       Destroy(m_MissionItemList[i].gameObject);
                   }
               }
               m_MissionItemList.Clear();
           }
           SetEventBannerEnable(false);
       }

       /// <summary>
       /// Drops the parsed collection info and destroys the cloned collection item.
       /// </summary>
       private void CleanCollection()
       {
           m_CollectionInfo = null;
           if (m_CollectionItem != null)
           {
               Destroy(m_CollectionItem.gameObject);
           }
       }

       /// <summary>
       /// Removes any earlier callback before registering again, so one expiry does not fire the
       /// handler twice. It also resets the expired flag and the label colour, which turns red on
       /// expiry.
       /// </summary>
       private void SetCountDownTimer()
       {
           m_isTimesUp = false;
           m_CountDownTimer.CleanCallback(OnCountDownOverCallback);
           m_CountDownTimer.SetCountDownTime(m_dCountDownTime, OnCountDownOverCallback);
           m_CountDownTimer.StartCounting();
           m_CountDownTimer.m_TimerLabel.color = Color.white;
       }

       /// <summary>
       /// Sends the mission id with the event tag; the server result comes back through
       /// CollectRewardConfirm.
       /// </summary>
       public void OnClickCollectBtn(string _MissionID)
       {
           m_Ctrl.SendCollectActivityMissionReward(_MissionID , m_sEventTag);
       }

       /// <summary>
       /// Highlights the purchase button on the bar chosen by the same marker test as
       /// CheckPurchaseInfoBarPosition: index 0 when the scroll marker is above the lock marker,
       /// otherwise index 1, so the array needs at least two bars.
       /// </summary>
       public void OnClickBattlePassCantCollectBtn()
       {
           if (m_BattleInfoBarAry != null)
           {
               int index = 0;
               if (m_ScrollCheckTf.position.y > m_LockCheckTf.position.y)
               {
                   index = 0;
               }
               else
               {
                   index = 1;
               }
               m_BattleInfoBarAry[index].PlayBtnForcusAnimation();
           }
       }

       public void OnClickActionBtn(ActivityMissionItemData _Data)
       {
           EventSystemCommonClass.OnMissionAction(_Data);
       }

       private void SetPurchaseBtnEnable(bool _isEnable)
       {
           for (int i = 0; i < m_BattleInfoBarAry.Length; i++)
           {
               m_BattleInfoBarAry[i].SetPurchaseBtnEnable(_isEnable);
           }
       }

       private void SetPurchaseBtnActive(bool _isActive)
       {
           for (int i = 0; i < m_BattleInfoBarAry.Length; i++)
           {
               m_BattleInfoBarAry[i].SetPurchaseBtnActive(_isActive);
           }
       }

       /// <summary>
       /// Disables the buttons and blocks the screen before sending. The callback is attached for
       /// this single order and cleared again in SendBattlePassMakeOrderCallBack.
       /// </summary>
       public void OnClickBattlePassPurchase()
       {

           Debug.Log("OnClickBattlePassPurchase");
           SetPurchaseBtnEnable(false);
           m_Ctrl.OnBuyBattlePass += SendBattlePassMakeOrderCallBack;
           m_Ctrl.SendBattlePassMakeOrder(m_sFlashSaleID, m_sPayID, m_sProductID, m_sCurrencyID, m_fPrice , m_sBattlePassID);
           m_MainWindow.SetLoadingScreenBlock(true);
       }

       /// <summary>
       /// Success requires both the flag and status SUCCESS. On success it reports the purchased
       /// product and refreshes the panel info, unless a VIP popup was shown, in which case
       /// VipLevelUpFinish refreshes later. Purchase buttons are re-enabled only on failure.
       /// </summary>
       private void SendBattlePassMakeOrderCallBack(bool _isSuccess, int _iStatusID , bool _isActiveBattleSuccess)
       {
           m_Ctrl.OnBuyBattlePass = null;
           m_MainWindow.SetLoadingScreenBlock(false);
           if (_isSuccess && _iStatusID == (int)ErrorCode.SUCCESS)
           {
               if (BuyCtrl.Instance.ObtainProductData != null)
               {
                   PurchaseManager.PurchaseSuccess(BuyCtrl.Instance.ObtainProductData);
               }
               if (PopupVipLevelUpFinish() == true)
               {
                   m_MainWindow.ReGetSpecialPAnalInfo();
               }
           }
           else
           {
               SetPurchaseBtnEnable(true);
           }
       }

       /// <summary>
       /// Returns false when it shows the VIP upgrade popup with the current and next levels, which
       /// defers the refresh; returns true when there was no level-up.
       /// </summary>
       private bool PopupVipLevelUpFinish()
       {
           if (m_Ctrl.m_isVipLevelUp)
           {
               VipUpgradeMessageWindow.s_VIPUpFinishCallback += VipLevelUpFinish;
               VIPInfo[] vipInfo = {
                                       m_Ctrl.m_NowVipInfo,
                                       m_Ctrl.m_NextVipInfo
                                   };
               VipUpgradeMessageWindow.TYPE type = VipUpgradeMessageWindow.TYPE.REWARD;
               PopUpMessageCtrl.ShowVIPUpMessage(PopUpMessageCtrl.ToolPanelType.VIP_UPGRADE_MESSAGE, vipInfo, type);
               return false;
           }
           else
           {
               return true;
           }
       }

       /// <summary>
       /// Unsubscribes from the static popup callback so the window no longer holds this page, then
       /// refreshes the panel info.
       /// </summary>
       private void VipLevelUpFinish(int _iIndex)
       {
           VipUpgradeMessageWindow.s_VIPUpFinishCallback -= VipLevelUpFinish;
           m_MainWindow.ReGetSpecialPAnalInfo();
       }

       /// <summary>
       /// Marks the event expired, closes rewards on every item already built and turns the timer
       /// label red.
       /// </summary>
       public void OnCountDownOverCallback()
       {
           m_isTimesUp = true;
           if (m_MissionItemList != null)
           {
               for (int i = 0; i < m_MissionItemList.Count; i++)
               {
                   m_MissionItemList[i].CloseReward();
               }
           }
           m_CountDownTimer.m_TimerLabel.color = Color.red;
       }

       public override void OnExtraMessage(JSON _JsData)
       {
           base.OnExtraMessage(_JsData);
       }

       /// <summary>
       /// Sale fields are overwritten only when "battle_pass_sale_info" is present, so a reset
       /// without it keeps the previous values. Collection info is set only when present; ResetUI
       /// and Clean clear it beforehand.
       /// </summary>
       private bool ParserJsData(JSON _JsData)
       {
           if (m_MisstionDataList != null)
           {
               m_MisstionDataList.Clear();
           }
           m_MisstionDataList = new List<ActivityMissionItemData>();
           
           m_dCountDownTime = _JsData.ToDouble("countdown_time");
           m_sEventTag = _JsData.ToString("event");
           m_sBannerUrl = _JsData.ToString("banner_url");
           if (_JsData.fields.ContainsKey("battle_pass_sale_info") == true)
           {
               var battleInfoJS = _JsData.ToJSON("battle_pass_sale_info");
               m_isActiveBattlePassReward = battleInfoJS.ToBoolean("purchased");
               m_sFlashSaleID = battleInfoJS.ToString("flash_sale_id");
               m_sProductID = battleInfoJS.ToString("product_id");
               m_sPayID = battleInfoJS.ToString("pay_id");
               m_sCurrencyID = battleInfoJS.ToString("currency_id");
               m_fPrice = battleInfoJS.ToFloat("price");
               m_iVpPoint = battleInfoJS.ToInt("vip_point");
               m_sBattlePassID = battleInfoJS.ToString("battle_pass_id");
           }
           JSON[] missionJSList = _JsData.ToArray<JSON>("missions_list");
           ActivityMissionItemData missionItem = null;
           for (int i = 0; i < missionJSList.Length; i++)
           {
               missionItem = new ActivityMissionItemData(missionJSList[i]);
               // Every mission is stamped with the page-wide purchase flag so items can show the
               // battle-pass tier as locked or available.
               missionItem.m_isBattlePassActive = m_isActiveBattlePassReward;
               m_MisstionDataList.Add(missionItem);
               missionItem = null;
           }

           if (_JsData.fields.ContainsKey("collection_info"))
           {
               m_CollectionInfo = new ActivityMissionCollectionInfo(_JsData.ToJSON("collection_info"));
           }

           return true;
       }

       /// <summary>
       /// Stops the coin bank from listening to user data while the roulette popup is up and
       /// resumes when it closes.
       /// </summary>
       public void OnPiggyBankRoulettePopUp(bool _isPopUp)
       {
           if (_isPopUp)
           {
               m_MainWindow.CoinBankListenUserData(false);
           }
           else
           {
               m_MainWindow.CoinBankListenUserData(true);    
           }
       }

       /// <summary>
       /// Ignores a null response or one without "mission_id". It updates the matching item from
       /// the response, then plays reward fly animations only for tiers whose collected flag
       /// changed from the item's previous data.
       /// </summary>
       public void CollectRewardConfirm(JSON _JsData)
       {
           if (_JsData == null) { return;}
           if (_JsData.fields.ContainsKey("mission_id") == false) { return;}
           string missionID = _JsData.ToString("mission_id");

           int iBattlePassStatus = _JsData.ToInt("battle_pass_status");
           bool isBasicRewardCollected = _JsData.ToBoolean("basic_reward_collected");
           bool isBattlePassRewardCollected = _JsData.ToBoolean("battle_pass_reward_collected");

           JSON deltaBalanceJS = _JsData.ToJSON("delta_balance");
           double dCoinValue = deltaBalanceJS.ToDouble("coin");
           double dGemValue = deltaBalanceJS.ToDouble("gem");
           double dTickValue = deltaBalanceJS.ToDouble("ticket");
           int iItemCount = 0;
           if (deltaBalanceJS.fields.ContainsKey("bag_item") == true)
           {
               iItemCount = deltaBalanceJS.ToArray<JSON>("bag_item").Length;
           }

           List<EventSystem_BattlePassActivityMissionItem.RewardTf> rewardTfAry = null;
           EventSystem_BattlePassActivityMissionItem targetMission = null;

           // Built from the whole response and applied to the matched item through ResetStatus.
           ActivityMissionItemData missionItemData = new ActivityMissionItemData(_JsData);
           bool oldBasicStatue = false;
           bool oldBattlePassStatue = false;
           
           // The loop does not stop at the first match; every item with that id is reset, and the
           // last match supplies the old statuses.
           for (var i = 0; i < m_MissionItemList.Count; i++)
           {
               if (missionID.Equals(m_MissionItemList[i].Data.sMissionID))
               {
                   targetMission = m_MissionItemList[i];
                   oldBasicStatue = targetMission.Data.IsBasicRewardCollected;
                   oldBattlePassStatue = targetMission.Data.IsBattlePassRewardCollected;
                   targetMission.ResetStatus(missionItemData);
               }
               else { continue; }
           }
           // Each currency delta flies once because it is set to -1 after use. For example, with a
           // coin delta of 500 and both tiers newly collected with a coin slot, only the basic
           // coin slot flies 500. Bag items are not consumed, so every bag_item slot plays.
           if (targetMission != null)
           {
               if (oldBasicStatue != isBasicRewardCollected)
               {
                   rewardTfAry = targetMission.GetRewardTfData("basic");
                   for (int i = 0; i < rewardTfAry.Count; i++)
                   {
                       if (rewardTfAry[i].m_sType.Equals("coin"))
                       {
                           if (dCoinValue > 0)
                           {
                               GetCoinReward(rewardTfAry[i].m_RootTf , dCoinValue);
                               dCoinValue = -1;
                           }
                       }
                       else if (rewardTfAry[i].m_sType.Equals("gem"))
                       {
                           if (dGemValue > 0)
                           {
                               GetGemReward(rewardTfAry[i].m_RootTf, dGemValue);
                               dGemValue = -1;
                           }
                       }
                       else if (rewardTfAry[i].m_sType.Equals("ticket"))
                       {
                           if (dTickValue > 0)
                           {
                               GetTicketReward(rewardTfAry[i].m_RootTf, dTickValue);
                               dTickValue = -1;
                           }
                       }
                       else if (rewardTfAry[i].m_sType.Equals("bag_item"))
                       {
                           if (iItemCount > 0)
                           {
                               GetItemReward(rewardTfAry[i].m_RootTf);
                           }
                       }
                   }
               }
               if (oldBattlePassStatue != isBattlePassRewardCollected)
               {
                   rewardTfAry = targetMission.GetRewardTfData("battle_pass");
                   for (int i = 0; i < rewardTfAry.Count; i++)
                   {
                       if (rewardTfAry[i].m_sType.Equals("coin"))
                       {
                           if (dCoinValue > 0)
                           {
                               GetCoinReward(rewardTfAry[i].m_RootTf, dCoinValue);
                               dCoinValue = -1;
                           }
                       }
                       else if (rewardTfAry[i].m_sType.Equals("gem"))
                       {
                           if (dGemValue > 0)
                           {
                               GetGemReward(rewardTfAry[i].m_RootTf, dGemValue);
                               dGemValue = -1;
                           }
                       }
                       else if (rewardTfAry[i].m_sType.Equals("ticket"))
                       {
                           if (dTickValue > 0)
                           {
                               GetTicketReward(rewardTfAry[i].m_RootTf, dTickValue);
                               dTickValue = -1;
                           }
                       }
                       else if (rewardTfAry[i].m_sType.Equals("bag_item"))
                       {
                           if (iItemCount > 0)
                           {
                               GetItemReward(rewardTfAry[i].m_RootTf);
                           }
                       }
                   }
               }
           }
       }

       /// <summary>
       /// These four helpers forward the reward slot transform, and the amount where one applies,
       /// to the main window's fly animation.
       /// </summary>
       private void GetCoinReward(Transform _Tf, double _dValue)
       {
           m_MainWindow.PlayFlyCoin(_Tf, _dValue , true);
       }

       private void GetGemReward(Transform _Tf, double _dValue)
       {
           m_MainWindow.PlayFlyGem(_Tf, _dValue , true);
       }

       private void GetTicketReward(Transform _Tf, double _dValue)
       {
           m_MainWindow.PlayFlyTicket(_Tf, _dValue, true);
       }

       private void GetItemReward(Transform _Tf)
       {
           m_MainWindow.PlayFlyItem(_Tf);
       }

       /// <summary>
       /// With no URL, the default banner stays. Otherwise any running download is stopped and a
       /// new one started.
       /// </summary>
       private void SetTexture()
       {
           if (string.IsNullOrEmpty(m_sBannerUrl) == false)
           {
               if (m_DownloadBannerCor != null)
               {
                   StopCoroutine(m_DownloadBannerCor);
                   m_DownloadBannerCor = null;
               }
               m_DownloadBannerCor = StartCoroutine(GetTexture(m_sBannerUrl));
           }
       }

       /// <summary>
       /// On a request error it returns and the default banner stays. On success the downloaded
       /// texture is assigned and the tweeners cross-fade to it.
       /// </summary>
       private IEnumerator GetTexture(string _sUrl)
       {
           UnityWebRequest _req = UnityWebRequestTexture.GetTexture(_sUrl);
           yield return _req.SendWebRequest();
           if (string.IsNullOrEmpty(_req.error) == false)
           {
               yield break;
           }
           else
           {
               m_BannerTexutre.mainTexture = (_req.downloadHandler as DownloadHandlerTexture).texture;
               SetEventBannerEnable(true);
           }
       }

       /// <summary>
       /// Runs for the page's lifetime, checking every two frames whether the scroll marker is
       /// above the lock marker. It toggles the two bars only when the state differs from
       /// m_iPurchaseInfoBarLock, so it does not call SetActive on every frame.
       /// </summary>
       private IEnumerator CheckPurchaseInfoBarPosition()
       {
           while (true)
           {
               if (m_ScrollCheckTf.position.y > m_LockCheckTf.position.y)
               {
                   if (m_iPurchaseInfoBarLock != 0)
                   {
                       m_iPurchaseInfoBarLock = 0;
                       m_PurchaseBarScroolTf.gameObject.SetActive(false);
                       m_PurchaseBarLockTf.gameObject.SetActive(true);
                   }
               }
               else
               {
                   if (m_iPurchaseInfoBarLock != 1)
                   {
                       m_iPurchaseInfoBarLock = 1;
                       m_PurchaseBarScroolTf.gameObject.SetActive(true);
                       m_PurchaseBarLockTf.gameObject.SetActive(false);
                   }
               }
               yield return null;
               yield return null;
           }
       }

       /// <summary>
       /// Cross-fades by playing the event and default tweeners in opposite directions.
       /// </summary>
       private void SetEventBannerEnable(bool _isEnable)
       {
           if (_isEnable)
           {
               m_EventTextureTweener.PlayForward();
               m_DefaultTextureTweener.PlayReverse();
           }
           else
           {
               m_EventTextureTweener.PlayReverse();
               m_DefaultTextureTweener.PlayForward();
           }
       }

       /// <summary>
       /// Fills the localized explanation text with the collection item's title saved by
       /// SetCollectionInfo.
       /// </summary>
       public void ClickCollectionAboutBtn()
       {
           PopUpMessageCtrl.ShowStringPopUpMessage(
               PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
               string.Format(MultLang.GetText(Txt.ACTIVITY_MISSION_COLLECTION_INFO), m_sCollectionItemName));
       }
   }
}
