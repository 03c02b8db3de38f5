namespace ALLAVEX
{
	public enum UIOtherType
	{
		/// <summary>
		/// DoNothing is 0, so an unset value means DoNothing.
		/// </summary>
		DoNothing				= 0, //别人开启的时候，没事
		HideOtherWindow 		= 1, //隐藏自己
		DestoryOtherWindow 		= 2	//销毁自己
	}
}
