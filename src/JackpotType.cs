/// <summary>
/// ジャックポットのタイプを定義する
/// </summary>
public enum JackpotType
{
	NONE = 0,
	/// <summary>
	/// Members below get implicit sequential values, so inserting one renumbers the rest.
	/// </summary>
	MINOR,
	MAJOR,
	GRAND,
	JACKPOT,
	INGAME,
	PROGRESSIVE,
	INGOT,
	MINI,
	HRC_LAYER_A,
	HRC_LAYER_B,
	ATLANTIS_GRAND,//Atlantis grand
	ATLANTIS_MAJOR,//Atlantis major
}
