/*
 * Wraps an optional extra-data JSON and an initial bet. Its getters read the level-up flag, the
 * level reward coins and the inner data object, and return false, 0 or null while no JSON is set.
 */
using UnityEngine;

public class LobbyDataWithFishHonter
{
    public JSON m_ExtraDataJson;
    public int m_iInitBet;

    public LobbyDataWithFishHonter()
    {
        m_ExtraDataJson = null;
        m_iInitBet = -1;
    }

    public bool IsLevelUp
    {
        get{
            if (m_ExtraDataJson == null) {
                return false;
            }

            // Reads data.game_level_up.
            bool bRtn = (m_ExtraDataJson.ToJSON("data").ToBoolean("game_level_up"));

            return bRtn;
        }
    }
    public double GetBalance
    {
        get {
            if (m_ExtraDataJson == null) {
                return 0;
            }

            // Reads data.game_level_info.level_reward.coin.
            double dRtn = (m_ExtraDataJson.ToJSON("data").ToJSON("game_level_info").ToJSON("level_reward").ToDouble("coin"));
            return dRtn;
        }
    }
    public JSON GetDataJS
    {
        get {
            if (m_ExtraDataJson == null) {
                return null;
            }

            JSON jRtn = (m_ExtraDataJson.ToJSON("data"));

            return jRtn;
        }
    }

    /// <summary>
    /// Restores the constructor's state: no JSON and an initial bet of -1.
    /// </summary>
    public void Clear()
    {
        m_ExtraDataJson = null;
        m_iInitBet = -1;
    }
}
