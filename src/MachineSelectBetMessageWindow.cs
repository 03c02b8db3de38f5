/*
 * Shows the bet-selection popup for one machine and passes the chosen bet on to the machine menu
 * so the machine can be entered. InitUI has to run first. It stores the machine data and ID and
 * reads the minimum jackpot bet and jackpot type from JackpotNumberCount: per machine in the
 * lobby, or from the HRC_LAYER_A top bar elsewhere. It then fills one SelectBetButton per bet
 * entry, lays out the background, logo, preview and labels, and picks a jackpot rule panel in
 * SetJPRule. While the component is enabled, Update refreshes that panel each frame. A click on a
 * button's on or jackpot-on object reaches Select, which stores the bet, plays a sound, advances
 * the tutorial and enters the machine half a second later through DelayEnter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * 下注選單
 */
public class MachineSelectBetMessageWindow : PopUpMessageBase {

    /// <summary>
    /// Indices into m_JackpotRuleAry used by SetJPRule, so the inspector array must hold the
    /// matching panel at each index that can be chosen, up to index 8.
    /// </summary>
    private const int JP_RULE_NORMAL = 0;
    private const int JP_RULE_LIMIT = 1;
    private const int JP_RULE_MUST_HIT = 2;
    private const int JP_RULE_INGAME = 3;
    private const int JP_RULE_HR = 4;
    private const int JP_RULE_MULTI = 5;
    private const int JP_RULE_INGAME_PROGRESSIVE = 6;
    private const int JP_RULE_INGAME_PROGRESSIVE_GOLDEN_REEL_FRAME = 7;
    private const int JP_RULE_INGAME_PROGRESSIVE_DRAGON_GATE_FRAME = 8;

    /// <summary>
    /// Layout values applied by SetUiBg: the big layout uses frame 885, black 841 and puts the
    /// floating object at the origin, while the small one uses 785 and 748 and lifts it 52 units.
    /// </summary>
    private readonly Vector3 BIG_PREVIEW_POSITION = new Vector3(0, 0);
    private readonly Vector3 SMALL_PREVIEW_POSITION = new Vector3(0, 52);
    private const int BIG_BG_FRAME_HEIGHT = 885;
    private const int SMALL_BG_FRAME_HEIGHT = 785;
    private const int BIG_BG_BLACK_HEIGHT = 841;
    private const int SMALL_BG_BLACK_HEIGHT = 748;

    #region foot variable
    /// <summary>
    /// Set by InitUI, which overwrites it without a check, or by the SetMachineData setter, which
    /// only fills it while it is null.
    /// </summary>
    public MachineData m_MachineData;
    /// <summary>
    /// Buttons are matched to bet entries by index, so entries beyond the list's count get no
    /// button.
    /// </summary>
    public List<SelectBetButton> m_SelectButton = new List<SelectBetButton>();
    public SetPicMultLang m_MachineLogoMultlang;
    public UISprite m_LogoSprite;
    public UISprite m_PreviewSprite;
    public UISprite m_GameFaceSprite;
    public UISprite m_SpecialSprite;
    public UISprite m_Special2Sprite;
    public UILabel m_MaxLineLabel;
    public Transform m_FloatObjTf;
    public UISprite m_UIBgFrameSprite;
    public UISprite m_UIBgBlackSrpite;
    public GameObject m_TutorialObj;
    public UILabel m_MachineNameLabel;

    /// <summary>
    /// Copied from the machine data in InitUI and used as the key for every per-machine jackpot
    /// lookup, the log events and the rule panel's Init.
    /// </summary>
    private string m_sMachineID = string.Empty;
    /// <summary>
    /// In the lobby this comes from GetJackpotNumType; elsewhere it is set to JACKPOT_1 only when
    /// the top-bar coin is positive, otherwise it keeps its default. It decides the button jackpot
    /// flags, the background size and what the rule panel reads.
    /// </summary>
    private JACKPOT_NUM_TYPE m_TYPE;

