/*
 * Holds a player's VIP level, reward rates and points. The level accessors clamp the stored level
 * to give neighbouring levels and zero-based sprite indices, and a fixed table gives an icon URL
 * per level.
 */
using UnityEngine;

public class VIPInfo
{
    public int m_iVIPLv
    {
        get
        {
            return m_iVIPLvValue;
        }

        set
        {
            // Values of 7 or more are stored as 6, e.g. 9 becomes 6; zero and negatives are stored
            // unchanged.
            m_iVIPLvValue = value < 7 ? value : 6;
        }
    }

    public int m_iVIPPrevLv
    {
        get
        {
            // Never below 1: level 1 gives 1, level 4 gives 3.
            return 0 < m_iVIPLvValue - 1 ? m_iVIPLvValue - 1 : 1; 
        }
    }

    public int m_iVIPNextLv
    {
        get
        {
            return m_iVIPLvValue + 1 <= 6? m_iVIPLvValue + 1 : 6;
        }
    }

    public int m_iVIPLvSpIndex
    {
        get
        { 
            return m_iVIPLvValue - 1 >= 0?m_iVIPLvValue - 1 : 0;
        }
    }

    public int m_iVIPNextLvSpIndex
    {
        get
        {
            // Zero-based index of the next level's sprite, capped at 5: level 3 gives 3, level 6
            // gives 5.
            return  m_iVIPLvValue <= 5 ? m_iVIPLvValue : 5;
        }
    }

    private int m_iVIPLvValue;

    public float m_fBuyCoinRate;

    public float m_fVPRate;

    public float m_fSharePostRate;

    public float m_fDailyRate;

    public int m_iThisLvVp;

    public int m_iNextLvVp;

    public int m_iVIPPoint;

    private readonly string[] rd_sVIPIconWebSite = 
    {
        string.Empty,
        "http://vipicons.example/vip/icon_vip_crown2.png",
        "http://vipicons.example/vip/icon_vip_crown3.png",
        "http://vipicons.example/vip/icon_vip_crown4.png",
        "http://vipicons.example/vip/icon_vip_crown5.png",
        "http://vipicons.example/vip/icon_vip_crown6.png",
    };

    public override string ToString()
    {
        string sMsg = string.Format("VIPLv: {0} BuyCoinRate: {1} VPRate: {2} SharePostRate: {3} DailyRate: {4} ThisTypeVpNum: {5} NextTypeVpNum: {6}",
           m_iVIPLvValue, m_fBuyCoinRate, m_fVPRate, m_fSharePostRate, m_fDailyRate, m_iThisLvVp, m_iNextLvVp);
        return sMsg;
    }

    public string GetVIPIconWebsite(int iVIPLv)
    {
        if (1 <= iVIPLv && iVIPLv < 7)
        {
            // Levels 1 to 6 map to table entries 0 to 5; any other value returns an empty string.
            return rd_sVIPIconWebSite[iVIPLv - 1];
        }

        return string.Empty;
    }
     
}
