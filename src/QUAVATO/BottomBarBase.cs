/*
 * Abstract base for a slot game's bottom control bar. Subclasses implement setup and the status
 * methods, while this class turns button callbacks into the public Action fields and plays
 * optional sounds. Update repeats the bet up and down actions while a bet button is held.
 * ChangeStyle maps an InputControllerEx.SpinStatus to one status method. Wins count up on
 * WinNumberCounter, or on ArenaWinNumber when m_IsArenaGame is set. Arena mode shares
 * m_UpdateWinDialogCoroutine between two coroutines to decide when the arena win panel is hidden
 * and zeroed.
 */
using System;
using UnityEngine;
using Arena;
using DG.Tweening;

namespace QUAVATO
{
    public abstract class BottomBarBase : MonoBehaviour
    {
        /// <summary>
        /// Each event starts null and every raise checks for null first, so an event with no
        /// subscriber does nothing.
        /// </summary>
        public Action Event_SpinClicked = null;
        public Action Event_StopClicked = null;
        public Action Event_StartClicked = null;
        public Action Event_SkipClicked = null;
        public Action Event_InfoClicked = null;
        public Action Event_BetAddClicked = null;
        public Action Event_BetDecClicked = null;
        public Action Event_BetAddLongPress = null;
        public Action Event_BetDecLongPress = null;
        public Action Event_MaxBetClicked = null;
        public Action Event_FastSpinClicked = null;
        /// <summary>
        /// Receives the spin count passed to OnAutoPlayClick unchanged.
        /// </summary>
        public Action<int> Event_AutoPlayClicked = null;
        /// <summary>
        /// Raised from Update once per win animation, when the counter chosen by m_IsArenaGame
        /// reports IsFinishAnim after OnShowWinAnim or OnShowWinAnimCount set m_bIsCheckWinAnim.
        /// </summary>
        public Action s_WinAnimFinishEvent = null;
        public Action Event_UpgradeClicked = null;

        [Header("Buttons")]
        public GameObject StartButton = null;

        [Header("Lable & Info")]
        public GameObject FreeGameBar = null;
        public GameObject m_FastSpinToogle = null;
        public GameObject LeagueHinObj = null;
        public GameObject m_BetTip = null;
        public GameObject m_BetTipBronze = null;

        public GameObject[] m_ItemUseEffects = null;

        public NumberAnimation WinNumberCounter = null;

        [Header("Arena")]
        public NumberAnimation ArenaWinNumber = null;
        public NumberAnimation ArenaScoreNumber = null;

        [Header("Audio")]
        public AudioSource m_IncreaseBetSound = null;
        public AudioSource m_DecreaseBetSound = null;
        public AudioSource m_InfoOpenSound = null;
        public AudioSource m_InfoCloseSound = null;
        public AudioSource m_FastSpinTurnOnSound = null;
        public AudioSource m_FastSpinTurnOffSound = null;
        public AudioSource m_ExtraOnSound = null;

        /// <summary>
        /// Hold tracking for the bet buttons: a Press handler sets it, and the matching Click
        /// handler clears it.
        /// </summary>
        protected ButtonStateCheck m_BetAddButtonCheck = new ButtonStateCheck();
        protected ButtonStateCheck m_BetDecButtonCheck = new ButtonStateCheck();

        protected DG.Tweening.Tween m_BetTipShowingTween = null;
        protected DG.Tweening.Tween m_BetTipHidingTween = null;
        protected DG.Tweening.Tween m_BetTipWaitHideTween = null;

        /// <summary>
        /// isPressed marks a held button; accumTime counts seconds since the press, less
        /// c_CutLongPressTime for each repeat already fired.
        /// </summary>
        public class ButtonStateCheck
        {
            public bool isPressed = false;
            public float accumTime = 0f;
        }

        /// <summary>
        /// The first repeat needs more than 0.5 s of holding, and each repeat removes 0.2 s, so
        /// later repeats come about every 0.2 s.
        /// </summary>
        protected const float c_LongPressTime = 0.5f;
        protected const float c_CutLongPressTime = 0.2f;

