/*
 * Drives a game's bottom button bar: spin, collect, double, exit and the two bet buttons. The
 * TransTo* methods put each button into one of three looks (shown and enabled, shown but disabled,
 * or hidden) and set three private flags. The Handle*Click methods are called from outside. They
 * check those flags, not the button's look, then play a click sound and invoke the delegate given
 * to Init. A spin click hands control to collect/double, and a collect or double click clears its
 * own flag, so each stage fires at most once until a state method, ResetButton or Init sets the
 * flags again. OnDestroy drops the delegates.
 */
using UnityEngine;

namespace GameCenter
{
    /// <summary>
    /// 各遊戲的"下方"按鈕控制
    /// </summary>
    public class TicketGameButtons : MonoBehaviour
    {

        /// <summary>
        /// Any of these references may be unassigned. Every state method null-checks each button
        /// before using it.
        /// </summary>
        public UIButton SpinBtn;
        public UIButton CollectBtn;
        public UIButton DoubleBtn;
        public UIButton ExitBtn;

        [Header("Bet Buttons")]
        public UIButton BetAddBtn;
        public UIButton BetDecBtn;

        [Header("到達次數上限時的顯示物件")]
        public Transform ReachMaxSpinTimeObject;
        public CountDownTimer m_ResetSpinTimeTimer;

        // 此按鈕是否可以按?
        bool m_IsSpinBtnEnabled = false;
        /// <summary>
        /// Collect and double share this flag. Whichever click is accepted first clears it, so the
        /// other is then ignored.
        /// </summary>
        bool m_IsCollectBtnEnabled = false;
        /// <summary>
        /// Bet clicks are gated here. Unlike the other flags it is not cleared on click, so each
        /// bet tap fires while it stays true.
        /// </summary>
        protected bool m_IsBetCanClick = false;

        // 按鈕事件
        public delegate void ClickDelegate();
        /// <summary>
        /// Each delegate is null-checked before it is invoked, so any of them may be left unset.
        /// </summary>
        public ClickDelegate SpinClickEvent;
        public ClickDelegate CollectClickEvent;
        public ClickDelegate DoubleUpClickEvent;
        public ClickDelegate ExitClickEvent;
        public ClickDelegate BetAddClickEvent;
        public ClickDelegate BetDecClickEvent;

        bool m_IsFirstTransfer;


        // 按鈕Audio
        public string ClickSpinAudioName = "Click";
        public string ClickCollectAudioName = "Click";
        public string ClickDoubleUpAudioName = "Click";
        public string ClickExitAudioName = "Click";
        public string ClickBetAddAudioName = "Click";
        public string ClickBetDecAudioName = "Click";
        public bool IsBaseFuncUpdateEffect = true;


        /// <summary>
        /// Clearing the delegates releases the objects whose methods they point to.
        /// </summary>
        void OnDestroy()
        {
            SpinClickEvent = null;
            CollectClickEvent = null;
            DoubleUpClickEvent = null;
            ExitClickEvent = null;
            BetAddClickEvent = null;
            BetDecClickEvent = null;
        }

        /// <summary>
        /// 設置到達上限次數為時可視與否
        /// </summary>
        public void SetReachMaxSpinTimeObj(bool _isEnable, double _dResetTimes, CountDownTimer.TimeUpCallBack _CallBackAction)
        {
            if (ReachMaxSpinTimeObject != null)
            {
                ReachMaxSpinTimeObject.gameObject.SetActive(_isEnable);
            }

            if (m_ResetSpinTimeTimer != null)
            {
                m_ResetSpinTimeTimer.SetCountDownTime(_dResetTimes, _CallBackAction);
                m_ResetSpinTimeTimer.StartCounting();
            }
        }

