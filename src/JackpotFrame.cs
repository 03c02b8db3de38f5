/// <summary>
/// Frame drawn around a machine's jackpot counter, from the jackpot reply's frame name
/// (LobbyMachineJackpotCtrl.ParserJackpotFrameFromString). DEFAULT and NORMAL name the plain frame.
/// </summary>
public enum JackpotFrame
{
    DEFAULT = 0,
    NORMAL = DEFAULT,
    GOLDEN_REEL,
    DRAGON_GATE,
    ATLANTIS,
}
