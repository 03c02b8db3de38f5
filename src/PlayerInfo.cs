/*
 * Serializable record of one player's seat, identity, coins, bet, gun, level, country and
 * third-party account data, with no behavior of its own.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerInfo
{
    /// <summary>
    /// Several numeric fields start at -1, and the strings start empty rather than null.
    /// </summary>
    public int  iSeatID         = -1;
    public int  iUserID;
	public string sUserName = string.Empty;
	public sbyte bGunID = -1;
	public double dFishCoin = -1;
	public int  iWinTotal       = -1;
    public int  iBet;
    public sbyte bSetLastFishID;
    public int  iBulletType;
    public int  iVip = -1;
    public int  iLv;
    public int  iExp            = -1;
    public int  iRelationship;
    public string sContry = string.Empty;
	public string sThirdPartyType = string.Empty;
	public string sThirdPartyID = string.Empty;
}
