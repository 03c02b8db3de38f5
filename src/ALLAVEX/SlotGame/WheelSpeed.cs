/*
 * Wheel speeds as integer values, where several names share one value. Slow and Slower are both
 * 1000, and three names are 1400, so a cast from a number cannot tell those names apart.
 */
namespace ALLAVEX.SlotGame{
	public enum WheelSpeed
	{
		Normal_15 = 1400,
		Normal_5  = 1800,
		Slow = 1000,
		Slower  = 1000,
		Free_15 = 1400,
		Free_5 = 1400,
		PreWinSpeed = 2000
	}
}
