using System;
using System.Collections;
using System.Collections.Generic;
using Ark;

namespace ALLAVEX
{
    /// <summary>
    /// The older framework's side of the server: GDKLinker hands it each reply's game block
    /// ({ "status", "data": game }); it keeps the parsed start game state for the host version
    /// in use and raises the reply events the hosts and games listen to. It also sends the
    /// framework's own commands (jackpot status, fever entry).
    /// </summary>
    public class NetworkConnt
    {
        public static readonly NetworkConnt Instance = new NetworkConnt();

        /// <summary>game_state of a reply: { is_fever, is_bonus, is_scatter, total_free_spins, current_free_spin }.</summary>
        public class GameStateArgs : EventArgs
        {
            public bool m_bIsFever;
            public bool m_bIsBonus;
            public bool m_bIsScatter;
            public int m_iTotalFreeSpins;
            public int m_iCurrentFreeSpin;
            /// <summary>Every game_state field, as sent (e.g. "free_game_multipiler").</summary>
            public IDictionary m_DataDic;

            public void Parse(JSON GameJson)
            {
                JSON _state = GameJson.fields.ContainsKey("game_state") ? GameJson.ToJSON("game_state") : new JSON();
                m_DataDic = (IDictionary)MiniJSON.Json.Deserialize(_state.serialized);
                m_bIsFever = _state.ToInt("is_fever") > 0;
                m_bIsBonus = _state.ToInt("is_bonus") > 0;
                m_iTotalFreeSpins = _state.ToInt("total_free_spins");
                m_iCurrentFreeSpin = _state.ToInt("current_free_spin");
                m_bIsScatter = _state.ToInt("is_scatter") > 0 || m_iTotalFreeSpins > m_iCurrentFreeSpin;
            }
        }

        /// <summary>A start game (or spin) reply's game block and state, and the reels it shows (view_reels: each reel's rows top to bottom, reel after reel).</summary>
        public class ReceiveStartGameArgs : EventArgs
        {
            public GameStateArgs m_gameStateArgs = new GameStateArgs();
            public JSON m_GameJson = new JSON();
            public int[] m_iViewReels = new int[0];

            public void Parse(JSON GameJson)
            {
                m_GameJson = GameJson;
                m_iViewReels = GameJson.ToArray<int>("view_reels");
                m_gameStateArgs.Parse(GameJson);
            }
        }
        public class ReceiveMGHostVer2StartGameArgs : ReceiveStartGameArgs { }
        public class ReceiveGridStartGameArgs : ReceiveStartGameArgs { }
        public class ReceiveTourStartGameArgs : ReceiveStartGameArgs { }
        public class ReceiveTourVer2StartGameArgs : ReceiveStartGameArgs { }
        public class ReceiveTourGridStartGameArgs : ReceiveGridStartGameArgs { }
        public class ReceiveFeverNextLevelArgs : ReceiveStartGameArgs
        {
            /// <summary>The level's game block as plain dictionaries and lists (fever_id, fever_map).</summary>
            public IDictionary m_FeverData { get { return (IDictionary)MiniJSON.Json.Deserialize(m_GameJson.serialized); } }
        }

        public event EventHandler ReceiveStartGameDataEvent;
        public event EventHandler ReceiveSpinDataEvent;
        public event EventHandler ReceiveBonusGameDataEvent;
        public event EventHandler ReceiveBonusNextLevelDataEvent;
        public event EventHandler ReceiveFeverGameDataEvent;
        public event EventHandler ReceiveFeverNextLevelDataEvent;
        /// <summary>Raised with the "data" list of a jackpot status reply.</summary>
        public event Action<JSON[]> NewJpStatusCallbackEvent;

        private readonly ReceiveStartGameArgs m_StartGameArgs = new ReceiveStartGameArgs();
        private readonly ReceiveMGHostVer2StartGameArgs m_MGHostVer2StartGameArgs = new ReceiveMGHostVer2StartGameArgs();
        private readonly ReceiveGridStartGameArgs m_GridStartGameArgs = new ReceiveGridStartGameArgs();
        private readonly ReceiveTourStartGameArgs m_TourStartGameArgs = new ReceiveTourStartGameArgs();
        private readonly ReceiveTourVer2StartGameArgs m_TourVer2StartGameArgs = new ReceiveTourVer2StartGameArgs();
        private readonly ReceiveTourGridStartGameArgs m_TourGridStartGameArgs = new ReceiveTourGridStartGameArgs();

        /// <summary>The player's coins as the older framework last heard.</summary>
        public double m_dBalance;

        private NetworkConnt()
        {
        }

