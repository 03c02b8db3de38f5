using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO.SlotGameEx
{
    /// <summary>
    /// Data the platform hands to the slot game through SlotGDK: screen layout, bottom bar, bet
    /// and the last START_GAME_EX reply.
    /// </summary>
    public static class SlotGameDataEx
    {
        public static Vector2 s_ScreenOffsetV2 = Vector2.zero;
        public static float s_fScreenScale = 1f;

        public static string s_sBottomBarName;
        public static int s_iBottomPanelDepth;
        public static Vector3 s_BottomCoinNumberPosV3;
        public static Vector3 s_BottomSpinBtnPosV3;

        public static int s_iLinesOrCost;
        public static double s_dBetValue;
        public static double s_dTotalBetValue;
        public static Color s_BetTextColor = Color.white;

        //StartGame回傳的data
        public static JSON s_StartGameData;

        //中獎板出現前的等待時間(秒)
        public static float s_fWinBoardShowDelayTime = 1f;

        public static bool m_bIsMute;
        public static bool m_bIsItemAwarding;
    }

    /// <summary>
    /// No_Win is 0 and the order follows GenericGDK.WinType, as the server's win_type.
    /// </summary>
    public enum WinType
    {
        NoWin = 0, NO_WIN = 0, NO = 0, None = 0, NONE = 0, Null = 0, NoneWin = 0,
        NormalWin = 1, Normal = 1, NORMAL = 1,
        LightWin = 2,
        SmallWin = 3,
        BigWin = 4, Big = 4, BIG_WIN = 4,
        MegaWin = 5,
        SuperWin = 6,
        GoldenWin = 7, GiganticWin = 7,
    }

    /// <summary>
    /// game_state.sg_state; 0 (also the value when no game_state comes) is "no special game".
    /// </summary>
    public enum SpecialGameState
    {
        NO_SG = 0, Close = 0, NOT_IN = 0, NONE = 0, BASE = 0,
        INIT = 1,
        PROCESS = 2,
        END = 3,
        RECOVERY = 4,
    }

    public enum SymbolType
    {
        None = 0,
        Normal,
        Wild,
        Scatter,
        Bonus,
        Special,
    }

    public enum WheelStatus
    {
        Initialize = 0,
        Rotate,
        ReadyToStop,
        AllStopped,
    }

    /// <summary>
    /// When a special game can take over the round.
    /// </summary>
    public enum SpecialGameEnterTiming
    {
        WheelRotating = 0,
        AfterShowAward,
    }

    /// <summary>
    /// Where the main game picks up again after a special game.
    /// </summary>
    public enum SpecialGameEndProcess
    {
        Normal = 0,
        NeedShowAward,
        NeedAfterShowAward,
    }

    /// <summary>
    /// sg ids of G57: free game and the kill feature it can trigger.
    /// </summary>
    public enum SpecialGame
    {
        FreeGame = 0,
        KillFeature = 1,
    }

    /// <summary>
    /// Symbol ids of G98 (wild 1 and scatter 2 as in the other games; the bonus id is assumed).
    /// </summary>
    public enum SymbolID
    {
        MermaidPoseidon = 1,
        Scatter = 2,
        MermaidBonus = 3,
    }

    public class Symbol
    {
        public enum SymbolBombStatus
        {
            None = 0,
        }
    }

    public class SymbolInfomation
    {
        //常用的symbol id
        public enum SymType
        {
            WILD = 1,
        }

        public SymbolType Type;
        public int SpriteIndex;
        public int SymbolID;
        public int SymbolDepth;
        public Symbol.SymbolBombStatus BombStatus;

        public SymbolInfomation() { }

        public SymbolInfomation(SymbolType Type, int SpriteIndex, int SymbolID, int SymbolDepth)
        {
            this.Type = Type;
            this.SpriteIndex = SpriteIndex;
            this.SymbolID = SymbolID;
            this.SymbolDepth = SymbolDepth;
        }

        public SymbolInfomation(SymbolType Type, int SpriteIndex, int SymbolID, Symbol.SymbolBombStatus BombStatus)
            : this(Type, SpriteIndex, SymbolID, 0)
        {
            this.BombStatus = BombStatus;
        }
    }

    /// <summary>
    /// Visible position of a symbol: wheel and sorted index; -1 until set.
    /// </summary>
    public class SymbolPosInfo
    {
        public int m_iWheelIndex = -1;
        public int m_iSortIndex = -1;

        public void Reset()
        {
            m_iWheelIndex = -1;
            m_iSortIndex = -1;
        }
    }

    /// <summary>
    /// Reel motion settings for one play mode (set in the inspector).
    /// </summary>
    [Serializable]
    public class WheelRotateInfo
    {
        public GamePlayMode PlayModeName = GamePlayMode.Normal;
        public RotateDirection Direction = RotateDirection.Down;
        //每秒移動量
        public float WheelRotateSpeed = 2000f;
        //輪與輪停止的間隔
        public float WheelStopGapTime = 0.2f;
        //收到結果後開始停輪的等待
        public float ReadyToStopDelayTime = 0.5f;
        //停輪回彈時間
        public float BreakAndBoundTime = 0.3f;
        //停輪後滑行的幀數(UGUI)
        public int UGUI_BreakSneakingTime = 3;
        //停輪滑行的速度
        public Vector2 BreakPosition = new Vector2(0f, 300f);
    }

    /// <summary>
    /// One wheel block of START_GAME_EX: fake strips, first board and scatter positions.
    /// </summary>
    public class WheelDataArgs : EventArgs
    {
        public int WheelCtrlIndex;
        public List<short[]> FakeWheelDataAry;
        public List<short[]> ResultWheelDataAry;
        public List<short[]> ScatterToWheelPosAry;
    }

    /// <summary>
    /// One line (or way) win of a wheel block.
    /// { "line_id": 3, "symbol_id": 5, "win_amount": 50, "bingo_pos": { "0": [0,1,0], "1": [1,0,0], ... } }
    /// bingo_pos holds one row array per wheel, 1 marking a cell of the win; line_id 0 is no line.
    /// </summary>
    public class BingoArgs
    {
        public int LineID;
        public int SymbolID;
        public double WinAmount;
        public List<short[]> BingoPosList = new List<short[]>();

        public BingoArgs() { }

        public BingoArgs(JSON BingoJson)
        {
            if (BingoJson.fields.ContainsKey("line_id"))
                LineID = BingoJson.ToInt("line_id");
            if (BingoJson.fields.ContainsKey("symbol_id"))
                SymbolID = BingoJson.ToInt("symbol_id");
            if (BingoJson.fields.ContainsKey("win_amount"))
                WinAmount = BingoJson.ToDouble("win_amount");
            if (BingoJson.fields.ContainsKey("bingo_pos"))
            {
                JSON PosJson = BingoJson.ToJSON("bingo_pos");
                for (int i = 0; PosJson.fields.ContainsKey("" + i); i++)
                    BingoPosList.Add(PosJson.ToArray<short>("" + i));
            }
        }
    }

    /// <summary>
    /// A feature_wheels entry: the remote key, its server value, and when it plays.
    /// </summary>
    public class FeatureData
    {
        public string FeatureKey;
        public object Value;
        public FeatureType FeatureSection;

        public FeatureData(string FeatureKey, object Value, FeatureType FeatureSection)
        {
            this.FeatureKey = FeatureKey;
            this.Value = Value;
            this.FeatureSection = FeatureSection;
        }
    }

    /// <summary>
    /// One wheel block of a spin reply.
    /// </summary>
    public class WheelBlockResultArgs : EventArgs
    {
        public int WheelCtrlIndex;
        public List<short[]> ResultAry;
        public List<short[]> ScatterAry;
        public List<FeatureData> FeaturList;
        public short[] PreWinAry;
        public List<BingoArgs> BingoArgsList;
        public BingoType BingoKind = BingoType.Lines;
    }

    /// <summary>
    /// game_state of a reply.
    /// </summary>
    public class GameStatusArgs : EventArgs
    {
        public SpecialGameState SGState = SpecialGameState.NO_SG;
        public int SpecialGameID;
        public int BetNowID;
        public int BingoCurrentCosts;
        public int BingoCurrentLines;
        public JSON SpecialGameJsonData;
        public bool IsRecoveryNeedStart;
    }

    /// <summary>
    /// auto_spin_info of a spin reply.
    /// </summary>
    public class AutoSpinArgs : EventArgs
    {
        public bool IsCanAutoSpin;
        public int UnlockVip;
        public int[] TimesAry;
        public bool[] EnableAry;
        public int[] UnlockLvAry;
    }

    public class SpinResultExArgs : EventArgs
    {
        public List<WheelBlockResultArgs> WheelResultArgsList;
        public AutoSpinArgs AutoSpinArgsData;
        public double TotalWin;
        public double ThisWin;
        public WinType ThisWinType = WinType.NoWin;
        public GameStatusArgs GameStatusData;
        public JSON ExtraInfo;
    }

    public class StartGameExArgs : EventArgs
    {
        public List<WheelDataArgs> FakeWheelDataList;
        public Dictionary<int, int[]> OddsDic;
        public JSON SpecialOddsJson;
        public GameStatusArgs GameStatusData;
        public JSON ExtraInfo;
        public double TotalWin;
        public bool IsItemUse;
        public bool IsHaveCoupon;
    }
}
