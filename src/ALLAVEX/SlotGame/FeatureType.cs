/*
 * Feature states as enum values, with Rotating set to 0 and End set to 1.
 */
namespace ALLAVEX.SlotGame{
	public enum FeatureType
	{
		Rotating	= 0,
		End			= 1
	}
}
