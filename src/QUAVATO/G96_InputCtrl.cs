/*
 * Runs the bottom bar's input state for this bingo game on top of the shared down-bar input
 * controller. Output messages arrive through UIOutput and set m_Status. Player clicks and auto
 * play read m_Status, set it back to Idle, and report the action outward as DownBarInputUIArgs
 * through Event_UserInput. An auto-play counter in m_iCurrentAutoPlayTime lets CheckAutoPlay press
 * play or collect for the player. A value of -1 means the counter never runs out. The bet index
 * selects a line bet from the list, and the total bet is always line bet times m_iMaxLine.
 */
using System;
using UnityEngine;
using QUAVATO.GenericGameDataSet;
using System.Collections.Generic;

namespace QUAVATO
{
    /// <summary>
    /// COPY. 輸入控制器
    /// </summary>
    public class G96_InputCtrl : GG_DownBarInputCtrl
    {
        /// <summary>
        /// The base m_DownBarCtrl cast to the game's own bar type. Init must run before any
        /// bingo-specific button or status call, or this stays null.
        /// </summary>
        private G96_DownBarCtrl m_BingoDownbarCtrl;

        public override void Init()
        {
            base.Init();
            // The cast gives null if the bar is not a G96_DownBarCtrl, and the two listener lines
            // below would then throw.
            m_BingoDownbarCtrl = m_DownBarCtrl as G96_DownBarCtrl;

            m_BingoDownbarCtrl.ExtraBuyButton.onClick.AddListener(OnClickExtraBuy);
            m_BingoDownbarCtrl.CollectButton.onClick.AddListener(OnClickCollectBtn);
        }

        /// <summary>
        /// Stores the new auto-play count. A count of 0 ends auto play and restores the bar that
        /// fits m_Status. Any other count shows the auto-play bar and may act at once.
        /// </summary>
        protected override void ChangeAutoPlay(DownBarOuputUIArgs _args)
        {
            m_iCurrentAutoPlayTime = _args.AutoPlayTime;

            if (_args.AutoPlayTime == 0)
            {
                switch (m_Status)
                {
                    case InputStatus.CanPlay:
                        m_DownBarCtrl.NormalStatus();
                        break;
                    case InputStatus.CanCollect:
                        m_BingoDownbarCtrl.OnlyCollectStatus();
                        break;
                    case InputStatus.Idle:
                        m_DownBarCtrl.DontTouchStatus();
                        break;
                    default:
                        break;
                }

                // Listeners are told auto play is off only when the count is 0, and only if
                // someone is subscribed.
                if (GenericGDK.Instance.Event_AutoPlayActive != null)
                {
                    GenericGDK.Instance.Event_AutoPlayActive(false);
                }
            }
            else
            {
                m_DownBarCtrl.AutoPlayStatus(m_iCurrentAutoPlayTime);
                // If the status is already CanPlay or CanCollect, this presses the button right
                // away instead of waiting for the next status change.
                CheckAutoPlay();
            }
        }