        /// <summary>
        /// Spin and bet buttons are shown but disabled, and collect/double are hidden. The spin and
        /// bet flags are cleared, but the collect flag is left as it was.
        /// </summary>
        public void TransToBeforeSpinModule()
        {
            if (SpinBtn != null)
            {
                SetButtonDisable(SpinBtn);
            }

            if (CollectBtn != null)
            {
				CollectBtn.gameObject.SetActive(false);
            }

            if (DoubleBtn != null)
            {
				DoubleBtn.gameObject.SetActive(false);
            }

            if (BetAddBtn != null)
            {
                SetButtonDisable(BetAddBtn);
            }

            if (BetDecBtn != null)
            {
                SetButtonDisable(BetDecBtn);
            }

            m_IsSpinBtnEnabled = false;
            m_IsBetCanClick = false;
        }

        /// <summary>
        /// This is the idle state before a spin. Spin and bet buttons are usable, collect/double
        /// are hidden, and a later spin click will be accepted.
        /// </summary>
        public void TransToWaitSpinModule()
        {
            if (SpinBtn != null)
            {
                SetButtonEnable(SpinBtn);
            }

            if (CollectBtn != null)
            {
				CollectBtn.gameObject.SetActive(false);
            }

            if (DoubleBtn != null)
            {
				DoubleBtn.gameObject.SetActive(false);
            }

			if (BetAddBtn != null)
            {
                SetButtonEnable(BetAddBtn);
            }

            if (BetDecBtn != null)
            {
                SetButtonEnable(BetDecBtn);
            }

            m_IsBetCanClick = true;

            m_IsSpinBtnEnabled = true;
            m_IsCollectBtnEnabled = false;
        }

        /// <summary>
        /// After a spin, this hides spin and both bet buttons and shows collect/double disabled.
        /// All three flags are cleared.
        /// </summary>
        public void TransToWaitSpinOverModule()
        {
            if (SpinBtn != null)
            {
                SpinBtn.gameObject.SetActive(false);
            }

            if (CollectBtn != null)
            {
                SetButtonDisable(CollectBtn);
            }

            if (DoubleBtn != null)
            {
                SetButtonDisable(DoubleBtn);
            }

            if (BetAddBtn != null)
            {
				BetAddBtn.gameObject.SetActive(false);
            }

            if (BetDecBtn != null)
            {
				BetDecBtn.gameObject.SetActive(false);
            }

            m_IsSpinBtnEnabled = false;
            m_IsCollectBtnEnabled = false;
            m_IsBetCanClick = false;
        }

        /// <summary>
        /// This matches TransToWaitSpinOverModule, except that the bet buttons stay visible but
        /// disabled instead of hidden.
        /// </summary>
        public void TransToWaitSpinOverModule2()
        {
            if (SpinBtn != null)
            {
				SpinBtn.gameObject.SetActive(false);
            }

            if (CollectBtn != null)
            {
                SetButtonDisable(CollectBtn);
            }

            if (DoubleBtn != null)
            {
                SetButtonDisable(DoubleBtn);
            }

            if (BetAddBtn != null)
            {
                SetButtonDisable(BetAddBtn);
            }

            if (BetDecBtn != null)
            {
                SetButtonDisable(BetDecBtn);
            }

            m_IsSpinBtnEnabled = false;
            m_IsCollectBtnEnabled = false;
            m_IsBetCanClick = false;
        }

        /// <summary>
        /// Collect and double are shown enabled and spin and bet are hidden. SetCollect then makes
        /// only collect/double clicks count.
        /// </summary>
        public void TransToCollectModule()
        {
            if (SpinBtn != null)
            {
                SpinBtn.gameObject.SetActive(false);
            }

            if (CollectBtn != null)
            {
                SetButtonEnable(CollectBtn);
            }

            if (DoubleBtn != null)
            {
                SetButtonEnable(DoubleBtn);
            }

            if (BetAddBtn != null)
            {
                BetAddBtn.gameObject.SetActive(false);
            }

            if (BetDecBtn != null)
            {
                BetDecBtn.gameObject.SetActive(false);
            }

            SetCollect();
        }

