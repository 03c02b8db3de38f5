/*
 * Runs a pick-style bonus round as a small state machine: item clicks and animation-board events
 * trigger steps, requests leave through Event_SendCmd, and server replies enter through
 * CmdCallBack. In a new round the opening board swaps scenes, sends an init command while it
 * loops, and enables picking when it ends. Each pick is sent, its reply is shown on the item,
 * awarded, and then AfterAward either returns to picking or moves on to settling. Settling flies
 * every recorded win into the total, then a win board returns to the main game and calls
 * FinishBouns. The steps share m_CurrentData, m_iCurrentClickIndex and m_aItemWinAry.
 */
using UnityEngine;
using QUAVATO.GenericGameDataSet;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System;
using System.Collections.Generic;
namespace QUAVATO
{
    public class G96_SpecialGameCtrl : MonoBehaviour
    {
        public System.Action Event_SpecialGameEnd;
        /// <summary>
        /// The bool this handler returns is not read here; if no handler is attached, no request is
        /// sent.
        /// </summary>
        public System.Func<G96_SendCmdArgs, bool> Event_SendCmd;
        [SerializeField]
        G96_AwardCtrl m_AwardCtrl;
        [SerializeField]
        G96_InputCtrl m_InputCtrl;
        [SerializeField]
        G96_GameTransitionCtrl m_TransitionCtrl;
        [SerializeField]
        GameObject m_BonusInfo;
        [SerializeField]
        G96_AnimationEvent m_OpeningBoardAnimeEvent;
        [SerializeField]
        G96_AnimationEvent m_YouWinBoardAnimeEvent;
        [SerializeField]
        G96_AnimationEvent m_BeansSoupBoardEvent;
        [SerializeField]
        G96_AnimationEvent m_ChiliCanBaordEvent;
        /// <summary>
        /// An item's index in this array is the pick index sent to the server and also its slot in
        /// m_aItemWinAry and in the recovery arrays.
        /// </summary>
        [SerializeField]
        G96_BonusItemCtrl[] m_ItemCtrlAry;
        [SerializeField]
        Text m_PickTimeText;
        [SerializeField]
        NumberAnimation m_TotalWinNumberAnime;
        [SerializeField]
        Animator m_PickTimeBoardAnime;
        [SerializeField]
        Animator m_TotalWinBoardAnime;
        [SerializeField]
        Text m_YouWinBoardText;
        [SerializeField]
        Text m_MovingPickNumber;
        [SerializeField]
        ParticleSystem m_PickAddEffect;
        /// <summary>
        /// BonusMultiply uses entry i for the i-th item with a positive AwardChangeAry value, so
        /// this array needs at least as many entries as there are changed awards.
        /// </summary>
        [SerializeField]
        GameObject[] m_MoveLightAry;
        /// <summary>
        /// SettleFlyWin uses entry i for the i-th item with a recorded win, so this array needs one
        /// entry per win.
        /// </summary>
        [SerializeField]
        Text[] m_MoveWinNumAry;
        [SerializeField]
        ParticleSystem m_TotalWinNumEffect;
        /// <summary>
        /// Duration in seconds of every flying tween; it is also added into the settle timings.
        /// </summary>
        [SerializeField]
        float m_fFlyTime = 0.5f;
        [SerializeField]
        float m_fPickAddWaitingTime = 1f;
        [SerializeField]
        float m_fChangeWinWaitingTime = 1.5f;
        [SerializeField]
        float m_fDelayShowBoardTime = 1f;
        /// <summary>
        /// Wait between showing the total-win board and launching the first flying win.
        /// </summary>
        [SerializeField]
        float m_fDelayFlyWinTime = 2f;
        [SerializeField]
        float m_fShowTotalWinDelayTime = 1f;
        [SerializeField]
        float m_fBonusGameBGMVolume = 1f;
        /// <summary>
        /// Gap between launches in SettleFlyWin; it also stretches the total's count-up time.
        /// </summary>
        [SerializeField]
        float m_fFlyWinInterval = 0.5f;
        /// <summary>
        /// No field stores the current status; SwitchProcessStatus just runs the entry routine of
        /// the status it is given.
        /// </summary>
        enum ProcessStatus
        {
            WaitClick,
            SendClickRequest,
            ShowResult,
            Award,
            Settle,
            End,
        }
        /// <summary>
        /// Abbreviated win text per item. Entries stay null for unrevealed or Taco items, and only
        /// non-empty entries are flown at settle.
        /// </summary>
        string[] m_aItemWinAry;
        /// <summary>
        /// Index of the last picked item, read by the result, award, Taco and multiply steps.
        /// </summary>
        int m_iCurrentClickIndex = -1;
        /// <summary>
        /// Latest Process or End reply; Init replies never overwrite it.
        /// </summary>
        GenericGameDataSet.G96_GameProcessArgs.BonusGameResult m_CurrentData;
        AudioSource m_BGM;
        /// <summary>
        /// Removing a handler that was never attached has no effect on a C# event, so this runs
        /// correctly whatever stage the round reached.
        /// </summary>
        void OnDestroy()
        {
            m_OpeningBoardAnimeEvent.Event_TransitionChance -= TransToBonus;
            m_OpeningBoardAnimeEvent.Event_AnimeEnd -= OpeningBoardEnd;
            m_OpeningBoardAnimeEvent.Event_OpeningBoardLoop -= SendCmdWhenBoardLoop;
            m_ChiliCanBaordEvent.Event_AnimeEnd -= BonusMultiply;
            m_BeansSoupBoardEvent.Event_AnimeEnd -= BonusMultiply;
            m_YouWinBoardAnimeEvent.Event_TransitionChance -= TransToMainGame;
            m_YouWinBoardAnimeEvent.Event_AnimeEnd -= YouWinBoardEnd;
            for (int i = 0; i < m_ItemCtrlAry.Length; i++)
            {
                m_ItemCtrlAry[i].Event_Click -= OnItemClick;
                m_ItemCtrlAry[i].Event_ShowResultEnd -= ResultShowEnd;
            }
        }
        #region API
        /// <summary>
        /// A non-null _recovery restores a round that is already in progress instead of starting
        /// with the opening board.
        /// </summary>
        public void StartBonus(G96_StartGameArgs.SGRecovery _recovery = null)
        {
            if(GenericGDK.Instance.Event_InOrOutSpecialGame != null)
            {
                GenericGDK.Instance.Event_InOrOutSpecialGame(true);
            }
            m_CurrentData = null;
            m_ChiliCanBaordEvent.Event_AnimeEnd += BonusMultiply;
            m_BeansSoupBoardEvent.Event_AnimeEnd += BonusMultiply;
            for (int i = 0; i < m_ItemCtrlAry.Length; i++)
            {
                m_ItemCtrlAry[i].Event_Click += OnItemClick;
                m_ItemCtrlAry[i].Event_ShowResultEnd += ResultShowEnd;
                m_ItemCtrlAry[i].ResetAndSetID(i);
            }
            // A fresh array with every entry null, so no win from an earlier round is flown at
            // settle.
            m_aItemWinAry = new string[m_ItemCtrlAry.Length];
            if(_recovery != null)
            {
                m_TransitionCtrl.ActiveMGObj(false);
                m_TransitionCtrl.ActiveSGObj(true);
                PlayBGM();
                m_PickTimeText.text = _recovery.PickTime.ToString();
                for(int i = 0; i < _recovery.ResultIndexAry.Length; i++)
                {
                    // -1 marks an item that has not been picked yet.
                    if(_recovery.ResultIndexAry[i] != -1)
                    {
                        // Result types below 4 carry a score value; types 4 and above are restored
                        // with AddPickNumber and greyed out.
                        if(_recovery.ResultIndexAry[i] < 4)
                        {
                            string s = SlotBaseFunc.ScoreAbbr(_recovery.ResultValueAry[i]);
                            m_ItemCtrlAry[i].RecoveryResult((G96_Define.SGResultType)_recovery.ResultIndexAry[i], s);
                            m_aItemWinAry[i] = s;
                        }
                        else
                        {
                            m_ItemCtrlAry[i].RecoveryResult((G96_Define.SGResultType)_recovery.ResultIndexAry[i], _recovery.AddPickNumber.ToString());
                            m_ItemCtrlAry[i].BlackPickTime();
                        }
                    }
                }
                // Goes straight to picking; the opening board and its init command are skipped.
                SwitchProcessStatus(ProcessStatus.WaitClick);
            }
            else
            {
                // From here the opening board's events drive the round: TransitionChance swaps
                // scenes, OpeningBoardLoop sends the init command, and AnimeEnd enables picking.
                m_OpeningBoardAnimeEvent.Event_TransitionChance += TransToBonus;
                m_OpeningBoardAnimeEvent.Event_OpeningBoardLoop += SendCmdWhenBoardLoop;
                m_OpeningBoardAnimeEvent.Event_AnimeEnd += OpeningBoardEnd;
                m_OpeningBoardAnimeEvent.gameObject.SetActive(true);
                SlotAudioManager.Instance.PlayOnce("bonus_board");
            }
        }
        public void CmdCallBack(GenericGameDataSet.G96_GameProcessArgs.BonusGameResult _data)
        {
            switch (_data.Status)
            {
                // This is the reply to the command sent by SendCmdWhenBoardLoop; m_CurrentData
                // stays null.
                case G96_Define.SGCmdStatus.Init:
                    m_PickTimeText.text = _data.PickTime.ToString();
                    m_OpeningBoardAnimeEvent.SGInitBack();
                    break;
                case G96_Define.SGCmdStatus.Recovery:
                    break;
                case G96_Define.SGCmdStatus.Process:
                case G96_Define.SGCmdStatus.End:
                    m_CurrentData = _data;
                    // The shown count leaves out the Taco bonus until the flying number lands in
                    // TacoAwardProcess. Example: PickTime 5 with AddPick 2 shows 3 first, then 5.
                    int pickNum = _data.AddPick > 0 ? _data.PickTime - _data.AddPick : _data.PickTime;
                    m_PickTimeText.text = pickNum.ToString();
                    // Process and End replies are shown the same way; the difference between them
                    // is handled in AfterAward.
                    SwitchProcessStatus(ProcessStatus.ShowResult);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Only the pick and multiply handlers are detached here; the opening and win boards detach
        /// their handlers in their own callbacks.
        /// </summary>
        public void FinishBouns()
        {
            if (Event_SpecialGameEnd != null)
            {
                Event_SpecialGameEnd();
            }
            if(GenericGDK.Instance.Event_InOrOutSpecialGame != null)
            {
                GenericGDK.Instance.Event_InOrOutSpecialGame(false);
            }
            m_ChiliCanBaordEvent.Event_AnimeEnd -= BonusMultiply;
            m_BeansSoupBoardEvent.Event_AnimeEnd -= BonusMultiply;
            m_aItemWinAry = null;
            for (int i = 0; i < m_ItemCtrlAry.Length; i++)
            {
                m_ItemCtrlAry[i].Event_Click -= OnItemClick;
                m_ItemCtrlAry[i].Event_ShowResultEnd -= ResultShowEnd;
            }
        }
        #endregion
        public void OnItemClick(int _index)
        {
            SlotAudioManager.Instance.PlayOnce("bonus_pick");
            // Buttons stay disabled until WaitClick, so only one pick is in flight at a time.
            ActiveAllSelectBtn(false);
            m_iCurrentClickIndex = _index;
            SwitchProcessStatus(ProcessStatus.SendClickRequest);
        }
        public void OnClickInfoOK()
        {
            m_BonusInfo.SetActive(false);
        }
        void SwitchProcessStatus(ProcessStatus _status)
        {
            switch (_status)
            {
                case ProcessStatus.WaitClick:
                    WaitClickStatus();
                    break;
                case ProcessStatus.SendClickRequest:
                    SendClickRequestStatus();
                    break;
                case ProcessStatus.ShowResult:
                    ShowResultStatus();
                    break;
                case ProcessStatus.Award:
                    AwardStatus();
                    break;
                case ProcessStatus.Settle:
                    SettleStatus();
                    break;
                case ProcessStatus.End:
                    EndStatus();
                    break;
            }
        }

        void WaitClickStatus()
        {
            ActiveAllSelectBtn(true);
        }
        /// <summary>
        /// Uses the same command type as the init command in SendCmdWhenBoardLoop; this one also
        /// carries SG_PickIndex.
        /// </summary>
        void SendClickRequestStatus()
        {
            G96_SendCmdArgs data = new G96_SendCmdArgs();
            data.CmdType = CmdType.BINGO_SG;
            data.Sg_ID = m_AwardCtrl.CurrentSGID;
            data.SG_PickIndex = m_iCurrentClickIndex;
            data.TotalBet = 0;
            if (Event_SendCmd != null)
            {
                Event_SendCmd(data);
            }
        }
        void ShowResultStatus()
        {
            // Score results (types below 4) record their abbreviated win for settling. Taco shows
            // the number of added picks instead.
            if ((int)m_CurrentData.Result < 4)
            {
                string s = SlotBaseFunc.ScoreAbbr(m_CurrentData.ResultWin);
                m_aItemWinAry[m_iCurrentClickIndex] = s;
                m_ItemCtrlAry[m_iCurrentClickIndex].ShowResult(m_CurrentData.Result, s);
            }
            else if (m_CurrentData.Result == G96_Define.SGResultType.Taco)
            {
                m_ItemCtrlAry[m_iCurrentClickIndex].ShowResult(m_CurrentData.Result, m_CurrentData.AddPick);
            }
        }
        /// <summary>
        /// Chilli and Beans go straight to AfterAward. BeansSoup and ChiliCan show a multiply board
        /// only when some award changed, and that board's end calls BonusMultiply. Taco flies the
        /// added picks.
        /// </summary>
        void AwardStatus()
        {
            switch(m_CurrentData.Result)
            {
                case G96_Define.SGResultType.Chilli:
                case G96_Define.SGResultType.Beans:
                    AfterAward(0);
                    break;                    
                case G96_Define.SGResultType.BeansSoup:
                    if(CheckHaveAwardChange())
                    {
                        DOVirtual.DelayedCall(m_fDelayShowBoardTime, delegate {
                            SlotAudioManager.Instance.PlayOnce("bonus_multitrigger");
                            m_BeansSoupBoardEvent.gameObject.SetActive(true);
                        });
                    }
                    else
                    {
                        AfterAward(0);
                    }
                    break;
                case G96_Define.SGResultType.ChiliCan:
                    if(CheckHaveAwardChange())
                    {
                        DOVirtual.DelayedCall(m_fDelayShowBoardTime, delegate {
                            SlotAudioManager.Instance.PlayOnce("bonus_multitrigger");
                            m_ChiliCanBaordEvent.gameObject.SetActive(true);
                        });
                    }
                    else
                    {
                        AfterAward(0);
                    }
                    break;
                case G96_Define.SGResultType.Taco:
                    // Both delays start counting now, so the Taco flight runs while AfterAward
                    // waits m_fPickAddWaitingTime.
                    DOVirtual.DelayedCall(0.3f, TacoAwardProcess);
                    AfterAward(m_fPickAddWaitingTime);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Flies the added-pick number from the picked item to the pick counter, then shows the
        /// full PickTime that CmdCallBack held back.
        /// </summary>
        void TacoAwardProcess()
        {
            Vector3 from = m_ItemCtrlAry[m_iCurrentClickIndex].PickNumPosition;
            Vector3 delta = m_PickTimeText.transform.position - from;
            m_MovingPickNumber.transform.position = from;
            m_MovingPickNumber.text = m_CurrentData.AddPick.ToString();
            m_MovingPickNumber.gameObject.SetActive(true);
            m_ItemCtrlAry[m_iCurrentClickIndex].BlackPickTime();
            SlotAudioManager.Instance.PlayOnce("bonus_multimove");
            FlyObj(m_MovingPickNumber.transform, m_fFlyTime, from, delta, delegate {
                SlotAudioManager.Instance.PlayOnce("bonus_multiresult");
                m_MovingPickNumber.gameObject.SetActive(false);
                m_PickAddEffect.Play();
                m_PickTimeText.text = m_CurrentData.PickTime.ToString();
            });
        }
        /// <summary>
        /// Called when either multiply board ends. It hides both boards and sends one light from
        /// the picked item to each item whose AwardChangeAry value is positive. When the lights
        /// land, those items' win text is rewritten.
        /// </summary>
        void BonusMultiply()
        {
            m_BeansSoupBoardEvent.gameObject.SetActive(false);
            m_ChiliCanBaordEvent.gameObject.SetActive(false);
            List<int> indexList = new List<int>();
            for(int i = 0; i < m_CurrentData.AwardChangeAry.Length; i++)
            {
                if(m_CurrentData.AwardChangeAry[i] > 0)
                {
                    indexList.Add(i);
                }
            }
            Vector3 from = m_ItemCtrlAry[m_iCurrentClickIndex].transform.position;
            Vector3[] delta = new Vector3[indexList.Count];
            for(int i = 0; i < indexList.Count; i++)
            {
                int index = indexList[i];
                delta[i] = m_ItemCtrlAry[index].transform.position - from;
                // The object is turned off before it is moved and turned on again, so each light
                // starts fresh at the picked item.
                m_MoveLightAry[i].SetActive(false);
                m_MoveLightAry[i].transform.position = from;
                m_MoveLightAry[i].SetActive(true);
            }
            SlotAudioManager.Instance.PlayOnce("bonus_multimove");
            // The value runs from 0 to 1 over m_fFlyTime and moves every light linearly along its
            // delta.
            DOVirtual.Float(0, 1, m_fFlyTime, delegate (float value)
            {
                for (int i = 0; i < delta.Length; i++)
                {
                    m_MoveLightAry[i].transform.position = from + (delta[i] * value);
                }
            }).OnComplete(delegate {
                SlotAudioManager.Instance.PlayOnce("bonus_multiresult");
                for (int i = 0; i < indexList.Count; i++)
                {
                    int index = indexList[i];
                    string s = SlotBaseFunc.ScoreAbbr(m_CurrentData.AwardChangeAry[index]);
                    // Overwrites the stored win text, so settling flies the changed values.
                    m_aItemWinAry[index] = s;
                    m_ItemCtrlAry[index].ShowChangeWinAnime(s);
                }
                AfterAward(m_fChangeWinWaitingTime);
            });
        }
        void SettleStatus()
        {
            // Resets the total display to 0 so the later count-up starts from zero.
            m_TotalWinNumberAnime.SetNumberNow(0d);
            // "N0" formats with digit grouping and no decimals; for example, 12345 becomes 12,345
            // in cultures that group with commas.
            m_YouWinBoardText.text = m_CurrentData.BonusWin.ToString("N0");
            m_PickTimeBoardAnime.Play("Down");
            m_TotalWinBoardAnime.Play("Show");
            DOVirtual.DelayedCall(m_fDelayFlyWinTime, delegate {
                StartCoroutine(SettleFlyWin());
            });
        }
        
        /// <summary>
        /// Hands the final card data to the award controller, stops the bonus music, and shows the
        /// win board, whose events lead back to the main game and then to FinishBouns.
        /// </summary>
        void EndStatus()
        {
            m_AwardCtrl.SGEndSetting(m_CurrentData.CardSgStatus, m_CurrentData.SpecialGameId, m_CurrentData.CardWinAry);
            SlotAudioManager.Instance.Stop(m_BGM);
            SlotAudioManager.Instance.PlayOnce("bonus_result");
            m_YouWinBoardAnimeEvent.Event_TransitionChance += TransToMainGame;
            m_YouWinBoardAnimeEvent.Event_AnimeEnd += YouWinBoardEnd;
            m_YouWinBoardAnimeEvent.gameObject.SetActive(true);
        }
        /// <summary>
        /// Launches one flying win every m_fFlyWinInterval; the first one to arrive starts the
        /// total's count-up.
        /// </summary>
        IEnumerator SettleFlyWin()
        {
            List<int> indexList = new List<int>();
            int winCount = 0;
            for (int i = 0; i < m_aItemWinAry.Length; i++)
            {
                if (m_aItemWinAry[i] != null && m_aItemWinAry[i].Length > 0)
                {
                    winCount++;
                    indexList.Add(i);
                }
            }
            // Example: 3 wins, an interval of 0.5 and a fly time of 0.5 give a count-up of 2.0 s.
            // Launches happen at 0, 0.5 and 1.0; the first lands at 0.5, so the count ends at 2.5,
            // after the last label lands at 1.5.
            float numCountTime = (winCount * m_fFlyWinInterval) + m_fFlyTime;
            for (int i = 0; i < indexList.Count; i++)
            {
                int index = indexList[i];
                Vector3 from = m_ItemCtrlAry[index].WinNumPosition;
                Vector3 delta = m_TotalWinNumberAnime.transform.position - from;
                var winNumTrans = m_MoveWinNumAry[i].transform;
                winNumTrans.position = from;
                m_MoveWinNumAry[i].text = m_aItemWinAry[index];
                m_MoveWinNumAry[i].gameObject.SetActive(true);
                // Only the first arrival starts the count-up to BonusWin; later arrivals just play
                // the sound and the effect.
                Action end = null;
                if (i == 0)
                {
                    SlotAudioManager.Instance.PlayOnce("bonus_multimove");
                    end = delegate {
                        SlotAudioManager.Instance.PlayOnce("bonus_multiresult");
                        winNumTrans.gameObject.SetActive(false);
                        m_TotalWinNumEffect.Play();
                        m_TotalWinNumberAnime.SetTargetNumberAnimationEx(m_CurrentData.BonusWin, numCountTime);
                    };
                }
                else
                {
                    end = delegate {
                        SlotAudioManager.Instance.PlayOnce("bonus_multiresult");
                        winNumTrans.gameObject.SetActive(false);
                        m_TotalWinNumEffect.Play();
                    };
                }
                FlyObj(winNumTrans, m_fFlyTime, from, delta, end);
                yield return new WaitForSeconds(m_fFlyWinInterval);
            }
            // The loop has already waited one interval after the last launch. In the example
            // above, End is reached at 1.5 + 0.5 + m_fShowTotalWinDelayTime.
            yield return new WaitForSeconds(m_fFlyTime + m_fShowTotalWinDelayTime);
            SwitchProcessStatus(ProcessStatus.End);
        }
        
        /// <summary>
        /// Moves _trans linearly from _from to _from + _delta over _time with a DOTween float
        /// tween, then calls _end if one is given.
        /// </summary>
        void FlyObj(Transform _trans, float _time, Vector3 _from, Vector3 _delta, Action _end = null)
        {
            DOVirtual.Float(0, 1, _time, value => {
                _trans.position = _from + (value * _delta);
            }).OnComplete(delegate {
                if (_end != null)
                {
                    _end();
                }
            });
        }
        /// <summary>
        /// Process returns to picking after _delayTime. End goes to Settle after a fixed 1 s,
        /// ignoring _delayTime. Any other status does nothing.
        /// </summary>
        void AfterAward(float _delayTime)
        {
            if(m_CurrentData.Status == G96_Define.SGCmdStatus.Process)
            {
                DOVirtual.DelayedCall(_delayTime, delegate {
                    SwitchProcessStatus(ProcessStatus.WaitClick);
                });
            }
            else if(m_CurrentData.Status == G96_Define.SGCmdStatus.End)
            {
                DOVirtual.DelayedCall(1f, delegate {
                    SwitchProcessStatus(ProcessStatus.Settle);
                });
            }
        }

        /// <summary>
        /// Unsubscribes itself so it runs once per round. The info panel it shows is closed by
        /// OnClickInfoOK.
        /// </summary>
        void TransToBonus()
        {
            m_OpeningBoardAnimeEvent.Event_TransitionChance -= TransToBonus;
            m_TransitionCtrl.ActiveMGObj(false);
            m_TransitionCtrl.ActiveSGObj(true);
            m_BonusInfo.SetActive(true);
        }
        /// <summary>
        /// Picking is enabled only once the opening board has finished.
        /// </summary>
        void OpeningBoardEnd()
        {
            m_OpeningBoardAnimeEvent.Event_AnimeEnd -= OpeningBoardEnd;
            m_OpeningBoardAnimeEvent.gameObject.SetActive(false);
            PlayBGM();
            SwitchProcessStatus(ProcessStatus.WaitClick);
        }
        /// <summary>
        /// Resets every item, switches back to the main-game objects, and sends TotalWin to the
        /// down bar as its win number.
        /// </summary>
        void TransToMainGame()
        {
            m_YouWinBoardAnimeEvent.Event_TransitionChance -= TransToMainGame;
            for (int i = 0; i < m_ItemCtrlAry.Length; i++)
            {
                m_ItemCtrlAry[i].ResetAnimator();
            }
            m_TransitionCtrl.ActiveMGObj(true);
            m_TransitionCtrl.ActiveSGObj(false);
            G96_OutputArgs WinData = new G96_OutputArgs();
            WinData.OutputType = OutputType.DownBar_SetWinNumber;
            WinData.WinNumAnimeTarget = m_CurrentData.TotalWin;
            m_InputCtrl.UIOutput(WinData);
        }
        void YouWinBoardEnd()
        {
            m_YouWinBoardAnimeEvent.Event_AnimeEnd -= YouWinBoardEnd;
            m_YouWinBoardAnimeEvent.gameObject.SetActive(false);
            FinishBouns();
        }

        /// <summary>
        /// Detaches itself so the init command is sent only once, however often the board loops;
        /// the Init reply reaches CmdCallBack.
        /// </summary>
        void SendCmdWhenBoardLoop()
        {
            m_OpeningBoardAnimeEvent.Event_OpeningBoardLoop -= SendCmdWhenBoardLoop;
            G96_SendCmdArgs data = new G96_SendCmdArgs();
            data.CmdType = QUAVATO.GenericGameDataSet.CmdType.BINGO_SG;
            data.Sg_ID = m_AwardCtrl.CurrentSGID;
            data.TotalBet = 0;
            if (Event_SendCmd != null)
            {
                Event_SendCmd(data);
            }
        }
        /// <summary>
        /// The picked item's result animation ending starts the award step.
        /// </summary>
        void ResultShowEnd()
        {
            SwitchProcessStatus(ProcessStatus.Award);
        }
        void PlayBGM()
        {
            // The handle is kept so EndStatus can stop the music.
            m_BGM = SlotAudioManager.Instance.PlayLoop("bonus_music");
            m_BGM.volume = m_fBonusGameBGMVolume;
        }
        void ActiveAllSelectBtn(bool _active)
        {
            for (int i = 0; i < m_ItemCtrlAry.Length; i++)
            {
                m_ItemCtrlAry[i].ActiveBtn(_active);
            }
        }
        /// <summary>
        /// Returns true if any AwardChangeAry entry is positive; a null array returns false.
        /// </summary>
        bool CheckHaveAwardChange()
        {
            bool result = false;
            if(m_CurrentData.AwardChangeAry != null)
            {
                for(int i = 0; i < m_CurrentData.AwardChangeAry.Length; i++)
                {
                    if(m_CurrentData.AwardChangeAry[i] > 0)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
    }

}
