/*
 * Runs a two-sided fight bonus round on top of the slot wheels. The player picks the left or right
 * fighter, or the countdown picks left. PreparePK starts the fight only after three signals have
 * arrived: the server INIT reply, the end of the choice frame animation and the wheels stopping.
 * Each PK round then runs as a coroutine: it sends an empty command, waits on G71_FightCtrl states
 * and pastes the returned change symbols onto the wheels. On the END state it shows the winning
 * symbols, hands bingo data to the award controller, fades out and finishes through the base
 * class.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
namespace QUAVATO
{
    /// <summary>
    /// Server data reaches this class through GetRequest, EnterSpecialGameOpening and Recovery.
    /// Wheel, fight and award events and NGUI callbacks drive it forward. The tween ids below let
    /// OnDestroy kill any tween or delayed call still pending.
    /// </summary>
    public class G71_FightGame : SpecialGameBase
    {
        #region Controllers & Objects & Checkers
        [Header("Controllers")]
        [SerializeField]
        private WheelBlockControllerEx m_WheelCtrl;
        [SerializeField]
        private G71_CtrlCenter m_CtrlCenter;
        [SerializeField]
        private G71_FightCtrl m_FightCtrl;
        [SerializeField]
        private PathologicalGames.SpawnPool m_SpawnSymPool;

        [Header("Objects")]
        [SerializeField]
        private UIWidget m_Background;
        [SerializeField]
        private UIWidget m_WheelBackground;
        [SerializeField]
        private UIWidget m_BlackMask;
        [SerializeField]
        private G71_SpecialSymbolCtrl m_RightChoice;
        [SerializeField]
        private G71_SpecialSymbolCtrl m_LeftChoice;
        [SerializeField]
        private GameObject m_VsRoot;
        [SerializeField]
        private NGUISpriteChange m_LeftWinTimesChanger;
        [SerializeField]
        private NGUISpriteChange m_RightWinTimesChanger;
        [SerializeField]
        private Animator m_SelectFrameAni;
        [SerializeField]
        private NGUISpriteChange m_SelectBoardSymbol;
        [SerializeField]
        private Animator m_ChoiceBoardAni;
        [SerializeField]
        private UILabel m_CountdownLabel;

        [SerializeField]
        private Spine.Unity.SkeletonAnimation[] m_SpineAry;
        #endregion
        #region Enum & Consts
        /// <summary>
        /// Widths that the black mask switches between: narrow while choosing, wide once the fight
        /// is prepared.
        /// </summary>
        private const int c_SmallBlackMaskWidth = 460;
        private const int c_BigBlackMaskWidth = 772;
        private const float c_BlackMaskAlpha = 0.6f;
        private const string c_DelayTweenKey = "G71FightGame_Delay";
        private const string c_TweenBlackMaskKey = "G71FightGame_TweenBlackMask";
        private const string c_WaitForAutoChooseKey = "G71FightGame_WaitForAutoChoose";
        private const string c_TweenBGAlphaKey = "G71FightGame_TweenBGAlphaKey";
        private const string c_TweenChooseBoardAlphaKey = "G71FightGame_TweenChooseBoardAlphaKey";
        /// <summary>
        /// A suffix is appended to this id: the running m_PKSymbolAniCount in CreateTargetSymbol,
        /// and 0 through 8 in OnDestroy.
        /// </summary>
        private const string c_PKSymbolMoveTweenKey = "G71FightGame_PKSymMoveKey_";
        private const string c_PKLoseDelayKey = "G71FightGame_PKLoseKey";
        #endregion
        #region Private Parameters
        /// <summary>
        /// Fighter symbol ids. Subtracting 20 gives the sprite or spine index, so ids 20, 21 and 22
        /// map to indexes 0, 1 and 2.
        /// </summary>
        private int m_LeftChoiceID = 20;
        private int m_RightChoiceID = 21;
        private float m_WaitChoiceTime = 10f;

        /// <summary>
        /// Last sg_state from GetRequest. DoPk and CheckFinishOrNextRound read it to tell the final
        /// round (END) from an ongoing one.
        /// </summary>
        private SlotGameEx.SpecialGameState m_Status;

        /// <summary>
        /// Side the selection frame is on: 0 is left, 1 is right. After a pick it is the player's
        /// side.
        /// </summary>
        private int m_NowShowChoiceIndex = 0;
        /// <summary>
        /// Blocks clicks and frame toggling. It is set true on entry and cleared only once the
        /// choice board reports it is showing.
        /// </summary>
        private bool m_IsChoosed = false;
        /// <summary>
        /// These three flags gate PreparePK. StartChoice clears all of them, and each handler sets
        /// its own flag and then calls PreparePK.
        /// </summary>
        private bool m_IsRecieveInit = false;
        private bool m_IsChoiceFrameDisapearComplete = false;
        private bool m_IsWheelsAllStopped = false;

        private int m_RoundIndex = 0;
        private int m_LeftWinTimes = 0;
        private int m_RightWinTimes = 0;

        private AudioSource m_Music;

        /// <summary>
        /// One short[] of symbol ids per key "0", "1", ... from ParseChangeSymbols. An id of 0 or
        /// less means that cell has no change.
        /// </summary>
        private List<short[]> m_NowChangeSymList;
        /// <summary>
        /// Spawned special symbols with their cells. CreateResultTargetSymbol reuses them and
        /// SetBingoSymbolShowList highlights them.
        /// </summary>
        private List<ShowSymbolData> m_NowShowSymList;

        private bool m_IsLeftWin;
        /// <summary>
        /// Pending symbol animations. Each spawn increments it and each Event_FinishedAnim callback
        /// decrements it, and m_WaitForAllWinSymAniComplete waits for it to reach zero.
        /// </summary>
        private int m_PKSymbolAniCount = 0;

        /// <summary>
        /// The "7" result map from the last PROCESS or END reply. It is parsed only at END to
        /// decide the final symbol show.
        /// </summary>
        private JSON m_PKSymsResultJsonData;

        /// <summary>
        /// Yield instructions are created once and reused by every coroutine run.
        /// </summary>
        private WaitForSeconds m_WaitForShowWinSymbols = new WaitForSeconds(0.25f);
        private WaitForSeconds m_WaitForDelayProcess = new WaitForSeconds(0.8f);
        private WaitUntil m_WaitUntilRoundShowFinished;
        private WaitUntil m_WaitUntilAttackEnd;
        private WaitUntil m_WaitUntilFightEndShowFinished;
        private WaitUntil m_WaitForAllWinSymAniComplete;
        private Coroutine m_PKCoroutine;
        private Coroutine m_ResultCoroutine;

        private static TweenCallback dim;
        #endregion
        #region Unity Events
        private void Awake()
        {
            Init();
        }

        private void OnDestroy()
        {
            // Kills every pending tween by id and stops both coroutines, so no callback touches
            // this object after it is destroyed.
            DOTween.Kill(c_TweenBlackMaskKey);
            DOTween.Kill(c_DelayTweenKey);
            DOTween.Kill(c_WaitForAutoChooseKey);
            DOTween.Kill(c_TweenBGAlphaKey);
            DOTween.Kill(c_TweenChooseBoardAlphaKey);
            DOTween.Kill(c_PKLoseDelayKey);
            // Kills the per-symbol move tweens with suffixes 0 through 8.
            for (int i = 0; i < 9; i++)
            {
                DOTween.Kill(c_PKSymbolMoveTweenKey + i);
            }
            if (m_PKCoroutine != null) { StopCoroutine(m_PKCoroutine); }
            if (m_ResultCoroutine != null) { StopCoroutine(m_ResultCoroutine); }

            // Removes the handlers added in Init, EnterSpecialGameOpening, OnPrewinFinished and
            // PlayBGM.
            m_WheelCtrl.Event_PrewinFinished -= OnPrewinFinished;
            m_WheelCtrl.Event_Finished -= OnWheelAllSpinEnd;
            m_FightCtrl.Event_ResultAniShowStart -= OnFightResultShowStart;
            AwardControllerEx.s_StartShowBingoEvent -= TweenBGMLower;
        }
        #endregion
        #region Public Functions
        public void Init()
        {
            m_FightCtrl.Init();
            m_ChoiceBoardAni.gameObject.SetActive(false);
            m_SelectFrameAni.gameObject.SetActive(false);
            m_RightChoice.gameObject.SetActive(false);
            m_LeftChoice.gameObject.SetActive(false);
            m_VsRoot.SetActive(false);

            // Hidden widgets start at alpha 0.01. Later tweens fade from 0.01 up, never from 0.
            m_BlackMask.alpha = 0.01f;
            m_Background.alpha = 0.01f;
            m_NowChangeSymList = new List<short[]>();
            m_NowShowSymList = new List<ShowSymbolData>();

            HideSpineChooseSymbol();
            // Init runs from Awake, so this handler is added once for the object's lifetime.
            m_FightCtrl.Event_ResultAniShowStart += OnFightResultShowStart;

            
            // These waiters poll the fight controller's state or the animation counter every frame
            // while a coroutine yields on them.
            m_WaitUntilRoundShowFinished = new WaitUntil(() => { return m_FightCtrl.NowFightState == G71_FightCtrl.FightState.RoundShowFinishd; });
            m_WaitUntilAttackEnd = new WaitUntil(() => { return m_FightCtrl.NowFightState == G71_FightCtrl.FightState.AfterAttackEnd; });
            m_WaitUntilFightEndShowFinished = new WaitUntil(() => { return m_FightCtrl.NowFightState == G71_FightCtrl.FightState.FightEndShowFinished; });
            m_WaitForAllWinSymAniComplete = new WaitUntil(() => { return m_PKSymbolAniCount == 0; });
        }

        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            // m_IsChoosed starts true, so clicks do nothing until OnChoiceBoardShowing opens the
            // choice.
            IsExecuting = true;
            m_IsChoosed = true;
            m_NowShowSymList.Clear();
            RecieveEnter(JsonData);
            // If wheel 4 is in a prewin, the opening waits for OnPrewinFinished. Otherwise
            // RecoveryButNotChoosed prepares the wheels and calls that handler directly. Removing
            // the handler before adding it keeps one subscription even if entry repeats.
            if (m_WheelCtrl.CheckIsPrewinWheel(4))
            {
                m_WheelCtrl.Event_PrewinFinished -= OnPrewinFinished;
                m_WheelCtrl.Event_PrewinFinished += OnPrewinFinished;
            }
            else
            {
                RecoveryButNotChoosed();
            }
        }

        /// <summary>
        /// Rebuilds a fight that is already running, without the choice step: full background, wide
        /// mask, pasted change symbols, current win counts, and the select frame on the side the
        /// player chose.
        /// </summary>
        public override void Recovery(JSON JsonData)
        {
            IsExecuting = true;
            m_IsChoosed = true;
            SetBGAlpha(1f);
            m_BlackMask.width = c_BigBlackMaskWidth;
            m_BlackMask.alpha = c_BlackMaskAlpha;

            RecieveRecovery(JsonData);
            PastePKSymbol();
            SetVsLabels();
            m_VsRoot.SetActive(true);
            m_FightCtrl.RecoveryFight(m_LeftChoiceID, m_RightChoiceID);
            // Puts the frame on the chosen side and shows that fighter's sprite in its Loop state.
            SetNextChoicePos();
            int symID = m_NowShowChoiceIndex == 0 ? m_LeftChoiceID : m_RightChoiceID;
            int sympriteIndex = symID - 20;
            m_SelectBoardSymbol.ChangeSprite(sympriteIndex);
            m_SelectFrameAni.Play("Loop", 0, 0);
            PlayBGM();
            FinishRecovery();
        }

        public override void DoProcess()
        {
            StartPK();
        }
        public override void DoAfterShowAward()
        {
            StopBGM();
            MainGameHostEx.MonoRef.GetSpecialGameAgent.SetNeedBackToMGToAfterShowAward();
            // Fades both backgrounds from 1 to 0.01 over 0.5s, then calls FinishSpecialGame.
            DOVirtual.Float(1f, 0.01f, 0.5f, SetBGAlpha).SetId(c_TweenBGAlphaKey).OnComplete(FinishSpecialGame);
        }
        /// <summary>
        /// Dispatches a server reply by sg_state. PROCESS and END share RecieveProcess, which
        /// checks m_Status itself to set up the award on END.
        /// </summary>
        public override void GetRequest(JSON JsonData)
        {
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

        #endregion

        #region Process Functions
        private void RecieveEnter(JSON JsonData)
        {
            // sg_map keys: "3" and "4" are the left and right fighter ids, and "9" is the choice
            // countdown in seconds.
            JSON sg_map = JsonData.ToJSON("sg_map");
            m_LeftChoiceID = sg_map.ToInt("3");
            m_RightChoiceID = sg_map.ToInt("4");
            m_WaitChoiceTime = sg_map.ToFloat("9");
        }

        private void RecieveRecovery(JSON JsonData)
        {
            JSON sg_map = JsonData.ToJSON("sg_map");

            RecieveEnter(JsonData);
            m_RoundIndex = sg_map.ToInt("0");
            // Key "5" is the chosen symbol id. Any value other than the left id selects the right
            // side.
            m_NowShowChoiceIndex = sg_map.ToInt("5") == m_LeftChoiceID ? 0 : 1;
            // Keys "6", "2" and "10"/"11" are optional or repeated from PROCESS replies. They
            // restore the last winner, the changed cells and the win counts.
            if (sg_map.fields.ContainsKey("6")) { m_IsLeftWin = sg_map.ToBoolean("6"); }

            if (sg_map.fields.ContainsKey("2"))
            {
                JSON resultDatas = sg_map.ToJSON("2");
                ParseChangeSymbols(resultDatas);
            }
            m_LeftWinTimes = sg_map.ToInt("10");
            m_RightWinTimes = sg_map.ToInt("11");
        }

        private void RecieveInit(JSON JsonData)
        {
            // Marks the INIT reply as received and resets the round and score counters. PreparePK
            // only proceeds if the other two flags are also set.
            m_IsRecieveInit = true;
            m_RoundIndex = 0;
            m_LeftWinTimes = 0;
            m_RightWinTimes = 0;
            PreparePK();
        }

        /// <summary>
        /// Handles each round reply from the empty command sent in DoPk. It stores the round index,
        /// the winner ("6"), the change cells ("2") and the final result map ("7") for the
        /// coroutine to use.
        /// </summary>
        private void RecieveProcess(JSON JsonData)
        {
            JSON sg_map = JsonData.ToJSON("sg_map");

            m_RoundIndex = sg_map.ToInt("0");
            if (sg_map.fields.ContainsKey("6")) { m_IsLeftWin = sg_map.ToBoolean("6"); }
            if (sg_map.fields.ContainsKey("2"))
            {
                JSON resultDatas = sg_map.ToJSON("2");
                ParseChangeSymbols(resultDatas);
            }
            m_PKSymsResultJsonData = sg_map.ToJSON("7");
            m_LeftWinTimes = sg_map.ToInt("10");
            m_RightWinTimes = sg_map.ToInt("11");

            if (m_Status == SlotGameEx.SpecialGameState.END)
            {
                double totalcoins = JsonData.ToDouble("total_win_amount");
                double thisresultcoins = JsonData.ToDouble("this_win_amount");
                int win_type_int = JsonData.ToInt("win_type");

                SlotGameEx.WinType winType = (SlotGameEx.WinType)win_type_int;
                // Key "8" holds bingo entries. They are wrapped into one result for wheel
                // controller 0, so the award controller receives the same list shape as from a
                // normal spin.
                if (sg_map.fields.ContainsKey("8"))
                {
                    SlotGameEx.WheelBlockResultArgs fake_result = new SlotGameEx.WheelBlockResultArgs();
                    fake_result.WheelCtrlIndex = 0;
                    fake_result.BingoArgsList = new List<SlotGameEx.BingoArgs>();
                    var fakebingoargsary = sg_map.ToArray<JSON>("8");
                    for (int i = 0, imax = fakebingoargsary.Length; i < imax; i++)
                    {
                        SlotGameEx.BingoArgs bingoargs = new SlotGameEx.BingoArgs(fakebingoargsary[i]);
                        fake_result.BingoArgsList.Add(bingoargs);
                    }

                    List<SlotGameEx.WheelBlockResultArgs> bingoresultlist = new List<SlotGameEx.WheelBlockResultArgs>();
                    bingoresultlist.Add(fake_result);

                    MainGameHostEx.MonoRef.GetAwardController.Init(thisresultcoins, totalcoins, winType, bingoresultlist);
                }
                else
                {
                    MainGameHostEx.MonoRef.GetAwardController.Init(thisresultcoins, totalcoins, winType);
                }
            }
            // Triggers the round-exit animation on the fight controller after the new round data
            // is stored.
            m_FightCtrl.PlayRoundDissapear();
        }

        /// <summary>
        /// Reads entries "0", "1", ... in order, up to fields.Count tries, and stops adding at the
        /// first gap. For example, with keys "0", "1" and "3", entries 0 and 1 are added, "2" is
        /// missing on the third try, and "3" is never read.
        /// </summary>
        private void ParseChangeSymbols(JSON resultDatas)
        {
            m_NowChangeSymList.Clear();
            int counts = 0;
            for (int i = 0, imax = resultDatas.fields.Count; i < imax; i++)
            {
                string key = string.Empty + counts;
                if (resultDatas.fields.ContainsKey(key))
                {
                    short[] symIDs = resultDatas.ToArray<short>(key);
                    m_NowChangeSymList.Add(symIDs);
                    counts++;
                }
            }
        }
        #endregion

        #region Process Tween Functions
        private void RealEnterAndChangeBackground()
        {
            // Fades both backgrounds in over 0.8s and then opens the choice. The music starts at
            // the same time.
            DOVirtual.Float(0.01f, 1f, 0.8f, SetBGAlpha).SetId(c_TweenBGAlphaKey).OnComplete(StartChoice);
            PlayBGM();
        }

        private void StartChoice()
        {
            // Resets the selection to the left side and clears the three PreparePK flags for this
            // entry.
            m_NowShowChoiceIndex = 0;
            m_IsRecieveInit = false;
            m_IsChoiceFrameDisapearComplete = false;
            m_IsWheelsAllStopped = false;
            m_LeftChoice.ChangeSpriteByIndex(m_LeftChoiceID - 20);
            m_RightChoice.ChangeSpriteByIndex(m_RightChoiceID - 20);
            m_LeftChoice.gameObject.SetActive(true);
            m_RightChoice.gameObject.SetActive(true);
            m_BlackMask.width = c_SmallBlackMaskWidth;
            // Fades the narrow mask in over 0.5s, then plays the choice board's Appear state and
            // shows the full countdown.
            DOVirtual.Float(0.01f, c_BlackMaskAlpha, 0.5f, (a) =>
            {
                m_BlackMask.alpha = a;
            })
                .OnComplete(() =>
                {
                    m_ChoiceBoardAni.gameObject.SetActive(true);
                    m_ChoiceBoardAni.ResetTrigger("NoLoop");
                    m_ChoiceBoardAni.Play("Appear", 0, 0);
                    m_CountdownLabel.text = string.Format("00:{0:00}", m_WaitChoiceTime);
                    PlayEnterAudio();
                })
                .SetId(c_TweenBlackMaskKey);

            // Counts from m_WaitChoiceTime + 1 down to 0 over m_WaitChoiceTime seconds, rounded to
            // two digits. With 10 the label shows 00:11 at the start and 00:00 after 10s. If no
            // pick was made by then, the left side is chosen.
            DOVirtual.Float(m_WaitChoiceTime + 1, 0, m_WaitChoiceTime, (t) =>
            {
                m_CountdownLabel.text = string.Format("00:{0:00}", t);
            })
                .OnComplete(() =>
               {
                   if (!m_IsChoosed) { OnChoiceFrameClicked(0); }
               })
                .SetId(c_WaitForAutoChooseKey);
        }

        /// <summary>
        /// Moves the frame to the current side and restarts its Selecting state.
        /// OnChoiceFrameAppeared then flips the side, which makes the frame alternate.
        /// </summary>
        private void PlayNextChoice()
        {
            SetNextChoicePos();
            m_SelectFrameAni.Play("Selecting", 0, 0);
            PlayGuessingAudio();
        }

        private void SetNextChoicePos()
        {
            Vector3 curChoicePos = m_NowShowChoiceIndex == 0 ? m_LeftChoice.transform.position : m_RightChoice.transform.position;
            m_SelectFrameAni.transform.position = curChoicePos;
            m_SelectFrameAni.gameObject.SetActive(true);
            // Clears a NoLoop trigger that may remain from an earlier pick, so the frame animation
            // is not cut short.
            m_SelectFrameAni.ResetTrigger("NoLoop");
        }

        /// <summary>
        /// Commits the pick. It stops the other wheels, plays the frame's OK state and dismisses
        /// the board, and swaps the static choice sprite for that fighter's spine. It then sends
        /// the chosen id under key "5".
        /// </summary>
        private void PlayerChoosed()
        {
            m_CtrlCenter.StopOtherWheels(2);
            SetNextChoicePos();
            int symID = m_NowShowChoiceIndex == 0 ? m_LeftChoiceID : m_RightChoiceID;
            int sympriteIndex = symID - 20;
            m_SelectBoardSymbol.ChangeSprite(sympriteIndex);
            m_SelectFrameAni.Play("OK", 0, 0);
            m_ChoiceBoardAni.Play("Disappear", 0);
            m_ChoiceBoardAni.SetTrigger("NoLoop");
            if (m_NowShowChoiceIndex == 0)
            {
                // A left pick mirrors the spine with x scale -1. A right pick keeps scale 1.
                m_SpineAry[sympriteIndex].transform.position = m_LeftChoice.transform.position;
                m_SpineAry[sympriteIndex].transform.localScale = new Vector3(-1, 1, 1);
                m_LeftChoice.gameObject.SetActive(false);
            }
            else
            {
                m_SpineAry[sympriteIndex].transform.position = m_RightChoice.transform.position;
                m_SpineAry[sympriteIndex].transform.localScale = new Vector3(1, 1, 1);
                m_RightChoice.gameObject.SetActive(false);
            }
            m_SpineAry[sympriteIndex].gameObject.SetActive(true);
            // Starts AllShow without looping, then updates the state by zero time so the new track
            // is applied before the next frame.
            m_SpineAry[sympriteIndex].state.SetAnimation(0, "AllShow", false);
            m_SpineAry[sympriteIndex].state.Update(0);
            PlayGuessedAudio();
            JSON rspJson = new JSON();
            rspJson["5"] = symID;
            SendFeverCommand(rspJson);
        }

        /// <summary>
        /// Runs only when all three signals have arrived, whichever comes last. It shows the VS
        /// labels, hides the choice visuals, prepares the fight, then widens the mask over 0.4s
        /// before finishing the opening.
        /// </summary>
        private void PreparePK()
        {
            if (m_IsRecieveInit && m_IsChoiceFrameDisapearComplete && m_IsWheelsAllStopped)
            {
                SetVsLabels();
                m_VsRoot.SetActive(true);
                m_LeftChoice.gameObject.SetActive(false);
                m_RightChoice.gameObject.SetActive(false);
                HideSpineChooseSymbol();
                m_FightCtrl.PrepareFight(m_LeftChoiceID, m_RightChoiceID);
                DOVirtual.Float(m_BlackMask.width, c_BigBlackMaskWidth, 0.4f, (w) =>
                {
                    m_BlackMask.width = (int)w;
                })
                .OnComplete(FinishEnterGameOpening)
                .SetId(c_TweenBlackMaskKey);
            }
        }
        #endregion

        #region PK Functions
        private void StartPK()
        {
            m_PKCoroutine = StartCoroutine(DoPk());
        }

        /// <summary>
        /// One PK round: show the round number, request the round result, run the fight once the
        /// round intro ends, paste the change symbols when the attack ends, refresh the scores 0.8s
        /// later, then decide after the fight-end show.
        /// </summary>
        private System.Collections.IEnumerator DoPk()
        {
            m_FightCtrl.PlayRoundApear(m_RoundIndex);

            // An empty command asks for the next round. Its reply goes through GetRequest into
            // RecieveProcess, which sets the winner and state that Fight reads below.
            SendFeverCommand(null);

            yield return m_WaitUntilRoundShowFinished;

            // The second argument tells the fight controller whether this is the final round.
            m_FightCtrl.Fight(m_IsLeftWin, m_Status == SlotGameEx.SpecialGameState.END);

            yield return m_WaitUntilAttackEnd;

            ShowPkSymbols();

            yield return m_WaitForDelayProcess;

            SetVsLabels();

            yield return m_WaitUntilFightEndShowFinished;

            CheckFinishOrNextRound();
        }

        /// <summary>
        /// At END, it closes the fight and hides the mask. If the "7" map has entries, they replace
        /// the change list and drive the result coroutine. Otherwise it highlights the current
        /// symbols and clears everything after 0.7s. Any other state starts the next round after 1s
        /// of unscaled time.
        /// </summary>
        private void CheckFinishOrNextRound()
        {
            if (m_Status == SlotGameEx.SpecialGameState.END)
            {
                m_FightCtrl.ExitFight();
                m_BlackMask.alpha = 0.01f;
                m_SelectFrameAni.SetTrigger("NoLoop");
                if (m_PKSymsResultJsonData.fields.Count > 0)
                {
                    ParseChangeSymbols(m_PKSymsResultJsonData);
                    m_ResultCoroutine = StartCoroutine(ShowPkResultSymbols());
                }
                else
                {
                    SetBingoSymbolShowList();
                    DOVirtual.DelayedCall(0.7f, () =>
                    {
                        ClearAll();
                        m_SpawnSymPool.DespawnAll();
                    }, true)
                        .SetId(c_DelayTweenKey);
                }
            }
            else
            {
                DOVirtual.DelayedCall(1f, StartPK, true).SetId(c_DelayTweenKey);
            }
        }

        /// <summary>
        /// Hides all bonus visuals, empties both symbol lists, stops the coroutines, resets the
        /// spine tracks, and then hands over to FinishedToShowAward.
        /// </summary>
        private void ClearAll()
        {
            m_ChoiceBoardAni.gameObject.SetActive(false);
            m_RightChoice.gameObject.SetActive(false);
            m_LeftChoice.gameObject.SetActive(false);
            m_VsRoot.SetActive(false);
            m_NowChangeSymList.Clear();
            m_NowShowSymList.Clear();
            if (m_PKCoroutine != null) { StopCoroutine(m_PKCoroutine); }
            if (m_ResultCoroutine != null) { StopCoroutine(m_ResultCoroutine); }

            HideSpineChooseSymbol();
            for (int i = 0, imax = m_SpineAry.Length; i < imax; i++)
            {
                m_SpineAry[i].state.ClearTracks();
            }

            FinishedToShowAward();
        }

        /// <summary>
        /// Used when entry does not wait for a prewin. It records the symbol id shown in every cell
        /// and spins only the inner wheels (1 to WheelAmount-2). It passes the recorded ids as the
        /// result, then continues as if the prewin had just finished.
        /// </summary>
        private void RecoveryButNotChoosed()
        {
            m_CtrlCenter.HideMGAniObjs();
            m_WheelCtrl.PrepareSpin();
            var changeary = new List<short[]>();
            for (int i = 0; i < m_WheelCtrl.WheelAmount; i++)
            {
                int symamt = m_WheelCtrl.WheelAry[i].SymbolAmount;
                short[] roundresult = new short[symamt];
                for (int j = 0; j < symamt; j++)
                {
                    roundresult[j] = (short)m_WheelCtrl.WheelAry[i].SymbolAry[j].SymbolInfo.SymbolID;
                }
                changeary.Add(roundresult);
                // With 5 wheels, this spins wheels 1, 2 and 3 and leaves wheels 0 and 4 in place.
                if (i < m_WheelCtrl.WheelAmount - 1 && i >= 1)
                {
                    m_WheelCtrl.SpinSingle(i);
                }
            }
            m_WheelCtrl.SetResultAry(changeary);
            OnPrewinFinished(0, 0);
        }

        /// <summary>
        /// Used on recovery. It spawns a special symbol directly over each changed cell, with no
        /// animation. Change list entry i belongs to wheel i + 1, and row j to sorted index j + 3.
        /// </summary>
        private void PastePKSymbol()
        {
            for (int i = 0, imax = m_NowChangeSymList.Count; i < imax; i++)
            {
                short[] element = m_NowChangeSymList[i];
                for (int j = 0, jmax = element.Length; j < jmax; j++)
                {
                    if (element[j] > 0)
                    {
                        int symid = element[j];
                        int wheelid = i + 1;
                        int symindex = j + 3;

                        SymbolEx specialTargetSym = m_WheelCtrl.GetTargetSymbolBySortedIndex(wheelid, symindex);
                        Transform specialSymTransform = m_SpawnSymPool.Spawn(m_SpawnSymPool._perPrefabPoolOptions[0].prefab, specialTargetSym.transform.position, specialTargetSym.transform.rotation, m_SpawnSymPool.transform);
                        G71_SpecialSymbolCtrl SymbolCtrl = specialSymTransform.GetComponent<G71_SpecialSymbolCtrl>();
                        if (SymbolCtrl != null)
                        {
                            ShowSymbolData SymData = new ShowSymbolData(wheelid, j, SymbolCtrl);
                            m_NowShowSymList.Add(SymData);
                            SymbolCtrl.ChangeSprite(symid);
                            // Depth falls as the symbol id rises and grows with the row. For
                            // example, id 3 gives 10 in row 0 and 12 in row 2.
                            SymbolCtrl.SortDepth(13 - symid + j);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Animates this round's changed cells, one spawned symbol each, offset to wheel i + 1. It
        /// resets the pending counter first but does not wait for it; DoPk continues on its own
        /// timers.
        /// </summary>
        private void ShowPkSymbols()
        {
            m_PKSymbolAniCount = 0;
            for (int i = 0, imax = m_NowChangeSymList.Count; i < imax; i++)
            {
                short[] element = m_NowChangeSymList[i];
                for (int j = 0, jmax = element.Length; j < jmax; j++)
                {
                    if (element[j] > 0)
                    {
                        int wheelid = i + 1;
                        CreateTargetSymbol(wheelid, j, element[j]);
                    }
                }
            }
            PlayBurstSymbolAudio();
        }

        /// <summary>
        /// Final result show. Both side sprites take the winner's image. The loop then walks every
        /// wheel, so m_NowChangeSymList must hold at least WheelAmount entries, indexed by wheel
        /// with no offset.
        /// </summary>
        private System.Collections.IEnumerator ShowPkResultSymbols()
        {
            m_PKSymbolAniCount = 0;
            int symID = m_IsLeftWin ? m_LeftChoiceID : m_RightChoiceID;
            m_LeftChoice.ChangeSpriteByIndex(symID - 20);
            m_RightChoice.ChangeSpriteByIndex(symID - 20);

            yield return m_WaitForDelayProcess;
            for (int i = 0; i < m_WheelCtrl.WheelAmount; i++)
            {
                short[] ary = m_NowChangeSymList[i];
                for (int j = 0, jc = ary.Length; j < jc; j++)
                {
                    bool isPlayAni = false;
                    if (ary[j] > 0)
                    {
                        // Edge wheels write the symbol into the wheel directly. Only row 0 also
                        // plays the side sprite's Win animation, which counts as one animated
                        // step.
                        if (i == 0)
                        {
                            if (j == 0)
                            {
                                m_LeftChoice.gameObject.SetActive(true);
                                m_LeftChoice.PlayAnimator("Win");
                                isPlayAni = true;
                            }
                            m_WheelCtrl.SetTargetSymbolInfo(i, j, ary[j]);
                            AddSymbolShowInfo(i, j);
                        }
                        else if (i == m_WheelCtrl.WheelAmount - 1)
                        {
                            if (j == 0)
                            {
                                m_RightChoice.gameObject.SetActive(true);
                                m_RightChoice.PlayAnimator("Win");
                                isPlayAni = true;
                            }
                            m_WheelCtrl.SetTargetSymbolInfo(i, j, ary[j]);
                            AddSymbolShowInfo(i, j);
                        }
                        else
                        {
                            CreateResultTargetSymbol(i, j, ary[j]);
                            isPlayAni = true;
                        }

                        if (isPlayAni)
                        {
                            PlayBurstSymbolAudio();
                            yield return m_WaitForShowWinSymbols;
                        }
                    }
                }
            }

            // After a pause, it waits until every result symbol animation has reported finished,
            // then clears the game.
            yield return m_WaitForDelayProcess;

            yield return m_WaitForAllWinSymAniComplete;
            Debug.Log("ClearALL");
            ClearAll();
        }

        /// <summary>
        /// Spawns the symbol at the world origin and plays Into. Its finish callback restores the
        /// row depth, writes the id into the wheel and decrements the pending count.
        /// </summary>
        private void CreateTargetSymbol(int WheelIndex, int VisibleIndex, short SymbolID)
        {
            int symindex = VisibleIndex + 3;
            SymbolEx sym = m_WheelCtrl.GetTargetSymbolBySortedIndex(WheelIndex, symindex);

            Transform targetWild = m_SpawnSymPool.Spawn(m_SpawnSymPool._perPrefabPoolOptions[0].prefab, new Vector3(0, 0), sym.transform.rotation, m_SpawnSymPool.transform);
            G71_SpecialSymbolCtrl symCtrl = targetWild.GetComponent<G71_SpecialSymbolCtrl>();
            if (symCtrl != null)
            {
                m_PKSymbolAniCount++;
                ShowSymbolData SymData = new ShowSymbolData(WheelIndex, VisibleIndex, symCtrl);
                m_NowShowSymList.Add(SymData);
                symCtrl.ChangeSprite(SymbolID);
                symCtrl.SortDepth(5);
                symCtrl.PlayAnimator("Into");

                // Waits one frame of unscaled time before reading the current animation length. It
                // then moves the symbol to its cell over that length.
                DOVirtual.DelayedCall(Time.deltaTime, () =>
                {
                    float symcurranim = symCtrl.GetCurrentAnimationDuration();
                    targetWild.DOMove(sym.transform.position, symcurranim).SetEase(Ease.Linear).SetId(c_PKSymbolMoveTweenKey + m_PKSymbolAniCount);
                }, true).SetId(c_PKSymbolMoveTweenKey + m_PKSymbolAniCount);


                symCtrl.Event_FinishedAnim = (G71_SpecialSymbolCtrl Ctrl) =>
                {
                    symCtrl.SortDepth(13 - SymbolID + VisibleIndex);
                    m_WheelCtrl.SetTargetSymbolInfo(WheelIndex, VisibleIndex, SymbolID);
                    Ctrl.Event_FinishedAnim = null;
                    m_PKSymbolAniCount--;
                };
            }
        }

        /// <summary>
        /// Reuses a symbol already shown for this cell, or spawns one in place. It sets the wheel's
        /// symbol and its highlight info and plays Win. When the animation finishes, the symbol is
        /// despawned.
        /// </summary>
        private void CreateResultTargetSymbol(int WheelIndex, int VisibleIndex, short SymbolID)
        {
            int symindex = VisibleIndex + 3;
            SymbolEx sym = m_WheelCtrl.GetTargetSymbolBySortedIndex(WheelIndex, symindex);

            ShowSymbolData SymData = m_NowShowSymList.Find((o) => { return o.WheelIndex == WheelIndex && o.SymbolIndex == VisibleIndex; });
            G71_SpecialSymbolCtrl symCtrl = null;
            if (SymData == null)
            {
                Transform specialSymTransform = m_SpawnSymPool.Spawn(m_SpawnSymPool._perPrefabPoolOptions[0].prefab, sym.transform.position, sym.transform.rotation, m_SpawnSymPool.transform);
                symCtrl = specialSymTransform.GetComponent<G71_SpecialSymbolCtrl>();
            }
            else
            {
                symCtrl = SymData.SymbolCtrl;
            }

            if (symCtrl != null)
            {
                m_PKSymbolAniCount++;
                // Removes the target cell's clipping in the main-game control center before the
                // symbol plays over it.
                m_CtrlCenter.RemoveMGTargetOffClipping(WheelIndex, symindex);
                symCtrl.ChangeSprite(SymbolID);
                m_WheelCtrl.SetTargetSymbolInfo(WheelIndex, VisibleIndex, SymbolID);
                AddSymbolShowInfo(WheelIndex, VisibleIndex);
                symCtrl.SortDepth(13 - SymbolID + VisibleIndex);
                symCtrl.PlayAnimator("Win");

                symCtrl.Event_FinishedAnim = (G71_SpecialSymbolCtrl Ctrl) =>
                {
                    m_SpawnSymPool.Despawn(Ctrl.transform);
                    Ctrl.Event_FinishedAnim = null;
                    m_PKSymbolAniCount--;
                };
            }
        }

        /// <summary>
        /// Marks every special symbol cell, plus rows 0 to 2 of the first and last wheel, for the
        /// bingo highlight.
        /// </summary>
        private void SetBingoSymbolShowList()
        {
            for (int i = 0, imax = m_NowShowSymList.Count; i < imax; i++)
            {
                ShowSymbolData sData = m_NowShowSymList[i];
                AddSymbolShowInfo(sData.WheelIndex, sData.SymbolIndex);
            }
            for (int i = 0; i < 3; i++)
            {
                AddSymbolShowInfo(0, i);
                AddSymbolShowInfo(m_WheelCtrl.WheelAmount - 1, i);
            }
        }

        /// <summary>
        /// Converts a visible row to sorted index row + 3 and passes that symbol to the control
        /// center.
        /// </summary>
        private void AddSymbolShowInfo(int WheelIndex, int VisibleIndex)
        {
            int symindex = VisibleIndex + 3;
            SymbolEx symData = m_WheelCtrl.GetTargetSymbolBySortedIndex(WheelIndex, symindex);
            m_CtrlCenter.PrepareToSetSymbolShowInfo(WheelIndex, symindex, symData);
        }
        #endregion

        private void HideSpineChooseSymbol()
        {
            for (int i = 0, imax = m_SpineAry.Length; i < imax; i++)
            {
                m_SpineAry[i].gameObject.SetActive(false);
            }
        }

        private void SetBGAlpha(float a)
        {
            m_WheelBackground.alpha = a;
            m_Background.alpha = a;
        }

        private void SetVsLabels()
        {
            m_LeftWinTimesChanger.ChangeSprite(m_LeftWinTimes);
            m_RightWinTimesChanger.ChangeSprite(m_RightWinTimes);
        }

        /// <summary>
        /// Links a spawned special symbol to its wheel and visible row. Both indexes are -1 until
        /// set by the constructor.
        /// </summary>
        class ShowSymbolData
        {
            public int WheelIndex = -1;
            public int SymbolIndex = -1;
            public G71_SpecialSymbolCtrl SymbolCtrl;
            public ShowSymbolData(int WIndex, int SIndex, G71_SpecialSymbolCtrl Ctrl)
            {
                WheelIndex = WIndex;
                SymbolIndex = SIndex;
                SymbolCtrl = Ctrl;
            }
        }

        #region NGUI Event Functions
        /// <summary>
        /// Removes itself so it handles only one prewin. It starts listening for the wheels
        /// stopping, then begins the background fade and the choice.
        /// </summary>
        private void OnPrewinFinished(int WheelCtrlIndex, int WheelIndex)
        {
            m_WheelCtrl.Event_PrewinFinished -= OnPrewinFinished;
            m_WheelCtrl.Event_Finished += OnWheelAllSpinEnd;
            RealEnterAndChangeBackground();
        }

        /// <summary>
        /// Handles the wheels stopping only once, then sets its PreparePK flag.
        /// </summary>
        private void OnWheelAllSpinEnd(int WheelCtrlIndex)
        {
            m_WheelCtrl.Event_Finished -= OnWheelAllSpinEnd;
            m_IsWheelsAllStopped = true;
            PreparePK();
        }

        /// <summary>
        /// Opens the choice: the frame starts on the current side and clicks are accepted from now
        /// on.
        /// </summary>
        public void OnChoiceBoardShowing()
        {
            PlayNextChoice();
            m_IsChoosed = false;
        }

        /// <summary>
        /// Each time the frame finishes appearing and no pick has been made, the side flips between
        /// 0 and 1 and the frame moves there.
        /// </summary>
        public void OnChoiceFrameAppeared()
        {
            if (!m_IsChoosed)
            {
                m_NowShowChoiceIndex = 1 - m_NowShowChoiceIndex;
                PlayNextChoice();
            }
        }

        /// <summary>
        /// Clicks after the first one, and a countdown timeout after a click, return here without
        /// effect. The first one kills the countdown and commits the given side.
        /// </summary>
        public void OnChoiceFrameClicked(int Index)
        {
            if (m_IsChoosed) { return; }
            m_IsChoosed = true;
            DOTween.Kill(c_WaitForAutoChooseKey);
            m_NowShowChoiceIndex = Index;
            PlayerChoosed();
        }

        /// <summary>
        /// Sets the choice-animation flag for PreparePK.
        /// </summary>
        public void OnChoiceFrameSelectedComplete()
        {
            m_IsChoiceFrameDisapearComplete = true;
            PreparePK();
        }

        /// <summary>
        /// Plays sound only for the player's own side. For example, if the player picked right
        /// (index 1) and the right character's result show starts while the left side won, the lose
        /// sound plays after 1s.
        /// </summary>
        private void OnFightResultShowStart(bool IsLeftCharacter)
        {
            if (IsLeftCharacter && m_NowShowChoiceIndex == 0)
            {
                if (m_IsLeftWin)
                {
                    PlayFightWinAudio(m_LeftChoiceID);
                }
                else { PlayFightLoseAudio(); }
            }
            else if (!IsLeftCharacter && m_NowShowChoiceIndex == 1)
            {
                if (!m_IsLeftWin)
                {
                    PlayFightWinAudio(m_RightChoiceID);
                }
                else { PlayFightLoseAudio(); }
            }
        }
        #endregion
        #region Audio Functions
        /// <summary>
        /// Starts the loop only when none is playing, so repeated calls from entry and recovery do
        /// not stack. It also ducks the main-game music and fades this loop when a bingo show
        /// starts.
        /// </summary>
        private void PlayBGM()
        {
            if (m_Music == null)
            {
                m_Music = SlotAudioManager.Instance.PlayLoop("71_fight_bgm");
                AwardControllerEx.s_StartShowBingoEvent += TweenBGMLower;
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
        }

        /// <summary>
        /// Unsubscribes the bingo fade, then fades the loop from 0.1 to 0.01 over 0.25s before
        /// stopping it and clearing the reference.
        /// </summary>
        private void StopBGM()
        {
            AwardControllerEx.s_StartShowBingoEvent -= TweenBGMLower;
            if (m_Music != null&& SlotAudioManager.Instance!=null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 0.1f, 0.01f, 0.25f, () =>
                {
                    SlotAudioManager.Instance.Stop(m_Music);
                    m_Music = null;
                });
            }
        }

        private void SetBGMLower()
        {
            if (m_Music != null)
            {
                m_Music.volume = 0.2f;
            }
        }

        private void TweenBGMLower()
        {
            SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 1f, 0f, 0.5f);
        }

        private void PlayEnterAudio()
        {
            SlotAudioManager.Instance.PlayOnce("71_fight_random");
        }

        private void PlayGuessingAudio()
        {
            SlotAudioManager.Instance.PlayOnce("71_fight_guessing");
        }

        private void PlayGuessedAudio()
        {
            SlotAudioManager.Instance.PlayOnce("71_fight_guess");
        }

        private void PlayBurstSymbolAudio()
        {
            SlotAudioManager.Instance.PlayOnce("71_fight_burst");
        }

        private void PlayFightLoseAudio()
        {
            // The lose sound plays 1s later on unscaled time. OnDestroy kills it by its tween id.
            DOVirtual.DelayedCall(1, () =>
            {
                SlotAudioManager.Instance.PlayOnce("71_fight_lose");
            }, true).SetId(c_PKLoseDelayKey);
        }

        /// <summary>
        /// Ids without a matching branch here play no win sound.
        /// </summary>
        private void PlayFightWinAudio(int SymID)
        {
            if (SymID == 20)
            {
                SlotAudioManager.Instance.PlayOnce("71_queen_win");
            }
            else if (SymID == 21)
            {
                SlotAudioManager.Instance.PlayOnce("71_orangutan_win");
            }
            else if (SymID == 22)
            {
                SlotAudioManager.Instance.PlayOnce("71_tiger_win");
            }
        }
        #endregion
    }
}