        /// <summary>
        /// This matches TransToCollectModule, except that the bet buttons stay visible but
        /// disabled.
        /// </summary>
        public void TransToCollectModule2()
        {
            if (SpinBtn != null)
            {
                SpinBtn.gameObject.SetActive(false);
            }

            if (CollectBtn != null)
            {
                SetButtonEnable(CollectBtn);
            }

            if (DoubleBtn != null)
            {
                SetButtonEnable(DoubleBtn);
            }

            if (BetAddBtn != null)
            {
                SetButtonDisable(BetAddBtn);
            }

            if (BetDecBtn != null)
            {
                SetButtonDisable(BetDecBtn);
            }

            SetCollect();
        }

        /// <summary>
        /// Every button stays visible but disabled, and all flags are cleared, so no Handle* call
        /// except exit will fire.
        /// </summary>
        public void TransToAllDisableModule()
        {
            if (SpinBtn != null)
            {
                SetButtonDisable(SpinBtn);
            }

            if (CollectBtn != null)
            {
                SetButtonDisable(CollectBtn);
            }

            if (DoubleBtn != null)
            {
                SetButtonDisable(DoubleBtn);
            }

            if (BetAddBtn != null)
            {
                SetButtonDisable(BetAddBtn);
            }

            if (BetDecBtn != null)
            {
                SetButtonDisable(BetDecBtn);
            }

            m_IsSpinBtnEnabled = false;
            m_IsCollectBtnEnabled = false;
            m_IsBetCanClick = false;
        }

        /// <summary>
        /// This hides all five game buttons but changes no flag. A Handle* call made afterwards
        /// still acts on the flags from the previous state. The exit button is not affected.
        /// </summary>
        public void TransToAllDeactive()
        {
            if (SpinBtn != null)
            {
                SpinBtn.gameObject.SetActive(false);
            }

            if (CollectBtn != null)
            {
                CollectBtn.gameObject.SetActive(false);
            }

            if (DoubleBtn != null)
            {
                DoubleBtn.gameObject.SetActive(false);
            }

            if (BetAddBtn != null)
            {
                BetAddBtn.gameObject.SetActive(false);
            }

            if (BetDecBtn != null)
            {
                BetDecBtn.gameObject.SetActive(false);
            }
        }

        //設置離開按鈕是否顯示：目前應用於Loading以及點數不足時顯示
        //IsShow為false時隱藏按鈕，IsActive只在顯示時決定按鈕是否可按
        public void SetExitButtonShow(bool IsShow, bool IsActive = true)
        {
            if (ExitBtn != null)
            {
                ExitBtn.gameObject.SetActive(IsShow);
                if (IsShow)
                {
                    BaseFunc.SetButtonEnble(ExitBtn, IsActive);
                    if (IsActive)
                        ExitBtn.SetState(UIButtonColor.State.Normal, false);
                    else
                        ExitBtn.SetState(UIButtonColor.State.Disabled, false);
                }
            }
        }

        /// <summary>
        /// 被外部呼叫的
        /// </summary>
        public void HandleSpinBtnClick()
        {
            // Example: after TransToWaitSpinModule, the first call clears the spin flag, sets the
            // collect flag and fires SpinClickEvent. A second call does nothing until a state
            // method or ResetButton sets the spin flag again.
            if (m_IsSpinBtnEnabled)
            {
                m_IsSpinBtnEnabled = false;
                // The collect flag is raised here already, so a collect or double click is
                // accepted even before TransToCollectModule runs.
                m_IsCollectBtnEnabled = true;
                if (GameCenterAudioManager.Instance != null)
                {
                    GameCenterAudioManager.Instance.Play(ClickSpinAudioName, false, null);
                }

                if (SpinClickEvent != null)
                {
                    SpinClickEvent();
                }
            }
        }

        /// <summary>
        /// 被外部呼叫的
        /// </summary>
        public void HandleCollectBtnClick()
        {
            // The flag is cleared before the callback runs, so a re-entrant or repeated call
            // inside CollectClickEvent is ignored.
            if (m_IsCollectBtnEnabled)
            {
                m_IsCollectBtnEnabled = false;
                if (GameCenterAudioManager.Instance != null)
                {
                    GameCenterAudioManager.Instance.Play(ClickCollectAudioName, false, null);
                }


                if (CollectClickEvent != null)
                {
                    CollectClickEvent();
                }
            }
        }

