/*
 * Bit flags for login kinds with one bit each, so the combined members are ORs of the single bits.
 */
using UnityEngine;


namespace ALLAVEX
{
	public enum LoginType
	{
		Default				= -1,
	#region Login
		GuestLogin					= 0x0001, 
		FacebookLogin				= 0x0002,
		TWITTERIDLogin				= 0x0010,
		FBIDLogin					= 0x0004,
		IGSIDLogin					= 0x0008,
		WECHATLogin					= 0x0020,

		FB							= FBIDLogin|FacebookLogin,
		FB_or_TW					= FBIDLogin|FacebookLogin|TWITTERIDLogin,
		FB_or_DALVEREX					= 0x000E,
		DALVEREX_or_TW					= 0x0018,//IGSIDLogin | TWITTERIDLogin,
		/// <summary>
		/// 0x003E sets every single login bit except GuestLogin's 0x0001.
		/// </summary>
		ThridParty					= 0x003E,

		#endregion
	}
}
