/*
 * Converts between this game's typed command and result objects and the JSON the server exchanges.
 * On send, SendGameProcess builds m_GameProcessCmd for one of three bingo commands and then defers
 * to the base class. On receive, AnalysisStartGame fills m_StartGameArgs with bet limits, optional
 * odds and any recovery state, and AnalysisGameProcess dispatches on "command_name" to a
 * per-command parser whose result goes to Event_GameProcessBack. The parsers share
 * AnalysisAwardInfo for the per-ball award entries, and the recovery parser for the main game is
 * reused for both extra-buy and special-game recovery.
 */
using System;

namespace QUAVATO
{
    public class G96_PotocolProcessor : GG_ProtocolProcessorBase
    {
        public G96_PotocolProcessor()
        {

        }

        #region Send

        /// <summary>
        /// Builds a fresh m_GameProcessCmd for each recognized command type before calling the base
        /// send, so no field from an earlier command carries over; any other type leaves
        /// m_GameProcessCmd unchanged here.
        /// </summary>
        public override bool SendGameProcess(GenericGameDataSet.SendGPCmdArgs _Args)
        {
            // The cast assumes the caller always passes the G96 subtype; any other SendGPCmdArgs
            // type throws InvalidCastException here.
            GenericGameDataSet.G96_SendCmdArgs args = (GenericGameDataSet.G96_SendCmdArgs)_Args;

            switch (args.CmdType)
            {
                case GenericGameDataSet.CmdType.BINGO_MG_FALL_BALL:
                    m_GameProcessCmd = new JSON();
                    m_GameProcessCmd["line"] = args.Line.ToString();
                    m_GameProcessCmd["line_bet"] = args.LineBet.ToString();
                    m_GameProcessCmd["total_bet"] = args.TotalBet.ToString();
                    m_GameProcessCmd["card_number_ary"] = args.AllCardNumber;
                    break;
                case GenericGameDataSet.CmdType.BINGO_MG_EXTRA_BUY:
                    m_GameProcessCmd = new JSON();
                    m_GameProcessCmd["extra_type"] = args.EBStatus.ToString();
                    m_GameProcessCmd["total_bet"] = args.TotalBet.ToString();
                    // Only a collect request omits extra_select_index, since collecting does not
                    // pick an extra slot.
                    if(args.EBStatus != GenericGameDataSet.G96_SendCmdArgs.ExtraBuyStatus.collect)
                    m_GameProcessCmd["extra_select_index"] = args.ExtraIndex.ToString();
                    break;
                case GenericGameDataSet.CmdType.BINGO_SG:
                    m_GameProcessCmd = new JSON();
                    m_GameProcessCmd["total_bet"] = args.TotalBet.ToString();
                    // A pick index of -1 means no pick, so the nested "data" object is left out
                    // entirely instead of being sent with -1.
                    if (args.SG_PickIndex != -1)
                    {
                        JSON dataJson = new JSON();
                        dataJson["pick_index"] = args.SG_PickIndex;
                        m_GameProcessCmd["data"] = dataJson;
                    }
                    m_GameProcessCmd["sg_id"] = args.Sg_ID;
                    break;
                default:
                    break;
            }
            return base.SendGameProcess(_Args);
        }

        #endregion

        #region Analysis

        #region StartGame

