namespace ALLAVEX
{
    /// <summary>Constants of the older slot framework.</summary>
    public static class Define
    {
        /// <summary>Which main game host an older machine uses (see MainGameAgent).</summary>
        public enum MachineModule
        {
            MachineModule_1 = 1,
            MachineModule_2 = 2,
            MachineModule_3 = 3,
        }
    }
}