        /// <summary>
        /// Returns true while auto play is running, meaning a count above 0 or -1. Example: with a
        /// count of 3 in CanPlay, the count drops to 2, the status becomes Idle, and PlayBtn is
        /// sent, then AutoPlayChange with 2. In CanCollect it sends only the collect input and does
        /// not spend a count. In Idle it does nothing but still returns true.
        /// </summary>
        protected override bool CheckAutoPlay()
        {
            var Ret = m_iCurrentAutoPlayTime > 0 || m_iCurrentAutoPlayTime == -1;
            if (Ret)
            {
                DownBarInputUIArgs DownbarArgs = null;
                switch (m_Status)
                {
                    case InputStatus.CanPlay:
                        // -1 stands for unlimited auto play, so it is never decremented.
                        if (m_iCurrentAutoPlayTime != -1)
                            m_iCurrentAutoPlayTime--;

                        // The bar shows the remaining count after this round is spent.
                        m_DownBarCtrl.AutoPlayStatus(m_iCurrentAutoPlayTime);
                        //Button_RED自動扣除沒搞懂會去哪，所以先用這方法自己把Input改成Idle
                        m_Status = InputStatus.Idle;

                        DownbarArgs = new DownBarInputUIArgs();
                        DownbarArgs.InputType = InputType.DownBar_PlayBtn;
                        if (Event_UserInput != null)
                        {
                            Event_UserInput(DownbarArgs);
                        }

                        // A second message carries the new count, so the receiver can keep its
                        // copy in step.
                        DownbarArgs = new DownBarInputUIArgs();
                        DownbarArgs.InputType = InputType.DownBar_AutoPlayChange;
                        DownbarArgs.AutoPlayTime = m_iCurrentAutoPlayTime;
                        if (Event_UserInput != null)
                        {
                            Event_UserInput(DownbarArgs);
                        }
                        break;
                    case InputStatus.CanCollect:
                        //Button_RED自動扣除沒搞懂會去哪，所以先用這方法自己把Input改成Idle
                        m_Status = InputStatus.Idle;

                        DownbarArgs = new DownBarInputUIArgs();
                        DownbarArgs.InputType = InputType.BingoDownBar_CollectBtn;
                        if (Event_UserInput != null)
                        {
                            Event_UserInput(DownbarArgs);
                        }
                        break;
                    default:
                        break;
                }
            }

            // With a count of 1 in CanPlay, this round lowers it to 0, so listeners get false even
            // though the method still returns true and a play was sent.
            if (GenericGDK.Instance.Event_AutoPlayActive != null)
            {
                if (m_iCurrentAutoPlayTime == 0)
                {
                    GenericGDK.Instance.Event_AutoPlayActive(false);
                }
                else
                {
                    GenericGDK.Instance.Event_AutoPlayActive(Ret);
                }
            }

            return Ret;
        }

