/*
 * Holds the bingo game's shared constants: the bonus-game server status, the bonus result types,
 * the winning-line ids, and AwardLineType, which lists the card indices each line covers.
 */
namespace QUAVATO
{
    /// <summary>
    /// G96 (bingo) constants. A card holds 15 numbers, 3 rows by 5 columns, indexed column by
    /// column (index = column * 3 + row), so index 7 is column 2, row 1.
    /// </summary>
    public static class G96_Define
    {
        //Bonus遊戲server的status
        public enum SGCmdStatus
        {
            /// <summary>
            /// None is 0, the default value of an unset status.
            /// </summary>
            None = 0,
            Init,
            Process,
            End,
            Recovery,
        }

        //Bonus遊戲的開獎結果；小於Taco的有贏分，順序即結果圖的index
        public enum SGResultType
        {
            Chilli = 0,
            Beans,
            ChiliCan,
            BeansSoup,
            Taco,
            /// <summary>
            /// TypeAmount is 5, the count of the results above it, not a result itself.
            /// </summary>
            TypeAmount,
        }

        //中獎線的id：0-2 單列箭頭、3-9 圖形線、10-12 兩列、13-16 大圖形、17 全卡
        public enum OddsLine
        {
            /// <summary>
            /// AwardLineType is indexed by (int)OddsLine, so its 18 rows must stay in this enum's
            /// order; TopOneLine (0) maps to { 0, 3, 6, 9, 12 }, which is row 0 of each column by
            /// column * 3 + row.
            /// </summary>
            TopOneLine = 0,
            MidOneLine,
            BtmOneLine,
            /// <summary>
            /// TurnVLine's cells 2, 4, 6, 10, 14 are rows 2, 1, 0, 1, 2 across columns 0 to 4.
            /// </summary>
            TurnVLine,
            VLine,
            CrossLine,
            TurnHatLine,
            HatLine,
            /// <summary>
            /// SquareLine fills columns 1 and 3 plus cells 6 and 8, making a ring around the centre
            /// cell 7, which it leaves out.
            /// </summary>
            SquareLine,
            DoubleXLine,
            TopMidTwoLine,
            MidBtmTwoLine,
            TopBtmTwoLine,
            HLine,
            MountainLine,
            RailLine,
            RectLine,
            /// <summary>
            /// AllBingo lists all 15 indices, 0 to 14.
            /// </summary>
            AllBingo,
        }

        //每條中獎線(OddsLine)包含的卡片號碼index
        public static readonly int[][] AwardLineType = new int[][]
        {
            new int[] { 0, 3, 6, 9, 12 },                                   //TopOneLine
            new int[] { 1, 4, 7, 10, 13 },                                  //MidOneLine
            new int[] { 2, 5, 8, 11, 14 },                                  //BtmOneLine
            new int[] { 2, 4, 6, 10, 14 },                                  //TurnVLine
            new int[] { 0, 4, 8, 10, 12 },                                  //VLine
            new int[] { 1, 4, 6, 7, 8, 10, 13 },                            //CrossLine
            new int[] { 0, 5, 8, 11, 12 },                                  //TurnHatLine
            new int[] { 2, 3, 6, 9, 14 },                                   //HatLine
            new int[] { 3, 4, 5, 6, 8, 9, 10, 11 },                         //SquareLine
            new int[] { 0, 2, 4, 6, 8, 10, 12, 14 },                        //DoubleXLine
            new int[] { 0, 1, 3, 4, 6, 7, 9, 10, 12, 13 },                  //TopMidTwoLine
            new int[] { 1, 2, 4, 5, 7, 8, 10, 11, 13, 14 },                 //MidBtmTwoLine
            new int[] { 0, 2, 3, 5, 6, 8, 9, 11, 12, 14 },                  //TopBtmTwoLine
            new int[] { 0, 1, 2, 4, 7, 10, 12, 13, 14 },                    //HLine
            new int[] { 2, 4, 5, 6, 8, 10, 11, 14 },                        //MountainLine
            new int[] { 0, 1, 2, 3, 5, 6, 7, 8, 9, 11, 12, 13, 14 },        //RailLine
            new int[] { 0, 1, 2, 3, 5, 6, 8, 9, 11, 12, 13, 14 },           //RectLine
            new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14 }, //AllBingo
        };
    }
}
