/*
 * Window tween kinds, with explicit values None 0 and Pop 1.
 */
namespace ALLAVEX
{
	public enum UITweenType
	{
		None		= 0,
		Pop			= 1
	}
}
