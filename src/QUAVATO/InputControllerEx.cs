/*
 * Connects the bottom bar's buttons and slice gesture to the slot game: it subscribes to the bar's
 * events, gates them by a protect status, and raises its own actions or SlotGDK events. The spin
 * button's face goes through ChangeSpinBtnStatus, which can save the previous face so that Skip
 * and unblocking can return to it, and it broadcasts the face with the remaining auto-spin count.
 * Bet values live in SlotGameDataEx statics, and UpdateBetInfo rebroadcasts them. Fast spin is
 * saved in Local storage and, while it is on, a 0.2 s repeating timer drives ForceTriggerSlice.
 * m_BottomBar and SetStartGameData are needed before Init.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ALLAVEX.SlotGame;
using QUAVATO.SlotGameEx;
using InGameCommunity;
using ALLAVEX;

namespace QUAVATO
{
    public class InputControllerEx : MonoBehaviour {
        /// <summary>
        /// The current face of the spin button. Each change goes out through
        /// s_Event_ChangeSpinBtnStatus together with m_AutoSpinCount.
        /// </summary>
        [Serializable]
        public enum SpinStatus
        {
#pragma warning disable 660,661
            Spin=0,
            Stop=1,
            Skip=2,
            Start=3,
            AutoSpin=4,
            BlockSpin=5,
            SpecialGame=6,
            ShowAward=7,
        }
        /// <summary>
        /// Gates player input. Spin works only in CanSpin and Stop only in CanStop, and OnDragSlice
        /// also starts the special game in CanStart. Wait blocks all of these. Stop, start, award
        /// and block paths reset it to Wait.
        /// </summary>
        public enum UserProtectStatus
        {
#pragma warning disable 660,661
            Wait = 0,
            CanSpin=1,
            CanStop=2,
            CanStart=3
        }

        public Action Event_StartAutoSpin;
        public Action Event_StopAutoSpin;
        public static Action s_Event_StopFastSpin;
        public static Action s_Event_StartFastSpin = null;
        public static Action s_Event_ForceStopWinAnim;
        public static Action s_Event_ResetWinNumber;
        public static Action<double, float> s_Event_ShowWinAnim;
        public static Action<double, float> s_Event_ShowWinAnimCount;
        public static Action<EventArgs> s_Event_SetAutoSpinData;
        public static Action<int, int> s_Event_ShowFreeSpinTimes;
        public static Action<string> s_Event_ShowFreeSpinTimesByString;
        public static Action<int, double, double, Color> s_Event_SetLineAndBet;
        public static Action s_Event_CanShowAutoSpinTime;
        public static Action<SpinStatus, int> s_Event_ChangeSpinBtnStatus;
        /// <summary>
        /// An instance action despite its prefix. WinAnimFinish relays the bottom bar's event of
        /// the same name to it.
        /// </summary>
        public Action s_WinAnimFinishEvent;
        public Action Event_SpinBtnClick;
        public Action<bool> Event_AddBetClick;
        public Action<bool> Event_DecBetClick;
        public Action Event_MaxBetClick;
       
        bool m_bIsFastSpin;
        [HideInInspector]
        public BottomBarBase m_BottomBar;    //外面呼叫的地方會判斷是null
        /// <summary>
        /// The NGUI and UGUI bars are used only by OnShowTip, to refresh the VIP art for whichever
        /// host type the machine uses.
        /// </summary>
        public BottomBar m_NGUIBottomBar;
        public UGUI_BottomBar m_UGUIBottomBar;
        AutoSpinArgs m_AutoSpinArgs;
        SliceInputHandler m_SliceInputHandler;
        UGUI_SliceInputHandler m_UGUISliceInputHandler;
        /// <summary>
        /// Remaining auto spins, where 0 means auto spin is off. OnClickAutoSpinButton sets it,
        /// SetNextAutoSpin lowers it and StopAutoSpin clears it.
        /// </summary>
        int m_AutoSpinCount = 0;
        /// <summary>
        /// Set by a long press, so the next click on either bet button is swallowed once and clears
        /// it.
        /// </summary>
        bool m_IsBetButtonLongPress;
        bool m_IsFreeGameBarShowing;
        /// <summary>
        /// isShowBetTip blocks a second OnShowTip until the slide-out finishes. isGoToRichTip picks
        /// which tip object slides and where it rests.
        /// </summary>
        bool isShowBetTip;
        bool isGoToRichTip;
        /// <summary>
        /// True while a reset from DelayToResetWinNum is pending. ShowWinAnimCount carries the
        /// reset out at once, and ShowWinAnim drops it.
        /// </summary>
        bool isResetWinNumber = false;
        UserProtectStatus m_UserProtectStatus;
        /// <summary>
        /// The face saved by the last remembered change. Skip-off and unblocking return to it.
        /// </summary>
        SpinStatus m_BeforeSpinBtnStatus;
        SpinStatus m_SpinBtnStatus;

        public bool IsWinNumberAnimFinish
        {
            get { return m_BottomBar.WinNumberCounter.IsFinishAnim; }
        }
         

        public bool IsFastSpin
        {
            get
            {
                return m_bIsFastSpin;
            }
            // Changes only the bar's toggle visual. The callers start or stop the
            // ForceTriggerSlice timer and save the choice.
            set {
                m_bIsFastSpin = value;
                if (m_BottomBar.m_FastSpinToogle != null)
                {
                    m_BottomBar.m_FastSpinToogle.SetActive(value); //ngui
                }
                
            }
        }

        public UserProtectStatus m_NowProtectStatus {
            get { return m_UserProtectStatus; }
        }

        SpinStatus SpinBtnStatus { get { return m_SpinBtnStatus; } }

        void Awake() {
            m_IsBetButtonLongPress = false;
        }

        /// <summary>
        /// Undoes every subscription made in BottomBarEventRegister and by the slice handlers, so
        /// the surviving bar or handlers no longer call into this destroyed component. CancelInvoke
        /// also stops the fast-spin poll and the pending 10 s start.
        /// </summary>
        void OnDestroy()
        {
            if (m_BottomBar != null)
            {
                m_BottomBar.Event_AutoPlayClicked -= OnClickAutoSpinButton;
                m_BottomBar.Event_BetAddClicked -= OnClickBetAddButton;
                m_BottomBar.Event_BetAddLongPress -= OnLongPreesBetAddButton;
                m_BottomBar.Event_BetDecClicked -= OnClickBetDecButton;
                m_BottomBar.Event_BetDecLongPress -= OnLongPreesBetDecButton;
                m_BottomBar.Event_FastSpinClicked -= OnClickFastSpinButton;
                m_BottomBar.Event_InfoClicked -= OnClickInfoButton;
                m_BottomBar.Event_MaxBetClicked -= OnClickMaxBetButton;
                m_BottomBar.Event_SpinClicked -= OnClickSpinButton;
                m_BottomBar.Event_StartClicked -= OnClickStartButton;
                m_BottomBar.Event_StopClicked -= OnClickStopButton;
                m_BottomBar.Event_SkipClicked -= OnClickSkipButton;
                m_BottomBar.s_WinAnimFinishEvent -= WinAnimFinish;
                m_BottomBar.Event_UpgradeClicked -= OnHideTip;
            }
            if (m_SliceInputHandler != null)
            {
                m_SliceInputHandler.OnSliceTrigger -= OnDragSlice;
            }
            if (m_UGUISliceInputHandler != null)
            {
                m_UGUISliceInputHandler.OnSliceTrigger -= OnDragSlice;
            }

            CancelInvoke();
        }

        /// <summary>
        /// Registers on the bar, pushes the current bet info, then pushes the auto-spin args parsed
        /// by SetStartGameData before it restores fast spin.
        /// </summary>
        public void Init()
        {
            BottomBarEventRegister();
            UpdateBetInfo();
            SetAutoSpinData(m_AutoSpinArgs);
            // Only the exact saved string "true" turns fast spin on. A missing key or any other
            // value leaves it off.
            if (Local.HasKey(SaveType.FAST_SPIN))
            {
                if (Local.GetString(SaveType.FAST_SPIN) == "true")
                {                    
                    IsFastSpin = true;
                    // Polls every 0.2 s, starting almost at once. This is the same repeat that
                    // OnClickFastSpinButton starts.
                    InvokeRepeating("ForceTriggerSlice", 0.001f, 0.2f);
                }
                else
                {                    
                    IsFastSpin = false;
                }
            }
            else
            {                
                IsFastSpin = false;
            }

            // Reports the restored state as it is. Unlike OnClickFastSpinButton, it does not mask
            // it for a special game.
            if (SlotGDK.Instance.Event_CheckFastSpin != null)
            {
                SlotGDK.Instance.Event_CheckFastSpin(IsFastSpin);
            }
        }

        /// <summary>
        /// Instantiates the SliceListener resource under parent and routes its slice gesture to
        /// OnDragSlice. OnDestroy removes that subscription.
        /// </summary>
        public void CreateSliceInputHandler(GameObject parent) {
            UnityEngine.Object sliceObj = Resources.Load("SliceListener");
            GameObject sliceGo = Instantiate(sliceObj) as GameObject;
            m_SliceInputHandler = sliceGo.GetComponent<SliceInputHandler>();
            m_SliceInputHandler.AddToParentAndSetTransform(parent.transform, 10);
            m_SliceInputHandler.OnSliceTrigger += OnDragSlice;
        }

        /// <summary>
        /// Uses a handler already on _obj. If there is none, nothing is wired and the field stays
        /// null.
        /// </summary>
        public void SetUGUISliceInputHandler(GameObject _obj) {
            m_UGUISliceInputHandler = _obj.GetComponent<UGUI_SliceInputHandler>();
            if (m_UGUISliceInputHandler != null) {
                m_UGUISliceInputHandler.AddToParentAndSetTransform(10);
                m_UGUISliceInputHandler.OnSliceTrigger += OnDragSlice;
            }
        }

        /// <summary>
        /// Acts only on the handler created by CreateSliceInputHandler, which must already exist.
        /// </summary>
        public void OnEnableSliceInputHandler(bool isEnable)
        {
            m_SliceInputHandler.IsEnable = isEnable;
        }

        public void SetStartGameData(JSON StartGameArgs)
        {
            m_AutoSpinArgs = ParseAutoSpinArgs(StartGameArgs);
        }
        
        /// <summary>
        /// Each key is optional, and a missing one keeps the value of a fresh AutoSpinArgs. In
        /// "unlocked" only the value 1 counts as enabled, so [1,0,2] becomes [true,false,false].
        /// </summary>
        AutoSpinArgs ParseAutoSpinArgs(JSON autoJsonData)
        {
            AutoSpinArgs Args = new AutoSpinArgs();

            if (autoJsonData.fields.ContainsKey("auto_spin"))
            {
                Args.IsCanAutoSpin = autoJsonData.ToBoolean("auto_spin");
            }

            if (autoJsonData.fields.ContainsKey("unlocked_vip"))
            {
                Args.UnlockVip = autoJsonData.ToInt("unlocked_vip");
            }

            if (autoJsonData.fields.ContainsKey("count_type"))
            {
                Args.TimesAry = autoJsonData.ToArray<int>("count_type");
            }

            if (autoJsonData.fields.ContainsKey("unlocked"))
            {
                int[] _unlocked = autoJsonData.ToArray<int>("unlocked");
                int _n = _unlocked.Length;
                Args.EnableAry = new bool[_n];
                for (int i = 0; i < _n; i++)
                {
                    Args.EnableAry[i] = (_unlocked[i] == 1);
                }
            }

            if (autoJsonData.fields.ContainsKey("level"))
            {
                Args.UnlockLvAry = autoJsonData.ToArray<int>("level");
            }

            return Args;
        }

        /// <summary>
        /// Can only switch auto spin on. For example, with UnlockVip 3, iVip 5 sets IsCanAutoSpin
        /// while iVip 2 leaves it as parsed. The args are rebroadcast in both cases.
        /// </summary>
        public void SetAutoSpinData(int iLv, int iVip)
        {
            if (iVip >= m_AutoSpinArgs.UnlockVip)
            {
                m_AutoSpinArgs.IsCanAutoSpin = true;
            }
            SetAutoSpinData(m_AutoSpinArgs);
        }

        public void ShowSpinButton()
        {
            ChangeSpinBtnStatus(SpinStatus.Spin);
        }

        /// <summary>
        /// Blocking does not save the current face. Unblocking switches to the saved
        /// m_BeforeSpinBtnStatus, unless that is BlockSpin itself, in which case nothing changes.
        /// </summary>
        public void BlockSpinButton(bool IsEnalbe)
        {
            if (IsEnalbe)
            {
                ChangeSpinBtnStatus(SpinStatus.BlockSpin, false);
            }
            else
            {
                if (m_BeforeSpinBtnStatus != SpinStatus.BlockSpin)
                {
                    ChangeSpinBtnStatus(m_BeforeSpinBtnStatus);
                }
            }
        }

        /// <summary>
        /// Stop is offered only for a plain manual spin, so nothing changes during a free game,
        /// auto spin or fast spin.
        /// </summary>
        public void ShowStopButton()
        {
            if (!m_IsFreeGameBarShowing &&
               (m_AutoSpinCount == 0) &&
               (IsFastSpin == false))
            {
                ChangeSpinBtnStatus(SpinStatus.Stop);
            }
        }

        /// <summary>
        /// OnClickStartButton cancels this timer, so a press or a slice start prevents a second
        /// start.
        /// </summary>
        public void ShowStartSpecialGameButton()
        {
            ChangeSpinBtnStatus(SpinStatus.Start);
            Invoke("OnClickStartButton", 10);   //設10秒自動觸發Start按鈕
        }

        /// <summary>
        /// Skip is not saved, so turning it off returns to the face saved by the last remembered
        /// change.
        /// </summary>
        public void ShowSkipButton(bool IsEnable)
        {
            if (IsEnable)
            {
                ChangeSpinBtnStatus(SpinStatus.Skip, false);
            }
            else
            {
                ChangeSpinBtnStatus(m_BeforeSpinBtnStatus);
            }
        }

        public void ShowBiggerWindAndDisable()
        {
            SetUserProtectStatus(UserProtectStatus.Wait);
            ChangeSpinBtnStatus(SpinStatus.ShowAward);
        }

        /// <summary>
        /// The socket notice goes out only when the bar switches from hidden to shown, while the
        /// room system exists and the community switch is on. Hiding just clears the flag and
        /// leaves the button unchanged.
        /// </summary>
        public void ShowFreeGameBar(bool IsEnable)
        {
            if (IsEnable          
                && (!m_IsFreeGameBarShowing)
                && InGameRoomSystem.Instance != null
                && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
            {
                InGameRoomSystem.Instance.SendNoticeUserStatusToSocket(UserData.Instance.m_sArkID, "free_game");
            }
            m_IsFreeGameBarShowing = IsEnable;
            if (IsEnable)
            {
                ChangeSpinBtnStatus(SpinStatus.SpecialGame);
            }
        }

        public void BlockSpinAndWait()
        {
            SetUserProtectStatus(UserProtectStatus.Wait);
            ChangeSpinBtnStatus(SpinStatus.BlockSpin);
        }

        /// <summary>
        /// Sends the spins left and the total. For example, current 3 of total 10 sends (7, 10).
        /// </summary>
        public void SetFreeGameBarSpinTimes(int CurrentSpin, int TotalSpin)
        {
            int iLeftSpinTimes = TotalSpin - CurrentSpin;
            if (s_Event_ShowFreeSpinTimes != null)
            {
                s_Event_ShowFreeSpinTimes(iLeftSpinTimes, TotalSpin);
            }
        }

        public void SetFreeGameBarSpinTimesByString(string text)
        {
            if (s_Event_ShowFreeSpinTimesByString != null)
            {
                s_Event_ShowFreeSpinTimesByString(text);
            }
        }

        /// <summary>
        /// Takes one auto spin off. Once the count is 0, whether just now or already, StopAutoSpin
        /// runs and raises Event_StopAutoSpin. For example, count 1 becomes 0, stop fires, and the
        /// AutoSpin face goes out with 0.
        /// </summary>
        public void SetNextAutoSpin()
        {
            if (m_AutoSpinCount > 0)
            {
                m_AutoSpinCount--;
            }
            if (m_AutoSpinCount == 0)
            {
                StopAutoSpin();
            }
            ChangeSpinBtnStatus(SpinStatus.AutoSpin);
        }

        /// <summary>
        /// Drops any pending delayed reset, so an older DelayToResetWinNum cannot clear this new
        /// win.
        /// </summary>
        public void ShowWinAnim(double dWinNum, float fTotalTime)
        {
            CancelInvoke("ResetWinNum");
            isResetWinNumber = false;
            if (s_Event_ShowWinAnim != null)
            {
                s_Event_ShowWinAnim(dWinNum, fTotalTime);                
            }            
        }

        /// <summary>
        /// Unlike ShowWinAnim, a pending reset is carried out immediately, so the reset event fires
        /// before the count event.
        /// </summary>
        public void ShowWinAnimCount(double dWinNum, float fTotalTime)
        {            
            CancelInvoke("ResetWinNum");
            if (isResetWinNumber)
            {
                ResetWinNum();
            }
            if (s_Event_ShowWinAnimCount != null)
            {
                s_Event_ShowWinAnimCount(dWinNum, fTotalTime);                
            }            
        
        }

        public void ForceStopWinAnim()
        {            
            if (s_Event_ForceStopWinAnim != null)
            {
                s_Event_ForceStopWinAnim();
            }                
        }

        /// <summary>
        /// A call to ShowWinAnim or ShowWinAnimCount within fDelay cancels this timer.
        /// </summary>
        public void DelayToResetWinNum(float fDelay)
        {
            isResetWinNumber = true;            
            Invoke("ResetWinNum", fDelay);
        }

        public void SetUserProtectStatus(UserProtectStatus _UserProtectStatus)
        {
            m_UserProtectStatus = _UserProtectStatus;
        }

        /// <summary>
        /// Only stores the values in the SlotGameDataEx statics. Nothing is broadcast until
        /// UpdateBetInfo runs, through OnChangeBet or a bet button.
        /// </summary>
        public void SetBetInfo(int _iLinesOrCost, double _dBetValue, double _dTotalBetValue, Color _BetTextColor)
        {
            SlotGameDataEx.s_iLinesOrCost = _iLinesOrCost;
            SlotGameDataEx.s_dBetValue = _dBetValue;
            SlotGameDataEx.s_dTotalBetValue = _dTotalBetValue;
            SlotGameDataEx.s_BetTextColor = _BetTextColor;
        }

        public void ShowAutoSpinBtn()
        {
            if (s_Event_CanShowAutoSpinTime != null)
            {
                s_Event_CanShowAutoSpinTime();
            }
        }

        void BottomBarEventRegister()
        {
            m_BottomBar.Event_AutoPlayClicked += OnClickAutoSpinButton;
            m_BottomBar.Event_BetAddClicked += OnClickBetAddButton;
            m_BottomBar.Event_BetAddLongPress += OnLongPreesBetAddButton;
            m_BottomBar.Event_BetDecClicked += OnClickBetDecButton;
            m_BottomBar.Event_BetDecLongPress += OnLongPreesBetDecButton;
            m_BottomBar.Event_FastSpinClicked += OnClickFastSpinButton;
            m_BottomBar.Event_InfoClicked += OnClickInfoButton;
            m_BottomBar.Event_MaxBetClicked += OnClickMaxBetButton;
            m_BottomBar.Event_SpinClicked += OnClickSpinButton;
            m_BottomBar.Event_StartClicked += OnClickStartButton;
            m_BottomBar.Event_StopClicked += OnClickStopButton;
            m_BottomBar.Event_SkipClicked += OnClickSkipButton;
            m_BottomBar.s_WinAnimFinishEvent += WinAnimFinish;
            m_BottomBar.Event_UpgradeClicked += OnHideTip;
        }

        /// <summary>
        /// With remember false the saved face stays as it was, so a temporary face can return to
        /// what came before. For example, from Spin, Stop (remembered) saves Spin, then Skip (not
        /// remembered) keeps Spin, and Skip-off restores Spin.
        /// </summary>
        void ChangeSpinBtnStatus(SpinStatus _SpinStatus, bool remember=true)
        {
            if(remember) m_BeforeSpinBtnStatus = m_SpinBtnStatus;
            m_SpinBtnStatus = _SpinStatus;
            if (s_Event_ChangeSpinBtnStatus != null)
            {
                s_Event_ChangeSpinBtnStatus(m_SpinBtnStatus, m_AutoSpinCount);
            }
        }

        /// <summary>
        /// The listener runs before UpdateBetInfo reads SlotGameDataEx, so the broadcast reflects
        /// any change the listener made there. The add and decrease versions below follow the same
        /// order.
        /// </summary>
        void ShowMaxBet()
        {
            {
                if (Event_MaxBetClick != null) { Event_MaxBetClick(); }                
            }
            UpdateBetInfo();
            ClickChangeBet();
        }

        void ShowAddBet(bool IsLoop)
        {
            {
                if (Event_AddBetClick != null) { Event_AddBetClick(IsLoop); }                
            }
            UpdateBetInfo();
            ClickChangeBet();
        }

        void ShowDecBet(bool IsLoop)
        {
            {
                if (Event_DecBetClick != null) { Event_DecBetClick(IsLoop); }                
            }
            UpdateBetInfo();
            ClickChangeBet();
        }

        void ClickChangeBet() {
        }

        void UpdateBetInfo()
        {
            if (s_Event_SetLineAndBet != null)
            {
                s_Event_SetLineAndBet(
                    SlotGameDataEx.s_iLinesOrCost,
                    SlotGameDataEx.s_dBetValue,
                    SlotGameDataEx. s_dTotalBetValue,
                    SlotGameDataEx.s_BetTextColor);
            }
        }

        void ResetWinNum()
        {            
            if (s_Event_ResetWinNumber != null)
            {
                s_Event_ResetWinNumber();
            }
            isResetWinNumber = false;
        }

        void SetAutoSpinData(AutoSpinArgs AutoSpinDataArgs)
        {
            if (s_Event_SetAutoSpinData != null)
            {
                s_Event_SetAutoSpinData(AutoSpinDataArgs);
            }
        }

        void StartAutoSpin()
        {
            if (Event_StartAutoSpin != null)
            {
                Event_StartAutoSpin();
            }
        }

        /// <summary>
        /// The count is zeroed before the face is sent, so listeners receive a count of 0.
        /// </summary>
        void StopAutoSpin()
        {
            m_AutoSpinCount = 0;
            ChangeSpinBtnStatus(SpinStatus.AutoSpin);  //為了讓UI up
            if (Event_StopAutoSpin != null)
            {
                Event_StopAutoSpin();
            }
        }

        /// <summary>
        /// A count of 0 cancels auto spin and then shows Stop if stopping is allowed now, or
        /// BlockSpin otherwise. Any other count, negatives included, arms auto spin and tries a
        /// spin, which is ignored unless the status is CanSpin.
        /// </summary>
        public void OnClickAutoSpinButton(int Count)
        {
            if (Count == 0)
            {
                StopAutoSpin();
                if (m_UserProtectStatus == UserProtectStatus.CanStop)
                {
                    ChangeSpinBtnStatus(SpinStatus.Stop);
                }
                else
                {
                    ChangeSpinBtnStatus(SpinStatus.BlockSpin);
                }
                 
            }
            else
            {
                {
                    m_AutoSpinCount = Count;
                    StartAutoSpin();
                    OnClickSpinButton();
                }
            }
        }

        public void OnStopAutoSpin()
        {

            StopAutoSpin();
        }

        public void OnClickSpinButton()
        {
            if (m_UserProtectStatus != UserProtectStatus.CanSpin) { return; }

            if (Event_SpinBtnClick != null) { Event_SpinBtnClick(); }            
        }

        /// <summary>
        /// For a plain manual spin the button is blocked and input waits. During auto spin or a
        /// special game only input is locked, so the face stays the same. SlotGDK is told to stop
        /// in both cases.
        /// </summary>
        public void OnClickStopButton()
        {
            if (m_UserProtectStatus != UserProtectStatus.CanStop) { return; }

            if ((m_AutoSpinCount == 0) &&
                (m_SpinBtnStatus != SpinStatus.SpecialGame))
            {
                BlockSpinAndWait();
            }
            else
            {
                SetUserProtectStatus(UserProtectStatus.Wait);
            }
            if (SlotGDK.Instance.Event_ClickStop != null)
            {
                SlotGDK.Instance.Event_ClickStop();
            }
        }

        /// <summary>
        /// Reached from the bar, from OnDragSlice in CanStart, or from the Invoke set by
        /// ShowStartSpecialGameButton. It blocks input before it raises the SlotGDK start event.
        /// </summary>
        public void OnClickStartButton()
        {
            CancelInvoke("OnClickStartButton");     //可能是玩家主動點
            BlockSpinAndWait();
            if (SlotGDK.Instance.Event_ClickSpGameStartBtn != null)
            {
                SlotGDK.Instance.Event_ClickSpGameStartBtn();
            }

            //2017/09/10 showflowerbg關掉後，要再次確認是否要顯示提示特效
            SetLeagueHintEnable(DragonCtrl.s_isLeagueHintEnable);
        }

		/// <summary>
		/// Notifies SlotGDK first, then stops the win animation through s_Event_ForceStopWinAnim.
		/// </summary>
		public void OnClickSkipButton()
        {
            if (SlotGDK.Instance.Event_ClickSkipButton != null)
            {
                SlotGDK.Instance.Event_ClickSkipButton();
            }
            ForceStopWinAnim();            
        }

        public void OnClickInfoButton()
        {
            if (SlotGDK.Instance.Event_ClickInfoBtn!=null)
            {
                SlotGDK.Instance.Event_ClickInfoBtn();
            }
        }

        public void OnClickInfoCloseButton()
        {
            m_BottomBar.OnCloseInfo();
        }

        /// <summary>
        /// The property flips first, so the sound, timer, saved flag and log all follow the new
        /// value. The SlotGDK event reports false during a special game even when fast spin is on.
        /// </summary>
        public void OnClickFastSpinButton()
        {
            IsFastSpin = !IsFastSpin;
            if (IsFastSpin)
            {  
                if (m_BottomBar.m_FastSpinTurnOnSound != null && SoundCtrl.Instance.SoundSwitch)
                {
                    m_BottomBar.m_FastSpinTurnOnSound.Play();
                }
                InvokeRepeating("ForceTriggerSlice", 0.001f, 0.2f);                
                Local.SetString(SaveType.FAST_SPIN, "true");               
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FAST_SPIN_BTN_CLICK, "open", string.Empty, false);
                
            }
            else
            {                
                if (m_BottomBar.m_FastSpinTurnOffSound != null && SoundCtrl.Instance.SoundSwitch)
                {
                    m_BottomBar.m_FastSpinTurnOffSound.Play();
                }
                CancelInvoke("ForceTriggerSlice");
                Local.SetString(SaveType.FAST_SPIN, "false");                
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FAST_SPIN_BTN_CLICK, "close", string.Empty, false);
            }

            if (SlotGDK.Instance.Event_CheckFastSpin != null)
            {               
                SlotGDK.Instance.Event_CheckFastSpin(MachineHostEx.Instance.IsSpeicalGame ? false : IsFastSpin);
            }
        }

        public void OnClickMaxBetButton()
        {
            ShowMaxBet();
        }

        /// <summary>
        /// If a long press fired since the last click, this click only clears the flag. Otherwise
        /// it steps the bet with IsLoop true.
        /// </summary>
        public void OnClickBetAddButton()
        {
            if (!m_IsBetButtonLongPress)
            {
                ShowAddBet(true);
            }
            m_IsBetButtonLongPress = false;
        }

        /// <summary>
        /// A long press steps the bet with IsLoop false and sets the flag so the following click is
        /// swallowed.
        /// </summary>
        public void OnLongPreesBetAddButton()
        {
            m_IsBetButtonLongPress = true;
            ShowAddBet(false);
           
           

        }

        public void OnClickBetDecButton()
        {
            if (!m_IsBetButtonLongPress)
            {
                ShowDecBet(true);
            }
            m_IsBetButtonLongPress = false;
        }

        public void OnLongPreesBetDecButton()
        {
            m_IsBetButtonLongPress = true;
            ShowDecBet(false);
        }

        /// <summary>
        /// Acts as whichever button the protect status allows, checked in the order Start, Spin,
        /// Stop. Stop is skipped during a special game, and Wait does nothing.
        /// </summary>
        public void OnDragSlice()
        {
            if (m_UserProtectStatus == UserProtectStatus.CanStart)
            {
                OnClickStartButton();
            }
            else if (m_UserProtectStatus == UserProtectStatus.CanSpin)
            {
                OnClickSpinButton();
            }
            else if ((m_UserProtectStatus == UserProtectStatus.CanStop)
                && (MachineHostEx.Instance.IsSpeicalGame == false))
            {
                OnClickStopButton();
            }
        }

        public void OnChangeBet() {
            UpdateBetInfo();
        }

        /// <summary>
        /// Skip按鈕是否顯示提示特效
        /// </summary>
        /// 
        public void SetLeagueHintEnable(bool bEnable)
        {
            // Changes the hint only while the start button is hidden and leaves it as it is
            // otherwise. m_BottomBar must be set.
            if (m_BottomBar.LeagueHinObj != null)
            {
                if (m_BottomBar.StartButton.activeSelf == false)
                {
                    m_BottomBar.LeagueHinObj.gameObject.SetActive(bEnable);
                }
            }
        }

        /// <summary>
        /// Call by 2014 Special Game. Start Btn Visible == false 時，擊殺Spin Btn.
        /// 因為在按Start按鈕太慢時，會產生Spin狀態的Bar 
        /// </summary>
        /// 
        public void OnBlockButton()
        {
            ChangeSpinBtnStatus(SpinStatus.BlockSpin);
        }

        /// <summary>
        /// Sends IsFastSpin masked by the special game. Fast spin on outside a special game sends
        /// true, while fast spin off, or any special game, sends false.
        /// </summary>
        public void SetSpecialGameing(bool isSpecailGame) 
        {
            bool enable = IsFastSpin;
            {
                if (isSpecailGame && IsFastSpin)
                {
                    enable = false;
                }
                else if (!isSpecailGame && IsFastSpin)
                {
                    enable = true;
                }
            }
            if (SlotGDK.Instance.Event_CheckFastSpin != null)
            {
                SlotGDK.Instance.Event_CheckFastSpin(enable);
            }            
        }

        /// <summary>
        /// The target position depends on the host: the NGUI default, UGUI vertical, or other UGUI
        /// layouts. A call while a tip is showing is ignored. When the slide-in finishes, the
        /// one-shot delegate starts the 5 s hide timer.
        /// </summary>
        public void OnShowTip(bool isGoToRich) {
            Vector3 tipPos = new Vector3(-265f, 305f, 0f);
            if (GameData.Instance.OnCheckNewMainGameHostUGUI(DragonCtrl.s_sNowMachineID)) {
                if (GameData.Instance.OnCheckNewMainGameHostVerticalLayout(DragonCtrl.s_sNowMachineID)){
                    tipPos = new Vector3(-215f, 90f, 0f);
                } else {
                    tipPos = new Vector3(-262f, 95f, 0f);
                }  
            }

            if (!isShowBetTip) {
                isShowBetTip = true;
                TweenPosition _tweenPos;
                if (isGoToRich) {
                    isGoToRichTip = true;
                    m_BottomBar.m_BetTip.SetActive(true);
                    _tweenPos = TweenPosition.Begin(m_BottomBar.m_BetTip, 0.3f, tipPos);
                } else {
                    isGoToRichTip = false;
                    // The bronze tip refreshes the VIP art first, on the UGUI bar or on each NGUI
                    // gem.
                    if (GameData.Instance.OnCheckNewMainGameHostUGUI(DragonCtrl.s_sNowMachineID)) {
                        m_UGUIBottomBar.SetChangeVip(UserData.Instance.m_iVIPLv);
                    }else{
                        for (int i = 0; i < m_NGUIBottomBar.m_GemList.Length; i++){
                            m_NGUIBottomBar.m_GemList[i].ChangeSprite(UserData.Instance.m_iVIPLv);
                        }
                    }
                    m_BottomBar.m_BetTipBronze.SetActive(true);
                    _tweenPos = TweenPosition.Begin(m_BottomBar.m_BetTipBronze, 0.3f, tipPos);
                }
                EventDelegate.Add(_tweenPos.onFinished, new EventDelegate(this.OnHideTipTime), true);
            }
            
        }

        /// <summary>
        /// Stopping coroutines clears any earlier hide timer, so only the latest 5 s wait runs.
        /// </summary>
        private void OnHideTipTime() {
            StopAllCoroutines();
            StartCoroutine(HideTipTime());
        }

        IEnumerator HideTipTime() {
            yield return new WaitForSeconds(5f);
            OnHideTip();
        }

        /// <summary>
        /// Also bound to the bar's upgrade button. On NGUI the rich tip rests at y 210 and the
        /// bronze tip at 160, and UGUI layouts have their own rest positions. Nothing moves if no
        /// tip is showing.
        /// </summary>
        public void OnHideTip() {
            
            Vector3 normalPos = new Vector3(-265f, 160f, 0f);
            if (GameData.Instance.OnCheckNewMainGameHostUGUI(DragonCtrl.s_sNowMachineID)){
                if (GameData.Instance.OnCheckNewMainGameHostVerticalLayout(DragonCtrl.s_sNowMachineID)){
                    normalPos = new Vector3(-215f, -30f, 0f);
                }else{
                    normalPos = new Vector3(-262f, -40f, 0f);
                }
            } else if (isGoToRichTip) {
                normalPos = new Vector3(-265f, 210f, 0f);
            }
            if (isShowBetTip) {
                // Cancels the pending 5 s timer, so a manual hide is not followed by a second one.
                StopAllCoroutines();
                TweenPosition _tweenPos;
                if (isGoToRichTip) {
                    _tweenPos = TweenPosition.Begin(m_BottomBar.m_BetTip, 0.3f, normalPos);
                } else {
                    _tweenPos = TweenPosition.Begin(m_BottomBar.m_BetTipBronze, 0.3f, normalPos);
                }
                EventDelegate.Add(_tweenPos.onFinished, new EventDelegate(this.OnHideTipGO), true);
            }
        }

        /// <summary>
        /// Runs after the slide-out finishes. It hides both tips and clears the flag, so OnShowTip
        /// can run again.
        /// </summary>
        private void OnHideTipGO() {
            m_BottomBar.m_BetTip.SetActive(false);
            m_BottomBar.m_BetTipBronze.SetActive(false);
            isShowBetTip = false;
        }


        public void WinAnimFinish()
        {
            if (s_WinAnimFinishEvent != null)
            {
                s_WinAnimFinishEvent();
            }
        }

        /// <summary>
        /// Runs every 0.2 s while fast spin is on. During auto spin it acts in any status
        /// OnDragSlice handles. Otherwise it only stops a spin once stopping is allowed and never
        /// starts a manual one.
        /// </summary>
        void ForceTriggerSlice()
        {
            if (MachineHostEx.Instance.bIsAutoSpin == true)
            {
                OnDragSlice();
            }
            else
            {
                if (m_UserProtectStatus == UserProtectStatus.CanStop)
                {
                    OnDragSlice();
                }
            }
        }
    }
}
