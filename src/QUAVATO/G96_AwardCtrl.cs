/*
 * Drives the bingo award presentation. Each time a falling ball or an extra-bought ball is marked
 * on the cards, it takes the next queued award record, shows its prewin and win effects, plays a
 * sound sized by the odds, pushes the running total to the down bar, and waits before handling the
 * next record. Callers set the award queues and SG status beforehand. The balls system then calls
 * in through the events subscribed in Init, and control goes back through AfterShowFallBallAward
 * or Event_ExtraBuyAwardEnd. A jackpot win is deferred through a flag to the next fall-ball pass,
 * and the animation-end event resumes that pass.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G96_AwardCtrl : GG_AwardControllerBase
    {
        /// <summary>
        /// Raised by ExtraBuyShowAward only when the extra-buy queue is empty and its last
        /// presentation has finished.
        /// </summary>
        public Action Event_ExtraBuyAwardEnd;
        /// <summary>
        /// Invoked with false when an award sound starts and with true from StopAwardSound, so a
        /// listener can lower and later restore the background music.
        /// </summary>
        public Action<bool> Event_AwardAdjustBGM;

        [SerializeField]
        private G96_BallsSystem m_BallsSystem;
        [SerializeField]
        private G96_CardSystem m_CardSystem;
        [SerializeField]
        private G96_OddsTableSystem m_OddsTableSystem;
        [SerializeField]
        private GG_DownBarInputCtrl m_InputCtrl;
        /// <summary>
        /// Delay in seconds before control goes back to the balls system while big-line prewins are
        /// still pending.
        /// </summary>
        [SerializeField]
        private float m_fNextBallPrewinWaiting = 0.5f;
        [SerializeField]
        private float m_fDelayAnnounce = 0.5f;
        [SerializeField]
        private float m_fShowNoWinExtraBallTime = 0.5f;
        /// <summary>
        /// Duration given to the down-bar win counter when JackpotAward adds the jackpot amount.
        /// </summary>
        [SerializeField]
        private float m_fJpCountingTime = 8f;
        //jackpot
        [SerializeField]
        private G96_JackpotSystem m_InGameJpSystem;
        [SerializeField]
        private G96_OldMenCtrl m_OldMenCtrl;
        [SerializeField]
        private G96_AnimationEvent m_JackpotAnimeEvent;
        [SerializeField]
        private Text m_JackpotBoardNumber;
        [SerializeField]
        private GameObject m_BingoBoard;
        //額外加碼獎項
        [SerializeField]
        private GameObject m_ExtraBuyFlyParticle;
        [SerializeField]
        private GameObject m_ExtraBuyFrame;
        [SerializeField]
        private ParticleSystem m_ExtraBuyMarkParticle;
        [SerializeField]
        private float m_fExtraBuyFlyTime = 0.5f;
        [SerializeField]
        private float m_fExtraBuyDelayShowAward = 0.5f;

        /// <summary>
        /// Handle of the award sound started by OddsAwardTimeAndPlaySound, kept so StopAwardSound
        /// can stop it; null when no award sound is playing.
        /// </summary>
        private AudioSource m_AwardSound;
        /// <summary>
        /// -1 means no SG; CheckAndAnnounceSG and CheckNextSG act only when the value is 0 or more.
        /// </summary>
        private int m_iCurrentSGID = -1; //目前正在顯示獎項演出的sg
        private int m_iFallIndex = -1; //目前正在下落的球索引
        /// <summary>
        /// Set by MarkNumber or MarkExtraBuyNumber and handed to the card and odds-table win
        /// effects.
        /// </summary>
        private int m_iMarkNumIndexInCard = -1; //球號在盤面上的索引

        /// <summary>
        /// Consumed from the front, and an entry is shown only when its FallIndex matches the ball
        /// now falling, so entries must be ordered by FallIndex.
        /// </summary>
        private List<ShowBallAwardInfo> m_FallBallAwardList; //下落球獎項
        private List<ShowBallAwardInfo> m_ExtraBuyAwardList; //加碼獎項

        /// <summary>
        /// Goes up for each prewin on a line ID above 9 and down when such a line is cancelled or
        /// won; while it is positive, the fall-ball loop waits m_fNextBallPrewinWaiting before
        /// reporting back.
        /// </summary>
        private int m_iBigPrewinCount = 0; //盤面上還剩下幾個大獎線獎項
        private int[] m_aCardSGStatus; //sg在5張盤面上的狀態
        /// <summary>
        /// Set when a win carries a jackpot amount; the next FallBallShowAward call consumes it and
        /// plays the jackpot sequence instead of the next award.
        /// </summary>
        private bool m_bTriggerJp;
        /// <summary>
        /// Total including the jackpot, held until JackpotAward shows it and then reset to 0.
        /// </summary>
        private double m_dJackpotTotalWin = 0d; //jp獎項演出完的贏分
        /// <summary>
        /// Holds the total from SetAwardData until ShowPlatformAward uses it once and clears it.
        /// </summary>
        private double m_dFinalTotalWin = 0d;
        /// <summary>
        /// Both tween fields are non-null only while a presentation wait is pending; SkipAward
        /// kills the pending tween and runs its next step at once.
        /// </summary>
        private Tween m_ExtraBuyAwardEnd;//末尾額外加碼獎項Tween
        private Tween m_FallBallAwardEnd;//末尾下落球獎項Tween
        /// <summary>
        /// Records that at least one extra-buy award played a win effect, so the no-win voice is
        /// skipped when the queue runs out; it is cleared at that point.
        /// </summary>
        private bool m_bIsExtraBuyWin;

        public double CurrentTotalWin { get { return m_dTotalWin; } }
        public int CurrentSGID { get { return m_iCurrentSGID; } }

        /// <summary>
        /// Removes the handlers added in Init and JackpotAward; removing a C# delegate that is not
        /// attached has no effect.
        /// </summary>
        private void OnDestroy()
        {
            m_BallsSystem.Event_ShowAwardAndPrewin -= FallBallMarkNumber;
            m_BallsSystem.Event_ExtraBallShowed -= ExtraBuyMarkNumber;
            m_JackpotAnimeEvent.Event_AnimeEnd -= JackpotEnd;
        }

        /// <summary>
        /// Must run before balls start falling, otherwise marked numbers never reach this class.
        /// </summary>
        public override void Init()
        {
            m_BallsSystem.Event_ShowAwardAndPrewin += FallBallMarkNumber;
            m_BallsSystem.Event_ExtraBallShowed += ExtraBuyMarkNumber;
        }

        public override void SetAwardData(GenericGameDataSet.ShowAwardArgs _args)
        {
            base.SetAwardData(_args);
            m_dFinalTotalWin = _args.TotalWin;
        }

        public override float ShowPlatformAward(bool _useTotalWin = true)
        {
            // The final total replaces the running one and is then zeroed, so a later call without
            // a new SetAwardData works from 0.
            m_dTotalWin = m_dFinalTotalWin;
            m_dFinalTotalWin = 0d;

            return base.ShowPlatformAward(_useTotalWin);
        }

        /// <summary>
        /// 回復已展示的下落獎項
        /// </summary>
        public void Recovery(int[] _ballNumAry, int[] _extraBallNumAry, List<ShowBallAwardInfo> _list)
        {
            //標記球號
            for (int i = 0; i < _ballNumAry.Length; i++) m_CardSystem.MarkNumber(_ballNumAry[i]);
            //標記額外加碼球號
            for (int i = 0; i < _extraBallNumAry.Length; i++) m_CardSystem.MarkNumber(_extraBallNumAry[i]);

            // Redraws awards already shown, with no waits, sounds or big-prewin counting, so a
            // restored round shows the same card and odds-table state.
            for (int i = 0; i < _list.Count; i++)
            {
                ShowBallAwardInfo _currInfo = _list[i];

                //預中獎
                if (_currInfo.PrewinData != null)
                {
                    // ShowPrewin returns a color index that the odds table reuses, so both
                    // highlight the line in the same color.
                    int _iColor = m_CardSystem.ShowPrewin(_currInfo.CardID, _currInfo.PrewinData);
                    m_OddsTableSystem.Prewin(_currInfo.PrewinData.LineID, _iColor);
                }

                //中獎
                if (_currInfo.WinData != null)
                {
                    m_CardSystem.RecoveryWin(_currInfo.CardID, _currInfo.WinData.LineID, _currInfo.WinData.WinAmount);
                    m_OddsTableSystem.BingoRecovery(_currInfo.WinData.LineID);

                    // Each win overwrites the total, so the last win in the list sets the final
                    // value.
                    m_dTotalWin = _currInfo.WinData.TotalWinAmount;

                    var _outputArgs = new GenericGameDataSet.G96_OutputArgs();
                    _outputArgs.OutputType = GenericGameDataSet.OutputType.DownBar_SetWinNumber;
                    _outputArgs.WinNumAnimeTarget = _currInfo.WinData.TotalWinAmount;
                    m_InputCtrl.UIOutput(_outputArgs);
                }
            }
        }

        /// <summary>
        /// 設定SG資訊
        /// </summary>
        public void SetSGInfo(int[] _ary, int _id)
        {
            // The array reference is kept as given and later passed to ShowBonusCover.
            m_aCardSGStatus = _ary;
            m_iCurrentSGID = _id;
        }

        /// <summary>
        /// SG進入結束時資訊
        /// </summary>
        public void SGEndSetting(int[] _ary, int _id, double[] _cardWinAry)
        {
            m_aCardSGStatus = _ary;
            m_iCurrentSGID = _id;
            // Passes false to ShowBonusCover, as CheckAndAnnounceSG does, while RecoverAnnounceSG
            // passes true.
            m_CardSystem.ShowBonusCover(_ary, false);
            m_CardSystem.UpdateAllCardWinNumber(_cardWinAry);
        }

        /// <summary>
        /// 重置賓果獎相關資料
        /// </summary>
        public void ResetBingoAwardData()
        {
            // Clearing the count matters: a leftover positive value would make every later
            // fall-ball pass wait m_fNextBallPrewinWaiting.
            m_aCardSGStatus = null;
            m_iBigPrewinCount = 0;
            m_OddsTableSystem.ResetAll();
        }

        /// <summary>
        /// 設定下落球獎項資料
        /// </summary>
        public void SetFallBallAwardList(List<ShowBallAwardInfo> _list)
        {
            m_FallBallAwardList = _list;
        }

        /// <summary>
        /// 設定額外加碼獎項
        /// </summary>
        public void SetExtraBuyAward(List<ShowBallAwardInfo> _data)
        {
            m_ExtraBuyAwardList = _data;
        }

        /// <summary>
        /// 老人顯示加碼獎項前進入演出
        /// </summary>
        public void StartExtraBuyOldMenShow()
        {
            m_OldMenCtrl.StartShowExtraBall();
        }

        /// <summary>
        /// 老人額外加碼獎項結束
        /// </summary>
        public void EndExtraBuyOldMenShow()
        {
            m_OldMenCtrl.ExtraBuyEnd();
        }

        /// <summary>
        /// Returns true as soon as an SG id is set, but the alarm and BonusTrigger run only after
        /// m_fDelayAnnounce, so the caller gets true before the announcement plays.
        /// </summary>
        public bool CheckAndAnnounceSG()
        {
            bool _result = false;
            if (m_iCurrentSGID >= 0)
            {
                m_CardSystem.ShowBonusCover(m_aCardSGStatus, false);
                // The final false argument makes the DOTween delay follow Time.timeScale instead
                // of ignoring it.
                DOVirtual.DelayedCall(m_fDelayAnnounce, () =>
                {
                    SlotAudioManager.Instance.PlayOnce("bingo_alarm");
                    m_CardSystem.BonusTrigger(m_iCurrentSGID);
                }, false);
                _result = true;
            }

            return _result;
        }

        /// <summary>
        /// Same steps as CheckAndAnnounceSG, but with no delay and with true passed to
        /// ShowBonusCover; it assumes the SG fields were already set.
        /// </summary>
        public void RecoverAnnounceSG()
        {
            m_CardSystem.ShowBonusCover(m_aCardSGStatus, true);
            SlotAudioManager.Instance.PlayOnce("bingo_alarm");
            m_CardSystem.BonusTrigger(m_iCurrentSGID);
        }

        /// <summary>
        /// 確認是否還有sg資料，有則播放sg事件動畫
        /// </summary>
        /// <returns>true:有資料</returns>
        public bool CheckNextSG()
        {
            // Unlike CheckAndAnnounceSG, this leaves the bonus cover unchanged and plays at once.
            bool _result = false;
            if (m_iCurrentSGID >= 0)
            {
                SlotAudioManager.Instance.PlayOnce("bingo_alarm");
                m_CardSystem.BonusTrigger(m_iCurrentSGID);
                _result = true;
            }
            return _result;
        }

        /// <summary>
        /// 跳過獎項演出
        /// </summary>
        public void SkipAward()
        {
            // Order matters: effects and sound stop first, the down bar jumps to the current
            // total, then whichever queue was waiting continues immediately.
            m_CardSystem.StopAllWinEffect();
            StopAwardSound();
            m_BingoBoard.SetActive(false);

            var _outputArgs = new GenericGameDataSet.G96_OutputArgs();
            _outputArgs.OutputType = GenericGameDataSet.OutputType.DownBar_SetWinNumber;
            _outputArgs.WinNumAnimeTarget = m_dTotalWin;
            m_InputCtrl.UIOutput(_outputArgs);

            // Killing the tween drops its callback, so the steps it would have run (hide the skip
            // button, continue the queue) are done here instead.
            if (m_ExtraBuyAwardEnd != null)
            {
                m_ExtraBuyAwardEnd.Kill();
                m_ExtraBuyAwardEnd = null;
                ExtraBuyShowAward();
                DisappearSkipBtn(true);
            }

            // This branch does not hide the skip button; FallBallShowAward continues with the next
            // award for the same ball.
            if (m_FallBallAwardEnd != null)
            {
                m_FallBallAwardEnd.Kill();
                m_FallBallAwardEnd = null;
                FallBallShowAward();
            }
        }

        private void FallBallMarkNumber(int _fallIndex, int _number)
        {
            m_iMarkNumIndexInCard = m_CardSystem.MarkNumber(_number); //標記球號並記錄標記球號的索引
            // Stored so FallBallShowAward shows only entries whose FallIndex equals this ball.
            m_iFallIndex = _fallIndex;
            FallBallShowAward();
        }

        /// <summary>
        /// 顯示下落球的獎項
        /// </summary>
        private void FallBallShowAward()
        {
            // A pending jackpot comes first: the alarm and jackpot trigger play, JackpotAward runs
            // after m_fAnnounceSGTime, and the loop resumes from JackpotEnd, so any remaining
            // award for this ball waits until then.
            if (m_bTriggerJp)
            {
                m_bTriggerJp = false;
                SlotAudioManager.Instance.PlayOnce("bingo_alarm");
                m_OldMenCtrl.JackpotPrewin();
                m_InGameJpSystem.JackpotTrigger(true);
                DOVirtual.DelayedCall(m_fAnnounceSGTime, JackpotAward, false);
                return;
            }

            if (m_FallBallAwardList != null && m_FallBallAwardList.Count > 0 && m_iFallIndex == m_FallBallAwardList[0].FallIndex) //有獎項而且是正在下落的球的獎項
            {
                float _waiting = 0;
                ShowBallAwardInfo _currInfo = m_FallBallAwardList[0];
                m_FallBallAwardList.RemoveAt(0);

                // The entry is removed before it is shown, so any re-entry of this method sees the
                // next entry.
                _waiting = ShowPreWinOrWinEffect(_currInfo, m_iMarkNumIndexInCard);

                // A zero wait means a prewin only or zero odds, so the method recurses at once;
                // for example, two entries with the same FallIndex, a prewin then a win, are both
                // handled for one ball.
                if(_waiting > 0f)
                {
                    m_OldMenCtrl.NormalWin();
                    ShowSkipBtn(_waiting);

                    // The bingo board appears for line ID 17 unless the same win just set a
                    // pending jackpot.
                    if (_currInfo.WinData != null && _currInfo.WinData.LineID == 17 && m_bTriggerJp == false)
                        m_BingoBoard.SetActive(true);

                    //演出完再顯示下顆球的獎項
                    m_FallBallAwardEnd = DOVirtual.DelayedCall(_waiting, () =>
                    {
                        m_FallBallAwardEnd = null;
                        DisappearSkipBtn();
                        m_CardSystem.StopAllWinEffect();
                        StopAwardSound();
                        FallBallShowAward();
                    }, false);
                }
                else
                {
                    FallBallShowAward();
                }

            }
            else if (m_iBigPrewinCount > 0) //等所有球都報完獎
            {
                //還有預中球號，等一下再回報下一顆球
                DOVirtual.DelayedCall(m_fNextBallPrewinWaiting, m_BallsSystem.AfterShowFallBallAward, false);
            }
            else
            {
                m_BallsSystem.AfterShowFallBallAward();
            }
        }

        private void ExtraBuyMarkNumber(int _number)
        {
            // A Vector3.zero result skips the flight and the mark and goes straight to the award
            // step.
            Vector3 _endPos = m_CardSystem.ExtraBuyGetNumPosition(_number);

            if(_endPos == Vector3.zero)
            {
                ExtraBuyShowAward();
                return;
            }

            Vector3 _startPos = m_BallsSystem.BigBallPosition;
            // The middle point passed to SquareBezier takes the start's x and the end's y, with z
            // forced to 0.
            Vector3 _bezier = new Vector3(_startPos.x, _endPos.y, 0f);

            // Turning the object off, moving it and turning it back on starts it again at the new
            // start position.
            m_ExtraBuyFlyParticle.SetActive(false);
            m_ExtraBuyFlyParticle.transform.position = _startPos;
            m_ExtraBuyMarkParticle.transform.position = _endPos;
            m_ExtraBuyFrame.SetActive(false);
            m_ExtraBuyFrame.transform.position = _endPos;

            m_ExtraBuyFlyParticle.SetActive(true);
            SlotAudioManager.Instance.PlayOnce("extra_buy_fly");

            // Tweens t from 0 to 1 over m_fExtraBuyFlyTime and moves the particle along the curve
            // on each update; on completion the number is marked and the award step follows after
            // m_fExtraBuyDelayShowAward.
            DOVirtual.Float(0f, 1f, m_fExtraBuyFlyTime, _value =>
            {
                m_ExtraBuyFlyParticle.transform.position = SlotBaseFunc.SquareBezier(_value, _startPos, _bezier, _endPos);
            })
            .OnComplete(() => 
            {
                SlotAudioManager.Instance.PlayOnce("extra_buy_mark");
                m_ExtraBuyMarkParticle.Play();
                m_ExtraBuyFrame.SetActive(true);
                // The marked index is stored before the award step, which passes it to
                // ShowPreWinOrWinEffect.
                m_iMarkNumIndexInCard = m_CardSystem.MarkExtraBuyNumber();

                DOVirtual.DelayedCall(m_fExtraBuyDelayShowAward, ExtraBuyShowAward, false);
            });

        }

        private void ExtraBuyShowAward()
        {
            float _waiting = m_fShowNoWinExtraBallTime;
            // Each call takes at most one entry: a win waits and then calls back in, and a non-win
            // recurses at once, so the queue drains in order and the end event fires only once it
            // is empty.
            if (m_ExtraBuyAwardList != null && m_ExtraBuyAwardList.Count > 0)
            {
                ShowBallAwardInfo _currInfo = m_ExtraBuyAwardList[0];
                m_ExtraBuyAwardList.RemoveAt(0);

                _waiting = ShowPreWinOrWinEffect(_currInfo, m_iMarkNumIndexInCard);

                if (_waiting > 0f)
                {
                    // The mark frame is hidden once a win effect begins.
                    m_ExtraBuyFrame.SetActive(false);

                    m_bIsExtraBuyWin = true;
                    m_OldMenCtrl.ExtraBuyCheer();

                    ShowSkipBtn(_waiting);

                    if (_currInfo.WinData != null && _currInfo.WinData.LineID == 17)
                        m_BingoBoard.SetActive(true);

                    //演出完再顯示下顆球的獎項
                    m_ExtraBuyAwardEnd = DOVirtual.DelayedCall(_waiting, () => 
                    {
                        m_ExtraBuyAwardEnd = null;
                        DisappearSkipBtn(true);
                        m_CardSystem.StopAllWinEffect();
                        StopAwardSound();
                        ExtraBuyShowAward();
                    }, false);
                }
                else
                {
                    ExtraBuyShowAward();
                }
                return;
            }
            else if(m_bIsExtraBuyWin)
            {
                m_bIsExtraBuyWin = false;
            }
            else
            {
                PlayExtraBuyGarbageVoice();
            }

            if (Event_ExtraBuyAwardEnd != null)
                Event_ExtraBuyAwardEnd.Invoke();
        }

        /// <summary>
        /// 根據獎項顯示預中或中獎
        /// </summary>
        /// <returns>獎項演出時間</returns>
        private float ShowPreWinOrWinEffect(ShowBallAwardInfo _info, int _numIndex)
        {
            // Returns the win's presentation time taken from its odds, or 0 when there is only a
            // prewin; callers treat 0 as continue at once.
            float _waiting = 0f;

            //顯示預中獎圖
            if (_info.PrewinData != null)
            {
                ShowBallAwardInfo.PrewinInfo _preInfo = _info.PrewinData;
                int _iColor = m_CardSystem.ShowPrewin(_info.CardID, _preInfo);
                m_OddsTableSystem.Prewin(_preInfo.LineID, _iColor);

                //取消預中
                if (_preInfo.CancelPrewinLineAry != null && _preInfo.CancelPrewinLineAry.Length > 0)
                {
                    m_OddsTableSystem.CancelPrewin(_preInfo.CancelPrewinLineAry, _iColor);
                    for (int i = 0; i < _preInfo.CancelPrewinLineAry.Length; i++)
                    {
                        if (_preInfo.CancelPrewinLineAry[i] > 9)
                        {
                            m_iBigPrewinCount -= 1;
                        }
                    }
                }
                    
                if (_preInfo.LineID > 9)
                {
                    m_iBigPrewinCount += 1;
                }
            }

            //顯示中獎演出
            if (_info.WinData != null)
            {
                ShowBallAwardInfo.WinInfo _winInfo = _info.WinData;
                // This call also starts the award sound and asks listeners to lower the background
                // music.
                _waiting = OddsAwardTimeAndPlaySound(_winInfo.Odds);
 
                //卡牌中獎演出
                m_CardSystem.ShowWin(_info.CardID, _winInfo.LineID, _winInfo.WinAmount, m_iMarkNumIndexInCard);

                //聲音
                DOVirtual.DelayedCall(1f, () => { SpeakWinVoice(_winInfo.LineID); }, false);

                m_OddsTableSystem.Bingo(_winInfo.LineID, _numIndex);

                //取消賓果
                if (_winInfo.CancelHitLineAry != null && _winInfo.CancelHitLineAry.Length > 0)
                {
                    m_OddsTableSystem.CancelWin(_winInfo.CancelHitLineAry);
                }

                // With a jackpot, the shown total leaves the jackpot out until JackpotAward; for
                // example, a total of 5000 with a jackpot of 3000 shows 2000 now and 5000 later.
                if (_winInfo.JackpotAward > 0d)
                {
                    m_bTriggerJp = true;
                    m_JackpotBoardNumber.text = _winInfo.JackpotAward.ToString("N0");
                    m_InGameJpSystem.PlayerGetJackpotAward(0, _winInfo.JackpotAward);
                    m_dJackpotTotalWin = _winInfo.TotalWinAmount;
                    m_dTotalWin = _winInfo.TotalWinAmount - _winInfo.JackpotAward;
                }
                else
                {
                    m_dTotalWin = _winInfo.TotalWinAmount;
                }

                // Pairs with the increment made when this big line's prewin was shown.
                if(_winInfo.LineID > 9) m_iBigPrewinCount -= 1;

                // The down bar counts up to the new total over the same time as the award wait.
                var _outputArgs = new GenericGameDataSet.G96_OutputArgs();
                _outputArgs.OutputType = GenericGameDataSet.OutputType.DownBar_PlayWinAnime;
                _outputArgs.WinNumAnimeTarget = m_dTotalWin;
                _outputArgs.WinAnimeTime = _waiting;
                m_InputCtrl.UIOutput(_outputArgs);
            }

            return _waiting;
        }

        /// <summary>
        /// 確認是否顯示跳過動畫按鈕
        /// </summary>
        private void ShowSkipBtn(float _awardTime)
        {
            // The skip button appears after m_fDelayShowSkipTime, and only when the award lasts
            // longer than that delay, so short awards never offer a skip.
            if (_awardTime > m_fDelayShowSkipTime)
            {
                DOVirtual.DelayedCall(m_fDelayShowSkipTime, () => 
                {
                    var _outputArgs = new GenericGameDataSet.G96_OutputArgs();
                    _outputArgs.OutputType = GenericGameDataSet.OutputType.DownBar_ShowSkipBtn;
                    m_InputCtrl.UIOutput(_outputArgs);
                }, false);
            }
        }

        /// <summary>
        /// 消失跳過按鈕
        /// </summary>
        private void DisappearSkipBtn(bool _extraBuying = false)
        {
            var _outputArgs = new GenericGameDataSet.G96_OutputArgs();

            // The down-bar output type depends on whether the call comes from the extra-buy flow.
            if(_extraBuying)
                _outputArgs.OutputType = GenericGameDataSet.OutputType.BingoDownBar_BlackBuyCollect;
            else
                _outputArgs.OutputType = GenericGameDataSet.OutputType.DownBar_BlackAllBtn;

            m_InputCtrl.UIOutput(_outputArgs);
        }

        private void StopAwardSound()
        {
            // Restores the background music first, then stops and forgets the award sound; a
            // repeated call only raises the music event again because the handle is already
            // cleared.
            if (Event_AwardAdjustBGM != null)
            {
                Event_AwardAdjustBGM(true);
            }

            if (m_AwardSound != null)
            {
                SlotAudioManager.Instance.Stop(m_AwardSound);
                m_AwardSound = null;
            }
        }

        /// <summary>
        /// Subscribes to the animation-end event here and unsubscribes in JackpotEnd, so each
        /// jackpot gets one callback; the down bar counts to the full total, jackpot included, over
        /// m_fJpCountingTime.
        /// </summary>
        private void JackpotAward()
        {
            m_InGameJpSystem.JackpotTrigger(false);
            m_OldMenCtrl.JackpotWin();
            m_JackpotAnimeEvent.gameObject.SetActive(true);
            m_JackpotAnimeEvent.Event_AnimeEnd += JackpotEnd;

            var _outputArgs = new GenericGameDataSet.G96_OutputArgs();
            _outputArgs.OutputType = GenericGameDataSet.OutputType.DownBar_PlayWinAnime;
            m_dTotalWin = m_dJackpotTotalWin;
            _outputArgs.WinNumAnimeTarget = m_dTotalWin;
            _outputArgs.WinAnimeTime = m_fJpCountingTime;
            m_InputCtrl.UIOutput(_outputArgs);

            m_dJackpotTotalWin = 0d;
        }

        /// <summary>
        /// m_bTriggerJp is already cleared, so FallBallShowAward goes on with the next award for
        /// the current ball, or reports back if there is none.
        /// </summary>
        private void JackpotEnd()
        {
            m_JackpotAnimeEvent.Event_AnimeEnd -= JackpotEnd;
            m_JackpotAnimeEvent.gameObject.SetActive(false);
            m_OldMenCtrl.JPBackToIdle();

            FallBallShowAward();
            m_InGameJpSystem.AllPoolCounter();
        }

        /// <summary>
        /// Checks the odds from the top tier down; for example, odds 450 hit the &gt;= 400 branch,
        /// play bingo_win6 and return 5, while odds of 0 or less play nothing, leave the music
        /// event untouched and return 0.
        /// </summary>
        private float OddsAwardTimeAndPlaySound(double _odds)
        {
            if (_odds >= 1500d)
            {
                if (Event_AwardAdjustBGM != null)
                {
                    Event_AwardAdjustBGM(false);
                }
                m_AwardSound = SlotAudioManager.Instance.PlayOnce("bingo_win8", null, false);
                return 15f;
            }
            else if (_odds >= 800d)
            {
                if (Event_AwardAdjustBGM != null)
                {
                    Event_AwardAdjustBGM(false);
                }
                m_AwardSound = SlotAudioManager.Instance.PlayOnce("bingo_win7", null, false);
                return 7f;
            }
            else if (_odds >= 400d)
            {
                if (Event_AwardAdjustBGM != null)
                {
                    Event_AwardAdjustBGM(false);
                }
                m_AwardSound = SlotAudioManager.Instance.PlayOnce("bingo_win6", null, false);
                return 5f;
            }
            else if (_odds >= 200d)
            {
                if (Event_AwardAdjustBGM != null)
                {
                    Event_AwardAdjustBGM(false);
                }
                m_AwardSound = SlotAudioManager.Instance.PlayOnce("bingo_win5", null, false);
                return 4f;
            }
            else if (_odds >= 80d)
            {
                if (Event_AwardAdjustBGM != null)
                {
                    Event_AwardAdjustBGM(false);
                }
                m_AwardSound = SlotAudioManager.Instance.PlayOnce("bingo_win4", null, false);
                return 3f;
            }
            else if (_odds >= 30d)
            {
                if (Event_AwardAdjustBGM != null)
                {
                    Event_AwardAdjustBGM(false);
                }
                m_AwardSound = SlotAudioManager.Instance.PlayOnce("bingo_win3", null, false);
                return 2f;
            }
            else if (_odds >= 10d)
            {
                if (Event_AwardAdjustBGM != null)
                {
                    Event_AwardAdjustBGM(false);
                }
                m_AwardSound = SlotAudioManager.Instance.PlayOnce("bingo_win2", null, false);
                return 2f;
            }
            else if (_odds > 0d)
            {
                if (Event_AwardAdjustBGM != null)
                {
                    Event_AwardAdjustBGM(false);
                }
                m_AwardSound = SlotAudioManager.Instance.PlayOnce("bingo_win1", null, false);
                return 2f;
            }
            return 0f;
        }

        /// <summary>
        /// Plays a voice clip chosen by line shape; line IDs not listed in the switch play no
        /// voice.
        /// </summary>
        private void SpeakWinVoice(int _lineID)
        {
            switch ((G96_Define.OddsLine)_lineID)
            {
                case G96_Define.OddsLine.TopOneLine:
                case G96_Define.OddsLine.MidOneLine:
                case G96_Define.OddsLine.BtmOneLine:
                    SlotAudioManager.Instance.PlayOnce("bingo_v_win1");
                    break;
                case G96_Define.OddsLine.TurnVLine:
                case G96_Define.OddsLine.VLine:
                    SlotAudioManager.Instance.PlayOnce("bingo_v_win2");
                    break;
                case G96_Define.OddsLine.CrossLine:
                    SlotAudioManager.Instance.PlayOnce("bingo_v_win3");
                    break;
                case G96_Define.OddsLine.TurnHatLine:
                case G96_Define.OddsLine.HatLine:
                    SlotAudioManager.Instance.PlayOnce("bingo_v_win4");
                    break;
                case G96_Define.OddsLine.SquareLine:
                    SlotAudioManager.Instance.PlayOnce("bingo_v_win5");
                    break;
                case G96_Define.OddsLine.DoubleXLine:
                    SlotAudioManager.Instance.PlayOnce("bingo_v_win6");
                    break;
                case G96_Define.OddsLine.TopMidTwoLine:
                case G96_Define.OddsLine.MidBtmTwoLine:
                case G96_Define.OddsLine.TopBtmTwoLine:
                    SlotAudioManager.Instance.PlayOnce("bingo_v_win7");
                    break;
                case G96_Define.OddsLine.HLine:
                    SlotAudioManager.Instance.PlayOnce("bingo_v_win8");
                    break;
                case G96_Define.OddsLine.MountainLine:
                    SlotAudioManager.Instance.PlayOnce("bingo_v_win9");
                    break;
                case G96_Define.OddsLine.RailLine:
                    SlotAudioManager.Instance.PlayOnce("bingo_v_win10");
                    break;
                case G96_Define.OddsLine.RectLine:
                    SlotAudioManager.Instance.PlayOnce("bingo_v_win11");
                    break;
                case G96_Define.OddsLine.AllBingo:
                    SlotAudioManager.Instance.PlayOnce("bingo_v_win12");
                    break;
            }
        }

        private void PlayExtraBuyGarbageVoice()
        {
            // Unity's integer Random.Range excludes the maximum, so clips 1 to 7 are chosen.
            int _iSoundIndex = UnityEngine.Random.Range(1, 8);
            SlotAudioManager.Instance.PlayOnce("bingo_v_extra_buy_" + _iSoundIndex.ToString());
        }

        /// <summary>
        /// Award record for one ball: a card ID, the FallIndex it belongs to, and an optional
        /// prewin and an optional win, either of which may be null.
        /// </summary>
        public class ShowBallAwardInfo
        {
            public PrewinInfo PrewinData;
            public WinInfo WinData;
            public int FallIndex = -1;
            public int CardID = -1;

            public class PrewinInfo
            {
                public double Odds;
                public int Number;
                public int LineID = -1;
                public int[] CancelPrewinLineAry; //撤銷預中獎項
            }

            public class WinInfo
            {
                /// <summary>
                /// Lines listed here have their bingo highlight withdrawn through CancelWin when
                /// this win is shown.
                /// </summary>
                public int[] CancelHitLineAry; //撤銷賓果
                public double Odds;
                public double WinAmount;
                public double TotalWinAmount;
                public int LineID = -1;

                /// <summary>
                /// A value above 0 starts the jackpot sequence, and TotalWinAmount already includes
                /// it.
                /// </summary>
                public double JackpotAward;
            }
        }
    }
}
