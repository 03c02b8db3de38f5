/*
 * Connects the main game's bottom-bar UI to the scene's input and auto-play handlers, and drives
 * the arena score display and two promotional overlays. Awake finds the InputHandler,
 * AutoPlayHandler and UICamera, gives the handler the labels, buttons, sounds and tip objects that
 * suit the current machine state, and points the buttons' click messages at their receivers;
 * OnDestroy removes the event subscriptions Awake adds. In the arena lobby, win updates from
 * AwardDisplayControl reach OnUpdateWin, which animates ArenaWinNumber and starts a coroutine that
 * hides it once the count finishes. A forced stop snaps the number to its target and hands the
 * hiding to a one-second delayed coroutine. SDK events also show the item-use effects, update the
 * extra-times button and switch the bet buttons to golden styling.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using Arena;
using UIComboButton = QUAVATO.UIComboButton;

namespace ALLAVEX
{
	public class MainGameUIAgent : MonoBehaviour 
	{
		/// <summary>
		/// Objects shown for two seconds on each item-info click; OnItemInfoClick sets every entry
		/// without a null check, so each entry must be assigned.
		/// </summary>
		[SerializeField]
		public GameObject[] m_ItemUseEffects;
		
		public UILabel betLabelUI = null;
		public UILabel totalBetLabelUI = null;
		public UILabel lineLabelUI = null;
        public NumberAnimation winNumber = null;

		public UIComboButton[] userControlButtons = null;

		public GameObject StartButton = null;
		public UIComboButton SpinButton = null;
		public UIComboButton StopButton = null;
		public UIComboButton AddBetButton = null;
		public UIComboButton DecBetButton = null;
		public UIComboButton MaxBetButton = null;
		public UIComboButton SmallMaxBetButton = null;
		public UIComboButton FastSpinButton = null;
		public UIComboButton InfoButton = null;
		public UIComboButton BagButton = null;
		public UISprite WinTitleBG = null;

		/// <summary>
		/// Awake activates exactly one of the two bet panels below: the arena one in the arena
		/// lobby state and the original one in every other state.
		/// </summary>
		[Space(10f)]
		public GameObject m_OriginalBetTemplate;

		public GameObject m_ArenaBetTemplate;

		public UILabel ArenaBalanceLabelUI = null;
		public UILabel ArenaTotalBetLabelUI = null;
		public UIComboButton ArenaAddBetButton = null;
		public UIComboButton ArenaDecBetButton = null;

		/// <summary>
		/// This is the visible arena score. In the arena lobby, Awake gives the award display an
		/// invisible copy instead, so the award system's own counting is not seen while OnUpdateWin
		/// animates this one.
		/// </summary>
		public NumberAnimation ArenaWinNumber = null;
		public NumberAnimation ArenaScoreNumber = null;

		[Space(10f)]
		public UISprite BetInfoBG = null;
		public GameObject LeagueHinObj = null;

		private InputHandler m_InputHandler = null;
		private AutoPlayHandler m_AutoPlayHandler = null;
		private TweenAlphaTo m_WinNumTweenAlphaTo;

		public GameObject m_BetTip;
		public GameObject m_BetTipBronze;
		public NGUISpriteChange[] m_GemList;
		public GameObject m_FastSpinToggle;
		public AudioSource m_FastSpinTurnOnSound;
		public AudioSource m_FastSpinTurnOffSound;

		public AudioSource m_ExtraOnSound;
		public NGUI_ExtraBtn m_ExtraBtn;
		/// <summary>
		/// The count from the previous OnExtraTimes call, used so the on-sound plays only when the
		/// count rises from zero.
		/// </summary>
		private int m_ExtraTimes = 0;

		[Header("NGUI TenBillion")]
		[SerializeField] UISprite m_sTenBMaxSprite;
		[SerializeField] UISprite m_sTenBBetSpriteR;
		[SerializeField] UISprite m_sTenBBetSpriteL;
		[SerializeField] GameObject m_TenBillionTip;
		[SerializeField] UIComboButton m_TenBmaxButton;
		[SerializeField] UIComboButton m_TenBBetButtonR;
		[SerializeField] UIComboButton m_TenBBetButtonL;
		[SerializeField] UILabel[] m_TenBillionTipTexts;
		/// <summary>
		/// Filled on the first OnTenBillion call from the labels' inspector text, before that text
		/// is overwritten, so later calls still have the placeholders.
		/// </summary>
		string[] m_TenBillionTipFormats;
		[SerializeField] UISprite m_MaxBetTextSprite;

		/// <summary>
		/// Both coroutine fields are non-null only while their coroutine runs. UpdateWinDialog
		/// clears its own field when it finishes, and WaitStopDialog checks that field before
		/// hiding anything.
		/// </summary>
		private Coroutine m_WaitStopDialogCoroutine = null;
		private Coroutine m_UpdateWinDialogCoroutine = null;

		void OnDestroy()
		{
			// The arena score number is cleared only in the arena lobby state, matching Awake, which
			// sets it only in that state. The arena-only handlers are removed in any state, since the
			// state may have left the arena lobby before this object is destroyed.
			if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
			{
				if (Arena.ArenaCtrl.s_monoRef != null)
				{
					Arena.ArenaCtrl.s_monoRef.ClearScoreNumAni();
				}
		    }
			AwardDisplayControl.UpdateWinNumberEvent -= OnUpdateWin;
			AwardDisplayControl.ForceStopWinNumberEvent -= OnForceStopWinAni;
			
			SlotGDK.Instance.Event_ClickItemInfoBtn -= OnItemInfoClick;

			SlotGDK.Instance.Event_ExtraTimes -= OnExtraTimes;
			SlotGDK.Instance.Event_ExtraClose -= ExtraClose;

			SlotGDK.Instance.Event_TenBillion -= OnTenBillion;
		}

		void Awake()
		{
			// If no InputHandler is found, none of the bet or button wiring below runs, but the
			// SDK event subscriptions that follow are still made.
			m_InputHandler = UnityEngine.Object.FindObjectOfType (typeof(InputHandler)) as InputHandler;
			if (null == m_AutoPlayHandler)
			{
				m_AutoPlayHandler = UnityEngine.Object.FindObjectOfType(typeof(AutoPlayHandler)) as AutoPlayHandler;
			}
			UICamera uiCamera = UnityEngine.Object.FindObjectOfType (typeof(UICamera)) as UICamera;

			// These subscriptions are made in every machine state, and OnDestroy removes them in
			// every state.
			SlotGDK.Instance.Event_ClickItemInfoBtn += OnItemInfoClick;

			SlotGDK.Instance.Event_ExtraTimes += OnExtraTimes;
			SlotGDK.Instance.Event_ExtraClose += ExtraClose;

			SlotGDK.Instance.Event_TenBillion += OnTenBillion;

			if (null != m_InputHandler)
			{
				//bet相關
				if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
				{
					m_InputHandler.totalBetLabelUI = ArenaTotalBetLabelUI;
					m_InputHandler.arenaBalanceLabelUI = ArenaBalanceLabelUI;
					m_OriginalBetTemplate.SetActive(false);
					m_ArenaBetTemplate.SetActive(true);

					// The copy sits at y 9999 with zero scale, so the award display can count on
					// it without anything showing.
					NumberAnimation win = Instantiate(ArenaWinNumber);
					win.transform.SetParent(ArenaWinNumber.transform.parent, false);
					win.transform.localPosition = new Vector3(0, 9999, 0);
					win.transform.localScale = Vector3.zero;

					m_InputHandler.awardDiaplayControl.WinNumber = win;
					// OnUpdateWin and OnForceStopWinAni are subscribed only in the arena lobby, so
					// their use of the arena controller runs only there.
					AwardDisplayControl.UpdateWinNumberEvent += OnUpdateWin;

					//競技場得分
					AwardDisplayControl.ForceStopWinNumberEvent += OnForceStopWinAni;
					Arena.ArenaCtrl.s_monoRef.SetScoreNumAni(ArenaScoreNumber, ArenaWinNumber);
					WinTitleBG.spriteName = "SCORE";
				}
				else
				{
					m_InputHandler.totalBetLabelUI = totalBetLabelUI;
					m_OriginalBetTemplate.SetActive(true);
					m_ArenaBetTemplate.SetActive(false);
					m_InputHandler.awardDiaplayControl.WinNumber = winNumber;
					WinTitleBG.spriteName = "TOTAL_WIN";
				}

				//fs 顯示
				if (DragonCtrl.MachineState != DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY && DragonCtrl.MachineState != DragonCtrl.DragonState.ARENA_LOBBY) {
					m_InputHandler.m_BetTip = m_BetTip;
					m_InputHandler.m_BetTipBronze = m_BetTipBronze;
					m_InputHandler.m_GemList = m_GemList;
				} else {
					if(m_BetTip != null && m_BetTip.activeSelf)
						m_BetTip.SetActive(false);
					if(m_BetTipBronze != null && m_BetTipBronze.activeSelf)
						m_BetTipBronze.SetActive(false);
				}
				m_InputHandler.betLabelUI = betLabelUI;
				m_InputHandler.lineLabelUI = lineLabelUI;
				m_InputHandler.userControlButtons = userControlButtons;
				m_InputHandler.startButton = StartButton; 
				m_InputHandler.StopButton = StopButton.gameObject; 
				m_InputHandler.FastSpinButton = FastSpinButton;
				m_InputHandler.m_FastSpinToggle = m_FastSpinToggle;
				m_InputHandler.BetInfoBG = BetInfoBG;
				m_InputHandler.LeagueHinObj = LeagueHinObj;
				m_InputHandler.m_FastSpinTurnOnSound = m_FastSpinTurnOnSound;
				m_InputHandler.m_FastSpinTurnOffSound = m_FastSpinTurnOffSound;

				//button receiver
				StartButton.GetComponent<UIButtonMessage>().target = m_InputHandler.gameObject;
				SpinButton.GetComponent<UIButtonMessage>().target = m_InputHandler.gameObject;
				MaxBetButton.GetComponent<UIButtonMessage>().target = m_InputHandler.gameObject;
				SmallMaxBetButton.GetComponent<UIButtonMessage>().target = m_InputHandler.gameObject;
				StopButton.GetComponent<UIButtonMessage>().target = m_InputHandler.gameObject;
				FastSpinButton.GetComponent<UIButtonMessage>().target = m_InputHandler.gameObject;
				InfoButton.GetComponent<UIButtonMessage>().target = uiCamera.gameObject;

				if (BagButton != null) {
					BagButton.GetComponent<UIButtonMessage>().target = gameObject;
				}

				//auto play receiver
				if (null != m_AutoPlayHandler)
				{
					// The spin button's target and function name are read before its
					// UIButtonMessage is disabled, so auto-play receives the receiver that the
					// button used to call directly.
					m_AutoPlayHandler.SetBtnReceiver(SpinButton.GetComponent<UIButtonMessage>().target, SpinButton.GetComponent<UIButtonMessage>().functionName);
					//強制關閉舊Button的click監聽
					SpinButton.GetComponent<UIButtonMessage>().enabled = false;
				}
			}
		}

        void OnUpdateWin(object sender, System.EventArgs e)
        {
            // The amount stays zero when no arena controller instance exists.
            double winAmount = 0.0f;

            //競技場得分
            if (ArenaCtrl.s_monoRef != null)
            {
                winAmount = ArenaCtrl.s_monoRef.GetWinScore();
            }
            ArenaCtrl.s_monoRef.ReceiveMainGameWinCountStarted(winAmount);

            AwardDisplayControl.UpdateWinNumberEventArgs argument = e as AwardDisplayControl.UpdateWinNumberEventArgs;
            // The animation restarts only for a score above the current target when the event asks
            // for animation. With a target of 500, a new score of 800 resets the display to 0 and
            // counts up to 800 over m_fWinTime; a score of 500 leaves the display as it is.
            if (winAmount > ArenaWinNumber.targetNumber && argument.m_bUseAnimation)
            {
                if (!ArenaWinNumber.transform.parent.gameObject.activeSelf)
                {
                    ArenaWinNumber.transform.parent.gameObject.SetActive(true);
                }

                ArenaWinNumber.SetNumberNow(0.0f);
                ArenaWinNumber.SetTargetNumberAnimation(0.0f, true);
                ArenaWinNumber.SetTargetNumberAnimationEx(winAmount, argument.m_fWinTime);

                // Any pending hide is stopped first, so an older wait cannot hide the new count
                // partway through.
                if (m_UpdateWinDialogCoroutine != null)
                {
                    StopCoroutine(m_UpdateWinDialogCoroutine);
                }
                m_UpdateWinDialogCoroutine = StartCoroutine(UpdateWinDialog());
            }
        }

        void OnForceStopWinAni(object sender, System.EventArgs e)
        {
            // A zero duration jumps the number straight to its target.
            if (ArenaWinNumber.currentNumber != ArenaWinNumber.targetNumber)
            {
                ArenaWinNumber.SetTargetNumber(ArenaWinNumber.targetNumber, 0f);
            }

            // Only when a win animation is still pending does this path hand hiding to
            // WaitStopDialog and report the finish. As a result, each animation reports
            // GameShowWinFinishCall once, either here or from UpdateWinDialog.
            if (m_UpdateWinDialogCoroutine != null)
            {
                StopCoroutine(m_UpdateWinDialogCoroutine);
                m_UpdateWinDialogCoroutine = null;

                if (m_WaitStopDialogCoroutine != null)
                {
                    StopCoroutine(m_WaitStopDialogCoroutine);
                }
                m_WaitStopDialogCoroutine = StartCoroutine(WaitStopDialog());

                ArenaCtrl.s_monoRef.GameShowWinFinishCall();
            }
        }

        private IEnumerator WaitStopDialog()
        {
            //等1s再歸零，以防錯過動畫
            yield return new WaitForSeconds(1.0f);

            // The reset is skipped if OnUpdateWin started a new count during the wait.
            if (m_UpdateWinDialogCoroutine == null)
            {
                ArenaWinNumber.transform.parent.gameObject.SetActive(false);
                ArenaWinNumber.SetNumberNow(0.0f);
                ArenaWinNumber.SetTargetNumberAnimation(0.0f, false);
            }

            m_WaitStopDialogCoroutine = null;
        }

        private IEnumerator UpdateWinDialog()
        {
            // The coroutine waits for the animation's full time plus one second, then checks
            // IsFinishAnim once per frame until the animation is done.
            yield return new WaitForSeconds(ArenaWinNumber.totalAnimationTime + 1.0f);

            while (true)
            {
                if (ArenaWinNumber.IsFinishAnim)
                {
                    ArenaWinNumber.transform.parent.gameObject.SetActive(false);
                    ArenaWinNumber.SetNumberNow(0.0f);
                    ArenaWinNumber.SetTargetNumberAnimation(0.0f, false);

					//競技場得分
					Arena.ArenaCtrl.s_monoRef.GameShowWinFinishCall();
					m_UpdateWinDialogCoroutine = null;
					yield break;
                }

                yield return null;
            }
        }

        public void OnClickBuyButton()
		{
			m_InputHandler.OnHideTip();
            if (TopBarMainRoot.MonoRef != null)
                TopBarMainRoot.MonoRef.ClickCoinButton(false, "coin");
		}
        //Social panel - bag
        public void OnClickBagButton()
        {
            // The bag opens only in the LOBBY or RICH_LOBBY states.
            if (DragonCtrl.MachineState != DragonCtrl.DragonState.LOBBY
                 && DragonCtrl.MachineState != DragonCtrl.DragonState.RICH_LOBBY)
            {
                return;
            }

            //Low-end treatment
            if (Application.platform == RuntimePlatform.IPhonePlayer && ArgsCtrl.Instance.IsLowEndDevice)
            {
                return;
            }

            // The bag window is opened with an empty JSON payload.
            JSON tmp = new JSON();

            PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.BAG_WINDOW, tmp);
        }

		// 點了item-info後面有效果
		void OnItemInfoClick()
		{
			// Each click shows every effect and schedules its own hide two seconds later.
			for(int i=0; i<m_ItemUseEffects.Length; ++i)
			{
				m_ItemUseEffects[i].SetActive(true);
			}

			DG.Tweening.DOVirtual.DelayedCall(2.0f, delegate()
			{
				for(int i=0; i<m_ItemUseEffects.Length; ++i)
				{
					m_ItemUseEffects[i].SetActive(false);
				}
			}); 
		}

		// Extra Start

		public void OnExtraTimes(int Times, int Level)
		{
			// A count of zero or less closes the button. A count that goes from 0 to 3 plays the
			// sound, while one that goes from 2 to 3 does not. Non-positive counts are stored too,
			// so the first positive count after a close plays the sound again.
			if (Times <= 0) m_ExtraBtn.Close();
			else
			{
				m_ExtraBtn.SetExtraTimes(Times, Level);
				if (m_ExtraOnSound != null) if (Times > 0 && m_ExtraTimes == 0) m_ExtraOnSound.Play();
			}
			m_ExtraTimes = Times;
		}

		public void ExtraClose()
		{
			m_ExtraBtn.Close();
		}

		// Extra End

		// TenBillion Start

		public void OnTenBillion(int totalbet, double condition)
		{
			// The golden names are written both to the current sprites and to each button's
			// sTargetBGImg entries, so later button state changes keep the golden look.
			m_sTenBMaxSprite.spriteName = "InGameUI_DownBar_Btn(Golden)_02_a";
			for (int i = 0; i < m_TenBmaxButton.sTargetBGImg.Length; i++)
			{
				m_TenBmaxButton.sTargetBGImg[i] = "InGameUI_DownBar_Btn(Golden)_02_a";
			}
			m_sTenBBetSpriteR.spriteName = m_sTenBBetSpriteL.spriteName = "InGameUI_DownBar_Btn(Golden)_01";
			// This loop uses the left button's length for both buttons, so the right button needs
			// at least as many entries.
			for (int i = 0; i < m_TenBBetButtonL.sTargetBGImg.Length; i++)
			{
				m_TenBBetButtonL.sTargetBGImg[i] = "InGameUI_DownBar_Btn(Golden)_01";
				m_TenBBetButtonR.sTargetBGImg[i] = "InGameUI_DownBar_Btn(Golden)_01";
			}
			if (m_TenBillionTipFormats == null)
			{
				m_TenBillionTipFormats = new string[m_TenBillionTipTexts.Length];
				for (int i = 0; i < m_TenBillionTipTexts.Length; i++)
					m_TenBillionTipFormats[i] = m_TenBillionTipTexts[i].text;
			}
			// N0 formats with group separators and no decimals, so 1234567 becomes "1,234,567" in
			// an English culture.
			for (int i = 0; i < m_TenBillionTipTexts.Length; i++)
			{
				// The label's original text, kept from the first call, is the format string, so
				// every call fills the placeholders.
				m_TenBillionTipTexts[i].text = string.Format(m_TenBillionTipFormats[i], totalbet.ToString("N0"), condition.ToString("N0"));
			}
			m_MaxBetTextSprite.spriteName = "MaxBet(Golden)";
			// The tip is shown and a five-second hide is scheduled only when it is not already
			// active in the hierarchy, so repeated events during those five seconds add no extra
			// timers.
			if (m_TenBillionTip != null && !m_TenBillionTip.activeInHierarchy)
			{
				m_TenBillionTip.SetActive(true);
				DG.Tweening.DOVirtual.DelayedCall(5.0f, delegate ()
				{
					m_TenBillionTip.SetActive(false);
				});
			}
		}

		// TenBillion End
	}
}
