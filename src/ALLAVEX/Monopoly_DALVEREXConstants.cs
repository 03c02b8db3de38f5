/*
 * Declares enumerations for a baseball scene (player animation states, hit results and fly
 * directions) and for numbered client protection wait and failure states.
 */
namespace ALLAVEX {
	public  enum  BaseBallPlayerType
	{
		HITTER = 0,
		PITCHER,
		FIELDER_LINE_OUT,
		FIELDER_FLY_OUT,
		FIELDER_ONE_BASE_HIT,
		FIELDER_LINE_OUT_END,
		FIELDER_FLY_OUT_END,
		HOME_RUN,
		HOME_RUN_END
	}

	public  enum  Baseball_BG_ResultType
	{
		ONE_BASE_HIT = 0,
		HOME_RUN,
		FLY_OUT,
		LINE_OUT
	}

	public enum  Baseball_BG_FlyDirection
	{
		LEFT = 0,
		FRONT_LEFT,
		MIDDLE,
		FRONT_RIGHT,
		RIGHT
	}

	/// <summary>
	/// Every member has an explicit code, running from 100 to 110 without gaps.
	/// </summary>
	public enum CLIENT_PROTECT_TYPE {		
		DEFAULT=100,		
		WAIT_NORMAL=101,		
		WAIT_DOWNLOAD=102,		
		WAIT_UNZIP=103,		
		WAIT_DOWNLOAD_AND_UNZIP=104,		
		WAIT_BUY_SPECIAL=105,		
		WAIT_CREATE_GAME=106,		
		WAIT_LOGIN_THIRDPARTY=107,		
		WAIT_BACKGROUND=108,		
		FAIL_DOWNLOAD=109,		
		WAIT_TIME_SPECIAL=110
	}
}
