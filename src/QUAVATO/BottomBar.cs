/*
 * Runs the bottom bar of a slot machine screen. Init subscribes it to events from the combo spin
 * button, InputControllerEx, SlotGDK and the auto-spin handler, and OnDestroy removes each of
 * those subscriptions. Status methods such as NormalStatus, StopStatus and SkipStatus each start
 * from ResetAllBtn, which hides and disables every button, and then turn on only what that phase
 * allows. Auto-play counts pass through m_iAutoTime to the auto-spin handler, which shows the
 * counter in place of the spin button. In the arena lobby the bar swaps to an arena bet layout and
 * routes wins to a score counter.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace QUAVATO
{
    public class BottomBar : BottomBarBase
    {
        [Header("NGUI Buttons")]
        public UIComboButton SpinButton;

        public UIComboButton StopButton;
        public UIComboButton AddBetButton;
        public UIComboButton DecBetButton;
        public UIComboButton MaxBetButton;
        public UIComboButton FastSpinButton;
        public UIComboButton InfoButton;
        public UIComboButton SkipButton;
        public UIComboButton BagButton;

        [Header("NGUI Lable & Info")]
        public UILabel BetLabelUI;

        public UILabel TotalBetLabelUI;

        /// <summary>
        /// Cached from the free game bar in Init; the free-spin text setters need Init to have run.
        /// </summary>
        private UILabel m_FreeGameBarLabel;

        [SerializeField]
        protected AutoSpinHandler m_AutoSpinHandler;

        public NGUISpriteChange[] m_GemList;

        public UISprite WinTitleBG;

        public NGUI_ExtraBtn m_ExtraBtn;

        [Header("Others")]
        public UISprite m_SlotMaskBG;
        /// <summary>
        /// Kept so a new fade of the slot mask can stop the one still running.
        /// </summary>
        private Tween m_SlotMaskTween;

		[Header("NGUI TenBillion")]
		[SerializeField]
		private UISprite m_sTenBMaxSprite;
		[SerializeField]
		private UISprite m_sTenBBetSpriteR;
		[SerializeField]
		private UISprite m_sTenBBetSpriteL;
		[SerializeField]
		private GameObject m_TenBillionTip;
		[SerializeField]
		private UIComboButton m_TenBmaxButton;
		[SerializeField]
		private UIComboButton m_TenBBetButtonR;
		[SerializeField]
		private UIComboButton m_TenBBetButtonL;
		[SerializeField]
		private UILabel[] m_TenBillionTipTexts;
		/// <summary>
		/// Filled on the first OnTenBillion call with the tip labels' original texts, which serve
		/// as format strings.
		/// </summary>
		private string[] m_TenBillionTipFormats;
		[SerializeField]
		private UISprite m_MaxBetTextSprite;

		[Header("NGUI Arena")]
        public GameObject m_OriginalBetTemplate;
        public GameObject m_ArenaBetTemplate;
        public UILabel ArenaBalanceLabelUI;
        public UILabel ArenaTotalBetLabelUI;

        public UIComboButton ArenaAddBetButton;
        public UIComboButton ArenaDecBetButton;

        #region inspector

        public AudioSource m_ItemFlyUpSound;
        public AudioSource m_ItemMoveDownSound;


        [SerializeField]
        private SetWidgetGroupColorState m_BetTextsColorState;

        #endregion inspector

        /// <summary>
        /// While the auto-play menu is open a tap only closes it; the spin event is raised only
        /// when the menu is closed.
        /// </summary>
        public void OnSpinClick(object sender, EventArgs e)
        {
            if (m_AutoSpinHandler.GetAutoSpinMenuActive()) {
                m_AutoSpinHandler.HideTimesMenu();
            }
            else {
                if (Event_SpinClicked != null) {
                    Event_SpinClicked();
                }
            }
        }

        /// <summary>
        /// In the arena and PK tournament lobbies a long press starts infinite auto play (-1) at
        /// once with no menu. Elsewhere it hides the counter while auto playing or opens the count
        /// menu.
        /// </summary>
        void OnSpinHoldToShowAutoPlayMenu(object sender, EventArgs e)
        {
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY || 
                DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY) {
                m_AutoSpinHandler.ChangeAutoPlayStatus(-1);
                if (Event_AutoPlayClicked != null) {
					Event_AutoPlayClicked(-1);
                }
            } else if (m_AutoSpinHandler.IsAutoPlaying) {
                m_AutoSpinHandler.ChangeAutoPlayStatus(0);
            } else {
                m_AutoSpinHandler.ShowTimesMenu();
            }
        }

        void OnEvent_SlotMaskBG(bool isOpen, float _time, float _targetAlpha)
        {
            // A fade still running is killed first so two tweens never write the alpha at the same
            // time.
            if(m_SlotMaskTween != null && DOTween.IsTweening(m_SlotMaskTween)) {
                DOTween.Kill(m_SlotMaskTween);
            }

            if (isOpen)
            {
                if (!m_SlotMaskBG.gameObject.activeInHierarchy)
                {
                    m_SlotMaskBG.gameObject.SetActive(isOpen);
                }

                // Fades from the current alpha, so opening with target 0.6 over 0.5 seconds from
                // alpha 0.2 moves 0.2 to 0.6 in that time.
                m_SlotMaskTween = DOVirtual.Float(m_SlotMaskBG.alpha, _targetAlpha, _time, (a) =>
                {
                    m_SlotMaskBG.alpha = a;
                });

            }
            else
            {
                // Closing only does something when the mask is visible; it fades to 0 and
                // deactivates the mask when the fade completes.
                if (m_SlotMaskBG.gameObject.activeInHierarchy)
                {
                    m_SlotMaskBG.gameObject.SetActive(true);
                    m_SlotMaskTween = DOVirtual.Float(m_SlotMaskBG.alpha, 0, _time, (a) =>
                    {
                        m_SlotMaskBG.alpha = a;
                    }).OnComplete(() =>
                    {
                        if (m_SlotMaskBG.gameObject.activeInHierarchy)
                        {
                            m_SlotMaskBG.gameObject.SetActive(false);
                        }
                    });

                }
            }
        }

        /// <summary>
        /// Turns every item-use effect on and schedules them off again after 2 seconds.
        /// </summary>
        void OnItemInfoClick()
        {
            //let boosters animation to play.
            for (int j = 0; j < m_ItemUseEffects.Length; j++) {
                m_ItemUseEffects[j].SetActive(true);
            }

            DOVirtual.DelayedCall(2f, () =>
            {   //let boosters animation to stop.
                for (int j = 0; j < m_ItemUseEffects.Length; j++) {
                    m_ItemUseEffects[j].SetActive(false);
                }
            });

        }

        /// <summary>
        /// When auto play has a non-zero count, the counter replaces the spin button.
        /// </summary>
        public void CanShowAutoSpin()
        {
            if (m_iAutoTime != 0) {
				m_AutoSpinHandler.ChangeAutoPlayStatus(m_iAutoTime);
				SpinButton.gameObject.SetActive(false);
			}
        }

        /// <summary>
        /// The count menu starts hidden and the stop button starts allowed; StopStatus checks that
        /// flag.
        /// </summary>
        protected override void Awake()
        {
            m_AutoSpinHandler.HideTimesMenu();
            m_bCanUseStopBtn = true;
        }

        /// <summary>
        /// Each handler added in Init is removed here; the combo button's events are static, so
        /// they would otherwise keep a reference to this destroyed bar.
        /// </summary>
        protected override void OnDestroy()
        {
            DOTween.Kill(m_BetTipShowingTween);
            DOTween.Kill(m_BetTipWaitHideTween);
            DOTween.Kill(m_BetTipHidingTween);
            DOTween.Kill(m_SlotMaskTween);

            AutoPlayComboBtn.OnClickEvent -= OnSpinClick;

            AutoPlayComboBtn.OnLongPressEvent -= OnSpinHoldToShowAutoPlayMenu;

            m_AutoSpinHandler.Event_ClickSpinTimes -= OnAutoPlayClick;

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

            SlotGDK.Instance.Event_SlotMaskBG -= OnEvent_SlotMaskBG;

            SlotGDK.Instance.Event_ClickItemInfoBtn -= OnItemInfoClick;

            SlotGDK.Instance.Event_ActiveFreeGameBar -= OnFreeGame;//free games number

            // 做個Arena獨立清理
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY && Arena.ArenaCtrl.s_monoRef != null)
                Arena.ArenaCtrl.s_monoRef.ClearScoreNumAni();
        }

        /// <summary>
        /// Must run before the bar reacts to game events, since it caches the free game label and
        /// makes every subscription.
        /// </summary>
        public override void Init()
        {
            m_FreeGameBarLabel = FreeGameBar.GetComponentInChildren<UILabel>();

            m_AutoSpinHandler.Event_ClickSpinTimes += OnAutoPlayClick;

            AutoPlayComboBtn.OnClickEvent += OnSpinClick;

            AutoPlayComboBtn.OnLongPressEvent += OnSpinHoldToShowAutoPlayMenu;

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

            SlotGDK.Instance.Event_SlotMaskBG += OnEvent_SlotMaskBG;

            SlotGDK.Instance.Event_ClickItemInfoBtn += OnItemInfoClick;

            SlotGDK.Instance.Event_ActiveFreeGameBar += OnFreeGame;//free games number

            // Arena mode shows the arena bet layout and total-bet label, hands the arena win
            // number and score number to the arena controller, and titles the win box SCORE. Other
            // modes show the normal layout and TOTAL_WIN.
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
            { //Do Arena Bottom Bar things.
                m_OriginalBetTemplate.SetActive(false);
                m_ArenaBetTemplate.SetActive(true);
                WinNumberCounter = ArenaWinNumber;
                Arena.ArenaCtrl.s_monoRef.SetScoreNumAni(ArenaScoreNumber, WinNumberCounter);
                TotalBetLabelUI.gameObject.SetActive(false);
                ArenaTotalBetLabelUI.gameObject.SetActive(true);

                m_IsArenaGame = true;
                WinTitleBG.spriteName = "SCORE";
            }
            else {
				m_OriginalBetTemplate.SetActive(true);
				m_ArenaBetTemplate.SetActive(false);
                TotalBetLabelUI.gameObject.SetActive(true);
                ArenaTotalBetLabelUI.gameObject.SetActive(false);

                m_IsArenaGame = false;
                WinTitleBG.spriteName = "TOTAL_WIN";
            }
        }

		/// <summary>
		/// Switches the max and bet buttons to golden sprites, fills the tip labels with the bet
		/// and condition, and shows the tip for 5 seconds.
		/// </summary>
		public override void OnTenBillion(int totalbet, double condition)
		{
			m_sTenBMaxSprite.spriteName = "InGameUI_DownBar_Btn(Golden)_02_a";
			// The combo buttons' sTargetBGImg arrays are rewritten too, so their state changes
			// keep using the golden sprites.
			for(int i = 0; i < m_TenBmaxButton.sTargetBGImg.Length; i++) {
				m_TenBmaxButton.sTargetBGImg[i] = "InGameUI_DownBar_Btn(Golden)_02_a";
			}

			m_sTenBBetSpriteR.spriteName = m_sTenBBetSpriteL.spriteName = "InGameUI_DownBar_Btn(Golden)_01";
			// The right button's array is filled using the left button's indices, so it needs at
			// least as many entries.
			for(int i = 0; i < m_TenBBetButtonL.sTargetBGImg.Length; i++) {
				m_TenBBetButtonL.sTargetBGImg[i] = "InGameUI_DownBar_Btn(Golden)_01";
				m_TenBBetButtonR.sTargetBGImg[i] = "InGameUI_DownBar_Btn(Golden)_01";
			}

			if (m_TenBillionTipFormats == null) {
				m_TenBillionTipFormats = new string[m_TenBillionTipTexts.Length];
				for (int i = 0; i < m_TenBillionTipTexts.Length; i++)
					m_TenBillionTipFormats[i] = m_TenBillionTipTexts[i].text;
			}
			// With N0 formatting, a total bet of 1234567 is written as 1,234,567 under a culture
			// that groups by commas.
			for (int i = 0; i < m_TenBillionTipTexts.Length; i++) {
				// The label's original text, kept from the first call, is the format string, so
				// every call fills the placeholders.
				m_TenBillionTipTexts[i].text = string.Format(m_TenBillionTipFormats[i], totalbet.ToString("N0"), condition.ToString("N0"));
			}
			m_MaxBetTextSprite.spriteName = "MaxBet(Golden)";

            // The tip is shown only when hidden, so repeated calls within the 5 seconds do not
            // schedule extra hide calls.
            if (m_TenBillionTip != null && !m_TenBillionTip.activeInHierarchy) {
                m_TenBillionTip.SetActive(true);

                DOVirtual.DelayedCall(5.0f, () => {
                    m_TenBillionTip.SetActive(false);
                });
            }
		}

        /// <summary>
        /// The as cast gives null for other argument types, and the handler then ignores the call.
        /// </summary>
        void SetAutoSpinData(EventArgs AutoData)
        {
            SlotGameEx.AutoSpinArgs args = AutoData as SlotGameEx.AutoSpinArgs;
            m_AutoSpinHandler.SetAutoSpinTimesData(args);
        }

        /// <summary>
        /// In the arena lobby only the arena total-bet label changes. Elsewhere the total is
        /// written only while its label is visible. The bet label reads lines times bet, so 25 and
        /// 1000 give 25 x 1,000.
        /// </summary>
        void SetBetInfo(int _iLinesOrCost, double _dBetValue, double _dTotalBetValue, Color _BetTextColor)
        {
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY) {
                ArenaTotalBetLabelUI.text = _dTotalBetValue.ToString("N0");
                ArenaTotalBetLabelUI.color = _BetTextColor;
                return;
            }

			if (TotalBetLabelUI.gameObject.activeInHierarchy) {
				TotalBetLabelUI.text = _dTotalBetValue.ToString("N0");
                TotalBetLabelUI.color = _BetTextColor;
			}

			BetLabelUI.text = _iLinesOrCost + " x " + _dBetValue.ToString("N0");
        }

        /// <summary>
        /// The bag and info buttons open only in the lobby and rich lobby, and no bet button opens
        /// in the PK tournament lobby.
        /// </summary>
        public override void NormalStatus()
        {
            ResetAllBtn();
            SpinButton.gameObject.SetActive(true);
            SpinButton.isEnabled = true;

            if (DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY || DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY) {
                BagButton.isEnabled = true;
                InfoButton.isEnabled = true;
            }

            if (DragonCtrl.MachineState != DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
            {
                MaxBetButton.isEnabled = true;
                AddBetButton.isEnabled = true;
                DecBetButton.isEnabled = true;

                // for Arena mode's buttons.
                ArenaAddBetButton.isEnabled = true;
                ArenaDecBetButton.isEnabled = true;
            }

            if (FastSpinButton != null) {
                FastSpinButton.isEnabled = true;
            }
        }

        /// <summary>
        /// Spin stays visible but disabled, since ResetAllBtn has just disabled it.
        /// </summary>
        public override void DontTouchStatus()
        {
            ResetAllBtn();

            SpinButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// When the stop button is not allowed, a visible but disabled spin button is shown
        /// instead.
        /// </summary>
        public override void StopStatus()
        {
            ResetAllBtn();
            if (m_bCanUseStopBtn) {
                StopButton.gameObject.SetActive(true);
                StopButton.isEnabled = true;
            }
            else {
                SpinButton.gameObject.SetActive(true);
                SpinButton.isEnabled = false;
            }
            
        }

        /// <summary>
        /// Only the skip button works; the bet texts switch to their disable color state.
        /// </summary>
        public override void SkipStatus()
        {
            ResetAllBtn();
            SkipButton.gameObject.SetActive(true);
            SkipButton.isEnabled = true;

            BagButton.isEnabled = false;
            m_BetTextsColorState.SetGroupState("disable");
        }

        /// <summary>
        /// During auto play outside a special game, the remaining count replaces the spin button.
        /// </summary>
        public override void ShowAwardStatus()
        {
            DontTouchStatus();
            if (m_iAutoTime != 0 && !m_IsSpecialGame)
            {
				m_AutoSpinHandler.ChangeAutoPlayStatus(m_iAutoTime);
				SpinButton.gameObject.SetActive(false);
			}
            BagButton.isEnabled = false;
            m_BetTextsColorState.SetGroupState("disable");
        }

        public override void EnterSpecialGameStatus()
        {
            ResetAllBtn();
            StartButton.SetActive(true);
        }

        public override void SpecialGameStatus()
        {
            ResetAllBtn();
            FreeGameBar.SetActive(true);
        }

        /// <summary>
        /// Zero leaves the disabled spin button; any other count clears all buttons. The count is
        /// stored for CanShowAutoSpin and ShowAwardStatus. The handler update comes last because
        /// ResetAllBtn resets the counter to 0.
        /// </summary>
        public override void AutoPlayStatus(int Times)
        {
            if (Times == 0) {
                DontTouchStatus();
            }
            else {
                ResetAllBtn();
            }
            m_iAutoTime = Times;
            m_AutoSpinHandler.ChangeAutoPlayStatus(Times);
        }

        public override void SetFreeGameBarSpinTimes(int CurrentSpin, int TotalSpin)
        {
            m_FreeGameBarLabel.text = CurrentSpin + " / " + TotalSpin;
        }

        public override void SetFreeGameBarSpinTimesByString(string Context)
        {
            m_FreeGameBarLabel.text = Context;
        }

        /// <summary>
        /// The free game bar survives a reset during a special game. Resetting also hides the
        /// auto-play counter and menu and restores the bet text colors.
        /// </summary>
        private void ResetAllBtn()
        {
            SpinButton.gameObject.SetActive(false);
            StopButton.gameObject.SetActive(false);
            SkipButton.gameObject.SetActive(false);
            StartButton.SetActive(false);

            if (!m_IsSpecialGame) {
                FreeGameBar.SetActive(false);
            }

            SpinButton.isEnabled = false;
            StopButton.isEnabled = false;
            AddBetButton.isEnabled = false;
            DecBetButton.isEnabled = false;
            MaxBetButton.isEnabled = false;
            InfoButton.isEnabled = false;
            SkipButton.isEnabled = false;
            BagButton.isEnabled = false;

            // For arena mode buttons.
            ArenaAddBetButton.isEnabled = false;
            ArenaDecBetButton.isEnabled = false;

            m_AutoSpinHandler.ChangeAutoPlayStatus(0);
            m_AutoSpinHandler.HideTimesMenu();

            m_BetTextsColorState.ResetGroupColor();
        }

        public override void UpdateArenaBalanceLabelUI(string strBalance)
        {
            ArenaBalanceLabelUI.text = strBalance;
        }

        public override void SetExtraData(int Times, int Level)
        {
            if (Times <= 0) {
                //Close Method will consider exit situtaion
                m_ExtraBtn.Close();
            }
            else {
                m_ExtraBtn.SetExtraTimes(Times, Level);

                // The sound plays only on the move from 0 to a positive count: previous 0 and new
                // 3 plays, previous 3 and new 2 does not.
                if (m_ExtraOnSound != null && Times > 0 && m_iExtraTimes == 0) {
                    m_ExtraOnSound.Play();
                }
            }

            // Stored after the check so the next call compares against this value.
            m_iExtraTimes = Times;
        }

        public override void ExtraClose()
        {
            m_ExtraBtn.Close();
        }
    }
}
