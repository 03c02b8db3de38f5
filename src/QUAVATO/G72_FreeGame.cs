/*
 * Runs a free-game special game. Server JSON reaches GetRequest and is routed by "sg_state". INIT
 * waits until both its data and the top-bar entry animation are done before starting music and
 * finishing the opening. PROCESS and END feed the award controller and queue the wheel result;
 * DoProcess spins, and the wheel manager's Finished event leads to FinishedToShowAward.
 * DoAfterShowAward updates the multiplier on the top bar, and AfterMoved then either ends the game
 * or continues after a delay. Background fades and main-root moves run as tagged DOTween tweens,
 * which OnDestroy kills.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QUAVATO
{
    public class G72_FreeGame : SpecialGameBase
    {
        #region 序列化
        //背景物件
        [Header("Background / Mask Objects")]
        [SerializeField]
        private GameObject m_MainRoot;
        [SerializeField]
        private G72_SGTopBarCtrl m_SGTopBar;
        /// <summary>
        /// Transition object shown only during the entry show and hidden in OnEnterShowFinished.
        /// </summary>
        [SerializeField]
        private GameObject m_TurnObject;
        [SerializeField]
        private UIWidget m_TurnMaskObject;
        [SerializeField]
        private UIWidget m_Background;
        [SerializeField]
        private UIWidget m_WheelBackground;
        /// <summary>
        /// Wheel background shown once the top bar's multiplier reaches its last index.
        /// OnTweenBGAlpha only ever lowers its alpha.
        /// </summary>
        [SerializeField]
        private UIWidget m_Wheelx30Background;
        [SerializeField]
        private Animator m_Wheelx30BackAnimator;
        //Controller
        [Header("Controller")]
        [SerializeField]
        private WheelBlockControllerEx m_WheelCtrl;
        [SerializeField]
        private WheelsBlockManagerEx m_WheelManager;
        [SerializeField]
        private AwardControllerEx m_AwardCtrl;
        [SerializeField]
        private G72_SymbolShowCtrl m_SymbolShowCtrl;
        #endregion 序列化

        #region 宣告
        //數值
        private SlotGameEx.SpecialGameState m_Status;
        private int m_CurrentSpinTimes;
        private int m_TotalSpinTimes;
        /// <summary>
        /// Multiplier index from the server, read from sg_map key "5" and passed to the top bar.
        /// </summary>
        private int m_MultiplierIndex;
        private bool m_IsTopBarEnterShowFinished;

        /// <summary>
        /// sg_map of the END response, kept so SpecialGameEnd can put its fake wheel data on the
        /// reels.
        /// </summary>
        private JSON m_EndJsonData;

        //遊戲效果&變數
        private Vector3 m_OriginMGPosition;
        private Vector3 m_OriginMGScale;
        /// <summary>
        /// Y offset applied to the main root during the free game, together with a 0.9 scale.
        /// ShowMGBacktround restores both.
        /// </summary>
        private const float c_MoveDistance = -24.5f;

        //Tween Key
        private const string c_ProcessDelayKey = "G72FGProcessDelayKey";
        //背景物件 Tween Key
        private const string c_TweenBackgroundSizeKey = "G72TweenBackgroundSizeKey";
        private const string c_TweenBackgroundPosKey = "G72TweenBackgroundPosKey";
        private const string c_TweenBackgroundAlphaKey = "G72TweenBackgroundAlphaKey";
        private const string c_TweenTurnBlackMaskKey = "G72TweenTurnBlackMaskKey";

        #region BGM相關
        //BGM
        private AudioSource m_Music;
        /// <summary>
        /// True while the BGM has been lowered, so TweenBGMHigher raises it only after a lowering.
        /// </summary>
        private bool m_IsMusicLower;
        #endregion BGM相關
        #endregion 宣告

        #region MonoBehaviour Functions
        private void Awake()
        {
            Init();
        }

        private void OnDestroy()
        {
            //動畫Tween
            DOTween.Kill(c_TweenBackgroundSizeKey);
            DOTween.Kill(c_TweenBackgroundPosKey);
            DOTween.Kill(c_TweenBackgroundAlphaKey);
            DOTween.Kill(c_TweenTurnBlackMaskKey);
            DOTween.Kill(c_ProcessDelayKey);
            m_SGTopBar.Event_TopBarShowAniComplete -= OnTopBarEnterShowFinished;
            m_SGTopBar.Event_TopBarMoveNumAniComplete -= OnTopBarMoveNumAniFinished;
            m_WheelManager.Event_Finished -= OnWheelBlockFinishSpin;
            AwardControllerEx.s_BeforeDoBingoAlarm -= TweenBGMLower;
            AwardControllerEx.s_StartShowBingoEvent -= TweenBGMLower;
        }

        #endregion MonoBehaviour Functions

        #region 宣告實作區
        public void Init()
        {
            // Backgrounds start at the same 0.001 floor that the fade tweens use, not at 0.
            m_Background.alpha = 0.001f;
            m_WheelBackground.alpha = 0.001f;
            m_Wheelx30Background.alpha = 0.001f;
            m_TurnMaskObject.alpha = 0.001f;
            m_TurnObject.SetActive(false);
            m_SGTopBar.Init();
            m_SGTopBar.Event_TopBarShowAniComplete += OnTopBarEnterShowFinished;
            m_SGTopBar.Event_TopBarMoveNumAniComplete += OnTopBarMoveNumAniFinished;
        }

        /// <summary>
        /// 進場演出
        /// </summary>
        /// <param name="JsonData"></param>
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            IsExecuting = true;
            // Cleared so CheckNextProcess waits for this entry's top-bar animation and not an
            // earlier one.
            m_IsTopBarEnterShowFinished = false;

            SendFeverCommand(null);
            m_SGTopBar.Reset();
            m_SymbolShowCtrl.StopScatterWinAudio();

            EnterShow();
        }

        /// <summary>
        /// 中斷後的復原
        /// </summary>
        /// <param name="JsonData"></param>
        public override void Recovery(JSON JsonData)
        {
            IsExecuting = true;
            m_Status = SlotGameEx.SpecialGameState.RECOVERY;
            //背景相關
            m_OriginMGPosition = m_MainRoot.transform.localPosition;
            m_OriginMGScale = m_MainRoot.transform.localScale;
            m_MainRoot.transform.localPosition = m_OriginMGPosition + new Vector3(0, c_MoveDistance, 0f);
            m_MainRoot.transform.localScale = m_OriginMGScale * 0.9f;
            OnTweenBGAlpha(1);
            m_SGTopBar.Reset();
            //收到回復資訊
            RecieveRecovery(JsonData);
            //恢復條的內容
            m_SGTopBar.Recovery(m_MultiplierIndex);
            // With the multiplier already at its last index, the golden background starts at
            // normalized time 1, the end of "Into".
            if (m_SGTopBar.CheckLastestIndex())
            {
                ShowGoldenWheelBacktground(1f);
            }
            //開始進行的方式
            PlayBGM();
            FinishRecovery();
        }

        /// <summary>
        /// 處理程序
        /// </summary>
        public override void DoProcess()
        {
            m_AwardCtrl.Reset();
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
            WheelSpin();
            SendFeverCommand(null);
        }

        /// <summary>
        /// 每個Process顯示過滾珠盤後做的動作
        /// </summary>
        public override void DoAfterShowAward()
        {
            m_AwardCtrl.Reset();
            TweenBGMHigher();
            // A false result means no multiplier change, so AfterMoved runs at once. Otherwise the
            // top bar's move-number event triggers AfterMoved when its animation ends.
            bool IsNewData = m_SGTopBar.CheckAndChangeMultiplierNumber(m_MultiplierIndex);
            if (!IsNewData)
            {
                AfterMoved();
            }
        }

        protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes)
        {
            // Converts the server's count for display as TotalTimes − CurrentTimes + 1. With a
            // total of 10, current 10 shows 1 and current 1 shows 10.
            int curTime = TotalTimes - CurrentTimes + 1;
            base.SetFreeGameBar(curTime, TotalTimes);
        }
        #endregion 宣告實作區

        #region Request/Recieve
        public override void GetRequest(JSON JsonData)
        {
            m_Status = (SlotGameEx.SpecialGameState)JsonData.ToInt("sg_state");
            // INIT, PROCESS and END are handled, and END shares the PROCESS parsing. Any other
            // state is ignored.
            switch (m_Status)
            {
                case SlotGameEx.SpecialGameState.INIT:
                    RecieveInit(JsonData); break;
                case SlotGameEx.SpecialGameState.PROCESS:
                    RecieveProcess(JsonData); break;
                case SlotGameEx.SpecialGameState.END:
                    RecieveProcess(JsonData); break;
            }
        }

        private void RecieveRecovery(JSON JsonData)
        {
            JSON sgData = JsonData.ToJSON("sg_map");
            ParseSpinTimes(sgData);
            // sg_map keys used in this class are "0" current spins, "1" total spins, "2" wheel
            // result, "3" fake wheels, "5" multiplier index and "6" alarm flag.
            m_MultiplierIndex = sgData.ToInt("5");
            List<short[]> Ary = ParseFakeWheelData(sgData);
            m_WheelCtrl.SetWheelData(Ary, null);
        }

        private void RecieveInit(JSON JsonData)
        {
            JSON sgData = JsonData.ToJSON("sg_map");
            ParseSpinTimes(sgData);
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
            m_MultiplierIndex = 0;
            List<short[]> Ary = ParseFakeWheelData(sgData);
            m_WheelCtrl.SetWheelData(Ary, null);
            // Proceeds only if the top-bar entry animation has already finished. Otherwise
            // OnTopBarEnterShowFinished makes this call later.
            CheckNextProcess();
        }

        private void RecieveProcess(JSON JsonData)
        {
            JSON sgData = JsonData.ToJSON("sg_map");
            ParseSpinTimes(sgData);

            SlotGameEx.WheelBlockResultArgs wheelResultData = MainGameHostEx.MonoRef.ParseWheelResultData(sgData.ToJSON("2"));
            m_MultiplierIndex = sgData.ToInt("5");
            bool isNeedAlarm = sgData.ToBoolean("6");
            if (isNeedAlarm)
            {
                MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRetrigger(IsNeedAlarm, IsClickStartButtonToEnterGame);
            }

            double SGWinNumber = JsonData.ToDouble("this_win_amount");
            double totalWinNumber = JsonData.ToDouble("total_win_amount");
            SlotGameEx.WinType winType = (SlotGameEx.WinType)JsonData.ToInt("win_type");

            List<SlotGameEx.WheelBlockResultArgs> _ResultAry = new List<SlotGameEx.WheelBlockResultArgs> { wheelResultData };
            // The award data for this spin is built from the top-level win fields and the single
            // wheel result.
            m_AwardCtrl.Init(SGWinNumber, totalWinNumber, winType, _ResultAry, null, 2f);

            if (m_Status == SlotGameEx.SpecialGameState.END)
            {
                // Only END responses are stored, and SpecialGameEnd reads this later.
                m_EndJsonData = sgData;
            }

            //開始執行轉輪
            m_WheelManager.SpinRequest(_ResultAry);
        }

        private void ParseSpinTimes(JSON SgJsonData)
        {
            m_CurrentSpinTimes = SgJsonData.ToInt("0");
            m_TotalSpinTimes = SgJsonData.ToInt("1");
        }
        private List<short[]> ParseFakeWheelData(JSON SgJsonData)
        {
            // Reads keys "0", "1", ... up to the field count, and missing keys are skipped. For
            // example, fields {"0","2"} have a count of 2, so only "0" is read and "2" is never
            // reached.
            JSON fakeWheelJson = SgJsonData.ToJSON("3");

            List<short[]> fakeWheelList = new List<short[]>();

            //依序讀取
            for (int i = 0, wCount = fakeWheelJson.fields.Count; i < wCount; i++)
            {
                string key = string.Empty + i;

                if (fakeWheelJson.fields.ContainsKey(key))
                {
                    short[] wheelData = fakeWheelJson.ToArray<short>(key);

                    fakeWheelList.Add(wheelData);
                }
            }
           
            return fakeWheelList;
        }
        #endregion Request/Recieve

        #region Process Func
        /// <summary>
        /// 進場演出
        /// </summary>
        private void EnterShow()
        {
            m_TurnObject.SetActive(true);
            m_TurnMaskObject.alpha = 0.85f;
            m_Wheelx30Background.alpha = 0.001f;

            // The main root's origin is recorded here, before OnEnterShowOnCenter tweens it away.
            m_OriginMGPosition = m_MainRoot.transform.localPosition;
            m_OriginMGScale = m_MainRoot.transform.localScale;

            PlayEnterShowAudio();
        }

        /// <summary>
        /// 確認進場動畫和Request後可以執行下個step
        /// </summary>
        private void CheckNextProcess()
        {
            // Both the INIT response and the top-bar entry animation must be done, and whichever
            // finishes last triggers the opening's completion.
            if (m_Status == SlotGameEx.SpecialGameState.INIT && m_IsTopBarEnterShowFinished)
            {
                PlayBGM();
                FinishEnterGameOpening();
            }
        }

        /// <summary>
        /// 轉動輪子
        /// </summary>
        private void WheelSpin()
        {
            // Subscribed per spin and removed in WheelAllStopped, so the handler never stacks
            // across spins.
            m_WheelManager.Event_Finished += OnWheelBlockFinishSpin;
            m_WheelManager.Spin(null);
        }

        /// <summary>
        /// 輪子停止轉動
        /// </summary>
        private void WheelAllStopped()
        {
            m_WheelManager.Event_Finished -= OnWheelBlockFinishSpin;
            FinishedToShowAward();
        }

        /// <summary>
        /// 剛好跑完一個Process後要做的事情
        /// </summary>
        private void AfterMoved()
        {
            if (m_Status == SlotGameEx.SpecialGameState.END)
            {
                // Each delayed call ignores time scale and is tagged so OnDestroy can kill it. The
                // delays are 1s to end the game, 1.25s when the last multiplier index shows the
                // golden background, and 0.5s otherwise.
                DOVirtual.DelayedCall(1f, SpecialGameEnd, true).SetId(c_ProcessDelayKey);
            }
            else if (m_SGTopBar.CheckLastestIndex())
            {
                ShowGoldenWheelBacktground(0f);
                DOVirtual.DelayedCall(1.25f, FinishedDoAfterProcess, true).SetId(c_ProcessDelayKey);
            }
            else
            {
                DOVirtual.DelayedCall(0.5f, FinishedDoAfterProcess, true).SetId(c_ProcessDelayKey);
            }
        }

        /// <summary>
        /// 改變背景
        /// </summary>
        private void ShowGoldenWheelBacktground(float AniTime = 0)
        {
            // The alpha check makes "Into" play only once. AniTime is the normalized start: 0
            // plays the whole animation, 1 jumps to its end.
            if (m_Wheelx30Background.alpha < 1f)
            {
                m_Wheelx30Background.alpha = 1;
                m_Wheelx30BackAnimator.Play("Into", 0, AniTime);
            }
        }

        /// <summary>
        /// 特殊遊戲結束
        /// </summary>
        private void SpecialGameEnd()
        {
            m_WheelManager.Event_Finished -= OnWheelBlockFinishSpin;
            ShowMGBacktround();
            //賦予結束的假圖標資料
            List<short[]> TempList = ParseFakeWheelData(m_EndJsonData);
            m_WheelCtrl.SetWheelData(TempList, null);
            StopBGM();
            FinishSpecialGame();
        }
        #endregion Process Func

        #region 背景切換Ctrl
        /// <summary>
        /// 轉回主背景
        /// </summary>
        private void ShowMGBacktround()
        {
            m_SGTopBar.HideBar();
            // Fades the backgrounds from 1 to 0.001 over 1s and then resets the golden animator to
            // "Idle". Meanwhile the main root moves back and scales from 0.9 to 1 over 0.5s.
            DOVirtual.Float(1, 0.001f, 1f, OnTweenBGAlpha).OnComplete(() => 
            {
                m_Wheelx30BackAnimator.Play("Idle", 0, 0);
            }).SetId(c_TweenBackgroundAlphaKey);
            m_MainRoot.transform.DOLocalMoveY(m_OriginMGPosition.y, 0.5f).SetId(c_TweenBackgroundPosKey);
            DOVirtual.Float(0.9f, 1f, 0.5f, (s) =>
            {
                m_MainRoot.transform.localScale = m_OriginMGScale * s;
            }).SetId(c_TweenBackgroundSizeKey);
        }

        /// <summary>
        /// 切換到FreeGame背景
        /// </summary>
        public void OnEnterShowOnCenter()
        {
            // Mirror of ShowMGBacktround: backgrounds fade in, and the main root shifts by
            // c_MoveDistance and shrinks to 0.9 over 0.5s.
            m_SymbolShowCtrl.FreeGameSetClear();
            m_SGTopBar.ShowBar();
            DOVirtual.Float(0.001f, 1, 0.5f, OnTweenBGAlpha).SetId(c_TweenBackgroundAlphaKey);
            m_MainRoot.transform.DOLocalMoveY(m_OriginMGPosition.y + c_MoveDistance, 0.5f).SetId(c_TweenBackgroundPosKey);
            DOVirtual.Float(1, 0.9f, 0.5f, (s) =>
            {
                m_MainRoot.transform.localScale = m_OriginMGScale * s;
            }).SetId(c_TweenBackgroundSizeKey);
        }

        /// <summary>
        /// FreeGame進場演出結束
        /// </summary>
        public void OnEnterShowFinished()
        {
            m_TurnObject.SetActive(false);
            // The mask fades from its current alpha, and the top bar's animated show starts only
            // once the fade completes.
            DOVirtual.Float(m_TurnMaskObject.alpha, 0.001f, 0.5f, OnTweenTurnMaskAlpha).OnComplete(m_SGTopBar.ShowBarWithAnimator).SetId(c_TweenTurnBlackMaskKey);
        }
        #endregion

        #region tween
        /// <summary>
        /// TopBar 上的Multiplier移動動畫完成
        /// </summary>
        private void OnTopBarMoveNumAniFinished()
        {
            AfterMoved();
        }
        #endregion

        #region Event Method
        /// <summary>
        /// TopBar進場動畫結束
        /// </summary>
        private void OnTopBarEnterShowFinished()
        {
            m_IsTopBarEnterShowFinished = true;
            CheckNextProcess();
        }

        /// <summary>
        /// 背景透明度改變
        /// </summary>
        /// <param name="a"></param>
        private void OnTweenBGAlpha(float a)
        {
            m_Background.alpha = a;
            m_WheelBackground.alpha = a;
            // The golden background follows the fade only downward. For example, at alpha 1 a fade
            // value of 0.5 sets it to 0.5, but at 0.001 it stays hidden during a fade-in.
            if (a <= m_Wheelx30Background.alpha)
            {
                m_Wheelx30Background.alpha = a;
            }
        }

        /// <summary>
        /// 黑色遮罩進場演出透明度改變
        /// </summary>
        /// <param name="a"></param>
        private void OnTweenTurnMaskAlpha(float a)
        {
            m_TurnMaskObject.alpha = a;
        }

        private void OnWheelBlockFinishSpin()
        {
            WheelAllStopped();
        }
        #endregion

        #region BGM
        private void PlayBGM()
        {
            // The null check keeps the loop from starting twice and the static events from being
            // subscribed twice. StopBGM clears m_Music in its callback, so a later PlayBGM can
            // start again.
            if (m_Music == null)
            {
                m_IsMusicLower = false;
                m_Music = SlotAudioManager.Instance.PlayLoop("72_fg_bgm");

                //背景聲音降低事件追加
                AwardControllerEx.s_StartShowBingoEvent += TweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm += TweenBGMLower;

                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
        }

        private void StopBGM()
        {
            // The lowering events are detached before the fade-out so a bingo cannot adjust the
            // music while it stops.
            AwardControllerEx.s_StartShowBingoEvent -= TweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= TweenBGMLower;

            if (m_Music != null && SlotAudioManager.Instance != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 0.1f, 0.01f, 0.25f, () =>
                {
                    //已經經過Coroutine強制終止，無須再+= 追加Stop!
                    SlotAudioManager.Instance.Stop(m_Music);
                    m_Music = null;
                });
            }
        }

        private void SetBGMLower()
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                m_Music.volume = 0.2f;
            }
        }

        private void TweenBGMLower()
        {
            // Sets the flag so the next DoAfterShowAward restores the volume through
            // TweenBGMHigher.
            m_IsMusicLower = true;
            SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 1, 0, 0.5f, null);
        }
        private void TweenBGMHigher()
        {
            if (m_IsMusicLower)
            {
                m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 0.1f, 1, 0.25f, null);
            }
        }

        private void PlayEnterShowAudio()
        {
            SlotAudioManager.Instance.PlayOnce("72_fg_change", null, true);
        }
        #endregion BGM
    }
}
