/*
 * One reward entry: a currency amount, or item data for ITEMS.
 */
using Items;

public class RewardPackage
{
	public enum RewardType
	{
		NONE = 0,
		COIN = 1,
		VP = 2,
		TICKET = 3,
		GEM = 4,
		ITEMS = 5,
	}

	public RewardType m_type;

	public double m_dRewardAmount;

	public ItemInfo m_ItemData;
}
