/*
 * Translates M3G server JSON into the game's args objects and adds the M3G fields to outgoing
 * commands. AnalysisStartGame reads odds and any recovery state into one reused start-game args
 * object, then hands the JSON to the base class. AnalysisGameProcess picks a parser by
 * command_name and passes the result to Event_GameProcessBack. For main-game commands that result
 * is an M3G_GameProcessArgs whose award payload carries the elimination list and wins.
 * Special-game responses and recoveries produce args with only default values.
 */
namespace QUAVATO
{
	using System.Collections.Generic;
    using QUAVATO.GenericGameDataSet;

    public class M3G_PotocolProcessor : GG_ProtocolProcessorBase
	{
        public override void AnalysisStartGame(JSON _startGame)
        {
            // Reuses an args object left by an earlier call, so fields missing from this message
            // keep their previous values; the cast requires that object to be M3G_StartGameArgs.
            M3G_StartGameArgs args = null;
            if (m_StartGameArgs == null)
            {
                args = new M3G_StartGameArgs();
                m_StartGameArgs = args;
            }
            else
            {
                args = (M3G_StartGameArgs)m_StartGameArgs;
            }

            if(_startGame.fields.ContainsKey("odds"))
            {
                args.OddsDic = AnalysisOddsDic(_startGame.ToJSON("odds"));
            }

            JSON _recoveryJson = _startGame.ToJSON("recovery_data");

            if(_recoveryJson.fields.ContainsKey("current_game_cmd"))
            {
                JSON _cmdJson = _recoveryJson.ToJSON("current_game_cmd");
                // Only the two M3G recovery types set RecoveryType; any other value leaves it and
                // the recovery data unchanged.
                switch(_cmdJson.ToString("recovery_type"))
                {
                    case "M3G_MG":
                        args.RecoveryType = M3G_RecoveyType.MG;
                        args.MGRecoveryData = Status_MG_Recovery(_cmdJson.ToJSON("game_data"));
                        break;
                    case "M3G_SG":
                        args.RecoveryType = M3G_RecoveyType.SG;
                        args.SGRecoveryData = Status_SG_Recovery(_cmdJson.ToJSON("game_data"));
                        break;
                    default:
                        break;
                }
            }

            // Runs after the M3G fields are filled, so the args object is complete when the base
            // class receives the JSON.
            base.AnalysisStartGame(_startGame);
        }

        protected virtual M3G_MGRecoveryArgs Status_MG_Recovery(JSON _data)
        {
            M3G_MGRecoveryArgs args = new M3G_MGRecoveryArgs();
            AnalysisMGRecovery(args, _data);
            return args;
        }

        protected virtual void AnalysisMGRecovery(M3G_MGRecoveryArgs _args, JSON _data)
        {
            // pre_fall_symbols, result_symbols and eliminate_list are read unconditionally;
            // special_game_symbols is optional and stays null when absent.
            _args.PreFallSymbols = Analysis2DAry_AryF(_data["pre_fall_symbols"]);
            _args.ResultSymbols = Analysis2DAry_AryF(_data["result_symbols"]);
            _args.EliminationAry = Analysis2DAry_AryF(_data["eliminate_list"]);
            if(_data.fields.ContainsKey("special_game_symbols"))
            {
                _args.SpecialGameSymbolPos = Analysis2DAry_AryF(_data["special_game_symbols"]);
            }
            _args.TotalWin = _data.ToDouble("total_win");
        }

        protected virtual M3G_SpecialGameArgs Status_SG_Recovery(JSON _data)
        {
            // Returns args with only default values (Status -1); the game_data JSON is not read.
            return new M3G_SpecialGameArgs();
        }

		public override bool SendGameProcess(SendGPCmdArgs _Args)
		{
			M3G_SendGPCmdArgs args = (M3G_SendGPCmdArgs)_Args;
			// The command JSON is created once and reused, so keys written on earlier sends remain
			// unless overwritten.
			if (m_GameProcessCmd == null)
			{
				m_GameProcessCmd = new JSON();
			}
			// Both keys are set before the base call so they are in place when it runs; the cast
			// above throws unless the caller passes M3G_SendGPCmdArgs.
			m_GameProcessCmd["command_name"] = args.CmdType.ToString();
			m_GameProcessCmd["total_bet"] = args.TotalBet;
			return base.SendGameProcess(_Args);
		}

        public override void AnalysisGameProcess(JSON _gameProcess)
        {
            JSON _data = _gameProcess.ToJSON("data");
            JSON _gData = _data.ToJSON("game_data");
            string _gCommand = _data.ToString("command_name");

            GameProcessArgs args = null;
            // Unknown command names leave args null, and listeners are still invoked with null.
            switch (_gCommand)
            {
                case "M3G_MG_FALL":
                    args = Status_MG_ELIMINATE(_gData);
                    break;
                case "M3G_MG_SPIN":
                    args = Status_MG_SPIN(_gData);
                    break;
                case "M3G_SG":
                    args = Status_SG(_gData);
                    break;

                default:
                    break;
            }

            if (Event_GameProcessBack != null)
            {
                Event_GameProcessBack(args);
            }
        }

