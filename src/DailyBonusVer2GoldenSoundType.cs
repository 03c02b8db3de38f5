/// <summary>
/// Clip indices of the golden-dice window's AudioCtrlManager (cast to int for PlaySound /
/// PauseSound); the window prefab lists its clips in this order.
/// </summary>
public enum DailyBonusVer2GoldenSoundType
{
    ORI_CONFIRM = 0,
    PUSH_ROLL_1,
    PUSH_ROLL_LOOP,
    SHOW_SCORE_ROLL,
    SHOW_SCORE_ROLL_HET,
    GET_SCORE,
    IDLE_FINISH,
    COIN_RUB,
    COIN_COUNT_UP,
    COIN_COUNT_UP_KO1,
    COIN_COUNT_UP_KO2,
}
