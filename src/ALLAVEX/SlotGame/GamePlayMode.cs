/*
 * Slot play modes, numbered explicitly from Normal 0 through FreeSpin 5.
 */
namespace ALLAVEX.SlotGame{
	public enum GamePlayMode
	{
		Normal = 0,
		FreeGame = 1,
		BonusGame = 2,
		FeatureGame = 3,
		FeverGame = 4,
		FreeSpin = 5
	}
}
