/*
 * VIP levels. Because Default is -1, One is 0 and Nine is 8, so each value is one below its name.
 */
namespace ALLAVEX
{
	public enum VIPStatusType
	{
		Default = -1,
		One,
		Two,
		Three,
		Four,
		Five,
		Six,
		Seven,
		Eight,
		Nine
	}
}
