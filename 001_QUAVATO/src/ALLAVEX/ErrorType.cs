using UnityEngine;

namespace ALLAVEX
{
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
	}
}
