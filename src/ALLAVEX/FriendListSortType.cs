using UnityEngine;

namespace ALLAVEX
{
	/// <summary>
	/// No member has value 0. This means default(FriendListSortType) is an unnamed value, not
	/// Default (-1).
	/// </summary>
	public enum FriendListSortType
	{
		Default				= -1,
		/// <summary>
		/// 由高到低 等級
		/// </summary>
		ByLevel				= 1,
		/// <summary>
		/// accept > confirmed > other
		/// </summary>
		ByAccept_Confirm_Other	= 2,
		/// <summary>
		/// 可送禮 > 不可送禮
		/// </summary>
		ByOnly_CanSentGift	= 3,
	};
}