        /// <summary>
        /// Bet limits are read from "extra_info" unconditionally, while "odds" and the recovery
        /// command are optional. m_StartGameArgs is filled before the base method runs on the same
        /// raw JSON.
        /// </summary>
        public override void AnalysisStartGame(JSON _startGame)
        {
            GenericGameDataSet.G96_StartGameArgs args = new GenericGameDataSet.G96_StartGameArgs();
            JSON recoveryData = _startGame.ToJSON("recovery_data");
            JSON extraInfo = _startGame.ToJSON("extra_info");
            args.JPMaxBet = extraInfo.ToDouble("max_bet");
            args.JPMinBet = extraInfo.ToDouble("min_bet");
            if (_startGame.fields.ContainsKey("odds"))
            {
                args.OddsDic = AnalysisOddsDic(_startGame.ToJSON("odds"));
            }
            // Recovery state is only parsed when "cmd_name" is present; without it RecoveryType
            // and the recovery data keep their defaults.
            if (recoveryData.fields.ContainsKey("cmd_name"))
            {
                JSON gameData = recoveryData.ToJSON("game_data");
                switch (recoveryData.ToString("cmd_name"))
                {
                    case "BINGO_MG_EXTRA_BUY":
                        args.RecoveryType = GenericGameDataSet.G96_RecoveryType.ExtraBuy;
                        args.MGData = AnalysisRecoveryEB(gameData);
                        break;
                    case "BINGO_SG":
                        args.RecoveryType = GenericGameDataSet.G96_RecoveryType.SpecialGame;
                        args.SGData = AnalysisRecoverySG(gameData);
                        // A special game interrupted mid-session can also carry the main game
                        // board under "main_game_data", so both SGData and MGData end up filled.
                        if (gameData.fields.ContainsKey("main_game_data"))
                        {
                            args.MGData = AnalysisRecoveryEB(gameData.ToJSON("main_game_data"));
                        }
                        break;
                    default:
                        break;
                }
            }
            m_StartGameArgs = args;
            base.AnalysisStartGame(_startGame);
        }

        /// <summary>
        /// Restores the main game board: assigned card numbers, balls already drawn, award entries,
        /// extra-ball results and "gaming". "assign_card", "fall_ball", "award_list",
        /// "extra_ball_result" and "gaming" are read unconditionally. The optional cost,
        /// special-game status and collect count keep their defaults when absent. The recovery key
        /// is "fall_ball", while the live fall-ball response uses "fall_balls".
        /// </summary>
        private GenericGameDataSet.G96_StartGameArgs.MGRecovery AnalysisRecoveryEB(JSON _gameData)
        {
            GenericGameDataSet.G96_StartGameArgs.MGRecovery mg = new GenericGameDataSet.G96_StartGameArgs.MGRecovery();
            mg.CardNumberAry = Analysis2DAry_AryF_Int(_gameData["assign_card"]);
            mg.FallBallAry = _gameData.ToArray<int>("fall_ball");
            mg.AwardInfoList = new System.Collections.Generic.List<G96_AwardCtrl.ShowBallAwardInfo>();
            JSON[] award = _gameData.ToArray<JSON>("award_list");
            for (int i = 0; i < award.Length; i++)
            {
                mg.AwardInfoList.Add(AnalysisAwardInfo(award[i]));
            }
            mg.ExtraBallResultAry = _gameData.ToArray<int>("extra_ball_result");
            if (_gameData.fields.ContainsKey("next_extra_cost"))
            {
                mg.NextExtraCost = _gameData.ToDouble("next_extra_cost");
            }
            if (_gameData.fields.ContainsKey("card_sg_status"))
            {
                mg.CardSGStatus = _gameData.ToArray<int>("card_sg_status");
            }
            if(_gameData.fields.ContainsKey("collect_num"))
            {
                mg.CollectNumber = _gameData.ToInt("collect_num");
            }
            mg.Gaming = _gameData.ToDouble("gaming");
            return mg;
        }

        /// <summary>
        /// Copies the special-game recovery fields one to one; "taco_add_times" becomes
        /// AddPickNumber and "pick_times" becomes PickTime.
        /// </summary>
        private GenericGameDataSet.G96_StartGameArgs.SGRecovery AnalysisRecoverySG(JSON _gameData)
        {
            GenericGameDataSet.G96_StartGameArgs.SGRecovery sgData = new GenericGameDataSet.G96_StartGameArgs.SGRecovery()
            {
                SpecialGameId = _gameData.ToInt("special_game_id"),
                PickTime = _gameData.ToInt("pick_times"),
                AddPickNumber = _gameData.ToInt("taco_add_times"),
                ResultIndexAry = _gameData.ToArray<int>("result_index_ary"),
                ResultValueAry = _gameData.ToArray<Double>("result_value_ary"),
                Status = _gameData.ToInt("status"),
            };
            return sgData;
        }

        #endregion

        #region GameProcess

