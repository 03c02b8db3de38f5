using UnityEngine;

	/// <summary>
	/// Global, as NetCnct and the other callers name it.
	/// </summary>
	public enum ErrorType
	{
		/// <summary>
		/// Each category has its own numeric block: 1000, 2000, 4000 and onward. GameSeverReturnErr
		/// sits far above the rest, so adding a server code to it cannot reach another category.
		/// </summary>
		Default				= 0,
		SettingFileFail		= 1000,
		CleintProtect		= 2000,
		GameSeverReturnErr	= 30000000,
		LoginFail			= 4000,
		SendFail			= 5000,
		NetwortFail			= 6000,
		Other				= 7000,
		AssetBundle			= 7100,
		DownloadRetry		= 7200,
		PayServerErr		= 8000,
		ArkFail				= 9000,

		// The names callers use: one-digit types first, as ErrorMessage builds a code from the type's digits, a
		// three-digit command and a three-digit error (type 2, command 12, error 5 gives 2012005, inside an int).
		CMD_ERROR			= 1,
		CMD_NET_ERROR		= 2,
		LOGIN_ERROR			= 3,
		LOGIN_NET_ERROR		= 4,
		TOKEN_INVALID_ERROR	= 5,
		RESEND_ERROR		= 6,
		ACCOUNT_ALREADY_IN_GAME = 7,
		NET_FAIL			= 8,
		CLIENT_PROTECT		= 9,
		CONFIG_ERROR		= 10,
		SLOTGAME			= 11,
		SLOTGAME_EX			= 12,
		SLOTGAME_GENERIC	= 13,
		OCEAN_KING			= 14,
		OCEAN_KING2			= 15,
	}
