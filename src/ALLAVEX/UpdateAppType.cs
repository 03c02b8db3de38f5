/*
 * Update states. Because Default is -1, DonnotNeedUpdate becomes 0, CouldUpdate 1 and ShouldUpdate
 * 2.
 */
namespace ALLAVEX
{
	//UpdateAppType
	public enum UpdateAppType
	{
        Default = -1,
        DonnotNeedUpdate,
        CouldUpdate,
        ShouldUpdate
	}
}