        /// <summary>
        /// Reads "command_name" and "game_data" from the "data" wrapper and picks the parser; the
        /// parser's result is stamped with the matching CmdType before it is raised. An
        /// unrecognized name leaves args null, and that null is what subscribers receive.
        /// </summary>
        public override void AnalysisGameProcess(JSON _gameProcess)
        {
            JSON data = _gameProcess.ToJSON("data");
            JSON gameData = data.ToJSON("game_data");
            string commandName = data.ToString("command_name");
            GenericGameDataSet.GameProcessArgs args = null;
            switch (commandName)
            {
                case "BINGO_MG_FALL_BALL":
                    args = FallBallDataAnalysis(gameData);
                    args.CmdType = GenericGameDataSet.CmdType.BINGO_MG_FALL_BALL;
                    break;
                case "BINGO_MG_EXTRA_BUY":
                    args = ExtraBuyAnalysis(gameData);
                    args.CmdType = GenericGameDataSet.CmdType.BINGO_MG_EXTRA_BUY;
                    break;
                case "BINGO_SG":
                    args = SpecialGameAnalysis(gameData);
                    args.CmdType = GenericGameDataSet.CmdType.BINGO_SG;
                    break;
                default:
                    break;
            }
            if(Event_GameProcessBack != null)
            {
                Event_GameProcessBack(args);
            }
        }


        /// <summary>
        /// Status and pick count are always read; the result fields are only parsed when the status
        /// is Process or End, so other statuses produce a BonusGameResult with just those two
        /// values.
        /// </summary>
        private GenericGameDataSet.G96_GameProcessArgs SpecialGameAnalysis(JSON _json)
        {
            GenericGameDataSet.G96_GameProcessArgs args = new GenericGameDataSet.G96_GameProcessArgs();
            args.BonusGameResultData = new GenericGameDataSet.G96_GameProcessArgs.BonusGameResult();
            G96_Define.SGCmdStatus status = (G96_Define.SGCmdStatus)_json.ToInt("status");
            args.BonusGameResultData.Status = status;
            args.BonusGameResultData.PickTime = _json.ToInt("pick_times");
            if (status == G96_Define.SGCmdStatus.Process || status == G96_Define.SGCmdStatus.End)
            {
                args.BonusGameResultData.Result = (G96_Define.SGResultType)_json.ToInt("result");
                // The result type decides the payload: Chilli and Beans carry only a win; ChiliCan
                // and BeansSoup add extra odds and an "award_change" array; Taco carries only
                // extra picks.
                switch (args.BonusGameResultData.Result)
                {
                    case G96_Define.SGResultType.Chilli:
                    case G96_Define.SGResultType.Beans:
                        args.BonusGameResultData.ResultWin = _json.ToDouble("result_win");
                        break;
                    case G96_Define.SGResultType.ChiliCan:
                    case G96_Define.SGResultType.BeansSoup:
                        args.BonusGameResultData.ResultWin = _json.ToDouble("result_win");
                        args.BonusGameResultData.ExtraOdds = _json.ToInt("extra_odds");
                        args.BonusGameResultData.AwardChangeAry = _json.ToArray<double>("award_change");
                        break;
                    case G96_Define.SGResultType.Taco:
                        args.BonusGameResultData.AddPick = _json.ToInt("add_pick");
                        break;
                    default:
                        break;
                }
                if(_json.fields.ContainsKey("bonus_win"))
                {
                    args.BonusGameResultData.BonusWin = _json.ToDouble("bonus_win");
                }
                if(_json.fields.ContainsKey("total_win_amount"))
                {
                    args.BonusGameResultData.TotalWin = _json.ToDouble("total_win_amount");
                }
                if(_json.fields.ContainsKey("card_sg_status"))
                {
                    args.BonusGameResultData.CardSgStatus = _json.ToArray<int>("card_sg_status");
                }
                if(_json.fields.ContainsKey("special_game_id"))
                {
                    args.BonusGameResultData.SpecialGameId = _json.ToInt("special_game_id");
                }
                if (_json.fields.ContainsKey("card_win_ary"))
                {
                    args.BonusGameResultData.CardWinAry = _json.ToArray<double>("card_win_ary");
                }
            }
            return args;
        }