        /// <summary>
        /// The base class handles the shared outputs first. Only the bingo-specific output types
        /// are handled here.
        /// </summary>
        public override void UIOutput(OutputUIArgs _outputArgs, Action _callBack = null)
        {
            base.UIOutput(_outputArgs, _callBack);
            // Null when the output is not a G96_OutputArgs. Only SetGaming reads it, and SetGaming
            // guards against null.
            G96_OutputArgs Args = _outputArgs as G96_OutputArgs;

            switch (_outputArgs.OutputType)
            {
                case OutputType.BingoDownBar_ExtraBuyStatus:
                    ExtraBuyStatus();
                    break;
                case OutputType.BingoDownBar_SetGaming:
                    SetGaming(Args);
                    break;
                case OutputType.BingoDownBar_BlackBuyCollect:
                    BlackBuyCollect();
                    break;
                case OutputType.BingoDownBar_OnlyCollectStatus:
                    OnlyCollectStatus();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Idle stops auto play from pressing anything while the extra-buy bar is up.
        /// </summary>
        private void ExtraBuyStatus()
        {
            m_Status = InputStatus.Idle;
            m_BingoDownbarCtrl.ExtraBuyStatus();
        }

        private void SetGaming(G96_OutputArgs _args)
        {
            if (_args == null)
                return;

            m_BingoDownbarCtrl.SetGaming(_args.Gaming, _args.IsShowGaming);
        }

        /// <summary>
        /// Locks the bar and sets Idle, the same as after a collect or extra-buy click.
        /// </summary>
        private void BlackBuyCollect()
        {
            m_Status = InputStatus.Idle;
            m_BingoDownbarCtrl.ExtraBuyDontTouchStatus();
        }

        /// <summary>
        /// CanCollect has to be set before CheckAutoPlay, which reads it. With auto play on, the
        /// collect is sent for the player and the collect-only bar is never shown.
        /// </summary>
        private void OnlyCollectStatus()
        {
            m_Status = InputStatus.CanCollect;

            if (!CheckAutoPlay())
            {
                m_BingoDownbarCtrl.OnlyCollectStatus();
            }
        }

        /// <summary>
        /// Setting Idle and locking the bar before sending the input means a second click, or auto
        /// play, cannot send another collect until a later output reopens the status.
        /// </summary>
        public void OnClickCollectBtn()
        {
            m_Status = InputStatus.Idle;
            m_BingoDownbarCtrl.ExtraBuyDontTouchStatus();
            DownBarInputUIArgs DownbarArgs = new DownBarInputUIArgs();
            DownbarArgs.InputType = InputType.BingoDownBar_CollectBtn;
            if (Event_UserInput != null)
            {
                Event_UserInput(DownbarArgs);
            }
        }

        /// <summary>
        /// Follows the same lock-then-send order as the collect click, but sends the extra-buy
        /// input type.
        /// </summary>
        public void OnClickExtraBuy()
        {
            m_Status = InputStatus.Idle;
            m_BingoDownbarCtrl.ExtraBuyDontTouchStatus();
            DownBarInputUIArgs DownbarArgs = new DownBarInputUIArgs();
            DownbarArgs.InputType = InputType.BingoDownBar_ExtraBuyBtn;
            if (Event_UserInput != null)
            {
                Event_UserInput(DownbarArgs);
            }
        }

        /// <summary>
        /// Only the first entry of the list is used, so the list must hold at least one element. If
        /// that entry is null, the earlier bet list, line count and index are kept.
        /// </summary>
        protected override void SetBetList(List<GenericGDK.BetListData> _argsList)
        {
            if (_argsList[0] != null)
            {
                // The suggested index becomes the current bet. It must lie inside LineBetList, or
                // the lookups below throw.
                m_dLineBetList = new List<double>(_argsList[0].LineBetList.ToArray());
                m_iMaxLine = _argsList[0].MaxLine;
                m_iCurrentBetIndex = _argsList[0].SugBetIndex;
            }

            // Refreshes the bar text and colour before the initial bet is reported.
            CheckAndChangeBetInfo();

            DownBarInputUIArgs DownbarArgs = new DownBarInputUIArgs();
            DownbarArgs.InputType = InputType.DownBar_BetInit;
            // Example: a line bet of 0.5 with 20 lines gives a total bet of 10.
            DownbarArgs.TotalBet = m_dLineBetList[m_iCurrentBetIndex] * m_iMaxLine;
            DownbarArgs.LineBet = m_dLineBetList[m_iCurrentBetIndex];
            if (Event_UserInput != null)
            {
                Event_UserInput(DownbarArgs);
            }
        }

        /// <summary>
        /// Colours the bet red only when the total bet is strictly greater than the coin. A bet
        /// equal to the coin stays white.
        /// </summary>
        protected override void OnUserCoinChange(double _coin)
        {
            if (m_dLineBetList[m_iCurrentBetIndex] * m_iMaxLine > _coin)
            {
                m_DownBarCtrl.SetBetColor(Color.red);
            }
            else
            {
                m_DownBarCtrl.SetBetColor(Color.white);
            }
        }

        protected override void CheckAndChangeBetInfo()
        {
            Color TextColor = new Color();
            // Stays false when no checker is subscribed, so the bet is then shown in red.
            bool Result = false;

            if(GenericGDK.Instance.Event_CheckUserCoinBiggerBet != null)
            {
                Result = GenericGDK.Instance.Event_CheckUserCoinBiggerBet(m_dLineBetList[m_iCurrentBetIndex] * m_iMaxLine);
            }
            if (Result)
            {
                TextColor = Color.white;
            }
            else
            {
                TextColor = Color.red;
            }

            m_DownBarCtrl.SetBetInfo(m_iMaxLine, m_dLineBetList[m_iCurrentBetIndex], m_iMaxLine * m_dLineBetList[m_iCurrentBetIndex], TextColor);
        }

        /// <summary>
        /// 增加押注
        /// </summary>
        public override void OnClickAddBet()
        {
            if (SlotAudioManager.Instance != null)
            {
                SlotAudioManager.Instance.PlayOnce("add_bet");
            }

            // Example: with 5 bets at index 4, 5 is not below 5, so the bet is already at the top.
            // Listeners get the current total, and no AddBet input is sent.
            if ((m_iCurrentBetIndex + 1) < (m_dLineBetList.Count))
            {
                m_iCurrentBetIndex++;
                CheckAndChangeBetInfo();
            }
            else
            {
                if (GenericGDK.Instance.Event_MaxBetClickAddBet != null)
                {
                    GenericGDK.Instance.Event_MaxBetClickAddBet(m_dLineBetList[m_iCurrentBetIndex] * m_iMaxLine);
                }
                return;
            }

            DownBarInputUIArgs DownbarArg = new DownBarInputUIArgs();
            DownbarArg.InputType = InputType.DownBar_AddBetBtn;
            DownbarArg.TotalBet = m_dLineBetList[m_iCurrentBetIndex] * m_iMaxLine;
            DownbarArg.LineBet = m_dLineBetList[m_iCurrentBetIndex];
            if (Event_UserInput != null)
            {
                Event_UserInput(DownbarArg);
            }
        }

        /// <summary>
        /// 減少下注
        /// </summary>
        public override void OnClickDecBet()
        {
            if (SlotAudioManager.Instance != null)
            {
                SlotAudioManager.Instance.PlayOnce("dec_bet");
            }

            // At index 0 nothing changes, yet the DecBet input is still sent below with the
            // unchanged bet. The bet tips are hidden only when the bet really drops.
            if (m_iCurrentBetIndex > 0)
            {
                m_iCurrentBetIndex--;
                m_DownBarCtrl.BetTipBronzeActive(false);
                m_DownBarCtrl.BetTipActive(false);
                CheckAndChangeBetInfo();
            }

            // Sent in both cases, carrying the total after any change.
            DownBarInputUIArgs DownbarArg = new DownBarInputUIArgs();
            DownbarArg.InputType = InputType.DownBar_DecBetBtn;
            DownbarArg.TotalBet = m_dLineBetList[m_iCurrentBetIndex] * m_iMaxLine;
            DownbarArg.LineBet = m_dLineBetList[m_iCurrentBetIndex];
            if (Event_UserInput != null)
            {
                Event_UserInput(DownbarArg);
            }
        }

        /// <summary>
        /// 最大下注
        /// </summary>
        public override void OnClickMaxBet()
        {
            if (SlotAudioManager.Instance != null)
            {
                SlotAudioManager.Instance.PlayOnce("add_bet");
            }

            // Scans from the highest bet down to the first one the coin covers. If none fits, or
            // no checker is subscribed, the index stays 0.
            m_iCurrentBetIndex = 0;
            for (int i = m_dLineBetList.Count - 1; i >= 0; i--)
            {
                if (GenericGDK.Instance.Event_CheckUserCoinBiggerBet != null && GenericGDK.Instance.Event_CheckUserCoinBiggerBet(m_dLineBetList[i] * m_iMaxLine))
                {
                    if (i != m_iCurrentBetIndex)
                    {
                        m_iCurrentBetIndex = i;
                    }
                    break;
                }
            }
            // Recolours the bet for the chosen index before MaxBetBtn reports it.
            CheckAndChangeBetInfo();

            DownBarInputUIArgs DownbarArg = new DownBarInputUIArgs();
            DownbarArg.InputType = InputType.DownBar_MaxBetBtn;
            DownbarArg.TotalBet = m_dLineBetList[m_iCurrentBetIndex] * m_iMaxLine;
            DownbarArg.LineBet = m_dLineBetList[m_iCurrentBetIndex];
            if (Event_UserInput != null)
            {
                Event_UserInput(DownbarArg);
            }
        }

        /// <summary>
        /// Hides or shows the whole bar object, not just its buttons.
        /// </summary>
        public void ActiveDownbar(bool _active)
        {
            m_DownBarCtrl.gameObject.SetActive(_active);
        }
    }
}