    /// <summary>
    /// The panel chosen by SetJPRule; while it is null, UpdateJPValue disables this component.
    /// </summary>
    private SelectBetMessage_JackpotRule_Base m_JackpotRule;
    public SelectBetMessage_JackpotRule_Base[] m_JackpotRuleAry;

    /// <summary>
    /// Parent for the Atlantis panel that SetJPRule instantiates at runtime.
    /// </summary>
    public Transform m_JPUITrans;

    // 避免連點
    private bool m_bIsAlreadySelectBet = false;

    // Bet Data
    private int args_ID;
    /// <summary>
    /// Holds, together with args_ID, the bet picked in Select until DelayEnter passes both on half
    /// a second later.
    /// </summary>
    private int args_total_Bet;

    // Atlantis
    public string m_AtlantisJpName = string.Empty;
    #endregion

    #region MonoBehaviour function

    /// <summary>
    /// Paired with OnDisable: the lobby bar panel is made static while the popup lives and released
    /// when it is disabled.
    /// </summary>
    private void Start() {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        EfficacyControler.SetLobbyBarPanelStatic(true);
    }

    private void Update() {
        UpdateJPValue();
    }

    private void OnDisable() {
        EfficacyControler.SetLobbyBarPanelStatic(false);
    }

    /// <summary>
    /// Write-only; a second assignment is ignored once a machine is stored.
    /// </summary>
    public MachineData SetMachineData {
        set {
            if (m_MachineData == null) {
                m_MachineData = value;
            }
        }
    }
    #endregion

    /// <summary>
    /// Update calls this each frame. Because it disables the component as soon as no rule is set,
    /// InitUI must set the rule before the first Update, or the panel is never refreshed.
    /// </summary>
    private void UpdateJPValue() {        
        if (m_JackpotRule != null) {
            m_JackpotRule.UpdateUI();
        }
        else {
            this.enabled = false;
        }
    }

