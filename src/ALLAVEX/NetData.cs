/*
 * Pairs an int type tag with an untyped data object.
 */
namespace ALLAVEX
{
	public struct NetData
	{
		public int Type;
		public object Data;
	}
}
