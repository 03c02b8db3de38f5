/*
 * Numbers light states from 0 to 5, with ALL at 0.
 */
namespace ALLAVEX
{
	public enum LightState
	{
		ALL					= 0,
		NORMAL				= 1,
		NORMAL_FREE_SPIN	= 2,
		BASE_HIT			= 3,
		HOME_RUN			= 4,
		GRAND_SLAM			= 5,
	}
}