        protected virtual M3G_GameProcessArgs Status_MG_ELIMINATE(JSON _data)
        {
            M3G_GameProcessArgs _gameProcess = new M3G_GameProcessArgs();
            AnalysisEliminateJson(_gameProcess, _data);
            return _gameProcess;
        }

        protected void AnalysisEliminateJson(M3G_GameProcessArgs _args, JSON _data)
        {
            // The fall variant differs from the spin one by also reading fall_symbols and an
            // optional win_type.
            _args.CmdType = QUAVATO.GenericGameDataSet.CmdType.M3G_MG_FALL;
            _args.PreFallSymbols = Analysis2DAry_AryF(_data["pre_fall_symbols"]);
            _args.FallSymbols = Analysis2DAry_AryF(_data["fall_symbols"]);
            _args.ShowAwardArgs = new M3G_ShowAwardArgs();
            if (_data.fields.ContainsKey("win_type"))
            {
                // win_type arrives as a short and is cast directly to GenericGDK.WinType.
                _args.ShowAwardArgs.WinType = (GenericGDK.WinType)_data.ToInt16("win_type");
            }
            _args.ResultSymbols = Analysis2DAry_AryF(_data["result_symbols"]);
            // Here eliminate_list is read as an array of objects, whereas the recovery path reads
            // it as a 2D position array.
            _args.ShowAwardArgs.EliminateList = AnalysisElimiInfo(_data.ToArray<JSON>("eliminate_list"));
            _args.ShowAwardArgs.ThisWin = _data.ToDouble("this_win");
            _args.ShowAwardArgs.TotalWin = _data.ToDouble("total_win");

            if (_data.fields.ContainsKey("special_game_symbols"))
            {
                _args.ShowAwardArgs.SpecialGameSymbolPos = Analysis2DAry_AryF(_data["special_game_symbols"]);
            }
        }

        protected virtual M3G_GameProcessArgs Status_MG_SPIN(JSON _data)
        {
            M3G_GameProcessArgs _gameProcess = new M3G_GameProcessArgs();
            AnalysisSpinJson(_gameProcess, _data);
            return _gameProcess;
        }

        /// <summary>
        /// Spin results carry no fall_symbols or win_type, so those stay at their defaults.
        /// </summary>
        protected void AnalysisSpinJson(M3G_GameProcessArgs _args, JSON _data)
        {
            _args.CmdType = QUAVATO.GenericGameDataSet.CmdType.M3G_MG_SPIN;
            _args.PreFallSymbols = Analysis2DAry_AryF(_data["pre_fall_symbols"]);
            _args.ResultSymbols = Analysis2DAry_AryF(_data["result_symbols"]);
            _args.ShowAwardArgs = new M3G_ShowAwardArgs();
            _args.ShowAwardArgs.EliminateList = AnalysisElimiInfo(_data.ToArray<JSON>("eliminate_list"));
            _args.ShowAwardArgs.ThisWin = _data.ToDouble("this_win");
            _args.ShowAwardArgs.TotalWin = _data.ToDouble("total_win");

            if (_data.fields.ContainsKey("special_game_symbols"))
            {
                _args.ShowAwardArgs.SpecialGameSymbolPos = Analysis2DAry_AryF(_data["special_game_symbols"]);
            }
        }

        protected virtual M3G_SpecialGameArgs Status_SG(JSON _data)
        {
            return new M3G_SpecialGameArgs();
        }

        /// <summary>
        /// Builds one EliminationInfo per entry in order; an empty array yields an empty list
        /// rather than null, which CheckHaveElimination treats as no elimination.
        /// </summary>
        protected List<M3G_ShowAwardArgs.EliminationInfo> AnalysisElimiInfo(JSON[] _json)
        {
            List<M3G_ShowAwardArgs.EliminationInfo> _list = new List<M3G_ShowAwardArgs.EliminationInfo>();
            for (int i = 0; i < _json.Length; i++)
            {
                M3G_ShowAwardArgs.EliminationInfo _ElimInfo = new M3G_ShowAwardArgs.EliminationInfo();
                _ElimInfo.SymbolID = _json[i].ToInt16("symbol_id");
                _ElimInfo.PosAry = Analysis2DAry_AryF(_json[i]["pos"]);
                _ElimInfo.WinNumber = _json[i].ToDouble("win");
                _list.Add(_ElimInfo);
            }
            return _list;
        }

        /// <summary>
        /// Keys run from 0 to fields.Count - 1, and each is looked up as a field named by that
        /// number. So odds must be an object with fields "0", "1" and so on; three fields give keys
        /// 0, 1 and 2.
        /// </summary>
        protected Dictionary<int, float[]> AnalysisOddsDic(JSON _json)
        {
            Dictionary<int, float[]> _dic = new Dictionary<int, float[]>();
            for (int i = 0; i < _json.fields.Count; i++)
            {
                _dic.Add(i, _json.ToArray<float>(i.ToString()));
            }
            return _dic;
        }
	}
}
