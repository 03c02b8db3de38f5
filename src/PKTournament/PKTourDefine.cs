/*
 * Holds two nested enums that name sound-effect and background-music entries. SOUND values run
 * from 0 through 14 without gaps, then jump to 24.
 */
namespace PKTournament
{
    public class PKTourDefine
    {
        public enum SOUND
        {
            COIN_FLY,
            COIN_FLY_V2,
            COIN_ADD,
            BUTTON_CLICK,
            FIREMOVE,
            BATTLE_FINISH,
            OTHER_WIN,
            RESULT_LOSE,
            RESULT_TIE,
            COLLECT_WINNER,
            SCORE_COUNT,
            WELCOME,
            COLLECT_NORMALWIN,
            WINNER_APPEAR,
            ENTER_ROUND_1 = 14,
            /// <summary>
            /// The explicit 24 makes the entries after it take 25 to 30.
            /// </summary>
            PK_FIGHT = 24,
            PK_ICON_SCALE_IN,
            PK_ICON_BACK,
            TEXT_BACK,
            RESULT_WIN,
            RESULT_WIN_R10,
            RESULT_WIN_R10_PLAYER_IN,
            RESULT_WIN_R10_FIREWORKS,
        }

        public enum BGM
        {
            PK_LOBBY,
        }
    }
}