        public ReceiveStartGameArgs getStartGameArgs() { return m_StartGameArgs; }
        public ReceiveMGHostVer2StartGameArgs getMGHostVer2StartGameArgs() { return m_MGHostVer2StartGameArgs; }
        public ReceiveGridStartGameArgs getGridStartGameArgs() { return m_GridStartGameArgs; }
        public ReceiveTourStartGameArgs getTourStartGameArgs() { return m_TourStartGameArgs; }
        public ReceiveTourVer2StartGameArgs getTourVer2StartGameArgs() { return m_TourVer2StartGameArgs; }
        public ReceiveTourGridStartGameArgs getTourGridStartGameArgs() { return m_TourGridStartGameArgs; }

        public void SetBalance(double dBalance)
        {
            m_dBalance = dBalance;
        }

        /// <summary>The bets the machine may use go to the scene's bet list.</summary>
        public void FeedToBetSystem(List<BetInfo> BetList)
        {
            GDKLinker.Instance.UpdateBetData(BetList);
        }

        /// <summary>
        /// Start game reply: kept in the args of the machine's host version (and tournament). With no host listening (the
        /// reply of the Loading scene comes before the machine's scene), it waits for the host to take it.
        /// </summary>
        public void StartGameCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            GameData.Instance.moduleType = GameData.Instance.ModuleOf(DragonCtrl.s_sNowMachineID);
            ReceiveStartGameArgs _args = CurrentStartGameArgs();
            _args.Parse(cmdData.ToJSON("data"));
            m_PendingStartGameArgs = ReceiveStartGameDataEvent == null ? _args : null;
            ReceiveStartGameDataEvent?.Invoke(this, _args);
        }

        private ReceiveStartGameArgs m_PendingStartGameArgs;

        /// <summary>The start game reply no host has taken yet (null when none); a host takes it as it starts.</summary>
        public ReceiveStartGameArgs TakeStartGameArgs()
        {
            ReceiveStartGameArgs _args = m_PendingStartGameArgs;
            m_PendingStartGameArgs = null;
            return _args;
        }

        public void SpinCmdCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            Raise(ReceiveSpinDataEvent, new ReceiveStartGameArgs(), cmdData);
        }

        public void EnterBonusGameCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            Raise(ReceiveBonusGameDataEvent, new ReceiveStartGameArgs(), cmdData);
        }

        public void EnterNextLevelCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            Raise(ReceiveBonusNextLevelDataEvent, new ReceiveStartGameArgs(), cmdData);
        }

        public void EnterFeverGameCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            Raise(ReceiveFeverGameDataEvent, new ReceiveStartGameArgs(), cmdData);
        }

        public void EnterFeverNextLevelCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
        {
            Raise(ReceiveFeverNextLevelDataEvent, new ReceiveFeverNextLevelArgs(), cmdData);
        }

        /// <summary>Asks to enter the fever game of the current machine.</summary>
        public void sendEnterFeverGame()
        {
            JSON _data = new JSON();
            _data["game_id"] = DragonCtrl.s_sNowMachineID;
            GDKLinker.Instance.SendEnterFever(_data);
        }

        public void SendGetNewJpStatus(JackPotType Type, int GameID)
        {
            JSON _data = new JSON();
            _data["type"] = Type.ToString();
            _data["game_id"] = GameID;
            sendCmd(CMD.GET_NEW_JP_STATUS, _data, CmdData.LEVEL.IGNORE_BUT_RETRY, (sArkType, status, cmdData, sSN, www, extraLocalData) =>
            {
                if (status == ArkClient.ResultStatus.SUCCESS && NewJpStatusCallbackEvent != null)
                {
                    NewJpStatusCallbackEvent(cmdData.ToArray<JSON>("data"));
                }
            });
        }

        /// <summary>Sends one of the framework's commands through the game's connection.</summary>
        public void sendCmd(CMD CmdName, JSON Data, CmdData.LEVEL Level, ArkClient.ArkCallback Callback)
        {
            NetCnct.Instance.SendCmd((global::CMD)Enum.Parse(typeof(global::CMD), CmdName.ToString()), Data, Callback, Level);
        }

        private ReceiveStartGameArgs CurrentStartGameArgs()
        {
            bool _tour = GameData.Instance.IsTournament;
            switch (GameData.Instance.moduleType)
            {
                case Define.MachineModule.MachineModule_2:
                    return _tour ? m_TourVer2StartGameArgs : (ReceiveStartGameArgs)m_MGHostVer2StartGameArgs;
                case Define.MachineModule.MachineModule_3:
                    return _tour ? m_TourGridStartGameArgs : (ReceiveStartGameArgs)m_GridStartGameArgs;
                default:
                    return _tour ? m_TourStartGameArgs : m_StartGameArgs;
            }
        }

        private void Raise(EventHandler Event, ReceiveStartGameArgs Args, JSON cmdData)
        {
            Args.Parse(cmdData.ToJSON("data"));
            Event?.Invoke(this, Args);
        }
    }
}
