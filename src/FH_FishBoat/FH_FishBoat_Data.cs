/*
 * Enumerations for boat tiers and label kinds in a fishing mode.
 */
namespace FH_FishBoat
{
	public enum BoatType
	{
		NORMAL = 0,
		VIP,
		NON,
	}

	public enum LabelType
	{
		ENUSRE,
		RANDOM,
		RARE,
	}
}
