using System.Collections.Generic;

namespace ALLAVEX
{
    /// <summary>One bet of the machine's bet list as the GDK game gets it.</summary>
    public class BetInfoData
    {
        public int BetID;
        public int BetValue;
    }

    /// <summary>
    /// The player as the machine framework sees him: the bet list handed to the GDK game and his
    /// account facts (from UserData and the Ark login).
    /// </summary>
    public class PlayerData
    {
        private static PlayerData s_Instance = null;
        public static PlayerData Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new PlayerData();
                }
                return s_Instance;
            }
        }

        /// <summary>The bets the player may use now.</summary>
        public List<BetInfoData> m_BetInfoList = new List<BetInfoData>();
        /// <summary>Every bet of the machine.</summary>
        public List<BetInfoData> m_BetInfoFullList = new List<BetInfoData>();
        public int m_iMaxBetIndex = 0;

        public string m_sIPCountry { get { return UserData.Instance.m_sIPCountry; } }
        public string m_sAutoID { get { return NetCnct.Instance.ArkClient.AutoId; } }

        /// <summary>The picture address of a player: only a full address is used (no picture
        /// service is asked for an id).</summary>
        public static string getFBPicWeb(string sFBPic)
        {
            return !string.IsNullOrEmpty(sFBPic) && sFBPic.StartsWith("http") ? sFBPic : string.Empty;
        }
    }
}
