/*
 * Runs the slot machine's bottom bar: which of spin, stop, skip and start is shown, which bet and
 * side buttons accept input, and the bet, free-game, ten-billion and mask displays. Init
 * subscribes handlers to static InputControllerEx events and SlotGDK events, and OnDestroy removes
 * the same set, so the two must stay paired. Each status method begins with ResetAllBtn, which
 * hides and disables everything and clears the auto-play indicator and menu, then turns on only
 * what that state needs. Arena mode, read from DragonCtrl.MachineState, swaps the bet template,
 * the total-bet label and the win or score display.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    public class UGUI_BottomBar : BottomBarBase
    {
        #region varable
        [Header("UGUI Buttons")]
        public Button           UGUI_SpinButton;
        public Button           UGUI_StopButton;
        public Button           UGUI_AddBetButton;
        public Button           UGUI_DecBetButton;
        public Button           UGUI_FastSpinButton;
        public Button           UGUI_SkipButton;
        public Button           UGUI_BagButton;
        public Button           UGUI_InfoButton;
        public Button           UGUI_MaxBetButton;

        [Header("UGIO Text & Info")]
        public Text             UGUI_BetLabelUI;
        public Text             UGUI_TotalBetLabelUI;
        public Text             UGUI_m_FreeGameBarLabel;
        private Text            m_UGUIFreeGameBarLabel;
        public GameObject       m_UGUIWinObj;
        public GameObject       m_UGUIArenaScore;
        
        [SerializeField]    private UGUI_AutoSpinHandler m_UGUIAutoSpinHandler;
        public  UGUI_ButtonEvent m_ButtonEvent;
        public PiggyBankBtn     m_PiggyBankBtn;
        public GameObject       StartButtonTip;

        public Transform        m_PiggyWinTransform;
        public Transform        m_PiggyCoinTransform;
        public GameObject       m_ItemBall;
        public GameObject       m_PiggyBank;
        public UGUI_ExtraBtn    m_ExtraBtn;

        [Header("Others")]
        public GameObject       m_MaskBG;
        public Image            m_SlotMaskBG;

        /// <summary>
        /// Indexed by the VIP level passed to SetChangeVip.
        /// </summary>
        [SerializeField]
        public Sprite[]         m_GemImages;

        [SerializeField]
        public Image[]          m_ChangeGemImages;

        [Header("UGUI TenBillion")]
        [SerializeField] private Sprite m_sTenBMaxSprite;
        [SerializeField] private Sprite m_sTenBBetSprite;
        [SerializeField] private Sprite m_sTenBAddBetSprite;
        [SerializeField] private Sprite m_sTenBSubBetSprite;

        [SerializeField] private GameObject m_TenBillionTip;
        [SerializeField] private Text[] m_TenBillionTipTexts;
        /// <summary>
        /// Null until the first OnTenBillion call, then holds each tip label's original text.
        /// </summary>
        private string[] m_TenBillionTipFormats;

        [SerializeField] private GameObject m_TenBillionMaxObj;
        [SerializeField] private GameObject m_NormalMaxObj;

        [SerializeField] private Image m_iBetAddImage;
        [SerializeField] private Image m_iBetSubImage;

        [Header("UGUI Arena")]
        public GameObject       m_OriginalBetTemplate;
        public GameObject       m_ArenaBetTemplate;
        public Text             ArenaBalanceLabelUI;
        public Text             ArenaTotalBetLabelUI;
        public Button			UGUI_ArenaAddBetButton;
        public Button 			UGUI_ArenaDecBetButton;

        public AudioSource      m_ItemFlyUpSound;
        public AudioSource      m_ItemMoveDownSound;
        #endregion

        #region Override Monobehavior
        /// <summary>
        /// Hides the times menu at start. m_bCanUseStopBtn starts true, so StopStatus shows the
        /// stop button until that flag is changed.
        /// </summary>
        protected override void Awake()
        {
            m_UGUIAutoSpinHandler.HideTimesMenu();
            isThisOpenClick = false;
            m_bCanUseStopBtn = true;
        }

        protected override void OnDestroy()
        {
            DOTween.Kill(m_BetTipShowingTween);
            DOTween.Kill(m_BetTipWaitHideTween);
            DOTween.Kill(m_BetTipHidingTween);

            // Static and singleton events would otherwise keep calling this destroyed component.
            m_UGUIAutoSpinHandler.Event_ClickSpinTimes -= OnAutoPlayClick;
            InputControllerEx.s_Event_SetAutoSpinData -= SetAutoSpinData;
            InputControllerEx.s_Event_SetLineAndBet -= SetBetInfo;
            InputControllerEx.s_Event_ShowFreeSpinTimes -= SetFreeGameBarSpinTimes;
            InputControllerEx.s_Event_ShowFreeSpinTimesByString -= SetFreeGameBarSpinTimesByString;
            InputControllerEx.s_Event_ChangeSpinBtnStatus -= ChangeStyle;
            InputControllerEx.s_Event_ShowWinAnim -= OnShowWinAnim;
            InputControllerEx.s_Event_ShowWinAnimCount -= OnShowWinAnimCount;
            InputControllerEx.s_Event_ForceStopWinAnim -= OnForceStopWinAnim;
            InputControllerEx.s_Event_ResetWinNumber -= OnResetWinNum;
            InputControllerEx.s_Event_CanShowAutoSpinTime -= CanShowAutoSpin;
            
            SlotGDK.Instance.Event_ActiveStopBtn -= OnReceiveStopBtnSetting;
            PopUpMessageCtrl.s_OnPopupMessage -= OnMaskPopwindonBG;

            m_ButtonEvent.OnDownLongEvent -= OnSpinHoldToShowAutoPlayMenu;

            SlotGDK.Instance.Event_SlotMaskBG -= OnEvent_SlotMaskBG;
            SlotGDK.Instance.Event_ClickItemInfoBtn -= OnItemInfoClick;
            SlotGDK.Instance.Event_ActiveFreeGameBar -= OnFreeGame;

            // The score animation set up by Init in arena mode is cleared only while the state is
            // still ARENA_LOBBY and ArenaCtrl exists.
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY && Arena.ArenaCtrl.s_monoRef != null)
            {
                Arena.ArenaCtrl.s_monoRef.ClearScoreNumAni();
            }
        }
        #endregion

        #region Function
        public override void Init()
        {
            // Handlers are added with +=, so every extra call of Init adds another copy of each,
            // while OnDestroy removes one copy.
            m_UGUIAutoSpinHandler.Event_ClickSpinTimes += OnAutoPlayClick;
            InputControllerEx.s_Event_SetAutoSpinData += SetAutoSpinData;
            InputControllerEx.s_Event_SetLineAndBet += SetBetInfo;
            InputControllerEx.s_Event_ShowFreeSpinTimes += SetFreeGameBarSpinTimes;
            InputControllerEx.s_Event_ShowFreeSpinTimesByString += SetFreeGameBarSpinTimesByString;
            InputControllerEx.s_Event_ChangeSpinBtnStatus += ChangeStyle;
            InputControllerEx.s_Event_ShowWinAnim += OnShowWinAnim;
            InputControllerEx.s_Event_ShowWinAnimCount += OnShowWinAnimCount;
            InputControllerEx.s_Event_ForceStopWinAnim += OnForceStopWinAnim;
            InputControllerEx.s_Event_ResetWinNumber += OnResetWinNum;
            InputControllerEx.s_Event_CanShowAutoSpinTime += CanShowAutoSpin;
            SlotGDK.Instance.Event_ActiveStopBtn += OnReceiveStopBtnSetting;
            m_ButtonEvent.OnDownLongEvent += OnSpinHoldToShowAutoPlayMenu;
            PopUpMessageCtrl.s_OnPopupMessage += OnMaskPopwindonBG;
            SlotGDK.Instance.Event_SlotMaskBG += OnEvent_SlotMaskBG;
            SlotGDK.Instance.Event_ClickItemInfoBtn += OnItemInfoClick;
            SlotGDK.Instance.Event_ActiveFreeGameBar += OnFreeGame;

            if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
            {
                m_OriginalBetTemplate.SetActive(false);
                m_ArenaBetTemplate.SetActive(true);
                // In arena mode WinNumberCounter is set to ArenaWinNumber, and the score and win
                // numbers are handed to ArenaCtrl to animate.
                WinNumberCounter = ArenaWinNumber;
                Arena.ArenaCtrl.s_monoRef.SetScoreNumAni(ArenaScoreNumber, ArenaWinNumber);
                UGUI_TotalBetLabelUI.gameObject.SetActive(false);
                ArenaTotalBetLabelUI.gameObject.SetActive(true);
                m_IsArenaGame = true;
                // The win and arena score objects are toggled only when they exist and are not
                // already in the wanted state.
                if (m_UGUIWinObj != null && m_UGUIWinObj.activeInHierarchy){ m_UGUIWinObj.SetActive(false); }
                if (m_UGUIArenaScore != null && !m_UGUIArenaScore.activeInHierarchy){ m_UGUIArenaScore.SetActive(true); }
            }
            else
            {
                m_OriginalBetTemplate.SetActive(true);
                m_ArenaBetTemplate.SetActive(false);
                UGUI_TotalBetLabelUI.gameObject.SetActive(true);
                ArenaTotalBetLabelUI.gameObject.SetActive(false);
                m_IsArenaGame = false;
                if (m_UGUIWinObj != null && !m_UGUIWinObj.activeInHierarchy){ m_UGUIWinObj.SetActive(true); }
                if (m_UGUIArenaScore != null && m_UGUIArenaScore.activeInHierarchy){ m_UGUIArenaScore.SetActive(false); }
            }
        }

        /// <summary>
        /// Switches the max and bet buttons and the max object to their ten-billion variants, then
        /// fills in and shows the tip.
        /// </summary>
        public override void OnTenBillion(int totalbet,double condition)
        {
            //修改背景顏色
            UGUI_MaxBetButton.image.sprite = m_sTenBMaxSprite;
            UGUI_AddBetButton.image.sprite = m_sTenBBetSprite;
            UGUI_DecBetButton.image.sprite = m_sTenBBetSprite;
            m_iBetAddImage.sprite = m_sTenBAddBetSprite;
            m_iBetSubImage.sprite = m_sTenBSubBetSprite;

            m_TenBillionMaxObj.SetActive(true);
            m_NormalMaxObj.SetActive(false);

            //顯示文字
            if (m_TenBillionTipFormats == null)
            {
                // {0} in a label's text receives the total bet and {1} the condition, both with N0
                // grouping in the current culture; for example, 1000000 becomes 1,000,000 under
                // en-US.
                m_TenBillionTipFormats = new string[m_TenBillionTipTexts.Length];
                for (int i = 0; i < m_TenBillionTipTexts.Length; i++)
                    m_TenBillionTipFormats[i] = m_TenBillionTipTexts[i].text;
            }
            for (int i = 0; i < m_TenBillionTipTexts.Length; i++)
            {
                // Uses the label's original text, kept from the first call, as the format string,
                // so every call fills the placeholders.
                m_TenBillionTipTexts[i].text = string.Format(m_TenBillionTipFormats[i], totalbet.ToString("N0"), condition.ToString("N0"));
            }
            //show message
            if (m_TenBillionTip != null && !m_TenBillionTip.activeInHierarchy)
            {
                m_TenBillionTip.SetActive(true);
                DOVirtual.DelayedCall(5f, () =>
                {
                    m_TenBillionTip.SetActive(false);
                });
            }
        }

        private void SetAutoSpinData(EventArgs AutoData)
        {
            // An argument of any other type becomes null here, and SetAutoSpinTimesData returns on
            // null.
            SlotGameEx.AutoSpinArgs GameData = AutoData as SlotGameEx.AutoSpinArgs;
            m_UGUIAutoSpinHandler.SetAutoSpinTimesData(GameData);
        }

        private void SetBetInfo(int _iLinesOrCost, double _dBetValue, double _dTotalBetValue, Color _BetTextColor)
        {
            // Arena mode shows only the total bet. The normal label also gets lines or cost times
            // bet; for example, 25 and 400 give 25 x 400. The colour goes to the total-bet label
            // only.
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
            {
                ArenaTotalBetLabelUI.text = _dTotalBetValue.ToString("N0");
                ArenaTotalBetLabelUI.color = _BetTextColor;
            }
            else
            {
                UGUI_TotalBetLabelUI.text = _dTotalBetValue.ToString("N0");
                UGUI_BetLabelUI.text = _iLinesOrCost + " x " + _dBetValue.ToString("N0");
                UGUI_TotalBetLabelUI.color = _BetTextColor;
            }
        }

        public override void NormalStatus()
        {
            // ResetAllBtn has disabled everything, so only the buttons re-enabled below accept
            // input.
            ResetAllBtn();
            UGUI_SpinButton.gameObject.SetActive(true);
            UGUI_SpinButton.interactable = true;

            // Bag and info buttons accept input only in LOBBY and RICH_LOBBY.
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY || DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY)
            {
                UGUI_BagButton.interactable = true;
                if(UGUI_InfoButton != null)
                    UGUI_InfoButton.interactable = true;
            }
            // Bet buttons stay off in PK_TOURNAMENT_LOBBY. Elsewhere both the normal and the arena
            // bet buttons are enabled, whichever template is shown.
            if(DragonCtrl.MachineState != DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
            {
                UGUI_MaxBetButton.interactable = true;
                UGUI_AddBetButton.interactable = true;
                UGUI_DecBetButton.interactable = true;
                UGUI_ArenaAddBetButton.interactable = true;
                UGUI_ArenaDecBetButton.interactable = true;
            }
            if (UGUI_FastSpinButton != null)
                UGUI_FastSpinButton.interactable = true;
        }

        public override void DontTouchStatus()
        {
            // Leaves the spin button visible but not interactable, since ResetAllBtn disabled it.
            ResetAllBtn();
            UGUI_SpinButton.gameObject.SetActive(true);
        }

        public override void StopStatus()
        {
            ResetAllBtn();
            // When the stop button is not allowed, a disabled spin button is shown instead.
            if (m_bCanUseStopBtn)
            {
                UGUI_StopButton.gameObject.SetActive(true);
                UGUI_StopButton.interactable = true;
            }
            else
            {
                UGUI_SpinButton.gameObject.SetActive(true);
                UGUI_SpinButton.interactable = false;
            }
        }

        public override void SkipStatus()
        {
            ResetAllBtn();
            UGUI_SkipButton.gameObject.SetActive(true);
            UGUI_SkipButton.interactable    = true;
            UGUI_BagButton.interactable     = false;
            if (UGUI_InfoButton != null)
                UGUI_InfoButton.interactable = false;
        }

        public override void ShowAwardStatus()
        {
            DontTouchStatus();
            // A nonzero m_iAutoTime, stored by AutoPlayStatus, brings back the indicator that
            // ResetAllBtn cleared and hides the spin button.
            if (m_iAutoTime != 0)
            {
                m_UGUIAutoSpinHandler.ChangeAutoPlayStatus(m_iAutoTime);
                UGUI_SpinButton.gameObject.SetActive(false);
            }
            UGUI_BagButton.interactable = false;
            if (UGUI_InfoButton != null)
                UGUI_InfoButton.interactable = false;
        }

        public override void EnterSpecialGameStatus()
        {
            ResetAllBtn();
            StartButtonTip.SetActive(true);
            StartButton.SetActive(true);
        }

        public override void SpecialGameStatus()
        {
            ResetAllBtn();
            // FreeGameBar survives later ResetAllBtn calls only while m_IsSpecialGame is true.
            FreeGameBar.SetActive(true);
        }

        public override void AutoPlayStatus(int Times)
        {
            // Times 0 leaves an inert spin button visible. Any other value hides it, and the
            // indicator then shows the count or, for -1, the infinite sprite.
            if (Times == 0)
                DontTouchStatus();
            else
                ResetAllBtn();
            // ShowAwardStatus and CanShowAutoSpin read m_iAutoTime to restore the indicator after
            // later resets.
            m_iAutoTime = Times;
            m_UGUIAutoSpinHandler.ChangeAutoPlayStatus(Times);
        }
        #endregion

        #region Function
        private void ResetAllBtn()
        {
            UGUI_SpinButton.gameObject.SetActive(false);
            UGUI_StopButton.gameObject.SetActive(false);
            UGUI_SkipButton.gameObject.SetActive(false);
            StartButton.SetActive(false);
            StartButtonTip.SetActive(false);

            if (!m_IsSpecialGame)
                FreeGameBar.SetActive(false);

            UGUI_SpinButton.interactable = false;
            UGUI_StopButton.interactable = false;
            UGUI_AddBetButton.interactable = false;
            UGUI_DecBetButton.interactable = false;
            UGUI_SkipButton.interactable = false;
            UGUI_BagButton.interactable = false;
            UGUI_ArenaAddBetButton.interactable = false;
            UGUI_ArenaDecBetButton.interactable = false;

            if (UGUI_InfoButton != null)
                UGUI_InfoButton.interactable = false;

            UGUI_MaxBetButton.interactable = false;

            // Every reset clears the indicator and hides the times menu, which with the community
            // switch on also calls HandleTableSlideOut. UGUI_FastSpinButton is not touched here.
            m_UGUIAutoSpinHandler.ChangeAutoPlayStatus(0);
            m_UGUIAutoSpinHandler.HideTimesMenu();
            isThisOpenClick = false;
        }

        /// <summary>
        /// Covers only the normal bet buttons; the arena add and decrease buttons keep their state.
        /// </summary>
        public void SetMaxBtnInteractable(bool bStatus)
        {
            UGUI_MaxBetButton.interactable = bStatus;
            UGUI_AddBetButton.interactable = bStatus;
            UGUI_DecBetButton.interactable = bStatus;
        }
        #endregion

        #region Update Labels
        public override void SetFreeGameBarSpinTimes(int CurrentSpin, int TotalSpin)
        {
            // For example, 3 and 10 give 3 / 10.
            UGUI_m_FreeGameBarLabel.text = CurrentSpin + " / " + TotalSpin;
        }

        public override void SetFreeGameBarSpinTimesByString(string Context)
        {
            UGUI_m_FreeGameBarLabel.text = Context;
        }
        #endregion

        #region UGUI Events
        /// <summary>
        /// Set when a long press opens the times menu. While the menu is open, the first spin click
        /// after that only clears the flag, and the next one hides the menu.
        /// </summary>
        bool isThisOpenClick = false;
        public void OnUGUISpinClick()
        {
            if (m_UGUIAutoSpinHandler.GetAutoSpinMenuActive())
            {
                if (isThisOpenClick == true)
                {
                    isThisOpenClick = false;
                }
                else
                {
                    m_UGUIAutoSpinHandler.HideTimesMenu();
                }
            }
            else
            {
                // A spin is requested only when the times menu is closed; a click with the menu
                // open never spins.
                if(Event_SpinClicked!=null)
                    Event_SpinClicked();
            }
        }

        private void OnSpinHoldToShowAutoPlayMenu()
        {
            // A disabled spin button also blocks the long press, so states left by ResetAllBtn
            // ignore it until a status re-enables spin.
            if (!UGUI_SpinButton.interactable)
                return;

            // 現為演武模式->直接送出自動旋轉-1次  
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY ||
                DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
            {
                // -1 shows the infinite sprite, matching the -1 count sent to
                // Event_AutoPlayClicked.
                m_UGUIAutoSpinHandler.ChangeAutoPlayStatus(-1);

                if (Event_AutoPlayClicked != null)
                {
                    Event_AutoPlayClicked(-1);
                }
                return;
            }

            if (m_UGUIAutoSpinHandler.IsAutoPlaying)
            {
                m_UGUIAutoSpinHandler.ChangeAutoPlayStatus(0);
                return;
            }

            // Set before the menu opens, so the menu survives the next spin click.
            isThisOpenClick = true;
            m_UGUIAutoSpinHandler.ShowTimesMenu();
        }

        private void OnMaskPopwindonBG(bool isBool)
        {
            if (m_MaskBG!=null)
            {
                m_MaskBG.SetActive(isBool);
            }
        }

        private void OnEvent_SlotMaskBG(bool isOpen, float _time, float _targetAlpha)
        {
            if (isOpen)
            {
                // Opening starts from fully transparent black and fades to _targetAlpha over _time
                // seconds; for example, 0.5 and 0.3 reach half opacity after 0.3 seconds.
                m_SlotMaskBG.color = new Color(0, 0, 0, 0);
                if (!m_SlotMaskBG.gameObject.activeInHierarchy)
                {
                    m_SlotMaskBG.gameObject.SetActive(isOpen);
                }

                m_SlotMaskBG.DOFade(_targetAlpha, _time);
            }
            else
            {
                // Closing is skipped when the mask is already inactive. Otherwise the mask jumps
                // to _targetAlpha, fades to zero and is deactivated when the fade completes.
                if (m_SlotMaskBG.gameObject.activeInHierarchy)
                {
                    m_SlotMaskBG.color = new Color(0, 0, 0, _targetAlpha);
                    m_SlotMaskBG.DOFade(0, _time).OnComplete(() =>
                    {
                        // Checked again because the object may have been deactivated during the
                        // fade.
                        if (m_SlotMaskBG.gameObject.activeInHierarchy)
                        {
                            m_SlotMaskBG.gameObject.SetActive(false);
                        }
                    });
                }
            }
        }

        public void CanShowAutoSpin()
        {
            // Repeats the auto-play restore of ShowAwardStatus without its other button changes.
            if (m_iAutoTime != 0)
            {
                m_UGUIAutoSpinHandler.ChangeAutoPlayStatus(m_iAutoTime);
                UGUI_SpinButton.gameObject.SetActive(false);
            }
        }
        #endregion

        public void SetChangeVip(int vip)
        {
            // vip indexes m_GemImages directly, so it must lie from 0 to its length minus one.
            // Every listed image gets the same sprite.
            for (int i = 0; i < m_ChangeGemImages.Length; i++)
                m_ChangeGemImages[i].sprite = m_GemImages[vip];
        }

        private void OnItemInfoClick()
        {
            //Show All Effect
            for (int i = 0; i < m_ItemUseEffects.Length; i++)
            {
                m_ItemUseEffects[i].SetActive(true);
            }
            //After 2 sec,it will remove
            DOVirtual.DelayedCall(2f, () =>
            {
                for (int i = 0; i < m_ItemUseEffects.Length; i++)
                {
                    m_ItemUseEffects[i].SetActive(false);
                }
            });
        }

        #region Arena
        public override void UpdateArenaBalanceLabelUI(string strBalance) { ArenaBalanceLabelUI.text = strBalance; }
        #endregion

        #region Extra
        public override void SetExtraData(int Times, int Level)
        {
            // The extra button closes when there are no extra times or the item ball is shown.
            if (Times <= 0 || m_ItemBall.activeInHierarchy)
            {
                m_ExtraBtn.Close();
            }
            else
            {
                m_ExtraBtn.SetExtraTimes(Times, Level);

                // The sound plays only on a change from zero to positive: a previous 0 and a new 3
                // play it, while a previous 3 and a new 2 do not.
                if (m_ExtraOnSound != null && Times > 0 && m_iExtraTimes == 0)
                {
                    m_ExtraOnSound.Play();
                }
            }

            // Stored even when the button was closed, so the next call compares against this
            // value.
            m_iExtraTimes = Times;
        }

        public override void ExtraClose()
        {
            m_ExtraBtn.Close();
        }
        #endregion
    } // end of class
} // end of namespace
