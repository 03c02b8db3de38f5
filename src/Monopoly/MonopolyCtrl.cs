/*
 * Drives one Monopoly-style board event on the client. It builds the board and award panels from
 * the server's initial data, sends roll requests, and replays each server-decided roll as dice and
 * token animation before granting the award for the space the token lands on. Control flows
 * SendRollDiceData → RollDiceCallback → RollDice coroutine → award display → CallEndOfTheRound,
 * which re-arms the roll button or, in auto play, asks the window to roll again. InitGame must
 * finish before a roll is sent, because it sets the flag that SendRollDiceData checks. Shared
 * state includes the server's balances for the round, the next pass-start awards and the coroutine
 * handles that StopRollDiceCoroutine halts. Jackpot info is polled on a timer that reschedules
 * itself, and a flash-sale window opens once both its server data and the sale reward have
 * arrived.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ark;
using Monopoly.UI;

namespace Monopoly
{
    /// <summary>
    /// Controller for the Monopoly.
    /// </summary>
    public class MonopolyCtrl
    {
        //Controllers in MonopolyCtrl.
        public AudioCtrlManager m_AudioCtrl;                                //Controller for sounds and musics.
        public MainGame.MainGameCtrl m_MainGameCtrl;                        //Controller for main game, board and objects, such as space, token and dice.
        public ShowAward.ShowAwardCtrl m_ShowAwardCtrl;                     //Controller for the awards shown.
        public UI.UICtrl m_UICtrl;                                          //Controller for the UIs.
        public Jackpot.JackpotCtrl m_JacpkotCtrl;                           //Controller for the jackpot.
        public EventSystem_MonopolyWindow m_Window;                         //Window Pointer

        /// <summary>
        /// Network connection taken from the NetCnct singleton when this controller is built; every
        /// command here goes through it except GetFlashSale, which reads NetCnct.Instance directly.
        /// </summary>
        NetCnct m_Ctrl = NetCnct.Instance;
        /// <summary>
        /// -1 marks that the server sent no value for this currency. InitGame and RollDice reset
        /// all three to -1 before reading user_info, and GetRewardAndUpdateUserData and
        /// ForceUpdateUserBalance skip any currency still at -1.
        /// </summary>
        private double   m_OneRoundUserCoin   = -1;                             //The final coin in one Round
        private double   m_OneRoundUserGem     = -1;                             //The final gem  in one Round
        private double   m_OneRoundUserTicket  = -1;                             //The final ticket in one Round

        /// <summary>
        /// Handle of the pending jackpot-info request timer started by ProcessJackpotInfo; kept so
        /// that a new schedule can stop the old one first.
        /// </summary>
        Coroutine m_GetInfoCor = null;

        /// <summary>
        /// Set only at the end of InitGame; until then SendRollDiceData logs an error and sends
        /// nothing.
        /// </summary>
        private bool m_bIsInitGame = false;
        /// <summary>
        /// RollDice coroutine started by RollDiceCallback. m_NestedCoroutine holds whichever inner
        /// step RollDice is currently waiting on, and m_FlashSaleCDCoroutine holds the flash-sale
        /// cooldown timer. StopRollDiceCoroutine stops all three.
        /// </summary>
        Coroutine m_RollDiceCoroutine = null;
        Coroutine m_NestedCoroutine = null;
        Coroutine m_FlashSaleCDCoroutine = null;

        //The awards in the pass start spaces after passing
        AwardInfo m_NewPassStartAwardLeft = null;
        /// <summary>
        /// Both are set by RollDice from current_round_reward and future_round_reward, or set to
        /// null when the roll data lacks them. CallEndOfTheRoundCoroutine reads them to switch each
        /// pass-start panel to its next task.
        /// </summary>
        AwardInfo m_NewPassStartAwardRight = null;

        /// <summary>
        /// While true, CallEndOfTheRoundCoroutine starts the next roll itself instead of returning
        /// the button to Idle. Reset, ResetRollButton or running out of dice fragments clear it.
        /// </summary>
        bool m_bIsAutoPlay = false;

        private static MonopolyCtrl _instance = null;                           //Single instance.

        /// <summary>
        /// Flash-sale handshake: this flag records that the sale reward has been granted, and
        /// m_FlashSaleJsData holds the server's sale data. PopSaleWindow runs when the second of
        /// the two arrives. m_CanShowFlashSale is sent with each roll and stays false during the
        /// cooldown after a sale window opens.
        /// </summary>
        private bool m_isAlreadyTryPopSpecialSaleWindow = false;
        private bool m_CanShowFlashSale = true;
        JSON m_FlashSaleJsData = null;

        /// <summary>
        /// Created on first access. The public controller fields are not set here and must be
        /// assigned before the other members dereference them.
        /// </summary>
        public static MonopolyCtrl Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MonopolyCtrl();
                }
                return _instance;
            }
        }

        public bool IsAutoPlay
        {
            get { return m_bIsAutoPlay; }
        }

        /// <summary>
        /// Logging debug message.
        /// </summary>
        public void DebugLog (string _str)
        {
        }

        /// <summary>
        /// Reset the game.
        /// </summary>
        public void Reset ()
        {
            // Returns the dice, both pass-start panels and both award displays to their starting
            // state, and releases the jackpot winner-list lock taken when a roll succeeded.
            m_bIsAutoPlay = false;
            m_MainGameCtrl.m_Dice.Refresh();
            m_UICtrl.m_AwardCtrl.m_PassStartAward1.ResetUI();
            m_UICtrl.m_AwardCtrl.m_PassStartAward2.ResetUI();
            m_ShowAwardCtrl.m_NormalAward.ResetUI();
            m_ShowAwardCtrl.m_PickCardAward.ResetUI();
            m_JacpkotCtrl.ReleaseLockWinnerList();
        }


        /// <summary>
        /// Initial the whole game.
        /// </summary>
        /// <param name="_jsonData">The information about the space, the player's token position and the UI (with jackpot).</param>
        public IEnumerator InitGame (JSON _jsonData)
        {
            //解析活動資料
            JSON[] _spaceJsonDataAry = _jsonData.ToArray<JSON>("space_list");
            // Time left in the event. At zero or below, the end message is shown and the button is
            // set to CannotRoll. Initialisation still continues, and the roll-button step further
            // down sets the button again from the fragment state.
            double _eventCDTime = _jsonData.ToDouble("activity_left_time");
            if (_eventCDTime <= 0)
            {
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.FIFA_EVENT_END));
                m_UICtrl.SetRollButton(UI.UICtrl.RollButtonType.CannotRoll);
                PopUpMessageCtrl.DestroyPopUpMessageMult(m_Window.MainWindow.gameObject);
            }
            if (m_UICtrl != null)
            {
                m_UICtrl.InitEventCDTimer(_eventCDTime);
            }
            else
            {
                Debug.LogError("[Monopoly] m_UICtrl is null");
            }

            // Each stage is separated by a WaitForEndOfFrame, so the build-up is spread over
            // several frames. The order matters: the roll-button check below reads the
            // dice-fragment UI that InitFragment fills.
            yield return new WaitForEndOfFrame();

            m_AudioCtrl.PlayMusic("BGM", true, true);
            JSON _jackpotInfo = _jsonData.ToJSON("jackpot_info");

            // Only JACKPOT spaces receive the VIP limit from jackpot_info; other spaces keep
            // whatever JsonToSpaceInfoParser set.
            int _vipLimit = _jackpotInfo.ToInt("jackpot_vip_limit");
            MainGame.SpaceInfo[] _spaceInfoAry = new MainGame.SpaceInfo[_spaceJsonDataAry.Length];
            for (int i = 0; i < _spaceInfoAry.Length; i++)
            {
                _spaceInfoAry[i] = new MainGame.SpaceInfo();
                _spaceInfoAry[i].JsonToSpaceInfoParser(_spaceJsonDataAry[i]);
                if (_spaceInfoAry[i].type == MainGame.SpaceInfo.DisplayType.JACKPOT)
                {
                    _spaceInfoAry[i].vipLimit = _vipLimit;
                }
            }

            yield return new WaitForEndOfFrame();

            // Index of the space the token currently stands on; it is passed to MainGameCtrl.Init
            // together with the parsed space list.
            int _currentSpaceIdx = _jsonData.ToInt("current_space_index");

            if (m_MainGameCtrl != null)
            {
                m_MainGameCtrl.Init(_spaceInfoAry, _currentSpaceIdx);
            }
            else
            {
                Debug.LogError("[Monopoly] m_MainGameCtrl is null");
            }

            yield return new WaitForEndOfFrame();
            //PSをパースする
            AwardInfo _awardInfoPS1 = new AwardInfo();
            AwardInfo _awardInfoPS2 = new AwardInfo();
            // The left panel gets the current round's pass-start reward and the right panel the
            // following one; finish_rounds is the completed round count shown next to them.
            _awardInfoPS1.JsonToPassStartAwardInfoParser(_jsonData.ToJSON("current_round_reward"), AwardInfo.TaskType.PASS_START);
            _awardInfoPS2.JsonToPassStartAwardInfoParser(_jsonData.ToJSON("future_round_reward"), AwardInfo.TaskType.PASS_START);
            int _iFinishRound = _jsonData.ToInt("finish_rounds");

            if (m_UICtrl != null)
            {
                m_UICtrl.InitAward(_awardInfoPS1, _awardInfoPS2, _iFinishRound);
            }
            else
            {
                Debug.LogError("[Monopoly] m_UICtrl is null");
            }

            yield return new WaitForEndOfFrame();

            //パスすたーと 骰子道具が通過回数
            UI.FragmentInfo _fragment = new UI.FragmentInfo();
            // Fragment info is parsed from the whole top-level data rather than from a sub-object.
            _fragment.JsonToPassStartFragmentInfoParser(_jsonData);
            if (m_UICtrl != null)
            {
                m_UICtrl.InitFragment(_fragment);
            }
            else
            {
                Debug.LogError("[Monopoly] m_UICtrl is null");
            }

            yield return new WaitForEndOfFrame();

            // ResetRollButton also turns auto play off and resets the long-press button; the Idle
            // state it sets is then replaced according to CanRollNextRound.
            ResetRollButton();
            //ロールボタン
            if (m_UICtrl.m_DiceFragment.CanRollNextRound)
            {
                m_UICtrl.SetRollButton(UI.UICtrl.RollButtonType.Idle);
            }
            else
            {
                m_UICtrl.SetRollButton(UI.UICtrl.RollButtonType.CannotRoll);
            }

            yield return new WaitForEndOfFrame();

            // Starts the jackpot display and its polling timer only when the initial data carries
            // jackpot_info.
            if (m_JacpkotCtrl != null && _jsonData.fields.ContainsKey("jackpot_info"))
            {
                ProcessJackpotInfo(_jsonData.ToJSON("jackpot_info"));
            }

            yield return new WaitForEndOfFrame();

            // Records the server's balances so ForceUpdateUserBalance can raise the displayed
            // coin, gem and ticket. A key missing from user_info leaves that currency at -1, and
            // it is left untouched.
            JSON _userData = _jsonData.ToJSON("user_info");
            m_OneRoundUserCoin      = -1;
            m_OneRoundUserGem       = -1;
            m_OneRoundUserTicket    = -1;
            if (_userData.fields.ContainsKey("coin"))  
            {
                m_OneRoundUserCoin  = _userData.ToDouble("coin");
            }
            if (_userData.fields.ContainsKey("gem"))
            {
                m_OneRoundUserGem   = _userData.ToDouble("gem");
            }
            if (_userData.fields.ContainsKey("ticket"))
            {
                m_OneRoundUserTicket= _userData.ToDouble("ticket");
            }
            ForceUpdateUserBalance();

            // From here rolls may be sent; m_OnSetUIFinish lets the window know that the UI is
            // ready.
            m_bIsInitGame = true;
            if(m_Window.m_OnSetUIFinish != null)
            {
                m_Window.m_OnSetUIFinish.Invoke();
            }

        }


        /// <summary>
        /// Send roll dice data.
        /// </summary>
        public void SendRollDiceData ()
        {
            if (!m_bIsInitGame)
            {
                Debug.LogError("[Monopoly] Please initial first");
                return;
            }
            // The button shows AutoRolling or Rolling while the request is pending;
            // CallEndOfTheRoundCoroutine or the callback's error cases set it again later.
            if (m_bIsAutoPlay)
            {
                m_UICtrl.SetRollButton(UI.UICtrl.RollButtonType.AutoRolling);
            }
            else
            {
                m_UICtrl.SetRollButton(UI.UICtrl.RollButtonType.Rolling);
            }
            // The server receives the pay type, the token's local position, the pass count
            // currently shown and whether a flash sale may be offered; the reply arrives in
            // RollDiceCallback.
            JSON _sendData = new JSON();
            _sendData["pay_type"] = BuyCtrl.Instance.m_sPayType;
            _sendData["pos"] = m_MainGameCtrl.m_Token.currentIdx;
            _sendData["finish_round"] = m_UICtrl.CurrentPassTime;
            _sendData["can_show_flash_sale"] = m_CanShowFlashSale;
            m_Ctrl.SendCmd(CMD.MONOPOLY_ROLL_DICE, _sendData, RollDiceCallback, CmdData.LEVEL.NOMRAL);

            DebugLog("Roll the Dice!");
        }

        /// <summary>
        /// Callback for message received from Ark.
        /// </summary>
        /// <param name="sArkType">The command name.</param>
        /// <param name="status">The Ark result status.</param>
        /// <param name="cmdData">The data from server.</param>
        /// <param name="sSN">Serial number.</param>
        /// <param name="extraLocalData">The original send data.</param>
        public void RollDiceCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            // A transport failure is only logged, so the roll button stays in its rolling state.
            if (status != ArkClient.ResultStatus.SUCESS)
            {
                ArkDebug.LogError("RollDiceCallback callback: sArkType=" + sArkType + " arkStatus=" + status + " error=" + www.error);
                return;
            }

            try
            {
                JSON _statusData = cmdData.ToJSON("status");
                int _iStatusCode = _statusData.ToInt("id");
                // The server's status id decides the path. 0 starts the animation, 660 ends the
                // event, 661 blocks rolling for lack of fragments, 662 and 663 show an error
                // message, and any other id does nothing. The catch below logs a parsing error and
                // swallows it.
                switch (_iStatusCode)
                {
                    case 0:
                        JSON _jsonData = (JSON)cmdData["data"];
                        // The jackpot winner list is locked while the roll plays;
                        // CallEndOfTheRoundCoroutine and Reset release it.
                        m_RollDiceCoroutine = ArkUtility.StartAsyncAndReturn(RollDice(_jsonData));
                        m_JacpkotCtrl.ForceAndLockWinnerList(false);
                        break;
                    case 660:
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.FIFA_EVENT_END));
                        m_UICtrl.SetRollButton(UI.UICtrl.RollButtonType.CannotRoll);
                        PopUpMessageCtrl.DestroyPopUpMessageMult(m_Window.MainWindow.gameObject);
                        break;
                    case 661:
                        //error status no dice fragment
                        m_UICtrl.SetRollButton(UI.UICtrl.RollButtonType.CannotRoll);
                        break;
                    case 662://mutDevice
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.MONOPOLY_MUTIPLAY_ERROR));
                        PopUpMessageCtrl.DestroyPopUpMessageMult(m_Window.MainWindow.gameObject);
                        break;
                    case 663://NotClose
                        PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.ERROR_UNEXPECTED));
                        PopUpMessageCtrl.DestroyPopUpMessageMult(m_Window.MainWindow.gameObject);
                        break;
                    default:
                        break;
                }
            }
            catch
            {
                Debug.LogError("[Monopoly] RollDiceCallback data error");
            }
        }

        /// <summary>
        /// Roll the dice and move the token.
        /// </summary>
        public IEnumerator RollDice (JSON _jsonData)
        {
            MainGame.Dice _diceCtrl = m_MainGameCtrl.m_Dice;
            MainGame.Token _tokenCtrl = m_MainGameCtrl.m_Token;
            MainGame.GameBoard _gameboardCtrl = m_MainGameCtrl.m_GameBoard;

            UI.DiceFragment _diceFragmentCtrl = m_UICtrl.m_DiceFragment;
            UI.AwardCtrl _awardCtrl = m_UICtrl.m_AwardCtrl;

            ShowAward.NormalAward _normalAwardCtrl = m_ShowAwardCtrl.m_NormalAward;
            ShowAward.PickCardAward _pickCardAwardCtrl = m_ShowAwardCtrl.m_PickCardAward;

            //Decode the received json string to array.
            int[] _rollPointAry = _jsonData.ToArray<int>("roll_point");                     //The array of roll points from dice.

            //Decode the received json string to data.
            int _targetSpaceIndex = _jsonData.ToInt("current_space_index");                 //The final space that the toke should be.
            // The current fragment count and the cost per roll are passed to ConsumeHintShow
            // before the dice roll.
            int _currentFragmentCount = _jsonData.ToInt("dice_fragment_amount");            //Current dice fragment
            int _fragmentConsume = _jsonData.ToInt("dice_fragment_per_roll");               //consume dice fragment
            JSON _rollResult = _jsonData.ToJSON("roll_result");
            JSON[] _spaceJsonDataAry = _jsonData.ToArray<JSON>("space_list");               //The array of space json data.
            JSON _jackpotInfo = _jsonData.ToJSON("jackpot_info");                           //Jackpot pool info
            int _finishRound = _jsonData.ToInt("finish_rounds");                            //The round that passed current pass start sapce.

            // get_round_reward holds the pass-start rewards earned by this roll. Its length, 1 or
            // 2, decides how many pass-start panels light up when the token reaches space 0.
            JSON[] _getRoundAward = _jsonData.ToArray<JSON>("get_round_reward");
            JSON _currentRoundAward = null;                                                 //Pass start award ref to soon to be discarded
            if (_jsonData.fields.ContainsKey("current_round_reward"))                       //僅骰到pass start會下發
            {
                _currentRoundAward = _jsonData.ToJSON("current_round_reward");
            }
            JSON _futureRoundAward = null;                                                  //Pass start award ref to new part after clean
            if (_jsonData.fields.ContainsKey("future_round_reward"))                        //僅骰到pass start會下發
            {
                _futureRoundAward = _jsonData.ToJSON("future_round_reward");
            }
            JSON _userData = _jsonData.ToJSON("user_info");
            AwardInfo _awardInfo = new AwardInfo();
            // The landed space's reward is parsed from roll_result; for a CHANCE space, the card
            // actually won is in chance_reward.
            _awardInfo.JsonToPassStartAwardInfoParser(_rollResult, AwardInfo.TaskType.IN_SPACE);

            bool _isMonopolySale = false;
            AwardInfo _realReward = null;
            if (_awardInfo.awardType == AwardInfo.AwardType.CHANCE)
            {
                _realReward = new AwardInfo();
                JSON _realRewardJsData = _rollResult.ToJSON("chance_reward");
                _realReward.JsonToPassStartAwardInfoParser(_realRewardJsData, AwardInfo.TaskType.IN_SPACE);
                _isMonopolySale = _realReward.awardType == AwardInfo.AwardType.SALE;
            }

            // A sale card triggers the flash-sale request now, so its data can arrive while the
            // dice animate. The window itself waits until TryPopSpecialSaleWindow runs when the
            // reward is granted.
            if (_isMonopolySale)
            {
                GetFlashSale();
            }

            // CurrentPassTime is updated before the animation, so the next roll request sends this
            // round count.
            m_UICtrl.CurrentPassTime = _finishRound;

            // The bag button is disabled during the roll. CallEndOfTheRoundCoroutine enables it
            // again, except when auto play goes straight into the next roll.
            if (m_Window.MainWindow != null)
            {
                m_Window.MainWindow.SetBagBtnEnable(false);
            }

            // The same -1 reset as in InitGame. These values are applied to UserData when
            // GetRewardAndUpdateUserData grants the award.
            m_OneRoundUserCoin      = -1;
            m_OneRoundUserGem       = -1;
            m_OneRoundUserTicket    = -1;
            if (_userData.fields.ContainsKey("coin"))
            {
                m_OneRoundUserCoin  = _userData.ToDouble("coin");
            }
            if (_userData.fields.ContainsKey("gem"))
            {
                m_OneRoundUserGem   = _userData.ToDouble("gem");
            }
            if (_userData.fields.ContainsKey("ticket"))
            {
                m_OneRoundUserTicket= _userData.ToDouble("ticket");
            }

            AwardInfo[] _passStartAwardAry = new AwardInfo[_getRoundAward.Length];
            for (int i = 0; i < _getRoundAward.Length; i++)
            {
                _passStartAwardAry[i] = new AwardInfo();
                _passStartAwardAry[i].JsonToPassStartAwardInfoParser(_getRoundAward[i], AwardInfo.TaskType.PASS_START);
            }

            // Kept in fields because they are only applied in CallEndOfTheRoundCoroutine, after
            // the award animation; null means that panel keeps its current task.
            if (_currentRoundAward != null)
            {
                m_NewPassStartAwardLeft = new AwardInfo();
                m_NewPassStartAwardLeft.JsonToPassStartAwardInfoParser(_currentRoundAward, AwardInfo.TaskType.PASS_START);
            }
            else
            {
                m_NewPassStartAwardLeft = null;
            }
            if (_futureRoundAward != null)
            {
                m_NewPassStartAwardRight = new AwardInfo();
                m_NewPassStartAwardRight.JsonToPassStartAwardInfoParser(_futureRoundAward, AwardInfo.TaskType.PASS_START);
            }
            else
            {
                m_NewPassStartAwardRight = null;
            }

            // Landing on the jackpot passes the won value to SetValueInTime with 2. Any other
            // result refreshes the jackpot from jackpot_info when the data contains it.
            if(_awardInfo.awardType == AwardInfo.AwardType.JACKPOT)
            {
                if (_awardInfo.value > 0)
                {
                    m_JacpkotCtrl.SetValueInTime(_awardInfo.value, 2);
                }
            }
            else if (_jsonData.fields.ContainsKey("jackpot_info"))
            {
                ProcessJackpotInfo(_jsonData.ToJSON("jackpot_info"));
            }

            //Set space data.
            if (_spaceJsonDataAry.Length != 0)
            {
                //vip minimum
                int _vipLimit = 0;
                // The VIP limit stays 0 when no jackpot JSON was read. An empty space_list skips
                // this block and keeps the current board.
                if (_jackpotInfo != null)
                {
                    _vipLimit = _jackpotInfo.ToInt("jackpot_vip_limit");
                }
                MainGame.SpaceInfo[] _spaceInfoAry = new MainGame.SpaceInfo[_spaceJsonDataAry.Length];
                for (int i = 0; i < _spaceInfoAry.Length; i++)
                {
                    _spaceInfoAry[i] = new MainGame.SpaceInfo();
                    _spaceInfoAry[i].JsonToSpaceInfoParser(_spaceJsonDataAry[i]);
                    if (_spaceInfoAry[i].type == MainGame.SpaceInfo.DisplayType.JACKPOT)
                    {
                        _spaceInfoAry[i].vipLimit = _vipLimit;
                    }
                }
                // After the board is rebuilt, the special item on the token's space is hidden
                // again so it does not show under the token.
                _gameboardCtrl.InitBoard(_spaceInfoAry);
                _gameboardCtrl.SpaceSpecialItemHide(_tokenCtrl.currentIdx);
            }

            // current_space_index is where the token ends, so subtracting every roll point gives
            // where it started. For example, end 3 with points 4 and 2 gives 3 − 6 = −3, which
            // GetIndexNormalized maps back onto the board. If the token's local index differs, it
            // is placed there before animating.
            for (int i = 0; i < _rollPointAry.Length; i++)
            {
                _targetSpaceIndex -= _rollPointAry[i];
            }
            _targetSpaceIndex = _tokenCtrl.GetIndexNormalized(_targetSpaceIndex);
            if (_tokenCtrl.currentIdx != _targetSpaceIndex)
            {
                //Set token position from server data.
                DebugLog("The token position does not corresponds to the server data.\nServer data : " + _targetSpaceIndex + ", Token position : " + _tokenCtrl.currentIdx);
                _gameboardCtrl.SetSpaceSpecialItemShow(_tokenCtrl.currentIdx);
                _tokenCtrl.SetTokenPos(_targetSpaceIndex);
                _gameboardCtrl.SpaceSpecialItemHide(_targetSpaceIndex);
            }

            // Shows the fragment consumption and waits for it to finish before the first die
            // rolls.
            m_NestedCoroutine = ArkUtility.StartAsyncAndReturn(_diceFragmentCtrl.ConsumeHintShow(_currentFragmentCount, _fragmentConsume));
            yield return m_NestedCoroutine;

            // Only the first point is shown here. A ROLL_AGAIN landing shows the next point
            // through ReRoll.
            _diceCtrl.Roll(_rollPointAry[0]);
            m_AudioCtrl.PlaySound("RollDice");
            yield return new WaitForSeconds(2);

            //For each point from dice.
            for (int i = 0; i < _rollPointAry.Length; i++)
            {
                int _targetMoveStep = _rollPointAry[i];
                int _targetPosIdx = _tokenCtrl.GetIndexNormalized(_tokenCtrl.currentIdx + _targetMoveStep);

                // Raises the destination space's special item above the token for this move;
                // ResetSpaceSpecialItemLayer restores it after landing.
                _gameboardCtrl.SetSpaceSpecialItemLayer(_targetPosIdx, _tokenCtrl.GetUpperLayer() + 5);

                _gameboardCtrl.SetSpaceSpecialItemShow(_tokenCtrl.currentIdx);

                _tokenCtrl.SetGlowActive(false);
                // A negative point moves the token backward by the same number of steps. Each step
                // first waits the token's move time plus 0.05 s.
                int _stepAbs = Mathf.Abs(_targetMoveStep);
                float _duration = _tokenCtrl.m_fMoveTime;

                for (int j = 0; j < _stepAbs; j++)
                {
                    yield return new WaitForSeconds(_duration + 0.05f);
                    if (_targetMoveStep > 0)
                    {
                        _tokenCtrl.GoForward();
                    }
                    else
                    {
                        _tokenCtrl.GoBackward();
                    }
                    //if not the finish progress
                    if (j != (_stepAbs - 1))
                    {
                        yield return new WaitForSeconds(0.08f);
                        m_AudioCtrl.PlaySound("TokenMove");
                        //show glow around the space on which the token just passed
                        _gameboardCtrl.SetSpaceGoThroughHint(_tokenCtrl.currentIdx);
                    }

                    // Reaching space 0 counts as passing start. The pass count label is refreshed
                    // to finish_rounds if it differs, and one or both pass-start panels light up
                    // according to how many round rewards this roll earned.
                    if (_tokenCtrl.currentIdx == 0)
                    {
                        if (_awardCtrl.m_PassStartTimesLabel.text != _finishRound.ToString())
                        {
                            _awardCtrl.UpdatePassStartTimes(_finishRound);
                        }

                        AwardInfo _ps1 = _awardCtrl.m_PassStartAward1.GetAwardInfo();
                        AwardInfo _ps2 = _awardCtrl.m_PassStartAward2.GetAwardInfo();
                        if (_passStartAwardAry.Length == 1)
                        {
                            _awardCtrl.m_PassStartAward1.SetHintActive(true);
                        }
                        else if (_passStartAwardAry.Length == 2)
                        {
                            _awardCtrl.m_PassStartAward1.SetHintActive(true);
                            _awardCtrl.m_PassStartAward2.SetHintActive(true);
                        }
                    }
                }
                m_AudioCtrl.PlaySound("TokenStop");

                // Landing effects run after the last step of each point: the jackpot effect on a
                // JACKPOT space, then the land-on hint.
                if (_gameboardCtrl.m_SpacesList[_tokenCtrl.currentIdx].spaceInfo.type == MainGame.SpaceInfo.DisplayType.JACKPOT)
                {
                    _gameboardCtrl.PlayJPEffect(_tokenCtrl.currentIdx);
                }

                _gameboardCtrl.SetSpaceLandOnHintAndCollect(_tokenCtrl.currentIdx);

                yield return new WaitForSeconds(_duration + 0.05f);
                _tokenCtrl.SetGlowActive(true);
                yield return new WaitForSeconds(1);
                _gameboardCtrl.ResetSpaceSpecialItemLayer(_targetPosIdx);
                MainGame.SpaceInfo _currentSpace = _gameboardCtrl.m_SpacesList[_tokenCtrl.currentIdx].spaceInfo;
                // On a ROLL_AGAIN space, the next entry of roll_point is shown on the dice, and
                // the next loop pass moves the token by it.
                if (_currentSpace.type == MainGame.SpaceInfo.DisplayType.ROLL_AGAIN)
                {
                    //骰第二顆骰子
                    m_NestedCoroutine = ArkUtility.StartAsyncAndReturn(ReRoll(_rollPointAry[i+1]));
                    yield return m_NestedCoroutine;
                }
            }

            _diceCtrl.Disappear();
            // The award is parsed again from roll_result before it is displayed.
            _awardInfo = new AwardInfo();
            _awardInfo.JsonToPassStartAwardInfoParser(_rollResult, AwardInfo.TaskType.IN_SPACE);
            // COIN, GEM, TICKET, ITEM and unknown types call CallEndOfTheRound directly after
            // their display or a 1 s pause. JACKPOT passes it as the popup's callback. CHANCE
            // opens the pick-card window with the real card and the other card.
            switch (_awardInfo.awardType)
            {
                case AwardInfo.AwardType.COIN:
                    m_AudioCtrl.PlaySound("NormalAward");
                    m_NestedCoroutine = ArkUtility.StartAsyncAndReturn(_normalAwardCtrl.ShowAwardValue(_awardInfo));
                    yield return m_NestedCoroutine;
                    CallEndOfTheRound();
                    break;
                case AwardInfo.AwardType.GEM:
                case AwardInfo.AwardType.TICKET:
                case AwardInfo.AwardType.ITEM:
                    m_AudioCtrl.PlaySound("NormalAward");
                    m_NestedCoroutine = ArkUtility.StartAsyncAndReturn(_normalAwardCtrl.ShowAwardWindow(_awardInfo));
                    yield return m_NestedCoroutine;
                    CallEndOfTheRound();
                    break;
                case AwardInfo.AwardType.CHANCE:
                    if (_realReward == null)
                    {
                        yield return new WaitForSeconds(1);
                        CallEndOfTheRound();
                    }
                    AwardInfo _fakeReward = new AwardInfo();
                    JSON _fakeRewardData = _rollResult.ToJSON("other_chance_reward");
                    _fakeReward.JsonToPassStartAwardInfoParser(_fakeRewardData, AwardInfo.TaskType.IN_SPACE);
                    m_AudioCtrl.PlaySound("PickCardAward");
                    _pickCardAwardCtrl.ShowPickCardWindow(_realReward, _fakeReward);
                    break;
                case AwardInfo.AwardType.JACKPOT:
                    m_AudioCtrl.PlayMusic("BGM");
                    m_JacpkotCtrl.PopJackpotWin(_awardInfo.value, CallEndOfTheRound);
                    break;
                default:
                    yield return new WaitForSeconds(1);
                    CallEndOfTheRound();
                    break;
            }

            yield break;
        }

        /// <summary>
        /// Hides the dice, shows them again and rolls them to show _point, taking about 3 seconds
        /// in all. It does not move the token.
        /// </summary>
        private IEnumerator ReRoll (int _point)
        {
            m_MainGameCtrl.m_Dice.Disappear();
            yield return new WaitForSeconds(0.5f);
            m_MainGameCtrl.m_Dice.Appear();
            yield return new WaitForSeconds(0.5f);
            m_MainGameCtrl.m_Dice.Roll(_point);
            m_AudioCtrl.PlaySound("RollDice");
            yield return new WaitForSeconds(2);
        }

        /// <summary>
        /// Starts the end-of-round coroutine without keeping its handle, so StopRollDiceCoroutine
        /// does not stop it.
        /// </summary>
        public void CallEndOfTheRound()
        {
            ArkUtility.StartAsyncAndReturn(CallEndOfTheRoundCoroutine());
        }

        /// <summary>
        /// 擲骰結束後
        /// </summary>
        /// <returns></returns>
        private IEnumerator CallEndOfTheRoundCoroutine()
        {
            // Each pass-start panel that has a new task collects its award and switches to the
            // next task after a 1 s pause. A null field leaves that panel unchanged.
            if (m_NewPassStartAwardLeft != null)
            {
                yield return new WaitForSeconds(1);
                m_UICtrl.m_AwardCtrl.m_PassStartAward1.SetHintActive(false);
                m_UICtrl.m_AwardCtrl.m_PassStartAward1.CollectAward();
                m_UICtrl.m_AwardCtrl.m_PassStartAward1.SwitchToNextTask(m_NewPassStartAwardLeft);
            }
            if (m_NewPassStartAwardRight != null)
            {
                yield return new WaitForSeconds(1);
                m_UICtrl.m_AwardCtrl.m_PassStartAward2.SetHintActive(false);
                m_UICtrl.m_AwardCtrl.m_PassStartAward2.CollectAward();
                m_UICtrl.m_AwardCtrl.m_PassStartAward2.SwitchToNextTask(m_NewPassStartAwardRight);
            }

            //如果停在JP格
            if (m_MainGameCtrl.m_GameBoard.m_SpacesList[m_MainGameCtrl.m_Token.currentIdx].spaceInfo.type == MainGame.SpaceInfo.DisplayType.JACKPOT)
            {
                // Restores the background music with the same arguments InitGame uses after the
                // token lands on a jackpot space.
                m_AudioCtrl.PlayMusic("BGM", true, true);
            }

            m_MainGameCtrl.m_Dice.Appear();
            // In auto play the next roll starts here through the window while fragments allow it.
            // Otherwise auto play stops, the button shows CannotRoll and the bag button is
            // enabled.
            if (m_bIsAutoPlay)
            {
                if (m_UICtrl.m_DiceFragment.CanRollNextRound)
                {
                    m_Window.RollTheDice();
                }
                else
                {
                    //No dice fragment, break
                    m_bIsAutoPlay = false;
                    m_UICtrl.SetRollButton(UI.UICtrl.RollButtonType.CannotRoll);
                    if (m_Window.MainWindow != null)
                    {
                        m_Window.MainWindow.SetBagBtnEnable(true);
                    }
                }
            }
            else
            {
                if (m_UICtrl.m_DiceFragment.CanRollNextRound)
                {
                    m_UICtrl.SetRollButton(UI.UICtrl.RollButtonType.Idle);
                }
                else
                {
                    m_UICtrl.SetRollButton(UI.UICtrl.RollButtonType.CannotRoll);
                }
                if (m_Window.MainWindow != null)
                {
                    m_Window.MainWindow.SetBagBtnEnable(true);
                }
            }

            // Releases the winner-list lock taken in RollDiceCallback.
            m_JacpkotCtrl.ReleaseLockWinnerList();
        }


        /// <summary>
        /// Reset the roll button state. (Do not send data to server)
        /// </summary>
        private void ResetRollButton()
        {
            m_UICtrl.SetRollButton(UI.UICtrl.RollButtonType.Idle);
            m_bIsAutoPlay = false;
            m_UICtrl.m_LongPressButton.ResetButton();
        }
        /// <summary>
        /// Set the auto roll button state. (Do not send data to server)
        /// </summary>
        /// <param name="_isActive"></param>
        public void SetAutoRoll (bool _isActive)
        {
            // Turning auto play off shows Rolling rather than Idle, because the current roll still
            // runs and CallEndOfTheRoundCoroutine sets the final state. Long-press is disabled
            // while auto play is on.
            if (!_isActive)
            {
                m_UICtrl.SetRollButton(UI.UICtrl.RollButtonType.Rolling);
            }

            m_UICtrl.m_LongPressButton.isActiveLongPress = !_isActive;
            m_bIsAutoPlay = _isActive;
            

        }

        /// <summary>
        /// Called when an award is granted at a transform. It applies the round's server balance
        /// for that currency to UserData and plays the matching fly effect; only coin also
        /// refreshes its label here. A balance of -1 skips its branch, and SALE moves the
        /// flash-sale handshake forward.
        /// </summary>
        public void GetRewardAndUpdateUserData(AwardInfo _awardInfo, Transform _tranform)
        {
            // Returns early when the main window is gone and a fly target was given.
            if(m_Window.MainWindow == null && _tranform != null)
            {
                return;
            }

            if (_awardInfo.awardType == AwardInfo.AwardType.COIN && m_OneRoundUserCoin != -1)
            {
                UserData.Instance.m_dCoinNum = m_OneRoundUserCoin;
                m_Window.MainWindow.PlayFlyCoin(_tranform, 0, false);
                m_Window.MainWindow.SetCoin(UserData.Instance.m_dCoinNum);
            }
            else if (_awardInfo.awardType == AwardInfo.AwardType.GEM && m_OneRoundUserGem != -1)
            {
                UserData.Instance.m_dGemNum = m_OneRoundUserGem;
                m_Window.MainWindow.PlayFlyGem(_tranform, 0, false);
            }
            else if (_awardInfo.awardType == AwardInfo.AwardType.TICKET && m_OneRoundUserTicket != -1)
            {
                UserData.Instance.m_dTicket = m_OneRoundUserTicket;
                m_Window.MainWindow.PlayFlyTicket(_tranform, 0, false);
            }
            else if (_awardInfo.awardType == AwardInfo.AwardType.ITEM)
            {
                m_Window.MainWindow.PlayFlyItem(_tranform);
            }
            else if (_awardInfo.awardType == AwardInfo.AwardType.SALE)
            {
                TryPopSpecialSaleWindow();
            }
        }

        /// <summary>
        /// Only raises the displayed balances and never lowers them. For example, local 100 coins
        /// with server 150 becomes 150, while local 200 with server 150 stays 200. Values of -1 are
        /// skipped.
        /// </summary>
        public void ForceUpdateUserBalance()
        {
            if (m_Window.MainWindow == null)
            {
                return;
            }

            if (m_OneRoundUserCoin != -1)
            {
                if (UserData.Instance.m_dCoinNum < m_OneRoundUserCoin)
                {
                    UserData.Instance.m_dCoinNum = m_OneRoundUserCoin;
                    m_Window.MainWindow.SetCoin(UserData.Instance.m_dCoinNum);
                }
            }
            if (m_OneRoundUserGem != -1)
            {
                if (UserData.Instance.m_dGemNum < m_OneRoundUserGem)
                {
                    UserData.Instance.m_dGemNum = m_OneRoundUserGem;
                    m_Window.MainWindow.SetGem(UserData.Instance.m_dGemNum);
                }
            }
            if (m_OneRoundUserTicket != -1)
            {
                if (UserData.Instance.m_dTicket < m_OneRoundUserTicket)
                {
                    UserData.Instance.m_dTicket = m_OneRoundUserTicket;
                    m_Window.MainWindow.SetTicket(UserData.Instance.m_dTicket);
                }
            }
        }

        /// <summary>
        /// Processe jackpot info data.
        /// </summary>
        /// <param name="_JsData">The Json data about jsckpot info.</param>
        public void ProcessJackpotInfo(JSON _JsData)
        {
            // The whole body needs the window. The jackpot item is created at the depth of the
            // window's first panel.
            if (m_Window != null)
            {
                if(m_Window.GetPanelAry() != null && m_Window.GetPanelAry().Length > 0)
                {
                    m_JacpkotCtrl.CreateJackpotItem(m_Window.GetPanelAry()[0].depth);
                }
                // A positive update_frequency schedules one more request after that many seconds.
                // Its reply comes back here and schedules the next one, so polling continues until
                // a reply carries 0 or less. Any older pending timer is stopped first, so only one
                // is pending at a time.
                float _JPUpdateTime = _JsData.ToFloat("update_frequency");
                if (_JPUpdateTime > 0)
                {
                    if (m_GetInfoCor != null)
                    {
                        ArkUtility.StopAsyncByCoroutine(m_GetInfoCor);
                        m_GetInfoCor = null;
                    }
                    m_GetInfoCor = ArkUtility.StartAsyncAndReturn(GetJpInfoCor(_JPUpdateTime));
                }
                m_JacpkotCtrl.SetJackpotData(_JsData);
            }
        }

        IEnumerator GetJpInfoCor(float _fDelayTime)
        {
            yield return new WaitForSeconds(_fDelayTime);
            SendGetJpInfo();
        }

        /// <summary>
        /// Stop the roll dice coroutine.
        /// </summary>
        public void StopRollDiceCoroutine()
        {
            // Stops the roll, its current inner step and the sale cooldown, and allows flash sales
            // again. The handles themselves are not cleared.
            if (m_RollDiceCoroutine != null)
            {
                ArkUtility.StopAsyncByCoroutine(m_RollDiceCoroutine);
            }
            if (m_NestedCoroutine != null)
            {
                ArkUtility.StopAsyncByCoroutine(m_NestedCoroutine);
            }

            if (m_FlashSaleCDCoroutine != null)
            {
                ArkUtility.StopAsyncByCoroutine(m_FlashSaleCDCoroutine);                
            }
            m_CanShowFlashSale = true;
        }

        /// <summary>
        /// Send get jackpot info to server.
        /// </summary>
        public void SendGetJpInfo()
        {
            JSON _sendData = new JSON();
            // Sends an empty request; GetJpInfoCallback handles the reply.
            m_Ctrl.SendCmd(CMD.MONOPOLY_GET_JACKPOT_INFO, _sendData, GetJpInfoCallback, CmdData.LEVEL.NOMRAL);
        }

        public void GetJpInfoCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            if (status != ArkClient.ResultStatus.SUCESS)
            {
                ArkDebug.LogError("GetJpInfoCallback callback: sArkType=" + sArkType + " arkStatus=" + status + " error=" + www.error);
                return;
            }

            try
            {
                // A failure here is only logged; ProcessJackpotInfo is then not called, which also
                // ends the polling chain.
                JSON _jsonData = (JSON)cmdData["data"];
                ProcessJackpotInfo(_jsonData);
            }
            catch
            {
                Debug.LogError("[Monopoly] GetJpInfoCallback data error");
            }
        }

        public void GetFlashSale()
        {
            JSON _sendData = new JSON();
            // Asks for the monopoly_sale offer with the payment type, the app id when it is set,
            // and the device language. GetFlashSaleCallback stores the reply.
            _sendData["pay_type"] = BuyCtrl.Instance.m_sPayType;
            if (!string.IsNullOrEmpty(BuyCtrl.Instance.m_sAppID))
            {
                _sendData["app_id"] = BuyCtrl.Instance.m_sAppID;
            }
            _sendData["lang"]  = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
            _sendData["event"] = "monopoly_sale";
            NetCnct.Instance.SendCmd(CMD.GET_FLASH_SALE, _sendData,GetFlashSaleCallback);
        }

        private void TryPopSpecialSaleWindow()
        {
            // Marks the sale reward as granted. If the sale data has already arrived the window
            // opens now; otherwise GetFlashSaleCallback opens it.
            m_isAlreadyTryPopSpecialSaleWindow = true;
            if (m_FlashSaleJsData != null)
            {
                PopSaleWindow();
            }
        }

        public void GetFlashSaleCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            if (status != ArkClient.ResultStatus.SUCESS)
            {
                ArkDebug.LogError("GetFlashSaleCallback callback: sArkType=" + sArkType + " arkStatus=" + status + " error=" + www.error);

                return;
            }

            try
            {
                // The data is stored first; the window opens only if the sale reward was already
                // granted.
                JSON _jsonData = (JSON)cmdData["data"];
                m_FlashSaleJsData = _jsonData;
                if (m_isAlreadyTryPopSpecialSaleWindow)
                {
                    PopSaleWindow();
                }
            }
            catch
            {
                Debug.LogError("[Monopoly] GetFlashSaleCallback data error");
            }
        }

        private void PopSaleWindow()
        {
            Debug.Log("[Monopoly] Get Flash Sale");
            // Clears both halves of the handshake, so the next sale needs both a new request and a
            // new reward. The cooldown starts only if m_CanShowFlashSale is still true, and auto
            // play is switched off.
            GameObject _saleWindow = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.SPECIAL_EVENT_SALE_WINDOW, m_FlashSaleJsData);
            Debug.Log("[Monopoly] Popup Flash Sale");
            m_FlashSaleJsData = null;
            m_isAlreadyTryPopSpecialSaleWindow = false;
            if (m_CanShowFlashSale)
            {
                m_CanShowFlashSale = false;
                m_FlashSaleCDCoroutine = ArkUtility.StartAsyncAndReturn(CanShowFlashSaleCD(ArgsCtrl.Instance.m_fMonopolyFlashSaleCDTime));
            }

            SetAutoRoll(false);
        }

        private IEnumerator CanShowFlashSaleCD(float fCDTime)
        {
            // After the cooldown, each roll sends can_show_flash_sale as true again.
            yield return new WaitForSeconds(fCDTime);
            m_CanShowFlashSale = true;
            m_FlashSaleCDCoroutine = null;
        }

        public void CancelFlashSaleCD()
        {
            // Ends the cooldown at once and stops its timer if one is pending.
            m_CanShowFlashSale = true;
            if (m_FlashSaleCDCoroutine != null)
            {
                ArkUtility.StopAsyncByCoroutine(m_FlashSaleCDCoroutine);
                m_FlashSaleCDCoroutine = null;
            }
        }
    }
}
