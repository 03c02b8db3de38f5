using System;

namespace ALLAVEX
{
    /// <summary>
    /// The prewin sound of the older machines: reels waiting on a possible win start it and
    /// stop it; listeners (e.g. the PK tournament bar, which turns its own sound down) hear of both.
    /// </summary>
    public static class PreWinController
    {
        public static event EventHandler s_PlayAudioEvent;
        public static event EventHandler s_StopAudioEvent;

        public static void PlayAudio(object Sender)
        {
            s_PlayAudioEvent?.Invoke(Sender, EventArgs.Empty);
            if (MainGameAudioManager.Instance != null)
            {
                MainGameAudioManager.Instance.PlayPrewinMusic();
            }
        }

        public static void StopAudio(object Sender)
        {
            s_StopAudioEvent?.Invoke(Sender, EventArgs.Empty);
            if (MainGameAudioManager.Instance != null)
            {
                MainGameAudioManager.Instance.StopPrewinMusic();
            }
        }
    }
}
