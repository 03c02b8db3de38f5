/// <summary>
/// Eleven states numbered 0 to 10, listed from Init and SlideIn through pull-back, jump score and
/// collect-and-count stages to DropCoin.
/// </summary>
public enum DeclareState
{
    Init = 0,
    SlideIn = 1,
    Loop = 2,
    PullBackToDLSeat = 3,
    PullBackToDRSeat = 4,
    JumpScore = 5,
    CollectScoreAndDLCounting = 6,
    CollectScoreAndDRCounting = 7,
    CollectScoreAndULCounting = 8,
    CollectScoreAndURCounting = 9,
    DropCoin = 10,
}