        /// <summary>
        /// Polled every frame by Update, and cleared as soon as the finish event is raised, so the
        /// event fires once.
        /// </summary>
        protected bool m_bIsCheckWinAnim = false;
        protected bool m_bCanUseStopBtn = false;
        protected bool m_IsSpecialGame = false;
        /// <summary>
        /// Chooses the arena counter, ArenaWinNumber, over WinNumberCounter in every win display
        /// method.
        /// </summary>
        protected bool m_IsArenaGame = false;
        protected int m_iExtraTimes = 0;
        protected int m_iAutoTime = 0;
        /// <summary>
        /// Coroutine handles are null when nothing runs; the arena dialog coroutines null their own
        /// handle when they end.
        /// </summary>
        protected Coroutine m_WaitStopDialogCoroutine = null;
        protected Coroutine m_UpdateWinDialogCoroutine = null;

        protected abstract void Awake();
        protected abstract void OnDestroy();

        public abstract void Init();

        #region 狀態切換
        public abstract void NormalStatus();
        public abstract void DontTouchStatus();
        public abstract void StopStatus();
        public abstract void ShowAwardStatus();
        public abstract void SkipStatus();
        public abstract void EnterSpecialGameStatus();
        public abstract void SpecialGameStatus();
        public abstract void AutoPlayStatus(int Times);

        /// <summary>
        /// 設置免費遊戲所剩次數
        /// </summary>
        public abstract void SetFreeGameBarSpinTimes(int CurrentSpin, int TotalSpin);

        /// <summary>
        /// 設置免費遊戲bar提示訊息
        /// </summary>
        public abstract void SetFreeGameBarSpinTimesByString(string Context);
        public abstract void UpdateArenaBalanceLabelUI(string strBalance);
        public abstract void SetExtraData(int Times, int Level);
        public abstract void ExtraClose();
        public abstract void OnTenBillion(int totalbet, double condition);
        #endregion 

        #region 功能函數
        /// <summary>
        /// Only stores the flag; nothing in this class reads it.
        /// </summary>
        protected void OnReceiveStopBtnSetting(bool bActive)
        {
            this.m_bCanUseStopBtn = bActive;
        }

        /// <summary>
        /// Per-frame work: long-press repeats for the bet buttons, then a check for the end of the
        /// win count.
        /// </summary>
        private void Update()
        {
            if (this.m_BetAddButtonCheck.isPressed)
            {
                this.m_BetAddButtonCheck.accumTime += Time.deltaTime;
                // Example: after 0.52 s of holding, the long press fires and accumTime drops to
                // 0.32. It fires again after about 0.18 s more, once accumTime passes 0.5.
                if (this.m_BetAddButtonCheck.accumTime > c_LongPressTime)
                {
                    // The 0.2 s is subtracted rather than resetting to zero, so leftover frame
                    // time carries over and the repeat rate stays steady.
                    this.m_BetAddButtonCheck.accumTime = this.m_BetAddButtonCheck.accumTime - c_CutLongPressTime;
                    if (this.Event_BetAddLongPress != null) this.Event_BetAddLongPress();
                }
            }
            if (this.m_BetDecButtonCheck.isPressed)
            {
                this.m_BetDecButtonCheck.accumTime += Time.deltaTime;
                if (this.m_BetDecButtonCheck.accumTime > c_LongPressTime)
                {
                    this.m_BetDecButtonCheck.accumTime = this.m_BetDecButtonCheck.accumTime - c_CutLongPressTime;
                    if (this.Event_BetDecLongPress != null) this.Event_BetDecLongPress();
                }
            }

            // Only the counter that the current mode animates is checked, so the other counter's
            // state never ends the wait.
            if (m_bIsCheckWinAnim)
            {
                if (m_IsArenaGame)
                {
                    if (ArenaWinNumber.IsFinishAnim)
                    {
                        m_bIsCheckWinAnim = false;

                        if (s_WinAnimFinishEvent != null) s_WinAnimFinishEvent();
                    }
                }
                else
                {
                    if (WinNumberCounter.IsFinishAnim)
                    {
                        m_bIsCheckWinAnim = false;

                        if (s_WinAnimFinishEvent != null) s_WinAnimFinishEvent();
                    }
                }
            }
        }

