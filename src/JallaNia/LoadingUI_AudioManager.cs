namespace JallaNia
{
    /// <summary>Names of the loading and lobby UI sounds, played through AudioManager.PlaySound(name).</summary>
    public static class LoadingUI_AudioManager
    {
        public enum MainAudio
        {
            Congra_Champagne_v02,
        }
    }
}
