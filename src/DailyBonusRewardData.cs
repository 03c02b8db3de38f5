/*
 * Holds one daily bonus reward: claimed flag, reward kind, coin amount and picture id.
 */
using UnityEngine;

public class DailyBonusRewardData
{
	public enum RewardType
	{
		NONE = 0,
		COIN = 1,
		MYSTERY = 2,
	}

	public bool m_isGet;
	public RewardType m_RewardType;
	public int m_iCoin;
	//自營紅利獎勵對應圖片
	public int m_iPicID;
}