        /// <summary>
        /// 改變按鈕狀態.
        /// </summary>
        protected void ChangeStyle(InputControllerEx.SpinStatus _SpinStatus, int _AutoSpinCount)
        {
            // Start goes to EnterSpecialGameStatus, not SpecialGameStatus. Statuses not listed
            // here leave the bar as it is.
            switch (_SpinStatus)
            {
                case InputControllerEx.SpinStatus.Spin:
                    this.NormalStatus();
                    break;
                case InputControllerEx.SpinStatus.BlockSpin:
                    this.DontTouchStatus();
                    break;
                case InputControllerEx.SpinStatus.Stop:
                    this.StopStatus();
                    break;
                case InputControllerEx.SpinStatus.Skip:
                    this.SkipStatus();
                    break;
                case InputControllerEx.SpinStatus.Start:
                    this.EnterSpecialGameStatus();
                    break;
                case InputControllerEx.SpinStatus.AutoSpin:
                    this.AutoPlayStatus(_AutoSpinCount);
                    break;
                case InputControllerEx.SpinStatus.SpecialGame:
                    this.SpecialGameStatus();
                    break;
                case InputControllerEx.SpinStatus.ShowAward:
                    this.ShowAwardStatus();
                    break;
            }
        }
        #endregion

        #region 事件觸發
        public void OnStopClick()
        {
            if (this.Event_StopClicked != null) this.Event_StopClicked.Invoke();
        }
        /// <summary>
        /// The bar switches to the special-game status before listeners run, so they see it already
        /// in that state.
        /// </summary>
        public void OnStartClick()
        {
            SpecialGameStatus();

            if (this.Event_StartClicked != null) this.Event_StartClicked.Invoke();
        }
        public void OnSkipClick()
        {
            if (this.Event_SkipClicked != null) this.Event_SkipClicked.Invoke();
        }
        public void OnAutoPlayClick(int SpinCount)
        {
            if (this.Event_AutoPlayClicked != null) this.Event_AutoPlayClicked.Invoke(SpinCount);
        }
        public void OnInfoClick()
        {
            // Sounds play only when the global switch is on and a clip is assigned. The event is
            // raised either way.
            if (SoundCtrl.Instance.SoundSwitch && m_InfoOpenSound != null)
            {
                m_InfoOpenSound.Play();
            }

            if (this.Event_InfoClicked != null) this.Event_InfoClicked.Invoke();
        }
        public void OnBetAddClick()
        {
            // Ends the hold tracking so Update stops raising Event_BetAddLongPress, and a later
            // press starts timing from zero.
            this.m_BetAddButtonCheck.isPressed = false;
            this.m_BetAddButtonCheck.accumTime = 0f;

            if (SoundCtrl.Instance.SoundSwitch && m_IncreaseBetSound != null)
            {
                m_IncreaseBetSound.Play();
            }

            if (this.Event_BetAddClicked != null) this.Event_BetAddClicked.Invoke();
        }
        public void OnBetDecClick()
        {
            this.m_BetDecButtonCheck.isPressed = false;
            this.m_BetDecButtonCheck.accumTime = 0f;

            if (SoundCtrl.Instance.SoundSwitch && m_DecreaseBetSound != null)
            {
                m_DecreaseBetSound.Play();
            }

            if (this.Event_BetDecClicked != null) this.Event_BetDecClicked.Invoke();
        }
        public void OnBetAddPress()
        {
            // Starting one bet button's hold cancels the other's, so at most one button repeats at
            // a time.
            this.m_BetAddButtonCheck.isPressed = true;
            this.m_BetAddButtonCheck.accumTime = 0f;
            this.m_BetDecButtonCheck.isPressed = false;
            this.m_BetDecButtonCheck.accumTime = 0f;
        }
        public void OnBetDecPress()
        {
            this.m_BetDecButtonCheck.isPressed = true;
            this.m_BetDecButtonCheck.accumTime = 0f;
            this.m_BetAddButtonCheck.isPressed = false;
            this.m_BetAddButtonCheck.accumTime = 0f;
        }
        public void OnMaxBetClick()
        {
            // Max bet reuses the increase-bet sound.
            if (SoundCtrl.Instance.SoundSwitch && m_IncreaseBetSound != null)
            {
                m_IncreaseBetSound.Play();
            }

            if (this.Event_MaxBetClicked != null) this.Event_MaxBetClicked.Invoke();
        }
        public void OnFastSpinClick()
        {
            if (this.Event_FastSpinClicked != null) this.Event_FastSpinClicked.Invoke();
        }
        /// <summary>
        /// Starts the win count to dTarget over fTotalTime. Outside special game and item awards, a
        /// nonzero win first zeroes the counter so it counts up from 0.
        /// </summary>
        protected void OnShowWinAnim(double dTarget, float fTotalTime)
        {
            //判斷如果已經中獎就直接不決歸零不然造成小數會多一個不連續跳動的感覺
            if (SlotGDK.Instance.GetPlayMode() != QUAVATO.SlotGameEx.GamePlayMode.SpecialGame && !SlotGDK.Instance.IsItemAward())
            {
                // The arena counter is zeroed both immediately and as its animation target, so no
                // earlier animation keeps running.
                if (m_IsArenaGame && dTarget != 0f)
                {
                    ArenaWinNumber.SetNumberNow(0f);
                    ArenaWinNumber.SetTargetNumberAnimation(0f, true);
                }
                else
                {
                    if (WinNumberCounter != null && dTarget != 0f)
                    {
                        WinNumberCounter.SetNumberNow(0f);
                    }
                }
            }

            // The arena path ignores dTarget and takes the score from ArenaCtrl through
            // OnUpdateWin. The finish check is armed even when OnUpdateWin starts no animation.
            if (m_IsArenaGame)
            {
                OnUpdateWin(true, fTotalTime);

                m_bIsCheckWinAnim = true;
            }
            else
            {
                // With no WinNumberCounter, the finish check stays off and s_WinAnimFinishEvent is
                // not raised.
                if (WinNumberCounter != null)
                {
                    WinNumberCounter.totalAnimationTime = fTotalTime;
                    WinNumberCounter.SetTargetNumberAnimation(dTarget, false);

                    m_bIsCheckWinAnim = true;
                }
            }
        }

