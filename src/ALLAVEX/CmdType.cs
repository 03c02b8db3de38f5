/*
 * Numbers the client's command kinds: login commands first, then game-scene and slot-game commands
 * from 5 to 14, with Default at -1 meaning no command.
 */
using UnityEngine;


namespace ALLAVEX
{
	public enum CmdType
	{
		Default						= -1,
	#region Login
		NONE						= 0,
		LOGIN						= 2,
		UPDATE_USER_INFO			= 3,
		GET_PROMO_INFO				= 4,
		#endregion

		//單機版Cmd
		#region gameScene
		GET_USER_INFO				= 5,
		GET_GAMES_INFO				= 6,
		#endregion

		#region NormalGame

		SPIN						= 7,
		START_GAME					= 8,
		ENTER_BONUS_GAME			= 9,
		ENTER_NEXT_LEVEL 			= 10,
		
		ENTER_FEVER_GAME			= 11,
		ENTER_FEVER_NEXT_LEVEL		= 12,

		ENTER_SP_GAME				= 13,
		START_SP_GAME				= 14,
		#endregion 
	}
}
