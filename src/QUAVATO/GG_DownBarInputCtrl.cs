/*
 * Drives a slot game's bottom bar: it builds the bar from a prefab, tracks the bet choice and the
 * auto-play count, and turns button presses and slice gestures into Event_UserInput messages. Game
 * logic drives it through UIOutput, which sets m_Status and the bar's look; the platform drives it
 * through the GenericGDK events hooked in Init and unhooked in OnDestroy. m_Status is the shared
 * state: it decides what a slice gesture does, and whether CheckAutoPlay fires the next spin or a
 * stop on its own. The bet lists and m_iCurrentBetIndex must be filled by SetBetList before any
 * bet button or coin change reads them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QUAVATO
{
    /// <summary>
    /// Each button keeps the same pattern: set m_Status, change the bar's display, then send an
    /// Event_UserInput message with an InputType and any bet or auto-play values.
    /// </summary>
    public class GG_DownBarInputCtrl : GG_InputControllerBase
    {
        [SerializeField]
        protected Transform m_DownbarRoot = null;

        /// <summary>
        /// 放在預設RES的Downbar物件名稱
        /// </summary>
        [SerializeField]
        protected string m_DownbarResourceName = string.Empty;

        /// <summary>
        /// Passed to m_DownBarCtrl.Init when the bar is set up.
        /// </summary>
        [SerializeField]
        protected bool m_bUseFastPlay = true; //DownbarResourceName 抓不到時是否使用快速Spin功能

        [SerializeField]
        protected GameObject m_AnchorObj = null;

        [SerializeField]
        protected Transform m_AnchorParents = null;

        [SerializeField]
        protected UGUI_SliceInputHandler m_SliceInput = null;

        /// <summary>
        /// Handed to m_SliceInput.SetSliceLimit in Init when a slice handler is assigned.
        /// </summary>
        [SerializeField]
        protected float m_fSliceLimit = 10f;

        //=================================================
        protected GG_DownBarCtrlBase m_DownBarCtrl = null;

        /// <summary>
        /// 在Event_SetBetList 後為所有可用BET
        /// RefreshBetList 時一併修改，投注以後會做轉換 Index會是LineBetList和TotalBetList共用
        /// </summary>
        protected List<double> m_dTotalBetList = null;

        /// <summary>
        /// 在Event_SetBetList 後為所有可用BET
        /// Index會是LineBetList和TotalBetList共用
        /// LineBet = TotalBet / Line
        /// </summary>
        protected List<double> m_dLineBetList = null;

        /// <summary>
        /// 由GDK決定的Line數量
        /// </summary>
        protected int m_iMaxLine = 0;

        /// <summary>
        /// 目前的AutoPlayTime
        /// </summary>
        protected int m_iCurrentAutoPlayTime = 0;

        /// <summary>
        /// Decides what OnSliceInput and CheckAutoPlay do: CanPlay leads to a play message and
        /// CanStop to a stop message; other states are ignored.
        /// </summary>
        protected InputStatus m_Status = InputStatus.Idle;

        /// <summary>
        /// 目前的Line和Bet編號是共用在這個Index
        /// </summary>
        protected int m_iCurrentBetIndex = -1;

        /// <summary>
        /// Must run before any other member is used, because every later call reaches the bar
        /// through m_DownBarCtrl, which is only set here.
        /// </summary>
        public override void Init()
        {
            //生成DownBarCtrl
            var prefabObj = BundleCtrl.Instance.GetResObject(m_DownbarResourceName) as GameObject;

            // The prefab is looked up by m_DownbarResourceName; when the lookup fails only an
            // error is logged and m_DownBarCtrl stays null.
            if (prefabObj != null)
            {
                var downbarObj = GameObject.Instantiate(prefabObj) as GameObject;
                downbarObj.transform.SetParent(m_DownbarRoot, false);
                downbarObj.transform.localScale = Vector3.one;
                m_DownBarCtrl = downbarObj.GetComponent<GG_DownBarCtrlBase>();
            }
            else
            {
                Debug.LogError("DownBar No Finding!!");
            }

            //DownbarCtrl初始化設定
            m_DownBarCtrl.Init(m_bUseFastPlay);

            //按鈕監聽事件綁定
            m_DownBarCtrl.StopButton.onClick.AddListener(OnClickStop);
            // Start, Skip, AddBet, DecBet, FastSpin, Bag, MaxBet and StopAuto are wired with no
            // null check, so the bar prefab has to supply them; the Info and VIP buttons further
            // down are optional.
            m_DownBarCtrl.StartButton.onClick.AddListener(OnClickStart);
            m_DownBarCtrl.SkipButton.onClick.AddListener(OnClickSkip);

            m_DownBarCtrl.AddBetButton.onClick.AddListener(OnClickAddBet);
            m_DownBarCtrl.DecBetButton.onClick.AddListener(OnClickDecBet);

            m_DownBarCtrl.FastSpinButton.onClick.AddListener(OnClickFast);
            m_DownBarCtrl.BagButton.onClick.AddListener(OnClickBag);

            m_DownBarCtrl.MaxBetButton.onClick.AddListener(OnClickMaxBet);
            m_DownBarCtrl.StopAutoButton.onClick.AddListener(OnClickStopAutoPlay);

            if (m_DownBarCtrl.InfoPageButton != null)
                m_DownBarCtrl.InfoPageButton.onClick.AddListener(OnClickInfo);

            if (m_DownBarCtrl.VipLevelUpButton != null)
                m_DownBarCtrl.VipLevelUpButton.onClick.AddListener(OnClickBuyLevelUp);

            //SlotGame.js 遺留物 更新錨點位置 交由DownbarInputCtrl管理，若需求真的沒有DownBarInputCtrl的Slot則要到JS段改
            SpawnAndPassPosInfo();

            //如果有StartButton事件介面，監聽事件
            if (m_DownBarCtrl.m_PlayBtnEvent != null)
                m_DownBarCtrl.m_PlayBtnEvent.Event_OnButtonClick += OnClickPlay;

            //移動Spin事件監聽
            if (m_SliceInput != null)
            {
                // The slice gesture goes to OnSliceInput, which acts on the current m_Status just
                // like the play or stop button.
                m_SliceInput.OnSliceTrigger += OnSliceInput;
                m_SliceInput.SetSliceLimit(m_fSliceLimit);
            }

            // Every handler hooked from here to the end of Init is removed again in OnDestroy; a
            // handler added here needs a matching removal there.
            GenericGDK.Instance.Event_SetBetList += SetBetList;
            GenericGDK.Instance.Event_RefreshBetList += RefreshBetList;
            GenericGDK.Instance.Event_SetAutoPlayData += SetAutoPlayMenu;
            GenericGDK.Instance.Event_UserCoinChange += OnUserCoinChange;
            GenericGDK.Instance.Event_PlayWinNumberAnima += PlatformSetWinNumber;
            GenericGDK.Instance.Event_DownBarShow += PlatformShowDownBar;
            GenericGDK.Instance.Event_VIPBetTipShow += PlatformShowVipBetTip;
            GenericGDK.Instance.Event_ClickInfoPage += OnClickInfo;
            GenericGDK.Instance.Event_ActiveAwardMask += OnActiveAwardMask;
            GenericGDK.Instance.Event_ShowPopUp += OnPopupShow;

            // A stop-auto-spin request from the platform takes the same path as the on-screen
            // StopAuto button.
            GenericGDK.Instance.StopAutoSpin += OnClickStopAutoPlay;
        }

        /// <summary>
        /// Unity calls this when the object is destroyed; it removes the handlers so the long-lived
        /// GenericGDK singleton no longer calls into this object.
        /// </summary>
        void OnDestroy()
        {
            if (m_SliceInput != null)
                m_SliceInput.OnSliceTrigger -= OnSliceInput;

            //如果有StartButton事件介面，監聽事件 [UGUI_PlayButtonEvent] StartButton物件上綁定 OnClickStart 
            if (m_DownBarCtrl.m_PlayBtnEvent != null)
                m_DownBarCtrl.m_PlayBtnEvent.Event_OnButtonClick -= OnClickPlay;

            GenericGDK.Instance.Event_SetBetList -= SetBetList;
            GenericGDK.Instance.Event_RefreshBetList -= RefreshBetList;
            GenericGDK.Instance.Event_SetAutoPlayData -= SetAutoPlayMenu;
            GenericGDK.Instance.Event_UserCoinChange -= OnUserCoinChange;
            GenericGDK.Instance.Event_PlayWinNumberAnima -= PlatformSetWinNumber;
            GenericGDK.Instance.Event_DownBarShow -= PlatformShowDownBar;
            GenericGDK.Instance.Event_ClickInfoPage -= OnClickInfo;
            GenericGDK.Instance.Event_ActiveAwardMask -= OnActiveAwardMask;
            GenericGDK.Instance.Event_VIPBetTipShow -= PlatformShowVipBetTip;
            GenericGDK.Instance.Event_ShowPopUp -= OnPopupShow;

            GenericGDK.Instance.StopAutoSpin -= OnClickStopAutoPlay;
        }

        /// <summary>
        /// Routes one output command from game logic to its handler; OutputType values not listed
        /// fall through and change nothing.
        /// </summary>
        public override void UIOutput(GenericGameDataSet.OutputUIArgs _outputArgs, System.Action _callBack = null)
        {
            // The general args are cast to the bottom-bar type, because the handlers read its win,
            // free-game, bet and auto-play fields.
            var args = _outputArgs as GenericGameDataSet.DownBarOuputUIArgs;
            switch (args.OutputType)
            {
                case GenericGameDataSet.OutputType.DownBar_ReadyToPlay:
                    ReadyToPlay();
                    break;
                case GenericGameDataSet.OutputType.DownBar_ShowStopBtn:
                    ShowStopBtn();
                    break;
                case GenericGameDataSet.OutputType.DownBar_ShowStartBtn:
                    ShowStartBtn();
                    break;
                case GenericGameDataSet.OutputType.DownBar_BlackAllBtn:
                    BlackAllBtn();
                    break;
                case GenericGameDataSet.OutputType.DownBar_ShowSkipBtn:
                    ShowSkipBtn();
                    break;
                case GenericGameDataSet.OutputType.DownBar_SetAndShowFreeTimeBar:
                    SetAndShowFGBar(args);
                    break;
                case GenericGameDataSet.OutputType.DownBar_PlayWinAnime:
                    PlayWinAnime(args);
                    break;
                case GenericGameDataSet.OutputType.DownBar_PlayWinAnime_Add:
                    PlayWinAnime_Add(args);
                    break;
                case GenericGameDataSet.OutputType.DownBar_SetWinNumber:
                    SetWinNumber(args);
                    break;
                case GenericGameDataSet.OutputType.DownBar_ChangeBet:
                    ChangeBet(args);
                    break;
                case GenericGameDataSet.OutputType.DownBar_ChangeAutoPlay:
                    ChangeAutoPlay(args);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Status is set before CheckAutoPlay because CheckAutoPlay switches on it; with auto-play
        /// on, that call sends the next play message at once and sets Idle, so the normal button
        /// layout is never shown.
        /// </summary>
        protected virtual void ReadyToPlay()
        {
            m_Status = InputStatus.CanPlay;
            if (!CheckAutoPlay())
                m_DownBarCtrl.NormalStatus();
        }

        /// <summary>
        /// Same pattern as ReadyToPlay: under auto-play, CheckAutoPlay sends the stop message right
        /// away instead of showing the stop button.
        /// </summary>
        protected virtual void ShowStopBtn()
        {
            m_Status = InputStatus.CanStop;
            if (!CheckAutoPlay())
                m_DownBarCtrl.ShowStopbtn();
        }

        /// <summary>
        /// No auto-play check is made here, so the start button shows even while auto-play is
        /// running.
        /// </summary>
        protected virtual void ShowStartBtn()
        {
            m_Status = InputStatus.CanStart;
            m_DownBarCtrl.ShowStartBtn();
        }

        /// <summary>
        /// Idle makes slice gestures and CheckAutoPlay do nothing until a later command sets a
        /// playable status.
        /// </summary>
        protected virtual void BlackAllBtn()
        {
            m_Status = InputStatus.Idle;
            m_DownBarCtrl.DontTouchStatus();
        }

        protected virtual void ShowSkipBtn()
        {
            m_Status = InputStatus.Idle;
            m_DownBarCtrl.ShowSkipBtn();
        }

        /// <summary>
        /// Shows free-game progress from CurrentFreeTime and TotalFreeTime, then switches the bar
        /// into its special-game layout.
        /// </summary>
        protected virtual void SetAndShowFGBar(GenericGameDataSet.DownBarOuputUIArgs _args)
        {
            m_DownBarCtrl.SetFreeGameBarSpinTimes(_args.CurrentFreeTime, _args.TotalFreeTime);
            m_DownBarCtrl.SpecialGameStatus();
        }

        protected virtual void PlayWinAnime(GenericGameDataSet.DownBarOuputUIArgs _args)
        {
            // A negative start value means "count on from what is shown"; zero or more resets the
            // display first, e.g. start 0, target 500 counts from 0 to 500.
            if (_args.WinNumAnimeStart >= 0)
                m_DownBarCtrl.SetWinNumber(_args.WinNumAnimeStart);

            m_DownBarCtrl.PlayWinNumAnime(_args.WinNumAnimeTarget, _args.WinAnimeTime);
        }

        /// <summary>
        /// Goes to the bar's additive animation with the target and time; no start value is applied
        /// first.
        /// </summary>
        protected virtual void PlayWinAnime_Add(GenericGameDataSet.DownBarOuputUIArgs _args)
        {
            m_DownBarCtrl.PlayWinNumAnime_Add(_args.WinNumAnimeTarget, _args.WinAnimeTime);
        }

        protected virtual void SetWinNumber(GenericGameDataSet.DownBarOuputUIArgs _args)
        {
            m_DownBarCtrl.SetWinNumber(_args.WinNumAnimeTarget);
        }

        /// <summary>
        /// Zero or negative Line or LineBet fields leave the stored values alone, so a caller can
        /// update only one of them.
        /// </summary>
        protected virtual void ChangeBet(GenericGameDataSet.DownBarOuputUIArgs _args)
        {
            m_iMaxLine = _args.Line > 0 ? _args.Line : m_iMaxLine;
            if (_args.LineBet > 0)
            {
                // The index is found by exact double match in the line-bet list; e.g. LineBet 0.5
                // at position 3 selects index 3, while a value not in the list keeps the old
                // index.
                int iBetIndex = m_dLineBetList.IndexOf(_args.LineBet);
                m_iCurrentBetIndex = iBetIndex != -1 ? iBetIndex : m_iCurrentBetIndex;
            }
            CheckAndChangeBetInfo();
        }

        /// <summary>
        /// Stores the new count; zero ends auto-play and puts back the layout for the current
        /// status, and any other count shows the count and may start a spin at once.
        /// </summary>
        protected virtual void ChangeAutoPlay(GenericGameDataSet.DownBarOuputUIArgs _args)
        {
            m_iCurrentAutoPlayTime = _args.AutoPlayTime;
            if (_args.AutoPlayTime == 0)
            {
                switch (m_Status)
                {
                    case InputStatus.CanPlay:
                        m_DownBarCtrl.NormalStatus();
                        break;
                    case InputStatus.CanStop:
                        m_DownBarCtrl.ShowStopbtn();
                        break;
                    case InputStatus.Idle:
                        m_DownBarCtrl.DontTouchStatus();
                        break;
                    default:
                        break;
                }

                // Event_AutoPlayActive is a delegate on GenericGDK, so it is null-checked and
                // called directly instead of being raised.
                if (GenericGDK.Instance.Event_AutoPlayActive != null)
                    GenericGDK.Instance.Event_AutoPlayActive(false);
            }
            else
            {
                // A nonzero count goes through CheckAutoPlay, which sends a play message straight
                // away if the status is CanPlay.
                m_DownBarCtrl.AutoPlayStatus(m_iCurrentAutoPlayTime);
                CheckAutoPlay();
            }
        }

        /// <summary>
        /// Only the first entry of the list is read. When it is null, the old lists, max line and
        /// index stay, and the code below reads them as they are.
        /// </summary>
        protected virtual void SetBetList(List<GenericGDK.BetListData> _argsList)
        {
            if (_argsList[0] != null)
            {
                // The lists are copied into new lists, so later changes to the GDK's lists do not
                // reach these fields.
                m_dTotalBetList = new List<double>(_argsList[0].TotalBetList.ToArray());
                m_dLineBetList = new List<double>(_argsList[0].LineBetList.ToArray());
                m_iMaxLine = _argsList[0].MaxLine;
                m_iCurrentBetIndex = _argsList[0].SugBetIndex;
            }

            // Refreshes the bar, then reports the starting bet as DownBar_BetInit; e.g.
            // SugBetIndex 2 sends TotalBetList[2] and LineBetList[2].
            CheckAndChangeBetInfo();

            GenericGameDataSet.DownBarInputUIArgs args = new GenericGameDataSet.DownBarInputUIArgs();
            args.InputType = GenericGameDataSet.InputType.DownBar_BetInit;
            args.TotalBet = m_dTotalBetList[m_iCurrentBetIndex];
            args.LineBet = m_dLineBetList[m_iCurrentBetIndex];

            if (Event_UserInput != null)
                Event_UserInput(args);
        }

        /// <summary>
        /// The line-bet list comes first in the parameters. m_iCurrentBetIndex is kept, so the same
        /// position now points to the new amounts.
        /// </summary>
        protected virtual void RefreshBetList(List<double> _lineBetList, List<double> _betList)
        {
            m_dTotalBetList = new List<double>(_betList.ToArray());
            m_dLineBetList = new List<double>(_lineBetList.ToArray());
        }

        /// <summary>
        /// Turns the bet red when the current total bet is more than the new coin balance; e.g. bet
        /// 100 with 80 coins is red, and bet 100 with 100 coins stays white.
        /// </summary>
        protected virtual void OnUserCoinChange(double _coin)
        {
            if (m_dTotalBetList[m_iCurrentBetIndex] > _coin)
                m_DownBarCtrl.SetBetColor(Color.red);
            else
                m_DownBarCtrl.SetBetColor(Color.white);
        }

        /// <summary>
        /// Returns whether auto-play is on: a positive count, or -1, which is never counted down
        /// and so repeats until stopped. When on, it moves the round forward based on m_Status.
        /// </summary>
        protected virtual bool CheckAutoPlay()
        {
            bool bAutoPlay = m_iCurrentAutoPlayTime > 0 || m_iCurrentAutoPlayTime == -1;
            if (bAutoPlay)
            {
                GenericGameDataSet.DownBarInputUIArgs args = null;
                switch (m_Status)
                {
                    case InputStatus.CanPlay:

                        // Each automatic spin uses one count; e.g. 3 becomes 2, the bar shows 2,
                        // and both the play message and the AutoPlayChange message carry that
                        // count.
                        if (m_iCurrentAutoPlayTime != -1)
                            m_iCurrentAutoPlayTime--;

                        m_DownBarCtrl.AutoPlayStatus(m_iCurrentAutoPlayTime);
                        // Idle is set before the play message goes out, so a second call before
                        // the next ReadyToPlay cannot start another spin.
                        m_Status = InputStatus.Idle;
                        //Conn到Event Play
                        args = new GenericGameDataSet.DownBarInputUIArgs();
                        args.InputType = GenericGameDataSet.InputType.DownBar_PlayBtn;
                        if (Event_UserInput != null)
                            Event_UserInput(args);

                        //通知AutoTime改變
                        args = new GenericGameDataSet.DownBarInputUIArgs();
                        args.InputType = GenericGameDataSet.InputType.DownBar_AutoPlayChange;
                        args.AutoPlayTime = m_iCurrentAutoPlayTime;
                        if (Event_UserInput != null)
                            Event_UserInput(args);

                        break;
                    // While auto-play is on, a spin that reaches the stop stage is stopped at once
                    // and needs no tap.
                    case InputStatus.CanStop:
                        m_Status = InputStatus.Idle;
                        //在Treasure時自動停止
                        args = new GenericGameDataSet.DownBarInputUIArgs();
                        args.InputType = GenericGameDataSet.InputType.DownBar_StopBtn;
                        if (Event_UserInput != null)
                            Event_UserInput(args);
                        break;
                    default:
                        break;
                }
            }

            // This runs on every call, even with auto-play off, so the platform always hears the
            // latest state; a count that just reached 0 reports false.
            if (GenericGDK.Instance.Event_AutoPlayActive != null)
            {
                if (m_iCurrentAutoPlayTime == 0)
                    GenericGDK.Instance.Event_AutoPlayActive(false);
                else
                    GenericGDK.Instance.Event_AutoPlayActive(bAutoPlay);
            }

            return bAutoPlay;
        }

        /// <summary>
        /// Pushes max line, line bet and total bet at m_iCurrentBetIndex to the bar and sets their
        /// color from the affordability check.
        /// </summary>
        protected virtual void CheckAndChangeBetInfo()
        {
            Color colorWhite = new Color();
            var bUserCoinBig = false;
            // With no Event_CheckUserCoinBiggerBet handler, bUserCoinBig stays false and the bet
            // shows red.
            if (GenericGDK.Instance.Event_CheckUserCoinBiggerBet != null)
                bUserCoinBig = GenericGDK.Instance.Event_CheckUserCoinBiggerBet(m_dTotalBetList[m_iCurrentBetIndex]);

            if (bUserCoinBig)
                colorWhite = Color.white;
            else
                colorWhite = Color.red;

            m_DownBarCtrl.SetBetInfo(m_iMaxLine, m_dLineBetList[m_iCurrentBetIndex], m_dTotalBetList[m_iCurrentBetIndex], colorWhite);
        }

        /// <summary>
        /// The bar builds the menu items from the GDK data; each item's click is assigned, not
        /// added, so any handler it had before is replaced by OnClickAutoPlayTime.
        /// </summary>
        protected virtual void SetAutoPlayMenu(GenericGDK.AutoPlayData _data)
        {
            var itemList = m_DownBarCtrl.SetAutoPlayData(_data);
            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].Event_OnClick = OnClickAutoPlayTime;
            }
        }

        /// <summary>
        /// 原生SLOT，遮斷玩家操作（廣告）
        /// </summary>
        /// <param name="_active"></param>
        protected virtual void OnActiveAwardMask(bool _active)
        {
            // These platform handlers check m_DownBarCtrl for null, so they do nothing when the
            // bar failed to load.
            if (m_DownBarCtrl != null)
                m_DownBarCtrl.OnPlatformAwardMask_Event(_active);
        }

        protected virtual void OnPopupShow(bool _active)
        {
            if (m_DownBarCtrl != null)
                m_DownBarCtrl.OnShowPopUp(_active);
        }

        /// <summary>
        /// Makes one anchor instance under m_AnchorParents and passes the position set it builds to
        /// the platform; nothing happens unless both the anchor prefab and the parent are assigned.
        /// </summary>
        protected virtual void SpawnAndPassPosInfo()
        {
            if (m_AnchorObj == null || m_AnchorParents == null)
                return;

            //錨點生成
            var go = GameObject.Instantiate(m_AnchorObj, m_AnchorParents) as GameObject;
            // Reset after instantiation so the anchor sits at its parent's origin at unit scale.
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            GG_DownBarAnchor anchor = go.GetComponent<GG_DownBarAnchor>();
            //傳送座標設定給Device
            if (GenericGDK.Instance.Event_PassDownbarPosSet != null)
                GenericGDK.Instance.Event_PassDownbarPosSet(anchor.BuildAndPassPosSet());
        }

        /// <summary>
        /// Time 0 sets the win value at once; a positive time plays the additive animation over
        /// that time; a negative time does nothing.
        /// </summary>
        protected virtual void PlatformSetWinNumber(double _win, float _time)
        {
            if (_time == 0)
                m_DownBarCtrl.SetWinNumber(_win);
            else if (_time > 0)
                m_DownBarCtrl.PlayWinNumAnime_Add(_win, _time);
        }

        /// <summary>
        /// Returns true for the two tip-bar types it handles and false for any other type, which is
        /// left unchanged.
        /// </summary>
        protected virtual bool PlatformShowDownBar(GenericGDK.DownBarShowType _type, bool _active)
        {
            bool returnValue = true;
            switch (_type)
            {
                case GenericGDK.DownBarShowType.HightRollerTipBar:
                    m_DownBarCtrl.BetTipActive(_active);
                    break;
                case GenericGDK.DownBarShowType.SpecialGameTipBar:
                    m_DownBarCtrl.SetActiveLeagueHin(_active);
                    break;
                default:
                    return false;
            }
            return returnValue;//目前沒發現實際上download呼叫此function返回值有影響

        }

        /// <summary>
        /// Shows or hides the VIP bet tip for the given VIP level.
        /// </summary>
        protected virtual void PlatformShowVipBetTip(int _vip, bool _active)
        {
            m_DownBarCtrl.BetTipBronzeActive(_active, _vip);
        }

        #region UI事件

        /// <summary>
        /// A slice gesture counts as the play button in CanPlay and as the stop button in CanStop;
        /// in every other status it is ignored.
        /// </summary>
        public virtual void OnSliceInput()
        {
            switch (m_Status)
            {
                case InputStatus.CanPlay:
                    OnClickPlay();
                    break;
                case InputStatus.CanStop:
                    OnClickStop();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Also reached from the play-button event and from OnSliceInput. The spin is requested
        /// only when CheckAutoSpinMenu returns false; otherwise nothing changes.
        /// </summary>
        public virtual void OnClickPlay()
        {
            if (!m_DownBarCtrl.CheckAutoSpinMenu())
            {
                // Buttons are locked and the status set to Idle before the message goes out, so a
                // second tap cannot send another play request.
                m_Status = InputStatus.Idle;
                m_DownBarCtrl.DontTouchStatus();

                GenericGameDataSet.DownBarInputUIArgs args = new GenericGameDataSet.DownBarInputUIArgs();
                args.InputType = GenericGameDataSet.InputType.DownBar_PlayBtn;

                if (Event_UserInput != null)
                    Event_UserInput(args);
            }
        }

        /// <summary>
        /// Like the other action buttons, it locks the bar and sets Idle before sending, and game
        /// logic unlocks it later through UIOutput.
        /// </summary>
        public virtual void OnClickStop()
        {
            m_Status = InputStatus.Idle;
            m_DownBarCtrl.DontTouchStatus();

            GenericGameDataSet.DownBarInputUIArgs args = new GenericGameDataSet.DownBarInputUIArgs();
            args.InputType = GenericGameDataSet.InputType.DownBar_StopBtn;

            if (Event_UserInput != null)
                Event_UserInput(args);
        }

        /// <summary>
        /// Sends DownBar_SkipBtn after locking the bar the same way as stop.
        /// </summary>
        public virtual void OnClickSkip()
        {
            m_Status = InputStatus.Idle;
            m_DownBarCtrl.DontTouchStatus();

            GenericGameDataSet.DownBarInputUIArgs args = new GenericGameDataSet.DownBarInputUIArgs();
            args.InputType = GenericGameDataSet.InputType.DownBar_SkipBtn;

            if (Event_UserInput != null)
                Event_UserInput(args);
        }

        /// <summary>
        /// Sends DownBar_StartBtn after locking the bar; this is the button that ShowStartBtn
        /// reveals.
        /// </summary>
        public virtual void OnClickStart()
        {
            m_Status = InputStatus.Idle;
            m_DownBarCtrl.DontTouchStatus();

            GenericGameDataSet.DownBarInputUIArgs args = new GenericGameDataSet.DownBarInputUIArgs();
            args.InputType = GenericGameDataSet.InputType.DownBar_StartBtn;

            if (Event_UserInput != null)
                Event_UserInput(args);
        }

        /// <summary>
        /// Flips the bar's fast-play flag, then sends DownBar_FastBtn, which carries no flag value.
        /// </summary>
        public virtual void OnClickFast()
        {
            m_DownBarCtrl.IsFastPlay = !m_DownBarCtrl.IsFastPlay;

            GenericGameDataSet.DownBarInputUIArgs args = new GenericGameDataSet.DownBarInputUIArgs();
            args.InputType = GenericGameDataSet.InputType.DownBar_FastBtn;

            if (Event_UserInput != null)
                Event_UserInput(args);
        }

        /// <summary>
        /// Moves one step up the shared bet index and reports the new line and total bets as
        /// DownBar_AddBetBtn.
        /// </summary>
        public virtual void OnClickAddBet()
        {
            if (SlotAudioManager.Instance != null)
                SlotAudioManager.Instance.PlayOnce("add_bet");

            // At the last index nothing changes; e.g. with 5 bets and index 4, 4 + 1 < 5 fails and
            // the else branch runs.
            if (m_iCurrentBetIndex + 1 < m_dTotalBetList.Count)
            {
                m_iCurrentBetIndex++;
                CheckAndChangeBetInfo();
            }
            else
            {
                // At the top bet the platform is told through Event_MaxBetClickAddBet with the
                // current total bet, and the early return means no AddBet message is sent.
                if (GenericGDK.Instance.Event_MaxBetClickAddBet != null)
                    GenericGDK.Instance.Event_MaxBetClickAddBet(m_dTotalBetList[m_iCurrentBetIndex]);
                return;
            }

            GenericGameDataSet.DownBarInputUIArgs args = new GenericGameDataSet.DownBarInputUIArgs();
            args.InputType = GenericGameDataSet.InputType.DownBar_AddBetBtn;
            args.TotalBet = m_dTotalBetList[m_iCurrentBetIndex];
            args.LineBet = m_dLineBetList[m_iCurrentBetIndex];

            if (Event_UserInput != null)
                Event_UserInput(args);
        }

        /// <summary>
        /// Moves one step down the bet list; the DownBar_DecBetBtn message is sent even at index 0,
        /// carrying the unchanged lowest bet.
        /// </summary>
        public virtual void OnClickDecBet()
        {
            if (SlotAudioManager.Instance != null)
                SlotAudioManager.Instance.PlayOnce("dec_bet");

            if (m_iCurrentBetIndex > 0)
            {
                
                m_iCurrentBetIndex--;
                // Lowering the bet hides both bet tips before the display is refreshed.
                m_DownBarCtrl.BetTipBronzeActive(false, 0);
                m_DownBarCtrl.BetTipActive(false);
                CheckAndChangeBetInfo();
            }

            // Reached whether or not the index dropped, so listeners always get the bet now in
            // place.
            GenericGameDataSet.DownBarInputUIArgs args = new GenericGameDataSet.DownBarInputUIArgs();
            args.InputType = GenericGameDataSet.InputType.DownBar_DecBetBtn;
            args.TotalBet = m_dTotalBetList[m_iCurrentBetIndex];
            args.LineBet = m_dLineBetList[m_iCurrentBetIndex];

            if (Event_UserInput != null)
                Event_UserInput(args);
        }

        /// <summary>
        /// Picks the highest bet the coins cover, refreshes the bar and sends DownBar_MaxBetBtn
        /// with the chosen bets.
        /// </summary>
        public virtual void OnClickMaxBet()
        {
            if (SlotAudioManager.Instance != null)
                SlotAudioManager.Instance.PlayOnce("add_bet");

            m_iCurrentBetIndex = 0;
            // The scan starts at the highest bet and stops at the first one the coins cover. The
            // index is reset to 0 first, so if no bet is affordable the lowest bet is chosen. The
            // display is refreshed after the scan.
            for (int i = m_dTotalBetList.Count - 1; i >= 0; --i)
            {
                // With no Event_CheckUserCoinBiggerBet handler every check counts as 0, the loop
                // runs to the end, and the index stays 0.
                int bDidCash = (GenericGDK.Instance.Event_CheckUserCoinBiggerBet != null && GenericGDK.Instance.Event_CheckUserCoinBiggerBet(m_dTotalBetList[i])) ? 1 : 0;
                if (bDidCash == 1)
                {
                    if (i != m_iCurrentBetIndex)
                    {
                        m_iCurrentBetIndex = i;
                    }
                    break;
                }
            }
            CheckAndChangeBetInfo();

            GenericGameDataSet.DownBarInputUIArgs args = new GenericGameDataSet.DownBarInputUIArgs();
            args.InputType = GenericGameDataSet.InputType.DownBar_MaxBetBtn;
            args.TotalBet = m_dTotalBetList[m_iCurrentBetIndex];
            args.LineBet = m_dLineBetList[m_iCurrentBetIndex];

            if (Event_UserInput != null)
                Event_UserInput(args);
        }

        /// <summary>
        /// Fed by the auto-play menu items; the chosen count, or -1, replaces the current one, and
        /// CheckAutoPlay starts a spin at once if the status is CanPlay.
        /// </summary>
        public virtual void OnClickAutoPlayTime(int _time)
        {
            if (SlotAudioManager.Instance != null)
                SlotAudioManager.Instance.PlayOnce("autoplay_on");

            m_iCurrentAutoPlayTime = _time;

            CheckAutoPlay();
        }

        /// <summary>
        /// Ends auto-play, puts back the layout for the current status, and reports count 0 to the
        /// platform and to Event_UserInput.
        /// </summary>
        public virtual void OnClickStopAutoPlay()
        {
            // With auto-play already off, this returns before the sound and messages, so repeat
            // stop requests from the button or the platform do nothing.
            if (m_iCurrentAutoPlayTime == 0)
                return;

            if (SlotAudioManager.Instance != null)
                SlotAudioManager.Instance.PlayOnce("autoplay_off");

            m_iCurrentAutoPlayTime = 0;

            // Restores the layout that ReadyToPlay, ShowStopBtn or an action button would have
            // shown, since auto-play had kept those layouts from showing.
            switch (m_Status)
            {
                case InputStatus.CanPlay:
                    m_DownBarCtrl.NormalStatus();
                    break;
                case InputStatus.CanStop:
                    m_DownBarCtrl.ShowStopbtn();
                    break;
                case InputStatus.Idle:
                    m_DownBarCtrl.DontTouchStatus();
                    break;
                default:
                    break;
            }

            GenericGameDataSet.DownBarInputUIArgs args = new GenericGameDataSet.DownBarInputUIArgs();
            args.InputType = GenericGameDataSet.InputType.DownBar_AutoPlayChange;
            args.AutoPlayTime = m_iCurrentAutoPlayTime;

            // The platform is told auto-play is off before the AutoPlayChange message is sent.
            if (GenericGDK.Instance.Event_AutoPlayActive != null)
                GenericGDK.Instance.Event_AutoPlayActive(false);

            if (Event_UserInput != null)
                Event_UserInput(args);
        }

        /// <summary>
        /// Only forwards to the platform's Event_ClickBag handler if one is set; no message goes to
        /// Event_UserInput.
        /// </summary>
        public virtual void OnClickBag()
        {
            if (GenericGDK.Instance.Event_ClickBag != null)
                GenericGDK.Instance.Event_ClickBag();
        }

        /// <summary>
        /// Bound both to the bar's info button, when present, and to the platform's
        /// Event_ClickInfoPage, so both send the same DownBar_InfoBtn message.
        /// </summary>
        public virtual void OnClickInfo()
        {
            if (SlotAudioManager.Instance != null)
                SlotAudioManager.Instance.PlayOnce("open_info");

            GenericGameDataSet.DownBarInputUIArgs args = new GenericGameDataSet.DownBarInputUIArgs();
            args.InputType = GenericGameDataSet.InputType.DownBar_InfoBtn;

            if (Event_UserInput != null)
                Event_UserInput(args);

        }
        /// <summary>
        /// Sends InfoPage_Close; Init does not bind it to any button or event.
        /// </summary>
        public virtual void OnClickInfoClose()
        {
            if (SlotAudioManager.Instance != null)
                SlotAudioManager.Instance.PlayOnce("close_ui");

            GenericGameDataSet.DownBarInputUIArgs args = new GenericGameDataSet.DownBarInputUIArgs();
            args.InputType = GenericGameDataSet.InputType.InfoPage_Close;

            if (Event_UserInput != null)
                Event_UserInput(args);

        }

        /// <summary>
        /// Bound only when the bar has a VIP level-up button; it forwards to the platform's
        /// Event_GoToUpgradeVip handler if one is set.
        /// </summary>
        public virtual void OnClickBuyLevelUp()
        {
            if (GenericGDK.Instance.Event_GoToUpgradeVip != null)
                GenericGDK.Instance.Event_GoToUpgradeVip();
        }

        #endregion

        /// <summary>
        /// Set by the UIOutput commands and the action buttons, and read by OnSliceInput,
        /// CheckAutoPlay, ChangeAutoPlay and OnClickStopAutoPlay.
        /// </summary>
        public enum InputStatus
        {
            Idle = 0,
            CanPlay = 1,
            CanStop = 2,
            CanStart = 3,
            CanCollect = 4,
        }
    }
}
