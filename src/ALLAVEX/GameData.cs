using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// State of the machine being played that the older slot framework and the platform share:
    /// which framework runs a machine, bets, free spins, the last win, extra rounds and jackpot
    /// polling.
    /// </summary>
    public class GameData
    {
        public static readonly GameData Instance = new GameData();

        /// <summary>Framework a machine runs on: the older hosts, SlotGameEx, or a generic (non-reel) game.</summary>
        public enum ModuleType
        {
            Old,
            GameEx,
            NonSlot,
        }

        /// <summary>Win size of a round, smallest first.</summary>
        public enum WIN_TYPE
        {
            NoWin = 0,
            NormalWin,
            LightWin,
            SmallWin,
            BigWin,
            MegaWin,
            SuperWin,
        }

        /// <summary>Bets and lines of the machine scene.</summary>
        public class SceneData
        {
            public int MachineNO;
            public double[] BetList = new double[0];
            public int BetIndex;
            public int BetIndexMin;
            public int BetIndexMax;
            public int StartGameServerMaxBetID;
            public int Lines;
            public int LinesMax;
            public int[] SymbolIndexTable = new int[0];
        }

        public SceneData sceneData = new SceneData();
        public Define.MachineModule moduleType = Define.MachineModule.MachineModule_1;

        public bool isMainGame;
        public bool IsBonus;
        public bool IsTournament;
        public int VisibleSymbolAmount = 3;
        public double CurrentTotalBet;
        public int m_iAutoPlayTImes;

        public int FreeSpinTimes;
        public int FreeTotalTimes;
        public bool m_bIsFreeSpinEnd;
        public double ThisWinNum;
        /// <summary>This win over the total bet.</summary>
        public double WinTimes;
        public WIN_TYPE m_WinType = WIN_TYPE.NoWin;

        public int ExtraTimes;
        public int ExtraLevel;
        public double ItemTotalWin;
        public JSON[] ItemeUsedBetID;

        public double m_HR_JpLastPool;
        /// <summary>Seconds between jackpot winner-list requests.</summary>
        public float m_fJPStatusRequestGap = 60f;

        /// <summary>The machines whose scenes play in portrait; the first commit names none.</summary>
        private readonly HashSet<string> m_VerticalLayoutMachines = new HashSet<string>();

        private GameData()
        {
        }

        public bool IsWinTypeAbove(WIN_TYPE Type)
        {
            return m_WinType > Type;
        }

        /// <summary>
        /// The older machines are the first 23 made (MachineID 1 to M_Hercules, the ones GDKLinker
        /// starts); a machine the lobby lists as GENERIC is a non-reel game; the rest run SlotGameEx.
        /// </summary>
        public ModuleType OnCheckNewMainGameHostEx(string MachineID)
        {
            MachineData _data = FindMachineData(MachineID);
            if (_data != null && _data.m_MachineEnteranceType == MachineData.MachineEntranceType.GENERIC)
            {
                return ModuleType.NonSlot;
            }
            int _index = GetMachineIndex(MachineID);
            if (_index > 0 && _index <= (int)global::MachineID.M_Hercules)
            {
                return ModuleType.Old;
            }
            return ModuleType.GameEx;
        }

        /// <summary>The older machines whose scenes hold the grid host (G52, G53: their parts take the grid start game args).</summary>
        private static readonly HashSet<string> s_GridMachines = new HashSet<string> { "CaptainJack", "Hercules" };

        /// <summary>The host version an older machine's scene holds (module 3: the grid host; else module 1).</summary>
        public Define.MachineModule ModuleOf(string MachineID)
        {
            return s_GridMachines.Contains(MachineKey(MachineID)) ? Define.MachineModule.MachineModule_3 : Define.MachineModule.MachineModule_1;
        }

        /// <summary>A SlotGameEx machine whose loaded scene draws its reels with UGUI.</summary>
        public bool OnCheckNewMainGameHostUGUI(string MachineID)
        {
            return OnCheckNewMainGameHostEx(MachineID) == ModuleType.GameEx
                && UnityEngine.Object.FindObjectOfType<QUAVATO.UGUI_WheelBlockControllerEx>() != null;
        }

        public bool OnCheckNewMainGameHostVerticalLayout(string MachineID)
        {
            return m_VerticalLayoutMachines.Contains(MachineKey(MachineID));
        }

        /// <summary>The game type sent with generic-game commands: the machine's type from the lobby list.</summary>
        public string GetGameTypeFromMachineId(string MachineID)
        {
            MachineData _data = FindMachineData(MachineID);
            return _data != null ? _data.m_MachineEnteranceType.ToString() : MachineData.MachineEntranceType.GENERIC.ToString();
        }

        /// <summary>The machine's name without the high-stakes suffix and the platform prefixes.</summary>
        private static string MachineKey(string MachineID)
        {
            if (string.IsNullOrEmpty(MachineID))
            {
                return string.Empty;
            }
            string _key = MachineID.Replace("_high", string.Empty);
            if (_key.StartsWith("gdk", StringComparison.Ordinal))
            {
                _key = _key.Substring("gdk".Length);
            }
            if (_key.StartsWith("dalverex", StringComparison.Ordinal))
            {
                _key = _key.Substring("dalverex".Length);
            }
            return _key;
        }

        private static int GetMachineIndex(string MachineID)
        {
            global::MachineID _id;
            return Enum.TryParse("M_" + MachineKey(MachineID), out _id) ? (int)_id : 0;
        }

        private static MachineData FindMachineData(string MachineID)
        {
            string _key = MachineKey(MachineID);
            return MachineCtrl.Instance.m_MachineDataList.Find(d => MachineKey(d.m_sMachineID) == _key);
        }
    }
}
