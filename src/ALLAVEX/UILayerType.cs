namespace ALLAVEX
{
	//窗口层数
	public enum UILayerType
	{
		/// <summary>
		/// No member is 0, so an unset layer matches none of these.
		/// </summary>
		Normal = 1,		//斜排窗口
		PopUp = 500,	//弹出窗口(本次选择)
		System = 1500	//系统的弹窗
	}
}
