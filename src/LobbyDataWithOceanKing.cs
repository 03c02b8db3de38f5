/// <summary>
/// Holds an optional extra-data JSON and an initial bet, reset to null and -1 by the constructor
/// and Clear. Its properties read fixed paths under re.data: the game_level_up flag,
/// game_level_info.level_reward.coin, and the data object itself. They return false, 0 or null when
/// no JSON is set.
/// </summary>
public class LobbyDataWithOceanKing
{
    public JSON m_ExtraDataJson;
    public int m_iInitBet;
    public LobbyDataWithOceanKing()
    {
        m_ExtraDataJson = null;
        m_iInitBet = -1;
    }

    public bool IsLevelUp
    {
        get
        {
            if (m_ExtraDataJson == null)
            {
                return false;
            }

            // Only a null m_ExtraDataJson is guarded; the nested keys are read without checks.
            bool bIsLevelUp = m_ExtraDataJson.ToJSON("re").ToJSON("data").ToBoolean("game_level_up");
            return bIsLevelUp;
        }
    }

    public double GetBalance
    {
        get
        {
            if (m_ExtraDataJson == null)
            {
                return 0.0;
            }

            double dBalance = m_ExtraDataJson.ToJSON("re").ToJSON("data").ToJSON("game_level_info").ToJSON("level_reward").ToDouble("coin");
            return dBalance;
        }
    }

    public JSON GetDataJS
    {
        get
        {
            if (m_ExtraDataJson == null)
            {
                return null;
            }

            JSON dataJSON = m_ExtraDataJson.ToJSON("re").ToJSON("data");

            return dataJSON;
        }
    }

    public void Clear()
    {
        m_ExtraDataJson = null;
        m_iInitBet = -1;
    }
}
