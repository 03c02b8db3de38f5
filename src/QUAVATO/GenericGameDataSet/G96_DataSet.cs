using System.Collections.Generic;

namespace QUAVATO.GenericGameDataSet
{
    /// <summary>
    /// G96 (bingo) start data: jackpot bet range, odds table and an interrupted round.
    /// </summary>
    public class G96_StartGameArgs : StartGameArgs
    {
        public double JPMaxBet;
        public double JPMinBet;
        public Dictionary<int, float[]> OddsDic;
        public G96_RecoveryType RecoveryType = G96_RecoveryType.None;
        public MGRecovery MGData;
        public SGRecovery SGData;

        //主遊戲中斷時的盤面(發卡、落球、得獎、加購)
        public class MGRecovery
        {
            public int[][] CardNumberAry;
            public int[] FallBallAry;
            public List<G96_AwardCtrl.ShowBallAwardInfo> AwardInfoList;
            public int[] ExtraBallResultAry;
            public double NextExtraCost;
            public int[] CardSGStatus;
            public int CollectNumber;
            public double Gaming;
        }

        //Bonus遊戲中斷時的資料
        public class SGRecovery
        {
            public int SpecialGameId;
            public int PickTime;
            public int AddPickNumber;
            public int[] ResultIndexAry;
            public double[] ResultValueAry;
            public int Status;
        }
    }

    /// <summary>
    /// A GG_PROCESS reply of G96: one of the three results, by CmdType.
    /// </summary>
    public class G96_GameProcessArgs : GameProcessArgs
    {
        public FallBallResult FallBallResultData;
        public ExtraBuyResult ExtraBuyResultData;
        public BonusGameResult BonusGameResultData;

        public class FallBallResult
        {
            public int[][] AssignCardNumber;
            public int[] FallBallAry;
            public List<G96_AwardCtrl.ShowBallAwardInfo> AwardInfoList;
            public double ExtraCost;
            public bool IsCollect;
            public ShowAwardArgs TotalAwardData;
            public int[] CardSgStatus;
            public int SpecialGameId;
        }

        public class ExtraBuyResult
        {
            public int ExtraNumber;
            public double Gaming;
            public double NextExtraCost;
            public List<G96_AwardCtrl.ShowBallAwardInfo> AwardInfoList;
            public bool IsCollect;
            public ShowAwardArgs TotalAwardData;
            public int CollectNumber;
            public int[] CardSgStatus;
            public int SpecialGameId;
        }

        public class BonusGameResult
        {
            public G96_Define.SGCmdStatus Status;
            public int PickTime;
            public G96_Define.SGResultType Result = G96_Define.SGResultType.TypeAmount;
            public double ResultWin;
            public int ExtraOdds;
            public double[] AwardChangeAry;
            public int AddPick;
            public double BonusWin;
            public double TotalWin;
            public int[] CardSgStatus;
            public int SpecialGameId;
            public double[] CardWinAry;
        }
    }

    /// <summary>
    /// A G96 GG_PROCESS request: ball draw, extra ball (buy / collect) or bonus pick.
    /// </summary>
    public class G96_SendCmdArgs : SendGPCmdArgs
    {
        //sent as extra_type
        public enum ExtraBuyStatus
        {
            buy_from_coin,
            buy_from_win,
            collect,
        }

        public int Line;
        public double LineBet;
        public double TotalBet;
        public int[][] AllCardNumber;
        public ExtraBuyStatus EBStatus;
        public int ExtraIndex;
        public int Sg_ID;
        //-1: no pick
        public int SG_PickIndex = -1;
    }

    /// <summary>
    /// Down bar output of G96: the bar data plus the gaming (collectable) amount.
    /// </summary>
    public class G96_OutputArgs : DownBarOuputUIArgs
    {
        public double Gaming;
        public bool IsShowGaming;
    }

    /// <summary>
    /// Bet chosen in G96 (lines, line bet, total) and the auto play count.
    /// </summary>
    public class G96_GameData
    {
        private static G96_GameData m_Instance;

        public static G96_GameData Instance { get { return m_Instance; } }

        public static void NewInstance()
        {
            m_Instance = new G96_GameData();
        }

        public static void DestroyInstance()
        {
            m_Instance = null;
        }

        public int Line;
        public double LineBet;
        public double TotalBet;
        public int AutoPlayTime;
    }
}
