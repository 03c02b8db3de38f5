/// <summary>
/// Close reasons a fish game client passes to GameClient.ExitGame; 0 is a normal exit.
/// </summary>
public enum ArkSocketServerErrorType
{
	NONE = 0,
	ROOM_ENTRY_FAIL = 1,
}
