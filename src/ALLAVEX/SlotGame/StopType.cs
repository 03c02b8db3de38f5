/*
 * Reel stop kinds with explicit values: Normal 0, FreeGame 1 and Special 2.
 */
namespace ALLAVEX.SlotGame{
	public enum StopType
	{
		Normal = 0,
		FreeGame = 1,
		Special = 2
	}
}