        /// <summary>
        /// Every field of the extra-buy response is optional, so absent keys leave defaults;
        /// notably AwardInfoList stays null when "award_list" is missing, unlike the fall-ball
        /// parser, which always creates the list.
        /// </summary>
        private GenericGameDataSet.G96_GameProcessArgs ExtraBuyAnalysis(JSON _data)
        {
            GenericGameDataSet.G96_GameProcessArgs args = new GenericGameDataSet.G96_GameProcessArgs();
            args.ExtraBuyResultData = new GenericGameDataSet.G96_GameProcessArgs.ExtraBuyResult();
            if(_data.fields.ContainsKey("extra_num"))
            {
                args.ExtraBuyResultData.ExtraNumber = _data.ToInt("extra_num");
            }
            if(_data.fields.ContainsKey("gaming"))
            {
                args.ExtraBuyResultData.Gaming = _data.ToDouble("gaming");
            }
            if(_data.fields.ContainsKey("next_extra_cost"))
            {
                args.ExtraBuyResultData.NextExtraCost = _data.ToDouble("next_extra_cost");
            }
            if(_data.fields.ContainsKey("award_list"))
            {
                JSON[] award = _data.ToArray<JSON>("award_list");
                args.ExtraBuyResultData.AwardInfoList = new System.Collections.Generic.List<G96_AwardCtrl.ShowBallAwardInfo>();
                for (int i = 0; i < award.Length; i++)
                {
                    args.ExtraBuyResultData.AwardInfoList.Add(AnalysisAwardInfo(award[i]));
                }
            }
            // The presence of "collect", not its value, decides whether TotalAwardData is built,
            // so a response with "collect" false still gets a total award object with win type and
            // total win.
            if (_data.fields.ContainsKey("collect"))
            {
                args.ExtraBuyResultData.IsCollect = _data.ToBoolean("collect");
                args.ExtraBuyResultData.TotalAwardData = new GenericGameDataSet.ShowAwardArgs();
                args.ExtraBuyResultData.TotalAwardData.WinType = (GenericGDK.WinType)_data.ToInt("win_type");
                args.ExtraBuyResultData.TotalAwardData.TotalWin = _data.ToDouble("total_win");
            }
            if(_data.fields.ContainsKey("collect_num"))
            {
                args.ExtraBuyResultData.CollectNumber = _data.ToInt("collect_num");
            }
            if (_data.fields.ContainsKey("card_sg_status"))
            {
                args.ExtraBuyResultData.CardSgStatus = _data.ToArray<int>("card_sg_status");
            }
            if (_data.fields.ContainsKey("special_game_id"))
            {
                args.ExtraBuyResultData.SpecialGameId = _data.ToInt("special_game_id");
            }
            return args;
        }

        /// <summary>
        /// Parses a ball drop. "assign_card" is optional, whereas "fall_balls" and "award_list" are
        /// read unconditionally; the award list is always created, empty when the array is empty.
        /// </summary>
        private GenericGameDataSet.G96_GameProcessArgs FallBallDataAnalysis(JSON _data)
        {
            GenericGameDataSet.G96_GameProcessArgs args = new GenericGameDataSet.G96_GameProcessArgs();
            args.FallBallResultData = new GenericGameDataSet.G96_GameProcessArgs.FallBallResult();

            if (_data.fields.ContainsKey("assign_card"))
            {
                args.FallBallResultData.AssignCardNumber = Analysis2DAry_AryF_Int(_data["assign_card"]);
            }
            args.FallBallResultData.FallBallAry = _data.ToArray<int>("fall_balls");
            args.FallBallResultData.AwardInfoList = new System.Collections.Generic.List<G96_AwardCtrl.ShowBallAwardInfo>();
            JSON[] award = _data.ToArray<JSON>("award_list");
            for (int i = 0; i < award.Length; i++)
            {
                args.FallBallResultData.AwardInfoList.Add(AnalysisAwardInfo(award[i]));
            }
            if(_data.fields.ContainsKey("next_extra_cost"))
            {
                // The response key "next_extra_cost" is stored as ExtraCost on this result, while
                // the recovery and extra-buy parsers store the same key as NextExtraCost.
                args.FallBallResultData.ExtraCost = _data.ToDouble("next_extra_cost");
            }
            
            if(_data.fields.ContainsKey("collect"))
            {
                args.FallBallResultData.IsCollect = _data.ToBoolean("collect");
                args.FallBallResultData.TotalAwardData = new GenericGameDataSet.ShowAwardArgs();
                args.FallBallResultData.TotalAwardData.WinType = (GenericGDK.WinType)_data.ToInt("win_type");
                args.FallBallResultData.TotalAwardData.TotalWin = _data.ToDouble("total_win");
            }
            
            if (_data.fields.ContainsKey("card_sg_status"))
            {
                args.FallBallResultData.CardSgStatus = _data.ToArray<int>("card_sg_status");
            }
            
            if (_data.fields.ContainsKey("special_game_id"))
            {
                args.FallBallResultData.SpecialGameId = _data.ToInt("special_game_id");
            }
            
            return args;
        }

