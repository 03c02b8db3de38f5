/*
 * Holds one shared coupon entry: sender identity, amounts, coupon kind, third-party details and
 * collect or fail state, with a name adjusted for the player's country.
 */
using UnityEngine;

public class PlayerCouponListItemData
{
	public enum CouponType
	{
		UNKNOW = -1,
		BIG_WIN, // 大獎優惠券
		MEGA_WIN, // 超級大獎優惠券
		SUPER_WIN, // 好運優惠券
		/// <summary>
		/// Explicit values leave 3 and 4 unused; the entries after this one count on from 5, so
		/// JACKPOT_WIN is 10.
		/// </summary>
		Level_UP = 5, // 等級優惠券
		SUPER_BOUNS, //奖励优惠券
		JACKPOT_GRAND, //Jackpot Grand優惠券
		JACKPOT_MAJOR, //Jackpot Major優惠券
		JACKPOT_MINOR, //Jackpot Minor優惠券

		JACKPOT_WIN,
	}

	public string m_sCouponID;
	public string m_sFBID;
	public string m_sName;
	public double m_dContent;
	public double m_iShareCoin;
	public CouponType m_CouponType = PlayerCouponListItemData.CouponType.UNKNOW;
	public string m_strGameID = string.Empty;
	public string m_sThirdPartyID = string.Empty;
	//第三方头像
	public string m_sThirdPartyPicUrl = string.Empty;
	public string m_FriendCode;
	public int m_SymbolID;

	public ThirdPartyType m_ThirdPartyType;

	public bool m_isCollect;
	public bool m_isFail;

	//名字國家修正
	public string sName
	{
		get
		{
			// Only for the "CN" IP country is the raw name passed through GetCNModifyWords; other
			// players get it unchanged.
			if (UserData.Instance.m_sIPCountry == "CN")
			{
				return CnBanWords.Instance.GetCNModifyWords(m_sName);
			}
			else
			{
				return m_sName;
			}
		}
	}
}