        /// <summary> For柏青哥專用 </summary>
        protected void OnShowWinAnimCount(double dTarget, float fTotalTime)
        {
            // Same as OnShowWinAnim but never zeroes first, so the count continues from the
            // counter's current value.
            if (m_IsArenaGame)
            {
                OnUpdateWin(true, fTotalTime);

                m_bIsCheckWinAnim = true;
            }
            else
            {
                if (WinNumberCounter != null)
                {
                    WinNumberCounter.totalAnimationTime = fTotalTime;
                    WinNumberCounter.SetTargetNumberAnimation(dTarget, false);

                    m_bIsCheckWinAnim = true;
                }
            }
        }
        protected void OnForceStopWinAnim()
        {
            // Arena mode snaps ArenaWinNumber and may close the arena dialog. Otherwise the
            // counter jumps straight to its target.
            if (m_IsArenaGame)
            {
                OnForceStopWinAni();
            }
            else
            {
                if (WinNumberCounter != null)
                {
                    WinNumberCounter.SetNumberNow(WinNumberCounter.targetNumber);
                }
            }
        }
        protected void OnResetWinNum()
        {
            // Arena mode zeroes both the shown value and the animation target; the normal counter
            // has only its shown value zeroed.
            if (m_IsArenaGame)
            {
                ArenaWinNumber.SetNumberNow(0);
                ArenaWinNumber.SetTargetNumberAnimation(0, true);
            }
            else
            {
                if (WinNumberCounter != null)
                {
                    WinNumberCounter.SetNumberNow(0f);
                }
            }
        }

        public void OnClickBuyButton()
        {
            // The upgrade event is raised before the coin store opens, and the store opens only if
            // TopBarMainRoot.MonoRef exists.
            if (Event_UpgradeClicked != null) Event_UpgradeClicked();

            //點擊購買按鈕 開啟商店界面
            if (TopBarMainRoot.MonoRef != null)
            {
                TopBarMainRoot.MonoRef.ClickCoinButton(false, "coin");
            }
        }

        public void OnCloseInfo()
        {
            if (SoundCtrl.Instance.SoundSwitch && m_InfoCloseSound != null)
            {
                m_InfoCloseSound.Play();
            }
        }

        /// <summary>
        /// Opens the bag window only in the two lobby states, and never on iPhone devices that
        /// ArgsCtrl marks as low end.
        /// </summary>
        public void OnClickBagButton()
        {
            //在Journey目前沒有相關區域 活動則不開啟介面
            if (DragonCtrl.MachineState != DragonCtrl.DragonState.LOBBY &&
                DragonCtrl.MachineState != DragonCtrl.DragonState.RICH_LOBBY)
            {
                return;
            }

            //低效能設備無背包功能
            if (Application.platform == RuntimePlatform.IPhonePlayer && ArgsCtrl.Instance.IsLowEndDevice)
            {
                return;
            }

            // The bag window is shown with a new, empty JSON payload.
            JSON json = new JSON();
            PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.BAG_WINDOW, json, true, true, false);
        }

