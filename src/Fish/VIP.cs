namespace Fish
{
    /// <summary>The VIP tiers by number, as the purchase pop-up compares them with a VIP level.</summary>
    public static class VIP
    {
        public enum VIP_LEVEL
        {
            /// <summary>The top tier (VIPLv.Diamond).</summary>
            VIP6 = 6,
        }
    }
}
