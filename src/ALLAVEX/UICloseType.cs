namespace ALLAVEX
{
	public enum UICloseType
	{
		/// <summary>
		/// HideThisWindow is 0, so an unset close type hides the window.
		/// </summary>
		HideThisWindow 		= 0,	//仅隐藏自己
		DestroyThisWindow 	= 1,	//仅销毁自己
		MoveThisWindow 		= 2,	//仅移动到最上层
		WaitThisWindow 		= 0	//HideThisWindow as UIManager names it: hidden, kept to open again
	}
}
