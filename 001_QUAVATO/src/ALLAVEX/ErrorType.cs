using UnityEngine;

	/// <summary>
	/// Global, as NetCnct and the other callers name it. Where a caller's name means the same as a
	/// category below, it has that category's value.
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

		CONFIG_ERROR		= SettingFileFail,
		CLIENT_PROTECT		= CleintProtect,
		LOGIN_ERROR			= LoginFail,
		CMD_NET_ERROR		= SendFail,
		NET_FAIL			= NetwortFail,
		CMD_ERROR			= 1,
		LOGIN_NET_ERROR		= 2,
		TOKEN_INVALID_ERROR	= 3,
		RESEND_ERROR		= 4,
		ACCOUNT_ALREADY_IN_GAME = 5,
		SLOTGAME			= 6,
		SLOTGAME_EX			= 7,
		SLOTGAME_GENERIC	= 8,
		OCEAN_KING			= 9,
		OCEAN_KING2			= 10,
	}
