/*
 * Runs a free-spin bonus round on one wheel block. The opening shows a start board and sends the
 * chosen ball index with the fever command. The INIT reply and the board's selection animation can
 * arrive in either order; once both have, a dragon intro plays, the background fades in and
 * looping music starts. Each spin goes DoProcess, WheelSpin, then the reply in
 * GetRequest/RecieveProcess, which hands the result to the wheel and award controllers; after the
 * wheel stops, wild multiplier overlays animate before the award. DoAfterShowAward then shows a
 * retrigger board, finishes the step, or on END shows the win board, whose button calls
 * SpecialGameEnd.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G77_FreeGame : SpecialGameBase
    {
        [Header("Background")]
        [SerializeField]
        private Image m_Background;
        [SerializeField]
        private CanvasGroup m_WheelBGGroup;

        [Header("Objects")]
        [SerializeField]
        private SpineEventCtrl m_DragonSpineCtrl;
        [SerializeField]
        private GameObject m_WinBoard;
        [SerializeField]
        private Text m_WinText;

        [Header("Controller")]
        [SerializeField]
        private WheelsBlockManagerEx m_WheelManager;
        [SerializeField]
        private AwardControllerEx m_AwardCtrl;
        [SerializeField]
        private UGUI_InGameJackpotWinnerList m_InGameJPList;
        [SerializeField]
        private G77_SymbolShowCtrl m_SymbolShowCtrl;
        [SerializeField]
        private G77_GoldReelsCtrl m_GoldReelsCtrl;
        [SerializeField]
        private G77_FGStartBoard m_StartBoard;
        [SerializeField]
        private G77_FreeGameRetriggerBoard m_RetriggerBoard;

        /// <summary>
        /// Set from "sg_state" in GetRequest, or to RECOVERY in Recovery; DoAfterShowAward checks
        /// it for END to choose the win-board path.
        /// </summary>
        private SlotGameEx.SpecialGameState m_Status;

        /// <summary>
        /// Read from sg_map keys "0" and "1" on every reply; SetFreeGameBar turns the pair into the
        /// ordinal spin shown on the bar.
        /// </summary>
        private int m_CurrentSpinTimes;
        private int m_TotalSpinTimes;
        /// <summary>
        /// Reset to 0 on opening and recovery and read from key "7"; a positive value at the end
        /// makes ExitToJackpotGame queue special game 1.
        /// </summary>
        private int m_JackpotGameCount;
        /// <summary>
        /// Read from key "6" on each spin; when positive, DoAfterShowAward shows the retrigger
        /// board with this count instead of finishing directly.
        /// </summary>
        private int m_RetriggerTimes;


        /// <summary>
        /// Counts the wild overlays started this spin, and each overlay gets the running count as
        /// its WildIndex. OnWildIntoFinished uses the count to spot the last overlay, and
        /// RevertWheelSymbol uses a nonzero count to know that symbols were hidden.
        /// </summary>
        private int m_LastestShowWildIndex;

        /// <summary>
        /// sg_map kept from the END reply; SpecialGameEnd rebuilds the normal wheel from its key
        /// "3".
        /// </summary>
        private JSON m_EndJsonData;

        private SlotGameEx.WinType m_WinType;
        private double m_WinValue;

        /// <summary>
        /// Both flags must be true before the dragon plays, whichever arrives first;
        /// SendChooseBallItem clears both before sending the choice.
        /// </summary>
        private bool m_IsStartBoardSelectAnimComplete;
        private bool m_IsRecieveInitComplete;

        /// <summary>
        /// One short[] per reel index, holding the multipliers for rows 1 to 3; filled from key "8"
        /// and cleared after the symbols are restored.
        /// </summary>
        private DynamicList<short[]> m_WildMultipleList = new DynamicList<short[]>();

        private Coroutine m_ShowWildCoroutine = null;

        private const float c_DragonPlayDelayTime = 3.5f;

        //Key
        private const string c_ProcessDelayKey = "G77FG_ProcessDelayTweenKey";
        private const string c_BGAlphaTweenKey = "G77FG_BGAlphaTweenKey";

        private WaitForSeconds m_WaitForDelayShowWildTime = new WaitForSeconds(1f);
        private WaitForEndOfFrame m_WaitForDelayShowInto = new WaitForEndOfFrame();
        /// <summary>
        /// Overlays sit here, far off screen, for the first frame of their intro animation and are
        /// then moved back to their real position.
        /// </summary>
        private Vector3 m_FakePos = new Vector3(10000f, 0f, 0f);

        private AudioSource m_Music = null;
        private AudioSource m_EndAudio = null;
        private bool m_IsMusicLower = false;


        private void Awake()
        {
            //Set Default
            Init();
        }

        /// <summary>
        /// The wheel and quick-stop handlers are normally removed in WheelAllStopped; they are
        /// removed here too for destruction mid-spin, since removing an absent delegate with -=
        /// does nothing.
        /// </summary>
        private void OnDestroy()
        {
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;

            m_WheelManager.Event_Finished -= OnWheelAllFinished;
            m_StartBoard.Event_ClickStartItem -= OnStartBoardClicked;
            m_StartBoard.Event_BallSelectAnimComplete -= OnStartBoardSelectComplete;
            m_DragonSpineCtrl.Event_OnEvent -= OnDragonEvent;
            m_RetriggerBoard.Event_ExitComplete -= OnRetriggerBoardExit;
            SlotGDK.Instance.Event_ClickStop -= OnQuickStop;
            //Kill Tween
            DOTween.Kill(c_BGAlphaTweenKey);
            // Killing by id cancels pending delayed calls (win board, dragon end, delayed finish)
            // so they cannot run after destruction.
            DOTween.Kill(c_ProcessDelayKey);

            if (m_ShowWildCoroutine != null)
            {
                StopCoroutine(m_ShowWildCoroutine);
            }
        }

        public void Init()
        {
            m_DragonSpineCtrl.gameObject.SetActive(false);
            // Both background layers start nearly transparent; ShowBackground or
            // ShowBackgroundWithTween raise them to full.
            m_WheelBGGroup.alpha = 0.01f;
            m_Background.CrossFadeAlpha(0.01f, 0f, false);
            m_WinBoard.SetActive(false);
            m_StartBoard.Init();
            m_RetriggerBoard.Init();

            m_StartBoard.Event_ClickStartItem += OnStartBoardClicked;
            m_StartBoard.Event_BallSelectAnimComplete += OnStartBoardSelectComplete;
            m_RetriggerBoard.Event_ExitComplete += OnRetriggerBoardExit;
            m_DragonSpineCtrl.Event_OnEvent += OnDragonEvent;
        }

        /// <summary>
        /// Only shows the start board. The flow continues in OnStartBoardClicked and
        /// OnStartBoardSelectComplete, which meet, together with RecieveInit, in
        /// CheckNextPlayDragonShow.
        /// </summary>
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            IsExecuting = true;
            m_JackpotGameCount = 0;

            m_StartBoard.ShowBoard();
        }

        /// <summary>
        /// Skips the start board and dragon: it parses state, shows the background at once, hides
        /// the jackpot list and starts music before finishing.
        /// </summary>
        public override void Recovery(JSON JsonData)
        {
            IsExecuting = true;
            m_JackpotGameCount = 0;
            m_Status = SlotGameEx.SpecialGameState.RECOVERY;
            RecieveRecovery(JsonData);

            ShowBackground();
            m_InGameJPList.HideList();
            PlayBGM();
            FinishRecovery();
        }

        public override void DoProcess()
        {
            // The start board is also hidden by the dragon's spine event; this covers a board
            // still showing at the first spin.
            if (m_StartBoard.CheckIsShowing())
            {
                HideStartBoard();
            }

            m_AwardCtrl.Reset();
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
            WheelSpin();

            // The wheel is already spinning when the command goes out; it learns where to stop
            // when RecieveProcess calls SpinRequest.
            SendFeverCommand();
        }

        /// <summary>
        /// At END the win board appears after 1 s; otherwise a retrigger board takes priority, a
        /// no-win spin finishes after 0.5 s and a winning spin finishes at once.
        /// </summary>
        public override void DoAfterShowAward()
        {
            m_AwardCtrl.Reset();

            if (m_Status == SlotGameEx.SpecialGameState.END)
            {
                DOVirtual.DelayedCall(1f, ShowWinBoard).SetId(c_ProcessDelayKey);
            }
            else
            {
                // Brings back music lowered by the bingo events; TweenBGMHigher only acts if the
                // music was lowered.
                TweenBGMHigher(0.5f);
                if (m_RetriggerTimes > 0)
                {
                    ShowRetriggerBoard();
                }
                else if (m_WinType == SlotGameEx.WinType.NoWin)
                {
                    DOVirtual.DelayedCall(0.5f, FinishedDoAfterProcess).SetId(c_ProcessDelayKey);
                }
                else
                {
                    FinishedDoAfterProcess();
                }
            }
        }

        private void ShowBackground()
        {
            m_Background.CrossFadeAlpha(1f, 0.01f, false);
            m_WheelBGGroup.alpha = 1;
        }

        private void ShowBackgroundWithTween()
        {
            m_Background.CrossFadeAlpha(1f, 0.5f, false);
            DOVirtual.Float(0.001f, 1f, 0.5f, (ratio) =>
            {
                m_WheelBGGroup.alpha = ratio;
            }).SetId(c_BGAlphaTweenKey);
        }

        private void HideBackground()
        {
            m_Background.CrossFadeAlpha(0.001f, 0.3f, false);
            DOVirtual.Float(1f, 0.001f, 0.3f, (ratio) =>
            {
                m_WheelBGGroup.alpha = ratio;
            }).SetId(c_BGAlphaTweenKey);
            m_DragonSpineCtrl.gameObject.SetActive(false);
        }

        /// <summary>
        /// Called from both readiness handlers so the dragon plays once, when the second of the two
        /// flags becomes true.
        /// </summary>
        private void CheckNextPlayDragonShow()
        {
            if (m_IsStartBoardSelectAnimComplete && m_IsRecieveInitComplete)
            {
                PlayDragon();
            }
        }

        private void PlayDragon()
        {
            m_DragonSpineCtrl.gameObject.SetActive(true);
            ShowBackgroundWithTween();

            PlayDragonFlyAudio();

            // After 3.5 s the dragon is hidden, the opening is reported finished and the music
            // starts; PlayBGM ignores the call if music is already playing.
            DOVirtual.DelayedCall(c_DragonPlayDelayTime, () =>
            {
                m_DragonSpineCtrl.gameObject.SetActive(false);
                FinishEnterGameOpening();
                PlayBGM();
            }).SetId(c_ProcessDelayKey);
        }

        private void ShowRetriggerBoard()
        {
            m_RetriggerBoard.ShowBoard(m_RetriggerTimes);
            PlayRetriggerAudio();
        }

        private void HideStartBoard()
        {
            m_StartBoard.HideBoard();
        }

        /// <summary>
        /// Formats the total win with N0 in the current culture; e.g. 12345.6 becomes "12,346"
        /// under en-US. It also removes the wild overlays and restores the wheel symbols.
        /// </summary>
        private void ShowWinBoard()
        {
            m_WinBoard.SetActive(true);
            m_WinText.text = m_WinValue.ToString("N0");

            PlayFreeGameEndAudio();

            m_SymbolShowCtrl.ClearWildCtrl();
            RevertWheelSymbol();
        }

        public override void GetRequest(JSON JsonData)
        {
            // INIT goes to RecieveInit; PROCESS and END share RecieveProcess; any other state is
            // ignored.
            m_Status = (SlotGameEx.SpecialGameState)JsonData.ToInt("sg_state");

            switch (m_Status)
            {
                case SlotGameEx.SpecialGameState.INIT:
                    RecieveInit(JsonData);
                    break;
                case SlotGameEx.SpecialGameState.PROCESS:
                    RecieveProcess(JsonData);
                    break;
                case SlotGameEx.SpecialGameState.END:
                    RecieveProcess(JsonData);
                    break;
            }
        }

        private void RecieveInit(JSON jsonData)
        {
            JSON sgJsonData = jsonData.ToJSON("sg_map");

            ParseSpinTimes(sgJsonData);
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);

            // Key "3" holds one short array per reel, set as the wheel's displayed strip before
            // the first spin.
            List<short[]> wheelResultAry = ParseFakeWheelData(sgJsonData);

            m_WheelManager.GetWheelBlock(0).SetWheelData(wheelResultAry);

            // Raises the second readiness flag; the dragon waits for the board animation too.
            m_IsRecieveInitComplete = true;
            CheckNextPlayDragonShow();
        }

        private void RecieveRecovery(JSON JsonData)
        {
            JSON sgJsonData = JsonData.ToJSON("sg_map");

            ParseSpinTimes(sgJsonData);

            // Unlike RecieveProcess, recovery always reads key "7".
            m_JackpotGameCount = sgJsonData.ToInt("7");

            List<short[]> wheelResultAry = ParseFakeWheelData(sgJsonData);

            m_WheelManager.GetWheelBlock(0).SetWheelData(wheelResultAry);
        }

        private void RecieveProcess(JSON JsonData)
        {
            JSON sgJsonData = JsonData.ToJSON("sg_map");

            ParseSpinTimes(sgJsonData);

            SlotGameEx.WheelBlockResultArgs currentResult = MainGameHostEx.MonoRef.ParseWheelResultData(sgJsonData.ToJSON("2"));
            // Also passes IsNeedAlarm and IsClickStartButtonToEnterGame to the special game agent
            // when the count is positive.
            m_RetriggerTimes = sgJsonData.ToInt("6");

            if (m_RetriggerTimes > 0)
            {
                MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRetrigger(IsNeedAlarm, IsClickStartButtonToEnterGame);
            }

            if (sgJsonData.fields.ContainsKey("7")) //When is last spin, it will recieve this data
            {
                m_JackpotGameCount = sgJsonData.ToInt("7");
            }

            // Cleared on every reply so one spin's multipliers never carry into the next; a reply
            // without key "8" leaves the list empty and the award shows straight away.
            m_WildMultipleList.Clear();
            if (sgJsonData.fields.ContainsKey("8"))
            {
                JSON wildMutiplesJson = sgJsonData.ToJSON("8");

                // Entries are read under the strings "0" to count-1, so list position i matches
                // reel i in DoShowWild and RevertWheelSymbol.
                for (int i = 0, count = wildMutiplesJson.fields.Count; i < count; i++)
                {
                    short[] mutipleAry = wildMutiplesJson.ToArray<short>(i.ToString());

                    m_WildMultipleList.Add(mutipleAry);
                }
            }

            // Key "5" is passed together with this spin's symbol result to the gold reel
            // controller.
            m_GoldReelsCtrl.ParseGoleReel(sgJsonData.ToArray<short>("5"), currentResult.ResultAry);

            // this_win_amount is the win of this spin; total_win_amount is the running total shown
            // on the win board.
            double decAmount = JsonData.ToDouble("this_win_amount");
            m_WinValue = JsonData.ToDouble("total_win_amount");
            m_WinType = (SlotGameEx.WinType)JsonData.ToInt("win_type");

            List<SlotGameEx.WheelBlockResultArgs> ResultAry = new List<SlotGameEx.WheelBlockResultArgs>();
            ResultAry.Add(currentResult);

            m_AwardCtrl.Init(decAmount, m_WinValue, m_WinType, ResultAry);

            if (m_Status == SlotGameEx.SpecialGameState.END)
            {
                // Only the END reply is kept, because SpecialGameEnd needs its key "3" to put the
                // normal wheel back.
                m_EndJsonData = sgJsonData;
            }

            // Hands the result to the wheel manager, which stops the wheel on it.
            m_WheelManager.SpinRequest(ResultAry);
        }

        private void ParseSpinTimes(JSON SgJsonData)
        {
            m_CurrentSpinTimes = SgJsonData.ToInt("0");
            m_TotalSpinTimes = SgJsonData.ToInt("1");
        }

        /// <summary>
        /// Reads keys "0" to count-1 of key "3" in order, skipping absent keys, and returns the
        /// arrays in key order.
        /// </summary>
        private List<short[]> ParseFakeWheelData(JSON SgJsonData)
        {
            JSON fakeWheelJson = SgJsonData.ToJSON("3");
            List<short[]> returnResult = new List<short[]>();

            for (int i = 0, count = fakeWheelJson.fields.Count; i < count; i++)
            {
                string keyString = string.Empty + i;

                if (fakeWheelJson.fields.ContainsKey(keyString))
                {
                    short[] returnAry = fakeWheelJson.ToArray<short>(keyString);
                    returnResult.Add(returnAry);
                }
            }

            return returnResult;
        }

        private void WheelSpin()
        {
            // Clears the previous spin's overlays before spinning. At this point the list still
            // holds the previous multipliers, because DoProcess sends the command only after this
            // call.
            m_SymbolShowCtrl.ClearWildCtrl();
            RevertWheelSymbol();

            // Subscribed per spin and removed in WheelAllStopped, so each spin has exactly one
            // finish and one quick-stop handler.
            m_WheelManager.Event_Finished += OnWheelAllFinished;
            SlotGDK.Instance.Event_ClickStop += OnQuickStop;

            m_WheelManager.Spin();
        }

        private void WheelAllStopped()
        {
            m_WheelManager.Event_Finished -= OnWheelAllFinished;
            SlotGDK.Instance.Event_ClickStop -= OnQuickStop;

            CheckWildMultiple();
        }

        private void CheckWildMultiple()
        {
            int showWildCount = m_WildMultipleList.Count;

            // With no multipliers the award shows at once; otherwise FinishedToShowAward is called
            // by OnWildIntoFinished for the last overlay.
            if (showWildCount > 0)
            {
                m_ShowWildCoroutine = StartCoroutine(DoShowWild(showWildCount));
            }
            else
            {
                FinishedToShowAward();
            }
        }

        /// <summary>
        /// Start call back of Fever Command
        /// </summary>
        private void SendChooseBallItem(int BallIndex)
        {
            m_IsStartBoardSelectAnimComplete = false;
            m_IsRecieveInitComplete = false;

            JSON sgJSON = new JSON();
            sgJSON["4"] = BallIndex;

            SendFeverCommand(sgJSON);
        }

        protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes)
        {
            // CurrentTimes counts down, so the bar shows the ordinal spin: with a total of 10,
            // current 10 shows 1 and current 1 shows 10.
            int currentFreeSpinTime = TotalTimes - CurrentTimes + 1;

            base.SetFreeGameBar(currentFreeSpinTime, TotalTimes);
        }

        /// <summary>
        /// For each reel, three positive rows give one full-reel wild at row 2 carrying
        /// multiAry[0]. Otherwise each positive row gets its own overlay. Each overlay is followed
        /// by a 1 s pause.
        /// </summary>
        private IEnumerator DoShowWild(int ListCount)
        {
            m_LastestShowWildIndex = 0;
            UGUI_WheelBlockControllerEx wheelCtrl = m_WheelManager.GetWheelBlock(0) as UGUI_WheelBlockControllerEx;
            G77_WildSymCtrl ctrl = null;

            for (int i = 0; i < ListCount; i++)
            {
                short[] multiAry = m_WildMultipleList[i];

                // Requires each array to have at least three entries, indexed as rows 1 to 3.
                if (multiAry[0] > 0 && multiAry[1] > 0 && multiAry[2] > 0)
                {
                    ctrl = m_SymbolShowCtrl.AddWildChild(i, 2, multiAry[0], true);
                    Vector3 nowPos = ctrl.transform.localPosition;
                    ctrl.transform.localPosition = m_FakePos;
                    ctrl.Event_PlayIntoFinished = OnWildIntoFinished;
                    // Incremented before assignment, so the first overlay gets 1 and the last gets
                    // the final count.
                    m_LastestShowWildIndex++;
                    ctrl.WildIndex = m_LastestShowWildIndex;
                    ctrl.PlayInto();
                    // Waits one end-of-frame with the overlay parked off screen, then restores its
                    // position.
                    yield return m_WaitForDelayShowInto;
                    ctrl.transform.localPosition = nowPos;
                    PlayWildMultipleAudio();
                    //隱藏隱藏Symbol
                    m_SymbolShowCtrl.HideSymbol(i, 2);
                    m_SymbolShowCtrl.HideSymbol(i, 1);
                    m_SymbolShowCtrl.HideSymbol(i, 3);
                    // Rows 1 and 3 are disabled on the wheel too; RevertWheelSymbol enables them
                    // again.
                    wheelCtrl.GetSymbolByIndex(i, 1).SetEnable(false);
                    wheelCtrl.GetSymbolByIndex(i, 3).SetEnable(false);

                    yield return m_WaitForDelayShowWildTime;
                }
                else if (multiAry[0] > 0 || multiAry[1] > 0 || multiAry[2] > 0)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        if (multiAry[j] > 0)
                        {
                            ctrl = m_SymbolShowCtrl.AddWildChild(i, j + 1, multiAry[j], false);
                            Vector3 nowPos = ctrl.transform.localPosition;
                            ctrl.transform.localPosition = m_FakePos;
                            ctrl.Event_PlayIntoFinished = OnWildIntoFinished;
                            m_LastestShowWildIndex++;
                            ctrl.WildIndex = m_LastestShowWildIndex;
                            ctrl.PlayInto();

                            yield return m_WaitForDelayShowInto;
                            ctrl.transform.localPosition = nowPos;

                            PlayWildSingleAudio();

                            m_SymbolShowCtrl.HideSymbol(i, j + 1);
                            yield return m_WaitForDelayShowWildTime;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only when overlays were shown, each symbol whose multiplier is positive is enabled and
        /// shown again. Then the count and the list are reset.
        /// </summary>
        private void RevertWheelSymbol()
        {
            if (m_LastestShowWildIndex > 0)
            {
                UGUI_WheelBlockControllerEx wheelCtrl = m_WheelManager.GetWheelBlock(0) as UGUI_WheelBlockControllerEx;

                for (int i = 0, count = m_WildMultipleList.Count; i < count; i++)
                {
                    short[] multiAry = m_WildMultipleList[i];

                    for (int j = 0; j < 3; j++)
                    {
                        if (multiAry[j] > 0)
                        {
                            UGUI_SymbolEx symbolCtrl = wheelCtrl.GetSymbolByIndex(i, j + 1);
                            symbolCtrl.SetEnable(true);
                            symbolCtrl.Show();
                        }
                    }
                }
            }

            m_LastestShowWildIndex = 0;
            m_WildMultipleList.Clear();
        }

        private void SpecialGameEnd()
        { 
            // Order matters: the wheel is restored from END data before the jackpot game is queued
            // and the special game finishes.
            m_WheelManager.Event_Finished -= OnWheelAllFinished;
            HideBackground();
            List<short[]> backToNormalWheelData = ParseFakeWheelData(m_EndJsonData);
            m_WheelManager.GetWheelBlock(0).SetWheelData(backToNormalWheelData);

            ExitToJackpotGame();

            StopBGM();

            FinishSpecialGame();
        }

        /// <summary>
        /// With a positive count, it builds an INIT request for special game 1 with empty data. It
        /// asks the agent to return to the main game to show the award, and starts the main award
        /// controller with a zero, no-win result.
        /// </summary>
        private void ExitToJackpotGame()
        {
            if (m_JackpotGameCount > 0)
            {
                SlotGameEx.GameStatusArgs jackpotGame = new SlotGameEx.GameStatusArgs();
                jackpotGame.SpecialGameID = 1;
                jackpotGame.SGState = SlotGameEx.SpecialGameState.INIT;
                jackpotGame.SpecialGameJsonData = new JSON();

                MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRequest(jackpotGame);
                MainGameHostEx.MonoRef.GetSpecialGameAgent.SetNeedBackToMGToShowAward();
                MainGameHostEx.MonoRef.GetAwardController.Init(0, 0, SlotGameEx.WinType.NoWin, null, jackpotGame);                
            }
        }

        //Event
        private void OnStartBoardClicked(int BallIndex)
        {
            SendChooseBallItem(BallIndex);
        }

        private void OnStartBoardSelectComplete()
        {
            m_IsStartBoardSelectAnimComplete = true;

            CheckNextPlayDragonShow();
        }

        private void OnRetriggerBoardExit()
        {
            FinishedDoAfterProcess();
        }

        private void OnDragonEvent(string EventName)
        {
            HideStartBoard();
        }

        private void OnWheelAllFinished()
        {
            WheelAllStopped();
        }

        private void OnQuickStop()
        {
            // Unsubscribes itself so repeated stop clicks call QuickStop only once per spin.
            SlotGDK.Instance.Event_ClickStop -= OnQuickStop;
            m_WheelManager.QuickStop();
        }

        private void OnWildIntoFinished(G77_WildSymCtrl WildCtrl)
        {
            // Clears the callback so each overlay reports once; only the overlay whose WildIndex
            // equals the latest count triggers the award.
            SlotGDK.Instance.Event_ClickStop -= OnQuickStop;
            WildCtrl.Event_PlayIntoFinished = null;

            if (m_LastestShowWildIndex == WildCtrl.WildIndex)
            {
                FinishedToShowAward();
            }
        }

        //Button Event
        public void OnYouWinBoardComplete()
        {
            // The activeSelf guard makes repeated clicks end the game only once.
            if (m_WinBoard.activeSelf)
            {
                m_WinBoard.SetActive(false);
                SpecialGameEnd();
            }
        }

        private void PlayBGM()
        {
            // The null check keeps one loop at a time; the bingo events lower it while awards
            // play, and the main game music is paused.
            if (m_Music == null)
            {
                m_IsMusicLower = false;
                m_Music = SlotAudioManager.Instance.PlayLoop("77_fg_bgm");
                AwardControllerEx.s_StartShowBingoEvent += OnTweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm += OnTweenBGMLower;
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
        }

        private void StopBGM()
        {
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;
            if (SlotAudioManager.Instance != null)
            {
                if (m_Music != null)
                {
                    // Fades to 0.01 over 0.25 s, then stops and clears the handle so PlayBGM can
                    // start a new loop later.
                    SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.01f, 0.25f, () =>
                    {
                        SlotAudioManager.Instance.Stop(m_Music);
                        m_Music = null;
                    });
                }

                // Also stops the end jingle, so the call from SpecialGameEnd silences what
                // PlayFreeGameEndAudio started.
                StopFreeGameEndAudio();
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

        private void OnTweenBGMLower()
        {
            TweenBGMLower();
        }

        public void TweenBGMLower(float TweenTime = 0.5f)
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                // Sets the flag so TweenBGMHigher knows to restore full volume.
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0f, TweenTime);
            }
        }

        public void TweenBGMHigher(float TweenTime = 0.5f)
        {
            if (m_Music != null && m_IsMusicLower == true)
            {
                m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1, TweenTime);
            }
        }

        ///龍出現的時候
        private void PlayDragonFlyAudio()
        {
            SlotAudioManager.Instance.PlayOnce("77_fg_change", null, true);
        }

        private void PlayRetriggerAudio()
        {
            SlotAudioManager.Instance.PlayOnce("77_retrigger", null, true);
        }

        private void PlayFreeGameEndAudio()
        {
            StopBGM();
            // The handle is kept so StopFreeGameEndAudio can cut the jingle when the round ends.
            m_EndAudio = SlotAudioManager.Instance.PlayOnce("77_freegame_end", null, false);
        }

        private void StopFreeGameEndAudio()
        {
            SlotAudioManager.Instance.Stop(m_EndAudio);
            m_EndAudio = null;
        }

        private void PlayWildSingleAudio()
        {
            SlotAudioManager.Instance.PlayOnce("77_wild_multi", null, true);
        }

        private void PlayWildMultipleAudio()
        {
            SlotAudioManager.Instance.PlayOnce("77_wild_fire", null, true);
        }
    }
}