        /// <summary>
        /// Turns one award entry into ShowBallAwardInfo. "card_id" is read unconditionally;
        /// "fall_index" and the "pre_win" and "win" sub-objects are each optional, and a missing
        /// sub-object leaves PrewinData or WinData null.
        /// </summary>
        private G96_AwardCtrl.ShowBallAwardInfo AnalysisAwardInfo(JSON _awardData)
        {
            G96_AwardCtrl.ShowBallAwardInfo awardInfo = new G96_AwardCtrl.ShowBallAwardInfo();
            if (_awardData.fields.ContainsKey("fall_index"))
            {
                awardInfo.FallIndex = _awardData.ToInt("fall_index");
            }
            awardInfo.CardID = _awardData.ToInt("card_id");
            if (_awardData.fields.ContainsKey("pre_win"))
            {
                JSON prewinInfo = _awardData.ToJSON("pre_win");
                awardInfo.PrewinData = new G96_AwardCtrl.ShowBallAwardInfo.PrewinInfo();
                awardInfo.PrewinData.LineID = prewinInfo.ToInt("id");
                awardInfo.PrewinData.Number = prewinInfo.ToInt("number");
                awardInfo.PrewinData.Odds = prewinInfo.ToDouble("odds");
                // "cancel_pre_win_line" lists the line ids of earlier pre-wins that this one
                // supersedes.
                awardInfo.PrewinData.CancelPrewinLineAry = prewinInfo.ToArray<int>("cancel_pre_win_line");
            }
            if (_awardData.fields.ContainsKey("win"))
            {
                JSON winInfo = _awardData.ToJSON("win");
                awardInfo.WinData = new G96_AwardCtrl.ShowBallAwardInfo.WinInfo();
                awardInfo.WinData.LineID = winInfo.ToInt("id");
                awardInfo.WinData.WinAmount = winInfo.ToDouble("win_amount");
                awardInfo.WinData.TotalWinAmount = winInfo.ToDouble("total_win_amount");
                awardInfo.WinData.Odds = winInfo.ToDouble("odds");
                // "cancel_hit_line" lists earlier hit line ids replaced by this win.
                awardInfo.WinData.CancelHitLineAry = winInfo.ToArray<int>("cancel_hit_line");
                if (winInfo.fields.ContainsKey("jackpot_award"))
                {
                    awardInfo.WinData.JackpotAward = winInfo.ToDouble("jackpot_award");
                }                
            }
            return awardInfo;
        }

        /// <summary>
        /// Assumes the odds object is keyed by consecutive index strings starting at "0": with
        /// three fields it reads "0", "1" and "2" as float arrays and stores them under keys 0 to
        /// 2. The field names themselves are not enumerated.
        /// </summary>
        protected System.Collections.Generic.Dictionary<int, float[]> AnalysisOddsDic(JSON _json)
        {
            System.Collections.Generic.Dictionary<int, float[]> oddsDic = new System.Collections.Generic.Dictionary<int, float[]>();
            for (int i = 0; i < _json.fields.Count; i++)
            {
                oddsDic.Add(i, _json.ToArray<float>(i.ToString()));
            }
            return oddsDic;
        }

        #endregion

        #endregion
    }
}