    /// <summary>
    /// Finds the machine's jackpot event, maps it to one panel from m_JackpotRuleAry (or an
    /// instantiated Atlantis panel), then activates and initialises that panel.
    /// </summary>
    private void SetJPRule() {

        JackpotEvent _JPE = JackpotEvent.NONE;
        // Jackpot types are tried in this order and the first event other than NONE wins; if all
        // six return NONE, the lobby branch clears the rule.
        _JPE = JackpotNumberCount.MonoRef.GetJPEvent(m_sMachineID, JackpotType.JACKPOT);
        if (_JPE == JackpotEvent.NONE) {
            _JPE = JackpotNumberCount.MonoRef.GetJPEvent(m_sMachineID, JackpotType.INGAME);
        }
        if (_JPE == JackpotEvent.NONE) {
            _JPE = JackpotNumberCount.MonoRef.GetJPEvent(m_sMachineID, JackpotType.PROGRESSIVE);
        }
        if (_JPE == JackpotEvent.NONE) {
            _JPE = JackpotNumberCount.MonoRef.GetJPEvent(m_sMachineID, JackpotType.GRAND);
        }   
        if (_JPE == JackpotEvent.NONE) {
            _JPE = JackpotNumberCount.MonoRef.GetJPEvent(m_sMachineID, JackpotType.ATLANTIS_GRAND);
        }
        if (_JPE == JackpotEvent.NONE) {
            _JPE = JackpotNumberCount.MonoRef.GetJPEvent(m_sMachineID, JackpotType.ATLANTIS_MAJOR);
        }

        // Only the lobby maps events to panels; outside it the HR panel is used only when no rule
        // exists yet and the top-bar coin is positive.
        if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY) {

            if (_JPE == JackpotEvent.LIMIT) {
                m_JackpotRule = m_JackpotRuleAry[JP_RULE_LIMIT];
            }
            else if (_JPE == JackpotEvent.MUST_HIT) {
                m_JackpotRule = m_JackpotRuleAry[JP_RULE_MUST_HIT];
            }
            else if (_JPE == JackpotEvent.INGAME) {
                // An INGAME event is split by the machine's jackpot type; a type not handled below
                // leaves the rule unchanged.
                JackpotType type = JackpotNumberCount.MonoRef.GetJackpotType(m_sMachineID);
                if (type == JackpotType.INGAME) {
                    m_JackpotRule = m_JackpotRuleAry[JP_RULE_INGAME];
                }
                else if (type == JackpotType.PROGRESSIVE) {
                    // Progressive machines pick a panel by the frame of their lobby icon: golden
                    // reel, dragon gate, or the plain progressive panel for any other frame.
                    MachineIconJPData data = LobbyMachineJackpotCtrl.Instance.GetJackpotInfoBysMachineID(m_sMachineID);
                    if (data.m_Frame == JackpotFrame.GOLDEN_REEL) {
                        m_JackpotRule = m_JackpotRuleAry[JP_RULE_INGAME_PROGRESSIVE_GOLDEN_REEL_FRAME];
                    }
                    else if (data.m_Frame == JackpotFrame.DRAGON_GATE) {
                        m_JackpotRule = m_JackpotRuleAry[JP_RULE_INGAME_PROGRESSIVE_DRAGON_GATE_FRAME];
                    }
                    else {
                        m_JackpotRule = m_JackpotRuleAry[JP_RULE_INGAME_PROGRESSIVE];
                    }
                }
                else if (type == JackpotType.ATLANTIS_GRAND || type == JackpotType.ATLANTIS_MAJOR) {
                    // The Atlantis panel is loaded by m_AtlantisJpName instead of taken from the
                    // array. If the resource is missing, the method returns before activation, so
                    // no rule is set and Update then disables the component.
                    GameObject jpPrefab = BundleCtrl.Instance.GetResObject(m_AtlantisJpName) as GameObject;
                    if (jpPrefab == null) return;

                    GameObject ins = Instantiate(jpPrefab) as GameObject;
                    ins.transform.parent = m_JPUITrans;
                    // The instance is placed under m_JPUITrans at local height 160 and scaled 1.8
                    // on every axis.
                    ins.transform.localPosition = new Vector3(0, 160.0f, 0.0f);
                    ins.transform.localScale = Vector3.one * 1.8f;
                    m_JackpotRule = ins.GetComponent<SelectBetMessage_JackpotRule_Base>();
                }
            }
            else if (_JPE == JackpotEvent.NORMAL) {
                JackpotType type = JackpotNumberCount.MonoRef.GetJackpotType(m_sMachineID);
                if (type == JackpotType.JACKPOT || type == JackpotType.INGAME || type == JackpotType.PROGRESSIVE) {
                    // A machine ID containing "_high" gets the HR panel; for example "abc_high"
                    // picks index 4, while "abc" picks index 0.
                    m_JackpotRule = m_MachineData.m_sMachineID.Contains("_high") ? m_JackpotRuleAry[JP_RULE_HR] : m_JackpotRuleAry[JP_RULE_NORMAL];
                }
                else if (type == JackpotType.GRAND) {
                    // GRAND machines use the multi panel; other types under a NORMAL event leave
                    // the rule unchanged.
                    m_JackpotRule = m_JackpotRuleAry[JP_RULE_MULTI];
                }
            }
            else {
                m_JackpotRule = null;
            }
        }
        else {
            if (m_JackpotRule == null) {
                // Reached only outside the lobby, where jackpot data comes from the HRC_LAYER_A
                // top bar instead of the machine.
                double topbar_min_bet   = JackpotNumberCount.MonoRef.GetTopbarCoin(JackpotType.HRC_LAYER_A);
                if (topbar_min_bet > 0 ) {
                    m_JackpotRule = m_JackpotRuleAry[JP_RULE_HR];
                }
            }
        }

