/*
 * Runs a jackpot pick round as a special game on top of the reels. On entry it resets award state
 * and sends a command. Server messages then arrive through GetRequest by sg_state: INIT fades the
 * board in, while PROCESS and END record the picked index and award; END also stores the reveal
 * array, ball value and any follow-up special game. After a click is sent back, the chain runs
 * win-prize animation, pool credit, dark-item reveal, award panel and award report, and
 * DoAfterShowAward then queues the next game and returns to the reels. The music starts once per
 * round and dips when the award controller raises its bingo events.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    /// <summary>
    /// 玩法77 JP小遊戲
    /// </summary>
    public class G77_JackpotGame : SpecialGameBase
    {
        /// <summary>
        /// The background is never disabled; its alpha is the visibility switch: 0.01 when hidden,
        /// and 1 (instantly or by fade) when the board is shown.
        /// </summary>
        [Header("Background")]
        [SerializeField] private Image m_BoardBackground;
        /// <summary>
        /// Frame lines and reels are deactivated while the jackpot board covers them, and RevertMG
        /// reactivates both.
        /// </summary>
        [SerializeField] private GameObject m_WheelFrameLineGroup;
        [SerializeField] private GameObject m_WheelRoot;

        [Header("Controller")]
        [SerializeField] private InGameJackpotPoolsCtrl m_JackpotPoolCtrl;
        [SerializeField] private G77_SymbolShowCtrl m_SymbolShowCtrl;
        [SerializeField] private G77_JackpotBall m_JackpotBall;

        [SerializeField] private G77_JackpotGameMainBoard m_JackpotGame;
        [SerializeField] private G77_JackpotGameOpening m_Opening;
        [SerializeField] private G77_JackpotGameAwardBoard m_AwardBoard;

        /// <summary>
        /// Set from sg_state in GetRequest, or to RECOVERY; RecieveProcess compares it with END to
        /// tell the last pick from an intermediate one.
        /// </summary>
        private SpecialGameState m_Status = 0;
        /// <summary>
        /// Filled from "this_win_amount" on END and zeroed by ResetProperties; it is passed to both
        /// pool calls and to the award panel.
        /// </summary>
        private double m_AwardValue = 0;
        /// <summary>
        /// ResetProperties does not clear this; it is overwritten by each END message and shown as
        /// the win animation when the panel closes.
        /// </summary>
        private double m_TotalAward = 0;
        /// <summary>
        /// True when a process or end message carries no clicked index ("1"). The pick and reveal
        /// animations are skipped, the award panel is shown straight away, and the exit skips the
        /// fade-out unless the board was shown (the reels hidden).
        /// </summary>
        private bool m_JustShowAwardBoard = false;
        /// <summary>
        /// Read from key "2" and -1 after a reset; it indexes the award board's items directly, so
        /// it must be a valid item index before ShowAwardBoard runs.
        /// </summary>
        private int m_AwardIndex = -1;
        /// <summary>
        /// Taken from key "5" on END or "3" on recovery, and null when the key is absent; it is
        /// handed as is to the board's reveal and recovery.
        /// </summary>
        private int[] m_ResultAry = null;
        /// <summary>
        /// Key "10" of an END message, null otherwise; only when set does ExitSpecialGame queue a
        /// following special game.
        /// </summary>
        private JSON m_NextSGData = null;

        /// <summary>
        /// Both ids let OnDestroy kill pending delayed calls and fades so their callbacks do not
        /// fire on destroyed objects.
        /// </summary>
        private const string c_JPDelayProcessTweenKey = "G77_JPDelayProcessTween";
        private const string c_JPAlphaTweenKey = "G77_JPAlphaTween";

        /// <summary>
        /// Non-null while this round's music plays; PlayBGM uses it as a guard, so it starts only
        /// once until StopBGM's fade clears it.
        /// </summary>
        private AudioSource m_Music = null;
        private bool m_IsMusicLower = false;  //標記音樂是否降低過

        #region Unity 生命週期
        /// <summary>
        /// Runs Init so the board is hidden and handlers attached before any entry or recovery
        /// call.
        /// </summary>
        private void Awake()
        {
            Init();
        }
        private void OnDestroy()
        {
            // These are static events, so handlers left attached would keep referring to this
            // component after it is destroyed.
            AwardControllerEx.s_StartShowBingoEvent -= TweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= TweenBGMLower;

            m_JackpotGame.Event_ClickItem -= OnClickItem;
            m_JackpotGame.Event_ShowDarkItemsComplete -= OnShowDarkItemsConplete;
            m_JackpotGame.Event_ShowWinPrizeComplete -= OnShowWinPrizeComplete;
            m_AwardBoard.Event_Exit -= OnAwardBoardHidding;

            DOTween.Kill(c_JPAlphaTweenKey);
            DOTween.Kill(c_JPDelayProcessTweenKey);
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Children are initialised before their events are subscribed, and the board and
        /// background end up hidden. Awake calls this; each further call adds all four handlers
        /// again, so one click would then send the command twice.
        /// </summary>
        public void Init()
        {
            m_JackpotGame.Init();
            m_Opening.Init();
            m_AwardBoard.Init();

            m_JackpotGame.HideBoard();
            m_JackpotGame.Event_ClickItem += OnClickItem;
            m_JackpotGame.Event_ShowDarkItemsComplete += OnShowDarkItemsConplete;
            m_JackpotGame.Event_ShowWinPrizeComplete += OnShowWinPrizeComplete;
            m_AwardBoard.Event_Exit += OnAwardBoardHidding;

            HideBackground();
        }
        #endregion

        #region Extend
        /// <summary>
        /// Only resets state and sends the command with no data; the board appears when an INIT
        /// state later reaches GetRequest.
        /// </summary>
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            IsExecuting = true;
            ResetProperties();

            SendFeverCommand();
        }
        /// <summary>
        /// Restores an interrupted round without the opening: the board shows at full alpha
        /// immediately, then the saved map restores the ball value and revealed items before
        /// FinishRecovery.
        /// </summary>
        public override void Recovery(JSON JsonData)
        {
            IsExecuting = true;
            ResetProperties();

            m_Status = SpecialGameState.RECOVERY;
            ShowBackground();
            PlayBGM();

            RecieveRecovery(JsonData);
            FinishRecovery();
        }
        /// <summary>
        /// Repeated calls are harmless because PlayBGM starts the music only while m_Music is null.
        /// </summary>
        public override void DoProcess()
        {
            PlayBGM();
        }
        public override void DoAfterShowAward()
        {
            ExitSpecialGame();
        }
        #endregion

        #region Functions
        /// <summary>
        /// Sends the picked index under key "1", the same key RecieveProcess reads back to run the
        /// item result.
        /// </summary>
        private void ChooseItem(int Index)
        {
            JSON JData = new JSON();
            JData["1"] = Index;

            SendFeverCommand(JData);
        }
        /// <summary>
        /// m_ResultAry may be null when the END message had no key "5".
        /// </summary>
        private void ShowDarkItems()
        {
            m_JackpotGame.ShowDarkItem(m_ResultAry);

            PlayShowDarkItemsAudio();
        }
        /// <summary>
        /// Opens the panel for m_AwardIndex with m_AwardValue and dips the music under the panel's
        /// sound.
        /// </summary>
        private void ShowAwardBoard()
        {
            m_AwardBoard.ShowBoard(m_AwardIndex, m_AwardValue);

            TweenBGMLower();
        }
        /// <summary>
        /// With follow-up data it builds an INIT request for that special game, asks to return to
        /// the main game to show the award, and primes the award controller with zero win, NoWin
        /// and the parsed wheel result. Then it refreshes the pools, stops the music and leaves by
        /// fade or directly.
        /// </summary>
        private void ExitSpecialGame()
        {
            if (m_NextSGData != null)
            {
                GameStatusArgs NextSGArgs = new GameStatusArgs();
                NextSGArgs.SpecialGameID = m_NextSGData.ToInt("sg_id");
                NextSGArgs.SGState = SpecialGameState.INIT;
                NextSGArgs.SpecialGameJsonData = new JSON();

                if (NextSGArgs.SpecialGameID == 1)
                {
                    IsExecuting = false;     //進入主遊戲
                }

                MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRequest(NextSGArgs);
                MainGameHostEx.MonoRef.GetSpecialGameAgent.SetNeedBackToMGToShowAward();

                // The follow-up data is parsed as a wheel result and passed as a one-element list
                // so the award controller can open the next game with it.
                WheelBlockResultArgs ResaultForOpen = MainGameHostEx.MonoRef.ParseWheelResultData(m_NextSGData);
                List<WheelBlockResultArgs> ReBetArgs = new List<WheelBlockResultArgs>
                {
                    ResaultForOpen
                };
                MainGameHostEx.MonoRef.GetAwardController.Init(0, 0, WinType.NoWin, ReBetArgs, NextSGArgs);
            }
            m_JackpotPoolCtrl.AllPoolCounter();

            StopBGM();

            // A short path whose round never faded in (the reels still show) has nothing to fade
            // out; a recovered or faded-in one hid the reels, so its board fades out as well.
            if (!m_JustShowAwardBoard || !m_WheelRoot.activeSelf)
            {
                HideBackgroundWithFade();
            }
            else
            {
                // The reels are already visible here, so the round ends without touching the
                // board.
                FinishSpecialGame();
            }            
        }
        
        /// <summary>
        /// Only index and value are cleared; m_TotalAward, m_ResultAry and m_NextSGData keep their
        /// values until the next END or recovery message overwrites them.
        /// </summary>
        private void ResetProperties()
        {
            MainGameHostEx.MonoRef.GetAwardController.Reset();
            m_AwardIndex = -1;
            m_AwardValue = 0;
        }
        #endregion

        #region Background Stuffs
        /// <summary>
        /// Leaves the board and reels as they are and only makes the background nearly transparent
        /// and the frame lines visible.
        /// </summary>
        private void HideBackground()
        {
            Color BGColor = m_BoardBackground.color;
            BGColor.a = 0.01f;
            m_BoardBackground.color = BGColor;

            m_WheelFrameLineGroup.gameObject.SetActive(true);
        }
        /// <summary>
        /// Instant form of the fade-in, used by Recovery: same end state (reels hidden, old symbols
        /// cleared, board shown), but no opening animation and no FinishEnterGameOpening call.
        /// </summary>
        private void ShowBackground()
        {
            Color BGColor = m_BoardBackground.color;
            BGColor.a = 1.0f;
            m_BoardBackground.color = BGColor;
            
            m_WheelFrameLineGroup.gameObject.SetActive(false);
            m_WheelRoot.SetActive(false);
            m_SymbolShowCtrl.ClearAllPrefab();
            m_JackpotGame.ShowBoard();
        }

        /// <summary>
        /// Waits for the opening animation's callback, then fades background and board alpha from 0
        /// to 1 over one second and calls FinishEnterGameOpening on completion.
        /// </summary>
        public void ShowBackgroundWithFade()
        {
            // Captured by the lambda, one flag per call, so the reels are hidden only once however
            // many updates pass the threshold.
            bool IsSetting = false;
            m_SymbolShowCtrl.ClearAllPrefab();

            PlayTransitionAudio();
            m_Opening.Show(() =>
            {
                m_JackpotGame.ShowBoard();
                DOVirtual.Float(0, 1, 1, (float Alpha) =>
                {
                    m_BoardBackground.color = new Color(1, 1, 1, Alpha);
                    m_JackpotGame.JPMainAlphaCtrl.alpha = Alpha;

                    // The reels are switched off once the board is more than half opaque, so the
                    // swap happens behind it.
                    if (Alpha > 0.5f && !IsSetting)
                    {
                        IsSetting = true;
                        m_WheelFrameLineGroup.gameObject.SetActive(false);
                        m_WheelRoot.SetActive(false);
                    }
                }).OnComplete(FinishEnterGameOpening)
                .SetId(c_JPAlphaTweenKey);
            });
        }
        /// <summary>
        /// Fades from 1 to 0.01 over half a second, then hides the board, resets its icons and
        /// finishes the special game.
        /// </summary>
        private void HideBackgroundWithFade()
        {
            bool IsSetting = false;
            m_Opening.Hide();
            DOVirtual.Float(1, 0.01f, 0.5f, (float Alpha) =>
            {
                m_BoardBackground.color = new Color(1, 1, 1, Alpha);
                m_JackpotGame.JPMainAlphaCtrl.alpha = Alpha;

                // RevertMG runs on the first update that still reports alpha above 0.75, so the
                // reels return behind the fading board.
                if (Alpha > 0.75f && !IsSetting)
                {
                    IsSetting = true;
                    RevertMG();
                }
            }).OnComplete(()=> {
                m_JackpotGame.HideBoard();
                m_JackpotGame.ResetIcons();
                // If no update ever reported alpha above 0.75, the reels are restored here
                // instead, so RevertMG runs exactly once per fade.
                if (!IsSetting) RevertMG();
                FinishSpecialGame();
            }).SetId(c_JPAlphaTweenKey);   
        }
        /// <summary>
        /// Reactivates frame lines and reels and reverts the opening's bats.
        /// </summary>
        private void RevertMG()
        {
            m_WheelFrameLineGroup.gameObject.SetActive(true);
            m_WheelRoot.SetActive(true);

            // The showing symbols are recreated only when the ball's value is 0; otherwise the
            // reels come back as they were.
            if (m_JackpotBall.GetNowValue == 0)
            {
                m_SymbolShowCtrl.CreateAllShowingSymbolsOffclipping();
            }

            m_Opening.Reset();
        }
        #endregion

        #region Receive Data
        /// <summary>
        /// PROCESS and END share RecieveProcess, which reads m_Status to tell them apart; any other
        /// state is stored but triggers nothing.
        /// </summary>
        public override void GetRequest(JSON JsonData)
        {
            // Must be set before dispatch, because RecieveProcess checks it for END.
            m_Status = (SpecialGameState)JsonData.ToInt("sg_state");
            switch (m_Status)
            {
                case SpecialGameState.INIT:
                    RecieveInit(JsonData);
                    break;
                case SpecialGameState.PROCESS:
                    RecieveProcess(JsonData);
                    break;
                case SpecialGameState.END:
                    RecieveProcess(JsonData);
                    break;
            }
        }

        /// <summary>
        /// Starts the fade-in and sets the ball value from key "7" of sg_map.
        /// </summary>
        private void RecieveInit(JSON JsonData)
        {
            ShowBackgroundWithFade();

            JSON sg_map = JsonData.ToJSON("sg_map");            
            m_JackpotBall.SetTextValue(sg_map.ToInt("7"));
        }
        private void RecieveRecovery(JSON JsonData)
        {
            JSON sg_map = JsonData.ToJSON("sg_map");
            m_JackpotBall.SetTextValue(sg_map.ToInt("7"));

            m_ResultAry = null;
            // Key "3" may be absent, in which case the board's Recovery receives null.
            if (sg_map.fields.ContainsKey("3"))
            {
                m_ResultAry = sg_map.ToArray<int>("3");
            }
            m_JackpotGame.Recovery(m_ResultAry);
        }
        private void RecieveProcess(JSON JsonData)
        {
            JSON sg_map = JsonData.ToJSON("sg_map");
            // Cleared on every message so a previous round's short path does not carry over.
            m_JustShowAwardBoard = false;
            m_AwardIndex = sg_map.ToInt("2");

            if (sg_map.fields.ContainsKey("1"))
            {
                int ClckIndex = sg_map.ToInt("1");
                // The third argument is true only for END, marking this pick as the last one.
                m_JackpotGame.ItemResult(ClckIndex, m_AwardIndex, m_Status == SpecialGameState.END);
            }
            else
            {
                // A message without a clicked index takes the short path: no pick animation runs.
                m_JustShowAwardBoard = true;
            }

            if (m_Status == SpecialGameState.END)
            {
                m_AwardValue = JsonData.ToDouble("this_win_amount");
                m_TotalAward = JsonData.ToDouble("total_win_amount");

                m_ResultAry = null;
                if (sg_map.fields.ContainsKey("5"))
                {
                    m_ResultAry = sg_map.ToArray<int>("5");
                }

                if (sg_map.fields.ContainsKey("7"))
                {
                    m_JackpotBall.SetTextValue(sg_map.ToInt("7"));
                }
                if (sg_map.fields.ContainsKey("10"))
                {
                    m_NextSGData = sg_map.ToJSON("10");
                }
                else
                {
                    m_NextSGData = null;
                }
                // Called on both paths. On the normal path PlayerGetJackpotAward follows later
                // from OnShowWinPrizeComplete; the short path calls it right away because that
                // animation never runs.
                m_JackpotPoolCtrl.PlayerGetJackpotAwardButNeedKeepCount(m_AwardIndex, m_AwardValue);

                if (m_JustShowAwardBoard)
                {
                    m_JackpotPoolCtrl.PlayerGetJackpotAward(m_AwardIndex, m_AwardValue);
                    // The third argument makes the half-second delay ignore Time.timeScale.
                    DOVirtual.DelayedCall(0.5f, ShowAwardBoard, true)
                     .SetId(c_JPDelayProcessTweenKey);

                    // The short path calls this itself; on the fade path the fade's OnComplete
                    // does.
                    FinishEnterGameOpening();
                }
            }
        }
        #endregion

        #region Eevent Callback
        private void OnClickItem(int ItemIndex)
        {
            ChooseItem(ItemIndex);
        }
        /// <summary>
        /// Credits the pool once the win-prize animation ends, then reveals the dark items a second
        /// later; OnShowDarkItemsConplete adds another second before the panel, so the
        /// pick-to-panel chain has two one-second gaps.
        /// </summary>
        private void OnShowWinPrizeComplete()
        {
            m_JackpotPoolCtrl.PlayerGetJackpotAward(m_AwardIndex, m_AwardValue);
            DOVirtual.DelayedCall(1, ShowDarkItems, true)
                .SetId(c_JPDelayProcessTweenKey);
        }
        private void OnShowDarkItemsConplete()
        {
            DOVirtual.DelayedCall(1, ShowAwardBoard, true)
                .SetId(c_JPDelayProcessTweenKey);
        }
        /// <summary>
        /// Runs when the panel's exit finishes: clears the award controller, shows the total win,
        /// and reports the award as shown, which leads to DoAfterShowAward.
        /// </summary>
        private void OnAwardBoardHidding()
        {
            MainGameHostEx.MonoRef.GetAwardController.Reset();
            SlotGDK.Instance.Event_ShowWinAnim(m_TotalAward, 0.5f);//invoke WinText action to show text
            FinishedToShowAward();
        }
        #endregion

        #region Sound Stuffs
        /// <summary>
        /// 播放小遊戲BGM
        /// </summary>
        private void PlayBGM()
        {
            // Subscribing only inside the null guard keeps the bingo handlers attached once per
            // start; the main game's music is paused with 0.5 passed through.
            if(m_Music == null)
            {
                m_IsMusicLower = false;
                m_Music = SlotAudioManager.Instance.PlayLoop("77_jp_bgm");
                AwardControllerEx.s_StartShowBingoEvent += TweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm += TweenBGMLower;

                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
        }
        /// <summary>
        /// Handlers are removed at once, but m_Music stays set until the 0.25-second fade to 0.01
        /// ends, so a PlayBGM call during the fade does not start a second loop.
        /// </summary>
        private void StopBGM()
        {
            AwardControllerEx.s_StartShowBingoEvent -= TweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= TweenBGMLower;

            if (m_Music != null && SlotAudioManager.Instance != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.01f, 0.25f, () => 
                {
                    SlotAudioManager.Instance.Stop(m_Music);
                    m_Music = null;
                });
            }
        }

        /// <summary>
        /// Drops the volume to 0.2 at once and marks it lowered so TweenBGMHigher can restore it.
        /// </summary>
        private void SetBGMLower()
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                m_Music.volume = 0.2f;
            }
        }
        /// <summary>
        /// Glides the volume to 0.1 over half a second and marks it lowered.
        /// </summary>
        private void TweenBGMLower()
        {
            if(m_Music != null)
            {
                m_IsMusicLower = true;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.1f, 0.5f);
            }
        }
        /// <summary>
        /// Restores full volume only if a lowering call set the flag, so it does nothing otherwise.
        /// </summary>
        private void TweenBGMHigher()
        {
            if(m_IsMusicLower)
            {
                m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1, 0.25f);
            }
        }

        /// <summary>
        /// 播放進入JP小遊戲音效
        /// </summary>
        private void PlayTransitionAudio()
        {
            SlotAudioManager.Instance.PlayOnce("77_jp_change");
        }
        /// <summary>
        /// 播放露背景圖音效
        /// </summary>
        private void PlayShowDarkItemsAudio()
        {
            SlotAudioManager.Instance.PlayOnce("77_jp_open");
        }       
        #endregion
    }
}
