/*
 * Window collider kinds, numbered implicitly: None 0, Normal 1 and WithBg 2.
 */
namespace ALLAVEX
{
	//窗口碰撞器类型
	public enum UIColliderType
	{
		None,
		Normal,
		WithBg
	}
}