        /// <summary>
        /// 被外部呼叫的
        /// </summary>
        public void HandleDoubleBtnClick()
        {
            // This uses the collect flag, not one of its own, so double and collect exclude each
            // other.
            if (m_IsCollectBtnEnabled)
            {
                m_IsCollectBtnEnabled = false;
                if (GameCenterAudioManager.Instance != null)
                {
                    GameCenterAudioManager.Instance.Play(ClickDoubleUpAudioName, false, null);
                }

                if (DoubleUpClickEvent != null)
                {
                    DoubleUpClickEvent();
                }
            }
        }

        /// <summary>
        /// 被外部呼叫的
        /// </summary>
        public void HandleExitBtnClick()
        {
            // Exit is never gated. It clears the spin and collect flags so no later game click
            // fires, but it leaves the bet flag as it is.
            m_IsSpinBtnEnabled = false;
            m_IsCollectBtnEnabled = false;

            if (GameCenterAudioManager.Instance != null)
            {
                GameCenterAudioManager.Instance.Play(ClickExitAudioName, false, null);
            }

            if (ExitClickEvent != null)
            {
                ExitClickEvent();
            }
        }

        public void HandleBetAddBtnClick()
        {

            // The bet flag is not cleared here, so several add taps in a row each fire.
            if (!m_IsBetCanClick)
                return;

            if (GameCenterAudioManager.Instance != null)
            {
                GameCenterAudioManager.Instance.Play(ClickBetAddAudioName, false, null);
            }

            if (BetAddClickEvent != null)
            {
                BetAddClickEvent();
            }


        }

        public void HandleBetDecBtnClick()
        {


            if (!m_IsBetCanClick)
                return;

            if (GameCenterAudioManager.Instance != null)
            {
                GameCenterAudioManager.Instance.Play(ClickBetDecAudioName, false, null);
            }

            if (BetDecClickEvent != null)
            {
                BetDecClickEvent();
            }

        }


        /// <summary>
        /// 初始化時呼叫的，設置點擊事件
        /// </summary>
        public void Init(ClickDelegate _DoubleEvt, ClickDelegate _CollectEvt = null, ClickDelegate _SpinEvt = null, ClickDelegate _AddEvt = null, ClickDelegate _DecEvt = null, ClickDelegate _ExitEvt = null)
        {
            BetAddClickEvent = _AddEvt;
            BetDecClickEvent = _DecEvt;

            DoubleUpClickEvent = _DoubleEvt;
            CollectClickEvent = _CollectEvt;
            SpinClickEvent = _SpinEvt;

            ExitClickEvent = _ExitEvt;


            m_IsCollectBtnEnabled = false;
            m_IsSpinBtnEnabled = true;
            m_IsFirstTransfer = true;
        }

        /// <summary>
        /// 遊戲流程出錯時，用來恢復按紐狀態的
        /// </summary>
        public void ResetButton()
        {
            m_IsSpinBtnEnabled = true;
            m_IsCollectBtnEnabled = false;
            m_IsBetCanClick = true;
        }

        /// <summary>
        /// This makes only collect/double clicks count. Spin and bet clicks are refused.
        /// </summary>
        public void SetCollect()
        {
            m_IsSpinBtnEnabled = false;
            m_IsCollectBtnEnabled = true;
            m_IsBetCanClick = false;
        }

        /// <summary>
        /// The button is activated in case an earlier state hid it, then its component is enabled
        /// and its look is set to Normal.
        /// </summary>
        protected virtual void SetButtonEnable(UIButton Btn)
        {
            Btn.gameObject.SetActive(true);
            Btn.enabled = true;

            Btn.SetState(UIButtonColor.State.Normal, false);
            m_IsFirstTransfer = false;
        }

        /// <summary>
        /// The button stays visible; only its component is turned off and its look is set to
        /// Disabled.
        /// </summary>
        protected virtual void SetButtonDisable(UIButton Btn)
        {
            Btn.gameObject.SetActive(true);
            Btn.enabled = false;
            Btn.SetState(UIButtonColor.State.Disabled, false);

            m_IsFirstTransfer = false;
        }
    }
}