        if (m_JackpotRule != null) {
            // The chosen panel is switched on before Init so that its labels are active in the
            // hierarchy when UpdateUI first writes them.
            m_JackpotRule.GetTransform.gameObject.SetActive(true);
            m_JackpotRule.Init(m_sMachineID, m_TYPE);
        }
    }

    /// <summary>
    /// Runs only once per window: a null argument or any later call returns at once, guarded by
    /// m_isFirstTime.
    /// </summary>
    public void InitUI(MachineData _Data) {

        if (_Data == null || !m_isFirstTime) return;
        m_isFirstTime = false;

        m_MachineData = _Data;

        // Both stay 0 when no lookup yields a positive value. With a zero threshold, every bet
        // counts as a jackpot bet for jackpot-capable types.
        double dMinBet = 0, dJPCoin = 0;
        m_sMachineID = m_MachineData.m_sMachineID;

        if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY) {

            // The first positive minimum bet wins, tried in the order JACKPOT, GRAND, INGAME,
            // PROGRESSIVE; the coin below falls back in the same order.
            dMinBet = JackpotNumberCount.MonoRef.GetMinBet(m_sMachineID, JackpotType.JACKPOT);
            if (dMinBet <= 0) dMinBet = JackpotNumberCount.MonoRef.GetMinBet(m_sMachineID, JackpotType.GRAND);
            if (dMinBet <= 0) dMinBet = JackpotNumberCount.MonoRef.GetMinBet(m_sMachineID, JackpotType.INGAME);
            if (dMinBet <= 0) dMinBet = JackpotNumberCount.MonoRef.GetMinBet(m_sMachineID, JackpotType.PROGRESSIVE);

            dJPCoin = JackpotNumberCount.MonoRef.GetCoin(m_sMachineID, JackpotType.JACKPOT);
            if (dJPCoin <= 0) dJPCoin = JackpotNumberCount.MonoRef.GetCoin(m_sMachineID, JackpotType.GRAND);
            if (dJPCoin <= 0) dJPCoin = JackpotNumberCount.MonoRef.GetCoin(m_sMachineID, JackpotType.INGAME);
            if (dJPCoin <= 0) dJPCoin = JackpotNumberCount.MonoRef.GetCoin(m_sMachineID, JackpotType.PROGRESSIVE);
            m_TYPE = JackpotNumberCount.MonoRef.GetJackpotNumType(m_sMachineID);

        } else {

            // Outside the lobby the threshold and coin come from the HRC_LAYER_A top bar rather
            // than from this machine.
            dMinBet =  JackpotNumberCount.MonoRef.GetTopbarMinBet(JackpotType.HRC_LAYER_A);
            dJPCoin = JackpotNumberCount.MonoRef.GetTopbarCoin(JackpotType.HRC_LAYER_A);
            if (dJPCoin > 0) {
                m_TYPE = JACKPOT_NUM_TYPE.JACKPOT_1;
            }
        }

        // 設定按鈕
        int index = SetSelectBetButton(m_MachineData.m_BetInfoJS, m_TYPE, dMinBet);
        // 設定UI
        switch (m_TYPE) {
            // JACKPOT_1, INGAME and both Atlantis types use the small background; JACKPOT_3 uses
            // the big one; both hide the game face. Every other type keeps the background as
            // authored and shows the machine's game face.
            case JACKPOT_NUM_TYPE.JACKPOT_1:
            case JACKPOT_NUM_TYPE.INGAME:
            case JACKPOT_NUM_TYPE.ATLANTIS_GRAND:
            case JACKPOT_NUM_TYPE.ATLANTIS_MAJOR:
                SetUiBgToSmall();
                SetGameFaceSprite(-1);
                break;
            case JACKPOT_NUM_TYPE.JACKPOT_3:
                SetUiBgToBig();
                SetGameFaceSprite(-1);
                break;
            default:
                SetGameFaceSprite(m_MachineData.m_iMachineID);
                break;
        }

        SetMachineLogo(m_MachineData.m_iMachineID);
        CustomLogoUI(m_MachineData.m_iMachineID);
        SetMachinePreview(m_MachineData.m_iMachineID);
        SetLineLabel(m_MachineData);
        SetMachineNameLabel(m_MachineData.m_iMachineID);
        // Runs after m_sMachineID and m_TYPE are set, since the rule choice and the panel's Init
        // depend on both.
        SetJPRule();

        // The root is shown only after every part has been filled in.
        ShowUIRoot(true);
    }

    private void SetMachineNameLabel(int _iMachineID) {
        // The name label is shown for every language except NONE, TH, JP and VN, for which the
        // label widget is disabled instead.
        if (LanguageCtrl.Instance._LanguageType != LanguageCtrl.LanguageType.NONE && 
            LanguageCtrl.Instance._LanguageType != LanguageCtrl.LanguageType.TH && 
            LanguageCtrl.Instance._LanguageType != LanguageCtrl.LanguageType.JP && 
            LanguageCtrl.Instance._LanguageType != LanguageCtrl.LanguageType.VN) {
            string _sMachineName = MultLang.GetText(MultLangSet.Game, _iMachineID);
            MultLang.SetLabel(m_MachineNameLabel, _sMachineName);
        } else {
            m_MachineNameLabel.enabled = false;
        }
    }

    /// <summary>
    /// A negative ID, as InitUI passes for jackpot layouts, hides the sprite; otherwise the atlas
    /// and sprite name come from MachineIconAtlasManager.
    /// </summary>
    private void SetGameFaceSprite(int _iMachineID) {
        if (_iMachineID < 0) {
            m_GameFaceSprite.enabled = false;
            return;
        }

        string _sMachineFaceAtlasName = MachineIconAtlasManager.GetMachineFaceAtlasName(_iMachineID);
        m_GameFaceSprite.atlas = BundleCtrl.Instance.GetUIAtlas(_sMachineFaceAtlasName);
        string _sMachineFaceSpriteName = MachineIconAtlasManager.GetMachineFaceSpriteName(_iMachineID);
        m_GameFaceSprite.spriteName = _sMachineFaceSpriteName;
    }

    #region SetLineLabel 
    private void SetLineLabel(MachineData _MachineData) {
        // Machine ID 500 always shows the multiplayer text. For other machines, a LINE slot with
        // m_iMaxLines 25 shows "25 " followed by the localized line text, ALLWAYS shows the
        // all-ways text, and any other slot type clears the label.
        if (_MachineData.m_iMachineID == 500) {
            m_MaxLineLabel.text = MultLang.GetText(Txt.MULTIPLAYER);
        } else {
            if (_MachineData.m_SlotType == MachineData.SlotType.LINE) {
                m_MaxLineLabel.text = _MachineData.m_iMaxLines + " " + MultLang.GetText(Txt.LINE);
            } else if (_MachineData.m_SlotType == MachineData.SlotType.ALLWAYS) {
                m_MaxLineLabel.text = MultLang.GetText(Txt.ALL_WAYS);
            } else {
                m_MaxLineLabel.text = string.Empty;
            }
        }
    }
    #endregion //#region SetLineLabel 

    #region Tutorail
    private void SetTutorail() {
        int _iMachineID = m_MachineData.m_iMachineID;

        // The tutorial object is shown only for machine ID 5, in the lobby, while tutorial mode is
        // needed and the step is CLICK_BET; in every other case it is hidden.
        if (_iMachineID == 5 && DragonCtrl.State == DragonCtrl.DragonState.LOBBY && TutorialCtrl.Instance.IsNeedTutorialMode() && TutorialCtrl.Instance.m_TutorialStep == TutorialCtrl.TutorialStep.CLICK_BET)
            m_TutorialObj.SetActive(true);
        else
            m_TutorialObj.SetActive(false);
    }
    #endregion Tutorail

    #region SelectBet in Main Window

    /// <summary>
    /// Builds each button from its bet entry and returns the index of the last jackpot-enabled
    /// button, or -1 when none is enabled.
    /// </summary>
    private int SetSelectBetButton(List<JSON> betDataList, JACKPOT_NUM_TYPE selectBetType, double dTotalBetJackPot) {

        int iBetDefaultIndex = -1;
        for (int i = 0; i < betDataList.Count; i++) {
            JSON bData = betDataList[i];

            // Each entry must carry bet_id, total_bet, unlock_level and unlock_vip_level, read
            // through Convert.ToInt32.
            int iBetID = Convert.ToInt32(bData["bet_id"]);
            int iTotalBet = Convert.ToInt32(bData["total_bet"]);
            int iUnlockLevel = Convert.ToInt32(bData["unlock_level"]);
            int iUnlockVipLevel = Convert.ToInt32(bData["unlock_vip_level"]);

            if (i < m_SelectButton.Count) {
                bool JackPotEnabled = false;
                switch (selectBetType) {
                    case JACKPOT_NUM_TYPE.JACKPOT_1:
                    case JACKPOT_NUM_TYPE.JACKPOT_3:
                    case JACKPOT_NUM_TYPE.INGAME:
                        // Only JACKPOT_1, JACKPOT_3 and INGAME can flag a bet. For example, with a
                        // 5000 threshold, bets of 1000, 5000 and 10000 give false, true and true,
                        // and the method returns index 2.
                        JackPotEnabled = (iTotalBet >= dTotalBetJackPot) ? true : false;
                        break;
                    default:
                        JackPotEnabled = false;
                        break;
                }

                m_SelectButton[i].Init(iBetID, iTotalBet, iUnlockLevel, iUnlockVipLevel, JackPotEnabled);
                //選中按鈕的觸控事件
                UIButtonEventSender ebsTemp = m_SelectButton[i].m_On.AddComponent<UIButtonEventSender>();
                ebsTemp.ID = iBetID;
                ebsTemp.TotalBet = iTotalBet;
                ebsTemp.trigger = UIButtonEventSender.Trigger.OnClick;
                ebsTemp.OnTriggerEvent += new EventHandler(Select);

                //選中JP按鈕的觸控事件
                ebsTemp = m_SelectButton[i].m_JackPotOn.AddComponent<UIButtonEventSender>();
                ebsTemp.ID = iBetID;
                ebsTemp.TotalBet = iTotalBet;
                ebsTemp.trigger = UIButtonEventSender.Trigger.OnClick;
                ebsTemp.OnTriggerEvent += new EventHandler(Select);

                // A later qualifying button overwrites the index, so the highest qualifying index
                // is the one returned.
                if (JackPotEnabled) iBetDefaultIndex = i;
            }
        }

        return iBetDefaultIndex;
    }

    /// <summary>
    /// Only the first click is handled. The flag is never cleared here, so later clicks on any
    /// button, and ClickXButton, are ignored from then on.
    /// </summary>
    public void Select(object sender, EventArgs e) {

        if (!m_bIsAlreadySelectBet) {
            m_bIsAlreadySelectBet = true;

            // The event args must be OnTriggerArgs, as the senders attached in SetSelectBetButton
            // supply.
            var args = e as UIButtonEventSender.OnTriggerArgs;
            args_ID = args.ID;
            args_total_Bet = args.TotalBet;

            // The confirm sound is started before entry, and the Invoke that follows waits half a
            // second so the sound can play.
            PrefabSingleton<CommSound>.Instance.PlaySound(CommSound.SOUND_ID.BTN_CONFIRM);
            NextTutorial();

            //等待十分之五秒(因為音效需要一些時間播放)
            Invoke("DelayEnter", 0.5f);
        }
    }

    void DelayEnter() {
        // Clears any other pending DelayEnter on this component before entering, so entry runs
        // once.
        CancelInvoke("DelayEnter");
        BeginnersGuide.BeginnersGuideController.MonoRef.Transit("StepMI-SelectBet", 0, null);

        // Two timing events start here, keyed by the machine ID, just before the menu is asked to
        // enter the machine with the stored bet ID and total.
        LogCtrl.Instance.SetEventBegin(EVENT_TIME_LOG_ID.SelectBet_GameInited, m_sMachineID);
        LogCtrl.Instance.SetEventBegin(EVENT_TIME_LOG_ID.SelectBet_GameDownloaded, m_sMachineID);

        MachineIconMenuManager.MonoRef.EnterMachineWithSelectBet(m_MachineData, args_ID, args_total_Bet);
    }

    void NextTutorial() {
        // The step is advanced only in tutorial mode at CLICK_BET, so a click outside the tutorial
        // leaves it untouched.
        if (TutorialCtrl.Instance.IsNeedTutorialMode() && TutorialCtrl.Instance.m_TutorialStep == TutorialCtrl.TutorialStep.CLICK_BET) {
            if (m_TutorialObj != null) {
                m_TutorialObj.SetActive(false);
            }
            TutorialCtrl.Instance.NextStep();
        }
    }

    /// <summary>
    /// When disabled, it only hides the sprite. Otherwise MakePixelPerfect resizes it to the new
    /// sprite's native size before position and scale are applied. Omitting _ScaleV3 passes the
    /// zero vector as the scale.
    /// </summary>
    private void SetSpecailSprite(bool _isEnabled, int _iSpriteIndex = 0, Vector3 _PosV3 = default(Vector3), Vector3 _ScaleV3 = default(Vector3)) {
        m_SpecialSprite.enabled = _isEnabled;
        if (!_isEnabled) return;

        m_SpecialSprite.GetComponent<NGUISpriteChange>().ChangeSprite(_iSpriteIndex);
        m_SpecialSprite.MakePixelPerfect();
        m_SpecialSprite.gameObject.transform.localPosition = _PosV3;
        m_SpecialSprite.gameObject.transform.localScale = _ScaleV3;
    }

    private void SetMachinePreview(int _iMachineID) {
        string _sMachinePreviewAtlasName = MachineIconAtlasManager.GetMachinePreviewAtlasName(_iMachineID);
        m_PreviewSprite.atlas = BundleCtrl.Instance.GetUIAtlas(_sMachinePreviewAtlasName);
        string _sMachineNameSpriteName = MachineIconAtlasManager.GetMachinePreviewSpriteName(_iMachineID);
        m_PreviewSprite.spriteName = _sMachineNameSpriteName;
    }

    /// <summary>
    /// Only IDs below 501 set a logo; others keep the authored one. The atlas name is checked for
    /// "01" and then "02", so a name containing both gets the first group, and a name with neither
    /// gets group 3.
    /// </summary>
    private void SetMachineLogo(int _iMachineID) {
        if (_iMachineID < 501) {
            string _sMachineLogoAtlasName = MachineIconAtlasManager.GetMachineLogoAtlasName(_iMachineID);
            if (_sMachineLogoAtlasName.Contains("01")) {
                m_MachineLogoMultlang.m_AtlasGroup = MultLanPicManager.AtlasGroup.LOBBY_MACHINE_LOGO;
            }
            else if (_sMachineLogoAtlasName.Contains("02")) {
                m_MachineLogoMultlang.m_AtlasGroup = MultLanPicManager.AtlasGroup.LOBBY_MACHINE_LOGO_2;
            }
            else {
                m_MachineLogoMultlang.m_AtlasGroup = MultLanPicManager.AtlasGroup.LOBBY_MACHINE_LOGO_3;
            }

            m_LogoSprite.atlas = BundleCtrl.Instance.GetUIAtlas(_sMachineLogoAtlasName);
            string _sMachineNameSpriteName = MachineIconAtlasManager.GetMachineLogoSpriteName(_iMachineID);
            m_LogoSprite.spriteName = _sMachineNameSpriteName;
        }
    }

    private void SetSpecail2Sprite(bool _isEnabled) {
        m_Special2Sprite.enabled = _isEnabled;
    }

    private void SetUiBgToBig() {
        SetUiBg(true);
    }

    private void SetUiBgToSmall() {
        SetUiBg(false);
    }

    /// <summary>
    /// The frame height, black height and floating-object position always change together so that
    /// the big and small layouts stay consistent.
    /// </summary>
    private void SetUiBg(bool _isBig) {
        if (_isBig) {
            m_UIBgFrameSprite.height = BIG_BG_FRAME_HEIGHT;
            m_UIBgBlackSrpite.height = BIG_BG_BLACK_HEIGHT;
            m_FloatObjTf.localPosition = BIG_PREVIEW_POSITION;
        } else {
            m_UIBgFrameSprite.height = SMALL_BG_FRAME_HEIGHT;
            m_UIBgBlackSrpite.height = SMALL_BG_BLACK_HEIGHT;
            m_FloatObjTf.localPosition = SMALL_PREVIEW_POSITION;
        }
    }

    /// <summary>
    /// Blocked once a bet has been chosen, so the popup cannot close during the half-second delay
    /// before entry.
    /// </summary>
    public override void ClickXButton(JSON js) {
        if (m_bIsAlreadySelectBet) return;
        
        base.ClickXButton(js);
    }
    #endregion SelectBet in Main Window

    #region Custom X button
    //Game 16
    private Vector3 GAME_16_POSITION_EN = new Vector3(392, 632);
    private int GAME_16_WIDTH_EN = 519;
    private int GAME_16_HEIGHT_EN = 847;

    //Game 07
    private Vector3 GAME_07_POSITION_CHT = new Vector3(392, 455);
    private int GAME_07_WIDTH_CHT = 262;
    private int GAME_07_HEIGHT_CHT = 446;
    private Vector3 GAME_07_POSITION_EN = new Vector3(392, 433);
    private int GAME_07_WIDTH_EN = 243;
    private int GAME_07_HEIGHT_EN = 414;

    //Game 27
    private Vector3 GAME_27_POSITION_EN = new Vector3(392, 620);
    private int GAME_27_WIDTH_EN = 481;
    private int GAME_27_HEIGHT_EN = 820;
   

    //Game 17
    private Vector3 GAME_17_POSITION_EN = new Vector3(392, 587);
    private int GAME_17_WIDTH_EN = 569;
    private int GAME_17_HEIGHT_EN = 791;


    //Game 20
    private Vector3 GAME_20_POSITION_EN = new Vector3(392, 600);
    private int GAME_20_WIDTH_EN = 464;
    private int GAME_20_HEIGHT_EN = 791;

    //Game 15
    private Vector3 GAME_15_POSITION_CHT = new Vector3(392, 477);
    private int GAME_15_WIDTH_CHT = 311;
    private int GAME_15_HEIGHT_CHT = 530;
    private Vector3 GAME_15_POSITION_EN = new Vector3(392, 477);
    private int GAME_15_WIDTH_EN = 299;
    private int GAME_15_HEIGHT_EN = 509;

    private Vector3 GAME_12_POSITION_EN = new Vector3(392, 595);
    private int GAME_12_WIDTH_EN = 460;
    private int GAME_12_HEIGHT_EN = 784;
    // Game 24 (Asian+)
    private Vector3 GAME_24_POSITION_CHT = new Vector3(392, 627);
    private int GAME_24_WIDTH_CHT = 480;
    private int GAME_24_HEIGHT_CHT = 818;

    /// <summary>
    /// Guard read and cleared by InitUI so its setup runs once.
    /// </summary>
    private bool m_isFirstTime = true;


    private void CustomLogoUI(int _iMachineID) {
        Vector3 vPosition = Vector3.zero;
        int iWidth = 0;
        int iHeight = 0;
        bool isUseCustomLogo = false;
        
#pragma warning disable 0219
        if (isUseCustomLogo) {
            StartCoroutine(SetLogoCustom(vPosition, iWidth, iHeight));
        }
    }

    /// <summary>
    /// Applies position and size only after the current frame has finished rendering, so they
    /// replace anything set on the logo earlier in that frame.
    /// </summary>
    IEnumerator SetLogoCustom(Vector3 _PositionV3, int _iWidth, int _iHeight) {
        yield return new WaitForEndOfFrame();
        m_LogoSprite.gameObject.transform.localPosition = _PositionV3;
        m_LogoSprite.width = _iWidth;
        m_LogoSprite.height = _iHeight;
    }
    #endregion Custom X button
}
