namespace OceanKing
{
    /// <summary>Constants of the OceanKing table.</summary>
    public static class Define
    {
        /// <summary>
        /// Seat index as the server numbers it, going round the table from the default seat:
        /// seats 1 and 2 sit on the right (PlayerInfoManager right-aligns their labels).
        /// </summary>
        public enum Seat
        {
            LeftBottom = 0,
            RightBottom = 1,
            RightTop = 2,
            LeftTop = 3,
        }
    }
}
