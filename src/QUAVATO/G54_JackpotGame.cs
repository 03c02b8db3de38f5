/*
 * Runs the pick-a-bag jackpot special game: each bag reveals a prize tier sent by the server, and
 * three bags of one tier win that tier. Entering or recovering resets state and shows the opening:
 * panel, tree animation, paused main-game music, and bags slid into view. DoProcess unlocks
 * clicks. OnChooseBag locks them and sends the pick; a PROCESS reply reveals the prize and unlocks
 * again, and an END reply reveals the winning bag, opens every other bag darkened and shows the
 * win board. The board's hide-start event drives the exit fade and award handoff. DoAfterShowAward
 * can then pass a follow-on special game to the agent before finishing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FishCore;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G54_JackpotGame : SpecialGameBase
    {
        /// <summary>
        /// Enum order matches the integer prize ids from the server (GRAND 0 to BONUS 4), which
        /// index the showing-count array and the bag effects.
        /// </summary>
        private enum PrizeType { GRAND, MAJOR, MINOR, MINI, BONUS }

        [SerializeField] private InGameJackpotPoolsCtrl m_JackpotCtrl = null;
        [SerializeField] private WheelBlockControllerEx m_WheelCtrl = null;

        [Header("Tree / Bag")]
        [SerializeField] private G54_Tree m_Tree = null;
        [SerializeField] private UIPanel m_JackpotGamePanel = null;
        [SerializeField] private GameObject m_BagRoot = null;
        [Header("Win Amount Board")]
        [SerializeField] private G54_JackpotBoard m_BoardRoot = null;
        private List<G54_JackpotBag> m_BagList = null;
        private int m_BagCount = 0;
        private int m_PrizeCount = 0;
        /// <summary>
        /// Revealed-bag count per prize id. Two of a tier triggers prewin effects; three triggers
        /// final effects.
        /// </summary>
        private int[] m_PrizeShowingCountAry = null;
        /// <summary>
        /// Click gate: false while a pick is in flight, during the opening and after the game ends.
        /// </summary>
        private bool m_IsAllColliderCanClick = false;
        private double m_JackpotAward = 0;
        private double m_TotalWin = 0;
        /// <summary>
        /// Follow-on special game data, taken from field "11" of the END reply; null when that
        /// field is absent.
        /// </summary>
        private JSON m_FGData = null;
        private AudioSource m_JGMusic = null;


        //=========================================================

        private void Awake()
        {
            // Includes inactive children. A bag's position in this list is its index, and server
            // bag indices and per-bag arrays refer to that position.
            m_BagList = new List<G54_JackpotBag>(m_BagRoot.gameObject.GetComponentsInChildren<G54_JackpotBag>(true));
            m_BagCount = m_BagList.Count;

            for(int i = 0; i < m_BagCount; i++)
            {
                m_BagList[i].Init(i);
                m_BagList[i].Event_ClickBag += OnChooseBag;
            }

            // Prize count is read from the first bag, so at least one bag must exist.
            m_PrizeCount = m_BagList[0].PrizeCount;
            m_PrizeShowingCountAry = new int[m_PrizeCount];

            m_JackpotGamePanel.gameObject.SetActive(false);

            // Activating the board first lets its Awake run, if it had not yet, and set its own
            // prize count before Reset loops over it.
            m_BoardRoot.gameObject.SetActive(true);
            m_BoardRoot.Reset();
            // Exit begins when the board starts hiding, so the game fade runs alongside the board
            // fade.
            m_BoardRoot.Event_HideStart += OnBoardHideFinished;
            m_BoardRoot.Event_ShowBoardFinished += OnBoardShowFinished;
        }

        private void OnDestroy()
        {
            m_BoardRoot.Event_HideStart -= OnBoardHideFinished;
            m_BoardRoot.Event_ShowBoardFinished -= OnBoardShowFinished;

            // These ids must match the ones passed to SetId where each tween is created.
            const string c_MoveDownBagRootTweenKey = "BagRootTween";
            if (DOTween.IsTweening(c_MoveDownBagRootTweenKey))
            {
                DOTween.Kill(c_MoveDownBagRootTweenKey);
            }

            const string c_WaitForSendCommandTweenKey = "WaitForSendCommandTween";
            if (DOTween.IsTweening(c_WaitForSendCommandTweenKey))
            {
                DOTween.Kill(c_WaitForSendCommandTweenKey);
            }

            const string c_WaitForShowBoardTweenKey = "WaitForShowBoardTween";
            if (DOTween.IsTweening(c_WaitForShowBoardTweenKey))
            {
                DOTween.Kill(c_WaitForShowBoardTweenKey);
            }

            const string c_WaitForExitTweenKey = "WaitForExitTween";
            if (DOTween.IsTweening(c_WaitForExitTweenKey))
            {
                DOTween.Kill(c_WaitForExitTweenKey);
            }
        }

        public override void PrepareEnterSpecialGameWhenAlarm()
        {
            m_Tree.PrepareIntoJackpot();
        }
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            IsExecuting = true;
            // Request with no bag index, sent after local state is cleared.
            Reset();
            SendFeverCommand();
        }
        public override void Recovery(JSON JsonData)
        {
            IsExecuting = true;
            Reset();

            // Field "3" holds one prize id per bag, with -1 for an unopened bag. For example,
            // [0,-1,0] raises the GRAND count to 2 at the third entry and shows prewin on both
            // GRAND bags.
            JSON RecoveryData = JsonData.ToJSON("sg_map");
            int[] RecoveryPrizeAry = RecoveryData.ToArray<int>("3");
            for(int i = 0, cnt = RecoveryPrizeAry.Length; i < cnt; i++)
            {
                int PrizeID = RecoveryPrizeAry[i];
                m_BagList[i].SetRecovery(PrizeID);
                if(PrizeID > -1)
                {
                    m_PrizeShowingCountAry[PrizeID]++;
                    if(m_PrizeShowingCountAry[PrizeID] == 2)
                    {
                        // Recovery uses the 2 and 3 thresholds for every tier, BONUS included,
                        // unlike ShowBagPrize.
                        ShowPrewinBag(PrizeID);
                    }
                    else if(m_PrizeShowingCountAry[PrizeID] == 3)
                    {
                        ShowFinalBag(PrizeID);
                    }
                }
            }
            ShowOpening();
        }
        public override void DoProcess()
        {
            SetBagCanChoose();
        }
        public override void DoAfterShowAward()
        {
            // m_FGData is set only by RecieveEnd, so without a follow-on game this goes straight
            // to FinishSpecialGame.
            if (m_FGData != null)
            {
                GameStatusArgs ProcessData = new GameStatusArgs();
                ProcessData.SGState = (SpecialGameState)m_FGData.ToInt("sg_state");
                ProcessData.SpecialGameID = m_FGData.ToInt("sg_id");
                ProcessData.SpecialGameJsonData = m_FGData.ToJSON("data");

                // A fresh follow-on game is queued as a request, and the award controller is set
                // up with the parsed result and a 2.0 s value.
                if (ProcessData.SGState == SpecialGameState.INIT)
                {
                    MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRequest(ProcessData);
                    MainGameHostEx.MonoRef.GetSpecialGameAgent.SetNeedBackToMGToShowAward();

                    WheelBlockResultArgs SpecialShowAwardData = MainGameHostEx.MonoRef.ParseWheelResultData(m_FGData);
                    var m_ResultDatasListEx = new List<WheelBlockResultArgs>();
                    m_ResultDatasListEx.Add(SpecialShowAwardData);
                    MainGameHostEx.MonoRef.GetAwardController.Init(0, 0, WinType.NoWin, m_ResultDatasListEx, ProcessData, 2.0f);
                }
                else if (ProcessData.SGState == SpecialGameState.RECOVERY || ProcessData.SGState == SpecialGameState.PROCESS)
                {
                    // 接續特殊遊戲
                    if (MainGameHostEx.MonoRef.GetSpecialGameAgent.GetSpecialGameListCount() <= 1)
                    {
                        // A running follow-on game is handed over as recovery only when the agent
                        // lists at most one special game.
                        MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRecovery(ProcessData);
                    }
                }
            }
            // Runs in every case, whether or not follow-on data was handled.
            FinishSpecialGame();
        }

        private void Reset()
        {

            m_IsAllColliderCanClick = false;
            m_JackpotAward = 0;

            MainGameHostEx.MonoRef.GetAwardController.Reset();

            m_BoardRoot.Reset();
            // A clip offset of y = 400 keeps the bags out of view; PlayBagRootMoveDown animates it
            // to 1.
            m_JackpotGamePanel.clipOffset = new Vector2(0, 400);
            for (int i = 0; i < m_BagCount; i++)
            {
                m_BagList[i].Reset();
            }
            for (int i = 0; i < m_PrizeCount; i++)
            {
                m_PrizeShowingCountAry[i] = 0;
            }
        }

        public override void GetRequest(JSON JsonData)
        {
            SpecialGameState SGState = (SpecialGameState)JsonData.ToInt("sg_state");
            JSON SGMap = JsonData.ToJSON("sg_map");
            switch (SGState)
            {
                case SpecialGameState.INIT:
                    RecieveInit(SGMap);
                    break;
                case SpecialGameState.PROCESS:
                    ReceiveProcess(SGMap);
                    break;
                case SpecialGameState.END:
                    // The total win is only read on END; OnBoardShowFinished passes it to the win
                    // animation.
                    m_TotalWin = JsonData.ToDouble("total_win_amount");
                    RecieveEnd(SGMap);
                    break;
                default:
                    break;
            }
        }

        private void RecieveInit(JSON JsonData)
        {
            ShowOpening();
        }

        private void ReceiveProcess(JSON JsonData)
        {
            // Field "1" is the bag index and field "2" the prize id.
            int BagIndex = JsonData.ToInt("1");
            PrizeType PrizeID = (PrizeType)JsonData.ToInt("2");
            ShowBagPrize(BagIndex, PrizeID);
            // Clicks reopen as soon as the reveal starts, not when its animation ends.
            m_IsAllColliderCanClick = true;
        }

        private void RecieveEnd(JSON JsonData)
        {
            int BagIndex = JsonData.ToInt("1");
            PrizeType PrizeID = (PrizeType)JsonData.ToInt("2");
            // Field "4" is the jackpot amount, "5" the bonus amount, and "10" a prize id per bag,
            // with -1 for none.
            m_JackpotAward = JsonData.ToInt64("4");
            long BonusAward = JsonData.ToInt64("5");
            int[] AllPrizeAry = JsonData.ToArray<int>("10");

            if (JsonData.fields.ContainsKey("11"))
            {
                m_FGData = JsonData.ToJSON("11");
            }
            else
            {
                m_FGData = null;
            }

            // Pools are told about the win now; the ShowFinalBag call inside the reveal then calls
            // PlayerGetJackpotAward for non-bonus tiers.
            m_JackpotCtrl.PlayerGetJackpotAwardButNeedKeepCount((int)PrizeID, m_JackpotAward);
            m_BoardRoot.Set((long)m_JackpotAward, BonusAward);
            ShowFinalBagPrize(BagIndex, PrizeID, AllPrizeAry);
        }

        private void ShowOpening()
        {
            m_JackpotGamePanel.gameObject.SetActive(true);

            m_Tree.PlayTreeInJackpot();
            // 停BGM
            MainGameHostEx.MonoRef.SetMainGameBGMPause();

            m_WheelCtrl.HideOverFrameSymbol();

            // The coroutine handle is kept so PlayBagRootMoveDown can stop this 5 s fallback if
            // the tree event moves the bags first.
            m_ProtectCor = StartCoroutine("DelayToPlayBagRootMoveDown");
            BagIndex = 0;
        }

        private Coroutine m_ProtectCor;
        private IEnumerator DelayToPlayBagRootMoveDown()
        {
            // If OnTreeStartToSpayCoin fires before 5 s, this coroutine is stopped, and
            // FinishEnterGameOpening and PlayBGM come from OnTreeSpayCoinFinished instead.
            yield return new WaitForSeconds(5.0f);

            FinishEnterGameOpening();
            PlayBGM();
            PlayBagRootMoveDown();
        }

        private void PlayBagRootMoveDown()
        {
            const string c_MoveDownBagRootTweenKey = "BagRootTween";

            // Stopping the fallback keeps the move-down tween from starting a second time.
            if (m_ProtectCor != null)
            {
                StopCoroutine(m_ProtectCor);
                m_ProtectCor = null;
            }


            // bag root move down to show privot point
            // use DOTween float to lat mask move down for performance purpose
            DOVirtual.Float(400.0f, 1.0f, 1.15f, (y) => 
            {
                // Moves the panel's clip window instead of the bags, from y 400 to 1 over 1.15 s
                // with an InCubic ease.
                m_JackpotGamePanel.clipOffset = new Vector2(0, y);
            }).SetEase(Ease.InCubic)
                .SetId(c_MoveDownBagRootTweenKey);
        }

        #region Bag
        private void SetBagCanChoose()
        {
            for (int i = 0; i < m_BagCount; i++)
            {
                m_BagList[i].SetChooseEnable(true);
            }
            m_IsAllColliderCanClick = true;
        }

        [HideInInspector]
        public int BagIndex = -1;
        private void ChosseItem(int Index)
        {
            JSON JsonData = new JSON();
            // Key "1" carries the chosen bag index in the fever command.
            JsonData["1"] = Index;
            SendFeverCommand(JsonData);
            BagIndex = Index;
        }

        private void ShowBagPrize(int BagIndex, PrizeType PrizeID)
        {
            // The count goes up before the open animation, so the callback and the three-bonus
            // check below see the new value.
            m_PrizeShowingCountAry[(int)PrizeID]++;

            // bone take special show
            bool isHaveThreeBonus = m_PrizeShowingCountAry[(int)PrizeID] >= 3 && PrizeID == PrizeType.BONUS;

            PlayBagOpenSound();
            m_BagList[BagIndex].SetPrizeOpen((int)PrizeID, () =>
            {
                int PrizeCount = m_PrizeShowingCountAry[(int)PrizeID];
                // BONUS is left out of the two-of-a-kind prewin; it gets prewin and final together
                // once three are open.
                if (PrizeCount == 2 && PrizeID != PrizeType.BONUS)
                {
                    ShowPrewinBag((int)PrizeID);
                }

                if (isHaveThreeBonus)
                {
                    ShowPrewinBag((int)PrizeID);
                    PlayChooseBonusItemsSound();
                    ShowFinalBag((int)PrizeID);
                }
                // no else due to recovery has defferent behavior than choose item behavior
            });
        }

        private void ShowFinalBagPrize(int BagIndex, PrizeType PrizeID, int[] AllPrizeAry)
        {
            const string c_WaitForShowAllPrizeTweenKey = "WaitForShowAllPrizeTween";
            const string c_WaitForShowBoardTweenKey = "WaitForShowBoardTween";

            // Clicks stay locked for the rest of the game after the final pick.
            m_IsAllColliderCanClick = false;
            m_PrizeShowingCountAry[(int)PrizeID]++;

            PlayBagOpenSound();
            m_BagList[BagIndex].SetPrizeOpen((int)PrizeID, () =>
            {
                // play pre win effect
                m_BagList[BagIndex].ShowPrewinEffect((int)PrizeID);

                // play final win effect
                ShowFinalBag((int)PrizeID);
                // Invoke calls the method by name after 0.25 s, so the method must keep this name.
                Invoke("PlayGetPrizeSound", 0.25f);

                // delay to show rest of bag prize
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    // Show rest of bag prize, bag index
                    for (int i = 0; i < m_BagCount; i++)
                    {
                        // AllPrizeAry needs at least one entry per bag; bags marked -1 stay
                        // closed.
                        if (AllPrizeAry[i] > -1)
                        {
                            m_BagList[i].SetPrizeAllOpenAndDark(AllPrizeAry[i]);
                        }
                    }

                    // Timeline after the final reveal: other bags open at +0.5 s and the board
                    // shows at +3 s, then the board adds its own 2.5 s and 5 s delays.
                    DOVirtual.DelayedCall(2.5f, () => 
                    {
                        ShowFinalBoard((int)PrizeID);
                    }).SetId(c_WaitForShowBoardTweenKey);

                }).SetId(c_WaitForShowAllPrizeTweenKey);
            });
        }

        private void ShowPrewinBag(int PrizeID)
        {
            // FindAll keeps list order, so the first two bags holding this prize get the effect;
            // fewer than two matches throws.
            List<G54_JackpotBag> FindItemList = m_BagList.FindAll((G54_JackpotBag b) =>
            {
                return b.PrizeIndex == PrizeID;
            });
            for (int i = 0; i < 2; i++)
            {
                FindItemList[i].ShowPrewinEffect(PrizeID);
            }
        }

        private void ShowFinalBag(int PrizeID)
        {
            List<G54_JackpotBag> FindItemList = m_BagList.FindAll((G54_JackpotBag b) =>
            {
                return b.PrizeIndex == PrizeID;
            });
            // Needs at least three bags holding this prize.
            for (int i = 0; i < 3; i++)
            {
                FindItemList[i].ShowFinalEffect(PrizeID);
            }

            // BONUS has no jackpot pool to pay out.
            if(PrizeID != (int)PrizeType.BONUS)
            {
                // update jackpots and show winning
                m_JackpotCtrl.PlayerGetJackpotAward(PrizeID, m_JackpotAward);
            }
        }

        private void ShowFinalBoard(int PrizeID)
        {
            // play win board panel, after show finished call back will execute finished process
            m_BoardRoot.Show(PrizeID);
            PlayWinSound();
        }

        private void FinishedProcess()
        {
            // all bag fade out
            for (int i = 0; i < m_BagCount; i++)
            {
                m_BagList[i].Exit();
            }

            const string c_WaitForExitTweenKey = "WaitForExitTween";
            // Fades the game panel out over 0.3 s, then restores alpha to 1, hides the panel and
            // hands off to FinishedToShowAward.
            DOVirtual.Float(1.0f, 0.01f, 0.3f, (a) =>
            {
                m_JackpotGamePanel.alpha = a;
            }).OnComplete(()=> 
            {
                m_JackpotGamePanel.alpha = 1;
                m_JackpotGamePanel.gameObject.SetActive(false);
                
                FinishedToShowAward();
            }).SetId(c_WaitForExitTweenKey);

            // both start to count pools
            m_JackpotCtrl.AllPoolCounter();

            // tree play finished 
            m_Tree.PlayTreeJackpotFinished();
        }
        #endregion

        #region OnEvents
        // tree tween events
        public void OnTreeStartToSpayCoin()
        {
            // The tree event brings the bags down sooner than the 5 s fallback.
            PlayBagRootMoveDown();
        }
        public void OnTreeSpayCoinFinished()
        {
            FinishEnterGameOpening();
            PlayBGM();
        }

        public bool OnChooseBag(int Index)
        {
            const string c_WaitForSendCommandTweenKey = "WaitForSendCommandTween";

            // Returns false while the gate is closed, so the bag can ignore the click.
            if (m_IsAllColliderCanClick == false)
                return false;

            m_IsAllColliderCanClick = false;

            PlayBagClickSound();

            // Only the chosen bag is disabled; the others stay enabled but are blocked by the gate
            // until the next PROCESS reply.
            m_BagList[Index].SetChooseEnable(false);

            // The command goes out 0.25 s after the click sound.
            DOVirtual.DelayedCall(0.25f, ()=> 
            {
                ChosseItem(Index);
            }).SetId(c_WaitForSendCommandTweenKey);
            return true;
        }

        private void OnBoardShowFinished()
        {
            if (SlotGDK.Instance.Event_ShowWinAnim != null)
            {
                // Passes the END total and a value of 1.5 to the shared win animation.
                SlotGDK.Instance.Event_ShowWinAnim(m_TotalWin, 1.5f);
            }
        }

        private void OnBoardHideFinished()
        {
            FinishedProcess();
        }
        #endregion

        #region Sound
        private void PlayBGM()
        {
            // The loop handle is kept so StopBGM can fade out and stop this track.
            m_JGMusic = SlotAudioManager.Instance.PlayLoop("10_Jackpot_BGM");
        }
        private void StopBGM()
        {
            if (m_JGMusic != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_JGMusic, 1.0f, 0.1f, 0.5f, () =>
                {
                    SlotAudioManager.Instance.Stop(m_JGMusic);
                });
            }
        }
        private void PlayBagClickSound()
        {
            SlotAudioManager.Instance.PlayOnce("11_Jackpot_choose");
        }
        private void PlayBagOpenSound()
        {
            SlotAudioManager.Instance.PlayOnce("12_Jackpot_open");
        }
        private void PlayChooseBonusItemsSound()
        {
            SlotAudioManager.Instance.PlayOnce("14_Jackpot_bonus");
        }
        private void PlayWinSound()
        {
            // The jackpot loop is faded and stopped before the win music plays.
            StopBGM();
            SlotAudioManager.Instance.PlayOnce("15_Jackpot_winBGM");
        }
        private void PlayGetPrizeSound()
        {
            SlotAudioManager.Instance.PlayOnce("21_JpGame_GotPrize");
        }
        #endregion

    }

}
