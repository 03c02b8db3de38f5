/*
 * Declares shared enumerations for input and output events, command types, symbol kinds and
 * recovery states; no member has an explicit value, so each one's integer is its position counting
 * from zero.
 */
using UnityEngine;
using QUAVATO;

namespace QUAVATO.GenericGameDataSet
{
    public enum InputType
    {

        NONE,
        /////////////////////////////DownBar
        DownBar_PlayBtn,
        DownBar_StopBtn,
        DownBar_SkipBtn,
        DownBar_StartBtn,
        DownBar_AutoPlayChange,
        DownBar_BetInit,
        DownBar_DecBetBtn,
        DownBar_AddBetBtn,
        DownBar_MaxBetBtn,
        DownBar_FastBtn,
        DownBar_BagBtn,
        DownBar_InfoBtn,
        /////////////////////////////InfoPage
        InfoPage_Close,
        /////////////////////////////BingoDownBar
        BingoDownBar_ExtraBuyBtn,
        BingoDownBar_CollectBtn
    }


    public enum OutputType
    {
        NONE,

        /////////////////////////////DownBar
        DownBar_ReadyToPlay,
        DownBar_ShowStartBtn,
        DownBar_ShowStopBtn,
        DownBar_BlackAllBtn,
        DownBar_ShowSkipBtn,
        DownBar_PlayWinAnime,
        DownBar_PlayWinAnime_Add,
        DownBar_SetWinNumber,
        DownBar_ChangeBet,
        DownBar_ChangeAutoPlay,
        DownBar_SetAndShowFreeTimeBar,

        BingoDownBar_BlackBuyCollect,
        BingoDownBar_ExtraBuyStatus,
        BingoDownBar_OnlyCollectStatus,
        BingoDownBar_SetGaming
    }

    public enum CmdType
    {
        NONE,

        /// <summary>
        /// M3G_MG_SPIN is 1, and the BINGO members continue this numbering, so BINGO_MG_FALL_BALL
        /// is 4.
        /// </summary>
        M3G_MG_SPIN,
        M3G_MG_FALL,
        M3G_SG,
        //BINGO
        BINGO_MG_FALL_BALL,
        BINGO_MG_EXTRA_BUY,
        BINGO_SG,
    }

    public enum M3G_SymbolType
    {
        Normal,
        Wild,
        Scatter,
    }

    public enum M3G_RecoveyType
    {
        None,
        MG,
        SG,
    }
    public enum G96_RecoveryType
    {
        /// <summary>
        /// None comes last here and equals 2, so default(G96_RecoveryType) is ExtraBuy, whereas
        /// default(M3G_RecoveyType) is None.
        /// </summary>
        ExtraBuy,
        SpecialGame,
        None
    }
}
