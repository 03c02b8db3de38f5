namespace QUAVATO
{
    /// <summary>
    /// Settings shared by this game's parts for one machine session: the symbol the overall
    /// feature turns reels into. Made on first use; Destroy drops it when the machine closes.
    /// </summary>
    public class G71_Setting
    {
        private static G71_Setting s_Instance;

        public static G71_Setting Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new G71_Setting();
                }
                return s_Instance;
            }
        }

        /// <summary>Symbol ID the overall feature shows (sg_map "5").</summary>
        public int OverallFeatureSymID;

        public void Destroy()
        {
            if (s_Instance == this)
            {
                s_Instance = null;
            }
        }
    }
}
