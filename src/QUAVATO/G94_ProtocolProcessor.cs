/*
 * Turns server JSON replies into this game's argument objects. Start-game parsing reads the
 * optional collect count and level from recovery_data into a G94_StartGameArgs, which is stored
 * before the base parser runs. Main-game spin and eliminate replies each get a fresh
 * G94_FeatureData, filled by AnalysisFeature before the base board parsing. Special-game replies
 * read the status, spin counters and optional win and combo fields, then parse board and feature
 * data chosen by status. Special-game recovery returns a plain special-game args object for status
 * 1 and a recovery args object for other statuses.
 */
using System.Collections.Generic;
using UnityEngine;
using QUAVATO.GenericGameDataSet;
using static QUAVATO.GenericGameDataSet.G94_Define;

namespace QUAVATO
{
    /// <summary> 遊戲94Json協議處理器 </summary>
    public class G94_ProtocolProcessor : M3G_PotocolProcessor
    {
        /// <summary>
        /// 解析StartGame指令資料方法
        /// </summary>
        /// <param name="_startGame"> 後台回傳Json 并轉換為Json物件 </param>
        public override void AnalysisStartGame(JSON _startGame)
        {
            // The object is built as the G94 subtype but held as the base type, which is why the
            // casts below are needed. Both feature fields keep their defaults when their keys are
            // absent.
            var _startGameArgs = new G94_StartGameArgs() as M3G_StartGameArgs;
            JSON _recovery = _startGame.ToJSON("recovery_data");
            // 特徵次數解析
            if (_recovery.fields.ContainsKey("collect_count"))
            {
                ((G94_StartGameArgs)_startGameArgs).FeatureCount = _recovery.ToInt("collect_count");
            }
            // 特徵等級解析
            if (_recovery.fields.ContainsKey("collect_level"))
            {
                ((G94_StartGameArgs)_startGameArgs).FeatureLevel = _recovery.ToInt("collect_level");
            }
            // This is assigned before the base call, so m_StartGameArgs already holds the G94
            // subtype when base.AnalysisStartGame runs.
            m_StartGameArgs = _startGameArgs;
            // 呼叫父類別方法
            base.AnalysisStartGame(_startGame);
        }

        /// <summary> 一般遊戲回傳值為Spin時使用的解析資料方法 </summary>
        /// <param name="_data"> 一般遊戲回傳Json </param>
        /// <returns> 解析後資料塞入一般遊戲拋送物件中 </returns>
        protected override M3G_GameProcessArgs Status_MG_SPIN(JSON _data)
        {
            G94_GameProcessArgs _args = new G94_GameProcessArgs();
            // 1-4.特徵相關解析
            _args.FeatureData = new G94_FeatureData(); 
            // Feature parsing runs first, then the spin parsing, and both write into the same args
            // object.
            AnalysisFeature(_args, _data);
            // Spin-1.進行Spin資料解析
            AnalysisSpinJson(_args, _data);
            return _args;
        }

        /// <summary>
        /// 一般遊戲回傳值為Eliminate時使用的解析資料方法
        /// </summary>
        /// <param name="_data"> 一般遊戲回傳Json </param>
        /// <returns> 解析後資料塞入一般遊戲拋送物件中 </returns>
        protected override M3G_GameProcessArgs Status_MG_ELIMINATE(JSON _data)
        {
            G94_GameProcessArgs _args = new G94_GameProcessArgs();
            // 1-4.特徵相關解析
            _args.FeatureData = new G94_FeatureData();
            // The same order holds as for spins: feature data first, then the elimination board.
            AnalysisFeature(_args, _data);
            // 8-2.進行消除資料解析
            AnalysisEliminateJson(_args, _data);
            return _args;
        }

        /// <summary>
        /// 解析FeatureData
        /// </summary>
        /// <param name="_args"> G94一般遊戲拋送物件 </param>
        /// <param name="_data"> 一般遊戲回傳Json </param>
        private void AnalysisFeature(G94_GameProcessArgs _args, JSON _data)
        {
            // collect_level and collect_count are read with no key check, unlike the optional
            // rainbow_bear and wild_pos; feature_data is looked up again for each field.
            _args.FeatureData.FeatureLevel = _data.ToJSON("feature_data").ToInt("collect_level");
            _args.FeatureData.FeatureCount = _data.ToJSON("feature_data").ToInt("collect_count");
            if (_data.ToJSON("feature_data").fields.ContainsKey("rainbow_bear"))
            {
                // Each rainbow_bear entry becomes one dictionary pair keyed by its order.
                _args.FeatureData.RainbowBear = AnalysisRainbowBear(_data.ToJSON("feature_data").ToArray<JSON>("rainbow_bear"));
            }
            if (_data.ToJSON("feature_data").fields.ContainsKey("wild_pos"))
            {
                _args.FeatureData.WildPos = Analysis2DAry_AryF((_data.ToJSON("feature_data"))["wild_pos"]);
            }
        }