        protected void OnFreeGame(bool isTrue)
        {
            m_IsSpecialGame = isTrue;
        }

        //ARENA.START
        protected void OnUpdateWin(bool isUseAnimation, float winTime)
        {
            // With no ArenaCtrl instance the score stays 0, so no notification or animation
            // follows.
            double _currentScore = 0f;
            if (ArenaCtrl.s_monoRef != null)
            {
                _currentScore = ArenaCtrl.s_monoRef.GetWinScore();
            }

            // ArenaCtrl is told a win count has begun only for a positive score.
            if (_currentScore > 0)
            {
                ArenaCtrl.s_monoRef.ReceiveMainGameWinCountStarted(_currentScore);
            }

            // Animates only when the score exceeds the counter's target. Example: target 0, score
            // 120, winTime 2: the panel is shown and the counter zeroed, then counts to 120 over 2
            // s. A score equal to the target, such as 120 again, changes nothing.
            if (_currentScore > ArenaWinNumber.targetNumber && isUseAnimation)
            {
                if (!ArenaWinNumber.transform.parent.gameObject.activeSelf)
                {
                    ArenaWinNumber.transform.parent.gameObject.SetActive(true);
                }

                ArenaWinNumber.SetNumberNow(0);
                ArenaWinNumber.SetTargetNumberAnimation(0, true);
                ArenaWinNumber.SetTargetNumberAnimationEx(_currentScore, winTime, false);

                // Any running dialog coroutine is stopped first, so only one timer will hide the
                // panel.
                if (m_UpdateWinDialogCoroutine != null)
                    StopCoroutine(m_UpdateWinDialogCoroutine);
                m_UpdateWinDialogCoroutine = StartCoroutine(UpdateWinDialog());
            }
        }

        /// <summary>
        /// Snaps the arena counter to its target. If a dialog coroutine is running, it is replaced
        /// with a 1 s delayed hide and ArenaCtrl is told the win display finished; otherwise
        /// ArenaCtrl is not told.
        /// </summary>
        protected void OnForceStopWinAni()
        {
            if (ArenaWinNumber.currentNumber != ArenaWinNumber.targetNumber)
            {
                ArenaWinNumber.SetTargetNumber(ArenaWinNumber.targetNumber, 0f, true);
            }

            if (m_UpdateWinDialogCoroutine != null)
            {
                StopCoroutine(m_UpdateWinDialogCoroutine);
                m_UpdateWinDialogCoroutine = null;

                if (m_WaitStopDialogCoroutine != null)
                    StopCoroutine(m_WaitStopDialogCoroutine);
                m_WaitStopDialogCoroutine = StartCoroutine(WaitStopDialog());

                ArenaCtrl.s_monoRef.GameShowWinFinishCall();
            }
        }

        /// <summary>
        /// After 1 s the panel is hidden and zeroed only if no new UpdateWinDialog has started
        /// meanwhile, so a new win's display is not cut short.
        /// </summary>
        protected System.Collections.IEnumerator WaitStopDialog()
        {
            yield return new WaitForSeconds(1f);
            if (m_UpdateWinDialogCoroutine == null)
            {
                ArenaWinNumber.transform.parent.gameObject.SetActive(false);
                ArenaWinNumber.SetNumberNow(0);
                ArenaWinNumber.SetTargetNumberAnimation(0, false);
            }

            m_WaitStopDialogCoroutine = null;
        }

        /// <summary>
        /// Waits the animation time plus 1 s, then polls each frame until the counter finishes. It
        /// then hides and zeroes the panel, tells ArenaCtrl the count ended, and clears its own
        /// handle.
        /// </summary>
        protected System.Collections.IEnumerator UpdateWinDialog()
        {
            yield return new WaitForSeconds(ArenaWinNumber.totalAnimationTime + 1f);

            while (true)
            {
                if (ArenaWinNumber.IsFinishAnim)
                {
                    ArenaWinNumber.transform.parent.gameObject.SetActive(false);
                    ArenaWinNumber.SetNumberNow(0);
                    ArenaWinNumber.SetTargetNumberAnimation(0, false);

                    ArenaCtrl.s_monoRef.GameShowWinForCountEnd();

                    m_UpdateWinDialogCoroutine = null;
                    yield break;
                }
                yield return null;
            }
        }
        //ARENA.END
        #endregion
    }
}
