/*
 * Holds one bet tier: its ID, line bet, the player level and VIP level needed to unlock it, and an
 * optional special-bet condition.
 */
using UnityEngine;

public class BetInfo
{
    public int m_iID;
    public int m_iLineBet;
    public int m_iUnlockLv;
    public int m_iUnlockVip;
    /// <summary>
    /// Set only by the five-argument constructor; the four-argument one leaves it at 0.
    /// </summary>
    public double m_dSpecialBetCondition;

    public BetInfo(int iID, int iLineBet, int iUnlockLv, int iUnlockVip)
    {
        m_iID = iID;
        m_iLineBet = iLineBet;
        m_iUnlockLv = iUnlockLv;
        m_iUnlockVip = iUnlockVip;
    }

    public BetInfo(int iID, int iLineBet, int iUnlockLv, int iUnlockVip, double dCondition)
    {
        m_iID = iID;
        m_iLineBet = iLineBet;
        m_iUnlockLv = iUnlockLv;
        m_iUnlockVip = iUnlockVip;
        m_dSpecialBetCondition = dCondition;
    }

    public override string ToString()
    {
        return "[BetInfo] ID: " + m_iID + ", LineBet: " + m_iLineBet + ", UnlockLv: " + m_iUnlockLv;
    }
}