        /// <summary>
        /// Special遊戲段資料解析並轉換為Obj
        /// </summary>
        /// <param name="_data"> 特殊遊戲回傳資料 </param>
        /// <returns> 解析後資料塞入特殊遊戲拋送物件中 </returns>
        protected override M3G_SpecialGameArgs Status_SG(JSON _data)
        {
            // A default NormalGameArgs with empty feature data is built first, so statuses outside
            // the switch below still carry non-null NormalGameArgs and FeatureData.
            G94_SpecialGameArgs _args = new G94_SpecialGameArgs();
            _args.NormalGameArgs = new G94_GameProcessArgs();
            _args.NormalGameArgs.FeatureData = new G94_FeatureData();
            _args.CmdType = CmdType.M3G_SG;
            _args.Status = _data.ToInt("status");
            _args.CurrentSGTime = _data.ToInt("current_spin");
            _args.TotalSGTime = _data.ToInt("total_spin");
            // 初始化時才解析total_win
            if (_args.Status == (int)SGCmdStatus.Init)
            {
                // total_win is read only for the Init status, and only when the key is present;
                // otherwise InitTotalWin keeps its default.
                if (_data.fields.ContainsKey("total_win"))
                {
                    _args.InitTotalWin = _data.ToDouble("total_win");
                }
            }
            // acc_win, combo_count and combo_bonus_rate are each optional and keep their defaults
            // when missing.
            if (_data.fields.ContainsKey("acc_win"))
            {
                _args.AccWin = _data.ToDouble("acc_win");
            }
            if (_data.fields.ContainsKey("combo_count"))
            {
                _args.ComboCount = _data.ToInt("combo_count");
            }
            if (_data.fields.ContainsKey("combo_bonus_rate"))
            {
                _args.ComboBonusRate = _data.ToInt("combo_bonus_rate");
            }
            switch ((SGCmdStatus)_args.Status)
            {
                // 停輪時盤面與消除後穩定盤面 演出方式相同
                case SGCmdStatus.SpinFall:
                case SGCmdStatus.SpinEnd:
                    // The spin statuses replace the default with a fresh args object and parse the
                    // spin board plus feature data into it.
                    _args.NormalGameArgs = new G94_GameProcessArgs();
                    ((G94_GameProcessArgs)_args.NormalGameArgs).FeatureData = new G94_FeatureData();
                    AnalysisFeature((G94_GameProcessArgs)_args.NormalGameArgs, _data);
                    AnalysisSpinJson(_args.NormalGameArgs, _data);
                    break;
                // 消除後穩定盤面 消除後盤面 復原穩定盤面 演出方式相同
                case SGCmdStatus.EliminateFall:
                case SGCmdStatus.EliminateEnd:
                case SGCmdStatus.Recovery:
                    // The elimination and Recovery statuses parse the elimination board instead,
                    // which also carries the fall symbols.
                    _args.NormalGameArgs = new G94_GameProcessArgs();
                    ((G94_GameProcessArgs)_args.NormalGameArgs).FeatureData = new G94_FeatureData(); 
                    AnalysisFeature((G94_GameProcessArgs)_args.NormalGameArgs, _data);
                    AnalysisEliminateJson(_args.NormalGameArgs, _data);
                    break;
                // Init and any other status keep the empty default NormalGameArgs.
                default:
                    break;
            }
            return _args;
        }

        /// <summary>
        /// 特殊遊戲 復原時S的方法
        /// </summary>
        /// <param name="_data"> G94特殊遊戲回傳Json </param>
        /// <returns> 特殊遊戲拋送物件 </returns>
        protected override M3G_SpecialGameArgs Status_SG_Recovery(JSON _data)
        {
            // 因為此遊戲的SG_S 與 SG_FG_S 要分開 故Status=1時 送一個一般特殊遊戲拋送物件
            if (_data.ToInt("status") == 1)
            {
                // For status 1, a plain G94_SpecialGameArgs carries only the counters, with
                // total_win in InitTotalWin and no board or feature data. total_win is read
                // without a key check here.
                return new G94_SpecialGameArgs()
                {
                    Status = _data.ToInt("status"),
                    TotalSGTime = _data.ToInt("total_spin"),
                    CurrentSGTime = _data.ToInt("current_spin"),
                    InitTotalWin = _data.ToDouble("total_win")
                } as M3G_SpecialGameArgs;
            }
            else
            {
                // G94特殊遊戲復原拋送物件
                G94_SpecialGameRecoveryArgs _args = new G94_SpecialGameRecoveryArgs();
                // Other statuses get recovery args, where the total win goes to TotalWin rather
                // than InitTotalWin.
                _args.Status = _data.ToInt("status");
                _args.TotalSGTime = _data.ToInt("total_spin");
                _args.CurrentSGTime = _data.ToInt("current_spin");
                _args.TotalWin = _data.ToDouble("total_win");
                // 判斷有無result_symbols 解析相關資料
                if (_data.fields.ContainsKey("result_symbols"))
                {
                    // MGRecoveryArgs stays null when result_symbols is absent. G94_SpecialGameCtrl
                    // uses that null to choose between restoring the board and just showing the
                    // win number. combo_count is read only when board data exists.
                    _args.MGRecoveryArgs = new M3G_MGRecoveryArgs();
                    AnalysisMGRecovery(_args.MGRecoveryArgs, _data);
                    if (_data.fields.ContainsKey("combo_count"))
                    {
                        _args.ComboCount = _data.ToInt("combo_count");
                    }
                }
                return _args;
            }
        }

        /// <summary>
        /// 彩虹熊結果資料解析
        /// </summary>
        /// <param name="_json"> 後台彩虹熊回傳Json陣列 </param>
        /// <returns> 轉換後Dic  </returns>
        private Dictionary<int, short[]> AnalysisRainbowBear(JSON[] _json)
        {
            Dictionary<int, short[]> _rainbowBearDic = new Dictionary<int, short[]>();
            for (int _n = 0; _n < _json.Length; _n++)
            {
                // Dictionary.Add throws ArgumentException if two entries share an order value; an
                // empty array gives an empty dictionary.
                _rainbowBearDic.Add(_json[_n].ToInt("order"), _json[_n].ToArray<short>("pos"));
            }
            return _rainbowBearDic;
        }
    }
}
