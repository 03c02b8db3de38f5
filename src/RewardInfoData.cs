/*
 * Holds one queued reward built from a server entry: its type, the packages to grant, popup text,
 * leader rows, VIP state and, for group and league types, the raw JSON.
 */
using System.Collections.Generic;
using Items;

public class RewardInfoData
{
	/// <summary>
	/// Values must stay 0, 1, 2… in declaration order, because the controller casts a name's
	/// position in this enum to its value.
	/// </summary>
	public enum RewardType
	{
		DEFAULT = 0,
		NORMAL_REWARD = 1,
		SPECIAL_REWARD = 2,
		RANK_REWARD_SINGLE_WIN = 3,
		RANK_REWARD_TOTAL_WIN = 4,
		SPECIAL_RANK_REWARD = 5,
		GROUP_COMPETITION_REWARD = 6,
		TIGERSHARK_RANK_REWARD = 7,
		RANK_REWARD_LEAGUE = 8,
		PK_FREEPASS_REWARD = 9,
		PIGGY_BANK_REWARD = 10,
	}

	public RewardType m_AwardType;

	public List<RewardPackage> m_RewardPackageList = new List<RewardPackage>();

	public List<RewardLeaderBlock> m_AwardLeaderDataList;

	public int m_iStartDate;

	public int m_iEndDate;

	public int m_iRank;

	public string m_sRankName;

	public string m_sTitle = string.Empty;

	public string m_sText = string.Empty;

	public string m_sBtnText = string.Empty;

	public bool m_bIsVIPUp;

	public VIPInfo m_nowVIP;

	public VIPInfo m_nextVIP;

	public JSON m_JSON;

	public bool m_bIsMysteryProduct;

	public GetProductData.MYSTERY_PRODUCT_TYPE m_MysteryProductType;
}
