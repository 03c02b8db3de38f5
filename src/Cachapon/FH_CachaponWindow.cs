/*
 * Runs a capsule-machine draw window: it asks the server for the machine list, turns each entry
 * into a MachineData and creates one machine object per entry, one per frame. It then makes as
 * many shared price buttons as the longest price list and hides the loading screen once every
 * machine has reported back through SetMachineCallBack. Left and right clicks slide between
 * machines with a wrapping index. A draw click checks currency, shows the confirm panel, and on OK
 * sends the buy command. A successful buy chains window and machine animations into the reward
 * window, and MachineEnd shows the result. m_iShowMachineIndex, m_bCanSwitch and m_bCloseWindow
 * are shared across all these paths and gate which actions may run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ark;
using Items;
using System;

namespace Cachapon
{
    public class FH_CachaponWindow : PopUpMessageBase
    {
        #region ==Action==
        /// <summary>
        /// static ---> UI_Mgr
        /// CachaponSwitchEvent
        /// </summary>
        public static Action<bool> CachaponSwitchEvent = null;
        /// <summary>
        /// Raised from OnDestroy, so listeners hear about every teardown, not only closes made
        /// through ClickXBtn.
        /// </summary>
        public static Action CloseCachaponEvent = null;
        #endregion

        #region  ==Serialize==
        [Header("Root Reference")]
        [SerializeField]
        private AudioCtrlManager m_AudioCtrlManager = null;
        [SerializeField]
        private Animator m_WindowAni = null;
        [SerializeField]
        private FH_CachaponAniEvent m_WindowAniEvent = null;
        [SerializeField]
        private GameObject m_FHMachinePrefab = null;
        [SerializeField]
        private GameObject m_CachaponRoot = null;
        [SerializeField]
        private UIGrid m_CachaponMachineGrid = null;
        [SerializeField]
        private TweenPosition m_MachineTweenPos = null;
        [SerializeField]
        private GameObject m_LoadingScreen = null;
        [SerializeField]
        private BoxCollider m_CloseBtnCollider = null;
        /// <summary>
        /// Set by ClickXBtn before the base close runs; both network callbacks return at once when
        /// it is set, so a reply that arrives late never touches a window that is closing.
        /// </summary>
        private bool m_bCloseWindow = false;
        #endregion

        #region  ==Serialize==
        [Header("Machine Parameter")]
        [SerializeField]
        private float m_fMachineInterval = 0;
        [SerializeField]
        private float m_fPositionDuration = 1;
        [SerializeField]
        private float m_fScaleDuration = 1;
        [SerializeField]
        private float m_fAlphaDuration = 1;
        [SerializeField]
        private UITweener.Method m_PosMethod = UITweener.Method.Linear;
        [SerializeField]
        private UITweener.Method m_ScaleInMethod = UITweener.Method.Linear;
        [SerializeField]
        private UITweener.Method m_ScaleOutMethod = UITweener.Method.Linear;
        [SerializeField]
        private UITweener.Method m_AlphaInMethod = UITweener.Method.Linear;
        [SerializeField]
        private UITweener.Method m_AlphaOutMethod = UITweener.Method.Linear;
        /// <summary>
        /// The scale a machine shrinks to when it leaves and grows from when it enters. The zero
        /// default makes machines vanish to a point and grow from a point.
        /// </summary>
        [SerializeField]
        private Vector3 m_v3Scale = Vector3.zero;
        [SerializeField]
        private TweenScale m_ConfirmTweenScale = null;
        [SerializeField]
        private UIWidgetGrid m_ConfirmWidGet = null;
        [SerializeField]
        private UITexture m_ConfirmCurrencyTexutre = null;
        /// <summary>
        /// Becomes true only once the confirm texture has been taken from a machine's currency
        /// texture in SetMachineCallBack. OnDestroy destroys that texture only when this is true.
        /// </summary>
        [SerializeField]
        private bool m_bCanDeleteConfirmTesture = false;
        #endregion

        #region  ==Serialize==
        [SerializeField]
        private UIGrid m_BtnRootGrid = null;
        [SerializeField]
        private GameObject m_BtnPrefab = null;
        [Header("Draw Button")]
        private List<FH_CachaponBtnCtrl> m_PriceBtnList = new List<FH_CachaponBtnCtrl>();
        /// <summary>
        /// Cleared when MoveMachine starts a slide and set again only in FinishMoving. ClickDrawBtn
        /// and ClickInfoBtn also test it, so they do nothing while a slide is in progress.
        /// </summary>
        private bool m_bCanSwitch = true;
        #endregion

        #region ==Serialize==
        [Header("Confirm Panel")]
        [SerializeField]
        private MultLangBehaviour m_ConfirmText = null;
        [SerializeField]
        private UILabel m_ConfirmCurrencyNum = null;
        #endregion

        #region ==Serialize==
        [Header("Obj Array")]
        [SerializeField]
        private GameObject m_BGobj = null;
        [SerializeField]
        private GameObject[] m_SwitchMachineBtnAry = null;
        [SerializeField]
        private GameObject[] m_BGLightGobjAry = null;
        [SerializeField]
        private BoxCollider[] m_WindowColliderAry = null;
        #endregion

        #region ==Serialize==
        [Header("Bg Particle")]
        [SerializeField]
        private ParticleSystemRenderer m_BgParticleRender = null;
        [SerializeField]
        private UIUnityRenderer m_UIUnityRenderer = null;
        [SerializeField]
        private Material[] m_BgParticleMaterial = null;
        #endregion

        #region ==Data==
        /// <summary>
        /// Rebuilt from scratch on each machine-list response. m_iShowMachineIndex indexes into it,
        /// and entries get their m_MachineCtrl only in CreateMachine.
        /// </summary>
        private List<MachineData> m_FHMachineList = new List<MachineData>();
        /// <summary>
        /// The index of the chosen price within the shown machine's m_PriceList, which is the same
        /// as the clicked button's index. It is sent as price_id and read again by
        /// ShowConfirmMessage.
        /// </summary>
        private int m_iPriceID = -1;
        #region ==Error Message Data==
        private string m_sTriggerText = string.Empty, m_sErrorIDText = string.Empty;
        #endregion
        #endregion

        #region ==Data==
        /// <summary>
        /// Set on a successful buy and cleared in MachineEnd, so one purchase shows its result
        /// once.
        /// </summary>
        private bool m_bCanShowResult = false;
        /// <summary>
        /// The draw count of the chosen price. It fills the confirm text, and MachineEnd shows a
        /// result only when it is nonzero.
        /// </summary>
        private double m_dDrawNum = 0;
        /// <summary>
        /// m_iFinishLoadNum counts SetMachineCallBack calls until it matches the machine count.
        /// m_iShowMachineIndex is the machine now on screen and starts at the first entry.
        /// </summary>
        private int m_iShowMachineIndex = 0, m_iFinishLoadNum = 0, m_iTriggerNum = 1;
        private Coroutine m_CreateMachineCo = null;
        /// <summary>
        /// The data object of the last successful buy response. It is read for the currency update
        /// and handed to the reward window.
        /// </summary>
        private JSON m_ResultJs = null;
        private FH_CachaponRewardWindow m_RewardWindowCtrl = null;
        #endregion

        #region ==Enum==
        /// <summary>
        /// Status ids from the buy response that get special handling; any other nonzero id closes
        /// the window.
        /// </summary>
        private enum BuyType
        {
            CURRENCY_NOT_ENOUGH = 352,
            MAX_LIMIT = 354
        }
        #endregion

        #region ==Trigger==
        private bool m_bTrigger = false;
        private int m_iTriggerID = 0;
        #endregion

        #region ==Shake Machine==
        private Coroutine m_ShakeCoroutine = null;
        /// <summary>
        /// The shake time counts down by deltaTime times m_fDeceraseFactor. For example, a duration
        /// of 0.2 with factor 1 lasts about 0.2 s, and with factor 2 about 0.1 s. m_fShakeRange is
        /// the radius of the random offset.
        /// </summary>
        [SerializeField]
        private float m_fShakeDuration = 0.2f, m_fShakeRange = 0.3f, m_fDeceraseFactor = 1;
        #endregion

        #region ==TestClassMode==
        private bool m_bTestTrigger = false;
        #endregion

        public void SetTestTrigger(bool _bTrigger)
        {
        }

        /// <summary>
        /// Feeds the given JSON straight into the machine-list callback with an Ok status, skipping
        /// SendCachaponCMD. The JSON must therefore carry the same status and data layout the
        /// server sends.
        /// </summary>
        public void SetJson(JSON _Js)
        {
            GetCachaponCMDCallBack("TestCachapon", ArkClient.ResultStatus.Ok, _Js, string.Empty, null, null);
        }

        #region ==Base Function==
        /// <summary>
        /// Shows loading before anything else. It stays up until SetMachineCallBack sees every
        /// machine loaded, or until ShowWindow finds an empty list.
        /// </summary>
        void Start()
        {
            ShowLoading(true);
            SortPanelDepth();
            StartSound();

            // A serialized interval of 0 falls back to the grid's cell width, so slides move
            // exactly one grid cell.
            if (m_fMachineInterval == 0)
            {
                m_fMachineInterval = m_CachaponMachineGrid.cellWidth;
            }

            SendCachaponCMD();
        }

        /// <summary>
        /// Removes animation listeners and stops coroutines so that nothing pending calls into
        /// destroyed objects. It frees the confirm texture only when this window assigned it.
        /// </summary>
        void OnDestroy()
        {
            m_WindowAniEvent.m_AnimationTarget.RemoveAllListeners();
            StopAllCoroutines();

            if (m_bCanDeleteConfirmTesture && m_ConfirmCurrencyTexutre != null && m_ConfirmCurrencyTexutre.mainTexture != null)
            {
                Destroy(m_ConfirmCurrencyTexutre.mainTexture);
            }

            if (CloseCachaponEvent != null)
            {
                CloseCachaponEvent();
            }
        }
        #endregion

        #region ==Net==
        /// <summary>
        /// 發送轉蛋機台
        /// </summary>
        private void SendCachaponCMD()
        {
            // Requests every machine ("type" set to "all") in the device language. The reply goes
            // to GetCachaponCMDCallBack.
            JSON Js = new JSON();
            Js["type"] = "all";
            Js["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer(string.Empty);
            NetCnct.Instance.SendCmd(CMD.GET_GASHAPON_MACHINES, Js, GetCachaponCMDCallBack);
        }

        /// <summary>
        /// Checks run in order: transport failure, then a nonzero status id, then enable being
        /// false; each of these closes the window. Only after all three pass is machine_list parsed
        /// into m_FHMachineList and CreateMachine started.
        /// </summary>
        private void GetCachaponCMDCallBack(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            if (m_bCloseWindow)
            {
                return;
            }

            // Keeps the close button unusable while machines are built; ShowWindow turns it back
            // on as its last step.
            m_CloseBtnCollider.enabled = false;

            if (status != ArkClient.ResultStatus.Ok || arkData == null)
            {
                ArkDebug.LogError("GetCachapon Data Error : sArkType=" + arkType + " arkStatus=" + status.ToString() + " error=" + (www != null ? www.error : string.Empty));
                ClickXBtn();
                return;
            }

            JSON JSstatus = arkData.ToJSON("status");
            int iID = JSstatus.ToInt("id");
            string sMsg = JSstatus.ToString("msg");

            // A nonzero status id is shown with the id appended to the generic error text, logged,
            // and the window is closed.
            if (iID != 0)
            {
                string sText = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED) + " " + iID;
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, sText);
                LogCtrl.Instance.AddErrorLog(ErrorType.CMD_ERROR, 214999, "", "");
                ClickXBtn();
                return;
            }

            JSON data = arkData.ToJSON("data");
            // The server reports the feature as off. The global flag and the listeners are updated
            // before the window closes. iID is always 0 here, so the message ends in " 0".
            if (!data.ToBoolean("enable"))
            {
                DragonCtrl.s_bIsCachaponOpen = data.ToBoolean("enable");
                if (CachaponSwitchEvent != null)
                {
                    CachaponSwitchEvent(DragonCtrl.s_bIsCachaponOpen);
                }

                string sText = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED) + " " + iID;
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, sText);
                ClickXBtn();
                return;
            }

            // Clearing first keeps a repeated response from stacking duplicate machines.
            if (m_FHMachineList.Count > 0)
            {
                m_FHMachineList.Clear();
            }
            JSON[] tMachineList = data.ToArray<JSON>("machine_list");
            for (int i = 0; i < tMachineList.Length; ++i)
            {
                MachineData mMachine = new MachineData();
                mMachine.m_sMachineID = tMachineList[i].ToString("machine_id");
                mMachine.m_dCurrencyNum = tMachineList[i].ToDouble("user_currency_value");
                mMachine.m_iBgEffect = tMachineList[i].ToInt("bg_effect");

                // Out-of-range effects fall back to material 0 so SetBgEffect can index safely.
                // For example, with 3 materials, bg_effect 5 becomes 0, and -1 becomes 0.
                if (mMachine.m_iBgEffect >= m_BgParticleMaterial.Length || mMachine.m_iBgEffect < 0)
                {
                    mMachine.m_iBgEffect = 0;
                }

                mMachine.m_sCurrencyType = tMachineList[i].ToString("currency_type");
                mMachine.m_bIsEvent = tMachineList[i].ToBoolean("event_limit");
                mMachine.m_sPicUrl = tMachineList[i].ToString("pic_url");
                mMachine.m_sCurrencyPicUrl = tMachineList[i].ToString("currency_pic_url");

                // Each super_win_list entry becomes an ItemInfo named by its "named" field and
                // built from the whole entry.
                JSON[] tWinList = tMachineList[i].ToArray<JSON>("super_win_list");
                for (int j = 0; j < tWinList.Length; ++j)
                {
                    ItemInfo item = new ItemInfo(tWinList[j].ToString("named"), new ItemInfoDynamic(tWinList[j]));
                    mMachine.m_WinList.Add(item);
                }

                JSON[] tPriceList = tMachineList[i].ToArray<JSON>("price_list");
                for (int j = 0; j < tPriceList.Length; ++j)
                {
                    PriceData mPrice = new PriceData();
                    // A price counts as ready only when both draw_count and amount exist. It is
                    // still added when not ready, so list positions stay aligned with button
                    // indices and price_id, while SetWindowLabel hides it and ClickDrawBtn ignores
                    // it.
                    if (tPriceList[j].fields.ContainsKey("draw_count") && tPriceList[j].fields.ContainsKey("amount"))
                    {
                        mPrice.m_dDrawCount = tPriceList[j].ToDouble("draw_count");
                        mPrice.m_dAmount = tPriceList[j].ToDouble("amount");
                        mPrice.m_bIsReady = true;
                    }

                    mPrice.m_dFreeCount = tPriceList[j].ToDouble("free_draw_count");

                    mMachine.m_PriceList.Add(mPrice);
                }

                m_FHMachineList.Add(mMachine);
            }

            // Stops a creation pass that is still running before starting a new one over the fresh
            // list.
            if (m_CreateMachineCo != null)
            {
                StopCoroutine(m_CreateMachineCo);
                m_CreateMachineCo = null;
            }
            m_CreateMachineCo = StartCoroutine(CreateMachine());
        }

        /// <summary>
        /// 發送抽獎
        /// </summary>
        private void SendResultCMD()
        {
            JSON Js = new JSON();
            // The machine on screen when OK was pressed. price_id is the button/list index stored
            // by ClickDrawBtn.
            Js["machine_id"] = m_FHMachineList[m_iShowMachineIndex].m_sMachineID;
            Js["lang"] = MultLang.NowLangType.ToString();
            Js["price_id"] = m_iPriceID;
            NetCnct.Instance.SendCmd(CMD.BUY_GASHAPON, Js, GetResultCMDCallBack);
        }

        /// <summary>
        /// On success, the window's end animation, the machine's end animation and the currency
        /// update all run, and the reward window opens later from WindowCloseEvent. On a currency
        /// shortfall, input is restored and the window stays open; on any other failure the window
        /// closes.
        /// </summary>
        private void GetResultCMDCallBack(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            if (m_bCloseWindow)
            {
                return;
            }

            // Hides the close button by zero scale while the purchase resolves. It is brought back
            // on a currency shortfall or in CollectRewardCallBack.
            m_CloseBtnCollider.transform.localScale = Vector3.zero;
            if (status != ArkClient.ResultStatus.Ok || arkData == null)
            {
                ArkDebug.LogError("Result Data Error : sArkType=" + arkType + " arkStatus=" + status.ToString() + " error=" + www.error);
                string sText = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED) + " " + (int)status;
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, sText);
                ClickXBtn();
                return;
            }

            JSON JSstatus = arkData.ToJSON("status");
            int iID = JSstatus.ToInt("id");
            string sMsg = JSstatus.ToString("msg");

            if (iID != 0)
            {
                string sText = string.Empty;

                switch (iID)
                {
                    // The server rejected the buy for lack of currency. Loading is hidden and the
                    // colliders and close button return, so the user can try again.
                    case (int)BuyType.CURRENCY_NOT_ENOUGH:
                        ShowLoading(false);
                        sText = MultLang.GetText(MultLangSet.Comm, Txt.CACHAPON_PEARL_NOT_ENOUGH);
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, sText);
                        SwitchCollider(true);
                        m_CloseBtnCollider.transform.localScale = Vector3.one;
                        break;

                    // The limit was reached; the message is shown and the window closes.
                    case (int)BuyType.MAX_LIMIT:
                        sText = MultLang.GetText(MultLangSet.Comm, Txt.CACHAPON_MAX_LIMIT);
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, sText);
                        ClickXBtn();
                        break;

                    default:
                        sText = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED) + " " + iID;
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, sText);
                        ClickXBtn();
                        break;

                }

                // Runs after any failing status id, including the shortfall case where the window
                // stays open.
                LogCtrl.Instance.AddErrorLog(ErrorType.CMD_ERROR, 214999, "", "");
                return;
            }

            // Success Cmd
            m_bCanShowResult = true;

            m_ResultJs = arkData.ToJSON("data");
            // WindowCloseEvent runs when the window animation raises its event, and it removes
            // itself there, so it fires once per purchase.
            m_WindowAniEvent.m_AnimationTarget.AddListener(WindowCloseEvent);
            m_WindowAni.SetBool("winstart", false);
            m_WindowAni.SetBool("winend", true);
            // Locks window and price-button input for the whole draw sequence.
            SwitchCollider(false);

            ShowLoading(false);
            // Every machine using the bought currency type gets the post-purchase balance, because
            // machines can share a currency. SetWindowLabel then recolours the shown machine's
            // prices against the new amount.
            for (int i = 0; i < m_FHMachineList.Count; ++i)
            {
                if (m_FHMachineList[i].m_sCurrencyType == m_ResultJs.ToString("currency_type"))
                {
                    double dAfter = m_ResultJs.ToDouble("after_buy_currency_value");
                    m_FHMachineList[i].m_dCurrencyNum = dAfter;
                    m_FHMachineList[i].m_MachineCtrl.SetCurrencyGrid(dAfter);
                    SetWindowLabel();
                }
            }

            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetAniEnd("Cachapon_End");
        }
        #endregion

        #region ==Local Function==
        /// <summary>
        /// Opens the reward window with the buy result and this window's collect, skip and sound
        /// callbacks, then starts the machine end sequence.
        /// </summary>
        private void WindowCloseEvent()
        {
            m_WindowAniEvent.m_AnimationTarget.RemoveListener(WindowCloseEvent);

            GameObject Go = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.FH_CachaponRewardWindow);
            m_RewardWindowCtrl = Go.GetComponent<FH_CachaponRewardWindow>();
            m_RewardWindowCtrl.SetInit(m_ResultJs, CollectRewardCallBack, SkipCallBack, PlaySoundClip);
            StartCoroutine(CachaponGo());
        }

        /// <summary>
        /// Waits until the end of the frame after the reward window opens. It then shows the fake
        /// toy, listens for MachineEnd, drops layer 1's weight to 0 and plays the machine end
        /// state.
        /// </summary>
        private IEnumerator CachaponGo()
        {
            yield return new WaitForEndOfFrame();
            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SwitchFakeToy(true);
            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.m_AniEvent.m_MachineEnd.AddListener(MachineEnd);
            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetLayerWeight(1, 0);
            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetAniState("Cachapon_Machine_End");
        }

        /// <summary>
        /// Makes one machine per frame, parented to the root at zero scale so none shows until
        /// ShowWindow or MoveMachine scales it up. It tracks the largest price-list count; for
        /// example, counts 2, 4 and 3 give 4 buttons.
        /// </summary>
        private IEnumerator CreateMachine()
        {
            int iMaxBtnNum = 0;
            for (int i = 0; i < m_FHMachineList.Count; ++i)
            {
                FH_CachaponMachineCtrl MachineCtrl = Instantiate(m_FHMachinePrefab).GetComponent<FH_CachaponMachineCtrl>();
                MachineCtrl.transform.parent = m_CachaponRoot.transform;
                MachineCtrl.transform.localPosition = Vector3.zero;
                MachineCtrl.transform.localScale = Vector3.zero;

                m_FHMachineList[i].m_MachineCtrl = MachineCtrl;

                if (m_FHMachineList[i].m_PriceList.Count > iMaxBtnNum)
                {
                    iMaxBtnNum = m_FHMachineList[i].m_PriceList.Count;
                }

                yield return new WaitForEndOfFrame();
            }

            CreatePriceBtn(iMaxBtnNum);

            // The grid is repositioned only after every machine exists, so the layout includes all
            // of them.
            m_CachaponMachineGrid.Reposition();
            InitSetMachine();
        }

        /// <summary>
        /// Each button stores its slot index and reports it to ClickDrawBtn. Buttons are only
        /// added, so the list length equals the count passed in.
        /// </summary>
        private void CreatePriceBtn(int _iBtnNum)
        {
            for (int i = 0; i < _iBtnNum; ++i)
            {
                FH_CachaponBtnCtrl BtnCtrl = Instantiate(m_BtnPrefab).GetComponent<FH_CachaponBtnCtrl>();
                BtnCtrl.transform.parent = m_BtnRootGrid.transform;
                BtnCtrl.transform.localPosition = Vector3.zero;
                BtnCtrl.transform.localScale = Vector3.one;

                BtnCtrl.m_iBtnIndex = i;
                BtnCtrl.OnClickEvent = ClickDrawBtn;

                m_PriceBtnList.Add(BtnCtrl);
            }
        }

        /// <summary>
        /// Starts loading each machine with SetMachineCallBack as its completion hook, wires sound
        /// and background light, and turns particles off. The switch arrows appear only with two or
        /// more machines. Labels are set without currency textures because none are loaded yet.
        /// </summary>
        private void InitSetMachine()
        {
            m_iFinishLoadNum = 0;
            for (int i = 0; i < m_FHMachineList.Count; ++i)
            {
                m_FHMachineList[i].m_MachineCtrl.InitSet(m_FHMachineList[i].m_sPicUrl, m_FHMachineList[i].m_sCurrencyPicUrl, m_FHMachineList[i].m_dCurrencyNum, m_FHMachineList[i].m_sCurrencyType, m_FHMachineList[i].m_WinList, m_FHMachineList[i].m_bIsEvent, SetMachineCallBack);
                m_FHMachineList[i].m_MachineCtrl.m_AniEvent.m_SoundPlay = PlaySoundClip;
                m_FHMachineList[i].m_MachineCtrl.m_AniEvent.m_SwitchBGLight = SwitchBGLight;
                m_FHMachineList[i].m_MachineCtrl.SetMachineParticle(false);
            }

            if (m_FHMachineList.Count > 1)
            {
                for (int i = 0; i < m_SwitchMachineBtnAry.Length; ++i)
                {
                    m_SwitchMachineBtnAry[i].SetActive(true);
                }
            }

            SetWindowLabel(false);
            SetBgEffect();
            StartCoroutine(ShowWindow());
        }

        /// <summary>
        /// Counts completions and acts only on the last one; for example, with 3 machines, the
        /// third call fills textures and hides loading. The counter is reset afterwards, so another
        /// InitSetMachine pass counts from zero again.
        /// </summary>
        private void SetMachineCallBack()
        {
            m_iFinishLoadNum++;
            if (m_iFinishLoadNum == m_FHMachineList.Count)
            {
                for (int i = 0; i < m_FHMachineList[m_iShowMachineIndex].m_PriceList.Count; ++i)
                {
                    // Only slots inside the shown machine's price list get the texture, and only
                    // when GetCurrencyStatus reports true.
                    if (i < m_PriceBtnList.Count && m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.GetCurrencyStatus)
                    {
                        m_PriceBtnList[i].m_CurrencyTexture.mainTexture = m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.GetCurrencyTexture;
                        m_PriceBtnList[i].m_bCanDelete = true;
                    }
                }

                if (m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.GetCurrencyStatus)
                {
                    m_ConfirmCurrencyTexutre.mainTexture = m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.GetCurrencyTexture;
                    m_bCanDeleteConfirmTesture = true;
                }

                m_iFinishLoadNum = 0;
                ShowLoading(false);
            }
        }

        /// <summary>
        /// Waits 0.1 s, starts the window animation, then brings in the first machine with its
        /// start animation, loop, particles and sound. An empty list has no SetMachineCallBack to
        /// hide loading, so it is hidden here. The close button is enabled in both cases.
        /// </summary>
        private IEnumerator ShowWindow()
        {
            yield return new WaitForSeconds(0.1f);

            m_WindowAni.Play("CachaponUI_start", -1, 0);
            if (m_FHMachineList.Count > 0)
            {
                m_FHMachineList[0].m_MachineCtrl.transform.localScale = Vector3.one;
                m_FHMachineList[0].m_MachineCtrl.SetAniState("Cachapon_Machine_Start");
                m_BGobj.SetActive(true);
                m_FHMachineList[0].m_MachineCtrl.SetAniBool("CachaponStart", true);
                m_FHMachineList[0].m_MachineCtrl.CachaponLoopStart();
                m_FHMachineList[0].m_MachineCtrl.SetMachineParticle(true);
                PlaySoundClip(SoundIndex.WINDOW_IN);
            }
            else
            {
                ShowLoading(false);
            }

            m_CloseBtnCollider.enabled = true;
        }

        /// <summary>
        /// Each frame, moves the shown machine to its starting position plus a random point within
        /// a sphere of radius m_fShakeRange. When the time runs out, it restores the exact starting
        /// position.
        /// </summary>
        private IEnumerator ShakeMachine()
        {
            float _fDuration = m_fShakeDuration;
            Vector3 _v3Original = m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.transform.localPosition;

            while (_fDuration > 0)
            {
                m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.transform.localPosition = _v3Original + (UnityEngine.Random.insideUnitSphere * m_fShakeRange);
                _fDuration -= Time.deltaTime * m_fDeceraseFactor;
                yield return new WaitForEndOfFrame();
            }

            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.transform.localPosition = _v3Original;
        }

        /// <summary>
        /// =====FH_CachaponRewardWindow=====
        /// </summary>
        private void CollectRewardCallBack()
        {
            m_WindowAni.SetBool("winend", false);
            m_WindowAni.SetBool("winstart", true);
            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetLayerWeight(1, 1);
            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetAniState("Cachapon_Machine_Start");
            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetAniBool("CachaponStart", true);
            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.CachaponLoopStart();
            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetMachineParticle(true);
            SwitchBGLight(true);
            PlaySoundClip(SoundIndex.WINDOW_IN);

            SwitchCollider(true);
            m_CloseBtnCollider.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Restores the particles that ClickInfoBtn turned off before opening the info window.
        /// </summary>
        private void CloseInfoMessageCallBack()
        {
            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetMachineParticle(true);
        }

        /// <summary>
        /// Stops all sound and background lights, jumps the machine to its end state, and hides the
        /// fake toy.
        /// </summary>
        private void SkipCallBack()
        {
            m_AudioCtrlManager.StopAllSound();
            SwitchBGLight(false);
            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetAniEnd("Cachapon_Machine_End");
            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SwitchFakeToy(false);
        }

        /// <summary>
        /// Wraps the index. For example, with 3 machines, index 2 moving +1 gives 3, which becomes
        /// 0, and index 0 moving -1 gives -1, which becomes 2. The new machine is placed one
        /// interval past the old one in the direction of travel while the root tween moves the
        /// opposite way by the same amount, so the new machine slides into the old one's place.
        /// m_bCanSwitch stays false until FinishMoving.
        /// </summary>
        private void MoveMachine(int iOffsetIndex)
        {
            if (m_bCanSwitch && m_FHMachineList.Count > 1)
            {
                m_bCanSwitch = false;
                int iLastIndex = m_iShowMachineIndex;
                m_iShowMachineIndex += iOffsetIndex;
                if (m_iShowMachineIndex < 0)
                {
                    m_iShowMachineIndex += m_FHMachineList.Count;
                }
                else if (m_iShowMachineIndex >= m_FHMachineList.Count)
                {
                    m_iShowMachineIndex -= m_FHMachineList.Count;
                }

                m_FHMachineList[iLastIndex].m_MachineCtrl.SetAniState("Cachapon_End");
                m_FHMachineList[iLastIndex].m_MachineCtrl.SwitchBool(SetBoolType.WINLIST, true);
                m_FHMachineList[iLastIndex].m_MachineCtrl.SetMachineParticle(false);
                // Positions are relative to the old machine, not the grid, so repeated moves keep
                // stepping outward along x.
                m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.transform.localPosition = m_FHMachineList[iLastIndex].m_MachineCtrl.transform.localPosition + new Vector3(iOffsetIndex * m_fMachineInterval, 0, 0);

                m_FHMachineList[iLastIndex].m_MachineCtrl.SetScaleTo(Vector3.one, m_v3Scale, m_ScaleOutMethod, m_fScaleDuration);
                m_FHMachineList[iLastIndex].m_MachineCtrl.SetAlpha(1, 0, m_AlphaOutMethod, m_fAlphaDuration);
                m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetScaleTo(m_v3Scale, Vector3.one, m_ScaleInMethod, m_fScaleDuration);
                m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetAlpha(0, 1, m_AlphaInMethod, m_fAlphaDuration);

                // Tweens from the root's current position, so a move starts from wherever the
                // previous slide ended. The target's y and z come from this window's own position,
                // not the tween root's.
                m_MachineTweenPos.from = m_MachineTweenPos.transform.localPosition;
                m_MachineTweenPos.to = new Vector3(m_MachineTweenPos.transform.localPosition.x + (-1) * iOffsetIndex * m_fMachineInterval, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
                m_MachineTweenPos.duration = m_fPositionDuration;
                m_MachineTweenPos.method = m_PosMethod;
                m_MachineTweenPos.ResetToBeginning();
                m_MachineTweenPos.enabled = true;
            }
        }

        /// <summary>
        /// For each button: within the price list and ready means fill in and show; otherwise hide.
        /// The price turns red when the balance is below it; for example, a balance of 50 against
        /// 100 is red, and 100 against 100 is white. "N0" shows whole numbers with group
        /// separators.
        /// </summary>
        private void SetWindowLabel(bool _bSetCurrency = true)
        {
            if (m_iShowMachineIndex < m_FHMachineList.Count)
            {
                for (int i = 0; i < m_PriceBtnList.Count; ++i)
                {
                    if (i < m_FHMachineList[m_iShowMachineIndex].m_PriceList.Count)
                    {
                        if (m_FHMachineList[m_iShowMachineIndex].m_PriceList[i].m_bIsReady)
                        {
                            if (_bSetCurrency)
                            {
                                m_PriceBtnList[i].m_CurrencyTexture.mainTexture = m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.GetCurrencyTexture;
                            }
                            m_PriceBtnList[i].m_DrawLabel.text = string.Format(MultLang.GetText(MultLangSet.Comm, Txt.CACHAPON_DRAW_LABEL), m_FHMachineList[m_iShowMachineIndex].m_PriceList[i].m_dDrawCount.ToString("N0"));
                            m_PriceBtnList[i].m_CurrencyLabel.text = m_FHMachineList[m_iShowMachineIndex].m_PriceList[i].m_dAmount.ToString("N0");

                            if (m_FHMachineList[m_iShowMachineIndex].m_dCurrencyNum < m_FHMachineList[m_iShowMachineIndex].m_PriceList[i].m_dAmount)
                            {
                                m_PriceBtnList[i].m_CurrencyLabel.color = Color.red;
                            }
                            else
                            {
                                m_PriceBtnList[i].m_CurrencyLabel.color = Color.white;
                            }

                            // The widget grid is resized after the label text changes so its
                            // layout fits the new width.
                            m_PriceBtnList[i].m_WidgetGrid.InitSize();

                            if (!m_PriceBtnList[i].gameObject.activeSelf)
                            {
                                m_PriceBtnList[i].gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            if (m_PriceBtnList[i].gameObject.activeSelf)
                            {
                                m_PriceBtnList[i].gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        if (m_PriceBtnList[i].gameObject.activeSelf)
                        {
                            m_PriceBtnList[i].gameObject.SetActive(false);
                        }
                    }
                }

                // Repositions after visibility changes so that only the visible buttons are packed
                // together.
                m_BtnRootGrid.Reposition();
                if (_bSetCurrency)
                {
                    m_ConfirmCurrencyTexutre.mainTexture = m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.GetCurrencyTexture;
                }
            }
        }

        /// <summary>
        /// Skips when either renderer is unassigned or there are no machines. The index is already
        /// clamped to the material array during parsing.
        /// </summary>
        private void SetBgEffect()
        {
            if (m_BgParticleRender == null || m_UIUnityRenderer == null || m_FHMachineList.Count == 0)
            {
                return;
            }

            m_BgParticleRender.material = m_BgParticleMaterial[m_FHMachineList[m_iShowMachineIndex].m_iBgEffect];
            m_UIUnityRenderer.material = m_BgParticleMaterial[m_FHMachineList[m_iShowMachineIndex].m_iBgEffect];
        }

        private void ShowLoading(bool _bIsShow)
        {
            m_LoadingScreen.SetActive(_bIsShow);
        }

        /// <summary>
        /// Relies on m_dDrawNum and m_iPriceID having been set by ClickDrawBtn. The panel appears
        /// by replaying its scale tween and is hidden again by zero scale on OK or cancel.
        /// </summary>
        private void ShowConfirmMessage()
        {
            m_ConfirmText.SetLabelString("confirm_text", string.Format(MultLang.GetText(MultLangSet.Comm, Txt.CACHAPON_CONFIRM), m_dDrawNum));
            m_ConfirmCurrencyNum.text = m_FHMachineList[m_iShowMachineIndex].m_PriceList[m_iPriceID].m_dAmount.ToString("N0");
            m_ConfirmWidGet.InitSize();

            m_ConfirmTweenScale.ResetToBeginning();
            m_ConfirmTweenScale.enabled = true;
        }

        /// <summary>
        /// The enum value is cast to int to give the sound index. Calls are skipped when no audio
        /// manager is assigned.
        /// </summary>
        private void PlaySoundClip(SoundIndex _SoundIndex)
        {
            if (m_AudioCtrlManager != null)
            {
                m_AudioCtrlManager.PlaySound((int)_SoundIndex, true);
            }
        }

        private void SwitchBGLight(bool _bActive)
        {
            for (int i = 0; i < m_BGLightGobjAry.Length; ++i)
            {
                m_BGLightGobjAry[i].SetActive(_bActive);
            }
        }

        /// <summary>
        /// Toggles window colliders and price-button colliders together, and sets the shown
        /// machine's WINLIST bool to the opposite of input.
        /// </summary>
        private void SwitchCollider(bool _bActive)
        {
            for (int i = 0; i < m_WindowColliderAry.Length; ++i)
            {
                m_WindowColliderAry[i].enabled = _bActive;
            }

            for (int i = 0; i < m_PriceBtnList.Count; ++i)
            {
                m_PriceBtnList[i].m_Collider.enabled = _bActive;
            }

            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SwitchBool(SetBoolType.WINLIST, !_bActive);
        }

        private void ShowLog(string _sText, bool _bIsError = false)
        {
        }
        #endregion

        #region  ==Button Event==
        /// <summary>
        /// Sets the close flag before the base close, so network replies still pending are ignored.
        /// </summary>
        public void ClickXBtn()
        {
            m_bCloseWindow = true;
            base.ClickXButton(null);
        }

        public void ClickRightBtn()
        {
            if (m_FHMachineList.Count == 0)
            {
                return;
            }

            PlaySoundClip(SoundIndex.BTN_CLICK);
            MoveMachine(1);
        }

        public void ClickLeftBtn()
        {
            if (m_FHMachineList.Count == 0)
            {
                return;
            }

            PlaySoundClip(SoundIndex.BTN_CLICK);
            MoveMachine(-1);
        }

        /// <summary>
        /// The button index is also the index into the shown machine's price list. Both the
        /// shortfall check here and the server's CURRENCY_NOT_ENOUGH reply can stop a purchase, and
        /// this check runs before the confirm panel opens.
        /// </summary>
        public void ClickDrawBtn(int _iBtnIndex)
        {
            if (m_FHMachineList.Count == 0)
            {
                return;
            }

            if (m_bCanSwitch && m_FHMachineList[m_iShowMachineIndex].m_PriceList[_iBtnIndex].m_bIsReady)
            {
                if (m_FHMachineList[m_iShowMachineIndex].m_dCurrencyNum < m_FHMachineList[m_iShowMachineIndex].m_PriceList[_iBtnIndex].m_dAmount)
                {
                    string sText = MultLang.GetText(MultLangSet.Comm, Txt.CACHAPON_PEARL_NOT_ENOUGH);
                    PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, sText);
                    return;
                }

                PlaySoundClip(SoundIndex.BTN_CLICK);
                m_iPriceID = _iBtnIndex;
                m_dDrawNum = m_FHMachineList[m_iShowMachineIndex].m_PriceList[_iBtnIndex].m_dDrawCount;
                m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetMachineParticle(false);
                ShowConfirmMessage();
            }
        }

        /// <summary>
        /// Turns off particles and opens the info window with the machine id. Particles come back
        /// through CloseInfoMessageCallBack.
        /// </summary>
        public void ClickInfoBtn()
        {
            if (m_FHMachineList.Count == 0)
            {
                return;
            }

            if (m_bCanSwitch)
            {
                m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetMachineParticle(false);
                JSON InfoJs = new JSON();
                InfoJs["id"] = m_FHMachineList[m_iShowMachineIndex].m_sMachineID;
                GameObject Go = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.FH_CachaponInfoWindow);
                if (Go != null)
                {
                    Go.GetComponent<FH_CachaponInfoWindow>().InitInfoData(InfoJs, PlaySoundClip, CloseInfoMessageCallBack);
                }
            }
        }

        /// <summary>
        /// Hides the confirm panel and shows loading before sending; GetResultCMDCallBack hides
        /// loading again.
        /// </summary>
        public void ClickConfirmOK()
        {
            PlaySoundClip(SoundIndex.BTN_CLICK);
            m_ConfirmTweenScale.transform.localScale = Vector3.zero;
            ShowLoading(true);
            SendResultCMD();
        }

        /// <summary>
        /// Hides the confirm panel and restores the particles that ClickDrawBtn turned off.
        /// </summary>
        public void ClickConfirmCancel()
        {
            PlaySoundClip(SoundIndex.BTN_CLICK);
            m_ConfirmTweenScale.transform.localScale = Vector3.zero;
            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetMachineParticle(true);
        }
        #endregion

        #region ==Tween CallBack==
        /// <summary>
        /// Completes a slide started by MoveMachine. It refreshes labels and background for the new
        /// machine, starts its loop, and re-opens switching and drawing.
        /// </summary>
        public void FinishMoving()
        {
            SetWindowLabel();
            SetBgEffect();

            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetAniState("Cachapon_Start");
            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.CachaponLoopStart();
            m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SetMachineParticle(true);

            m_bCanSwitch = true;
        }

        /// <summary>
        /// Acts only while a purchase result is pending with a nonzero draw count. It removes
        /// itself as a listener and clears the flag, so the reward result is shown once.
        /// </summary>
        public void MachineEnd()
        {
            if (m_dDrawNum != 0 && m_bCanShowResult)
            {
                SwitchBGLight(false);
                m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.m_AniEvent.m_MachineEnd.RemoveListener(MachineEnd);
                m_bCanShowResult = false;
                m_RewardWindowCtrl.ShowResult();
                m_FHMachineList[m_iShowMachineIndex].m_MachineCtrl.SwitchFakeToy(false);
            }
        }
        #endregion
    }
}
